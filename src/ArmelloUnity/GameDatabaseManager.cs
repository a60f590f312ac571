/*
 * Lookups scan the assets loaded at startup and return empty or null when nothing matches. They
 * filter by type and then by asset id or language, so each call walks the whole array.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Every game database asset under Resources/GameDatabase; their engine records go to the
	/// EngineDataManager when it starts.
	/// </summary>
	public class GameDatabaseManager : MonoBehaviourSingleton<GameDatabaseManager>
	{
		/// <summary>
		/// Starts as an empty array, so lookups made before InitSingletonInstance return empty or
		/// null instead of throwing.
		/// </summary>
		private GameDatabaseAsset[] _assets = new GameDatabaseAsset[0];

		public override void InitSingletonInstance()
		{
			_assets = Resources.LoadAll<GameDatabaseAsset>("GameDatabase");
			foreach (GameDatabaseAsset asset in _assets)
			{
				foreach (EngineData data in asset.GetEngineData())
				{
					// Null entries from an asset's engine data are skipped rather than registered.
					if (data != null)
					{
						EngineDataManager.Instance.Register(data);
					}
				}
			}
		}

		public T[] GetAssets<T>()
		{
			// OfType also matches subclasses, so GetAssets<CreatureAsset> includes every
			// HeroAsset.
			return _assets.OfType<T>().ToArray();
		}

		public T GetAsset<T>(GameDatabaseAssetId id) where T : GameDatabaseAsset
		{
			// When two assets share an id, the first one loaded wins.
			return _assets.OfType<T>().FirstOrDefault(a => a.AssetId == id);
		}

		public CreatureAsset GetCreatureAsset(GameDatabaseAssetId id)
		{
			return GetAsset<CreatureAsset>(id);
		}

		public GameplayModifierAsset GetGameplayModifierAsset(GameDatabaseAssetId id)
		{
			return GetAsset<GameplayModifierAsset>(id);
		}

		public GameplayModifierOptionAsset GetGameplayModifierOptionAsset(GameDatabaseAssetId id)
		{
			return GetAsset<GameplayModifierOptionAsset>(id);
		}

		public StringTableAsset GetStringTableAsset(SupportedLanguage language)
		{
			return _assets.OfType<StringTableAsset>().FirstOrDefault(a => a.Language == language);
		}

		public string LookupAssetIdString(GameDatabaseAssetId id)
		{
			GameDatabaseAsset asset = GetAsset<GameDatabaseAsset>(id);
			// Null when no asset has this id.
			return asset != null ? asset.AssetIdString : null;
		}
	}
}
