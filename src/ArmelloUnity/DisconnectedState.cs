/*
 * A matchmaking state with no behaviour of its own: it reports IsActiveMatchmaking as false and
 * passes entry and exit straight to the base state.
 */
using UnityEngine;
using RaldeRa.UnityCommon;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
    public class DisconnectedState : MatchmakingState
    {
        #region --- Properties ---

        public override bool IsActiveMatchmaking { get { return false; } }

        #endregion

        #region --- State Handling ---

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        #endregion
    }
}
