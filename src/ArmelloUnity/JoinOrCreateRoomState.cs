/*
 * Joins a room by name, creating it if it does not exist, first on the main matchmaking connection
 * and then, if a follow connection exists, on that connection with the same name, size and
 * visibility. One coroutine runs the steps in order: prepare, request, poll each frame until in
 * the room, and finally wait for a master player before calling Done. A rejected request reports
 * the join-failed message and ends the coroutine early.
 */
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
    public class JoinOrCreateRoomState : AbstractJoinRoomState
    {
        public void Enter(string roomName)
        {
            Enter();
            StartCoroutine(JoinOrCreateRoomCoroutine(roomName));
        }

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        IEnumerator JoinOrCreateRoomCoroutine(string roomName)
        {
            yield return StartCoroutine(Matchmaking.PrepareForRoom());

            // Read once so both connections create or join the room with the same visibility.
            var isPublic = Controller.IsPublic;
            var maxPlayers = Game.MaxPlayers;
            Matchmaking.Player.IsJoinedPublic = isPublic;
            if (!Matchmaking.JoinOrCreateRoom(roomName, maxPlayers, isPublic))
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                yield break;
            }

            // A true return only means the request was accepted, so this polls every frame until
            // the room is entered; there is no timeout.
            while (!Matchmaking.IsInRoom)
                yield return null;

            if (MatchmakingFollow != null)
            {
                yield return StartCoroutine(MatchmakingFollow.PrepareForRoom());

                MatchmakingFollow.Player.IsJoinedPublic = isPublic;
                if (!MatchmakingFollow.JoinOrCreateRoom(roomName, maxPlayers, isPublic))
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                    yield break;
                }

                while (!MatchmakingFollow.IsInRoom)
                    yield return null;
            }

            // Done runs only once a master player is known, even after both connections are in the
            // room.
            while (Matchmaking.MasterPlayer == null)
                yield return null;

            Done();
        }
    }
}
