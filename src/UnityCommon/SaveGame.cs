/*
 * Keeps ints in PlayerPrefs under the category's enum name, a dot and the key, so Tutorial and
 * "done" give "Tutorial.done". Bools are stored as 1 or 0, and any nonzero value reads back as
 * true.
 */
using UnityEngine;

namespace RaldeRa.UnityCommon
{
	public enum SaveGameCategory
	{
		PlayerStats,
		Tutorial,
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

		public bool GetBool(SaveGameCategory category, string key)
		{
			return GetInt(category, key, 0) != 0;
		}

		public void SetBool(SaveGameCategory category, string key, bool value)
		{
			SetInt(category, key, value ? 1 : 0);
		}
	}
}
