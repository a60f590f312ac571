/*
 * Checks how a hero in combat resolves dice symbols and which symbols explode, using a game from
 * Games.Create in which the local hero fights the first King's Guard. The outcomes depend on the
 * day or night phase and on whether the config's CorruptedRot has been added to the hero's Rot.
 * Pierce symbols added to the roll resolver and status effects from equipped cards also change
 * them.
 */
using RaldeRa.ArmelloEngine;
using Xunit;
using Resolution = RaldeRa.ArmelloEngine.SymbolResolver.Resolution;

namespace Tests.Rules
{
	public class CreatureCombatTests
	{
		/// <summary>
		/// Begins combat without calling game.Start, which is enough to give the hero the current
		/// combat config that Resolve passes to ResolveSymbol.
		/// </summary>
		private static Hero HeroInCombat()
		{
			Game game = Games.Create(GameMode.Singleplayer);
			game.Combat.Begin(game.LocalPlayer.Hero, game.KingsGuards[0]);
			return game.LocalPlayer.Hero;
		}

		private static Resolution Resolve(Hero hero, DiceSymbol symbol, PhaseType phase)
		{
			return hero.ResolveSymbol(symbol, hero.CurrentCombatConfig, phase, RollResolveType.Combat);
		}

		[Fact]
		public void SymbolsHitByPhaseAndCorruptionAndPierceWhenTheRollSaysSo()
		{
			Hero hero = HeroInCombat();
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.Sword, PhaseType.Night));
			Assert.Equal(Resolution.Block, Resolve(hero, DiceSymbol.Shield, PhaseType.Day));
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.Sun, PhaseType.Day));
			Assert.Equal(Resolution.Miss, Resolve(hero, DiceSymbol.Sun, PhaseType.Night));
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.Moon, PhaseType.Night));
			Assert.Equal(Resolution.Miss, Resolve(hero, DiceSymbol.Moon, PhaseType.Day));
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.WyldTree, PhaseType.Day));
			Assert.Equal(Resolution.Miss, Resolve(hero, DiceSymbol.Rot, PhaseType.Day));

			// Adding the config's CorruptedRot to Rot swaps which of Rot and WyldTree hits by day.
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, Game.Instance.Config.CorruptedRot, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.Rot, PhaseType.Day));
			Assert.Equal(Resolution.Miss, Resolve(hero, DiceSymbol.WyldTree, PhaseType.Day));

			// Adding Shield to the pierce set turns a Shield that blocked into Pierce.
			hero.CurrentDiceRollConfig.RollResolver.PierceSymbols.Add(DiceSymbol.Shield);
			Assert.Equal(Resolution.Pierce, Resolve(hero, DiceSymbol.Shield, PhaseType.Day));
		}

		[Fact]
		public void TheWyldTreeExplodesUntilCorruptedThenRot()
		{
			Hero hero = HeroInCombat();
			Assert.Equal(new[] { DiceSymbol.WyldTree }, hero.GetExplodes(PhaseType.Day, StatusEffectContext.Combat));
			hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, Game.Instance.Config.CorruptedRot, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			Assert.Equal(new[] { DiceSymbol.Rot }, hero.GetExplodes(PhaseType.Day, StatusEffectContext.Combat));
		}

		[Fact]
		public void StatusEffectsOfEquippedCardsChangeExplodesResolutionsAndTheCombatStat()
		{
			Game game = Games.Create(GameMode.Singleplayer);
			// Unlike HeroInCombat, this test starts the game before equipping cards and beginning
			// combat.
			game.Start();
			Hero hero = game.LocalPlayer.Hero;
			KingsGuard guard = game.KingsGuards[0];
			foreach (string card in new[] { "CardWarHorn", "CardMoonCharm", "CardTactician" }) hero.EquipCard(CardGame.NewCard(card));
			game.Combat.Begin(hero, guard);

			// With the three cards equipped, Sword joins WyldTree as an exploding symbol for the
			// attacker in combat, while the peril context still has only WyldTree.
			Assert.Equal(new[] { DiceSymbol.Sword, DiceSymbol.WyldTree }, hero.GetExplodes(PhaseType.Day, StatusEffectContext.Combat, StatusEffectCombatRole.Attacker));
			Assert.Equal(new[] { DiceSymbol.WyldTree }, hero.GetExplodes(PhaseType.Day, StatusEffectContext.Peril));
			Assert.Equal(Resolution.Hit, Resolve(hero, DiceSymbol.Moon, PhaseType.Day));
			// The guard has equipped none of these cards, so its Moon misses by night, while the
			// hero's Moon hits even by day.
			Assert.Equal(Resolution.Miss, guard.ResolveSymbol(DiceSymbol.Moon, guard.CurrentCombatConfig, PhaseType.Night, RollResolveType.Combat));
			// SetCombatStat returns a single entry here and leaves Wits as the hero's combat stat.
			Assert.Single(hero.SetCombatStat(guard));
			Assert.Equal(CreatureStatsType.Wits, hero.CurrentCombatConfig.CombatStat);
		}
	}
}
