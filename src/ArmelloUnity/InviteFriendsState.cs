/*
 * Opens the invite-friends flow from inside a room. With no invite service, or when InviteFriends
 * returns false, it shows an error and goes straight back to InRoomState. Otherwise it waits for
 * InviteFriendsFinished, then returns to InRoomState after one second. The finished handler is
 * removed on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.InGame;
using RaldeRa.UnityCommon.Matchmaking;

namespace RaldeRa.ArmelloUnity
{
    public class InviteFriendsState : AbstractInRoomState
    {
        #region --- State Handling ---

        public InviteFriendsState()
        {
        }

        public override void StateEnter()
        {
            base.StateEnter();
            if (MatchmakingInvite != null)
            {
                // Subscribed before InviteFriends is called, so a finish raised during the call is
                // still handled.
                MatchmakingInvite.InviteFriendsFinished += OnInviteFriendsFinished;
                if (MatchmakingInvite.InviteFriends() == false)
                {
                    MetaGame.Instance.ShowMessage(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR, null);
                    Controller.StateMachine.ChangeState<InRoomState>();
                }
            }
            else
            {
                MetaGame.Instance.ShowMessage(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR, null);
                Controller.StateMachine.ChangeState<InRoomState>();
            }
        }
        
        public override void StateExit()
        {
            if (MatchmakingInvite != null)
            {
                MatchmakingInvite.InviteFriendsFinished -= OnInviteFriendsFinished;
            }

            base.StateExit();
        }

        #endregion

        #region --- Invite Friends Complete ---

        void OnInviteFriendsFinished()
        {
            StartCoroutine(HandleInviteFriendsCompleteCoroutine());
        }

        IEnumerator HandleInviteFriendsCompleteCoroutine()
        {
            // One second of scaled time passes before the state returns to the room.
            yield return new WaitForSeconds(1f);
            Controller.StateMachine.ChangeState<InRoomState>();
        }

        #endregion
    }
}
