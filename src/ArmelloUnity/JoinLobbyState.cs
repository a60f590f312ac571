/*
 * On Enter, runs the main matchmaking service's PrepareForRoom coroutine to completion and does
 * nothing more. Entry and exit otherwise pass straight to the base state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
    public class JoinLobbyState : MatchmakingState
    {
        #region --- State Handling ---
       
        public void Enter()
        {
            base.Enter();
            StartCoroutine(JoinLobbyCoroutine());
        }

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        private IEnumerator JoinLobbyCoroutine()
        {
            yield return StartCoroutine(Matchmaking.PrepareForRoom());
        }

        #endregion
    }
}
