/*
 * Checks the Steam player and room types, whose member and lobby values go through Steamworks
 * lobby data. Also checks two controller flows where invites are unsupported.
 */
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;
using Steamworks;
using Xunit;

namespace Tests.Network
{
	public class SteamTests
	{
		[Fact]
		public void MemberPropertiesAreCachedThenSentWhenTheLobbyIsJoinedAndReadBackByPeers()
		{
			CSteamID lobby = new CSteamID(9001);
			// The local player starts without a lobby, so values set now are held until it has
			// one.
			var local = new NetworkPlayerSteam(SteamUser.GetSteamID(), new CSteamID(), true, 0);
			local.IsReady = true;
			local.FriendGroup = "Code_1234";
			// A non-local view of the same Steam user, already in the lobby, which has read
			// nothing yet.
			var seen = new NetworkPlayerSteam(SteamUser.GetSteamID(), lobby, false, 1);
			Assert.Null(seen.FriendGroup);

			// Giving the local player a lobby sends the held values, and the view picks them up on
			// its next lobby data update.
			local.LobbySteamID = lobby;
			seen.OnLobbyDataUpdate();
			Assert.True(seen.IsReady);
			Assert.Equal("Code_1234", seen.FriendGroup);
			// Setting IsReady on a non-local player leaves the value it read.
			seen.IsReady = false;
			Assert.True(seen.IsReady);

			// Clearing the local player's properties removes them from the lobby, so the view
			// reads defaults again.
			local.ClearAllProperties();
			seen.OnLobbyDataUpdate();
			Assert.False(seen.IsReady);
			Assert.Null(seen.FriendGroup);
			Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(lobby));

			// The local player made before any lobby reads its own values back once in one.
			var early = new NetworkPlayerSteam(true, 0);
			early.FriendGroup = "Code_5678";
			early.LobbySteamID = new CSteamID(9003);
			early.OnLobbyDataUpdate();
			Assert.Equal("Code_5678", early.FriendGroup);
		}

		[Fact]
		public void LobbySettingsAndPropertiesReadBack()
		{
			var room = new NetworkRoomSteam(new CSteamID(9002));
			Assert.False(room.HasProperty(NetworkRoomSteam.PropertyVersion));
			room.Name = "Code_4321";
			room.MaxPlayers = 4;
			room.IsOpen = true;
			room.IsPublic = false;
			room.Version = "dev";
			room.SetProperty("QueuedAIPlayers", new[] { 4, 3 });

			Assert.Equal("open=True public=False max=4 players=0 version=dev ai=4,3", string.Format("open={0} public={1} max={2} players={3} version={4} ai={5}",
				room.IsOpen, room.IsPublic, room.MaxPlayers, room.NumPlayers, room.Version, string.Join(",", room.GetProperty<int[]>("QueuedAIPlayers"))));
			Assert.True(room.HasProperty(NetworkRoomSteam.PropertyVersion));
			// The name is stored with surrounding quotes.
			Assert.Equal("\"Code_4321\"", room.GetLobbyData()["name"]);
			Assert.Equal(5, room.GetLobbyData().Count);
		}

		[Fact]
		public void InvitingFriendsWhereInvitesAreUnsupportedShowsTheErrorAndStaysInTheRoom()
		{
			using (new Server())
			{
				Scene.Start();
				Peer.Start(false, true, 1);
				Server.Run(Peer.InRoom);
				// After the failed invite, the controller stays in InRoomState and shows the
				// matchmaking error prompt.
				Peer.Do("InviteFriends", null);
				Assert.Equal("InRoomState", Peer.State());
				Assert.Equal(StringTable.Strings.MP_MSG_PS4_MATCHMAKING_ERROR, Peer.Prompt());
			}
		}

		[Fact]
		public void JoiningFromAnInviteWhereInvitesAreUnsupportedDisconnectsWithTheJoinError()
		{
			using (new Server())
			{
				Scene.Start();
				Peer.ListenToController();
				Peer.Do("JoinRoomInvite", "Code_1234");
				// Waits for both the join-fail error and DisconnectedState; no room is left
				// afterwards.
				Server.Run(() => Peer.Says("Error " + StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL) && Peer.State() == "DisconnectedState");
				Assert.Null(Peer.RoomName());
			}
		}
	}
}
