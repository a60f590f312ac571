using UnityEngine;

namespace RaldeRa.UnityCommon
{
	public enum SaveGameCategory
	{
		PlayerStats,
	}

	/// <summary>The player's settings and stats, kept in PlayerPrefs under "category.key".</summary>
	public class SaveGame : MonoBehaviourSingleton<SaveGame>
	{
		public int GetInt(SaveGameCategory category, string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(category + "." + key, defaultValue);
		}

		public void SetInt(SaveGameCategory category, string key, int value)
		{
			PlayerPrefs.SetInt(category + "." + key, value);
		}
	}
}
