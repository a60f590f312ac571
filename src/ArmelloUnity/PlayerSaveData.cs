using System.Collections.Generic;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The player's own choices that go with them into every game: badge and hero skins.</summary>
	public class PlayerSaveData : MonoBehaviourSingleton<PlayerSaveData>
	{
		public BadgeAsset Badge;
		public Dictionary<string, int> PreferredSkinIndices = new Dictionary<string, int>();

		public BadgeAsset GetBadgeAsset()
		{
			return Badge;
		}

		public Dictionary<string, int> GetPreferredSkinIndices()
		{
			return PreferredSkinIndices;
		}
	}
}
