using System;
using RaldeRa.ArmelloUnity;
using Xunit;

namespace Tests.Network
{
	public class KeepAliveTests
	{
		[Fact]
		public void APeerSilentForFourSecondsIsTimedOutUntilItIsHeardAgain()
		{
			int changes = 0;
			Action<NetworkPlayer> onChanged = p => changes++;
			NetworkPlayer.Message.TimedOutChanged.Add(onChanged);
			// Game time runs four times as fast in both instances, so 4 s pass in one real second.
			Peer.SetTimeScale(4);
			try
			{
				using (new Server())
				using (Instance other = PropertyTests.InOneRoom())
				{
					other.Call("SetTimeScale", 4f);
					DateTime until = DateTime.UtcNow.AddSeconds(2);
					Server.Run(() => DateTime.UtcNow > until, other);
					string heard = Peer.DescribeKeepAlive("bob");
					Assert.StartsWith("timedOut=False alive=1", heard);
					Assert.DoesNotContain("confirmedMessage=0", heard);
					Assert.Equal(0, changes);

					// The other instance stops running frames: nothing more comes from it.
					Server.Run(() => Peer.DescribeKeepAlive("bob").StartsWith("timedOut=True alive=0"));
					Assert.Equal(1, changes);
					Server.Run(() => Peer.DescribeKeepAlive("bob").StartsWith("timedOut=False"), other);
					Assert.Equal(2, changes);
				}
			}
			finally
			{
				Peer.SetTimeScale(1);
				NetworkPlayer.Message.TimedOutChanged.Remove(onChanged);
			}
		}
	}
}
