/*
 * Creates a room on the main matchmaking service and, if present, a matching room on the follow
 * service, then opens it and moves to InRoomState. CreateRoomCoroutine prepares each service,
 * creates the room with Game.MaxPlayers and the controller's public flag, and polls each frame
 * until that service is in the room. The follow room is created only after the main room is
 * joined. The room opens only once a master player is known. A CreateRoom call that returns false
 * disconnects with an error.
 */
using System.Collections;
using UnityEngine;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.InGame;

namespace RaldeRa.ArmelloUnity
{
    public class CreateRoomState : AbstractJoinRoomState
    {
        #region --- State Handling ---

        public CreateRoomState()
        {
        }
        
        public void Enter(string roomName)
        {
            Enter();
            StartCoroutine(CreateRoomCoroutine(roomName));
        }

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        protected IEnumerator CreateRoomCoroutine(string roomName)
        {
            yield return StartCoroutine(Matchmaking.PrepareForRoom());

            // roomName may be null; it is then just not logged and is passed to CreateRoom as is.
            if (roomName != null)
            {
                Trace("CreateRoomCoroutine: Creating room with name: {0}", roomName);
            }
            bool isPublic = Controller.IsPublic;
            int maxPlayers = Game.MaxPlayers;

            Matchmaking.Player.IsJoinedPublic = Controller.IsPublic;
            // The last argument is false for the main service and true for the follow service
            // below.
            if (Matchmaking.CreateRoom(roomName, maxPlayers, isPublic, false) == false)
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_CREATE_FAIL);
                yield break;
            }
            // Polled every frame with no timeout.
            while (Matchmaking.IsInRoom == false)
            {
                yield return null;
            }

            // Set the room name in case it was not set by PhotonNetwork
            if(string.IsNullOrEmpty(Matchmaking.Room.Name))
            {
                Matchmaking.Room.Name = roomName;
            }

            if (MatchmakingFollow != null)
            {
                yield return StartCoroutine(MatchmakingFollow.PrepareForRoom());

                MatchmakingFollow.Player.IsJoinedPublic = Controller.IsPublic;
                if (MatchmakingFollow.CreateRoom(roomName, maxPlayers, isPublic, true) == false)
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_CREATE_FAIL);
                    yield break;
                }

                while (MatchmakingFollow.IsInRoom == false)
                {
                    yield return null;
                }
            }

            // Done runs only after MasterPlayer is set, so InRoomState starts with a known master.
            while(Matchmaking.MasterPlayer == null)
            {
                yield return null; // Wait for master player to get notified
            }

            Done();
        }

        protected override void Done()
        {
            // The room is opened to others only after both services are in it and a master is
            // known.
            Matchmaking.Room.IsOpen = true;

            Controller.StateMachine.ChangeState<InRoomState>();
        }

        #endregion
    }
}
