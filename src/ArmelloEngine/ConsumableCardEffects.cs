using System;
using System.Collections.Generic;
using UnityEngine;
using RaldeRa.Common;

namespace RaldeRa.ArmelloEngine
{
	public class ConsumableCardEffects
	{
		public class Message
		{
			// When preparing to apply a card's effect
			public class PrepareToApplyEffect : IMessage<PrepareToApplyEffect, PlayedCardData, SimpleTransaction>
			{
			}

			// When we are applying a card's effect
			public class ApplyEffect : IMessage<ApplyEffect, PlayedCardData, SimpleTransaction>
			{
			}

			// After a card's effect has been applied (follows ApplyEffect message)
			public class CardPlayed : IMessage<CardPlayed, PlayedCardData, SimpleTransaction>
			{
			}
		}

		private delegate void ApplyEffectDelegate(PlayedCardData playedCardData, CardEffect effect);
		
        private readonly Dictionary<CardEffectType, ApplyEffectDelegate> _cardEffectMap;

        private readonly Creature _creature;

        // The tile (if any) reserved for the usage of this player
        // (it is reserved for forced movement, e.g. False Orders or Palace Peril)
        private Tile _tileReservedForForcedMovement = null;
		
        public ConsumableCardEffects(Creature creature)
        {
            _creature = creature;
            _cardEffectMap = new Dictionary<CardEffectType, ApplyEffectDelegate>
            {
				// Noop consumable effect is an effect that doesn't do anything (only exists as a placeholder)
                { CardEffectType.None, delegate(PlayedCardData playedCardData, CardEffect effect) { Log.Trace(LogTag.Card, "Noop consumable effect"); } },

                // Base effects and progressions
                { CardEffectType.CardPlayerStatus, CardPlayerStatus }, // This card grants card player a status effect
                { CardEffectType.ForcedRetreat, ForcedRetreat },
                { CardEffectType.ForcedTeleport, ForcedTeleport },
                { CardEffectType.GrantTemporaryCard, GrantTemporaryCard },  // Grants a temporary card to the targeted player
                { CardEffectType.Instant, InstantEffect },
                { CardEffectType.LoseCards, LoseCards },
                { CardEffectType.LoseEquippedFollowers, LoseEquippedFollowers }, // This card destroys equipped followers
                { CardEffectType.LoseEquippedItems, LoseEquippedItems }, // This card destroys equipped items
                { CardEffectType.PalacePeril, PalacePeril },
                { CardEffectType.RefillHealth, RefillHealth }, // Refills health completely
                { CardEffectType.StealCards, StealCards },
                { CardEffectType.StealEquippedFollowers, StealEquippedFollowers }, // This card steals equipped followers
                { CardEffectType.StealEquippedItems, StealEquippedItems }, // This card steals equipped items
                { CardEffectType.StealStat, StealStat },
                { CardEffectType.StealStatFromAllPlayers, StealStatFromAllPlayers },
                { CardEffectType.CurePoison, CurePoison }, // This card removes all poison effects from the player
                { CardEffectType.StatusEffect, StatusEffect }, // This card adds a status effect
                { CardEffectType.Bounty, Bounty},

                // Single use effects
                { CardEffectType.BurningPrayers, BurningPrayers },
                { CardEffectType.CallOfTheWorm, CallOfTheWorm },
                { CardEffectType.Crooks, Crooks },
                { CardEffectType.FalseOrders, FalseOrders },
                { CardEffectType.LightningStrike, LightningStrike },
                { CardEffectType.MerryThieves, MerryThieves },
                { CardEffectType.Moonbite, Moonbite },
                { CardEffectType.PickPockets, PickPockets },
                { CardEffectType.PlagueBearers, PlagueBearers },
                { CardEffectType.Raybeam, Raybeam },
                { CardEffectType.Reprieve, Reprieve },
                { CardEffectType.ShimmerShield, ShimmerShield },
                { CardEffectType.SlanderousToads, SlanderousToads },
                { CardEffectType.SpiritStrike, SpiritStrike },
                { CardEffectType.Stripped, Stripped },
                { CardEffectType.VileOfficial, VileOfficial }
            };
        }

        public void Reset()
        {
        }

