using System.Collections.Generic;
using System.Linq;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>Every engine data record the game database registered, by asset id.</summary>
	public class EngineDataManager
	{
		private static EngineDataManager _instance;
		public static EngineDataManager Instance { get { return _instance ?? (_instance = new EngineDataManager()); } }

		private readonly Dictionary<GameDatabaseAssetId, EngineData> _data = new Dictionary<GameDatabaseAssetId, EngineData>();

		public void Register(EngineData data)
		{
			_data[data.AssetId] = data;
		}

		/// <summary>The record of that id and type, or null.</summary>
		public T Get<T>(GameDatabaseAssetId id) where T : EngineData
		{
			EngineData data;
			return _data.TryGetValue(id, out data) ? data as T : null;
		}

		public IEnumerable<T> GetAll<T>() where T : EngineData
		{
			return _data.Values.OfType<T>();
		}

		public CreatureConfig GetCreatureConfig(GameDatabaseAssetId id)
		{
			return Get<CreatureConfig>(id);
		}

		public Card GetCard(GameDatabaseAssetId id)
		{
			return Get<Card>(id);
		}

		public LoadoutItem GetLoadoutItem(GameDatabaseAssetId id)
		{
			return Get<LoadoutItem>(id);
		}

		public GameplayModifierEngineData GetGameplayModifier(GameDatabaseAssetId id)
		{
			return Get<GameplayModifierEngineData>(id);
		}

		public GameplayModifierOptionEngineData GetGameplayModifierOption(GameDatabaseAssetId id)
		{
			return Get<GameplayModifierOptionEngineData>(id);
		}

		/// <summary>How the AI plays that hero, or null.</summary>
		public AIConfig GetAIConfig(GameDatabaseAssetId heroAssetId)
		{
			return GetAll<AIConfig>().FirstOrDefault(c => c.HeroAssetId == heroAssetId);
		}

		/// <summary>The config of a special status, or null.</summary>
		public SpecialStatusConfig GetSpecialStatusConfig(SpecialStatusType type)
		{
			return GetAll<SpecialStatusConfig>().FirstOrDefault(c => c.Type == type);
		}
	}
}
