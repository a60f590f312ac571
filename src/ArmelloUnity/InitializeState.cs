/*
 * Initializes the main matchmaking service and, when present, the follow service. StateEnter hooks
 * InitializeFailed on both, clears IsDone and runs a coroutine. The coroutine calls Initialize on
 * each service in turn and waits each frame until it reports initialized, then sets IsDone.
 * StateExit unhooks the handlers and sets IsDone. A failure, whether returned or raised as an
 * event, reports the same not-initialized message through DisconnectWithError.
 */
using System.Collections;
using UnityEngine;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.InGame;

namespace RaldeRa.ArmelloUnity
{
    public class InitializeState : MatchmakingState
    {
        #region --- Properties ---

        public override bool IsActiveMatchmaking { get { return false; } }

        /// <summary>
        /// False from StateEnter until both services are initialized or the state exits.
        /// </summary>
        public bool IsDone { get; private set; }

        #endregion

        #region --- State Handling ---

        public InitializeState()
        {
        }

        public override void StateEnter()
        {
            base.StateEnter();
            IsDone = false;
            Matchmaking.InitializeFailed += OnInitializeFailed;
            if(MatchmakingFollow != null)
            {
                MatchmakingFollow.InitializeFailed += OnInitializeFailed;
            }
            StartCoroutine(WorkerCoroutine());
        }

        public override void StateExit()
        {
            Matchmaking.InitializeFailed -= OnInitializeFailed;
            if(MatchmakingFollow != null)
            {
                MatchmakingFollow.InitializeFailed -= OnInitializeFailed;
            }
            IsDone = true;

            base.StateExit();
        }

        IEnumerator WorkerCoroutine()
        {
            if (Matchmaking.Initialize() == false)
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_STEAM_NOT_INITIALIZED);
            }

            // Polled every frame with no timeout.
            while(Matchmaking.IsInitialized == false)
            {
                yield return null;
            }

            // The follow service is initialized only after the main one reports initialized.
            if (MatchmakingFollow != null)
            {
                if (MatchmakingFollow.Initialize() == false)
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_STEAM_NOT_INITIALIZED);
                }

                while (MatchmakingFollow.IsInitialized == false)
                {
                    yield return null;
                }
            }

            IsDone = true;
        }

        /// <summary>
        /// Shared handler for both services; the error code is ignored.
        /// </summary>
        protected virtual void OnInitializeFailed(NetworkErrorCode error)
        {
            DisconnectWithError(StringTable.Strings.MP_MSG_STEAM_NOT_INITIALIZED);
        }

        #endregion
    }
}
