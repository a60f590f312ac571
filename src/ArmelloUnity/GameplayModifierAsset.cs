using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// A gameplay option or house rule of the game database, with the options it can take. Its
	/// engine record is the game config's modifier of the same asset id.
	/// </summary>
	public class GameplayModifierAsset : GameDatabaseAsset
	{
		[SerializeField]
		private string _assetIdString;
		public bool IsActive = true;
		public List<GameplayModifierOptionAsset> AllOptions = new List<GameplayModifierOptionAsset>();
		public GameplayModifierOptionAsset SingleplayerDefaultOption;
		public GameplayModifierOptionAsset MultiplayerDefaultOption;

		public override string AssetIdString { get { return _assetIdString; } }

		public GameplayModifierEngineData Data { get { return EngineDataManager.Instance.GetGameplayModifier(AssetId); } }

		public GameplayModifierOptionAsset GetDefaultOption(bool isMultiplayer)
		{
			return isMultiplayer ? MultiplayerDefaultOption : SingleplayerDefaultOption;
		}
	}

	/// <summary>One option of a gameplay modifier; its engine record is the game config's option of the same asset id.</summary>
	public class GameplayModifierOptionAsset : GameDatabaseAsset
	{
		[SerializeField]
		private string _assetIdString;

		public override string AssetIdString { get { return _assetIdString; } }

		public GameplayModifierOptionEngineData GameplayModifierOptionData { get { return EngineDataManager.Instance.GetGameplayModifierOption(AssetId); } }
	}

	/// <summary>A badge a player shows beside their name.</summary>
	public class BadgeAsset : GameDatabaseAsset
	{
		[SerializeField]
		private string _assetIdString;

		public override string AssetIdString { get { return _assetIdString; } }
	}
}
