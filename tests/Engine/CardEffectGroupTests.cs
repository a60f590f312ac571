/*
 * Exercises card effects grouped by what they do: damage, stat changes, stat theft, theft and loss
 * of hand and equipped cards, hand grants and symbol changes, forced moves, and status and bounty
 * marks. Each test builds a fresh game with CardGame.Create and sets up creatures directly with
 * calls such as SnapPosition, SetStat and EquipCard. It then plays cards by asset name through
 * CardGame.Play, passing the target creature and the player who plays the card. Plays in one test
 * pile up on the same creatures, so each expected value is what the earlier plays in that test
 * leave behind.
 */
using System.Linq;
using RaldeRa.ArmelloEngine;
using Xunit;
using S = RaldeRa.ArmelloEngine.CreatureStatsType;

namespace Tests.Rules
{
	public class CardEffectGroupTests
	{
		[Fact]
		public void DamageCardsTakeHealthByTheirRule()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer;
			Hero source = p1.Hero, target = game.Players[1].Hero;
			source.SnapPosition(new Pos(2, 2));
			target.SnapPosition(new Pos(2, 3));

			CardGame.Play("CardRaybeam", target, p1); // 4 less the distance
			Assert.Equal(2, target.CreatureStats.Health);
			source.SnapPosition(new Pos(0, 0));
			CardGame.Play("CardRaybeam", game.King, p1); // at least 1
			Assert.Equal(4, game.King.CreatureStats.Health);
			CardGame.Play("CardMoonbite", game.King, p1); // 1 by day
			Assert.Equal(3, game.King.CreatureStats.Health);
			// With 2 rot set on the King, Burning Prayers takes its health from 3 to 1.
			game.King.SetStat(S.Rot, 2);
			CardGame.Play("CardBurningPrayers", game.King, p1);
			Assert.Equal(1, game.King.CreatureStats.Health);
			// Spirit Strike is aimed at the playing player's own hero with an extra StatChangeInfo
			// that lowers Magic by 2, and that hero's health is then expected at 3.
			CardGame.Play("CardSpiritStrike", source, p1, new StatChangeInfo { Type = S.Magic, Change = -2 });
			Assert.Equal(3, source.CreatureStats.Health);

			// killed by the plague, the target gains a rot
			Assert.Equal(CardEffectResult.TargetDied, CardGame.Play("CardPlagueBearers", target, p1));
			Assert.Equal(1, target.Stat(S.Rot));
			// The plague's kill is credited to the playing player's hero: Killer must be the very
			// same object as source.
			Assert.Same(source, target.CreatureStats.Killer);
		}

		[Fact]
		public void StatCardsChangeStatsByTheirRule()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer;
			Hero hero = game.Players[1].Hero;
			hero.SetStat(S.Health, 2);
			CardGame.Play("CardHealingPotion", hero, p1);
			CardGame.Play("CardVileOfficial", hero, p1); // settlements owned + 1
			hero.SetStat(S.Prestige, 2);
			CardGame.Play("CardSlanderousToads", hero, p1);
			CardGame.Play("CardCrooks", hero, p1);
			Assert.Equal(new[] { 4, 1, 1, 3 }, new[] { hero.Stat(S.Health), hero.Stat(S.Gold), hero.Stat(S.Prestige), hero.Stat(S.ActionPoints) });

			hero.SetStat(S.Gold, 0);
			CardGame.Play("CardCrooks", hero, p1); // no gold: a health and an action point
			// Set against the 4 health and 3 action points above, Crooks with no gold takes one of
			// each, leaving 3 and 2.
			Assert.Equal(new[] { 3, 2 }, new[] { hero.Stat(S.Health), hero.Stat(S.ActionPoints) });
			CardGame.Play("CardRefillHealth", hero, p1);
			// Refill raises health from 3 to 5.
			Assert.Equal(5, hero.Stat(S.Health));

