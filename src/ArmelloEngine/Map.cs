/*
 * Models the hex board and the moves onto it. Pos and HexGrid give offset coordinates, row-major
 * indexing, neighbours and distance; MapManager uses them to lay out a TileInfo array, which
 * TileManager turns into Tile objects and indexes by position and by type. Each tile holds its own
 * stone-circle, peril and settlement state, saved as plain values and ids and rebuilt after a
 * load. TileEncounterManager runs forced moves received as network events, tracking each as a
 * TileEncounter in a shared active list that Tile.ActiveTileEncounter reads. The validators decide
 * where a creature may be put.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>A hex on the board: column X, row Y, odd columns shifted down by half a hex.</summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public struct Pos : IEquatable<Pos>
	{
		[JsonProperty] public int X;
		[JsonProperty] public int Y;

		/// <summary>
		/// Lies outside every HexGrid, since Contains rejects negative coordinates.
		/// </summary>
		public static readonly Pos InvalidPos = new Pos(-1, -1);

		public Pos(int x, int y)
		{
			X = x;
			Y = y;
		}

		// offset to cube coordinates (q, r, s): q = x, r = y - (x - (x & 1)) / 2, s = -q - r
		public static int HexDistance(Pos a, Pos b)
		{
			int aq = a.X, ar = a.Y - (a.X - (a.X & 1)) / 2;
			int bq = b.X, br = b.Y - (b.X - (b.X & 1)) / 2;
			int dq = aq - bq, dr = ar - br;
			// Example: (2,0) and (0,0) give cube (2,-1) and (0,0), so dq = 2, dr = -1, dq + dr = 1
			// and (2 + 1 + 1) / 2 = 2 steps; neighbours (0,0) and (1,0) give dq = -1, dr = 0, so
			// (1 + 0 + 1) / 2 = 1.
			return (Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr)) / 2;
		}

		public bool Equals(Pos other) { return X == other.X && Y == other.Y; }
		public override bool Equals(object obj) { return obj is Pos && Equals((Pos)obj); }
		/// <summary>
		/// Multiplication binds tighter than XOR, so this is (X * 397) ^ Y; equal positions always
		/// hash alike, which the position-keyed dictionary in TileManager needs.
		/// </summary>
		public override int GetHashCode() { return X * 397 ^ Y; }
		public static bool operator ==(Pos a, Pos b) { return a.Equals(b); }
		public static bool operator !=(Pos a, Pos b) { return !a.Equals(b); }
		public override string ToString() { return "(" + X + "," + Y + ")"; }
	}

	/// <summary>What a tile is, as the authority sends the board to every peer.</summary>
	[Serializable]
	public class TileInfo
	{
		public Pos Pos;
		public TileType Type;
		public InstanceId InstanceId;

		public TileInfo()
		{
		}

		/// <summary>
		/// Copies position and type from the source but gives the copy the supplied instance id.
		/// </summary>
		public TileInfo(TileInfo source, InstanceId instanceId)
		{
			Pos = source.Pos;
			Type = source.Type;
			InstanceId = instanceId;
		}
	}

	/// <summary>A rectangle of NumXTiles by NumYTiles hexes.</summary>
	public class HexGrid
	{
		public int NumXTiles { get; private set; }
		public int NumYTiles { get; private set; }
		public int NumHexes { get { return NumXTiles * NumYTiles; } }
		/// <summary>
		/// Integer division rounds down: a 9 by 9 grid and an 8 by 8 grid both have their centre at
		/// (4,4).
		/// </summary>
		public Pos Centre { get { return new Pos(NumXTiles / 2, NumYTiles / 2); } }

		public HexGrid(Pos size)
		{
			NumXTiles = size.X;
			NumYTiles = size.Y;
		}

		/// <summary>
		/// InvalidPos and anything past the last column or row fail here; GetAdjacent relies on
		/// this to drop off-board neighbours.
		/// </summary>
		public bool Contains(Pos pos) { return pos.X >= 0 && pos.Y >= 0 && pos.X < NumXTiles && pos.Y < NumYTiles; }

		/// <summary>
		/// Row-major: with 5 columns, (3,2) maps to 2 * 5 + 3 = 13, and IndexToPos(13) gives back
		/// (3,2). Bounds are not checked, so the position must lie inside the grid.
		/// </summary>
		public int PosToIndex(Pos pos) { return pos.Y * NumXTiles + pos.X; }

		public Pos IndexToPos(int index) { return new Pos(index % NumXTiles, index / NumXTiles); }

		public List<Pos> GetAdjacent(Pos pos)
		{
			var result = new List<Pos>();
			// Even columns sit half a hex higher than odd ones, so their side neighbours are one
			// row up and the same row, while odd columns use the same row and one row down.
			// Example: (2,3) gets (1,2), (1,3), (3,2), (3,3); (3,3) gets (2,3), (2,4), (4,3),
			// (4,4).
			int shift = (pos.X & 1) == 0 ? -1 : 0;
			var candidates = new[]
			{
				new Pos(pos.X, pos.Y - 1), new Pos(pos.X, pos.Y + 1),
				new Pos(pos.X - 1, pos.Y + shift), new Pos(pos.X - 1, pos.Y + shift + 1),
				new Pos(pos.X + 1, pos.Y + shift), new Pos(pos.X + 1, pos.Y + shift + 1),
			};
			// A hex on the edge ends with fewer than six neighbours, kept in the candidates'
			// order.
			foreach (Pos candidate in candidates)
			{
				if (Contains(candidate))
				{
					result.Add(candidate);
				}
			}
			return result;
		}
	}

	/// <summary>The board's shape and its random layout.</summary>
	public class MapManager
	{
		public enum Quadrant { NorthWest, NorthEast, SouthEast, SouthWest }

		public HexGrid HexGrid { get; private set; }
		public Dictionary<Quadrant, List<Pos>> QuadrantPosListDictionary { get; private set; }
		public Dictionary<Pos, float> PosAngleDictionary { get; private set; }
		/// <summary>
		/// The configs, in the order GenerateTiles places them.
		/// </summary>
		private List<TileConfig> _tileConfigList;

		public void Init(Pos size, List<TileConfig> tileConfigList, Dictionary<Quadrant, List<Pos>> quadrantPosListDictionary, Dictionary<Pos, float> posAngleDictionary)
		{
			HexGrid = new HexGrid(size);
			_tileConfigList = tileConfigList;
			QuadrantPosListDictionary = quadrantPosListDictionary;
			PosAngleDictionary = posAngleDictionary;
		}

		/// <summary>
		/// Lays out the board: each tile config's fixed positions, then its count at random free
		/// positions; every hex left over is plains. Indexed by HexGrid.PosToIndex.
		/// </summary>
		public TileInfo[] GenerateTiles()
		{
			var tileInfoArray = new TileInfo[HexGrid.NumHexes];
			var freeIndices = new List<int>();
			// Every index starts free; fixed and random placements take indices out of this list.
			for (int i = 0; i < HexGrid.NumHexes; i++)
			{
				freeIndices.Add(i);
			}

			foreach (TileConfig tileConfig in _tileConfigList)
			{
				foreach (Pos pos in tileConfig.Positions)
				{
					int index = HexGrid.PosToIndex(pos);
					tileInfoArray[index] = new TileInfo { Pos = pos, Type = tileConfig.Type, InstanceId = Game.Instance.GenerateInstanceId() };
					// List.Remove drops the first match and returns false when the index is
					// already gone, so a position claimed by two configs keeps the later config's
					// tile.
					freeIndices.Remove(index);
				}
			}

			// Starting positions stay plains so every hero starts on open ground.
			foreach (List<Pos> startPositions in QuadrantPosListDictionary.Values)
			{
				foreach (Pos pos in startPositions)
				{
					// A start position that a config already fixed keeps that fixed tile; this
					// only keeps random placement off it.
					freeIndices.Remove(HexGrid.PosToIndex(pos));
				}
			}

			// The shuffle draws on the game's gameplay random source, so the layout follows that
			// source's state.
			freeIndices.Shuffle(Game.Instance.GameplayRandom);
			foreach (TileConfig tileConfig in _tileConfigList)
			{
				// Configs are filled in list order; once the free list runs dry, later configs get
				// fewer tiles. Example: 6 free indices with counts 4 then 4 give 4 and 2.
				for (int i = 0; i < tileConfig.Count && freeIndices.Count > 0; i++)
				{
					// Taking from the end keeps RemoveAt from shifting the rest of the list.
					int index = freeIndices[freeIndices.Count - 1];
					freeIndices.RemoveAt(freeIndices.Count - 1);
					tileInfoArray[index] = new TileInfo { Pos = HexGrid.IndexToPos(index), Type = tileConfig.Type, InstanceId = Game.Instance.GenerateInstanceId() };
				}
			}

			// Anything still null, including the start positions, becomes plains, so every slot of
			// the result holds a tile.
			for (int index = 0; index < tileInfoArray.Length; index++)
			{
				if (tileInfoArray[index] == null)
				{
					tileInfoArray[index] = new TileInfo { Pos = HexGrid.IndexToPos(index), Type = TileType.Plains, InstanceId = Game.Instance.GenerateInstanceId() };
				}
			}

			return tileInfoArray;
		}
	}

	/// <summary>A peril card lying on a tile.</summary>
	public class Peril
	{
		public Card Card { get; private set; }

		public Peril(Card card)
		{
			Card = card;
		}
	}

	public class SettlementStateData
	{
		public Creature Owner { get; set; }
		public bool Terrorised { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Tile
	{
		public static class Message
		{
			public class SettlementCaptured : RaldeRa.Common.IMessage<SettlementCaptured, Tile, SettlementStateData, SettlementOwnerChangeSource, SimpleTransaction> { }
		}

		/// <summary>
		/// Only the JsonProperty members are saved; Peril is rebuilt from _perilCardInstanceId
		/// after a load.
		/// </summary>
		[JsonProperty] public Pos MapPos { get; private set; }
		[JsonProperty] public TileType Type { get; private set; }
		[JsonProperty] public InstanceId InstanceId { get; private set; }
		[JsonProperty] private bool _hasSpiritStone;
		[JsonProperty] private bool _hasCharge;
		[JsonProperty] private InstanceId _perilCardInstanceId;
		[JsonProperty] private InstanceId _settlementOwnerInstanceId;
		[JsonProperty] private bool _settlementTerrorised;

		/// <summary>
		/// Only TileType.Palace counts as Palace; every other type is World.
		/// </summary>
		public TileCategory Category { get { return Type == TileType.Palace ? TileCategory.Palace : TileCategory.World; } }
		public bool ReservedForForcedMovement { get; set; }
		public float SortTieBreakValue { get; set; }
		public Peril Peril { get; private set; }

		/// <summary>
		/// Built anew on each read through TileManager.GetAdjacentTiles.
		/// </summary>
		public List<Tile> AdjacentTiles { get { return Game.Instance.TileManager.GetAdjacentTiles(MapPos); } }

		/// <summary>Whether a running tile encounter is bound for this tile.</summary>
		public bool ActiveTileEncounter
		{
			// Compares by reference against each encounter's current target, which
			// ChangeTargetTile can change mid-encounter.
			get { return Game.Instance.TileEncounterManager.ActiveTileEncounterList.Exists(e => e.TargetTile == this); }
		}

		private Tile()
		{
		}

		public Tile(TileInfo tileInfo)
		{
			MapPos = tileInfo.Pos;
			Type = tileInfo.Type;
			InstanceId = tileInfo.InstanceId;
			// Stone circles start charged and without a spirit stone.
			_hasCharge = Type == TileType.StoneCircle;
		}

		public bool IsOccupied()
		{
			// A dead creature standing here does not make the tile occupied.
			return Game.Instance.Creatures.Exists(c => c.MapPos == MapPos && !c.CreatureStats.IsDead);
		}

		#region Stone circles

		public bool StoneCircleHasSpiritStone() { return _hasSpiritStone; }

		public bool StoneCircleHasCharge() { return _hasCharge; }

		/// <summary>Puts a spirit stone on this stone circle, using up its charge; creature is who spawned it, or null.</summary>
		public void SpawnSpiritStone(Creature spawningCreature, SimpleTransaction completeTransaction)
		{
			// Neither the charge nor an existing stone is checked, and the transaction completes
			// at once.
			_hasSpiritStone = true;
			_hasCharge = false;
			completeTransaction.AcceptAndComplete();
		}

		/// <summary>Takes the spirit stone off this stone circle, which charges it again.</summary>
		public void CollectSpiritStone(Creature creature, SimpleTransaction completeTransaction)
		{
			_hasSpiritStone = false;
			_hasCharge = true;
			completeTransaction.AcceptAndComplete();
		}

		#endregion

		#region Perils

		/// <summary>Lays the card as this tile's peril; a peril already here is discarded.</summary>
		public void PlacePeril(Card card)
		{
			// Removing first sends any earlier peril card to the discard before the new card takes
			// its place.
			RemovePeril();
			Peril = new Peril(card);
			_perilCardInstanceId = card.InstanceId;
		}

		public void RemovePeril()
		{
			if (Peril != null)
			{
				// With no peril there is nothing to discard; the saved id is cleared either way.
				Game.Instance.DeckManager.GiveDiscardedCard(Peril.Card);
			}
			Peril = null;
			_perilCardInstanceId = InstanceId.Invalid;
		}

		#endregion

		#region Settlements

		public SettlementStateData SettlementState
		{
			get
			{
				// A new snapshot on each read, with the owner looked up from its saved instance
				// id; setting the snapshot's properties leaves the tile unchanged.
				return new SettlementStateData
				{
					Owner = Game.Instance.CreatureManager.GetCreatureByInstanceId(_settlementOwnerInstanceId),
					Terrorised = _settlementTerrorised
				};
			}
		}

		public bool IsSettlementTerrorised() { return _settlementTerrorised; }

		public void TerroriseSettlement(Creature terroriser, SettlementOwnerChangeSource source, SimpleTransaction completeTransaction)
		{
			_settlementTerrorised = true;
			_settlementOwnerInstanceId = InstanceId.Invalid;
			completeTransaction.AcceptAndComplete();
		}

		#endregion

		public void OnSaveGameDeserialized()
		{
			// The deck must be able to find the card by its saved id at this point; when it
			// returns null the tile is left without a peril.
			Card perilCard = Game.Instance.DeckManager.GetCardByInstanceId(_perilCardInstanceId);
			Peril = perilCard != null ? new Peril(perilCard) : null;
		}

		public override string ToString()
		{
			// The enum name followed by the position, for example Plains(3,4).
			return Type + MapPos.ToString();
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TileManager
	{
		/// <summary>
		/// The tile list is the saved data; the two dictionaries below are derived from it by
		/// IndexTiles.
		/// </summary>
		[JsonProperty] private List<Tile> _tiles = new List<Tile>();
		[JsonProperty] public int MapRandomSeed { get; private set; }

		private readonly Dictionary<Pos, Tile> _tilesByPos = new Dictionary<Pos, Tile>();
		private readonly Dictionary<TileType, List<Tile>> _tilesByType = new Dictionary<TileType, List<Tile>>();

		public List<Tile> AllTiles { get { return _tiles; } }
		public IDictionary<TileType, List<Tile>> TilesByType { get { return _tilesByType; } }

		/// <summary>
		/// An iterator evaluated on each enumeration, so it reflects perils placed or removed since
		/// the last one.
		/// </summary>
		public IEnumerable<Tile> AllPerilTiles
		{
			get
			{
				foreach (Tile tile in _tiles)
				{
					if (tile.Peril != null) yield return tile;
				}
			}
		}

		/// <summary>The King's tile: the palace tile at the centre of the board.</summary>
		public Tile KingsTile { get { return GetTile(Game.Instance.MapManager.HexGrid.Centre); } }

		public void SetupTiles(TileInfo[] tileInfoArray, int mapRandomSeed)
		{
			MapRandomSeed = mapRandomSeed;
			_tiles = new List<Tile>();
			foreach (TileInfo tileInfo in tileInfoArray)
			{
				// Null slots in the array are skipped.
				if (tileInfo != null)
				{
					_tiles.Add(new Tile(tileInfo));
				}
			}
			// Must run after the list is filled so GetTile and TilesByType see the new tiles.
			IndexTiles();
		}

		private void IndexTiles()
		{
			_tilesByPos.Clear();
			_tilesByType.Clear();
			// Every TileType gets a list, empty when there are no such tiles, so lookups such as
			// _tilesByType[type] never miss a key.
			foreach (TileType type in Enum.GetValues<TileType>())
			{
				_tilesByType[type] = new List<Tile>();
			}
			foreach (Tile tile in _tiles)
			{
				// If two tiles share a position, the later one is the one GetTile returns.
				_tilesByPos[tile.MapPos] = tile;
				_tilesByType[tile.Type].Add(tile);
			}
		}

		/// <summary>The tile at a position, or null.</summary>
		public Tile GetTile(Pos pos)
		{
			Tile tile;
			// Positions off the board or without a tile give null.
			return _tilesByPos.TryGetValue(pos, out tile) ? tile : null;
		}

		/// <summary>A new list of the tiles next to a position.</summary>
		public List<Tile> GetAdjacentTiles(Pos pos)
		{
			var result = new List<Tile>();
			foreach (Pos adjacentPos in Game.Instance.MapManager.HexGrid.GetAdjacent(pos))
			{
				Tile tile = GetTile(adjacentPos);
				if (tile != null) result.Add(tile);
			}
			return result;
		}

		public Tile GetClosestTileOfType(TileType type, Pos pos)
		{
			Tile best = null;
			foreach (Tile tile in _tilesByType[type])
			{
				// The strict comparison keeps the earliest tile among equally close ones, and with
				// no tile of the type the result is null. Example: from (0,0), tiles at (2,0) and
				// (1,0) are 2 and 1 steps away, so (1,0) wins.
				if (best == null || Pos.HexDistance(tile.MapPos, pos) < Pos.HexDistance(best.MapPos, pos)) best = tile;
			}
			return best;
		}

		public Tile GetFurthestTileOfType(TileType type, Pos pos)
		{
			Tile best = null;
			foreach (Tile tile in _tilesByType[type])
			{
				// Same walk with the comparison reversed, so ties again keep the earliest tile.
				if (best == null || Pos.HexDistance(tile.MapPos, pos) > Pos.HexDistance(best.MapPos, pos)) best = tile;
			}
			return best;
		}

		public int OwnedSettlementCount(Creature creature)
		{
			int count = 0;
			foreach (Tile tile in _tilesByType[TileType.Settlement])
			{
				// Compares creature references, looking each settlement's owner up by id on every
				// call.
				if (tile.SettlementState.Owner == creature) count++;
			}
			return count;
		}

		public IEnumerable<Tile> GetPalaceTiles(bool includeKingsTile)
		{
			// As this is an iterator, the King's tile is read when enumeration begins, not when
			// the method is called.
			Tile kingsTile = KingsTile;
			foreach (Tile tile in _tilesByType[TileType.Palace])
			{
				// The King's tile is matched by reference and skipped unless includeKingsTile is
				// set.
				if (includeKingsTile || tile != kingsTile) yield return tile;
			}
		}

		public static int TileCountMatchingTileFlags(TileTypeFlags flags)
		{
			int count = 0;
			foreach (Tile tile in Game.Instance.TileManager.AllTiles)
			{
				// Bit n of the flags stands for the tile type of value n: a type of value 3 is
				// tested against 8. Counts over Game.Instance's tile manager, not over any
				// particular instance.
				if (((int)flags & (1 << (int)tile.Type)) != 0) count++;
			}
			return count;
		}

		public void OnSaveGamePreSerialize()
		{
		}

		public void OnSaveGameDeserialized()
		{
			// The indexes are rebuilt before anything looks tiles up; then each tile restores its
			// peril.
			IndexTiles();
			foreach (Tile tile in _tiles)
			{
				tile.OnSaveGameDeserialized();
			}
		}
	}

	/// <summary>A creature's move onto a tile, run as a list of encounter states.</summary>
	public class TileEncounter
	{
		public InstanceId InstanceId { get; private set; }
		public Creature Creature { get; private set; }
		public Tile TargetTile { get; private set; }
		public CreatureMoveType MoveType { get; private set; }
		public List<TileEncounterState> States { get; private set; }
		public bool Aborted { get; private set; }

		public TileEncounter(InstanceId instanceId, Creature creature, Tile targetTile, CreatureMoveType moveType, IEnumerable<TileEncounterState> states)
		{
			InstanceId = instanceId;
			Creature = creature;
			TargetTile = targetTile;
			MoveType = moveType;
			// Copies the states, so later edits to the encounter don't touch the caller's
			// sequence.
			States = new List<TileEncounterState>(states);
		}

		public void ChangeCreatureMoveType(CreatureMoveType moveType) { MoveType = moveType; }

		public void ChangeTargetTile(Tile tile) { TargetTile = tile; }

		/// <summary>Puts the states next in line, in the given order.</summary>
		public void InsertEncounterStates(TileEncounterState[] states) { States.InsertRange(0, states); }

		public void AbortEncounterIfAuthority()
		{
			// On any other peer nothing changes. Aborting empties the remaining states and drops
			// the encounter from the active list, so no tile reports it any more.
			if (Game.Instance.IsAuthority)
			{
				Aborted = true;
				States.Clear();
				Game.Instance.TileEncounterManager.ActiveTileEncounterList.Remove(this);
			}
		}
	}

	public class TileEncounterManager
	{
		public List<TileEncounter> ActiveTileEncounterList { get; private set; }

		public TileEncounterManager()
		{
			ActiveTileEncounterList = new List<TileEncounter>();
		}

		public void Init()
		{
			// Clears encounters left from an earlier game before registering the network
			// callbacks.
			ActiveTileEncounterList.Clear();
			NetworkGameEvent<NetworkGameEvents.StartTileEncounterPushback, InstanceId, InstanceId, Pos, CreatureMoveType, InstanceId>.RegisterCallback(OnStartTileEncounterPushback);
			NetworkGameEvent<NetworkGameEvents.StartTileEncounterTeleport, InstanceId, InstanceId, Pos>.RegisterCallback(OnStartTileEncounterTeleport);
		}

		private void OnStartTileEncounterPushback(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId encounterInstanceId, InstanceId creatureInstanceId, Pos targetPos, CreatureMoveType moveType, InstanceId sourceInstanceId)
		{
			StartForcedMoveEncounter(encounterInstanceId, creatureInstanceId, targetPos, moveType, networkEventProcessedTransaction);
		}

		private void OnStartTileEncounterTeleport(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId encounterInstanceId, InstanceId creatureInstanceId, Pos targetPos)
		{
			// Teleports take the same forced-move path with the move type fixed to Teleport.
			StartForcedMoveEncounter(encounterInstanceId, creatureInstanceId, targetPos, CreatureMoveType.Teleport, networkEventProcessedTransaction);
		}

		/// <summary>Every peer moves the creature onto the tile it is forced to; the event is done when the move ends.</summary>
		private void StartForcedMoveEncounter(InstanceId encounterInstanceId, InstanceId creatureInstanceId, Pos targetPos, CreatureMoveType moveType, SimpleTransaction completeTransaction)
		{
			Creature creature = Game.Instance.CreatureManager.GetCreatureByInstanceId(creatureInstanceId);
			// A single MoveOntoTile state; the target tile is null if targetPos has no tile.
			var encounter = new TileEncounter(encounterInstanceId, creature, Game.Instance.TileManager.GetTile(targetPos), moveType, new[] { TileEncounterState.MoveOntoTile });
			// Listed before the move starts, so the target tile reports an active encounter for
			// the whole move.
			ActiveTileEncounterList.Add(encounter);
			creature.CurrentTileEncounter = encounter;
			// The network event's transaction completes only from this callback, after the move
			// ends and the encounter is cleared from both the list and the creature.
			creature.BeginMove(targetPos, moveType, SimpleTransaction.Create(() =>
			{
				ActiveTileEncounterList.Remove(encounter);
				creature.CurrentTileEncounter = null;
				completeTransaction.AcceptAndComplete();
			}));
		}
	}

	/// <summary>Whether a creature may be put on a tile without moving there itself (pushed, retreated).</summary>
	public class PassiveMoveValidator
	{
		public ValidationCode Validate(Pos pos, Dictionary<string, object> context, Tile fromTile)
		{
			// Checks run in order (no tile, a reserved tile, another living creature on the tile)
			// and the first failure is returned.
			Tile tile = Game.Instance.TileManager.GetTile(pos);
			if (tile == null)
			{
				return ValidationCode.InvalidTile;
			}
			if (tile.ReservedForForcedMovement)
			{
				return ValidationCode.TileForbidden;
			}
			// The context must hold the creature under the "Creature" key, as MakeContext and
			// ActiveMoveValidator.FillContext build it, or this lookup throws.
			var creature = (Creature)context["Creature"];
			// Neither the creature being moved nor a dead creature blocks the tile.
			if (Game.Instance.Creatures.Exists(c => c != creature && c.MapPos == pos && !c.CreatureStats.IsDead))
			{
				return ValidationCode.TileOccupied;
			}
			return ValidationCode.Success;
		}

		public static Dictionary<string, object> MakeContext(Creature creature)
		{
			return new Dictionary<string, object> { { "Creature", creature } };
		}
	}

	/// <summary>Context of a move a creature makes itself.</summary>
	public static class ActiveMoveValidator
	{
		public static void FillContext(Dictionary<string, object> context, Creature creature, CreatureStats stats, ITurnTaker turnTaker)
		{
			// Overwrites any earlier values under these keys; "Creature" is the key
			// PassiveMoveValidator reads.
			context["Creature"] = creature;
			context["CreatureStats"] = stats;
			context["TurnTaker"] = turnTaker;
		}
	}
}
