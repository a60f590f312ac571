/*
 * Checks room creation, joining by name, join-or-create and random joins between this instance and
 * a second one. Each test starts from Meet, which boots the scene and connects both instances.
 * Failures come back as events that name a reason.
 */
using Xunit;

namespace Tests.Network
{
	public class RoomTests
	{
		internal static Instance Meet(string otherName, bool otherDebug)
		{
			Scene.Start();
			var other = new Instance();
			Peer.Connect("alice", false);
			other.Call("Connect", otherName, otherDebug);
			// Both sides must be connected before any room call.
			Server.Run(() => Peer.IsConnected() && (bool)other.Call("IsConnected"), other);
			return other;
		}

		[Fact]
		public void CreatesNamedAndPublicRoomsAndReportsANameClash()
		{
			using (new Server())
			using (Instance other = Meet("bob", false))
			{
				Peer.Create("Code_1234", false, false);
				Server.Run(Peer.IsInRoom, other);
				// Creating a room also joins it, with CreatedRoom coming first.
				Assert.Equal(new[] { "CreatedRoom", "JoinedRoom Code_1234" }, Peer.Events.GetRange(0, 2));

				other.Call("Create", "Code_1234", false, false);
				Server.Run(() => (bool)other.Call("Has", "CreateRoomFailed RoomNameAlreadyExists"), other);

				// A null name still gives a room. This one is public and open, unlike the first
				// room, which is private and closed.
				other.Call("Create", null, true, true);
				Server.Run(() => (bool)other.Call("IsInRoom"), other);
				Assert.Equal("open=True public=True max=4 version=dev ai=", other.Call("DescribeRoom"));
				Assert.Equal("open=False public=False max=4 version=dev ai=", Peer.DescribeRoom());
			}
		}

		[Fact]
		public void JoinsOrCreatesAndJoinsByNameOnlyAnOpenRoomOfItsVersion()
		{
			using (new Server())
			using (Instance other = Meet("bob", true))
			{
				Peer.JoinOrCreate("ARMELLODEBUG");
				Server.Run(Peer.IsInRoom, other);
				Assert.Contains("CreatedRoom", Peer.Events);

				other.Call("Join", "ARMELLODEBUG");
				// The other was connected as a debug client, so the room made with the non-debug
				// version isn't found; reconnecting as non-debug lets it join.
				Server.Run(() => (bool)other.Call("Has", "JoinRoomFailed RoomDoesNotExist"), other);
				other.Call("Disconnect");
				other.Call("Connect", "bob", false);
				Server.Run(() => (bool)other.Call("IsConnected"), other);

				other.Call("JoinOrCreate", "ARMELLODEBUG");
				Server.Run(() => (bool)other.Call("IsInRoom") && Peer.Has("RemotePlayerConnected bob"), other);

				other.Call("Leave");
				Server.Run(() => Peer.Has("RemotePlayerDisconnected bob") && (bool)other.Call("Has", "LeftRoom"), other);
				Peer.SetRoom(false, false);
				other.Call("Join", "ARMELLODEBUG");
				// Once the room is closed and private, joining it by name fails with Failure
				// rather than RoomDoesNotExist.
				Server.Run(() => (bool)other.Call("Has", "JoinRoomFailed Failure"), other);
			}
		}

		[Fact]
		public void JoinsARandomRoomOnlyWhenOneIsPublicAndOpen()
		{
			using (new Server())
			using (Instance other = Meet("bob", false))
			{
				Peer.Create("Code_1111", false, true);
				Server.Run(Peer.IsInRoom, other);
				other.Call("JoinRandom");
				Server.Run(() => (bool)other.Call("Has", "JoinRandomRoomFailed RoomDoesNotExist"), other);

				Peer.Events.Clear();
				Peer.SetRoom(true, true);
				// Events were cleared just before, so the two entries follow SetRoom's two
				// settings. The random join waits for them so that the room is public before the
				// other searches.
				Server.Run(() => Peer.Count("RoomPropertiesChanged") == 2, other);
				other.Call("JoinRandom");
				Server.Run(() => (bool)other.Call("IsInRoom"), other);
				Assert.Equal("Code_1111", other.Call("RoomName"));
			}
		}
	}
}
