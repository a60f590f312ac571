using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	public enum GameplayModifierMenuContext { Frontend, InGame, MultiplayerLobby, CustomGameLobby }

	/// <summary>
	/// A menu of gameplay modifiers: one entry for each active modifier of the types it displays.
	/// The opener sets the Context before changing to the state.
	/// </summary>
	public abstract class GameplayModifierState : BaseState
	{
		public GameplayModifierMenuContext Context { get; set; }
		public bool ControlsInteractive { get; private set; }

		private List<GameplayModifierUIEntry> _entries = new List<GameplayModifierUIEntry>();
		public IEnumerable<GameplayModifierUIEntry> Entries { get { return _entries; } }

		protected virtual List<GameplayModifierMenuContext> ValidContexts { get { return new List<GameplayModifierMenuContext>(); } }
		public virtual List<GameplayModifierType> TypesToDisplay { get { return new List<GameplayModifierType>(); } }

		public override void StateEnter()
		{
			Log.Assert(ValidContexts.Contains(Context), "{0} is not valid in {1}", GetType().Name, Context);
			Setup();
			SetupDefaultValues();
			MonoBehaviourSingleton<UINavigationPanel>.Instance.ClearNavigationItems();
			ConfigureNavigationItems();
		}

		public override void StateExit()
		{
			MonoBehaviourSingleton<UINavigationPanel>.Instance.ClearNavigationItems();
		}

		protected virtual void Setup()
		{
			_entries = GameDatabaseManager.Instance.GetAssets<GameplayModifierAsset>()
				.Where(m => m.IsActive && m.AllOptions.Count > 0 && TypesToDisplay.Contains(m.Data.Type))
				.Select(m => new GameplayModifierUIEntry(this, m)).ToList();
		}

		protected virtual void SetupDefaultValues()
		{
		}

		protected virtual void ConfigureNavigationItems()
		{
		}

		protected void SetControlsInteractive(bool interactive)
		{
			ControlsInteractive = interactive;
		}

		protected virtual void OnConfirmSelect()
		{
		}

		protected virtual void OnBackSelect()
		{
		}

		protected virtual void OnValueChanged(GameplayModifierUIEntry entry)
		{
		}

		internal void ValueChanged(GameplayModifierUIEntry entry)
		{
			OnValueChanged(entry);
		}

		protected void Update()
		{
		}

		/// <summary>The host changed a modifier in the lobby: its entry shows the new value.</summary>
		public void HostChangedRule(GameplayModifierAsset gameplayModifier)
		{
			foreach (GameplayModifierUIEntry entry in _entries.Where(e => e.GameplayModifier == gameplayModifier))
			{
				entry.SetDisplayValueToActiveLobbyValue();
			}
		}
	}

	/// <summary>One modifier's row in a GameplayModifierState: the option it shows and the player's choice.</summary>
	public class GameplayModifierUIEntry
	{
		private readonly GameplayModifierState _state;
		private GameplayModifierOptionAsset _selected;

		public GameplayModifierAsset GameplayModifier { get; private set; }

		public GameplayModifierUIEntry(GameplayModifierState state, GameplayModifierAsset gameplayModifier)
		{
			_state = state;
			GameplayModifier = gameplayModifier;
		}

		public GameplayModifierOptionAsset GetSelectedOptionAsset()
		{
			return _selected;
		}

		/// <summary>The player picked an option; only interactive controls take it.</summary>
		public void SelectOption(GameplayModifierOptionAsset option)
		{
			if (_state.ControlsInteractive)
			{
				_selected = option;
				_state.ValueChanged(this);
			}
		}

		public void SetDisplayValueToActiveInGameValue()
		{
			_selected = GameDatabaseManager.Instance.GetGameplayModifierOptionAsset(Game.Instance.ActiveGameplayModifiers[GameplayModifier.Data].AssetId);
		}

		public void SetDisplayValueToSavedValue()
		{
			_selected = MonoBehaviourSingleton<OptionsController>.Instance.GetGameplayOption(GameplayModifier);
		}

		public void SetDisplayValueToActiveLobbyValue()
		{
			_selected = MetaGame.Instance.GetSelectedGameplayModifier(GameplayModifier);
		}

		/// <summary>Shows the default option and makes it the game's choice.</summary>
		public void SetToDefaultValue(bool isMultiplayer)
		{
			_selected = GameplayModifier.GetDefaultOption(isMultiplayer);
			SetGameplayModifierOption();
		}

		public void SetGameplayModifierOption()
		{
			MetaGame.Instance.UpdateGameplayModifierOption(GameplayModifier, _selected);
		}
	}

	/// <summary>The front end's main menu.</summary>
	public class MainMenuState : BaseState
	{
	}

	/// <summary>The front end's multiplayer queue, shown while matchmaking.</summary>
	public class MultiplayerQueueState : BaseState
	{
	}

	/// <summary>The in-game pause menu.</summary>
	public class PauseMenuState : BaseState
	{
	}
}
