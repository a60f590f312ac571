using RaldeRa.ArmelloEngine;
using Xunit;

namespace Tests.Network
{
	/// <summary>
	/// From a full room to a running game, with two instances of the started program, each of its
	/// own so that nothing of an earlier test's program takes part.
	/// </summary>
	public class MatchTests
	{
		const string Selection = "InPlayerSelectionState ChooseHeroState Frontend";

		static object M(Instance i, string method, params object[] args) { return i.Call(typeof(Match), method, args); }
		static bool All(Instance a, Instance b, string method, object value) { return Equals(M(a, method), value) && Equals(M(b, method), value); }

		/// <summary>Two programs, the second joined to the first's private room by its code.</summary>
		static void InOneRoom(Instance a, Instance b)
		{
			a.Call("Start", false, true, 1);
			Server.Run(() => (bool)a.Call("InRoom"), a);
			b.Call("Start", false, true, 2);
			Server.Run(() => (bool)b.Call("InRoom"), a, b);
			b.Call("Do", "JoinRoomCode", (string)a.Call("RoomCode"));
			Server.Run(() => (bool)b.Call("InRoom") && Equals(b.Call("RoomName"), a.Call("RoomName")) && (int)b.Call("NumPlayers") == 2, a, b);
		}

		/// <summary>The room filled with AI by its master and everyone ready: the countdown runs out into hero selection.</summary>
		static void InHeroSelection(Instance a, Instance b)
		{
			InOneRoom(a, b);
			M(a, "Do", "RecruitAI");
			M(a, "Do", "Ready");
			M(b, "Do", "Ready");
			Server.Run(() => All(a, b, "Where", Selection), a, b);
		}

		/// <summary>Both programs launched into the private room by script, its free seats filled with AI, playing one game.</summary>
		static void Playing(Instance a, Instance b)
		{
			M(a, "Automate", "Friends");
			Server.Run(() => (bool)a.Call("InRoom"), a);
			M(b, "Automate", "Friends");
			Server.Run(() => (bool)b.Call("InRoom") && (int)b.Call("NumPlayers") == 2, a, b);
			M(a, "Do", "RecruitAI");
			Server.Run(() => All(a, b, "IsPlaying", true), a, b);
		}

		[Fact]
		public void ScriptedPrivateRoomLaunchesPlayTheSameGameAndTheHostsDepartureHandsOverMasterAndAuthority()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				Playing(a, b);
				Assert.Equal("InGameState - Game Loading", M(a, "Where"));
				Assert.Equal(M(a, "DescribeGame"), M(b, "DescribeGame"));

				M(a, "Do", "Leave");
				Server.Run(() => (bool)M(b, "IsMasterAndAuthority"), b);
			}
		}

		/// <summary>
		/// The game waits in the turn of one of the two humans, as no one plays it. The other human
		/// leaves, or the one on turn does; the one who stays sees the turns go on past the departed
		/// player, round to its own turn, and stays master and authority.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheTurnsOfAHumanWhoLeftTheGameAreEndedByTheProgramThatStays(bool leavesInOwnTurn)
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				Playing(a, b);
				Server.Run(() => (bool)M(a, "IsOnTurn") || (bool)M(b, "IsOnTurn"), a, b);
				Instance onTurn = (bool)M(a, "IsOnTurn") ? a : b, other = onTurn == a ? b : a;
				Instance leaver = leavesInOwnTurn ? onTurn : other, stayer = leavesInOwnTurn ? other : onTurn;
				M(leaver, "Do", "Leave");
				Server.Run(() => (bool)M(stayer, "HasDeparted"), stayer);
				int round = (int)M(stayer, "Round");
				if (!leavesInOwnTurn)
				{
					M(stayer, "Do", "EndTurn");
				}
				Server.Run(() => (bool)M(stayer, "IsOnTurn") && (leavesInOwnTurn || (int)M(stayer, "Round") > round), stayer);
				Assert.True((bool)M(stayer, "IsMasterAndAuthority"));
			}
		}

		[Fact]
		public void ChatLineReachesEveryMemberOfTheRoom()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				InOneRoom(a, b);
				M(b, "Do", "Chat");
				string name = System.Environment.UserName;
				Server.Run(() => All(a, b, "LastChatLine", name + ": " + name + " says hello"), a, b);
			}
		}

		[Fact]
		public void QueueFillsWithAIKeepsReadyFlagsDismissesTheAIAndKicksTheUnready()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				InOneRoom(a, b);
				Assert.Equal("full=False Local,Remote", M(b, "Queue"));
				M(a, "Do", "RecruitAI");
				M(a, "Do", "Ready");
				Server.Run(() => Equals(M(b, "Queue"), "full=True Local,Remote ready,AI ready,AI ready"), a, b);
				M(a, "Do", "DismissAI");
				Server.Run(() => Equals(M(b, "Queue"), "full=False Local,Remote ready"), a, b);
				M(a, "Do", "Kick");
				Server.Run(() => (int)a.Call("NumPlayers") == 1 && Equals(M(b, "Where"), "DisconnectedState MainMenuState Frontend"), a, b);
				Assert.Equal("Disconnected from the game server", b.Call("Prompt"));
			}
		}

		[Fact]
		public void CountdownOfAFullReadyRoomCancelsWhenAPlayerUnreadiesAndLaunchesHeroSelectionWithItsTimerWhenItRunsOut()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				InOneRoom(a, b);
				M(a, "Do", "RecruitAI");
				M(a, "Do", "Ready");
				M(b, "Do", "Ready");
				Server.Run(() => Equals(a.Call("State"), "CountdownState") && Equals(b.Call("State"), "CountdownState"), a, b);
				M(b, "Do", "Unready");
				Server.Run(() => (bool)a.Call("InRoom") && (bool)b.Call("InRoom"), a, b);
				M(a, "Do", "Ready");
				M(b, "Do", "Ready");
				Server.Run(() => All(a, b, "Where", Selection), a, b);
				Server.Run(() => All(a, b, "IsCountingDown", true), a, b);
			}
		}

		[Fact]
		public void RestartedHeroSelectTimerRunsOutOnceThenForcesTheMissingChoiceAndLaunchesTheSameGameOnEveryPeer()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				InHeroSelection(a, b);
				M(b, "Do", "Confirm");
				M(a, "Timer", 1);
				M(a, "Timer", 4);
				var restarted = System.DateTime.UtcNow;
				Server.Run(() => System.DateTime.UtcNow > restarted.AddSeconds(2), a, b);
				Assert.Equal(Selection, M(a, "Where"));
				Server.Run(() => All(a, b, "IsPlaying", true), a, b);
				Assert.Equal(M(a, "DescribeGame"), M(b, "DescribeGame"));
			}
		}

		[Fact]
		public void APlayerDroppingOutOfHeroSelectionReturnsTheOthersToTheRoom()
		{
			using (new Server())
			using (var a = new Instance())
			using (var b = new Instance())
			{
				InHeroSelection(a, b);
				M(a, "Do", "Leave");
				Server.Run(() => Equals(M(b, "Where"), "InRoomState MultiplayerQueueState Frontend"), a, b);
				Assert.False((bool)M(b, "IsPlaying"));
			}
		}

		[Fact]
		public void LaunchIntoMultiplayerOpensTheQueueInARoomOfOnesOwn()
		{
			using (new Server())
			using (var a = new Instance())
			{
				M(a, "Do", "Launch");
				Server.Run(() => Equals(M(a, "Where"), "InRoomState MultiplayerQueueState Frontend"), a);
				Assert.StartsWith("Code_", (string)a.Call("RoomName"));
			}
		}
	}
}
