/*
 * Builds and sets up a game from the single GameConfigAsset in the game database. Player1 is local
 * on the first hero, and each further player takes the next hero in order, either as an AI using
 * that hero's AI config or as a remote player. The prologue config is loaded only in Prologue
 * mode. Quick AI turns start off and Player1 becomes master client before Setup runs. Callers call
 * Start themselves.
 */
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using RaldeRa.Serialization;

namespace Tests.Rules
{
	/// <summary>Creates and sets up a game the way the program's single-player start does, from the game database.</summary>
	public static class Games
	{
		public static readonly string[] Heroes = { "HeroWolf01", "HeroRat01", "HeroRabbit01", "HeroBear01" };

		/// <summary>
		/// Single throws unless exactly one GameConfigAsset is registered.
		/// </summary>
		public static GameConfig Config { get { return GameDatabaseManager.Instance.GetAssets<GameConfigAsset>().Single().Config; } }

		public static GameDatabaseAssetId Id(string assetIdString) { return GameDatabaseAssetId.FromString(assetIdString); }

		/// <summary>A game with the local player (Player1) and the other players of the given types, after Setup.</summary>
		public static Game Create(GameMode mode, params PlayerType[] others)
		{
			Scene.Start();
			// Resets any game left by an earlier test before a new one is created.
			if (Game.HasInstance) Game.Instance.ClearAndReset();
			PrologueConfig prologue = mode == GameMode.Prologue ? GameDatabaseManager.Instance.GetAssets<PrologueConfigAsset>().Single().Config : null;
			Game game = Game.Create(mode, Config, prologue);
			game.PlayerManager.InitLocalPlayer(new PlayerConfig { Name = "Local", PlayerId = PlayerId.Player1 });
			game.SeedInstanceIdGeneratorOnLocalPlayerId();
			game.LocalPlayer.PreGameConfig.ChosenHeroAssetId = Id(Heroes[0]);
			for (int i = 0; i < others.Length; i++)
			{
				// Other players get ids from Player2 on and heroes from Heroes[1] on. Heroes has
				// four entries, so up to three others can be given.
				var id = (PlayerId)(i + 2);
				Player player = others[i] == PlayerType.AI
					? game.PlayerManager.InitAIPlayer(id, EngineDataManager.Instance.GetAIConfig(Id(Heroes[i + 1])))
					: game.PlayerManager.InitRemotePlayer(new PlayerConfig { Name = "Remote", PlayerId = id });
				player.PreGameConfig.ChosenHeroAssetId = Id(Heroes[i + 1]);
			}
			game.SetupGameplayModifiers(new[] { EngineDataManager.Instance.GetGameplayModifier(Id("ModifierQuickAITurns")) },
				new[] { EngineDataManager.Instance.GetGameplayModifierOption(Id("QuickAITurnsOff")) });
			game.SetMasterClientPlayerId(PlayerId.Player1, true);
			game.NetworkGameSequenceManager.BeginProcessing();
			// Setup leaves the game in SetupComplete; nothing here starts it.
			game.Setup(1234);
			return game;
		}
	}
}
