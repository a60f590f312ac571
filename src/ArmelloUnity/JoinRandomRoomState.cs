/*
 * Joins any open room on the main connection and then, if a follow connection exists, sends it
 * into the same room by name, finishing once a master player is known. The player is marked public
 * before the random join. When the random join fails, the override reports no room and asks the
 * controller to create a public room. A failed join of a named room takes the same path.
 */
using RaldeRa.UnityCommon;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
    public class JoinRandomRoomState : AbstractJoinRoomState
    {
        public void Enter()
        {
            base.Enter();
            StartCoroutine(JoinRandomRoomCoroutine());
        }

        public override void StateEnter()
        {
            base.StateEnter();
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        IEnumerator JoinRandomRoomCoroutine()
        {
            yield return StartCoroutine(Matchmaking.PrepareForRoom());

            // Random joins only go to public rooms, so the flag is set to true here without
            // checking the controller.
            Matchmaking.Player.IsJoinedPublic = true;
            if (!Matchmaking.JoinRandomRoom())
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                yield break;
            }

            while (!Matchmaking.IsInRoom)
                yield return null;

            if (MatchmakingFollow != null)
            {
                yield return StartCoroutine(MatchmakingFollow.PrepareForRoom());

                // Matchmaking.Room is read only after the loop above has seen IsInRoom, so the
                // follow connection targets the room the main connection actually entered.
                if (!MatchmakingFollow.JoinRoom(Matchmaking.Room.Name))
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                    yield break;
                }

                while (!MatchmakingFollow.IsInRoom)
                    yield return null;
            }

            while (Matchmaking.MasterPlayer == null)
                yield return null;

            Done();
        }

        protected override void OnJoinRandomRoomFailed(NetworkErrorCode errorCode)
        {
            Log.Trace(LogTag.Matchmaking, "OnPhotonRandomJoinFailed: Can't join random room! A JoinRandom room call failed, most likely there are no rooms available. Creating a new room.");
            // Failure is not reported as an error here; the player ends up hosting a new public
            // room instead.
            Controller.CreatePublicRoom();
        }

        protected override void OnJoinRoomFailed(NetworkErrorCode errorCode)
        {
            // A failed join of a specific room is handled like finding no random room.
            OnJoinRandomRoomFailed(errorCode);
        }
    }
}
