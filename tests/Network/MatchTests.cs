using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using Xunit;

namespace Tests.Network
{
	/// <summary>From a full room to a running game, with two instances of the started program.</summary>
	public class MatchTests
	{
		static object Other(Instance other, string method, params object[] args) { return other.Call(typeof(Match), method, args); }

		[Fact]
		public void ScriptedPrivateRoomLaunchesMeetChooseHeroesAndPlayTheSameGame()
		{
			using (new Server())
			{
				Scene.Start();
				using (var other = new Instance())
				{
					Other(other, "Automate", "Friends");
					Server.Run(() => (bool)other.Call("InRoom"), other);
					Match.Automate("Friends");
					Server.Run(() => Peer.InRoom() && Peer.NumPlayers() == 2, other);
					Other(other, "Do", "RecruitAI");
					Server.Run(() => Peer.State() == "InPlayerSelectionState", other);
					Server.Run(() => Match.IsPlaying() && (bool)Other(other, "IsPlaying"), other);
					Assert.Equal("InGameState - Game Loading", Match.Where());
					Assert.Equal(Other(other, "DescribeGame"), Match.DescribeGame());
				}
			}
		}
	}
}
