using System.IO;
using RaldeRa;
using RaldeRa.Common;
using RaldeRa.ArmelloEngine;
using Xunit;

namespace Tests.Gameplay
{
	public class CreatureTests
	{
		private static Card NewCard(string id, CardType type)
		{
			EngineDataManager.Instance.Register(new Card { AssetIdString = id, Type = type, Action = CardAction.Equip, Symbol = DiceSymbol.Sun });
			return Game.Instance.DeckManager.CreateTemporaryCard(RaldeRa.Serialization.GameDatabaseAssetId.FromString(id), Game.Instance.GenerateInstanceId());
		}

		private static StatusEffectConfig Grants(SpecialStatusType type, int duration = 0)
		{
			return new StatusEffectConfig { Name = type.ToString(), Duration = duration, GrantedSpecialStatuses = { type } };
		}

		[Fact]
		public void MovesAlongARouteSnapsAndEndsTheMove()
		{
			Hero hero = CreatureGame.Start().LocalPlayer.Hero;
			var done = SimpleTransaction.Create(null);
			hero.BeginMove(new Pos(1, 0), CreatureMoveType.Move, SimpleTransaction.Create(null));
			hero.BeginMove(new Pos(2, 0), CreatureMoveType.Move, done);
			Assert.True(done.Completed);
			Assert.True(hero.IsIdle);
			Assert.Equal(new Pos(1, 0), hero.LastPos);
			Assert.Equal(new Pos(2, 0), hero.GetTile().MapPos);

			hero.SnapPosition(new Pos(0, 6));
			Assert.Equal(new Pos(0, 6), hero.GetTile().MapPos);
			Assert.False(hero.Busy);
		}

		[Fact]
		public void StealthHidesUntilRevealedOrInCombat()
		{
			Game game = CreatureGame.Start();
			King king = game.King;
			king.AddStatusEffect(Grants(SpecialStatusType.Stealth));
			Assert.True(king.Stealth.IsActive);
			Assert.False(king.IsVisibleToLocalPlayer());
			Assert.False(king.IsVisibleTo(game.KingsGuards[0]));
			Assert.True(king.IsVisibleTo(king));

			king.AccidentallyRevealedBy(game.LocalPlayer);
			Assert.True(king.IsVisibleToLocalPlayer());
			Assert.False(king.IsVisibleTo(game.KingsGuards[0]));
			king.BeginMove(king.MapPos, CreatureMoveType.Move, SimpleTransaction.Create(null));
			Assert.False(king.IsVisibleToLocalPlayer());

			game.Combat.Begin(game.LocalPlayer.Hero, king);
			Assert.False(king.Stealth.IsActive);
			Assert.True(king.IsVisibleToLocalPlayer());
		}

		[Fact]
		public void CombatBeginsEndsAbortsAndAppliesAfterEffects()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			KingsGuard guard = game.KingsGuards[0];
			int started = 0, postCombat = 0;
			var register = new MessageRegister();
			Combat.Message.Start.Register(register, type => { started++; Assert.Equal(CombatType.HeroVsNPC, type); Assert.Same(hero, game.Combat.GetAttacker()); });
			Creature.Message.ProcessPostCombatEffects.Register(register, creature => postCombat++);

			game.Combat.Begin(hero, guard);
			Assert.Equal(CreatureState.Combat, guard.CreatureState);
			Assert.Equal(CombatRole.Defender, guard.CurrentCombatConfig.CombatRole);
			Assert.Same(hero, guard.CurrentCombatConfig.Opponent);
			Assert.True(hero.Busy);
			game.Combat.End(CombatResult.Result.Victory);
			register.Clear();
			Assert.Equal(1, started);
			Assert.Equal(2, postCombat);
			Assert.Equal(CombatResult.Result.Defeat, guard.LastCombatResult);
			Assert.Null(hero.CurrentCombatConfig);
			Assert.True(hero.IsIdle && guard.IsIdle);
			Assert.False(game.Combat.IsInCombat(hero));

