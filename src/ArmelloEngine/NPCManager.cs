/*
 * Spawns and tracks the King, his guards and the banes over the network: the authority sends spawn
 * events carrying fresh instance ids, and each peer's callbacks build the creatures and add them
 * to the creature manager. Guard and bane stats come from per-game copies made in Setup. World
 * guard posts are the settlement positions, read from the tile manager and read again after a
 * load, and SpawnKingsGuards refills missing guards on free posts. Night maneuvers is a saved flag
 * that network events set and clear.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>Spawns the King, his guards and the banes, and keeps their numbers and stats.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class NPCManager
	{
		/// <summary>
		/// Saved with the game, as are the other JsonProperty members; the world guard posts are
		/// not saved and are rebuilt on load.
		/// </summary>
		[JsonProperty] public int WorldKingsGuardCount { get; set; }
		[JsonProperty] public int PalaceKingsGuardCount { get; set; }
		[JsonProperty] public int BanesPerNight { get; set; }
		[JsonProperty] public StatsConfig KingsGuardStatsConfig { get; private set; }
		[JsonProperty] public StatsConfig BaneStatsConfig { get; private set; }
		[JsonProperty] public bool NightManeuvers { get; private set; }

		/// <summary>Where world guards take their posts: the settlements.</summary>
		private List<Pos> _worldGuardPosts = new List<Pos>();

		public CreatureConfig KingsGuardCreatureConfig { get { return Game.Instance.Config.KingsGuardCreatureConfig; } }
		public CreatureConfig BaneCreatureConfig { get { return Game.Instance.Config.BaneCreatureConfig; } }

		public void Init()
		{
			NetworkGameEvent<NetworkGameEvents.SpawnKing, InstanceId>.RegisterCallback(OnSpawnKing);
			NetworkGameEvent<NetworkGameEvents.SpawnKingsGuard, InstanceId, Pos, PatrolType, int, bool>.RegisterCallback(OnSpawnKingsGuard);
			NetworkGameEvent<NetworkGameEvents.SpawnBane, InstanceId, Pos, bool, InstanceId>.RegisterCallback(OnSpawnBane);
			NetworkGameEvent<NetworkGameEvents.BeginNightManeuvers>.RegisterCallback(OnBeginNightManeuvers);
			NetworkGameEvent<NetworkGameEvents.EndNightManeuvers>.RegisterCallback(OnEndNightManeuvers);
		}

		/// <summary>Fresh copies of the guards' and banes' stats, which declarations may change during the game.</summary>
		public void Setup()
		{
			KingsGuardStatsConfig = new StatsConfig(KingsGuardCreatureConfig.Stats);
			BaneStatsConfig = new StatsConfig(BaneCreatureConfig.Stats);
			NightManeuvers = false;
		}

		public void Reset()
		{
			_worldGuardPosts.Clear();
			NightManeuvers = false;
		}

		public void CalculateInfoFromTileManager()
		{
			// Posts follow the order of settlement tiles in the tile manager, and a world guard's
			// patrol index is a position in this list.
			_worldGuardPosts = Game.Instance.TileManager.TilesByType[TileType.Settlement].Select(t => t.MapPos).ToList();
		}

		public void SpawnKing()
		{
			// Only the id is sent; each peer places the King on the King's tile when the event
			// arrives.
			NetworkGameEvent<NetworkGameEvents.SpawnKing, InstanceId>.SendAsAuthority(Game.Instance.GenerateInstanceId());
		}

		public void SpawnInitialKingsGuards()
		{
			SpawnKingsGuards();
		}

		/// <summary>The authority brings the palace and world guards back up to their counts, each on a free post.</summary>
		public void SpawnKingsGuards()
		{
			List<KingsGuard> guards = Game.Instance.KingsGuards;

			List<Tile> palaceTiles = Game.Instance.TileManager.GetPalaceTiles(false).ToList();
			// A shortfall of zero or less spawns nothing. Example: 4 wanted and 1 existing, with
			// palace tiles 0 to 5 and tile 0 occupied, sends guards to tiles 1, 2 and 3 with
			// patrol indices 1, 2 and 3.
			int missingPalaceGuards = PalaceKingsGuardCount - guards.Count(g => g.PatrolType == PatrolType.Palace);
			for (int i = 0; i < palaceTiles.Count && missingPalaceGuards > 0; i++)
			{
				if (!palaceTiles[i].IsOccupied())
				{
					NetworkGameEvent<NetworkGameEvents.SpawnKingsGuard, InstanceId, Pos, PatrolType, int, bool>.SendAsAuthority(Game.Instance.GenerateInstanceId(), palaceTiles[i].MapPos, PatrolType.Palace, i, false);
					missingPalaceGuards--;
				}
			}

			int missingWorldGuards = WorldKingsGuardCount - guards.Count(g => g.PatrolType == PatrolType.World);
			for (int i = 0; i < _worldGuardPosts.Count && missingWorldGuards > 0; i++)
			{
				Pos post = _worldGuardPosts[i];
				// A post is skipped when a living creature stands on it or a world guard already
				// holds that patrol index, even if that guard has moved away from the post.
				if (!Game.Instance.TileManager.GetTile(post).IsOccupied() && !guards.Exists(g => g.PatrolType == PatrolType.World && g.PatrolIndex == i))
				{
					NetworkGameEvent<NetworkGameEvents.SpawnKingsGuard, InstanceId, Pos, PatrolType, int, bool>.SendAsAuthority(Game.Instance.GenerateInstanceId(), post, PatrolType.World, i, false);
					missingWorldGuards--;
				}
			}
		}

		private void OnSpawnKing(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId instanceId)
		{
			// Of the three spawn callbacks, only this one adds its creature as a turn taker.
			var king = new King(Game.Instance.Config.KingCreatureConfig, instanceId, Game.Instance.TileManager.KingsTile.MapPos);
			Game.Instance.CreatureManager.AddCreature(king);
			king.Setup();
			Game.Instance.TurnManager.AddTurnTaker(king);
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnSpawnKingsGuard(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId instanceId, Pos pos, PatrolType patrolType, int patrolIndex, bool spawnedByDeclaration)
		{
			// Each peer builds the guard with the id, post and patrol index the authority chose,
			// so all peers agree on them.
			var guard = new KingsGuard(KingsGuardCreatureConfig, instanceId, KingsGuardStatsConfig, pos, patrolType, patrolIndex);
			Game.Instance.CreatureManager.AddCreature(guard);
			guard.Setup();
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnSpawnBane(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId instanceId, Pos pos, bool spawnedByDeclaration, InstanceId summonerInstanceId)
		{
			var bane = new Bane(BaneCreatureConfig, instanceId, BaneStatsConfig, pos);
			Game.Instance.CreatureManager.AddCreature(bane);
			bane.Setup();
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnBeginNightManeuvers(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
		{
			NightManeuvers = true;
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnEndNightManeuvers(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
		{
			NightManeuvers = false;
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		public void OnSaveGamePreSerialize()
		{
		}

		public void OnSaveGameDeserialized()
		{
			// Needs the tile manager restored first, since the posts are read from its settlement
			// tiles.
			CalculateInfoFromTileManager();
		}
	}
}
