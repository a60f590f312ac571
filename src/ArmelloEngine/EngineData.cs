using Newtonsoft.Json;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>A record of the engine's data, named by its asset id string.</summary>
	public abstract class EngineData
	{
		public string AssetIdString;

		[JsonIgnore]
		public GameDatabaseAssetId AssetId { get { return GameDatabaseAssetId.FromString(AssetIdString); } }
	}
}
