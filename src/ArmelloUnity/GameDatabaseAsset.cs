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