		// Precalculates server random effects that result from the application of a Consumable Card
		public PrecalculatedEffectResult PrecalculateCardEffectResult(Card card, bool isPeril)
		{
			// Precalculation runs on the authority and the result travels with the card, so every
			// peer applies the same random picks and positions.
			Player sourcePlayer = _creature.GetTurnTaker() as Player;
			PrecalculatedEffectResult result = new PrecalculatedEffectResult();
			foreach (CardEffect effect in card.Effects) {
				switch (effect.Type) {
				case CardEffectType.Moonbite:
					break;
				case CardEffectType.LoseCards:
				case CardEffectType.StealCards:
					// Cards are drawn from the turn taker's hand, not from the target's; the card
					// being played is excluded so it cannot be chosen as its own loss.
					List<Card> targetCards = new List<Card>();

					// Is the target the player playing the card?
					if (sourcePlayer != null) {
						// Calculate the card to steal
						// (steal does not apply to the player playing the card, so we remove him, if found)
						targetCards.AddRange (sourcePlayer.Cards);

						if (targetCards.Contains (card)) {
							targetCards.Remove (card);
						}
					}

					// Create a list of the cards that are going to be lost
					result.SetCards(GetRandomCardIds(targetCards, effect.CardsToLose));
					Log.Trace (LogTag.Gameplay, "PrecalculateCardEffectResult : targetCards == {0}, result.CardIds == {1}", targetCards.Count, result.CardInstanceIds.Count);
				break;
				case CardEffectType.LoseEquippedItems:
				case CardEffectType.StealEquippedItems:
					// Create a list of equipped cards that are going to be lost
					result.SetCards(GetRandomCardIds(_creature.EquippedItems, effect.CardsToLose));
				break;
				case CardEffectType.LoseEquippedFollowers:
				case CardEffectType.StealEquippedFollowers:
					// Create a list of equipped cards that are going to be lost
					result.SetCards(GetRandomCardIds(_creature.EquippedFollowers, effect.CardsToLose));
				break;
				case CardEffectType.ForcedTeleport:
					Tile targetTile = null;
					if (effect.ForcedTeleportTargetType == ForcedTeleportTargetType.Closest) {
						targetTile = Game.Instance.TileManager.GetClosestTileOfType (effect.ForcedTeleportTileType, _creature.MapPos);
					} else if (effect.ForcedTeleportTargetType == ForcedTeleportTargetType.Furthest) {
						targetTile = Game.Instance.TileManager.GetFurthestTileOfType (effect.ForcedTeleportTileType, _creature.MapPos);
					}

					// When no tile of the requested type is found, or the target type is neither
					// Closest nor Furthest, the creature teleports onto its own tile, which the
					// apply step treats as no movement.
					if (targetTile == null) {
						targetTile = _creature.GetTile();
					}

					result.SetMapPositions (new List<Pos>() { targetTile.MapPos });
				break;
				case CardEffectType.PickPockets:
					Player player = _creature.GetTurnTaker() as Player;
					// Items are only rolled when the target has no gold, matching the apply step,
					// which steals gold first and falls back to equipped items only at zero gold.
					if (player != null && _creature.CreatureStats.Gold < 1) { // Only steal from equipped items when player doesn't have gold
						result.SetCards (GetRandomCardIds (_creature.EquippedItems, effect.CardsToLose));
					}
				break;
				case CardEffectType.ForcedRetreat:
					// On a peril the creature's last position is offered as the preferred retreat,
					// so it steps back the way it came; otherwise any retreat position may be
					// chosen.
					Pos retreatMapPos = _creature.GetRetreatPos (isPeril ? _creature.LastPos : Pos.InvalidPos);
						
					result.SetMapPositions (new List<Pos>() { retreatMapPos });
				break;
				case CardEffectType.PalacePeril:
					// Prepare retreat form the palace, which is the last position before the player moved to the palace
					Pos retreatPos = _creature.LastPos;
					Tile lastTile = Game.Instance.TileManager.GetTile(retreatPos);
					// The last position can itself be a palace tile, and retreating there would
					// put the creature straight back into the palace, so no preferred position is
					// offered.
					if(lastTile.Category == TileCategory.Palace)
						retreatPos = Pos.InvalidPos; // Don't allow a retreat to the Palace
					Pos palaceRetreatMapPos = _creature.GetRetreatPos (retreatPos);
						
					result.SetMapPositions (new List<Pos>() { palaceRetreatMapPos });
				break;
				case CardEffectType.MerryThieves:
				{
					List<Player> poorestPlayersList = new List<Player>();
					int lowestGold = int.MaxValue;
					foreach (Player enemyPlayer in Game.Instance.Players)
					{
						if (enemyPlayer.Hero.CreatureStats.Gold < lowestGold)
						{
							lowestGold = enemyPlayer.Hero.CreatureStats.Gold;
							poorestPlayersList.Clear();
						}
						if (enemyPlayer.Hero.CreatureStats.Gold == lowestGold)
						{
							poorestPlayersList.Add(enemyPlayer);
						}
					}
					// Ties on lowest gold are broken with the shared gameplay random, so every
					// peer that replays this roll picks the same victim; the list always holds at
					// least one player when any players exist.
					Player targetedPlayer = poorestPlayersList.Random(Game.Instance.GameplayRandom);					
					result.SetPlayers(new List<PlayerId>() { targetedPlayer.Info.Id });

				}
				break;
				}
			}

			return result;
		}

		/// <summary>
		/// Picks up to count distinct cards without replacement; when fewer cards exist than
		/// requested, all of them are returned, and an empty source or a count of zero or less
		/// yields an empty list.
		/// </summary>
		private List<InstanceId> GetRandomCardIds(IEnumerable<Card> targetCards, int count)
		{
			// Copy so removals here never touch the caller's collection, such as the creature's
			// equipped lists.
			List<Card> targetCardsRemaining = new List<Card> (targetCards);
			List<Card> randomCards = new List<Card>();
			for (int i = 0; i < count; ++i) {
				if (targetCardsRemaining.Count == 0) {
					break;
				}

				Card cardToSteal = targetCardsRemaining.Random (Game.Instance.GameplayRandom);

				targetCardsRemaining.Remove (cardToSteal);
				randomCards.Add (cardToSteal);
			}

			List<InstanceId> cardIds = new List<InstanceId> ();
			foreach (Card card in randomCards) {
				cardIds.Add (card.InstanceId);
			}

			return cardIds;
		}
		
