using RaldeRa.Common;
using RaldeRa.UnityCommon;
using UnityEngine;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Base class for all matchmaking states, which expects to spend part of it's time waiting for
    /// network operations (such as sending and receiving photon messages) to be completed.
    /// It's not a nice abstaction for a state machine, as the coroutines are complicated.
    /// Instead it would be better if the StateMachine used a MonoBehaviour OnCoroutineComplete message. 
    /// </summary>
    public abstract class MatchmakingState : BaseState
    {
        protected MessageRegister MessageRegister { get; private set; }

        /// <summary>
        /// Derived states may override this to report that they are not actively matchmaking.
        /// </summary>
        public virtual bool IsActiveMatchmaking { get { return true; } }

        public bool IsMasterClient { get { return Matchmaking.IsMasterClient; } }
        protected bool IsSinglePlayer { get { return MonoBehaviourSingleton<MetaGame>.Instance.IsSinglePlayer; } }

        protected NetworkManager NetworkManager { get { return MonoBehaviourSingleton<NetworkManager>.Instance; } }
        protected NetworkMatchmaking Matchmaking { get { return NetworkManager.Matchmaking; } }
        protected NetworkMatchmaking MatchmakingFollow { get { return NetworkManager.MatchmakingFollow; } }
        protected NetworkMatchmaking MatchmakingInvite { get { return NetworkManager.MatchmakingInvite; } }
        protected NetworkMatchmaking MatchmakingInviteFollow { get { return NetworkManager.MatchmakingInviteFollow; } }
        protected NetworkMessaging Messaging { get { return NetworkManager.Messaging; } }
        protected MultiplayerController Controller { get { return NetworkManager.MultiplayerController; } }

        protected virtual void Awake()
        {
            MessageRegister = new MessageRegister();
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Log.Trace(LogTag.Matchmaking, "Entering matchmaking state: {0}", GetType().Name);
        }

        /// <summary>
        /// Switching through the state machine runs StateExit on the previous state first, so its
        /// coroutines and message registrations are dropped.
        /// </summary>
        protected void Enter()
        {
            StateMachine.ChangeState(this);
        }

        public override void StateExit()
        {
            base.StateExit();

            Log.Trace(LogTag.Matchmaking, "Exiting matchmaking state: {0}", GetType().Name);

            // Registrations and coroutines end on exit, so a pending wait loop never calls Done or
            // reports an error after the state has changed.
            MessageRegister.Clear();

            StopAllCoroutines();
        }

        protected void DisconnectWithError(string message, params object[] args)
        {
            // All error exits go through the controller, which decides where the state machine
            // goes next.
            Controller.DisconnectWithError(message, args);
        }

        public virtual void Trace(string format, params object[] args)
        {
            Log.Trace(LogTag.Matchmaking, GetType().Name + ": " + format, args);
        }
    }
}
