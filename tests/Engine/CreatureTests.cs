/*
 * Exercises creature behaviour on games made by Games.Create and then started. It covers movement,
 * stealth, the combat lifecycle, equipment and loadout, damage and death, retreat positions,
 * status effects, card burning and save/load. Test cards are registered into EngineDataManager on
 * the fly as Equip cards with the Sun symbol, and Grants builds a status effect config that grants
 * a single special status. Phase changes and die results are driven by sending network events as
 * the authority. Message handlers are cleared through MessageRegister.Clear before the counts they
 * collected are checked.
 */
using System.IO;
using System.Linq;
using RaldeRa;
using RaldeRa.Common;
using RaldeRa.ArmelloEngine;
using Xunit;

namespace Tests.Rules
{
	public class CreatureTests
	{
		/// <summary>
		/// Games.Create only runs Setup, so Start is called here to begin play.
		/// </summary>
		private static Game Create(params PlayerType[] others)
		{
			Game game = Games.Create(GameMode.Singleplayer, others);
			game.Start();
			return game;
		}

		private static Card NewCard(string id, CardType type)
		{
			// Registers the card before creating it so that Games.Id(id) names a known asset.
			// Every test card gets the Sun symbol, which the burning test relies on when it
			// expects Sun.
			EngineDataManager.Instance.Register(new Card { AssetIdString = id, Type = type, Action = CardAction.Equip, Symbol = DiceSymbol.Sun });
			return Game.Instance.DeckManager.CreateTemporaryCard(Games.Id(id), Game.Instance.GenerateInstanceId());
		}

		private static StatusEffectConfig Grants(SpecialStatusType type, int duration = 0)
		{
			// The config is named after the status type, and Duration is 0 unless given.
			return new StatusEffectConfig { Name = type.ToString(), Duration = duration, GrantedSpecialStatuses = { type } };
		}

		[Fact]
		public void MovesAlongARouteSnapsAndEndsTheMove()
		{
			Hero hero = Create().LocalPlayer.Hero;
			// Only the second move's transaction is checked. After both moves the hero is idle,
			// LastPos is the first step and its tile is the second.
			var done = SimpleTransaction.Create(null);
			hero.BeginMove(new Pos(1, 0), CreatureMoveType.Move, SimpleTransaction.Create(null));
			hero.BeginMove(new Pos(2, 0), CreatureMoveType.Move, done);
			Assert.True(done.Completed);
			Assert.True(hero.IsIdle);
			Assert.Equal(new Pos(1, 0), hero.LastPos);
			Assert.Equal(new Pos(2, 0), hero.GetTile().MapPos);

			// SnapPosition places the hero directly and leaves it not busy.
			hero.SnapPosition(new Pos(0, 6));
			Assert.Equal(new Pos(0, 6), hero.GetTile().MapPos);
			Assert.False(hero.Busy);
		}

		[Fact]
		public void StealthHidesUntilRevealedOrInCombat()
		{
			Game game = Create(PlayerType.AI);
			Hero other = game.PlayerManager.GetPlayer(PlayerId.Player2).Hero;
			// Puts the other hero on a forest tile while it is still day; the checks below show it
			// hidden at night by its stealth amulet.
			other.SnapPosition(game.TileManager.TilesByType[TileType.Forest][0].MapPos);
			Assert.True(other.IsVisibleToLocalPlayer());
			// Sending ChangePhaseBegin as the authority moves this game from day to night.
			NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
			Assert.Equal(PhaseType.Night, game.TurnManager.CurrentPhase);
			Assert.Equal("AmuletNinjaStealth", other.Amulet.AssetIdString);
			Assert.True(other.Stealth.IsActive);
			Assert.False(other.IsVisibleToLocalPlayer());
			Assert.False(other.IsVisibleTo(game.King));
			Assert.True(other.IsVisibleTo(other));

			// An accidental reveal by the local player shows the hero to that player only; the
			// King still cannot see it.
			other.AccidentallyRevealedBy(game.LocalPlayer);
			Assert.True(other.IsVisibleToLocalPlayer());
			Assert.False(other.IsVisibleTo(game.King));
			// Moving again, even onto its own tile, hides it from the local player once more.
			other.BeginMove(other.MapPos, CreatureMoveType.Move, SimpleTransaction.Create(null));
			Assert.False(other.IsVisibleToLocalPlayer());

			// Entering combat with the local hero ends stealth.
			game.Combat.Begin(game.LocalPlayer.Hero, other);
			Assert.False(other.Stealth.IsActive);
			Assert.True(other.IsVisibleToLocalPlayer());
		}

