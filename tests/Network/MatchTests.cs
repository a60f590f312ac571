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
	
		[Fact]
		public void ChatLineReachesEveryMemberOfTheRoom()
		{
			using (new Server())
			using (Instance other = MatchmakingTests.TwoInOneRoom())
			{
				Other(other, "Do", "Chat");
				string line = Peer.Matchmaking.Player.Name + ": " + Peer.Matchmaking.Player.Name + " says hello";
				Server.Run(() => Match.LastChatLine() == line && (string)Other(other, "LastChatLine") == line, other);
			}
		}

		[Fact]
		public void QueueFillsWithAIKeepsReadyFlagsDismissesTheAIAndKicksTheUnready()
		{
			using (new Server())
			using (Instance other = MatchmakingTests.TwoInOneRoom())
			{
				Assert.Equal("full=False Local,Remote", Match.Queue());
				Other(other, "Do", "RecruitAI");
				other.Call("Do", "Ready", null);
				Server.Run(() => Match.Queue() == "full=True Local,Remote ready,AI ready,AI ready", other);
				Other(other, "Do", "DismissAI");
				Server.Run(() => Match.Queue() == "full=False Local,Remote ready", other);
				Other(other, "Do", "Kick");
				Server.Run(() => (int)other.Call("NumPlayers") == 1, other);
			}
		}
	}
}
