/*
 * Runs the program from its splash screen into the front end and through meta-game flows. These
 * are a launch argument starting a single player game, going from the game scene back to the front
 * end and into a second game, carrying gameplay options and house rules into the next game, the
 * prologue, saving and continuing, leaving and destroying games, and the session analytics saved
 * on quit. Frontend is the shared start-up helper, also used by the hero select tests, and the
 * Host.Program flags set before it choose what happens on load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using RaldeRa.Common;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class MetaGameTests
	{
		/// <summary>
		/// Gameplay modifier and option assets are looked up by their id strings.
		/// </summary>
		static GameplayModifierAsset Modifier(string id) { return GameDatabaseManager.Instance.GetGameplayModifierAsset(GameDatabaseAssetId.FromString(id)); }
		static GameplayModifierOptionAsset Option(string id) { return GameDatabaseManager.Instance.GetGameplayModifierOptionAsset(GameDatabaseAssetId.FromString(id)); }

		/// <summary>
		/// Starts the scene, force-skips the splash screen, steps up to 10 frames until the
		/// Frontend level is loaded plus one more, then returns the front end manager.
		/// </summary>
		internal static FrontendManager Frontend()
		{
			Scene.Start();
			Object.FindObjectOfType<SplashScreen>().ForceSkip();
			for (int i = 0; i < 10 && Application.loadedLevelName != "Frontend"; i++) Scene.Frames(1);
			Scene.Frames(1);
			return FrontendManager.Instance;
		}

		[Fact]
		public void LaunchArgumentStartsASinglePlayerGameWithAIPlayersAndSavedOptions()
		{
			Scene.Start();
			// The option is set before launch, and the launched game has quick AI turns enabled.
			OptionsController.Instance.SetGameplayOption(Modifier("ModifierQuickAITurns"), Option("QuickAITurnsOn"));
			Host.Program.StartSinglePlayer = true;
			FrontendManager frontend = Frontend();
			Game game = Game.Instance;
			Assert.Equal(GameMode.Singleplayer, game.GameMode);
			Assert.Equal(new[] { PlayerType.Local, PlayerType.AI, PlayerType.AI, PlayerType.AI }, game.Players.Select(p => p.Info.Type));
			Assert.True(game.IsMasterClient && game.IsAuthority && game.QuickAITurnsEnabled);
			Assert.Equal(PlayerGameState.PreGameSetup, game.LocalPlayer.PlayerGameState);
			// The on-load flag is false once the launch has made the game.
			Assert.False(MetaGame.Instance.StartSinglePlayerGameOnLoad);

			// The hero choice is shown first; confirming it goes into the running game.
			var choose = frontend.StateMachine.GetState<ChooseHeroState>();
			Assert.True(frontend.StateMachine.IsCurrentState<ChooseHeroState>());
			choose.OnConfirmButtonPressed();
			Assert.Equal(ChooseHeroState.DisplayState.StartGame, choose.CurrentChooseHeroState);
			for (int i = 0; i < 10 && Game.Instance.State != GameState.Play; i++) Scene.Frames(1);
			Assert.Equal("Game Loading", Application.loadedLevelName);
			Assert.Equal(GameState.Play, Game.Instance.State);
			// Four distinct hero asset ids show that each player got a different hero.
			Assert.Equal(4, Game.Instance.Players.Select(p => p.Hero.CreatureConfig.AssetId).Distinct().Count());
		}

		[Fact]
		public void ASecondGameInOneRunHasTheCamerasAndOverlayOfItsOwnScene()
		{
			Host.Program.StartSinglePlayer = true;
			Frontend().StateMachine.GetState<ChooseHeroState>().OnConfirmButtonPressed();
			for (int i = 0; i < 10 && Application.loadedLevelName != "Game Loading"; i++) Scene.Frames(1);
			Assert.True(CameraManager.HasInstance && OverlayUI.HasInstance);

			// Back in the front end the game scene's singletons are gone, and the main menu opens.
			App.Instance.LoadLevel("Frontend");
			for (int i = 0; i < 5 && Application.loadedLevelName != "Frontend"; i++) Scene.Frames(1);
			Assert.False(CameraManager.HasInstance || OverlayUI.HasInstance);
			Assert.True(FrontendManager.Instance.StateMachine.IsCurrentState<MainMenuState>());

			MetaGame.Instance.StartSingleplayerGame();
			FrontendManager.Instance.StateMachine.GetState<ChooseHeroState>().OnConfirmButtonPressed();
			for (int i = 0; i < 10 && Application.loadedLevelName != "Game Loading"; i++) Scene.Frames(1);
			CameraManager manager = CameraManager.Instance;
			// The second game's manager points at the new scene's map camera controller and main
			// camera, and no blur component remains.
			Assert.Same(Object.FindObjectOfType<MapCameraController>(), manager.MapCameraController);
			Assert.Same(Camera.main, manager.MapCamera);
			Assert.True(manager.MainUICamera != null && manager.OverlayUICamera != null);
			Assert.Null(Object.FindObjectOfType<Blur>());
		}

		[Fact]
		public void OptionChangedInTheMenuIsSavedAndReachesTheNextGame()
		{
			FrontendManager frontend = Frontend();
			OptionsController.Instance.SetGameplayOption(Modifier("ModifierQuickAITurns"), Option("QuickAITurnsOff"));
			// The context is set before entering the options state, so it opens as the front-end
			// menu.
			frontend.StateMachine.GetState<GameplayOptionsState>().Context = GameplayModifierMenuContext.Frontend;
			frontend.StateMachine.ChangeState<GameplayOptionsState>();
			GameplayModifierUIEntry entry = frontend.StateMachine.GetState<GameplayOptionsState>().Entries.Single(e => e.GameplayModifier == Modifier("ModifierQuickAITurns"));
			Assert.Same(Option("QuickAITurnsOff"), entry.GetSelectedOptionAsset());
			entry.SelectOption(Option("QuickAITurnsOn"));
			// Select confirms the menu and returns to the main menu; the next single player game
			// then starts with quick AI turns on.
			UINavigationPanel.Instance.OnInputAction("Select");
			Assert.True(frontend.StateMachine.IsCurrentState<MainMenuState>());
			MetaGame.Instance.StartSingleplayerGame();
			Assert.True(Game.Instance.QuickAITurnsEnabled);
		}

		[Fact]
		public void CustomGameKeepsTheHouseRulesChosenInTheLobby()
		{
			FrontendManager frontend = Frontend();
			// With the viewed flag cleared, the house rules state shows its first-time warning,
			// which is answered yes.
			SaveGame.Instance.SetBool(SaveGameCategory.Tutorial, "HOUSE_RULES_MESSAGE_VIEWED", false);
			var rules = frontend.StateMachine.GetState<HouseRulesState>();
			rules.Context = GameplayModifierMenuContext.CustomGameLobby;
			frontend.StateMachine.ChangeState<HouseRulesState>();
			Assert.Equal(StringTable.Strings.OPTIONS_HOUSE_RULES_FIRST_TIME_WARNING, frontend.Prompt.Text);
			frontend.Prompt.Answer(true);
			rules.Entries.Single(e => e.GameplayModifier == Modifier("HouseRuleNoProgress")).SelectOption(Option("HouseRuleNoProgressOn"));
			// Confirming in the custom lobby context starts a custom singleplayer game with the
			// chosen house rule active and quick AI turns off.
			UINavigationPanel.Instance.OnInputAction("Select");
			Assert.Equal(GameMode.CustomSingleplayer, Game.Instance.GameMode);
			Assert.Same(Option("HouseRuleNoProgressOn").GameplayModifierOptionData, Game.Instance.ActiveGameplayModifiers[Modifier("HouseRuleNoProgress").Data]);
			Assert.False(Game.Instance.QuickAITurnsEnabled);
		}

		[Fact]
		public void PrologueActIsReadyAtOnceAndLaunchesTheGameLoadingScene()
		{
			Frontend();
			// A prologue act makes a game with a single player at once, and within a few frames
			// the game scene loads and the front end manager is gone.
			MetaGame.Instance.StartPrologueGame(PrologueAct.Act1);
			Assert.True(Game.Instance.IsPrologue);
			Assert.Single(Game.Instance.Players);
			for (int i = 0; i < 5 && Application.loadedLevelName != "Game Loading"; i++) Scene.Frames(1);
			Assert.Equal("Game Loading", Application.loadedLevelName);
			Assert.False(FrontendManager.HasInstance);
		}

		/// <summary>Whose turn it is, the clock, the gameplay state, and each player's hero with its stats and cards.</summary>
		static string DescribeGame()
		{
			Game game = Game.Instance;
			// Skip(1) leaves out the first stats enum value; each player is written as hero id,
			// map position, stat values and card instance ids.
			return string.Format("turn {0} {1} {2} {3} {4} ", game.TurnIndex, game.TurnManager.CurrentPhase, game.TurnManager.CircadianPeriod, game.TurnManager.Current.Id, game.GameplayState)
				+ string.Join(" ", game.Players.Select(p => string.Format("{0}@{1} {2} [{3}]", p.Hero.AssetIdString, p.Hero.MapPos,
					string.Join(",", System.Enum.GetValues<CreatureStatsType>().Skip(1).Select(p.Hero.CreatureStats.GetStat)), string.Join(",", p.Cards.Select(c => c.InstanceId)))));
		}

		[Fact]
		public void SavedSinglePlayerGameIsContinued()
		{
			FrontendManager frontend = Frontend();
			MetaGame.Instance.StartSingleplayerGame();
			frontend.StateMachine.GetState<ChooseHeroState>().OnConfirmButtonPressed();
			for (int i = 0; i < 10 && Game.Instance.State != GameState.Play; i++) Scene.Frames(1);
			// One turn is ended so the save is not at the very start, and the name is changed so
			// the test can show it is replaced when the game loads.
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(Game.Instance.LocalPlayer.Id);
			Game.Instance.LocalPlayer.Info.Name = "Old name";
			string played = DescribeGame();
			// The program quits, and its game goes with it.
			IMessage<App.Message.AppQuit>.Send();
			Game.Instance.ClearAndReset();

			// The program starts again to continue: its front end loads the saved game, which goes on in the game scene.
			Host.Program.ContinueSinglePlayer = true;
			Frontend();
			for (int i = 0; i < 5 && Application.loadedLevelName != "Game Loading"; i++) Scene.Frames(1);
			Scene.Frames(1);
			Assert.Equal("Game Loading", Application.loadedLevelName);
			// A matching description shows that turn, clock, heroes, stats and cards came back,
			// while the player name comes from the multiplayer controller rather than the save.
			Assert.Equal(played, DescribeGame());
			Assert.Equal(NetworkManager.Instance.MultiplayerController.GetPlayerName(), Game.Instance.LocalPlayer.Info.Name);
			Assert.True(Game.Instance.IsMasterClient);
			MetaGame.Instance.DestroyGame();
		}

		[Fact]
		public void LeavingASinglePlayerGameAsksFirstThenDestroysIt()
		{
			FrontendManager frontend = Frontend();
			MetaGame.Instance.StartSingleplayerGame();
			bool left = false;
			MetaGame.Instance.ShowPromptLeaveMultiplayer(() => { left = true; MetaGame.Instance.DestroyGame(); });
			Assert.Equal(StringTable.Strings.UI_ASK_LEAVE_GAME, frontend.Prompt.Text);
			Assert.True(Game.HasInstance);
			// Answering yes runs the callback, which destroys the game, and no save file is left
			// at SavePath.
			frontend.Prompt.Answer(true);
			Assert.True(left);
			Assert.False(Game.HasInstance);
			Assert.False(File.Exists(MetaSavegame.SavePath));
		}

		[Fact]
		public void OnANewMachineALeftGameIsDestroyedAndTheNextOneToo()
		{
			string dataPath = Application.persistentDataPath;
			// A new, empty temporary data path gives a machine with no saved data; finally
			// restores the real path.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "new-machine-" + System.Guid.NewGuid());
			try
			{
				Frontend();
				MetaGame.Instance.StartSingleplayerGame();
				// Starting and destroying twice checks that destroying still works after the first
				// game is gone.
				MetaGame.Instance.DestroyGame();
				MetaGame.Instance.StartSingleplayerGame();
				MetaGame.Instance.DestroyGame();
				Assert.False(Game.HasInstance);
			}
			finally
			{
				Application.persistentDataPath = dataPath;
			}
		}

		[Fact]
		public void InTheGameSceneTheOverlayShowsTheLeavePromptAndItsOKRuns()
		{
			Host.Program.StartSinglePlayer = true;
			Frontend().StateMachine.GetState<ChooseHeroState>().OnConfirmButtonPressed();
			for (int i = 0; i < 10 && Application.loadedLevelName != "Game Loading"; i++) Scene.Frames(1);
			Assert.True(OverlayUI.HasInstance);
			bool left = false;
			// In the game scene the leave prompt is shown on the overlay's prompt rather than the
			// front end's.
			MetaGame.Instance.ShowPromptLeaveMultiplayer(() => left = true);
			UIPrompt prompt = OverlayUI.Instance.Prompt;
			Assert.Equal(StringTable.Strings.UI_ASK_LEAVE_GAME, prompt.Text);
			prompt.Answer(true);
			Assert.True(left);
		}

		[Fact]
		public void SessionTimesAndGameCountsAreSavedAsEventsOnQuit()
		{
			Frontend();
			MetaGame.Instance.StartPrologueGame(PrologueAct.Act1);
			// Frames are stepped so that some play time is recorded before the prologue game is
			// abandoned.
			Scene.Frames(3, 20);
			MetaGame.Instance.DestroyGame();
			IMessage<App.Message.AppQuit>.Send();
			var events = SavedSessionEvents();
			Assert.Equal(1, events["Session:Games:Started"]);
			Assert.Equal(1, events["Session:Games:Abandoned"]);
			Assert.InRange(events["Session:Session Time:Singleplayer"], 0.04f, 10f);
			// Total session time equals menu time plus singleplayer time, to 3 decimals.
			Assert.Equal(events["Session:Session Time:Menus"] + events["Session:Session Time:Singleplayer"], events["Session:Session Time:Total Session Time"], 3);

			// A later save adds only the time since the last one.
			float savedAt = Time.time;
			Scene.Frames(3, 20);
			IMessage<App.Message.AppQuit>.Send();
			// Menu time grows by exactly the time passed since the first quit, to 3 decimals.
			Assert.Equal(Time.time - savedAt, SavedSessionEvents()["Session:Session Time:Menus"] - events["Session:Session Time:Menus"], 3);
		}

		static Dictionary<string, float> SavedSessionEvents()
		{
			// The analytics file stores names and values as parallel arrays, zipped here into one
			// dictionary; a repeated name would make ToDictionary throw.
			JObject saved = JObject.Parse(File.ReadAllText(AnalyticsController.SavePath));
			return saved["EventNames"].Select(n => (string)n).Zip(saved["EventValues"].Select(v => (float)v)).ToDictionary(p => p.First, p => p.Second);
		}
	}
}
