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
	}
}
