using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa;
using RaldeRa.Common;
using Xunit;
using static Tests.GameEngine.KingsDecGame;
using Effect = RaldeRa.ArmelloEngine.KingsDeclarationEffects.Effect;

namespace Tests.GameEngine
{
	public class KingsDecTests
	{
		[Fact]
		public void PreRollPicksFreePalaceTilesAndTheWeakestPlayer()
		{
			Game game = Create();
			Set(game.Players[0].Hero, CreatureStatsType.Prestige, 4);

			KingsDeclarationEffects effects = game.KingsDecManager.Effects;
			List<Pos> free = game.TileManager.GetPalaceTiles(false).Where(t => !t.IsOccupied()).Select(t => t.MapPos).ToList();
			Assert.NotEmpty(free);
			Assert.Equal(free, effects.PrecalculateKingsDecResult(Declaration(Effect.Spawn4Banes)).MapPositions);
			Assert.Equal(new[] { game.Players[1].Info.Id }, effects.PrecalculateKingsDecResult(Declaration(Effect.RewardWeakest)).PlayerIds);
		}

		[Fact]
		public void EnactPlaysEveryStepInOrderOnItsPositionAndFinishesTheEquip()
		{
			Game game = Create();
			var focus = new List<Pos>();
			var before = new List<int>();
			var register = new MessageRegister();
			KingsDeclarationEffects.Message.PrepareToApplyEffectInSequence.Register(register, (pos, t) => focus.Add(pos));
			KingsDeclarationEffects.Message.ApplyEffectInSequence.Register(register, t => before.Add(game.Players[1].Hero.CreatureStats.Prestige));
			Hero leader = game.Players[0].Hero, last = game.Players[1].Hero;
			Set(leader, CreatureStatsType.Prestige, 3);
			Set(last, CreatureStatsType.Prestige, 1);
			Set(last, CreatureStatsType.Gold, 1);
			var finished = SimpleTransaction.Create(null);
			game.KingsDecManager.Effects.AddEquipFinishedTransaction(finished);

			Enact(Effect.Tax2Gold);
			register.Clear();

			// the lowest in prestige pays first: the last player cannot pay 2 gold and loses 1 prestige
			Assert.Equal(new[] { 1, 0 }, before);
			Assert.Equal(new[] { last.MapPos, leader.MapPos }.OrderBy(p => p.GetHashCode()), focus.OrderBy(p => p.GetHashCode()));
			Assert.Equal(1, leader.CreatureStats.Gold);
			Assert.Equal(1, last.CreatureStats.Gold);
			Assert.True(finished.Completed);
			Assert.False(game.KingsDecManager.Effects.IsEquippingEffect);
			Assert.Same(Declaration(Effect.Tax2Gold), game.KingsDecManager.ChosenDeclaration);
		}

		[Fact]
		public void RevokeUndoesTheLastDeclaration()
		{
			Game game = Create();
			int banesPerNight = game.NPCManager.BanesPerNight;
			Enact(Effect.Night3Banes);
			Assert.Equal(banesPerNight + 2, game.NPCManager.BanesPerNight);

			bool revoked = false;
			game.KingsDecManager.Effects.RemoveLastEffect(GameFlowTransaction.Create(GameFlowTransactionType.KingsDeclaration, game.King, () => revoked = true));
			Assert.True(revoked);
			Assert.Equal(banesPerNight, game.NPCManager.BanesPerNight);
		}
	}
}