			game.Combat.Begin(guard, hero);
			game.Combat.Abort();
			Assert.True(hero.IsIdle);
			Assert.Null(hero.CurrentDiceRollConfig);
			Assert.NotNull(hero.CurrentCombatConfig);
		}

		[Fact]
		public void EquipsItemsFollowersAndLoadoutItems()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			Card[] items = { NewCard("TestSword", CardType.Item), NewCard("TestShield", CardType.Treasure), NewCard("TestBow", CardType.Item), NewCard("TestAxe", CardType.Item) };
			foreach (Card item in items) hero.EquipCard(item);
			Assert.Equal(new[] { items[3], items[1], items[2] }, hero.EquippedItemSlots);
			Assert.Null(game.DeckManager.GetCardByInstanceId(items[0].InstanceId));
			Assert.Equal(1, hero.EquippedTreasureCount);

			Card follower = NewCard("TestFollower", CardType.Follower);
			hero.EquipCard(follower, null, null, 2);
			Assert.Same(follower, hero.EquippedFollowerSlots[2]);
			Assert.Equal(0, hero.GetFirstAvailableFollowerSlot());
			hero.UnequipCard(follower, UnequippedCardDestination.Kept);
			Assert.Contains(follower, game.LocalPlayer.Cards);
			Assert.DoesNotContain(follower, hero.EquippedCards);
			Assert.True(hero.HasCardEquipped(items[1].AssetId));

			var amulet = new LoadoutItem { AssetIdString = "TestAmulet", Type = LoadoutItemType.Amulet, StatusEffectConfig = Grants(SpecialStatusType.HigherGround) };
			hero.EquipLoadoutItem(amulet);
			Assert.Same(amulet, hero.Amulet);
			Assert.Null(hero.Signet);
			Assert.True(hero.HigherGround.IsActive);

