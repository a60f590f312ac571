using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;

namespace Tests.Gameplay
{
	/// <summary>A single-player game made through Game's own entry points, set up and started.</summary>
	public static class CreatureGame
	{
		public static Game Start()
		{
			var data = EngineDataManager.Instance;
			var hero = new HeroConfig { AssetIdString = "TestHero", Stats = new StatsConfig { Body = 5, Fight = 3, Wits = 3, Spirit = 3, Gold = 2, RefillActionPoints = 3 } };
			data.Register(hero);
			var config = new GameConfig
			{
				NumXTiles = 7, NumYTiles = 7, InfectedRot = 3, CorruptedRot = 5,
				KingCreatureConfig = new CreatureConfig { AssetIdString = "TestKing", Stats = new StatsConfig { Body = 9, Fight = 4 } },
				KingsGuardCreatureConfig = new CreatureConfig { AssetIdString = "TestGuard", Stats = new StatsConfig { Body = 2, Fight = 2 } },
				BaneCreatureConfig = new CreatureConfig { AssetIdString = "TestBane", Stats = new StatsConfig { Body = 2, Fight = 2, Rot = 5 } },
			};
			config.TileConfigList.Add(new TileConfig { Type = TileType.Palace, Positions = { new Pos(3, 3), new Pos(3, 2) } });
			config.TileConfigList.Add(new TileConfig { Type = TileType.StoneCircle, Count = 2 });
			config.TileConfigList.Add(new TileConfig { Type = TileType.Swamp, Count = 3 });
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthWest] = new List<Pos> { new Pos(0, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthEast] = new List<Pos> { new Pos(6, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthEast] = new List<Pos> { new Pos(6, 6) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthWest] = new List<Pos> { new Pos(0, 6) };
			foreach (CreatureConfig c in new[] { config.KingCreatureConfig, config.KingsGuardCreatureConfig, config.BaneCreatureConfig }) data.Register(c);

			if (Game.HasInstance) Game.Instance.ClearAndReset();
			Game game = Game.Create(GameMode.Singleplayer, config, null);
			game.PlayerManager.InitLocalPlayer(new PlayerConfig { Name = "Local", PlayerId = PlayerId.Player1 });
			game.SeedInstanceIdGeneratorOnLocalPlayerId();
			game.LocalPlayer.PreGameConfig.ChosenHeroAssetId = hero.AssetId;
			game.SetMasterClientPlayerId(game.LocalPlayer.Info.Id, true);
			game.NetworkGameSequenceManager.BeginProcessing();
			game.Setup(1);
			game.Start();
			return game;
		}
	}
}
