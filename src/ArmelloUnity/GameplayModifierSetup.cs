/*
 * Keeps a map from each gameplay modifier of one type to its chosen option, filled from saved
 * settings or defaults, and mirrors it to other clients by network message. Every write goes
 * through UpdateGameplayModifierOption, which also sets HasSavedValues.
 * SendAllActiveGameplayModifiers broadcasts each entry as asset ids. Clients that are not the
 * master resolve the ids, store the pair and tell the matching scene state. Before a Game exists,
 * every received message also recomputes whether the multiplayer game counts as custom. Awake must
 * run first, since it creates the map and registers the message handler.
 */
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using System.Collections.Generic;

namespace RaldeRa.ArmelloUnity
{
	public class GameplayModifierSetup : NetworkBehaviour
	{
		/// <summary>
		/// Only modifiers whose data type equals this value may be stored here; writes assert it
		/// and received messages are filtered by it.
		/// </summary>
		public GameplayModifierType Type;
		public Dictionary<GameplayModifierAsset, GameplayModifierOptionAsset> ActiveGameplayModifiers { get; private set; }

		/// <summary>
		/// Becomes true after any update and false again after Awake or ClearGameplayModifiers.
		/// </summary>
		public bool HasSavedValues = false;

		#region MonoBehaviour

		protected override void Awake()
		{
			base.Awake();

			ActiveGameplayModifiers = new Dictionary<GameplayModifierAsset, GameplayModifierOptionAsset>();

			HasSavedValues = false;

			NetworkMessages.UpdateGameplayModifierOption.Add(OnUpdateGameplayModifierOption);

		}
		#endregion

		#region Server Only

		/// <summary>
		/// Lazily yields the stored options that are of type T, in the dictionary's enumeration
		/// order.
		/// </summary>
		public IEnumerable<T> GetActiveGameplayModifiersOfType<T>() where T : GameplayModifierOptionAsset
		{
			foreach (GameplayModifierOptionAsset optionAsset in ActiveGameplayModifiers.Values)
			{
				if (optionAsset is T)
				{
					yield return optionAsset as T;
				}
			}
		}

		/// <summary>
		/// Only valid for the GameplayOption type. In a prologue, a modifier that cannot be changed
		/// there gets its single-player default instead of the saved choice. Inactive modifiers and
		/// those with no options are skipped.
		/// </summary>
		public void SetupSavedGameplayOptions(bool isPrologue)
		{
			Log.Assert(Type == GameplayModifierType.GameplayOption);

			GameplayModifierAsset[] gameplayModifiers = GameDatabaseManager.Instance.GetAssets<GameplayModifierAsset>();

			foreach (GameplayModifierAsset gameplayModifier in gameplayModifiers)
			{
				if (gameplayModifier.Data.Type == Type && gameplayModifier.IsActive && gameplayModifier.AllOptions.Count > 0)
				{
					GameplayModifierOptionAsset selection;

					if (isPrologue && !gameplayModifier.Data.CanBeModifiedInPrologue)
					{
						selection = gameplayModifier.GetDefaultOption(false);
					}
					else
					{
						selection = OptionsController.Instance.GetGameplayOption(gameplayModifier);
					}

					UpdateGameplayModifierOption(gameplayModifier, selection);
				}
			}
		}


		/// <summary>
		/// Entries already in the map for modifiers not matched here stay; call
		/// ClearGameplayModifiers first to drop them.
		/// </summary>
		public void SetupDefaultGameplayModifiers(bool isMultiplayer)
		{
			GameplayModifierAsset[] gameplayModifiers = GameDatabaseManager.Instance.GetAssets<GameplayModifierAsset>();

			foreach (GameplayModifierAsset gameplayModifier in gameplayModifiers)
			{
				if (gameplayModifier.Data.Type == Type && gameplayModifier.IsActive && gameplayModifier.AllOptions.Count > 0)
				{
					GameplayModifierOptionAsset selection = gameplayModifier.GetDefaultOption(isMultiplayer);

					UpdateGameplayModifierOption(gameplayModifier, selection);
				}
			}
		}