		[Fact]
		public void CombatBeginsEndsAbortsAndAppliesAfterEffects()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			KingsGuard guard = game.KingsGuards[0];
			int started = 0, postCombat = 0;
			var register = new MessageRegister();
			// The Start handler checks, at the moment combat begins, that the combat is hero
			// versus NPC and that the hero is the attacker.
			Combat.Message.Start.Register(register, type => { started++; Assert.Equal(CombatType.HeroVsNPC, type); Assert.Same(hero, game.Combat.GetAttacker()); });
			Creature.Message.ProcessPostCombatEffects.Register(register, creature => postCombat++);

			game.Combat.Begin(hero, guard);
			Assert.Equal(CreatureState.Combat, guard.CreatureState);
			Assert.Equal(CombatRole.Defender, guard.CurrentCombatConfig.CombatRole);
			Assert.Same(hero, guard.CurrentCombatConfig.Opponent);
			Assert.True(hero.Busy);
			// Deals 9 damage with the hero's stats as the source. BeginDeath during combat still
			// leaves the guard in the Combat state until End.
			guard.CreatureStats.ChangeStatRelative(CreatureStatsType.Health, -9, CreatureHealthChangeSource.Combat, CreatureResourceChangeSource.None, hero.CreatureStats);
			guard.BeginDeath();
			Assert.Equal(CreatureState.Combat, guard.CreatureState);
			// Ending with Victory records Defeat for the guard, clears the hero's combat config
			// and idles both sides. ProcessPostCombatEffects reaches a count of 2 for the two
			// combatants.
			game.Combat.End(CombatResult.Result.Victory);
			// Handlers are cleared before the asserts, so the later Begin and Abort add nothing to
			// the counts.
			register.Clear();
			Assert.Equal(1, started);
			Assert.Equal(2, postCombat);
			Assert.Equal(CombatResult.Result.Defeat, guard.LastCombatResult);
			Assert.Null(hero.CurrentCombatConfig);
			Assert.True(hero.IsIdle && guard.IsIdle);
			Assert.False(game.Combat.IsInCombat(hero));

			// Abort, unlike End, clears the dice roll config but leaves the combat config set.
			game.Combat.Begin(guard, hero);
			game.Combat.Abort();
			Assert.True(hero.IsIdle);
			Assert.Null(hero.CurrentDiceRollConfig);
			Assert.NotNull(hero.CurrentCombatConfig);
		}

		[Fact]
		public void EquipsItemsFollowersAndLoadoutItems()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			Card[] items = { NewCard("TestSword", CardType.Item), NewCard("TestShield", CardType.Treasure), NewCard("TestBow", CardType.Item), NewCard("TestAxe", CardType.Item) };
			// Four items go into three slots. The asserted order puts the fourth item in slot 0 in
			// place of the first, and the replaced first item no longer exists in the deck
			// manager.
			foreach (Card item in items) hero.EquipCard(item);
			Assert.Equal(new[] { items[3], items[1], items[2] }, hero.EquippedItemSlots);
			Assert.Null(game.DeckManager.GetCardByInstanceId(items[0].InstanceId));
			Assert.Equal(1, hero.EquippedTreasureCount);

			Card follower = NewCard("TestFollower", CardType.Follower);
			// The last argument picks follower slot 2, so slot 0 stays the first free one.
			hero.EquipCard(follower, null, null, 2);
			Assert.Same(follower, hero.EquippedFollowerSlots[2]);
			Assert.Equal(0, hero.GetFirstAvailableFollowerSlot());
			// Unequipping with Kept returns the follower to the player's hand.
			hero.UnequipCard(follower, UnequippedCardDestination.Kept);
			Assert.Contains(follower, game.LocalPlayer.Cards);
			Assert.DoesNotContain(follower, hero.EquippedCards);
			Assert.True(hero.HasCardEquipped(items[1].AssetId));

