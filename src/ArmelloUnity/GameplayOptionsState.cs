using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using Strings = RaldeRa.UnityCommon.StringTable.Strings;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Options menu for general gameplay options, opened from the main menu or the in-game pause
    /// menu. It shows only GameplayOption entries, and on leaving it returns to whichever menu
    /// opened it.
    /// </summary>
    public class GameplayOptionsState : GameplayModifierState
    {
        /// <summary>
        /// Return a list that contains the contexts where this UI is valid.
        /// </summary>
        protected override List<GameplayModifierMenuContext> ValidContexts
        {
            get
            {
                // A new list is built on every read, so callers can change the result without
                // affecting this state.
                return new List<GameplayModifierMenuContext>
                {
                    GameplayModifierMenuContext.Frontend,
                    GameplayModifierMenuContext.InGame,
                };
            }
        }

        /// <summary>
        /// Return a list of types the UI should display.
        /// </summary>
        public override List<GameplayModifierType> TypesToDisplay
        {
            get { return new List<GameplayModifierType> {GameplayModifierType.GameplayOption}; }
        }

        /// <summary>
        /// Setup the default values for the UI. Typically this is done by pulling down from a save game object
        /// or a server.
        /// </summary>
        protected override void SetupDefaultValues()
        {
            // If we're in the middle of a game and we're multiplayer, we need to set the options to the *current* active
            // game options.
            if ((Context == GameplayModifierMenuContext.InGame)
                && (Game.Instance.GameMode == GameMode.Multiplayer))
            {
                // In a multiplayer match the active in-game values are shown instead of the
                // locally saved ones, so the menu reflects what the match is actually using.
                foreach (GameplayModifierUIEntry e in Entries)
                {
                    e.SetDisplayValueToActiveInGameValue();
                }
            }
            else
            {
                // The same saved values are used for the front end, for single-player in-game, and
                // for any other context.
                foreach (GameplayModifierUIEntry e in Entries)
                {
                    // Note, clearly, this means that gameplay modifier options which are set in Multiplayer will carry
                    // across to single player (and vice-versa).
                    e.SetDisplayValueToSavedValue();
                }
            }
        }

        /// <summary>
        /// Initialize the UI elements
        /// </summary>
        protected override void Setup()
        {
            base.Setup();
            
            // Options are always interactable.
            SetControlsInteractive(true);
        }

        /// <summary>
        /// Configure the controls down at the bottom of the state (OK/BACK)
        /// </summary>
        protected override void ConfigureNavigationItems()
        {
            // OK and Back are both always offered here, unlike the house rules menu, where the
            // lobby host gets no Back item.
            MonoBehaviourSingleton<UINavigationPanel>.Instance.AddNavigationItem(Strings.UI_OK, "Select", null, OnConfirmSelect, UINavigationItemAlignment.Right, InputControlScheme.All);
            MonoBehaviourSingleton<UINavigationPanel>.Instance.AddNavigationItem(Strings.UI_BACK, "Back", null, OnBackSelect, UINavigationItemAlignment.Left, InputControlScheme.All);
        }

        /// <summary>
        /// Load the new settings (postpone if in game)
        /// </summary>
        protected override void OnConfirmSelect()
        {
            // The base confirm runs first, and only then are the selections written out and the
            // state changed.
            base.OnConfirmSelect();

            // Only the two valid contexts save anything, so a different context would only
            // navigate.
            if((Context == GameplayModifierMenuContext.Frontend) || (Context == GameplayModifierMenuContext.InGame))
            {
                // No caveat for changing No house rules to gameplay options, because this is misc. (not shared) stuff.
                foreach (GameplayModifierUIEntry e in Entries)
                {
                    // Every entry is saved to the local options store, whatever the context. This
                    // is why in-game changes also become the next front-end defaults.
                    MonoBehaviourSingleton<OptionsController>.Instance.SetGameplayOption(e.GameplayModifier, e.GetSelectedOptionAsset());
	
                    // Keep the engine-side game informed of the options currently being set.
                    if (Context == GameplayModifierMenuContext.InGame)
                    {
                        // In game, the engine also receives each option as soon as it is
                        // confirmed, and not only after a restart.
                        Game.Instance.ChangeGameplayOption(e.GameplayModifier.Data, e.GetSelectedOptionAsset().GameplayModifierOptionData);
                    }
                }
            }

            // In each context, return to the context this state came from.
            switch (Context)
            {
                // The Frontend context returns through this state machine, while InGame switches
                // the overlay's own state machine.
                case GameplayModifierMenuContext.Frontend:
                    StateMachine.ChangeState<MainMenuState>();
                    break;
                case GameplayModifierMenuContext.InGame:
                    MonoBehaviourSingleton<OverlayUI>.Instance.StateMachine.ChangeState<PauseMenuState>();
                    break;
            }
        }

        /// <summary>
        /// Cleanly back out of this state (or go to pause menu)
        /// </summary>
        protected override void OnBackSelect()
        {
            // Back does not write any selection, so unconfirmed changes are dropped.
            base.OnBackSelect();

            // In each context, return to the context this state came from.
            switch (Context)
            {
                case GameplayModifierMenuContext.Frontend:
                    StateMachine.ChangeState<MainMenuState>();
                    break;
                case GameplayModifierMenuContext.InGame:
                    MonoBehaviourSingleton<OverlayUI>.Instance.StateMachine.ChangeState<PauseMenuState>();
                    break;
            }
        }
    }
}
