using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using UnityEngine;

namespace Tests.Network
{
	/// <summary>A room's way into a game as a test drives it, in this instance or through Instance.Call.</summary>
	public static class Match
	{
		/// <summary>Runs the scripted private-room launch, as the launch argument does.</summary>
		public static void Automate(string room)
		{
			var automation = AutomationManager.Instance.GetComponent<MultiplayerAutomation>();
			automation.StartCoroutine(automation.StartPrivateRoom(room));
		}

		public static void Do(string action)
		{
			MatchmakingPlayers players = Peer.Controller.Players;
			switch (action)
			{
				case "RecruitAI": players.RecruitAI(); break;
				case "DismissAI": players.DismissAI(); break;
				case "Kick": players.KickAllUnreadyPlayers(); break;
				case "Ready": Peer.Matchmaking.Player.IsReady = true; break;
				case "Unready": Peer.Matchmaking.Player.IsReady = false; break;
				case "Leave": Peer.Controller.StopMatchmaking(); break;
				case "Chat": Peer.Controller.Chat.RPCMatchmakingChatMessage(ChatMessage.MP_CHAT_GREETING); break;
				case "EndTurn": NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(Game.Instance.LocalPlayer.Id); break;
				case "Launch":
					var automation = AutomationManager.Instance.GetComponent<MultiplayerAutomation>();
					automation.StartCoroutine(automation.StartMPFromLaunch());
					break;
			}
		}

		/// <summary>The master sets a hero-select timer of the given seconds and sends its countdown.</summary>
		public static void Timer(int seconds)
		{
			Game.Instance.ActiveGameplayModifiers.Clear();
			Game.Instance.ActiveGameplayModifiers[new GameplayModifierEngineData()] = new GameplayModifierTimersEngineData { HeroSelectTimer = { Duration = seconds } };
			Peer.Controller.StateMachine.GetState<InPlayerSelectionState>().SendPlayerSetupCountdown();
		}

		public static bool IsCountingDown() { return Peer.Controller.StateMachine.GetState<InPlayerSelectionState>().IsCountdown; }

		public static string LastChatLine()
		{
			MatchmakingChatItem item = Peer.Controller.Chat.MatchmakingChatBacklog.Last();
			return item.Sender + ": " + item.Message;
		}

		public static string Queue()
		{
			return string.Format("full={0} {1}", Peer.Controller.IsRoomFull, string.Join(",", PreGameQueue.Instance.Players.Select(p => p.GetType().Name.Replace("Queued", "").Replace("Player", "") + (p.IsReady ? " ready" : ""))));
		}

		/// <summary>The matchmaking state, the front end's state and the scene.</summary>
		public static string Where()
		{
			string frontend = FrontendManager.HasInstance ? FrontendManager.Instance.StateMachine.CurrentState.GetType().Name : "-";
			return Peer.State() + " " + frontend + " " + Application.loadedLevelName;
		}

		public static bool IsPlaying() { return Game.HasInstance && Game.Instance.State == GameState.Play; }
		/// <summary>Whether this peer's player is on turn, where the game waits, as no one plays it here.</summary>
		public static bool IsOnTurn() { return Game.Instance.TurnManager.Current == Game.Instance.LocalPlayer && Game.Instance.LocalPlayer.TurnState == TurnState.OnTurn; }
		public static int Round() { return Game.Instance.TurnIndex; }
		public static bool HasDeparted() { return Game.Instance.Players.Any(p => p.PlayerGameState == PlayerGameState.Left); }
		public static bool IsMasterAndAuthority() { return Game.Instance.IsMasterClient && Game.Instance.IsAuthority; }
		public static bool IsMasterAndNotAuthority() { return Peer.IsMaster() && !Game.Instance.IsAuthority; }

		/// <summary>The game as this peer sees it: whose turn, the players with their heroes and places, the tiles.</summary>
		public static string DescribeGame()
		{
			Game game = Game.Instance;
			return string.Format("master={0} authority={1} players={2} tiles={3}", game.MasterClientPlayerId, game.AuthorityPlayerId,
				string.Join(",", game.Players.OrderBy(p => p.Info.Id).Select(p => p.Info.Name + ":" + p.Hero.AssetIdString + "@" + p.Hero.MapPos)),
				string.Join("", game.TileManager.AllTiles.Select(t => (int)t.Type)));
		}
	}
}