		public void ApplyEffect(
			Card card,
			ITurnTaker cardPlayer,
			StatChangeInfo statPaidInfo,
			PrecalculatedEffectResult precalculatedResult,
			SimpleTransaction<CardEffectResult> applyEffectCompleteTransaction,
			TileEncounter perilTileEncounter = null,
			int perilFailAmount = -1
		)
		{
			Log.Assert (_creature != null);
			Log.Assert (card != null);
			if (_creature == null || card == null)
				return;

			// The completion transaction is accepted up front so it stays open until the
			// CardPlayed chain completes it with the final result.
			applyEffectCompleteTransaction.Accept();

            foreach (CardEffect cardEffect in card.Effects)
            {
                //If Forced Teleport: set to move to the reserved tile and set current tile to ReserveForForcedMovement
                if (cardEffect.Type == CardEffectType.ForcedTeleport || cardEffect.Type == CardEffectType.ForcedRetreat || cardEffect.Type == CardEffectType.PalacePeril)
                {
                    Log.Assert(precalculatedResult != null, "Player forced to retreat but precalculatedResult is null");
					Log.Assert(precalculatedResult.MapPositions != null && precalculatedResult.MapPositions.Count > 0, "Player is forced to retreat but MapPositions doesn't contain any map positions");
					// Movement effects rely on precalculation always writing exactly one position;
					// index 0 throws if it is empty.
					Pos tileMapPos = precalculatedResult.MapPositions[0];
					Log.Assert(tileMapPos != Pos.InvalidPos, "Player forced to retreat but the map position provided is Pos.InvalidPos");
                    _tileReservedForForcedMovement = Game.Instance.TileManager.GetTile(tileMapPos);
                    Log.Assert(_tileReservedForForcedMovement != null, "Player forced to retreat but the retreat tile found was null");
                    if (_tileReservedForForcedMovement != null)
                        _tileReservedForForcedMovement.ReservedForForcedMovement = true;
                    break;
                }
            }
			
			// Sanity check: the target of a Hero/HeroNotSelf/Self card must be a hero
			if (card.CreatureTarget == CardCreatureTarget.Hero || card.CreatureTarget == CardCreatureTarget.HeroNotSelf || card.CreatureTarget == CardCreatureTarget.Self)
			{
				Log.Assert(_creature is Hero, "Attempted to play a Hero/HeroNotSelf/Self target card to a non-Hero.");
			}
			
			// Create the combined data for the played card usage
			PlayedCardData playedCardData = new PlayedCardData(cardPlayer, card, _creature, null, statPaidInfo, precalculatedResult, applyEffectCompleteTransaction, perilTileEncounter, perilFailAmount);

			// Send prepare message then apply the effects instantly
			SimpleTransaction prepareToApplyTransaction = SimpleTransaction.Create(
				() =>
				{
					ApplyAllEffectsInstant (playedCardData);
				}
            );

            // Prepare: before a card's effect is applied this message is sent
			Message.PrepareToApplyEffect.Send(playedCardData, prepareToApplyTransaction, LogTag.Gameplay);

			// If no listener took over the prepare transaction, complete it now so the effects
			// still apply; a listener that accepted it is responsible for completing it later.
			if (!prepareToApplyTransaction.Accepted) {
				prepareToApplyTransaction.AcceptAndComplete ();
			}
		}
		
		/// <summary>
		/// Runs once the prepare step completes; order is release reservation, announce
		/// ApplyEffect, break stealth, run every effect, then mark death, then finish.
		/// </summary>
		void ApplyAllEffectsInstant(PlayedCardData playedCardData)
		{
			SimpleTransaction postApplyTransaction = SimpleTransaction.Create(() => {
				OnEffectApplied(playedCardData);
			});

			//If Reserved for retreat: turn off
			if (_tileReservedForForcedMovement != null)
			{
				// Released before the effects run so the forced move itself can land on the
				// reserved tile.
				_tileReservedForForcedMovement.ReservedForForcedMovement = false;
				_tileReservedForForcedMovement = null;
			}

			// Apply: when a card is actually being applied
			Message.ApplyEffect.Send(playedCardData, postApplyTransaction, LogTag.Gameplay);
			
			Card card = playedCardData.Card;
			
            Log.Trace(LogTag.Card, "Applying card {0} to creature {1}", card.AssetIdString, _creature);
			
			// Break stealth if this card is a non-beneficial spell and not targeting the caster
            if (!card.Beneficial) 
			{
				// A harmful card cast on oneself keeps stealth, except a failed peril, which
				// breaks it even when source and target are the same.
				if (playedCardData.SourceTurnTakerId != playedCardData.TargetTurnTakerId || // Is the target not a caster?
					playedCardData.PerilFailAmount != -1) // Peril fail targeting an enemy character is always applied,
				{
					_creature.Stealth.BreakStealth();
				}
			}
			
			// Iterate over each CardEffect and determine which effect to apply
			foreach (CardEffect cardEffect in card.Effects) 
			{
				// Every CardEffectType used by a card must be in the map, otherwise the indexer
				// throws and the remaining effects are skipped.
				_cardEffectMap[cardEffect.Type](playedCardData, cardEffect);
			}
			
			// Check if the target of the card is dead
			if (_creature.CreatureStats.IsDead) {
				playedCardData.CardEffectResult = CardEffectResult.TargetDied;
			}

			// As with prepare, a listener that accepted the transaction delays CardPlayed until it
			// completes it.
			if (!postApplyTransaction.Accepted) {
				postApplyTransaction.AcceptAndComplete ();
			}
		}

