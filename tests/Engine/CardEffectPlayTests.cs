/*
 * Exercises the path a card effect takes before and while it lands. PrecalculateCardEffectResult
 * does the authority's part: it pre-rolls the hand cards, map tiles or players an effect will use.
 * Its result is then handed to TakeCardEffect or TakePerilEffect, along with a transaction that
 * receives the final CardEffectResult. Listeners on a MessageRegister watch the prepare, apply and
 * played messages, and a listener that keeps the prepare transaction holds the effect until it
 * completes it. The last tests cover a peril inside a tile encounter, which rewrites that
 * encounter, and forced moves that find no free tile.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa;
using RaldeRa.Common;
using Xunit;

namespace Tests.Rules
{
	public class CardEffectPlayTests
	{
		[Fact]
		public void AuthorityPreRollsCardsTilesAndVictim()
		{
			Game game = CardGame.Create();
			Player p2 = game.Players[1];
			Hero hero = p2.Hero;
			for (int i = 0; i < 3; i++) p2.DrawNextCardFromDeckAsAuthority(CardType.Spell, CardSource.Deck, CardDisplayState.Idle);
			Card lose = CardGame.NewCard("CardLoseCards");
			p2.AddCard(lose, CardSource.Deck, CardDisplayState.Idle);

			// Three spells plus the Lose Cards card make four in hand. The pre-roll picks 2
			// distinct ids, never the card being played.
			List<InstanceId> ids = hero.PrecalculateCardEffectResult(lose, false).CardInstanceIds;
			Assert.Equal(2, ids.Distinct().Count());
			Assert.All(ids, id => Assert.Contains(p2.Cards, c => c.InstanceId == id && c != lose));

			hero.SnapPosition(new Pos(2, 2));
			Pos retreat = hero.PrecalculateCardEffectResult(CardGame.NewCard("CardForcedRetreat"), false).MapPositions[0];
			Assert.Equal(1, Pos.HexDistance(retreat, hero.MapPos));
			Assert.Equal(new Pos(1, 7), hero.PrecalculateCardEffectResult(CardGame.NewCard("CardForcedTeleport"), false).MapPositions[0]);

			// the palace peril retreats the way the hero came, never into the palace
			hero.SnapPosition(new Pos(4, 2));
			hero.SnapPosition(new Pos(4, 3));
			// The hero steps from (4,2) to (4,3), so the peril pre-roll, with its second argument
			// true, sends it back to (4,2).
			Assert.Equal(new Pos(4, 2), hero.PrecalculateCardEffectResult(CardGame.NewCard("CardPalacePeril"), true).MapPositions[0]);

			game.LocalPlayer.Hero.SetStat(CreatureStatsType.Gold, 0);
			// With the local player's hero at 0 gold, Merry Thieves pre-rolls Player1 as its only
			// player id.
			Assert.Equal(PlayerId.Player1, hero.PrecalculateCardEffectResult(CardGame.NewCard("CardMerryThieves"), false).PlayerIds.Single());

			// an NPC target has no player to pick pockets from (was an invalid cast)
			Assert.Null(game.King.PrecalculateCardEffectResult(CardGame.NewCard("CardPickPockets"), false).CardInstanceIds);
		}

		[Fact]
		public void InstantCardRunsItsStepsBreaksStealthAndCompletesWithTheResult()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer, p2 = game.Players[1];
			var steps = new List<string>();
			SimpleTransaction held = null;
			var register = new MessageRegister();
			// This listener accepts the prepare transaction and keeps it in held, which stalls the
			// effect until held.Complete().
			ConsumableCardEffects.Message.PrepareToApplyEffect.Register(register, (data, t) => { steps.Add("prepare"); t.Accept(); held = t; });
			ConsumableCardEffects.Message.ApplyEffect.Register(register, (data, t) => steps.Add("apply " + data.TargetCreature.Stealth.IsActive));
			ConsumableCardEffects.Message.CardPlayed.Register(register, (data, t) => steps.Add("played " + data.TargetCreature.CreatureStats.Health));

			p2.Hero.Stealth.IsActive = true;
			p2.TurnState = TurnState.OnTurn;
			Card card = CardGame.NewCard("CardLightningStrike");
			CardEffectResult? result = null;
			// With p2 on its turn, the strike's result comes out as TargetForceEndTurn below. The
			// lambda records that result.
			p2.Hero.TakeCardEffect(card, p1, null, p2.Hero.PrecalculateCardEffectResult(card, false), SimpleTransaction<CardEffectResult>.Create(r => result = r));
			// a listener that takes the prepare step holds the effect until it completes it
			Assert.Equal(new[] { "prepare" }, steps);
			Assert.Equal(CreatureState.BeingAffectedByCard, p2.Hero.CreatureState);
			held.Complete();
			register.Clear();

			// steps is read after register.Clear(), so the apply and played entries were recorded
			// during held.Complete(). The apply listener still saw stealth on, so stealth is
			// cleared later than the apply message; the played listener saw health 2.
			Assert.Equal(new[] { "prepare", "apply True", "played 2" }, steps);
			Assert.False(p2.Hero.Stealth.IsActive);
			Assert.Equal(CardEffectResult.TargetForceEndTurn, result);
			Assert.True(p2.ForcedToEndTurn);
			Assert.Equal(CreatureState.Idle, p2.Hero.CreatureState);

			// a harmful card one plays on oneself keeps one's stealth
			p1.Hero.Stealth.IsActive = true;
			CardGame.Play("CardMoonbite", p1.Hero, p1);
			Assert.True(p1.Hero.Stealth.IsActive);
		}

		[Fact]
		public void FailedPerilAppliesItsCardInsideTheTileEncounter()
		{
			Game game = CardGame.Create();
			Hero hero = game.Players[1].Hero;
			hero.SnapPosition(new Pos(4, 2));
			hero.SnapPosition(new Pos(4, 3));
			hero.Stealth.IsActive = true;
			Card peril = CardGame.NewCard("CardPalacePeril");
			var encounter = new TileEncounter(game.GenerateInstanceId(), hero, hero.GetTile(), CreatureMoveType.Teleport, new[] { TileEncounterState.Complete });
			CardEffectResult? result = null;
			// The encounter starts as a teleport with only a Complete state, and the King is the
			// peril's source. The pre-roll with true gives the tile the hero came from.
			hero.TakePerilEffect(peril, game.King, null, hero.PrecalculateCardEffectResult(peril, true), SimpleTransaction<CardEffectResult>.Create(r => result = r), encounter, 1);

			Assert.Equal(4, hero.CreatureStats.Health);
			Assert.False(hero.Stealth.IsActive);
			Assert.Equal(CardEffectResult.TargetMovedOffTile, result);
			Assert.Equal(new Pos(4, 2), encounter.TargetTile.MapPos);
			Assert.Equal(CreatureMoveType.Move, encounter.MoveType);
			// The encounter is rewritten into a move back onto (4,2), with the full list of states
			// before Complete.
			Assert.Equal(new[] { TileEncounterState.MoveOntoTile, TileEncounterState.UpdateStatusEffects, TileEncounterState.HandleTileEffects, TileEncounterState.Peril, TileEncounterState.Complete }, encounter.States);

			// played outside a peril it costs its symbols in health and moves nobody (threw on the missing encounter)
			Assert.Equal(CardEffectResult.None, CardGame.Play("CardPalacePeril", hero, game.King));
			Assert.Equal(2, hero.CreatureStats.Health);
		}

		[Fact]
		public void ForcedMoveWithNoFreeTileLeavesTheCreatureInPlace()
		{
			Game game = CardGame.Create();
			Hero hero = game.Players[1].Hero;
			hero.SnapPosition(new Pos(0, 0));
			game.LocalPlayer.Hero.SnapPosition(new Pos(0, 1));
			game.KingsGuards[0].SnapPosition(new Pos(1, 0));

			// no retreat tile is pre-rolled as an invalid position (threw on the missing tile)
			CardGame.Play("CardForcedRetreat", hero, game.LocalPlayer);
			CardGame.Play("CardFalseOrders", hero, game.LocalPlayer);
			Assert.Equal(new Pos(0, 0), hero.MapPos);
		}
	}
}
