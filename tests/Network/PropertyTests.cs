/*
 * Checks that player and room properties reach both members of a room, and how the master role and
 * kicks behave. Both tests use InOneRoom, which MessageTests also uses to put two instances in one
 * room.
 */
using Xunit;

namespace Tests.Network
{
	public class PropertyTests
	{
		/// <summary>
		/// This instance creates Code_2222 and so becomes master. The final wait also needs this
		/// side to have seen the other connect, not just the other's IsInRoom.
		/// </summary>
		internal static Instance InOneRoom()
		{
			Instance other = RoomTests.Meet("bob", false);
			Peer.Create("Code_2222", false, true);
			Server.Run(Peer.IsInRoom, other);
			other.Call("Join", "Code_2222");
			Server.Run(() => (bool)other.Call("IsInRoom") && Peer.Has("RemotePlayerConnected bob"), other);
			return other;
		}

		[Fact]
		public void PlayerAndRoomPropertiesReachEveryMemberTheSetterIncluded()
		{
			using (new Server())
			using (Instance other = InOneRoom())
			{
				Assert.Equal("alice,bob", other.Call("PlayerNames"));
				other.Call("SetPlayer", true, false, "Code_2222", 7L);
				Server.Run(() => Peer.DescribePlayer("bob") == "ready=True public=False group=Code_2222 follow=7", other);
				Server.Run(() => (bool)other.Call("Has", "PlayerPropertiesChanged bob"), other);
				Assert.Equal("bob", Peer.Matchmaking.FindPlayerByFollowId((RaldeRa.ArmelloEngine.NetworkPlayerId)7).Name);

				Peer.Matchmaking.Room.MaxPlayers = 2;
				Peer.Matchmaking.Room.SetProperty("QueuedAIPlayers", new[] { 4, 3 });
				Peer.SetRoom(true, true);
				Server.Run(() => (string)other.Call("DescribeRoom") == "open=True public=True max=2 version=dev ai=4,3", other);
				Server.Run(() => Peer.Has("RoomPropertiesChanged"), other);
			}
		}

		[Fact]
		public void TheMasterRoleGoesOnWhenTheMasterLeavesAndAKickedPlayerIsDisconnected()
		{
			using (new Server())
			using (Instance other = InOneRoom())
			{
				Peer.Kick("bob");
				// A kicked player is disconnected from the service, not just from the room.
				Server.Run(() => (bool)other.Call("Has", "Disconnected") && Peer.Has("RemotePlayerDisconnected bob"), other);

				other.Call("Connect", "bob", false);
				Server.Run(() => (bool)other.Call("IsConnected"), other);
				other.Call("Join", "Code_2222");
				Server.Run(() => (bool)other.Call("IsInRoom"), other);
				Peer.Leave();
				Server.Run(() => (bool)other.Call("Has", "RemotePlayerDisconnected alice"), other);
				// Left alone after this instance leaves, the other becomes master, and the event
				// names the old master first.
				Assert.True((bool)other.Call("Has", "MasterPlayerSwitched alice bob"));
			}
		}
	}
}
