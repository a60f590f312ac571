/*
 * Checks which members of a two-instance room receive a test message for each way of sending it,
 * where this instance created the room and is its master.
 */
using Xunit;

namespace Tests.Network
{
	public class MessageTests
	{
		[Fact]
		public void MessagesReachAllOthersOrTheMaster()
		{
			Peer.Listen();
			try
			{
				using (new Server())
				using (Instance other = PropertyTests.InOneRoom())
				{
					other.Call("Listen");
					Peer.Say("all", "1");
					Peer.Say("others", "2");
					other.Call("Say", "master", "3");
					// The other instance isn't master, so its ifMaster message is dropped and 4
					// appears in neither list.
					other.Call("Say", "ifMaster", "4");
					Peer.Say("ifMaster", "5");
					other.Call("Say", "all", "7");
					// The two instances send at once, so only the order of one sender's messages is kept.
					Server.Run(() => Peer.Heard().Length == 4 && ((string[])other.Call("Heard")).Length == 4, other);
					Assert.Equal(new[] { "Hello 1", "Hello 3", "Hello 5", "Hello 7" }, Peer.Heard());
					Assert.Equal(new[] { "Hello 1", "Hello 2", "Hello 5", "Hello 7" }, other.Call("Heard"));
				}
			}
			finally
			{
				Peer.StopListening();
			}
		}
	}
}
