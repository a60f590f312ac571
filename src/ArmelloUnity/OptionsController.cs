using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The player's saved options; a gameplay option is kept in PlayerPrefs as the index of the chosen option.</summary>
	public class OptionsController : MonoBehaviourSingleton<OptionsController>
	{
		public GameplayModifierOptionAsset GetGameplayOption(GameplayModifierAsset gameplayModifier)
		{
			int index = PlayerPrefs.GetInt("GameplayOption." + gameplayModifier.AssetIdString, -1);
			return index >= 0 && index < gameplayModifier.AllOptions.Count ? gameplayModifier.AllOptions[index] : gameplayModifier.GetDefaultOption(false);
		}

		public void SetGameplayOption(GameplayModifierAsset gameplayModifier, GameplayModifierOptionAsset option)
		{
			PlayerPrefs.SetInt("GameplayOption." + gameplayModifier.AssetIdString, gameplayModifier.AllOptions.IndexOf(option));
		}
	}
}
