/*
 * Joins a room from an invite id on the invite connection, then sends the invite-follow
 * connection, if there is one, into the same room by name. Unlike the other join states, Done is
 * called as soon as the connections are in the room, without waiting for a master player. While
 * the state is active, each change to the room properties triggers a version check. If the room's
 * version string differs from the local network version, the state disconnects with the
 * invalid-version message. Every failed step reports the join-failed message and stops the
 * coroutine.
 */
using RaldeRa.UnityCommon;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
    public class JoinRoomInviteState : AbstractJoinRoomState
    {
        public void Enter(string inviteId, MultiplayerController.JoinAs joinAs)
        {
            Enter();
            StartCoroutine(JoinRoomInviteCoroutine(inviteId, joinAs));
        }

        public override void StateEnter()
        {
            base.StateEnter();
            // The handler is removed again in StateExit, so the version check only runs while this
            // state is active. With no invite connection the coroutine reports the failed join.
            if (MatchmakingInvite != null)
                MatchmakingInvite.RoomPropertiesChanged += OnRoomPropertiesChanged;
        }

        public override void StateExit()
        {
            if (MatchmakingInvite != null)
                MatchmakingInvite.RoomPropertiesChanged -= OnRoomPropertiesChanged;
            base.StateExit();
        }

        IEnumerator JoinRoomInviteCoroutine(string inviteId, MultiplayerController.JoinAs joinAs)
        {
            // The flag is set on the main connection's player even though the join goes through
            // the invite connection; any joinAs other than Friend counts as public.
            Matchmaking.Player.IsJoinedPublic = (joinAs != MultiplayerController.JoinAs.Friend);

            // Checked before preparing, so a missing invite connection fails at once instead of
            // throwing on PrepareForRoom.
            if (MatchmakingInvite == null)
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                yield break;
            }

            yield return StartCoroutine(MatchmakingInvite.PrepareForRoom());

            Trace("JoinPlatformRoomCoroutine: joining room {0}", inviteId);

            if (!MatchmakingInvite.JoinRoomInvite(inviteId))
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                yield break;
            }

            while (!MatchmakingInvite.IsInRoom)
                yield return null;

            if (MatchmakingInviteFollow != null)
            {
                yield return StartCoroutine(MatchmakingInviteFollow.PrepareForRoom());

                // Uses the name of the room the invite connection entered, read only after
                // IsInRoom became true.
                if (!MatchmakingInviteFollow.JoinRoom(MatchmakingInvite.Room.Name))
                {
                    DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
                    yield break;
                }

                while (!MatchmakingInviteFollow.IsInRoom)
                    yield return null;
            }

            Done();
        }

        void OnRoomPropertiesChanged()
        {
            // The handler is attached only when MatchmakingInvite is not null, so the connection
            // exists here.
            string roomVersion = MatchmakingInvite.Room.Version;
            string localVersion = NetworkManager.GetNetworkVersionString(false);

            // Plain string comparison: any difference, even in formatting, leads to a disconnect.
            if (roomVersion != localVersion)
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_INVALID_VERSION_ERROR);
            }
        }

        void HandleCheckMatchmakingFailed(NetworkErrorCode error)
        {
            DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL);
        }
    }
}