		public void UpdateGameplayModifierOption(GameplayModifierAsset gameplayModifier, GameplayModifierOptionAsset optionAsset)
		{
			Log.Assert(gameplayModifier.Data.Type == Type);

			// Inserts a new key or replaces the old value, so each modifier holds exactly one
			// option.
			if (!ActiveGameplayModifiers.ContainsKey(gameplayModifier))
			{
				ActiveGameplayModifiers.Add(gameplayModifier, optionAsset);
			}
			else
			{
				ActiveGameplayModifiers[gameplayModifier] = optionAsset;
			}

			HasSavedValues = true;
		}

		public void ClearGameplayModifiers()
		{
			ActiveGameplayModifiers.Clear();
			HasSavedValues = false;
		}

		public void SendAllActiveGameplayModifiers()
		{
			foreach (KeyValuePair<GameplayModifierAsset, GameplayModifierOptionAsset> pair in ActiveGameplayModifiers)
			{
				SendUpdateGameplayModifierOption(pair.Key, pair.Value);
			}
		}

		private class NetworkMessages
		{
			/// <summary>
			/// Payload is the modifier's asset id followed by the option's asset id.
			/// </summary>
			public class UpdateGameplayModifierOption : NetworkMessage<UpdateGameplayModifierOption, GameDatabaseAssetId, GameDatabaseAssetId> { }
		}

		public void SendUpdateGameplayModifierOption(GameplayModifierAsset gameplayModifier, GameplayModifierOptionAsset optionAsset)
		{
			// Only ids travel; each receiver looks the assets up in its own game database.
			NetworkMessages.UpdateGameplayModifierOption.SendToAll(gameplayModifier.AssetId, optionAsset.AssetId);
		}

		#endregion

		void OnUpdateGameplayModifierOption(GameDatabaseAssetId gameplayModifierAssetId, GameDatabaseAssetId optionAssetId)
		{
			// We don't need to get updates about this stuff if we're the host, we already know about it.
			if (!IsMasterClient)
			{
				GameplayModifierAsset gameplayModifier = GameDatabaseManager.Instance.GetGameplayModifierAsset(gameplayModifierAssetId);
				GameplayModifierOptionAsset optionAsset = GameDatabaseManager.Instance.GetGameplayModifierOptionAsset(optionAssetId);

				// Guard against old versions
				if (gameplayModifier != null && gameplayModifier.Data.Type == Type)
				{
					GameplayModifierState gameplayModifierState = null;

					// For any other type the state stays null, so only the map is updated.
					switch (Type)
					{
						case GameplayModifierType.GameplayOption:
							gameplayModifierState = Find.SceneObject<GameplayOptionsState>();
							break;
						case GameplayModifierType.HouseRule:
							gameplayModifierState = Find.SceneObject<HouseRulesState>();
							break;
					}

					// An option id that does not resolve leaves the stored choice unchanged.
					if (gameplayModifier != null && optionAsset != null)
					{
						UpdateGameplayModifierOption(gameplayModifier, optionAsset);

						if (gameplayModifierState != null)
						{
							gameplayModifierState.HostChangedRule(gameplayModifier);
						}
					}
				}
			}

			// Runs on the master client too, since it sits outside the IsMasterClient check.
			if (!Game.HasInstance)
			{
				CheckProgressionBlocked();
			}
		}

		void CheckProgressionBlocked()
		{
			// If a Gameplay Modifier is set to activated and prevents progression, and the option isn't default, we mark the game as custom

			// Every type's modifiers count, not only this setup's, since each setup sets the flag.
			foreach (GameplayModifierAsset gameplayModifier in MetaGame.Instance.GetActiveGameplayModifiers())
			{
				GameplayModifierOptionAsset selected = MetaGame.Instance.GetSelectedGameplayModifier(gameplayModifier);

				// The default is the multiplayer one unless the game is single player. For
				// example, a progression-blocking modifier whose selection differs from that
				// default sets the flag to true and stops the loop; if no modifier matches, the
				// flag is set to false.
				if (gameplayModifier.Data.DoesPreventProgression && selected != gameplayModifier.GetDefaultOption(!MetaGame.Instance.IsSinglePlayer))
				{
					MetaGame.Instance.MultiplayerGameIsCustom = true;
					return;
				}
			}

			MetaGame.Instance.MultiplayerGameIsCustom = false;
		}
	}
}
