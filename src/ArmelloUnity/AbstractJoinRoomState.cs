/*
 * Subscribes to the three room failure events on entry and unsubscribes on exit, so a failure that
 * arrives after the state has changed no longer disconnects. Each failure ends in
 * DisconnectWithError with a localized message.
 */
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// A matchmaking state that creates or joins a room: while current it hears the matchmaking's
    /// failures, and once in the room it goes to InRoomState.
    /// </summary>
    public abstract class AbstractJoinRoomState : MatchmakingState
    {
        public override void StateEnter()
        {
            base.StateEnter();
            Matchmaking.CreateRoomFailed += OnCreateRoomFailed;
            Matchmaking.JoinRoomFailed += OnJoinRoomFailed;
            Matchmaking.JoinRandomRoomFailed += OnJoinRandomRoomFailed;
        }

        public override void StateExit()
        {
            // Removed before base.StateExit, mirroring the order of StateEnter.
            Matchmaking.CreateRoomFailed -= OnCreateRoomFailed;
            Matchmaking.JoinRoomFailed -= OnJoinRoomFailed;
            Matchmaking.JoinRandomRoomFailed -= OnJoinRandomRoomFailed;
            base.StateExit();
        }

        protected virtual void Done()
        {
            Controller.StateMachine.ChangeState<InRoomState>();
        }

        protected virtual void OnCreateRoomFailed(NetworkErrorCode error)
        {
            DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_CREATE_FAIL);
        }

        protected virtual void OnJoinRoomFailed(NetworkErrorCode error)
        {
            DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
        }

        protected virtual void OnJoinRandomRoomFailed(NetworkErrorCode error)
        {
            // A failed random join shows the same message as a failed named join.
            DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
        }
    }
}