			var amulet = new LoadoutItem { AssetIdString = "TestAmulet", Type = LoadoutItemType.Amulet, StatusEffectConfig = Grants(SpecialStatusType.Poisoned) };
			// Equipping a loadout item applies its status effect at once; this amulet makes the
			// hero poisoned.
			hero.EquipLoadoutItem(amulet);
			Assert.Same(amulet, hero.Amulet);
			Assert.Null(hero.Signet);
			Assert.True(hero.Poisoned.IsActive);

			var animation = SimpleTransaction.Create(null);
			// The bow strike completes its animation transaction before returning, leaves the King
			// at 5 health and records the hero as his killer.
			hero.BowStrike(game.King, animation);
			Assert.True(animation.Completed);
			Assert.Equal(5, game.King.CreatureStats.Health);
			Assert.Same(hero, game.King.CreatureStats.Killer);
			animation = SimpleTransaction.Create(null);
			hero.NinjaStealth(animation);
			Assert.True(animation.Completed);
		}

		[Fact]
		public void AStatusEffectSendsAReplacedItemBackToTheHand()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			// With the quartermaster equipped, an item replaced in slot 0 goes back to the hand
			// instead of disappearing as in the previous test.
			hero.EquipCard(CardGame.NewCard("CardQuartermaster"));
			Card replaced = CardGame.NewCard("CardSword");
			hero.EquipCard(replaced, null, null, 0);
			hero.EquipCard(CardGame.NewCard("CardTreasure"), null, null, 0);
			Assert.Contains(replaced, game.LocalPlayer.Cards);
		}

		[Fact]
		public void TakesDamageDiesAndCollectsASpiritStone()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			// Damage is taken between StartTakingDamage and EndTakingDamage. Losing 9 health to a
			// card, with the King's stats as the source, kills the hero and makes the King its
			// killer.
			hero.StartTakingDamage();
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Health, -9, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.None, game.King.CreatureStats);
			hero.EndTakingDamage();
			Assert.True(hero.CreatureStats.IsDead);
			Assert.Same(game.King, hero.CreatureStats.Killer);
			bool died = false;
			// The death callback has already run when BeginDeath returns.
			hero.BeginDeath(true, () => died = true);
			Assert.True(died);
			Assert.True(hero.IsIdle);

			Tile stoneCircle = game.TileManager.TilesByType[TileType.StoneCircle][0];
			// Spawns a spirit stone on the first stone circle through the authority event.
			// Collecting it raises SpiritStones to 1 and empties the circle.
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
			Game game = Create();
			// Removes the world-patrol guards, which leaves only the palace guard at (3,2).
			foreach (KingsGuard guard in game.KingsGuards.FindAll(g => g.PatrolType == PatrolType.World)) game.CreatureManager.ResetAndRemoveNPC(guard);
			Assert.Equal(new Pos(3, 2), game.KingsGuards.Single().MapPos);
			Hero hero = game.LocalPlayer.Hero;
			hero.SnapPosition(new Pos(2, 3));
			// A free preferred tile is returned unchanged.
			Assert.Equal(new Pos(1, 3), hero.GetRetreatPos(new Pos(1, 3)));
			// the guard holds (3,2) and the King (3,3): of the tiles beside (3,2), (2,2) is left
			Assert.Equal(new Pos(2, 2), hero.GetRetreatPos(new Pos(3, 2)));
		}

		[Fact]
		public void StatusEffectsExpireAndRotHurtsAtDawn()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			// A duration of 2 outlasts one UpdateStatusEffect but has run out once the phase
			// changes.
			hero.AddStatusEffect(Grants(SpecialStatusType.Poisoned, 2));
			Assert.True(hero.Poisoned.IsActive);
			hero.UpdateStatusEffect(null);
			Assert.True(hero.Poisoned.IsActive);

			// Adding InfectedRot makes the hero infected but not corrupted.
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, game.Config.InfectedRot, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			Assert.True(hero.Infected.IsActive);
			Assert.False(hero.Corrupted.IsActive);
			NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
			Assert.Equal(PhaseType.Night, game.TurnManager.CurrentPhase);
			Assert.False(hero.Poisoned.IsActive);
			// Health is still 5 after nightfall; the change back to day costs 1 health with
			// DawnRot as the source.
			Assert.Equal(5, hero.CreatureStats.Health);
			NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
			Assert.Equal(4, hero.CreatureStats.Health);
			Assert.Equal(CreatureHealthChangeSource.DawnRot, hero.CreatureStats.HealthChangeSource);
		}

		[Fact]
		public void BurnsCardsDuringARollAndResolvesADie()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			Card card = NewCard("TestBurn", CardType.Item);
			// This burn happens before any dice roll exists. The next burn, made during combat but
			// before StartCardBurning, is not recorded either. Only the card burned between
			// StartCardBurning and CompleteCardBurning lands in BurnedCards; the later one does
			// not.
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
			// The burned card resolves to its own symbol, Sun, as set by NewCard.
			Assert.Equal(DiceSymbol.Sun, dice.ResolvedDice[card.InstanceId]);

			var die = game.GenerateInstanceId();
			// A ResolveDie event from the authority records Sword for a fresh die id on the hero's
			// current roll.
			NetworkGameEvent<NetworkGameEvents.ResolveDie, InstanceId, InstanceId, bool, DiceSymbol>.SendAsAuthority(hero.InstanceId, die, true, DiceSymbol.Sword);
			Assert.Equal(DiceSymbol.Sword, dice.ResolvedDice[die]);

			int bossRolls = 0;
			var register = new MessageRegister();
			Creature.Message.RollDiceEarly.Register(register, creature => bossRolls++);
			Creature.Message.RerollDice.Register(register, creature => bossRolls++);
			// The King's early roll and reroll each send their message once, so the count is 2.
			game.King.RollDiceEarly();
			game.King.RerollDice();
			register.Clear();
			Assert.Equal(2, bossRolls);
		}

		[Fact]
		public void EquipmentLoadoutStatsAndStatusesSurviveSaveAndLoad()
		{
			Game game = Create();
			Hero hero = game.LocalPlayer.Hero;
			Card item = NewCard("TestSavedItem", CardType.Item), follower = NewCard("TestSavedFollower", CardType.Follower);
			// The item goes into slot 1 and the follower into the first free follower slot, which
			// the assertion below shows as slot 0.
			hero.EquipCard(item, null, null, 1);
			hero.EquipCard(follower);
			var signet = new LoadoutItem { AssetIdString = "TestSignet", Type = LoadoutItemType.Signet };
			EngineDataManager.Instance.Register(signet);
			hero.EquipLoadoutItem(signet);
			hero.AddStatusEffect(Grants(SpecialStatusType.Poisoned, 3));
			// Adds 10 Rot, which the assertions show still makes the hero corrupted after loading.
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, 10, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			hero.FocusTile = game.TileManager.GetTile(new Pos(1, 1));

			var stream = new MemoryStream();
			// The stream is rewound after saving so LoadGame reads it from the start. The reloaded
			// hero is a new object matched through instance ids, while the registered signet comes
			// back as the same object.
			Game.SaveGameToMemoryStream(stream, false);
			stream.Position = 0;
			game.ClearAndReset();
			Game loaded = Game.LoadGame(GameMode.Singleplayer, Games.Config, null, stream, false);
			Hero restored = loaded.LocalPlayer.Hero;

			Assert.NotSame(hero, restored);
			Assert.Equal(item.InstanceId, restored.EquippedItemSlots[1].InstanceId);
			Assert.Equal(follower.InstanceId, restored.EquippedFollowerSlots[0].InstanceId);
			Assert.Same(signet, restored.Signet);
			Assert.Equal(new Pos(1, 1), restored.FocusTile.MapPos);
			Assert.Equal(10, restored.CreatureStats.Rot);
			Assert.True(restored.Corrupted.IsActive && restored.Poisoned.IsActive);
			// The poison is the only status effect after loading and keeps its remaining duration
			// of 3.
			Assert.Equal(3, Assert.Single(restored.StatusEffectList.StatusEffects).RemainingDuration);
		}
	}
}