			var animation = SimpleTransaction.Create(null);
			hero.BowStrike(game.King, animation);
			Assert.True(animation.Completed);
			Assert.Equal(8, game.King.CreatureStats.Health);
			Assert.Same(hero, game.King.CreatureStats.Killer);
			animation = SimpleTransaction.Create(null);
			hero.NinjaStealth(animation);
			Assert.True(animation.Completed);
		}

		[Fact]
		public void TakesDamageDiesAndCollectsASpiritStone()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			hero.StartTakingDamage();
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Health, -9, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.None, game.King.CreatureStats);
			hero.EndTakingDamage();
			Assert.True(hero.CreatureStats.IsDead);
			Assert.Same(game.King, hero.CreatureStats.Killer);
			bool died = false;
			hero.BeginDeath(true, () => died = true);
			Assert.True(died);
			Assert.True(hero.IsIdle);

			Tile stoneCircle = game.TileManager.TilesByType[TileType.StoneCircle][0];
			NetworkGameEvent<NetworkGameEvents.SpawnSpiritStone, Pos, InstanceId>.SendAsAuthority(stoneCircle.MapPos, hero.InstanceId);
			Assert.True(stoneCircle.StoneCircleHasSpiritStone());
			var collected = SimpleTransaction.Create(null);
			hero.CollectSpiritStone(stoneCircle, collected);
			Assert.True(collected.Completed);
			Assert.Equal(1, hero.CreatureStats.SpiritStones);
			Assert.False(stoneCircle.StoneCircleHasSpiritStone());
			Assert.True(hero.IsIdle);
		}

		[Fact]
		public void RetreatsToThePreferredTileOrBesideIt()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			hero.SnapPosition(new Pos(2, 2));
			Assert.Equal(new Pos(2, 1), hero.GetRetreatPos(new Pos(2, 1)));

			// the guard holds (3,2): the tiles next to it come first, and no occupied tile is chosen
			Pos retreat = hero.GetRetreatPos(new Pos(3, 2));
			Assert.Contains(game.TileManager.GetTile(retreat), game.TileManager.GetAdjacentTiles(new Pos(3, 2)));
			Assert.NotEqual(new Pos(3, 2), retreat);
			Assert.NotEqual(new Pos(3, 3), retreat);
		}

		[Fact]
		public void StatusEffectsExpireAndRotHurtsAtDawn()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			hero.AddStatusEffect(Grants(SpecialStatusType.Poisoned, 2));
			Assert.True(hero.Poisoned.IsActive);
			hero.UpdateStatusEffect(null);
			Assert.True(hero.Poisoned.IsActive);

			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, game.Config.InfectedRot, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			Assert.True(hero.Infected.IsActive);
			Assert.False(hero.Corrupted.IsActive);
			NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
			Assert.Equal(PhaseType.Night, game.TurnManager.CurrentPhase);
			Assert.False(hero.Poisoned.IsActive);
			Assert.Equal(5, hero.CreatureStats.Health);
			NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
			Assert.Equal(4, hero.CreatureStats.Health);
			Assert.Equal(CreatureHealthChangeSource.DawnRot, hero.CreatureStats.HealthChangeSource);
		}

		[Fact]
		public void BurnsCardsDuringARollAndResolvesADie()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			Card card = NewCard("TestBurn", CardType.Item);
			hero.BurnCard(card);
			game.Combat.Begin(hero, game.King);
			DiceRollConfig dice = hero.CurrentDiceRollConfig;
			hero.BurnCard(card);
			Assert.Empty(dice.BurnedCards);

			hero.StartCardBurning(CardBurnContext.Combat);
			hero.BurnCard(card);
			hero.CompleteCardBurning(CardBurnContext.Combat);
			hero.BurnCard(NewCard("TestLate", CardType.Item));
			Assert.Equal(new[] { card }, dice.BurnedCards);
			Assert.Equal(DiceSymbol.Sun, dice.ResolvedDice[card.InstanceId]);

			var die = game.GenerateInstanceId();
			NetworkGameEvent<NetworkGameEvents.ResolveDie, InstanceId, InstanceId, bool, DiceSymbol>.SendAsAuthority(hero.InstanceId, die, true, DiceSymbol.Sword);
			Assert.Equal(DiceSymbol.Sword, dice.ResolvedDice[die]);
		}

		[Fact]
		public void EquipmentLoadoutStatsAndStatusesSurviveSaveAndLoad()
		{
			Game game = CreatureGame.Start();
			Hero hero = game.LocalPlayer.Hero;
			Card item = NewCard("TestSavedItem", CardType.Item), follower = NewCard("TestSavedFollower", CardType.Follower);
			hero.EquipCard(item, null, null, 1);
			hero.EquipCard(follower);
			var signet = new LoadoutItem { AssetIdString = "TestSignet", Type = LoadoutItemType.Signet };
			EngineDataManager.Instance.Register(signet);
			hero.EquipLoadoutItem(signet);
			hero.AddStatusEffect(Grants(SpecialStatusType.Stealth, 3));
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, 5, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			hero.FocusTile = game.TileManager.GetTile(new Pos(1, 1));

			var stream = new MemoryStream();
			Game.SaveGameToMemoryStream(stream, false);
			stream.Position = 0;
			Game loaded = Game.LoadGame(GameMode.Singleplayer, game.Config, null, stream, false);
			Hero restored = loaded.LocalPlayer.Hero;

			Assert.NotSame(hero, restored);
			Assert.Equal(item.InstanceId, restored.EquippedItemSlots[1].InstanceId);
			Assert.Equal(follower.InstanceId, restored.EquippedFollowerSlots[0].InstanceId);
			Assert.Same(signet, restored.Signet);
			Assert.Equal(new Pos(1, 1), restored.FocusTile.MapPos);
			Assert.Equal(5, restored.CreatureStats.Rot);
			Assert.True(restored.Corrupted.IsActive && restored.Stealth.IsActive);
			Assert.Equal(3, Assert.Single(restored.StatusEffectList.StatusEffects).RemainingDuration);
		}
	}
}
