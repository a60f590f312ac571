using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>An asset of the game database; it may add records to the engine's data.</summary>
	public abstract class GameDatabaseAsset : ScriptableObject
	{
		public abstract string AssetIdString { get; }
		public virtual string AssetDisplayName { get { return AssetIdString; } }
		public GameDatabaseAssetId AssetId { get { return GameDatabaseAssetId.FromString(AssetIdString); } }

		public virtual IEnumerable<EngineData> GetEngineData()
		{
			yield break;
		}
	}
}

namespace RaldeRa.ArmelloUnity
{
	/// <summary>A card of the game database.</summary>
	public class CardAsset : GameDatabaseAsset
	{
		public Card Card;

		public override string AssetIdString { get { return Card.AssetIdString; } }

		public override IEnumerable<EngineData> GetEngineData()
		{
			foreach (CardEffect effect in Card.Effects)
			{
				effect.OnAfterDeserialize(Card.AssetIdString);
			}
			yield return Card;
		}
	}

	/// <summary>The game's rules data, with the records it holds: NPCs, AI, statuses, loadout items, gameplay modifiers.</summary>
	public class GameConfigAsset : GameDatabaseAsset
	{
		public GameConfig Config;

		public override string AssetIdString { get { return Config.AssetIdString; } }

		public override IEnumerable<EngineData> GetEngineData()
		{
			yield return Config;
			yield return Config.KingCreatureConfig;
			yield return Config.KingsGuardCreatureConfig;
			yield return Config.BaneCreatureConfig;
			var records = new List<EngineData>();
			records.AddRange(Config.AIConfigs);
			records.AddRange(Config.SpecialStatusConfigs);
			records.AddRange(Config.LoadoutItems);
			records.AddRange(Config.GameplayModifiers);
			records.AddRange(Config.GameplayModifierBooleanOptions);
			records.AddRange(Config.GameplayModifierOptions);
			records.AddRange(Config.GameplayModifierTimersOptions);
			foreach (EngineData record in records)
			{
				yield return record;
			}
		}
	}

	/// <summary>The preset game of a prologue act.</summary>
	public class PrologueConfigAsset : GameDatabaseAsset
	{
		public PrologueConfig Config;

		public override string AssetIdString { get { return Config.AssetIdString; } }

		public override IEnumerable<EngineData> GetEngineData()
		{
			yield return Config;
		}
	}
}
