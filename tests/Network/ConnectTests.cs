using RaldeRa.UnityCommon;
using Xunit;

namespace Tests.Network
{
	public class ConnectTests
	{
		[Fact]
		public void ConnectsWithItsVersionAndNameAndMeetsAnotherInstance()
		{
			using (new Server())
			{
				Scene.Start();
				using (var other = new Instance())
				{
					Peer.Connect("alice", false);
					other.Call("Connect", "bob", false);
					Server.Run(() => Peer.IsConnected() && (bool)other.Call("IsConnected"), other);
					Assert.True(Peer.Matchmaking.IsInitialized);

					Peer.Create("Code_0001", false, true);
					Server.Run(Peer.IsInRoom, other);
					other.Call("Join", "Code_0001");
					Server.Run(() => (bool)other.Call("IsInRoom") && Peer.NumPlayers() == 2, other);
					Assert.Equal("alice,bob", other.Call("PlayerNames"));
					Assert.Equal("dev", Peer.Matchmaking.Room.Version);
				}
			}
		}

		[Fact]
		public void AFailedConnectDisconnectsWithTheConnectError()
		{
			new Server().GameServer.Dispose();
			Scene.Start();
			Peer.Connect("alice", false);
			Server.Run(() => Peer.Has("Disconnected"));
			Assert.Equal(new[] { "DisconnectingWithError " + StringTable.Strings.MP_MSG_CONNECT_FAIL, "Disconnected" }, Peer.Events);
			Assert.False(Peer.IsConnected());
			Server.Leave();
		}

		[Fact]
		public void ALostConnectionDisconnectsWithTheDisconnectedError()
		{
			using (var server = new Server())
			{
				Scene.Start();
				Peer.Connect("alice", false);
				Server.Run(Peer.IsConnected);
				server.GameServer.Dispose();
				Server.Run(() => Peer.Has("Disconnected"));
				Assert.Equal(new[] { "DisconnectingWithError " + StringTable.Strings.MP_MSG_DISCONNECTED, "Disconnected" }, Peer.Events);
				Assert.False(Peer.IsConnected());
			}
		}
	}
}
