/*
 * Joins an existing room by name on the main connection, then sends the follow connection, if
 * there is one, into the same room. Once a master player is known, it calls Done. The player
 * counts as public unless joining as a friend. A rejected join request on either connection
 * reports the join-failed message and stops.
 */
using RaldeRa.UnityCommon;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
    public class JoinRoomState : AbstractJoinRoomState
    {
        public void Enter(string roomName, MultiplayerController.JoinAs joinAs)
        {
            Enter();
            StartCoroutine(JoinRoomCoroutine(roomName, joinAs));
        }

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        IEnumerator JoinRoomCoroutine(string roomName, MultiplayerController.JoinAs joinAs)
        {
            yield return StartCoroutine(Matchmaking.PrepareForRoom());

            // JoinAs.Friend gives false; every other value gives true.
            Matchmaking.Player.IsJoinedPublic = (joinAs != MultiplayerController.JoinAs.Friend);

            if (!Matchmaking.JoinRoom(roomName))
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                yield break;
            }

            while (!Matchmaking.IsInRoom)
                yield return null;

            if (MatchmakingFollow != null)
            {
                yield return StartCoroutine(MatchmakingFollow.PrepareForRoom());

                // The follow connection uses the entered room's name, not roomName, and reads it
                // only after the wait above.
                if (!MatchmakingFollow.JoinRoom(Matchmaking.Room.Name))
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                    yield break;
                }

                while (!MatchmakingFollow.IsInRoom)
                    yield return null;
            }

            // Done waits until a master player is known.
            while (Matchmaking.MasterPlayer == null)
                yield return null;

            Done();
        }
    }
}
