using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The game map's scene side; a tile is named by its type.</summary>
	public class MapController : MonoBehaviourSingleton<MapController>
	{
		public string GetTileName(Tile tile)
		{
			return tile.Type.ToLocalizedString();
		}
	}
}