		/// <summary>
		/// Sends CardPlayed and only then hands the final CardEffectResult to the caller's
		/// transaction, so listeners run before the caller resumes.
		/// </summary>
		static void OnEffectApplied(PlayedCardData playedCardData)
		{
			// Card played: after a card's effect has been applied
			SimpleTransaction postCardPlayedTransaction = SimpleTransaction.Create(() => {
				playedCardData.OnCompleteTransaction.Complete(playedCardData.CardEffectResult);
			});

			Message.CardPlayed.Send(playedCardData, postCardPlayedTransaction, LogTag.Gameplay);
			
			if (!postCardPlayedTransaction.Accepted) {
				postCardPlayedTransaction.AcceptAndComplete ();
			}
		}
		
		void InstantEffect(PlayedCardData playedCardData, CardEffect effect)
		{
			Card card = playedCardData.Card;
			
			// Change Player Stats
			if (effect.InstantStatsType != CreatureStatsType.None && effect.InstantStatsChangeAmount != 0)
			{
				ChangeStatFromCard(effect.InstantStatsType, effect.InstantStatsChangeAmount, card, playedCardData.SourceTurnTaker);
			}
		}
		
		void StatusEffect(PlayedCardData playedCardData, CardEffect effect)
		{
			// Add status effect
			_creature.AddStatusEffect(effect.StatusEffectConfig, playedCardData);
		}
		
		void StealStat(PlayedCardData playedCardData, CardEffect effect)
		{
			// Player steal from another character 1 spirit
			_creature.CreatureStats.StealStatViaCard(1, CreatureStatsType.SpiritStones, playedCardData.SourceCreature.CreatureStats, playedCardData.Card, CreatureStealType.Steal);
		}
		
		void StealStatFromAllPlayers(PlayedCardData playedCardData, CardEffect effect)
		{
			// The target player is spared; every other player with a positive amount of the stat,
			// including the one who played the card, is robbed.
			Player targetPlayer = playedCardData.TargetPlayer;

			// Change Player Stats for all players except the targeted one
			if (effect.InstantStatsType != CreatureStatsType.None && effect.InstantStatsChangeAmount != 0)
			{
				// Filled by reference with what was actually taken, which can be below the
				// requested amount when a victim holds less.
				int totalStealAmount = 0;
				
				// Get the source player creature (creature of that player that played this card)
				CreatureStats sourceCreatureStats = _creature.CreatureStats;
				
				// Remove currencies from all players that are not the target player
				foreach (Player player in Game.Instance.Players)
				{
					if (player != targetPlayer && player.Hero.CreatureStats.GetStat(effect.InstantStatsType) > 0)
					{
						player.Hero.CreatureStats.StealStatCumulative(effect.InstantStatsChangeAmount, effect.InstantStatsType, sourceCreatureStats, playedCardData.Card, ref totalStealAmount);
					}
				}
				
				// Proceed to charge the source player the amount that was stolen from the other players
				ChangeStatFromCard(effect.InstantStatsType, -totalStealAmount, playedCardData.Card, _creature.GetTurnTaker());
			}
		}

		void CurePoison (PlayedCardData playedCardData, CardEffect effect)
		{
			// Collected first and expired afterwards because expiring while iterating
			// StatusEffects would modify the list being enumerated.
			List<StatusEffect > toExpire = new List<StatusEffect>();

			foreach (StatusEffect s in _creature.StatusEffectList.StatusEffects) {
				if (s.DoesGrantSpecialStatus (SpecialStatusType.Poisoned)) {
					toExpire.Add (s);
				}
			}

			foreach (StatusEffect expired in toExpire) {
				_creature.StatusEffectList.ExpireStatus (expired);
			}
		}

		void VileOfficial(PlayedCardData playedCardData, CardEffect effect)
		{
			// Cost grows with settlements owned, plus one: a creature owning 2 settlements loses 3
			// gold.
			int cost = Game.Instance.TileManager.OwnedSettlementCount(_creature) + 1;
			ChangeStatFromCard(CreatureStatsType.Gold, -cost, playedCardData.Card, playedCardData.SourceTurnTaker);
		}

		void RefillHealth(PlayedCardData playedCardData, CardEffect effect)
		{
			_creature.CreatureStats.ResetHealth(CreatureHealthChangeSource.Reset);
		}
		
		void PalacePeril(PlayedCardData playedCardData, CardEffect effect)
        {
        	// Lose Health Equal To Symbols On Card
            int healthLost = playedCardData.PerilFailAmount == -1
                ? playedCardData.Card.PerilSymbols.Count
                : playedCardData.PerilFailAmount;

            CreatureStats stats = _creature.CreatureStats;
            
            stats.ChangeStatRelative(CreatureStatsType.Health, -healthLost, CreatureHealthChangeSource.PalacePeril, CreatureResourceChangeSource.None, null, null, true);
			
			// Player should be allowed to die normally, do not retreat when dead
			if (!stats.IsDead && playedCardData.PerilTileEncounter != null)
			{
				playedCardData.PerilTileEncounter.ChangeCreatureMoveType(CreatureMoveType.Move);
				
				// Move to the prepared tile
				Pos retreatMapPos = playedCardData.PrecalculatedResult.MapPositions[0];
				
				Tile retreatTile = Game.Instance.TileManager.GetTile(retreatMapPos);
	
				// If the retreat tile is not the Palace: set it as the target tile
				if(retreatTile != null && retreatTile.Category != TileCategory.Palace){
					playedCardData.PerilTileEncounter.ChangeTargetTile (retreatTile);
				}

				// Only the authority inserts the encounter states, and TargetMovedOffTile is
				// reported only from that side.
				if (Game.Instance.IsAuthority && playedCardData.PerilTileEncounter != null) 
				{
					playedCardData.CardEffectResult = CardEffectResult.TargetMovedOffTile;
					
					playedCardData.PerilTileEncounter.InsertEncounterStates (new TileEncounterState[] {
						TileEncounterState.MoveOntoTile,
						TileEncounterState.UpdateStatusEffects,
						TileEncounterState.HandleTileEffects,
						TileEncounterState.Peril
					});
				}
			}
		}
		
