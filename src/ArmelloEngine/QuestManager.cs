using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>A player's quests: the one on offer and where its rumour points.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerQuestData
	{
		[JsonProperty] public PlayerId PlayerId;
		[JsonProperty] public List<string> QuestAssetIds = new List<string>();
		[JsonProperty] public Pos RumourPos = Pos.InvalidPos;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class QuestManager
	{
		[JsonProperty] private List<PlayerQuestData> _playerQuestData = new List<PlayerQuestData>();

		private QuestManagerConfig _config;
		private SecretQuestEncounterConfig _secretQuestEncounterConfig;

		public void Init(QuestManagerConfig config, SecretQuestEncounterConfig secretQuestEncounterConfig)
		{
			_config = config;
			_secretQuestEncounterConfig = secretQuestEncounterConfig;
		}

		public void Reset()
		{
			_playerQuestData.Clear();
		}

		public PlayerQuestData GetPlayerQuestData(Player player)
		{
			return player != null ? _playerQuestData.Find(d => d.PlayerId == player.Info.Id) : null;
		}

		/// <summary>Every player gets the game's quests.</summary>
		public void SetupQuestData(List<QuestInfo> questList)
		{
			_playerQuestData = Game.Instance.Players.Select(p => new PlayerQuestData
			{
				PlayerId = p.Info.Id,
				QuestAssetIds = questList.Select(q => q.AssetIdString).ToList()
			}).ToList();
		}

		/// <summary>
		/// The authority points each player's first rumour at a random tile of its first quest's type,
		/// no further than the config allows from the player's hero.
		/// </summary>
		public void GenerateInitialRumours()
		{
			foreach (PlayerQuestData questData in _playerQuestData)
			{
				QuestInfo quest = questData.QuestAssetIds.Count > 0 ? Game.Instance.Config.QuestList.Find(q => q.AssetIdString == questData.QuestAssetIds[0]) : null;
				Hero hero = Game.Instance.PlayerManager.GetPlayer(questData.PlayerId).Hero;
				if (quest == null || hero == null) continue;

				List<Tile> candidates = Game.Instance.TileManager.TilesByType[quest.TargetTileType]
					.Where(t => Pos.HexDistance(t.MapPos, hero.MapPos) <= _config.RumourMaxDistance).ToList();
				if (candidates.Count > 0)
				{
					questData.RumourPos = candidates.Random(Game.Instance.GameplayRandom).MapPos;
				}
			}
		}

		/// <summary>The secret quest encounter on a tile, or null.</summary>
		public SecretQuestEncounterConfig CheckTileForSecretQuest(Tile tile)
		{
			return _secretQuestEncounterConfig.SecretQuestPositions.Contains(tile.MapPos) ? _secretQuestEncounterConfig : null;
		}

		public void OnSaveGamePreSerialize()
		{
		}

		public void OnSaveGameDeserialized()
		{
		}
	}

	/// <summary>What exploring a tile can turn up.</summary>
	public class ExploreManager
	{
		public List<ExploreTable> ExploreTables { get; private set; }
		public List<ExploreOutcomeInfo> OutcomeInfos { get; private set; }
		public List<ExploreOutcomeType> DisallowedOutcomes { get; set; }

		public ExploreManager()
		{
			DisallowedOutcomes = new List<ExploreOutcomeType>();
		}

		public void Init(List<ExploreTable> exploreTables, List<ExploreOutcomeInfo> outcomeInfos)
		{
			ExploreTables = exploreTables;
			OutcomeInfos = outcomeInfos;
		}

		public void Reset()
		{
			DisallowedOutcomes = new List<ExploreOutcomeType>();
		}
	}
}
