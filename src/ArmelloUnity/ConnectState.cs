/*
 * Brings the local player online once this state is entered. StateEnter hooks the
 * connection-failure events of the main matchmaking service and, when present, the follow service,
 * clears IsDone and starts a coroutine. The coroutine skips any splash screen, waits for the
 * frontend scene, and logs the version string and player. It then connects any service that needs
 * it and polls until both report connected, and only then sets IsDone. A failed connect ends in
 * DisconnectWithError with the same message, whether Connect returns false or ConnectFailed is
 * raised. StateExit removes the handlers and also sets IsDone, so a caller polling it is released
 * when the state is left early.
 */
using System;
using System.Collections;
using UnityEngine;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.InGame;

namespace RaldeRa.ArmelloUnity
{
    public class ConnectState : MatchmakingState
    {
        #region --- Properties ---

        public override bool IsActiveMatchmaking { get { return false; } }

        /// <summary>
        /// Polled by callers: false from StateEnter until every service in use is connected or the
        /// state exits.
        /// </summary>
        public bool IsDone { get; private set; }

        #endregion

        #region --- State Handling ---

        public ConnectState()
        {
        }

        public override void StateEnter()
        {
            base.StateEnter();
            
            Matchmaking.ConnectFailed += OnConnectFailed;
            if(MatchmakingFollow != null)
            {
                MatchmakingFollow.ConnectFailed += OnConnectFailed;
            }

            IsDone = false;
            StartCoroutine(WorkerCoroutine());
        }

        public override void StateExit()
        {
            Matchmaking.ConnectFailed -= OnConnectFailed;
            if(MatchmakingFollow != null)
            {
                MatchmakingFollow.ConnectFailed -= OnConnectFailed;
            }

            // Set on exit so anything waiting on IsDone moves on even when the connection never
            // completed.
            IsDone = true;

            base.StateExit();
        }

        IEnumerator WorkerCoroutine()
        {
            SplashScreen screen = FindObjectOfType<SplashScreen>();
            if(screen != null)
            {
                screen.ForceSkip();
            }

            // Checked once a second in scaled time, so connecting can start up to a second after
            // the frontend scene is ready.
            while (!MetaGame.Instance.IsInFrontendScene)
            {
                yield return new WaitForSeconds(1f);
            }

            string playerName = Controller.GetPlayerName();
            NetworkPlayer player = Matchmaking.Player;
            // The follow id passed to both Connect calls is the main player's own Id, read before
            // any connection is made.
            NetworkPlayerId followId = Matchmaking.Player.Id;
            string versionId = NetworkManager.Instance.GetNetworkVersionString(NetworkMatchmaking.IsDebug);
            Log.Trace(string.Empty);
            Log.Trace("--- CONNECTING to network --------------------------------------------------------------------------------------");
            Log.Trace("    Version String: {0}", versionId);
            Log.Trace("    Player: {0}", player);
            Log.Trace(string.Empty);

            // A session still connected from an earlier match is kept; only a new one connects.
            if (!Matchmaking.IsConnected && Matchmaking.Connect(versionId, playerName, followId) == false)
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR);
                yield break;
            }

            if (MatchmakingFollow != null)
            {
                // Unlike the main service, the follow service is connected without first checking
                // IsConnected.
                if (MatchmakingFollow.Connect(versionId, playerName, followId) == false)
                {
                    // Two end-of-frame waits come before the error is reported for a failed follow
                    // connect; the main service may already be connected at this point.
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    DisconnectWithError(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR);
                    yield break;
                }
            }

            // Connect only starts the connection. These loops poll every frame with no timeout, so
            // a connection that fails later leaves the state only through the ConnectFailed
            // handler.
            while (Matchmaking.IsConnected == false)
            {
                yield return null;
            }

            if (MatchmakingFollow != null)
            {
                while (MatchmakingFollow.IsConnected == false)
                {
                    yield return null;
                }
            }

            IsDone = true;
        }

        /// <summary>
        /// Shared handler for both services' ConnectFailed events; the error code is ignored and
        /// one message is shown for every failure.
        /// </summary>
        protected virtual void OnConnectFailed(NetworkErrorCode error)
        {
            DisconnectWithError(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR);
        }

        #endregion
    }
}
