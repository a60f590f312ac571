/*
 * Runs a room-level countdown. Enter(time) starts the state, announces CountdownStart and runs a
 * coroutine that ticks once per real-time second. At zero only the master client decides the
 * outcome, broadcasting one of three network messages: launch, cancel or expired. Every client
 * handles these: launch moves to player selection, cancel returns to InRoomState with readiness
 * cleared, and expired in a public room keeps a ready player in the room or moves an unready one
 * to a new private room. While counting, the master also reacts to player and room changes by
 * launching early or cancelling. StateExit stops the coroutines and announces CountdownStop.
 */
using System.Collections;
using UnityEngine;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.Matchmaking;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
    public class CountdownState : AbstractInRoomState
    {
        #region --- Network Messages ---

        /// <summary>
        /// These messages go out only through SendIfMaster and are received by the handlers
        /// registered in StateEnter.
        /// </summary>
        protected class NetworkMessages
        {
            public class CountdownCancel : NetworkMessage<CountdownCancel> {}

            public class CountdownExpired : NetworkMessage<CountdownExpired> {}

            public class CountdownLaunch : NetworkMessage<CountdownLaunch> {}
        }

        #endregion
        #region --- Properties ---

        /// <summary>
        /// Whole seconds left, rounded up; set to 0 when the state exits.
        /// </summary>
        public float       CountdownRemaining { get; private set; }

        #endregion

        #region --- Members ---

        /// <summary>
        /// Set once a launch has been sent during this visit, so the master sends CountdownLaunch
        /// at most once and ignores room changes afterwards; reset in StateEnter.
        /// </summary>
        private bool        countdownLaunched;

        #endregion

        #region --- State Handling ---

        public CountdownState()
        {
        }

        public void Enter(int time)
        {
            Enter();
            IMessage<MultiplayerController.Message.CountdownStart>.Send(LogTag.Matchmaking);
            // Set to the full time at once; the coroutine then refreshes it on every tick.
            CountdownRemaining = time;
            StartCoroutine(CountdownCoroutine(time));
        }

        public override void StateEnter()
        {
            base.StateEnter();

            countdownLaunched = false;

            IMessage<MultiplayerController.Message.PlayerLeft, NetworkPlayer>.Register(MessageRegister, OnPlayerLeft);
            IMessage<MultiplayerController.Message.PlayerChanged, NetworkPlayer>.Register(MessageRegister, OnPlayerChanged);
            IMessage<MultiplayerController.Message.RoomChanged>.Register(MessageRegister, OnRoomChanged);

            IMessage<NetworkMessages.CountdownCancel>.Register(MessageRegister, OnCountdownCancel);
            IMessage<NetworkMessages.CountdownExpired>.Register(MessageRegister, OnCountdownExpired);
            IMessage<NetworkMessages.CountdownLaunch>.Register(MessageRegister, OnCountdownLaunch);
        }

        public override void StateExit()
        {
            IMessage<MultiplayerController.Message.CountdownStop>.Send(LogTag.Matchmaking);
            StopAllCoroutines();
            CountdownRemaining = 0;
            base.StateExit();
        }

        #endregion

        #region --- Handlers ---

        IEnumerator CountdownCoroutine(float time)
        {
            // Measured in real time from a fixed start, so Time.timeScale has no effect and the
            // one-second waits cannot make the count drift.
            float openedTime = Time.realtimeSinceStartup;

            while (true)
            {
                float timeSince = Time.realtimeSinceStartup - openedTime;

                // Example: time 10 with 2.3 s elapsed gives ceil(7.7) = 8; from 9.0 s elapsed on,
                // the value is 1 or less, and at 10.0 s it reaches 0.
                CountdownRemaining = Mathf.CeilToInt(time - timeSince);

                IMessage<MultiplayerController.Message.CountdownTick>.Send(LogTag.Matchmaking);

                // Each client reaches zero on its own clock, but only the master acts; the others
                // wait for the resulting network message.
                if (CountdownRemaining <= 0f)
                {
                    if (Controller.IsMasterClient)
                    {
                        CountdownExpire();
                    }
                    break;
                }
                yield return StartCoroutine(Coroutines.WaitForRealSeconds(1f));
            }
        }

        void CountdownExpire()
        {
            if (!Controller.IsMasterClient)
            {
                return;
            }
            
            // In a public room Expired is always sent, and each client resolves it by its own
            // ready flag. In a private room the countdown launches only when the room is full and
            // everyone is ready; otherwise it is cancelled.
            if (Controller.IsPublic)
            {
                SendCountdownExpired();
            }
            else
            {
                if (Controller.IsRoomFull && Controller.Players.IsAllPlayersReady())
                {
                    SendCountdownLaunch();
                }
                else
                {
                    SendCountdownCancel();
                }
            }
        }

        /// <summary>
        /// Any departure ends the countdown: the master broadcasts a cancel, and every client also
        /// cancels locally at once without waiting for that message.
        /// </summary>
        void OnPlayerLeft(NetworkPlayer player)
        {
            if (Controller.IsMasterClient)
            {
                SendCountdownCancel();
            }
            OnCountdownCancel();
        }

        void OnPlayerChanged(NetworkPlayer player)
        {
            CheckChanges();
        }

        void OnRoomChanged()
        {
            CheckChanges();
        }

        /// <summary>
        /// Master only, and only before a launch. In a public room, a full room where everyone is
        /// ready launches at once without waiting for expiry. In a private room the countdown is
        /// cancelled as soon as the room stops being full or anyone is unready; otherwise it keeps
        /// running.
        /// </summary>
        void CheckChanges()
        {
            if (!Controller.IsMasterClient)
            {
                return;
            }
            if (countdownLaunched)
            {
                return;
            }

            if (Controller.IsPublic)
            {
                // Launch countdown when room is full and everyone is ready
                if (Controller.IsRoomFull && Controller.Players.IsAllPlayersReady())
                {
                    SendCountdownLaunch();
                }
            }
            else
            {
                if (Controller.IsRoomFull && Controller.Players.IsAllPlayersReady())
                {
                    // Good to go!
                }
                else
                {
                    SendCountdownCancel();
                }
            }
        }

        public void SendCountdownCancel()
        {
            NetworkMessage<NetworkMessages.CountdownCancel>.SendIfMaster();
        }

        void OnCountdownCancel()
        {
            Trace("OnCountdownCancel: Received");
            // Acts only while this state component is enabled, so a cancel that arrives after the
            // state was left does nothing.
            if (enabled)
            {
                Controller.StateMachine.ChangeState<InRoomState>();
                Matchmaking.Player.IsReady = false;
            }
        }

        public void SendCountdownExpired()
        {
            NetworkMessage<NetworkMessages.CountdownExpired>.SendIfMaster();
        }

        void OnCountdownExpired()
        {
            Trace("OnCountdownExpired: Received");
            // Expired has no effect in private rooms.
            if (enabled && Controller.IsPublic)
            {
                // An unready player is pushed out of the public room: CountdownKicked is announced
                // and a private room is created for them. A ready player goes back to InRoomState
                // with the ready flag cleared.
                if (!Matchmaking.Player.IsReady)
                {
                    IMessage<MultiplayerController.Message.CountdownKicked>.Send(LogTag.Matchmaking);
                    Controller.CreatePrivateRoom();
                }
                else
                {
                    Controller.StateMachine.ChangeState<InRoomState>();
                    Matchmaking.Player.IsReady = false;
                }
            }
        }

        public void SendCountdownLaunch()
        {
            if (countdownLaunched) { return; }   // avoid sending duplicates
            countdownLaunched = true;
            NetworkMessage<NetworkMessages.CountdownLaunch>.SendIfMaster();
        }

        void OnCountdownLaunch()
        {
            // Only an enabled state moves to player selection, so a repeated launch message is
            // ignored once the state has changed.
            if (enabled)
            {
                Trace("OnCountdownLaunch: Received");
                Controller.StateMachine.ChangeState<InPlayerSelectionState>();
            }
        }

        #endregion
    }
}