			CardGame.Play("CardPoison", hero, p1);
			CardGame.Play("CardBlessing", p1.Hero, game.Players[1]); // the status goes to the card's player
			// Cure Poison removes the poison from the first play and keeps the Blessing that the
			// second player's card put on this same hero, so exactly one status remains.
			CardGame.Play("CardCurePoison", hero, p1);
			Assert.Equal("Blessing", hero.StatusEffectList.StatusEffects.Single().Config.Name);
		}

		[Fact]
		public void StealCardsMoveStatsToTheirTaker()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer;
			Hero thief = p1.Hero, victim = game.Players[1].Hero;
			victim.SetStat(S.SpiritStones, 2);
			CardGame.Play("CardStealStat", victim, p1);
			// Stealing moves one point: the victim's 2 spirit stones become 1 and 1, so the thief
			// began with none.
			Assert.Equal(new[] { 1, 1 }, new[] { victim.Stat(S.SpiritStones), thief.Stat(S.SpiritStones) });

			// everyone but the target is robbed
			CardGame.Play("CardStealFromAll", thief, p1);
			Assert.Equal(new[] { 3, 2 }, new[] { thief.Stat(S.Gold), victim.Stat(S.Gold) });

			// the merry thieves give to the poorest player
			thief.SetStat(S.Gold, 0);
			// At 0 gold the thief is the poorest, so the victim's 2 gold go to it: 0 and 2 become
			// 2 and 0.
			CardGame.Play("CardMerryThieves", victim, p1);
			Assert.Equal(new[] { 2, 0 }, new[] { thief.Stat(S.Gold), victim.Stat(S.Gold) });

			// no gold to pick: an equipped item instead
			Card sword = CardGame.NewCard("CardSword");
			victim.EquipCard(sword);
			CardGame.Play("CardPickPockets", victim, p1);
			Assert.Empty(victim.EquippedItems);
			// The taken sword lands in the playing player's hand.
			Assert.Contains(sword, p1.Cards);
			victim.SetStat(S.Gold, 1);
			CardGame.Play("CardPickPockets", victim, p1);
			// With 1 gold to take, Pick Pockets takes the gold: the thief goes from 2 to 3 and the
			// victim from 1 to 0.
			Assert.Equal(new[] { 3, 0 }, new[] { thief.Stat(S.Gold), victim.Stat(S.Gold) });
		}

		[Fact]
		public void CardsAreStolenOrLostFromHandAndEquipment()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer, p2 = game.Players[1];
			Hero hero = p2.Hero;
			for (int i = 0; i < 3; i++) p2.DrawNextCardFromDeckAsAuthority(CardType.Spell, CardSource.Deck, CardDisplayState.Idle);
			CardGame.Play("CardStealCards", hero, p1);
			CardGame.Play("CardStealCards", hero, p2); // never from oneself
			// Of the three spells drawn, one steal moves a single card to p1 and leaves 2 with p2.
			// The steal p2 plays on its own hero moves nothing.
			Assert.Equal(new[] { 1, 2 }, new[] { p1.Cards.Count, p2.Cards.Count });
			CardGame.Play("CardLoseCards", hero, p1);
			Assert.Empty(p2.Cards);

			Card sword = CardGame.NewCard("CardSword"), scout = CardGame.NewCard("CardScout");
			hero.EquipCard(sword);
			hero.EquipCard(scout);
			CardGame.Play("CardStealItems", hero, p1);
			CardGame.Play("CardStealFollowers", hero, p1);
			// Skip(1) passes over the spell stolen first. The sword and the scout follow in the
			// order their cards were played.
			Assert.Equal(new[] { sword, scout }, p1.Cards.Skip(1));
			Assert.Empty(hero.EquippedCards);

			hero.EquipCard(CardGame.NewCard("CardSword"));
			hero.EquipCard(CardGame.NewCard("CardScout"));
			CardGame.Play("CardLoseItems", hero, p1);
			CardGame.Play("CardLoseFollowers", hero, p1);
			Assert.Empty(hero.EquippedCards);
			// Lost items and followers are not returned to their owner's hand, unlike Stripped
			// below.
			Assert.Empty(p2.Cards);

			// stripped items go back to their owner's hand (were lost)
			hero.EquipCard(sword = CardGame.NewCard("CardSword"));
			CardGame.Play("CardStripped", hero, p1);
			Assert.Empty(hero.EquippedCards);
			Assert.Equal(new[] { sword }, p2.Cards);
		}

		[Fact]
		public void HandCardsAreGrantedOrChangeTheirSymbol()
		{
			Game game = CardGame.Create();
			Player p2 = game.Players[1];
			CardGame.Play("CardGrantTemporary", p2.Hero, game.LocalPlayer);
			// The grant acts on the next draw: the first spell drawn after it comes back as a
			// temporary Healing Potion.
			p2.DrawNextCardFromDeckAsAuthority(CardType.Spell, CardSource.Deck, CardDisplayState.Idle);
			Card granted = p2.Cards[0];
			Assert.Equal("CardHealingPotion", granted.AssetIdString);
			Assert.True(granted.InstanceData.IsTemporary);

			CardGame.Play("CardCallOfTheWorm", p2.Hero, game.LocalPlayer);
			Assert.All(p2.Cards, c => Assert.Equal(DiceSymbol.Rot, c.InstanceData.Symbol));
			CardGame.Play("CardShimmerShield", p2.Hero, p2);
			// Shimmer Shield, played by the hand's own player, replaces the Rot symbols set just
			// before.
			Assert.All(p2.Cards, c => Assert.Equal(DiceSymbol.Shield, c.InstanceData.Symbol));
		}

		[Fact]
		public void ForcedMoveCardsPushTheTargetOffItsTile()
		{
			Game game = CardGame.Create();
			Hero hero = game.Players[1].Hero;
			hero.SnapPosition(new Pos(2, 2));
			Assert.Equal(CardEffectResult.TargetMovedOffTile, CardGame.Play("CardForcedRetreat", hero, game.LocalPlayer));
			Assert.Equal(1, Pos.HexDistance(new Pos(2, 2), hero.MapPos));
			Assert.DoesNotContain(game.TileManager.AllTiles, t => t.ReservedForForcedMovement);

			Pos from = hero.MapPos;
			CardGame.Play("CardFalseOrders", hero, game.LocalPlayer);
			Assert.Equal(1, Pos.HexDistance(from, hero.MapPos));

			hero.SnapPosition(new Pos(2, 2));
			Assert.Equal(CardEffectResult.TargetMovedOffTile, CardGame.Play("CardForcedTeleport", hero, game.LocalPlayer));
			// From (2,2) the teleport lands on (1,7), the same tile the pre-roll in
			// CardEffectPlayTests gives. It leaves no active tile encounter behind.
			Assert.Equal(new Pos(1, 7), hero.MapPos);
			Assert.Empty(game.TileEncounterManager.ActiveTileEncounterList);
		}

		[Fact]
		public void StatusAndBountyCardsMarkTheirCreature()
		{
			Game game = CardGame.Create();
			Player p1 = game.LocalPlayer;
			Hero hero = game.Players[1].Hero;
			CardGame.Play("CardPoison", hero, p1);
			Assert.True(hero.StatusEffectList.StatusEffects.Single().DoesGrantSpecialStatus(SpecialStatusType.Poisoned));
			CardGame.Play("CardBlessing", hero, p1);
			// A Blessing aimed at another hero is placed on the playing player's hero, so p1.Hero
			// carries it.
			Assert.Equal("Blessing", p1.Hero.StatusEffectList.StatusEffects.Single().Config.Name);

			CardGame.Play("CardBounty", hero, p1);
			Assert.True(hero.Bounty.IsActive);
			CardGame.Play("CardReprieve", hero, p1);
			// Reprieve clears the bounty that the card just before set.
			Assert.False(hero.Bounty.IsActive);
		}
	}
}
