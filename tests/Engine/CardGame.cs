/*
 * Builds a small test game from a hand-made config instead of the database one. The config has a
 * 9x9 map with palace, settlement and stone-circle tiles placed by hand, one start position per
 * quadrant, and card lists taken from every registered Card. It then sets up Player1 as the local
 * player and Player2 as an AI, both on the same hero. NewCard and Play read Game.Instance, so
 * Create must run first. Play precalculates a card's effect, then applies it and expects its
 * transaction to call back at once. SetStat turns an absolute target into a relative change.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa;
using RaldeRa.Common;
using Xunit;
using RaldeRa.Serialization;

namespace Tests.Rules
{
	/// <summary>A single-player game the program creates and sets up as the authority, with the card data loaded.</summary>
	public static class CardGame
	{
		public static Game Create()
		{
			Scene.Start();
			// Clears any game left by an earlier test so this one starts from a reset state.
			if (Game.HasInstance) Game.Instance.ClearAndReset();
			var stats = new StatsConfig { Body = 5, Fight = 3, RefillActionPoints = 3 };
			var config = new GameConfig
			{
				AssetIdString = "TestGame", NumXTiles = 9, NumYTiles = 9, InfectedRot = 3, CorruptedRot = 6,
				KingCreatureConfig = new CreatureConfig { AssetIdString = "King", Stats = stats },
				KingsGuardCreatureConfig = new CreatureConfig { AssetIdString = "KingsGuard", Stats = stats },
				BaneCreatureConfig = new CreatureConfig { AssetIdString = "Bane", Stats = stats },
			};
			config.TileConfigList.Add(new TileConfig { Type = TileType.Palace, Positions = { new Pos(4, 4), new Pos(4, 3), new Pos(4, 5) } });
			config.TileConfigList.Add(new TileConfig { Type = TileType.Settlement, Positions = { new Pos(1, 1), new Pos(7, 7) } });
			config.TileConfigList.Add(new TileConfig { Type = TileType.StoneCircle, Positions = { new Pos(1, 7), new Pos(7, 1) } });
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthWest] = new List<Pos> { new Pos(0, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.NorthEast] = new List<Pos> { new Pos(8, 0) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthEast] = new List<Pos> { new Pos(8, 8) };
			config.QuadrantPosListDictionary[MapManager.Quadrant.SouthWest] = new List<Pos> { new Pos(0, 8) };
			List<Card> cards = EngineDataManager.Instance.GetAll<Card>().ToList();
			// Palace-peril cards are split off: every other card type goes to the general card
			// list and palace perils go to their own list.
			config.CardList.AddRange(cards.Where(c => c.Type != CardType.PalacePeril).Select(c => c.AssetId));
			config.PalacePerilCardList.AddRange(cards.Where(c => c.Type == CardType.PalacePeril).Select(c => c.AssetId));

			Game game = Game.Create(GameMode.Singleplayer, config, null);
			game.PlayerManager.InitLocalPlayer(new PlayerConfig { Name = "Local", PlayerId = PlayerId.Player1 });
			// Seeded after InitLocalPlayer so the instance-id generator can use the local player's
			// id.
			game.SeedInstanceIdGeneratorOnLocalPlayerId();
			game.PlayerManager.InitAIPlayer(PlayerId.Player2, null);
			// Both players choose the same hero here, unlike Games.Create, which gives each player
			// a different one.
			foreach (Player player in game.Players) player.PreGameConfig.ChosenHeroAssetId = GameDatabaseAssetId.FromString("HeroWolf01");
			// Makes Player1 the master client, so this process acts as the authority.
			game.SetMasterClientPlayerId(PlayerId.Player1, true);
			game.NetworkGameSequenceManager.BeginProcessing();
			game.Setup(1);
			return game;
		}

		public static Card NewCard(string assetIdString)
		{
			return Game.Instance.DeckManager.CreateTemporaryCard(GameDatabaseAssetId.FromString(assetIdString), Game.Instance.GenerateInstanceId());
		}

		/// <summary>Pre-rolls and plays an instant card on the target; the card's transaction must complete.</summary>
		public static CardEffectResult Play(string assetIdString, Creature target, ITurnTaker cardPlayer, StatChangeInfo statPaidInfo = null)
		{
			Card card = NewCard(assetIdString);
			CardEffectResult? result = null;
			// The effect is precalculated, then taken, and the result is captured only through the
			// transaction's callback. If the card's transaction does not complete inside
			// TakeCardEffect, result stays null and the assertion below fails.
			target.TakeCardEffect(card, cardPlayer, statPaidInfo, target.PrecalculateCardEffectResult(card, false), SimpleTransaction<CardEffectResult>.Create(r => result = r));
			Assert.NotNull(result);
			return result.Value;
		}

		public static int Stat(this Creature creature, CreatureStatsType type)
		{
			return creature.CreatureStats.GetStat(type);
		}

		public static void SetStat(this Creature creature, CreatureStatsType type, int value)
		{
			// Example: with Body at 5, SetStat(Body, 2) applies a relative change of 2 - 5 = -3,
			// with no health or resource source and no source stats.
			creature.CreatureStats.ChangeStatRelative(type, value - creature.Stat(type), CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
		}
	}
}
