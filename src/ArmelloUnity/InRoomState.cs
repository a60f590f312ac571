/*
 * The waiting-in-room state. On entry it sets the friends status to matchmaking and sets up the
 * starting multiplayer gameplay modifiers, because the modifier options panel can appear while in
 * a room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RaldeRa.UnityCommon;
using RaldeRa.Common;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
    public class InRoomState : AbstractInRoomState
    {
        #region --- State Handling ---

        public InRoomState()
        {
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Controller.SetFriendsStatus(StringTable.Strings.MP_MSG_STATUS_MATCHMAKING);

            // Need to setup the starting game modifiers here because the InRoomState
            //  is when a gameplay modifier option UI panel can show
            MetaGame.Instance.SetupStartingGameplayModifiers(GameMode.Multiplayer);
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        #endregion

        #region --- Public Search Timeout ---

        /// <summary>
        /// Loops until stopped. Each pass waits a random 5 to 10 seconds of scaled time, and if the
        /// player count is exactly 1 it joins a random room; the loop keeps going after a join.
        /// </summary>
        IEnumerator PublicSearchTimeout()
        {
            while (true)
            {
                float waitTime = UnityEngine.Random.Range(5f, 10f);
                yield return new WaitForSeconds(waitTime);
                if (Controller.NumPlayers == 1)
                {
                    Controller.JoinRandomRoom();
                }
            }
        }


        #endregion
    }
}
