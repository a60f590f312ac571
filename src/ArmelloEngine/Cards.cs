using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>
	/// A card: as game data, its definition; in play, a copy of that with its own instance data
	/// (instance id, dice symbol).
	/// </summary>
	public class Card : EngineData
	{
		public CardType Type;
		public CardAction Action;
		public CardCreatureTarget CreatureTarget;
		public bool Beneficial;
		public DiceSymbol Symbol;
		public List<DiceSymbol> PerilSymbols = new List<DiceSymbol>();
		public List<CardEffect> Effects = new List<CardEffect>();

		[JsonIgnore]
		public CardInstanceData InstanceData { get; private set; }

		public Card()
		{
		}

		public Card(Card definition, CardInstanceData instanceData)
		{
			AssetIdString = definition.AssetIdString;
			Type = definition.Type;
			Action = definition.Action;
			CreatureTarget = definition.CreatureTarget;
			Beneficial = definition.Beneficial;
			Symbol = definition.Symbol;
			PerilSymbols = new List<DiceSymbol>(definition.PerilSymbols);
			Effects = definition.Effects.Select(e => new CardEffect(e)).ToList();
			InstanceData = instanceData;
		}

		[JsonIgnore]
		public InstanceId InstanceId { get { return InstanceData != null ? InstanceData.InstanceId : InstanceId.Invalid; } }

		[JsonIgnore]
		public bool IsEquippableItem { get { return Type == CardType.Item || Type == CardType.Treasure || Type == CardType.KingTreasure; } }

		public void ChangeSymbolPermanently(DiceSymbol symbol)
		{
			InstanceData.PreviousSymbol = InstanceData.Symbol;
			InstanceData.Symbol = symbol;
		}

		public override string ToString()
		{
			return AssetIdString + " " + InstanceId;
		}
	}

	/// <summary>A card in play as the authority sends it to every peer.</summary>
	[Serializable]
	public class CardNetworkInfo
	{
		public GameDatabaseAssetId AssetId;
		public CardInstanceData InstanceData;
	}

	/// <summary>One deck of cards of a type, in draw order, with its discard pile.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Deck
	{
		[JsonProperty] public CardType CardType { get; private set; }
		[JsonProperty] private List<InstanceId> _cardIds = new List<InstanceId>();
		[JsonProperty] private List<InstanceId> _discardIds = new List<InstanceId>();
		[JsonProperty] private List<InstanceId> _excludedIds = new List<InstanceId>();

		private Deck() { }

		public Deck(CardType cardType)
		{
			CardType = cardType;
		}

		public int Count { get { return _cardIds.Count; } }

		/// <summary>The ids of the deck's cards, its discards and its excluded cards.</summary>
		public IEnumerable<InstanceId> AllCardIds { get { return _cardIds.Concat(_discardIds).Concat(_excludedIds); } }

		public void Fill(IEnumerable<Card> cards, IEnumerable<Card> excludedCards)
		{
			_cardIds = cards.Select(c => c.InstanceId).ToList();
			_excludedIds = excludedCards.Select(c => c.InstanceId).ToList();
			_discardIds.Clear();
		}

		public CardNetworkInfo[] GetDeckNetworkInfo() { return ToNetworkInfo(_cardIds); }

		public CardNetworkInfo[] GetExcludedCardNetworkInfo() { return ToNetworkInfo(_excludedIds); }

		private static CardNetworkInfo[] ToNetworkInfo(List<InstanceId> ids)
		{
			return ids.Select(id => Game.Instance.DeckManager.GetCardByInstanceId(id))
				.Select(c => new CardNetworkInfo { AssetId = c.AssetId, InstanceData = new CardInstanceData(c.InstanceData) }).ToArray();
		}

		public List<InstanceId> Peek(int count)
		{
			return _cardIds.Take(Math.Max(count, 0)).ToList();
		}

		/// <summary>The top card's id; an empty deck first takes its discard pile back in order. Invalid when both are empty.</summary>
		public InstanceId Draw()
		{
			if (_cardIds.Count == 0)
			{
				_cardIds.AddRange(_discardIds);
				_discardIds.Clear();
			}
			if (_cardIds.Count == 0)
			{
				return InstanceId.Invalid;
			}
			InstanceId id = _cardIds[0];
			_cardIds.RemoveAt(0);
			return id;
		}

		public bool Take(InstanceId id)
		{
			return _cardIds.Remove(id);
		}

		public void Discard(InstanceId id)
		{
			_discardIds.Add(id);
		}
	}

	/// <summary>Every card in play and the decks they are dealt from.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class DeckManager
	{
		[JsonObject(MemberSerialization.OptIn)]
		private class CardRecord
		{
			[JsonProperty] public GameDatabaseAssetId AssetId;
			[JsonProperty] public CardInstanceData InstanceData;
		}

		[JsonProperty] private List<Deck> _decks = new List<Deck>();
		[JsonProperty] private List<CardRecord> _serializedCards;

		private Dictionary<InstanceId, Card> _cards = new Dictionary<InstanceId, Card>();

		public IEnumerable<Deck> AllDecks { get { return _decks; } }

		public Deck GetDeck(CardType cardType)
		{
			return _decks.Find(d => d.CardType == cardType);
		}

		public void Init()
		{
			NetworkGameEvent<NetworkGameEvents.SetupDeck, CardType, CardNetworkInfo[], CardNetworkInfo[]>.RegisterCallback(OnSetupDeck);
			NetworkGameEvent<NetworkGameEvents.PlacePeril, KingCardPlayInfo>.RegisterCallback(OnPlacePeril);
		}

		public void Reset()
		{
			_decks.Clear();
			_cards.Clear();
		}

		/// <summary>
		/// Builds the decks from the card lists, shuffled. Unless all cards are allowed, the game's cards
		/// missing from the list stay out of the decks as excluded cards.
		/// </summary>
		public void Setup(List<GameDatabaseAssetId> cardList, List<GameDatabaseAssetId> palacePerilCardList, bool allowAllCards)
		{
			Reset();
			List<Card> cards = cardList.Concat(palacePerilCardList).Select(CreateCard).ToList();
			var excludedCards = new List<Card>();
			if (!allowAllCards)
			{
				excludedCards = Game.Instance.Config.CardList.Where(id => !cardList.Contains(id)).Select(CreateCard).ToList();
			}

			foreach (CardType cardType in Enum.GetValues<CardType>())
			{
				List<Card> deckCards = cards.Where(c => c.Type == cardType).ToList();
				deckCards.Shuffle(Game.Instance.GameplayRandom);
				var deck = new Deck(cardType);
				deck.Fill(deckCards, excludedCards.Where(c => c.Type == cardType));
				_decks.Add(deck);
			}
		}

		private Card CreateCard(GameDatabaseAssetId assetId)
		{
			Card definition = EngineDataManager.Instance.GetCard(assetId);
			return AddCard(definition, new CardInstanceData(Game.Instance.GenerateInstanceId(), false, definition.Symbol));
		}

		private Card AddCard(Card definition, CardInstanceData instanceData)
		{
			var card = new Card(definition, instanceData);
			_cards[card.InstanceId] = card;
			return card;
		}

		/// <summary>A new card that belongs to no deck.</summary>
		public Card CreateTemporaryCard(GameDatabaseAssetId assetId, InstanceId instanceId)
		{
			Card definition = EngineDataManager.Instance.GetCard(assetId);
			return AddCard(definition, new CardInstanceData(instanceId, true, definition.Symbol));
		}

		/// <summary>The card in play of that id, or null.</summary>
		public Card GetCardByInstanceId(InstanceId instanceId)
		{
			Card card;
			return _cards.TryGetValue(instanceId, out card) ? card : null;
		}

		public void DealStartCards(Player player)
		{
			foreach (CardType cardType in Game.Instance.Config.StartingHand)
			{
				player.DrawNextCardFromDeckAsAuthority(cardType, CardSource.Deck, CardDisplayState.Idle);
			}
		}

		/// <summary>Takes the top card of a deck, or null if it has none left.</summary>
		public Card DrawCard(CardType cardType)
		{
			Deck deck = GetDeck(cardType);
			return deck != null ? GetCardByInstanceId(deck.Draw()) : null;
		}

		public List<Card> PeekCards(CardType cardType, int count)
		{
			Deck deck = GetDeck(cardType);
			return deck != null ? deck.Peek(count).Select(GetCardByInstanceId).ToList() : new List<Card>();
		}

		/// <summary>Takes a card out of its deck; a temporary card is in none.</summary>
		public void TakeCard(Card card)
		{
			Deck deck = GetDeck(card.Type);
			if (deck != null)
			{
				deck.Take(card.InstanceId);
			}
		}

		/// <summary>A discarded card goes to its deck's discard pile; a temporary card leaves play.</summary>
		public void GiveDiscardedCard(Card card)
		{
			if (card.InstanceData.IsTemporary)
			{
				_cards.Remove(card.InstanceId);
				return;
			}
			GetDeck(card.Type).Discard(card.InstanceId);
		}

		public void GiveDiscardedCards(List<Card> cards)
		{
			foreach (Card card in cards)
			{
				GiveDiscardedCard(card);
			}
		}

		/// <summary>Every peer takes the authority's deck: its cards, ids and order.</summary>
		private void OnSetupDeck(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, CardType cardType, CardNetworkInfo[] cardNetworkInfoArray, CardNetworkInfo[] excludedCardNetworkInfoArray)
		{
			Deck deck = GetDeck(cardType);
			if (deck == null)
			{
				deck = new Deck(cardType);
				_decks.Add(deck);
			}
			foreach (InstanceId id in deck.AllCardIds)
			{
				_cards.Remove(id);
			}

			Func<CardNetworkInfo, Card> fromNetworkInfo = info => AddCard(EngineDataManager.Instance.GetCard(info.AssetId), new CardInstanceData(info.InstanceData));
			deck.Fill(cardNetworkInfoArray.Select(fromNetworkInfo).ToList(), excludedCardNetworkInfoArray.Select(fromNetworkInfo).ToList());

			networkEventProcessedTransaction.AcceptAndComplete();
		}

		/// <summary>Every peer lays the King's card as a peril on its tile: a deck card leaves its deck, a temporary one is made.</summary>
		private void OnPlacePeril(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, KingCardPlayInfo cardPlayInfo)
		{
			Card card = cardPlayInfo.Temporary ? CreateTemporaryCard(cardPlayInfo.CardAssetId, cardPlayInfo.CardInstanceId) : GetCardByInstanceId(cardPlayInfo.CardInstanceId);
			TakeCard(card);
			Game.Instance.TileManager.GetTile(cardPlayInfo.TargetPos).PlacePeril(card);
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		public void OnSaveGamePreSerialize()
		{
			_serializedCards = _cards.Values.Select(c => new CardRecord { AssetId = c.AssetId, InstanceData = c.InstanceData }).ToList();
		}

		public void OnSaveGameDeserialized()
		{
			_cards = new Dictionary<InstanceId, Card>();
			if (_serializedCards != null)
			{
				foreach (CardRecord record in _serializedCards)
				{
					AddCard(EngineDataManager.Instance.GetCard(record.AssetId), record.InstanceData);
				}
			}
		}
	}

	/// <summary>A card's play: who played it on whom, and what came of it.</summary>
	public class PlayedCardData
	{
		public PlayedCardData(ITurnTaker sourceTurnTaker, Card card, Creature targetCreature, Tile targetTile, StatChangeInfo statPaidInfo,
			PrecalculatedEffectResult precalculatedResult, SimpleTransaction<CardEffectResult> onCompleteTransaction, TileEncounter perilTileEncounter, int perilFailAmount = -1)
		{
			SourceTurnTaker = sourceTurnTaker;
			Card = card;
			TargetCreature = targetCreature;
			TargetTile = targetTile;
			StatPaidInfo = statPaidInfo;
			PrecalculatedResult = precalculatedResult;
			OnCompleteTransaction = onCompleteTransaction;
			PerilTileEncounter = perilTileEncounter;
			PerilFailAmount = perilFailAmount;
		}

		public Card Card { get; private set; }
		public ITurnTaker SourceTurnTaker { get; private set; }
		public Creature TargetCreature { get; private set; }
		public Tile TargetTile { get; private set; }
		public StatChangeInfo StatPaidInfo { get; private set; }
		public PrecalculatedEffectResult PrecalculatedResult { get; private set; }
		public SimpleTransaction<CardEffectResult> OnCompleteTransaction { get; private set; }
		public TileEncounter PerilTileEncounter { get; private set; }
		/// <summary>-1 unless the card is a failed peril.</summary>
		public int PerilFailAmount { get; private set; }
		public CardEffectResult CardEffectResult { get; set; }

		public Player SourcePlayer { get { return SourceTurnTaker as Player; } }
		public Creature SourceCreature { get { return SourceTurnTaker != null ? SourceTurnTaker.Creature : null; } }
		public Player TargetPlayer { get { Hero hero = TargetCreature as Hero; return hero != null ? hero.Player : null; } }
		public TurnTakerId SourceTurnTakerId { get { return SourceTurnTaker != null ? SourceTurnTaker.Id : TurnTakerId.Invalid; } }
		public TurnTakerId TargetTurnTakerId { get { return TargetCreature != null ? TargetCreature.TurnTakerId : TurnTakerId.Invalid; } }
	}

	/// <summary>The random picks of a card or declaration, made once by the authority and sent with it.</summary>
	public class PrecalculatedEffectResult
	{
		public List<InstanceId> CardInstanceIds { get; set; }
		public List<Pos> MapPositions { get; set; }
		public List<PlayerId> PlayerIds { get; set; }
		public List<KingCardPlayInfo> KingCardPlayInfoList { get; set; }

		public PrecalculatedEffectResult() { }
		public PrecalculatedEffectResult(List<Pos> mapPositions) { MapPositions = mapPositions; }
		public PrecalculatedEffectResult(List<InstanceId> cardInstanceIds) { CardInstanceIds = cardInstanceIds; }
		public PrecalculatedEffectResult(List<PlayerId> playerIds) { PlayerIds = playerIds; }
		public PrecalculatedEffectResult(List<KingCardPlayInfo> kingCardPlayInfoList) { KingCardPlayInfoList = kingCardPlayInfoList; }

		public void SetCards(List<InstanceId> cardInstanceIds) { CardInstanceIds = cardInstanceIds; }
		public void SetMapPositions(List<Pos> mapPositions) { MapPositions = mapPositions; }
		public void SetPlayers(List<PlayerId> playerIds) { PlayerIds = playerIds; }
	}

	/// <summary>The stat a player paid to play a card, and how much it changed.</summary>
	public class StatChangeInfo
	{
		public CreatureStatsType Type;
		public int Change;
	}

	/// <summary>A card the King plans to lay on a tile.</summary>
	[Serializable]
	public class KingCardPlayInfo
	{
		public GameDatabaseAssetId CardAssetId;
		public InstanceId CardInstanceId;
		public Pos TargetPos;
		/// <summary>A new card made for this play, rather than one from a deck.</summary>
		public bool Temporary;
	}

	/// <summary>An amulet or signet a hero brings to the match.</summary>
	public class LoadoutItem : EngineData
	{
		public LoadoutItemType Type;
		public StatusEffectConfig StatusEffectConfig;
	}

	public class LoadoutItemEffects
	{
		private readonly Creature _creature;

		public LoadoutItemEffects(Creature creature)
		{
			_creature = creature;
		}

		public void Reset()
		{
		}

		public void EquipLoadoutItemEffect(LoadoutItem item)
		{
			if (item.StatusEffectConfig != null)
			{
				_creature.AddStatusEffect(item.StatusEffectConfig, item);
			}
		}
	}

	/// <summary>The lasting effects of item and follower cards a creature equips.</summary>
	public class EquippableCardEffects
	{
		private readonly Creature _creature;

		public EquippableCardEffects(Creature creature)
		{
			_creature = creature;
		}

		public void Reset()
		{
		}

		/// <summary>Equipping draws nothing at random.</summary>
		public PrecalculatedEffectResult PrecalculateCardEffectResult(Card card)
		{
			return new PrecalculatedEffectResult();
		}

		/// <summary>Applies the card's stat changes and status effects to the creature.</summary>
		public void EquipEffect(Card card, StatChangeInfo statPaidInfo, PrecalculatedEffectResult precalculatedResult)
		{
			foreach (CardEffect effect in card.Effects)
			{
				switch (effect.Type)
				{
					case CardEffectType.Instant:
						_creature.CreatureStats.ChangeStatRelative(effect.InstantStatsType, effect.InstantStatsChangeAmount, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.CardEffect, null, card);
						break;
					case CardEffectType.StatusEffect:
						_creature.AddStatusEffect(effect.StatusEffectConfig);
						break;
				}
			}
		}
	}
}
