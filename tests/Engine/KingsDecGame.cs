using System;
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;

namespace Tests.GameEngine
{
	/// <summary>A single-player game the program creates and sets up as the authority, and its declarations.</summary>
	public static class KingsDecGame
	{
		public static Game Create()
		{
			if (Game.HasInstance) Game.Instance.ClearAndReset();
			var hero = new HeroConfig { AssetIdString = "HeroTest", Stats = new StatsConfig { Body = 5, Fight = 3, Wits = 3, Spirit = 3, Gold = 3, Magic = 2 } };
			EngineDataManager.Instance.Register(hero);
			var config = new GameConfig
			{
				AssetIdString = "GameConfigTest", NumXTiles = 7, NumYTiles = 7, InfectedRot = 5, CorruptedRot = 10,
				KingCreatureConfig = new CreatureConfig { AssetIdString = "King", Stats = new StatsConfig { Body = 6, Fight = 4 } },
				KingsGuardCreatureConfig = new CreatureConfig { AssetIdString = "Guard", Stats = new StatsConfig { Body = 3, Fight = 3 } },
				BaneCreatureConfig = new CreatureConfig { AssetIdString = "Bane", Stats = new StatsConfig { Body = 3, Fight = 3 } },
			};
			foreach (KingsDeclarationEffects.Effect effect in Enum.GetValues<KingsDeclarationEffects.Effect>())
			{
				config.KingsDeclarationList.Add(new KingsDeclarationInfo { AssetIdString = "KingsDec" + effect, Effect = effect });
			}
			config.TileConfigList.Add(new TileConfig { Type = TileType.Palace, Positions = { new Pos(3, 3), new Pos(3, 2), new Pos(3, 4), new Pos(2, 3), new Pos(4, 3) } });
			config.TileConfigList.Add(new TileConfig { Type = TileType.Settlement, Count = 4 });
			config.TileConfigList.Add(new TileConfig { Type = TileType.StoneCircle, Count = 2 });
			config.TileConfigList.Add(new TileConfig { Type = TileType.Dungeon, Count = 2 });
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthWest] = new List<Pos> { new Pos(0, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthEast] = new List<Pos> { new Pos(6, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthEast] = new List<Pos> { new Pos(6, 6) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthWest] = new List<Pos> { new Pos(0, 6) };
			Game game = Game.Create(GameMode.Singleplayer, config, null);
			game.PlayerManager.InitLocalPlayer(new PlayerConfig { PlayerId = PlayerId.Player1, Name = "Local" }).PreGameConfig.ChosenHeroAssetId = hero.AssetId;
			game.PlayerManager.InitAIPlayer(PlayerId.Player2, null).PreGameConfig.ChosenHeroAssetId = hero.AssetId;
			game.SetMasterClientPlayerId(PlayerId.Player1);
			game.SeedInstanceIdGeneratorOnLocalPlayerId();
			game.NetworkGameSequenceManager.BeginProcessing();
			game.Setup(1);
			return game;
		}

		public static KingsDeclarationInfo Declaration(KingsDeclarationEffects.Effect effect)
		{
			return Game.Instance.KingsDecManager.GetKingsDeclarationInfoByAssetId(GameDatabaseAssetId.FromString("KingsDec" + effect));
		}

		/// <summary>The King's declaration of that effect, enacted as the authority.</summary>
		public static void Enact(KingsDeclarationEffects.Effect effect)
		{
			Game.Instance.KingsDecManager.ChooseDeclarationAsAuthority(Declaration(effect).AssetId);
		}

		/// <summary>Sets a stat of the creature to the value.</summary>
		public static void Set(Creature creature, CreatureStatsType type, int value)
		{
			creature.CreatureStats.ChangeStatRelative(type, value - creature.CreatureStats.GetStat(type), CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null, null, true);
		}
	}
}
