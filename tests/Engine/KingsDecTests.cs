/*
 * Checks King's declarations: how their results are precalculated and in what order and on what
 * positions an enacted one applies its steps. It also covers the effects on heroes, creatures,
 * perils and settlements, how a peer that is not the authority replays a declaration from
 * transmitted events, and how revoking works after save and load. A declaration is found by the
 * asset id "KingsDec" plus the effect name. Enact chooses it as the authority, so its effects are
 * applied by the time the call returns. Hero(n) reads Game.Instance, so it refers to the game
 * created last.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldeRa;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.Serialization;
using Xunit;
using Effect = RaldeRa.ArmelloEngine.KingsDeclarationEffects.Effect;

namespace Tests.Rules
{
	public class KingsDecTests
	{
		private static Game Create()
		{
			return Games.Create(GameMode.Singleplayer, PlayerType.AI);
		}

		private static KingsDeclarationInfo Declaration(Effect effect)
		{
			// Example: Effect.Tax2Gold gives the asset id "KingsDecTax2Gold".
			return Game.Instance.KingsDecManager.GetKingsDeclarationInfoByAssetId(Games.Id("KingsDec" + effect));
		}

		/// <summary>The authority enacts the declaration of that effect.</summary>
		private static void Enact(Effect effect)
		{
			Game.Instance.KingsDecManager.ChooseDeclarationAsAuthority(Declaration(effect).AssetId);
		}

		private static Hero Hero(int player)
		{
			return Game.Instance.Players[player].Hero;
		}

		[Fact]
		public void PreRollPicksFreePalaceTilesAndTheWeakestPlayer()
		{
			Game game = Create();
			// With Player1 at 4 prestige, Player2 is the weakest and the only one RewardWeakest
			// targets.
			Hero(0).SetStat(CreatureStatsType.Prestige, 4);

			KingsDeclarationEffects effects = game.KingsDecManager.Effects;
			List<Pos> free = game.TileManager.GetPalaceTiles(false).Where(t => !t.IsOccupied()).Select(t => t.MapPos).ToList();
			Assert.NotEmpty(free);
			// Spawn4Banes targets exactly the unoccupied palace tiles, in the tile manager's
			// order.
			Assert.Equal(free, effects.PrecalculateKingsDecResult(Declaration(Effect.Spawn4Banes)).MapPositions);
			Assert.Equal(new[] { PlayerId.Player2 }, effects.PrecalculateKingsDecResult(Declaration(Effect.RewardWeakest)).PlayerIds);
		}

		[Fact]
		public void EnactPlaysEveryStepInOrderOnItsPositionAndFinishesTheEquip()
		{
			Game game = Create();
			var focus = new List<Pos>();
			var before = new List<int>();
			var register = new MessageRegister();
			KingsDeclarationEffects.Message.PrepareToApplyEffectInSequence.Register(register, (pos, t) => focus.Add(pos));
			// Records Player2's prestige as each step is applied, so the list shows its value
			// before each step.
			KingsDeclarationEffects.Message.ApplyEffectInSequence.Register(register, t => before.Add(Hero(1).Stat(CreatureStatsType.Prestige)));
			Hero(0).SetStat(CreatureStatsType.Prestige, 3);
			Hero(1).SetStat(CreatureStatsType.Prestige, 1);
			Hero(0).SetStat(CreatureStatsType.Gold, 3);
			Hero(1).SetStat(CreatureStatsType.Gold, 1);
			var finished = SimpleTransaction.Create(null);
			// The transaction is registered before enacting, and the declaration's equip stage
			// must complete it.
			game.KingsDecManager.Effects.AddEquipFinishedTransaction(finished);

			Enact(Effect.Tax2Gold);
			register.Clear();

			// tax: the lowest in prestige pays first; who cannot pay 2 gold loses 1 prestige
			Assert.Equal(new[] { 1, 0 }, before);
			// The focus positions are compared ordered by hash, so only which heroes' positions
			// were visited is checked, not their order.
			Assert.Equal(new[] { Hero(0).MapPos, Hero(1).MapPos }.OrderBy(p => p.GetHashCode()), focus.OrderBy(p => p.GetHashCode()));
			// Player1 paid 2 of its 3 gold, while Player2, holding only 1, kept it.
			Assert.Equal(1, Hero(0).Stat(CreatureStatsType.Gold));
			Assert.Equal(1, Hero(1).Stat(CreatureStatsType.Gold));
			Assert.True(finished.Completed);
			Assert.False(game.KingsDecManager.Effects.IsEquippingEffect);
			Assert.Same(Declaration(Effect.Tax2Gold), game.KingsDecManager.ChosenDeclaration);
		}

		[Fact]
		public void APeerThatIsNotTheAuthorityPlaysTheDeclarationTheAuthoritySent()
		{
			var sent = new List<NetworkGameEvent>();
			// Captures every event the authority transmits. The finally block clears Transmit
			// again even if an assertion fails.
			NetworkGameEvent.Transmit = sent.Add;
			try
			{
				Game game = Games.Create(GameMode.Multiplayer, PlayerType.Remote);
				game.Start();
				Enact(Effect.Tax2Gold);
				// The positions, gold and prestige of every hero after the declaration are what
				// the peer must reproduce.
				var expected = game.Heroes.Select(h => (h.MapPos, h.Stat(CreatureStatsType.Gold), h.Stat(CreatureStatsType.Prestige))).ToList();
				game.ClearAndReset();
				NetworkGameEvent.Transmit = null;

				Game peer = Game.Create(GameMode.Multiplayer, Games.Config, null);
				// The peer mirrors the roles, with Player1 remote and master client and Player2
				// local. No Setup is called here, so replaying the captured events must rebuild
				// the same state and leave no event pending.
				peer.PlayerManager.InitRemotePlayer(new PlayerConfig { Name = "Authority", PlayerId = PlayerId.Player1 }).PreGameConfig.ChosenHeroAssetId = Games.Id(Games.Heroes[0]);
				peer.PlayerManager.InitLocalPlayer(new PlayerConfig { Name = "Local", PlayerId = PlayerId.Player2 }).PreGameConfig.ChosenHeroAssetId = Games.Id(Games.Heroes[1]);
				peer.SetMasterClientPlayerId(PlayerId.Player1, true);
				peer.NetworkGameSequenceManager.BeginProcessing();
				sent.ForEach(peer.NetworkGameSequenceManager.Receive);

				Assert.False(peer.IsAuthority);
				Assert.Same(Declaration(Effect.Tax2Gold), peer.KingsDecManager.ChosenDeclaration);
				Assert.Equal(expected, peer.Heroes.Select(h => (h.MapPos, h.Stat(CreatureStatsType.Gold), h.Stat(CreatureStatsType.Prestige))));
				Assert.Null(peer.NetworkGameSequenceManager.CurrentEvent);
			}
			finally
			{
				NetworkGameEvent.Transmit = null;
			}
		}

		[Fact]
		public void DecreesOnAllPlayersTheLeaderAndTheWeakest()
		{
			Game game = Create();
			Hero(0).SetStat(CreatureStatsType.Gold, 5);
			Hero(1).SetStat(CreatureStatsType.Gold, 1);
			int health = Hero(1).Stat(CreatureStatsType.Health);
			// Player1 goes from 5 to 3 gold, and Player2, holding 1 gold, loses 2 health instead.
			Enact(Effect.TotalFamine);
			Assert.Equal(3, Hero(0).Stat(CreatureStatsType.Gold));
			Assert.Equal(health - 2, Hero(1).Stat(CreatureStatsType.Health));

			Hero(0).SetStat(CreatureStatsType.Prestige, 4);
			Hero(1).SetStat(CreatureStatsType.Prestige, 1);
			// From 4 and 1 prestige, KingsMercy leaves Player1 with 1 and Player2 with 2.
			Enact(Effect.KingsMercy);
			Assert.Equal(new[] { 1, 2 }, new[] { Hero(0).Stat(CreatureStatsType.Prestige), Hero(1).Stat(CreatureStatsType.Prestige) });

			int cards = game.Players[0].Cards.Count;
			// After KingsMercy Player1 has the lower prestige, so RewardWeakest adds one Treasure
			// card to its hand.
			Enact(Effect.RewardWeakest);
			Assert.Equal(CardType.Treasure, game.Players[0].Cards.Last().Type);
			Assert.Equal(cards + 1, game.Players[0].Cards.Count);
		}

		[Fact]
		public void BanesSpawnOnFreePalaceTilesAndPalaceGuardsDesert()
		{
			Game game = Create();
			List<Pos> free = game.TileManager.GetPalaceTiles(false).Where(t => !t.IsOccupied()).Select(t => t.MapPos).ToList();
			Assert.Single(game.KingsGuards, g => g.GetTile().Category == TileCategory.Palace);

			// A Bane appears on each free palace tile, in order.
			Enact(Effect.Spawn4Banes);
			Assert.Equal(free, game.Banes.Select(b => b.MapPos));

			// Desertion removes the palace guard from the palace and sets the palace guard count
			// to 0.
			Enact(Effect.Desertion);
			Assert.DoesNotContain(game.KingsGuards, g => g.GetTile().Category == TileCategory.Palace);
			Assert.Equal(0, game.NPCManager.PalaceKingsGuardCount);
		}

		[Fact]
		public void TheKingPlaysHisPlannedCardsAndTerrorisesEverySettlement()
		{
			Game game = Create();
			int perils = game.TileManager.AllPerilTiles.Count();
			Enact(Effect.PerilsAnywhere);
			// PerilsAnywhere adds four peril tiles.
			Assert.Equal(perils + 4, game.TileManager.AllPerilTiles.Count());

			// a peril replaced by the King's card goes back to its deck
			List<Card> replaced = game.TileManager.AllPerilTiles.Where(t => t.Category != TileCategory.Palace).Select(t => t.Peril.Card).ToList();
			Enact(Effect.PlayCardToAllPerils);
			Assert.Equal(perils + 4, game.TileManager.AllPerilTiles.Count());
			Assert.DoesNotContain(game.TileManager.AllPerilTiles, t => replaced.Contains(t.Peril.Card));
			// Only replaced cards that came from a deck, not temporary ones, must be back in the
			// deck of their type.
			List<Card> fromDecks = replaced.Where(c => !c.InstanceData.IsTemporary).ToList();
			Assert.NotEmpty(fromDecks);
			Assert.All(fromDecks, c => Assert.Contains(c.InstanceId, game.DeckManager.GetDeck(c.Type).AllCardIds));

			Enact(Effect.CivilUnrest);
			// CivilUnrest terrorises every settlement.
			Assert.All(game.TileManager.TilesByType[TileType.Settlement], t => Assert.True(t.IsSettlementTerrorised()));
		}

		[Fact]
		public void ForRoyalEyesOnlyKeepsTheKingOffStoneCirclesAndDungeonsUntilRevoked()
		{
			Game game = Create();
			var cards = new List<GameDatabaseAssetId> { Games.Id("CardPoison") };
			var flags = TileTypeFlags.StoneCircle | TileTypeFlags.Dungeon;
			Enact(Effect.ForRoyalEyesOnly);
			// While this declaration is in force, planning four Poison plays with the StoneCircle
			// and Dungeon flags finds no target. Once Tax2Gold is chosen in its place, all four
			// are planned.
			Assert.Empty(game.King.PlanSpecificCardPlay(cards, 4, true, true, flags));

			Enact(Effect.Tax2Gold);
			Assert.Equal(4, game.King.PlanSpecificCardPlay(cards, 4, true, true, flags).Count);
		}

		[Fact]
		public void SettlementCaptureGivesPrestigeWhileInForce()
		{
			Game game = Create();
			Tile settlement = game.TileManager.TilesByType[TileType.Settlement][0];
			var captured = new SettlementStateData { Owner = Hero(0) };
			Enact(Effect.PrestigeOnSettlementCapture);
			// A capture while the declaration holds gives the owner 1 prestige; after Tax2Gold
			// replaces it, the same capture adds none.
			Tile.Message.SettlementCaptured.Send(settlement, captured, SettlementOwnerChangeSource.Capture, SimpleTransaction.Create(null));
			Assert.Equal(1, Hero(0).Stat(CreatureStatsType.Prestige));

			Enact(Effect.Tax2Gold);
			Tile.Message.SettlementCaptured.Send(settlement, captured, SettlementOwnerChangeSource.Capture, SimpleTransaction.Create(null));
			Assert.Equal(1, Hero(0).Stat(CreatureStatsType.Prestige));
		}

		[Fact]
		public void NoBattleCostsTheAttackingHeroPrestigeOnlyAgainstAHero()
		{
			Game game = Create();
			Hero(0).SetStat(CreatureStatsType.Prestige, 5);
			Enact(Effect.NoBattle);
			game.Combat.Begin(Hero(0), game.KingsGuards[0]);
			// Aborting a combat with a guard costs no prestige, while beginning one against the
			// other hero drops Player1 from 5 to 2.
			game.Combat.Abort();
			Assert.Equal(5, Hero(0).Stat(CreatureStatsType.Prestige));
			game.Combat.Begin(Hero(0), Hero(1));
			Assert.Equal(2, Hero(0).Stat(CreatureStatsType.Prestige));
		}

		[Fact]
		public void DarkestNightHidesGuardsBanesAndHeroesAtNightfall()
		{
			Game game = Create();
			Enact(Effect.DarkestNight);
			// Advances phases as the authority until night. At nightfall every creature but the
			// King carries the DarkestNight status.
			while (game.TurnManager.CurrentPhase != PhaseType.Night)
			{
				NetworkGameEvent<NetworkGameEvents.StartNewPhase>.SendAsAuthority();
			}
			Assert.All(game.Creatures.Where(c => !(c is King)), c => Assert.Contains(c.StatusEffectList.StatusEffects, s => s.Config.Name == "DarkestNight"));
			Assert.DoesNotContain(game.King.StatusEffectList.StatusEffects, s => s.Config.Name == "DarkestNight");
		}

		[Fact]
		public void RevokeUndoesTheLastDeclarationAndItsIdSurvivesSaveAndLoad()
		{
			Game game = Create();
			int banesPerNight = game.NPCManager.BanesPerNight;
			Enact(Effect.Night3Banes);
			// Night3Banes raises BanesPerNight by 2.
			Assert.Equal(banesPerNight + 2, game.NPCManager.BanesPerNight);

			var stream = new MemoryStream();
			// Saves and reloads before revoking, so RemoveLastEffect runs on the loaded state. Its
			// callback has run by the time it returns, and BanesPerNight is back to its earlier
			// value.
			Game.SaveGameToMemoryStream(stream, false);
			stream.Position = 0;
			game.ClearAndReset();
			game = Game.LoadGame(GameMode.Singleplayer, Games.Config, null, stream, false);

			bool revoked = false;
			game.KingsDecManager.Effects.RemoveLastEffect(GameFlowTransaction.Create(GameFlowTransactionType.KingsDeclaration, game.King, () => revoked = true));
			Assert.True(revoked);
			Assert.Equal(banesPerNight, game.NPCManager.BanesPerNight);
		}
	}
}