		void SlanderousToads(PlayedCardData playedCardData, CardEffect effect)
		{
			// Prestige loss follows the same settlements-plus-one rule: with 0 settlements the
			// cost is 1.
			int cost = Game.Instance.TileManager.OwnedSettlementCount(_creature) + 1;
			ChangeStatFromCard(CreatureStatsType.Prestige, -cost, playedCardData.Card, playedCardData.SourceTurnTaker);
		}
		
		void Crooks(PlayedCardData playedCardData, CardEffect effect)
		{
 			CreatureStats targetCreatureStats = _creature.CreatureStats;
			
			// With no gold the target pays 1 health and 1 action point instead of 1 gold.
			if (targetCreatureStats.Gold < 1)
			{					
				RemoveHealth(1, playedCardData.Card, playedCardData.SourceTurnTaker);
				RemoveActionPoints(1, playedCardData.Card, playedCardData.SourceTurnTaker);
			}
			else
			{
				ChangeStatFromCard(CreatureStatsType.Gold, -1, playedCardData.Card, playedCardData.SourceTurnTaker);
			}
		}

		// Steals this creature's equipped armour cards
		void StealEquippedItems(PlayedCardData playedCardData, CardEffect effect)
		{
			if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
				Log.Trace(LogTag.Card, "Attempted to steal equipped items from creature {0} but no random data provided by the authority.", _creature);
				return;
			}
			StealCards(playedCardData.SourcePlayer, playedCardData.PrecalculatedResult.CardInstanceIds, _creature.EquippedItems);
		}

