/*
 * Defines the creatures on the board (heroes, King's guards, banes and the King), their stats, and
 * the manager that tracks them. Creatures keep ids instead of references (player id, owner id,
 * killer id) and resolve them through Game.Instance managers on every access, so those lookups
 * only work once the managers hold the matching entries. CreatureManager serializes just the
 * master Creatures list; its per-type lists and the King's turn-taker registration are rebuilt
 * after loading. The King is the turn taker for every NPC and places perils by planning card plays
 * locally and sending each as a network event from the authority. CreatureStats keeps one array
 * slot per stat, floors changes at 0 and syncs the owner's rot states after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldeRa.Common;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>Something with a place on the board.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class Placeable
	{
		[JsonProperty] public Pos MapPos { get; protected set; }
		[JsonProperty] public InstanceId InstanceId { get; private set; }

		/// <summary>
		/// Leaves MapPos and InstanceId at their defaults; their JsonProperty setters are the only
		/// other way they get values.
		/// </summary>
		protected Placeable()
		{
		}

		protected Placeable(Pos startPos, InstanceId instanceId)
		{
			MapPos = startPos;
			InstanceId = instanceId;
		}

		/// <summary>The tile under it, or null.</summary>
		public Tile GetTile()
		{
			// The tile is looked up from MapPos on every call, so it always follows the creature's
			// current position.
			return Game.Instance.TileManager.GetTile(MapPos);
		}

		/// <summary>
		/// No-op hooks for subclasses to override; CreatureManager calls them on each creature
		/// before saving and after loading.
		/// </summary>
		public virtual void OnSaveGamePreSerialize()
		{
		}

		public virtual void OnSaveGameDeserialized()
		{
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Bounty
	{
		/// <summary>
		/// These two flags are set and cleared only through the King's Request methods in this
		/// file.
		/// </summary>
		[JsonProperty] public bool IsActive { get; set; }
		[JsonProperty] public bool IsChallengeBounty { get; set; }
	}

	/// <summary>A player's character.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Hero : Creature
	{
		/// <summary>
		/// Only the id is saved; the Player property resolves it through PlayerManager on every
		/// access.
		/// </summary>
		[JsonProperty] private PlayerId _playerId;
		[JsonProperty] public Bounty Bounty { get; private set; }

		private Hero() { }

		/// <summary>
		/// The hero's starting stats come straight from its config, and its player is remembered by
		/// player.Info.Id.
		/// </summary>
		public Hero(HeroConfig config, InstanceId instanceId, Pos startPos, Player player)
			: base(config, instanceId, config.Stats, startPos)
		{
			_playerId = player.Info.Id;
			Bounty = new Bounty();
		}

		public Player Player { get { return Game.Instance.PlayerManager.GetPlayer(_playerId); } }
		public override ITurnTaker GetTurnTaker() { return Player; }
		/// <summary>
		/// Casts through int so the numeric value carries over, for example Player2 becomes turn
		/// taker id 2.
		/// </summary>
		public override TurnTakerId TurnTakerId { get { return (TurnTakerId)(int)_playerId; } }
		public override CreatureType Type { get { return CreatureType.Hero; } }
		public override bool ShouldCollectSpiritStones() { return true; }
		public override bool ShouldCaptureSettlements() { return true; }

		public override string ToString() { return "Hero " + AssetIdString + " " + InstanceId; }
	}

	/// <summary>A creature no player plays.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class NPC : Creature
	{
		protected NPC() { }

		protected NPC(CreatureConfig config, InstanceId instanceId, StatsConfig statsConfig, Pos startPos)
			: base(config, instanceId, statsConfig, startPos)
		{
		}

		/// <summary>The King acts for the NPCs.</summary>
		public override ITurnTaker GetTurnTaker() { return Game.Instance.King; }
		/// <summary>
		/// Every NPC shares the King's id as its turn taker id, or Invalid while there is no King.
		/// </summary>
		public override TurnTakerId TurnTakerId { get { return Game.Instance.King != null ? Game.Instance.King.Id : TurnTakerId.Invalid; } }

		public override string ToString() { return GetType().Name + " " + AssetIdString + " " + InstanceId; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class KingsGuard : NPC
	{
		/// <summary>
		/// PatrolType is fixed in the constructor, and RecallToPalace is the only thing that
		/// changes it.
		/// </summary>
		[JsonProperty] public PatrolType PatrolType { get; private set; }
		[JsonProperty] public int PatrolIndex { get; private set; }
		/// <summary>Under martial law a world guard stays on its post.</summary>
		[JsonProperty] public bool MartialLaw { get; private set; }

		private KingsGuard() { }

		public KingsGuard(CreatureConfig config, InstanceId instanceId, StatsConfig statsConfig, Pos startPos, PatrolType patrolType, int patrolIndex)
			: base(config, instanceId, statsConfig, startPos)
		{
			PatrolType = patrolType;
			PatrolIndex = patrolIndex;
		}

		public override CreatureType Type { get { return CreatureType.KingsGuard; } }

		/// <summary>
		/// Nothing in this class clears the flag again once it is set.
		/// </summary>
		public void BeginMartialLaw()
		{
			MartialLaw = true;
		}

		/// <summary>Puts the guard on a free palace tile, as a palace guard.</summary>
		public void RecallToPalace()
		{
			// The patrol type changes to Palace even when no free tile is found, and in that case
			// the guard keeps its position.
			PatrolType = PatrolType.Palace;
			foreach (Tile tile in Game.Instance.TileManager.GetPalaceTiles(false))
			{
				if (!tile.IsOccupied())
				{
					// The first unoccupied tile in the order GetPalaceTiles returns them wins, and
					// return stops the search.
					SnapPosition(tile.MapPos);
					return;
				}
			}
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Bane : NPC
	{
		private Bane() { }

		public Bane(CreatureConfig config, InstanceId instanceId, StatsConfig statsConfig, Pos startPos)
			: base(config, instanceId, statsConfig, startPos)
		{
		}

		public override CreatureType Type { get { return CreatureType.Bane; } }
	}

	/// <summary>The King: sits in the palace and takes a turn each night.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class King : NPC, ITurnTaker
	{
		[JsonProperty] public InstanceId SpiritStoneKillerInstanceId { get; set; }
		[JsonProperty] public TurnState TurnState { get; set; }
		[JsonProperty] public bool ForcedToEndTurn { get; set; }
		/// <summary>
		/// Both bounty values start at 1 and change only through ChangeBountyValue;
		/// RequestClaimBounty pays out PerilBountyValue.
		/// </summary>
		[JsonProperty] public int PerilBountyValue { get; private set; }
		[JsonProperty] public int PalacePerilBountyValue { get; private set; }
		/// <summary>
		/// Tile types listed here are skipped by PickTargetTiles. The list can hold duplicates, and
		/// each remove call takes out only one copy per type, so a type added twice needs two
		/// removals before it is allowed again.
		/// </summary>
		[JsonProperty] private List<TileType> _forbiddenTileTypes = new List<TileType>();

		private King() { }

		public King(CreatureConfig config, InstanceId instanceId, Pos startPos)
			: base(config, instanceId, config.Stats, startPos)
		{
			SpiritStoneKillerInstanceId = InstanceId.Invalid;
			PerilBountyValue = 1;
			PalacePerilBountyValue = 1;
		}

		public override CreatureType Type { get { return CreatureType.King; } }
		public override ITurnTaker GetTurnTaker() { return this; }
		/// <summary>
		/// The King's own instance id becomes the turn taker id, so NPC.TurnTakerId, which returns
		/// King.Id, resolves to this same value.
		/// </summary>
		public override TurnTakerId TurnTakerId { get { return (TurnTakerId)(int)InstanceId; } }

		#region ITurnTaker

		public TurnTakerId Id { get { return TurnTakerId; } }
		/// <summary>After every player.</summary>
		public int TurnPriority { get { return Game.MaxPlayers; } }
		public bool IncreaseCircadianPeriod { get { return false; } }
		/// <summary>
		/// A new list is built on every read, so changing it has no lasting effect.
		/// </summary>
		public List<PhaseType> ActivePhases { get { return new List<PhaseType> { PhaseType.Night }; } }
		public bool IgnoreFirstTurn { get { return true; } }
		public Creature Creature { get { return this; } }

		public void StartTurn()
		{
			// Only the authority sends PrepareToTakeAction, and other peers do nothing here.
			if (Game.Instance.IsAuthority)
			{
				NetworkGameEvent<NetworkGameEvents.PrepareToTakeAction>.SendAsAuthority();
			}
		}

		public void EndTurn(SimpleTransaction endTurnTransaction)
		{
			endTurnTransaction.AcceptAndComplete();
		}

		/// <summary>
		/// The King has nothing to prepare, so the callback runs at once and on the same call
		/// stack.
		/// </summary>
		public void PrepareToTakeAction(Action onReady)
		{
			onReady();
		}

		/// <summary>The King holds court in the palace: his turn passes without a move.</summary>
		public void TakeAction()
		{
			// The authority broadcasts EndTurn with the King's own id, so the King's turn ends
			// without any move.
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(Id);
		}

		#endregion

		#region Perils and card play

		/// <summary>The authority places the game's first perils from the trickery deck on free world tiles.</summary>
		public void PlaceStartPerils()
		{
			// Peeks StartPerilCount trickery cards and places them only on peril-free, unoccupied
			// tiles; AnyWorldTile leaves out Palace tiles. Each planned play is broadcast as
			// PlacePeril.
			foreach (KingCardPlayInfo info in PlanCardPlayFromDecks(new List<CardType> { CardType.Trickery }, Game.Instance.Config.StartPerilCount, false, false, TileTypeFlags.AnyWorldTile))
			{
				PlayCard(info);
			}
		}

		/// <summary>The authority places a palace peril on each palace tile but the King's.</summary>
		public void PlacePalacePerils()
		{
			List<Tile> palaceTiles = Game.Instance.TileManager.GetPalaceTiles(false).ToList();
			// The cards are peeked, not drawn here. The loop pairs card i with palace tile i,
			// which relies on PeekCards returning no more cards than requested. No peril or
			// occupancy check is made on these tiles.
			List<Card> cards = Game.Instance.DeckManager.PeekCards(CardType.PalacePeril, palaceTiles.Count);
			for (int i = 0; i < cards.Count; i++)
			{
				PlayCard(new KingCardPlayInfo { CardAssetId = cards[i].AssetId, CardInstanceId = cards[i].InstanceId, TargetPos = palaceTiles[i].MapPos });
			}
		}

		/// <summary>Plans count cards from the top of the given decks onto random tiles matching the flags.</summary>
		public List<KingCardPlayInfo> PlanCardPlayFromDecks(List<CardType> cardTypes, int count, bool allowPerilTiles, bool allowOccupiedTiles, TileTypeFlags tileTypeFlags)
		{
			var cards = new List<Card>();
			foreach (CardType cardType in cardTypes)
			{
				// Each deck is asked only for the cards still missing. For example, with count 5
				// and Trickery yielding 3, the next deck is asked for 2. Once count is reached,
				// later decks are asked for 0.
				cards.AddRange(Game.Instance.DeckManager.PeekCards(cardType, count - cards.Count));
			}

			// At most one tile per card is picked. If fewer tiles match than there are cards, the
			// extra cards are left out of the plan.
			List<Tile> tiles = PickTargetTiles(cards.Count, allowPerilTiles, allowOccupiedTiles, tileTypeFlags);
			var result = new List<KingCardPlayInfo>();
			for (int i = 0; i < tiles.Count; i++)
			{
				result.Add(new KingCardPlayInfo { CardAssetId = cards[i].AssetId, CardInstanceId = cards[i].InstanceId, TargetPos = tiles[i].MapPos });
			}
			return result;
		}

		/// <summary>Plans count new cards, taking the given ids in turn, onto random tiles matching the flags.</summary>
		public List<KingCardPlayInfo> PlanSpecificCardPlay(List<GameDatabaseAssetId> cardAssetIds, int count, bool allowPerilTiles, bool allowOccupiedTiles, TileTypeFlags tileTypeFlags)
		{
			var result = new List<KingCardPlayInfo>();
			// An empty id list returns an empty plan, which also keeps the modulo below from
			// dividing by zero.
			if (cardAssetIds.Count == 0) return result;

			List<Tile> tiles = PickTargetTiles(count, allowPerilTiles, allowOccupiedTiles, tileTypeFlags);
			for (int i = 0; i < tiles.Count; i++)
			{
				// Ids are reused in turn, so ids [A, B] with 3 tiles give A, B, A. Each play gets
				// a fresh instance id and is marked Temporary.
				result.Add(new KingCardPlayInfo { CardAssetId = cardAssetIds[i % cardAssetIds.Count], CardInstanceId = Game.Instance.GenerateInstanceId(), TargetPos = tiles[i].MapPos, Temporary = true });
			}
			return result;
		}

		/// <summary>Plans each new card onto the position at the same index; a peril there is replaced.</summary>
		public List<KingCardPlayInfo> PlanSpecificCardPlayToTiles(List<GameDatabaseAssetId> cardAssetIds, List<Pos> positions, bool allowPerilTiles)
		{
			var result = new List<KingCardPlayInfo>();
			// Pairs ids and positions by index and stops at the shorter list. Positions are used
			// as given, with no tile check.
			for (int i = 0; i < cardAssetIds.Count && i < positions.Count; i++)
			{
				result.Add(new KingCardPlayInfo { CardAssetId = cardAssetIds[i], CardInstanceId = Game.Instance.GenerateInstanceId(), TargetPos = positions[i], Temporary = true });
			}
			return result;
		}

		/// <summary>Plans the new cards onto the palace tiles but the King's, in order.</summary>
		public List<KingCardPlayInfo> PlanSpecificCardPlayToPalace(List<GameDatabaseAssetId> cardAssetIds, bool allowPerilTiles, bool allowOccupiedTiles)
		{
			var positions = new List<Pos>();
			foreach (Tile tile in Game.Instance.TileManager.GetPalaceTiles(false))
			{
				// A tile is kept only if it passes both the peril filter and the occupancy filter.
				if ((allowPerilTiles || tile.Peril == null) && (allowOccupiedTiles || !tile.IsOccupied()))
				{
					positions.Add(tile.MapPos);
				}
			}
			return PlanSpecificCardPlayToTiles(cardAssetIds, positions, allowPerilTiles);
		}

		/// <summary>The authority has every peer lay the planned card as a peril on its tile.</summary>
		public void PlayCard(KingCardPlayInfo cardPlayInfo)
		{
			NetworkGameEvent<NetworkGameEvents.PlacePeril, KingCardPlayInfo>.SendAsAuthority(cardPlayInfo);
		}

		private List<Tile> PickTargetTiles(int count, bool allowPerilTiles, bool allowOccupiedTiles, TileTypeFlags tileTypeFlags)
		{
			var tiles = new List<Tile>();
			foreach (Tile tile in Game.Instance.TileManager.AllTiles)
			{
				// Tests the tile type's bit in the flags. For example, Swamp (3) is bit 8, which
				// AnyWorldTile contains, while Palace (7) is bit 128, which it does not. The tile
				// must also not be forbidden and must pass the peril and occupancy filters.
				if (((int)tileTypeFlags & (1 << (int)tile.Type)) != 0 && (allowPerilTiles || tile.Peril == null) && !_forbiddenTileTypes.Contains(tile.Type)
					&& (allowOccupiedTiles || !tile.IsOccupied()))
				{
					tiles.Add(tile);
				}
			}
			// The tiles are shuffled with the game's gameplay random, then the first count are
			// taken. A count larger than the number of matching tiles returns all of them.
			tiles.Shuffle(Game.Instance.GameplayRandom);
			return tiles.Take(Math.Max(count, 0)).ToList();
		}

		public void AddForbiddenTileTypes(List<TileType> tileTypes)
		{
			_forbiddenTileTypes.AddRange(tileTypes);
		}

		public void RemoveForbiddenTileTypes(List<TileType> tileTypes)
		{
			foreach (TileType tileType in tileTypes)
			{
				_forbiddenTileTypes.Remove(tileType);
			}
		}

		/// <summary>Deals every hand card out again at random; each player keeps the size of his hand.</summary>
		public void ShufflePlayerHands()
		{
			// Hands are pooled, shuffled, then cut back to each player's old size. For example,
			// hands of 3 and 2 cards make a pool of 5; the first player gets items 0 to 2 and the
			// second gets 3 to 4. Both loops must go through Players in the same order.
			var allCards = new List<Card>();
			foreach (Player player in Game.Instance.Players)
			{
				allCards.AddRange(player.Cards);
			}
			allCards.Shuffle(Game.Instance.GameplayRandom);

			int next = 0;
			foreach (Player player in Game.Instance.Players)
			{
				int count = player.Cards.Count;
				player.Cards.Clear();
				player.Cards.AddRange(allCards.GetRange(next, count));
				next += count;
			}
		}

		#endregion

		#region Bounties

		public void RequestApplyBounty(Hero hero, bool challenge)
		{
			// This only sets the flags; there is no check of any earlier bounty state.
			hero.Bounty.IsActive = true;
			hero.Bounty.IsChallengeBounty = challenge;
		}

		public void RequestClearBounty(Hero hero)
		{
			hero.Bounty.IsActive = false;
			hero.Bounty.IsChallengeBounty = false;
		}

		/// <summary>The target's bounty ends, and the claimer gains the peril bounty in prestige.</summary>
		public void RequestClaimBounty(Hero claimer, Hero target)
		{
			// The target's bounty is cleared first, then the claimer is paid. There is no check
			// that the target had an active bounty. A null source means no killer is recorded, and
			// the prestige change on a hero updates the ranking.
			RequestClearBounty(target);
			claimer.CreatureStats.ChangeStatRelative(CreatureStatsType.Prestige, PerilBountyValue, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
		}

		public void ChangeBountyValue(int perilBountyChange, int palacePerilBountyChange)
		{
			// Adds the changes with no clamping, so the values can become zero or negative.
			PerilBountyValue += perilBountyChange;
			PalacePerilBountyValue += palacePerilBountyChange;
		}

		#endregion
	}

	/// <summary>A creature's stats; health lost to another creature records it as the killer.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CreatureStats
	{
		/// <summary>
		/// Stat arrays get one slot per CreatureStatsType value, indexed by (int)type; the None
		/// slot at index 0 is never changed.
		/// </summary>
		private static readonly int StatCount = Enum.GetValues<CreatureStatsType>().Length;

		/// <summary>
		/// _stats holds the current values and _startStats the baseline that SetToStartValues and
		/// Reset copy back in.
		/// </summary>
		[JsonProperty] private int[] _stats = new int[StatCount];
		[JsonProperty] private int[] _startStats = new int[StatCount];
		[JsonProperty] private InstanceId _ownerInstanceId;
		/// <summary>
		/// Saved as an id and resolved through CreatureManager by the Killer property. Reset sets
		/// it back to Invalid.
		/// </summary>
		[JsonProperty] private InstanceId _killerInstanceId;
		[JsonProperty] public CreatureHealthChangeSource HealthChangeSource { get; private set; }

		private CreatureStats() { }

		public CreatureStats(Creature creature, StatsConfig statsConfig)
		{
			_ownerInstanceId = creature.InstanceId;
			_startStats[(int)CreatureStatsType.Body] = statsConfig.Body;
			// Health starts equal to Body and ActionPoints start equal to RefillActionPoints.
			// SpiritStones keeps its default of 0.
			_startStats[(int)CreatureStatsType.Health] = statsConfig.Body;
			_startStats[(int)CreatureStatsType.Fight] = statsConfig.Fight;
			_startStats[(int)CreatureStatsType.Wits] = statsConfig.Wits;
			_startStats[(int)CreatureStatsType.Spirit] = statsConfig.Spirit;
			_startStats[(int)CreatureStatsType.Magic] = statsConfig.Magic;
			_startStats[(int)CreatureStatsType.Gold] = statsConfig.Gold;
			_startStats[(int)CreatureStatsType.Prestige] = statsConfig.Prestige;
			_startStats[(int)CreatureStatsType.Rot] = statsConfig.Rot;
			_startStats[(int)CreatureStatsType.RefillActionPoints] = statsConfig.RefillActionPoints;
			_startStats[(int)CreatureStatsType.ActionPoints] = statsConfig.RefillActionPoints;
			SetToStartValues();
		}

		public int Health { get { return GetStat(CreatureStatsType.Health); } }
		public int Gold { get { return GetStat(CreatureStatsType.Gold); } }
		public int Magic { get { return GetStat(CreatureStatsType.Magic); } }
		public int Prestige { get { return GetStat(CreatureStatsType.Prestige); } }
		public int Rot { get { return GetStat(CreatureStatsType.Rot); } }
		public int SpiritStones { get { return GetStat(CreatureStatsType.SpiritStones); } }
		public bool IsDead { get { return Health <= 0; } }

		public Creature Owner { get { return Game.Instance.CreatureManager.GetCreatureByInstanceId(_ownerInstanceId); } }
		/// <summary>The creature that last took health from this one, or null.</summary>
		public Creature Killer { get { return Game.Instance.CreatureManager.GetCreatureByInstanceId(_killerInstanceId); } }

		public int GetStat(CreatureStatsType type)
		{
			return _stats[(int)type];
		}

		public void SetToStartValues()
		{
			Array.Copy(_startStats, _stats, StatCount);
		}

		/// <summary>
		/// Unlike SetToStartValues, this also forgets the killer and the last health change source.
		/// </summary>
		public void Reset()
		{
			SetToStartValues();
			_killerInstanceId = InstanceId.Invalid;
			HealthChangeSource = CreatureHealthChangeSource.None;
		}

		/// <summary>
		/// Changes a stat by amount; no stat goes below 0, and health not above Body unless
		/// allowAboveBody. Health lost to a source creature records it as the killer.
		/// </summary>
		public void ChangeStatRelative(CreatureStatsType type, int amount, CreatureHealthChangeSource healthChangeSource, CreatureResourceChangeSource resourceChangeSource, CreatureStats source, Card card = null, bool allowAboveBody = false)
		{
			// None is ignored, so its array slot stays at its default.
			if (type == CreatureStatsType.None) return;

			// Every stat is floored at 0. For example, 2 gold changed by -5 gives 0.
			int value = Math.Max(0, _stats[(int)type] + amount);
			if (type == CreatureStatsType.Health)
			{
				if (!allowAboveBody && amount > 0)
				{
					// Body caps health gains. For example, health 3 with Body 5 and +4 gives 7,
					// capped to max(3, 5) = 5. Health already above Body, say 7, cannot rise
					// further: +2 is capped to max(7, 5) = 7.
					value = Math.Min(value, Math.Max(_stats[(int)type], GetStat(CreatureStatsType.Body)));
				}
				// The source is overwritten on every health change, gains included.
				HealthChangeSource = healthChangeSource;
				// A killer is recorded only for a loss that has a source creature. Heals leave the
				// recorded killer unchanged.
				if (amount < 0 && source != null)
				{
					_killerInstanceId = source._ownerInstanceId;
				}
			}
			_stats[(int)type] = value;

			// Rot states are re-synced after every stat change, not only after rot changes.
			UpdateAllStats();

			// The prestige ranking is updated only when a hero's prestige changes.
			if (type == CreatureStatsType.Prestige && Owner is Hero)
			{
				Game.Instance.PlayerManager.UpdatePrestigeRanking();
			}
		}

		public void ResetHealth(CreatureHealthChangeSource healthChangeSource)
		{
			// Moves health to Body from either side. For example, health 2 with Body 5 gets +3,
			// and health 7 with Body 5 gets -2. A null source leaves the killer unchanged.
			ChangeStatRelative(CreatureStatsType.Health, GetStat(CreatureStatsType.Body) - Health, healthChangeSource, CreatureResourceChangeSource.None, null);
		}

		/// <summary>This creature loses up to amount of the stat (what it has), and other gains what was lost.</summary>
		public void StealStatViaCard(int amount, CreatureStatsType type, CreatureStats other, Card card, CreatureStealType stealType)
		{
			int taken = 0;
			StealStatCumulative(amount, type, other, card, ref taken);
		}

		public void StealStatCumulative(int amount, CreatureStatsType type, CreatureStats other, Card card, ref int totalStolen)
		{
			// Only what this creature has can move; holding 2 of a stat, a steal of 5 moves 2. On
			// health, the loss records other as the killer. The other's gain is still capped at
			// its Body, so it can gain less than was taken.
			int taken = Math.Min(amount, GetStat(type));
			ChangeStatRelative(type, -taken, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.CardEffect, other, card);
			other.ChangeStatRelative(type, taken, CreatureHealthChangeSource.Card, CreatureResourceChangeSource.CardEffect, this, card);
			// totalStolen builds up across calls, so one counter can sum several steals.
			totalStolen += taken;
		}

		/// <summary>Brings the owner's rot states in line with its rot.</summary>
		public void UpdateAllStats()
		{
			Creature owner = Owner;
			// Having an Infected status is the signal that the owner carries rot statuses, and
			// Corrupted is then expected to be present too.
			if (owner != null && owner.Infected != null)
			{
				GameConfig config = Game.Instance.Config;
				// For example, with thresholds of 3 for Infected and 6 for Corrupted, rot 4 turns
				// Infected on and Corrupted off.
				owner.Infected.IsActive = Rot >= config.InfectedRot;
				owner.Corrupted.IsActive = Rot >= config.CorruptedRot;
			}
		}

		public void OnSaveGamePreSerialize()
		{
		}

		public void OnSaveGameDeserialized()
		{
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class CreatureManager
	{
		public static class Message
		{
			public class AddNPC : IMessage<AddNPC, NPC> { }
			public class RemoveNPC : IMessage<RemoveNPC, NPC> { }
		}

		/// <summary>
		/// Only this list is serialized. The type lists and King are rebuilt from it by
		/// AddToTypeLists.
		/// </summary>
		[JsonProperty] public List<Creature> Creatures { get; private set; }

		public List<Hero> Heroes { get; private set; }
		public List<NPC> NPCs { get; private set; }
		public List<KingsGuard> KingsGuards { get; private set; }
		public List<Bane> Banes { get; private set; }
		public King King { get; private set; }

		public CreatureManager()
		{
			Creatures = new List<Creature>();
			Heroes = new List<Hero>();
			NPCs = new List<NPC>();
			KingsGuards = new List<KingsGuard>();
			Banes = new List<Bane>();
		}

		public void Init(int capacity)
		{
			// Capacity can only grow here and is never shrunk. The equip callback is registered on
			// every call to Init.
			Creatures.Capacity = Math.Max(Creatures.Capacity, capacity);
			NetworkGameEvent<NetworkGameEvents.CreatureEquipTemporaryCard, InstanceId, GameDatabaseAssetId, PrecalculatedEffectResult, InstanceId>.RegisterCallback(OnCreatureEquipTemporaryCard);
		}

		public void Reset()
		{
			// Each creature is reset before the lists drop it.
			foreach (Creature creature in Creatures)
			{
				creature.Reset();
			}
			Creatures.Clear();
			Heroes.Clear();
			NPCs.Clear();
			KingsGuards.Clear();
			Banes.Clear();
			King = null;
		}

		public void AddCreature(Creature creature)
		{
			Creatures.Add(creature);
			AddToTypeLists(creature);
			// Only NPCs raise the AddNPC message; heroes are added silently.
			if (creature is NPC)
			{
				Message.AddNPC.Send((NPC)creature, LogTag.Gameplay);
			}
		}

		private void AddToTypeLists(Creature creature)
		{
			// The checks are independent, so a King also goes into NPCs. A later King replaces the
			// one held.
			if (creature is Hero) Heroes.Add((Hero)creature);
			if (creature is NPC) NPCs.Add((NPC)creature);
			if (creature is KingsGuard) KingsGuards.Add((KingsGuard)creature);
			if (creature is Bane) Banes.Add((Bane)creature);
			if (creature is King) King = (King)creature;
		}

		/// <summary>
		/// The npc is removed from the lists it can be in, but a King held in the King property
		/// stays there.
		/// </summary>
		public void ResetAndRemoveNPC(NPC npc)
		{
			npc.Reset();
			Creatures.Remove(npc);
			NPCs.Remove(npc);
			if (npc is KingsGuard) KingsGuards.Remove((KingsGuard)npc);
			if (npc is Bane) Banes.Remove((Bane)npc);
			Message.RemoveNPC.Send(npc, LogTag.Gameplay);
		}

		/// <summary>The creature of that id, or null.</summary>
		public Creature GetCreatureByInstanceId(InstanceId instanceId)
		{
			// Invalid returns null without a search. Otherwise a linear Find returns the first
			// match or null.
			if (instanceId == InstanceId.Invalid) return null;
			return Creatures.Find(c => c.InstanceId == instanceId);
		}

		public IEnumerable<GameDatabaseAssetId> GetInitialEquippedCardsForCreature(Creature creature)
		{
			// The mapping is lazy; strings are converted only as the result is enumerated.
			return creature.CreatureConfig.InitialEquippedCards.Select(GameDatabaseAssetId.FromString);
		}

		public IEnumerable<LoadoutItem> GetInitialLoadoutItemsForCreature(Creature creature)
		{
			// An id with no registered loadout item yields null, because EngineDataManager.Get
			// returns null for it.
			return creature.CreatureConfig.InitialLoadoutItems.Select(id => EngineDataManager.Instance.GetLoadoutItem(GameDatabaseAssetId.FromString(id)));
		}

		private void OnCreatureEquipTemporaryCard(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId creatureInstanceId, GameDatabaseAssetId cardAssetId, PrecalculatedEffectResult precalculatedResult, InstanceId cardInstanceId)
		{
			// The id must name a creature in the list, or EquipCard is called on null.
			Creature creature = GetCreatureByInstanceId(creatureInstanceId);
			Card card = Game.Instance.DeckManager.CreateTemporaryCard(cardAssetId, cardInstanceId);
			creature.EquipCard(card, null, precalculatedResult);
			// The transaction completes only after the card is equipped, marking the network event
			// as processed.
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		public void OnSaveGamePreSerialize()
		{
			foreach (Creature creature in Creatures)
			{
				creature.OnSaveGamePreSerialize();
			}
		}

		public void OnSaveGameDeserialized()
		{
			foreach (Creature creature in Creatures)
			{
				// Rebuilds the type lists from the loaded Creatures, which expects them to be
				// empty first or entries get doubled.
				AddToTypeLists(creature);
				creature.OnSaveGameDeserialized();
			}
			if (King != null)
			{
				// The King is added back as a turn taker after loading.
				Game.Instance.TurnManager.AddTurnTaker(King);
			}
		}
	}
}