		// Steals this creature's equipped follower cards
		void StealEquippedFollowers(PlayedCardData playedCardData, CardEffect effect)
		{
			if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
				Log.Trace(LogTag.Card, "Attempted to steal equipped followers from creature {0} but no random data provided by the authority.", _creature);
				return;
			}
			StealCards(playedCardData.SourcePlayer, playedCardData.PrecalculatedResult.CardInstanceIds, _creature.EquippedFollowers);
		}

		// Steals this creature's cards
		void StealCards(PlayedCardData playedCardData, CardEffect effect)
		{
			// Stealing only applies to a targeted player
			Player victimPlayer = playedCardData.TargetPlayer;
			if (victimPlayer != null) {
				if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
					Log.Trace(LogTag.Card, "Attempted to steal cards from player {0} but no random data provided by the authority.", victimPlayer);
					return;
				}

				// Only steal when the target is not the player playing the card
				bool willRetainCards = playedCardData.SourceTurnTakerId != playedCardData.TargetTurnTakerId;

				if (willRetainCards) {
					StealCards (playedCardData.SourcePlayer, playedCardData.PrecalculatedResult.CardInstanceIds, victimPlayer.Cards);
				}
			}
		}

		/// <summary>
		/// The ids are matched against targetCards as they are now, so cards already gone since
		/// precalculation are skipped with a trace instead of failing.
		/// </summary>
		void StealCards(Player stealingPlayer, List<InstanceId> cardsToSteal, List<Card> targetCards)
		{
			Log.Trace(LogTag.Gameplay, "StealCards start");

			Player victimPlayer = null;
			if (_creature is Hero) {
				victimPlayer = _creature.GetTurnTaker () as Player;
			}

			// Check if the stealing player is actually the victim, in other words is this source player stealing from itself?
			bool isStealingFromSourcePlayer = stealingPlayer != null && _creature == stealingPlayer.Creature;
			
			List<Card> stolenCards = new List<Card>();
			foreach (InstanceId stealCard in cardsToSteal) {
				Card stolenCard = null;

				// It is possible that the other player may have destroyed this card, check that it still exists before stealing
				foreach (Card targetCard in targetCards) {
					if (targetCard.InstanceId == stealCard) {
						stolenCard = targetCard;
						break;
					}
				}
				
				// We have the card, now check if it's equipped or in the user's hand and go from there
				if (stolenCard != null) {
					if (_creature.EquippedCards.Contains(stolenCard)) {
						_creature.UnequipCard(stolenCard, isStealingFromSourcePlayer ? UnequippedCardDestination.StolenBySelf : UnequippedCardDestination.RetainAndDiscard);
					}
					else if (victimPlayer != null && victimPlayer.Cards.Contains(stolenCard)) {
						victimPlayer.RemoveCard(stolenCard);
					}
					else {
						Log.Trace(LogTag.Gameplay, "Attempted to steal card {0} from creature {1}, but it was not equipped or in the player's hand.", stolenCard, _creature);
						// Skip this card and continue with the other cards on the list
						continue;
					}
					
					// Add stolen card to a list that is going to be given to the new owner
					stolenCards.Add (stolenCard);
				}
				else {
					Log.Trace(LogTag.Gameplay, "Attempted to steal card {0} from creature {1}, but it was not found in the collection of target cards.", stolenCard, _creature);
				}
			}

			// With no stealing player the cards go back to the deck manager as discards rather
			// than vanishing.
			if (!isStealingFromSourcePlayer) {
				if (stealingPlayer != null) {
					// Give the stolen cards to the new owner, regardless of where they came from (the source player may be a monster)
					CardDisplayState displayState = victimPlayer != Game.Instance.LocalPlayer ? CardDisplayState.StolenFromPlayer : CardDisplayState.StolenToPlayer;
					stealingPlayer.AddCards(stolenCards, CardSource.Stolen, displayState);
					Log.Trace(LogTag.Gameplay, "StealCards : post steal victimCards == {0}, stealerCards == {1}", targetCards.Count, stealingPlayer.Cards.Count);
				}
				else {
					Game.Instance.DeckManager.GiveDiscardedCards(stolenCards);
					Log.Trace(LogTag.Gameplay, "StealCards : post steal victimCards == {0}, giving discarded cards to DeckManager", targetCards.Count);
				}
			}
		}

		// Destroys this creature's equipped armour cards
		void LoseEquippedItems (PlayedCardData playedCardData, CardEffect effect)
		{
			if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
				Log.Trace(LogTag.Card, "Attempted to destroy equipped items from creature {0} but no random data provided by the authority.", _creature);
				return;
			}
			LoseCards (playedCardData.PrecalculatedResult.CardInstanceIds, _creature.EquippedItems);
		}

		// Destroys this creature's equipped follower cards
		void LoseEquippedFollowers (PlayedCardData playedCardData, CardEffect effect)
		{
			if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
				Log.Trace(LogTag.Card, "Attempted to destroy equipped followers from creature {0} but no random data provided by the authority.", _creature);
				return;
			}
			LoseCards (playedCardData.PrecalculatedResult.CardInstanceIds, _creature.EquippedFollowers);
		}

		// Destroys cards from this player
		void LoseCards(PlayedCardData playedCardData, CardEffect effect)
		{
			// Only applies to a targeted player
			Player victimPlayer = playedCardData.TargetPlayer;
			if (victimPlayer != null) {
				if (playedCardData.PrecalculatedResult.CardInstanceIds == null || playedCardData.PrecalculatedResult.CardInstanceIds.Count == 0) {
					Log.Trace(LogTag.Card, "Attempted to discard cards from player {0} but no random data provided by the authority.", victimPlayer);
					return;
				}

				LoseCards (playedCardData.PrecalculatedResult.CardInstanceIds, victimPlayer.Cards);
			}
		}
		
		/// <summary>
		/// Equipped cards are unequipped into the discard; hand cards are discarded only when the
		/// target hero belongs to a player; anything else is silently left alone.
		/// </summary>
		void LoseCards(IEnumerable<InstanceId> cardsToLose, IEnumerable<Card> targetCards)
		{
			Player victimPlayer = null;
			if (_creature is Hero) {
				victimPlayer = _creature.GetTurnTaker () as Player;
			}

			foreach (InstanceId loseCard in cardsToLose) {
	
				Card discardedCard = null;
				
				// It is possible that the other player may have destroyed this card, check that it still exists before discarding
				foreach (Card targetCard in targetCards) {
					if (targetCard.InstanceId == loseCard) {
						discardedCard = targetCard;
						break;
					}
				}
				
				// We have the card, now check if it's equipped or in the user's hand and go from there
				if (discardedCard != null) {
					if (_creature.EquippedCards.Contains (discardedCard)) {
						_creature.UnequipCard (discardedCard, UnequippedCardDestination.Discarded);
					} else if (victimPlayer != null && victimPlayer.Cards.Contains (discardedCard)) {
						victimPlayer.DiscardCard (discardedCard);
					}
				}
				else {
					Log.Trace(LogTag.Card, "Attempted to remove card with network id {0} from creature {1}, but it was not found in the collection of target cards.", loseCard, _creature);
				}
			}
		}
		
		void ForcedRetreat(PlayedCardData playedCardData, CardEffect effect)
		{
			// Player might have a remove 1 health at Peril status effect. If health <= 0, dead, then no retreat.
			if (_creature.CreatureStats.IsDead)
				return;
			
			// Move to the prepared tile
			Pos retreatMapPos = playedCardData.PrecalculatedResult.MapPositions[0];
			
			// The effect actually went out
			playedCardData.CardEffectResult = CardEffectResult.TargetMovedOffTile;
			
			// An invalid position means no retreat tile exists, yet the result still reports
			// TargetMovedOffTile because it is set above this check.
			if (retreatMapPos != Pos.InvalidPos)
			{
				// Effect from Peril: do a tile encounter
				if (playedCardData.PerilTileEncounter != null)
				{
					Tile retreatTile = Game.Instance.TileManager.GetTile(retreatMapPos);
					
		            playedCardData.PerilTileEncounter.ChangeCreatureMoveType(CreatureMoveType.Move);
		            playedCardData.PerilTileEncounter.ChangeTargetTile(retreatTile);

					// ContinueWhenReady comes first on this path, unlike the teleport and palace
					// encounters.
					playedCardData.PerilTileEncounter.InsertEncounterStates(new TileEncounterState[] {
						TileEncounterState.ContinueWhenReady,
						TileEncounterState.MoveOntoTile,
						TileEncounterState.UpdateStatusEffects,
						TileEncounterState.HandleTileEffects,
						TileEncounterState.Peril
					});
				}
				// Effect from card or ability: do a standard pushback
				else
				{
					// Send messages to server
					if (Game.Instance.IsAuthority) {
						NetworkGameEvent<NetworkGameEvents.StartTileEncounterPushback, InstanceId, InstanceId, Pos, CreatureMoveType, InstanceId>.SendAsAuthority (
							Game.Instance.GenerateInstanceId (),
							_creature.InstanceId,
                            retreatMapPos,
                            CreatureMoveType.Move,
							InstanceId.Invalid
						);
					}
				}
			}
		}
		
		void LightningStrike(PlayedCardData playedCardData, CardEffect effect)
		{
			RemoveHealth(3, playedCardData.Card, playedCardData.SourceTurnTaker);

			// Player is not allowed to end their turn if they are dead, dice engine (network) will interfere
			if (_creature.CreatureStats.IsDead)
				return;

			Player targetPlayer = playedCardData.TargetPlayer;
			
			// Is the target a player who is on their turn?
			if (targetPlayer != null && targetPlayer.TurnState == TurnState.OnTurn) 
			{
				// Force end player's turn
				playedCardData.CardEffectResult = CardEffectResult.TargetForceEndTurn;
				// Only the authority sets the flag; other peers only record the result.
				if (Game.Instance.IsAuthority) {
					targetPlayer.ForcedToEndTurn = true;
				}
			}
		}

        void MerryThieves(PlayedCardData playedCardData, CardEffect cardEffect)
        {
			// Relies on the authority's precalculated victim; index 0 throws if MerryThieves was
			// not precalculated.
			PlayerId targetPlayerId = playedCardData.PrecalculatedResult.PlayerIds [0];
			Player targetedPlayer = Game.Instance.PlayerManager.GetPlayer (targetPlayerId);

			// Try to steal 2 gold
			_creature.CreatureStats.StealStatViaCard(2, CreatureStatsType.Gold, targetedPlayer.Hero.CreatureStats, playedCardData.Card, CreatureStealType.Transfer);
        }

		void ForcedTeleport(PlayedCardData playedCardData, CardEffect effect)
		{
			// For pushbacks, reroll result is the same as not playing the card, so we always play the card and may use the reroll result (next turn get move)
			playedCardData.CardEffectResult = CardEffectResult.TargetMovedOffTile;
			
			Tile targetTile = Game.Instance.TileManager.GetTile(playedCardData.PrecalculatedResult.MapPositions[0]);

			// Effect from Peril: do a tile encounter
			if (playedCardData.PerilTileEncounter != null)
			{
				playedCardData.PerilTileEncounter.ChangeCreatureMoveType (CreatureMoveType.Teleport);
				playedCardData.PerilTileEncounter.ChangeTargetTile (targetTile);
				playedCardData.PerilTileEncounter.InsertEncounterStates (new TileEncounterState[] {
					TileEncounterState.MoveOntoTile,
					TileEncounterState.UpdateStatusEffects,
					TileEncounterState.HandleTileEffects,
					TileEncounterState.Peril
				});
			}
			// Effect from card or ability: do a standard pushback
			else
			{
				// Send messages to server
				if (Game.Instance.IsAuthority && targetTile != _creature.GetTile()) {
					NetworkGameEvent<NetworkGameEvents.StartTileEncounterTeleport, InstanceId, InstanceId, Pos>.SendAsAuthority (
						Game.Instance.GenerateInstanceId (),
						_creature.InstanceId,
						targetTile.MapPos
					);
				}
			}
		}
		
		void GrantTemporaryCard(PlayedCardData playedCardData, CardEffect effect)
		{
			if (Game.Instance.IsAuthority) {
				Player player = playedCardData.TargetPlayer;
				if (player != null) {
					player.AddTemporaryCardAsAuthority (effect.GrantedCard, CardSource.Card, CardDisplayState.Idle);
				}
			}
		}

		void Bounty(PlayedCardData playedCardData, CardEffect effect)
		{
			Player player = playedCardData.TargetPlayer;
			if (player != null)
			{
				Game.Instance.King.RequestApplyBounty(player.Hero, false);
			}
		}
		void Reprieve(PlayedCardData playedCardData, CardEffect effect)
		{
			Player player = playedCardData.TargetPlayer;
			if (player != null)
			{
				Game.Instance.King.RequestClearBounty(player.Hero);
			}
		}
		
		void FalseOrders(PlayedCardData playedCardData, CardEffect effect)
		{
			if (Game.Instance.IsAuthority) {

				// The effect actually went out
				playedCardData.CardEffectResult = CardEffectResult.TargetMovedOffTile;

				// Start a pushback encounter to force the target to geographically retreat off the current tile
				Pos retreatPos = _creature.GetRetreatPos(Pos.InvalidPos);
				if (retreatPos != Pos.InvalidPos) {
					NetworkGameEvent<NetworkGameEvents.StartTileEncounterPushback, InstanceId, InstanceId, Pos, CreatureMoveType, InstanceId>.SendAsAuthority (
						Game.Instance.GenerateInstanceId (),
						_creature.InstanceId,
						retreatPos,
						CreatureMoveType.Move,
						InstanceId.Invalid
					);
				}
			}
		}
		
		void CallOfTheWorm(PlayedCardData playedCardData, CardEffect effect)
		{
			Player player = playedCardData.TargetPlayer;
			if (player != null) {
				foreach (Card card in player.Cards) {
					card.ChangeSymbolPermanently(DiceSymbol.Rot);
				}
			}
		}
		
		void BurningPrayers(PlayedCardData playedCardData, CardEffect effect)
		{
			// Damage equals the target's current rot; zero rot deals zero damage.
			RemoveHealth(_creature.CreatureStats.Rot, playedCardData.Card, playedCardData.SourceTurnTaker);
		}
		
		void PickPockets (PlayedCardData playedCardData, CardEffect effect)
		{
			CreatureStats targetCreatureStats = _creature.CreatureStats;

			// Do a different effect when the player has no gold to spare
			if (targetCreatureStats.Gold < 1) {
				StealEquippedItems (playedCardData, effect);
			} else {
				Player player = playedCardData.SourcePlayer;
				if (player != null) {
					// Steal 1 gold
					targetCreatureStats.StealStatViaCard (1, CreatureStatsType.Gold, player.Creature.CreatureStats, playedCardData.Card, CreatureStealType.Steal);
				} else {
					ChangeStatFromCard (CreatureStatsType.Gold, -1, playedCardData.Card, playedCardData.SourceTurnTaker);
				}
			}
		}
		
		void PlagueBearers(PlayedCardData playedCardData, CardEffect effect)
		{
			RemoveHealth(2, playedCardData.Card, playedCardData.SourceTurnTaker);
			
			if (_creature.CreatureStats.IsDead)
			{
				ChangeStatFromCard(CreatureStatsType.Rot, 1, playedCardData.Card, playedCardData.SourceTurnTaker);
			}
		}
		
		void Raybeam(PlayedCardData playedCardData, CardEffect effect)
		{
			Pos ourPos = _creature.MapPos;
			Pos sourcePos = playedCardData.SourceCreature.MapPos;
			int distance = Pos.HexDistance(ourPos, sourcePos);
			// Damage falls by one per hex of distance with a floor of 1: adjacent (1) deals 3,
			// distance 3 or more deals 1, and the same hex deals 4.
			int damage = Math.Max(4 - distance, 1);
			RemoveHealth(damage, playedCardData.Card, playedCardData.SourceTurnTaker);
		}
		
		void Stripped(PlayedCardData playedCardData, CardEffect effect)
		{
			Player victim = playedCardData.TargetPlayer;
			if (victim != null) {
				List<InstanceId> equippedItems = new List<InstanceId> ();
				foreach (Card item in _creature.EquippedItems) {
					equippedItems.Add (item.InstanceId);
				}
				StealCards (victim, equippedItems, _creature.EquippedItems);
			}
		}
		
		void SpiritStrike(PlayedCardData playedCardData, CardEffect effect)
		{
			StatChangeInfo statPaidInfo = playedCardData.StatPaidInfo;
			if(statPaidInfo != null)
			{
				// Health loss equals the absolute stat paid, so a payment recorded as -3 removes 3
				// health.
				int healthRemoval = Math.Abs(statPaidInfo.Change);
				if(healthRemoval > 0)
				{
					RemoveHealth(healthRemoval, playedCardData.Card, playedCardData.SourceTurnTaker);
				}
			}
		}
		
		void ShimmerShield(PlayedCardData playedCardData, CardEffect effect)
		{
			Player player = playedCardData.TargetPlayer;
			if (player != null) {
				foreach (Card card in player.Cards) {
					card.ChangeSymbolPermanently(DiceSymbol.Shield);
				}
			}
		}
		
		void Moonbite(PlayedCardData playedCardData, CardEffect effect)
		{
			// Deals less damage during the day
			int healthRemoval = Game.Instance.TurnManager.CurrentPhase == PhaseType.Day ? 1 : 2;
			RemoveHealth(healthRemoval, playedCardData.Card, playedCardData.SourceTurnTaker);
		}
		
		void CardPlayerStatus(PlayedCardData playedCardData, CardEffect effect)
		{
			Player player = playedCardData.SourcePlayer;
			// The status is added to the card's source creature rather than the target, with a
			// fresh data record that carries no precalculated result or transaction.
			PlayedCardData statusEffectPlayedCardData = new PlayedCardData (_creature.GetTurnTaker (), playedCardData.Card, player.Hero, null, playedCardData.StatPaidInfo, null, null, null);
			playedCardData.SourceCreature.AddStatusEffect (effect.StatusEffectConfig, statusEffectPlayedCardData);
		}

		void RemoveHealth(int amount, Card card, ITurnTaker cardPlayer)
		{
			//Invokes callbacks in CreatureHealth
			ChangeStatFromCard(CreatureStatsType.Health, -amount, card, cardPlayer);
		}
		
		void RemoveActionPoints(int amount, Card card, ITurnTaker cardPlayer)
		{
			//Invokes callbacks in CreatureActionPoints
			ChangeStatFromCard(CreatureStatsType.ActionPoints, -amount, card, cardPlayer);
		}
		
		void ChangeStatFromCard (CreatureStatsType statType, int amount, Card card, ITurnTaker cardPlayer)
		{
			//Invokes callbacks in whichever derived creature stat is affected
			_creature.CreatureStats.ChangeStatRelative(statType, amount, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.CardEffect, cardPlayer.Creature.CreatureStats, card);
		}
	}
}
