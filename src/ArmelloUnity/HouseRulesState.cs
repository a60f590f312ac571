using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;
using Strings = RaldeRa.UnityCommon.StringTable.Strings;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Specialization of the GameplayModifierUI to handle house rules.
    /// </summary>
    public class HouseRulesState : GameplayModifierState
    {
        /// <summary>
        /// An informative label that indicates these rules will not affect account progression.
        /// </summary>
        public UILabel WarningLabel;

        /// <summary>
        /// Return a list that contains the contexts where this UI is valid.
        /// </summary>
        protected override List<GameplayModifierMenuContext> ValidContexts
        {
            // A CustomGameLobby, MultiplayerLobby or InGame context selects the branches below.
            // The asserts there assume no other context reaches this state.
            get
            {
                return new List<GameplayModifierMenuContext>
                {
                    GameplayModifierMenuContext.MultiplayerLobby,
                    GameplayModifierMenuContext.CustomGameLobby,
                    GameplayModifierMenuContext.InGame,
                };
            }
        }

        /// <summary>
        /// Return a list of types the UI should display.
        /// </summary>
        public override List<GameplayModifierType> TypesToDisplay
        {
            // Display house rules and gameplay options, as gameplay options are actually utterly unlimited and able
            // to shape all sorts of things.
            get { return new List<GameplayModifierType> {GameplayModifierType.HouseRule, GameplayModifierType.GameplayOption}; }
        }

        /// <summary>
        /// We have our own StateEnter here so that we can display the 'your progression is irrelevant here' dialogue box
        /// the first time the user enters this state!
        /// </summary>
        public override void StateEnter()
        {
            // The viewed flag is written right after the message is queued. The state's own
            // StateEnter runs only from the OK callback, so setup waits until the message is
            // dismissed.
            if (!MonoBehaviourSingleton<SaveGame>.Instance.GetBool(SaveGameCategory.Tutorial, "HOUSE_RULES_MESSAGE_VIEWED"))
            {
                MonoBehaviourSingleton<FrontendManager>.Instance.ShowMessage(Strings.OPTIONS_HOUSE_RULES_FIRST_TIME_WARNING, Strings.UI_OK, base.StateEnter);
                MonoBehaviourSingleton<SaveGame>.Instance.SetBool(SaveGameCategory.Tutorial, "HOUSE_RULES_MESSAGE_VIEWED", true);    
            }
            else
            {
                base.StateEnter();
            }
        }

        /// <summary>
        /// Setup the default values for the UI. Typically this is done by pulling down from a save game object
        /// or a server.
        /// </summary>
        protected override void SetupDefaultValues()
        {
            // If we are the server or single player, we're defining this game. If at some point we add in the ability
            // for Multiplayer private games, we may need to expand this a little!
            bool noProgressionEffect = (Context == GameplayModifierMenuContext.MultiplayerLobby);

            // A lobby that already holds saved values shows them. Otherwise each entry falls back
            // to its default, which gives the host a full set of values. Options and house rules
            // are checked separately, so one type can be saved while the other is not.
            if (Context == GameplayModifierMenuContext.MultiplayerLobby)
            {
                // If we are in multiplayer, an active house rule can never be off after it is set. So don't even
                // try to do anything - just grab the active house rules.
                bool currentLobbyHasSavedValues = MonoBehaviourSingleton<MetaGame>.Instance.HasSavedValues(GameplayModifierType.GameplayOption);
                // The two flags are read once, before the loop, so entries set during the loop do
                // not change which branch later entries take.
                bool currentLobbyHasSavedHouseRuleValues = MonoBehaviourSingleton<MetaGame>.Instance.HasSavedValues(GameplayModifierType.HouseRule);

                foreach (var e in Entries)
                {
                    // If the lobby has no saved values, we initialize the selection to the default value for the values
                    // that are here. This is so that the server always has its saved values set.
                    if (((e.GameplayModifier.Data.Type == GameplayModifierType.GameplayOption) && currentLobbyHasSavedValues) ||
                        ((e.GameplayModifier.Data.Type == GameplayModifierType.HouseRule) && currentLobbyHasSavedHouseRuleValues))
                    {
                        e.SetDisplayValueToActiveLobbyValue();
                    }
                    else
                    {
                        // noProgressionEffect is true only in this branch. The custom-lobby
                        // defaults below always pass false.
                        e.SetToDefaultValue(noProgressionEffect);
                    }

                    
                }
            }
            else if (Context == GameplayModifierMenuContext.InGame)
            {
                // In game, we need to show the in-game settings.
                foreach (var e in Entries)
                {
                    e.SetDisplayValueToActiveInGameValue();
                }   
            }
            else
            {
                // Any context other than the multiplayer lobby or in game is expected to be the
                // custom game lobby.
                Log.Assert(Context == GameplayModifierMenuContext.CustomGameLobby);

                // Revert to the default values for the house rules.
                foreach (var e in Entries)
                {
                    e.SetToDefaultValue(noProgressionEffect);
                }
            }
        }

        /// <summary>
        /// Main entry point for a menu state. Setup the menu here, then call base implementation, then refresh
        /// main menu cards
        /// </summary>
        protected override void Setup()
        {
            // Interactivity is set after base setup, so it overrides whatever the base state
            // chose.
            base.Setup();

            // If we are in Multiplayer context, only the server can change the settings. In Custom Game lobby, this
            // is never true (the state should not be valid).
            SetControlsInteractive((Context != GameplayModifierMenuContext.MultiplayerLobby) || MonoBehaviourSingleton<NetworkManager>.Instance.Matchmaking.IsMasterClient);

            // If we are in Multiplayer context show the special case warning.
            if (Context == GameplayModifierMenuContext.MultiplayerLobby)
            {
                // The label text is picked per context here. Update then controls only whether the
                // label is visible.
                WarningLabel.text = Strings.OPTIONS_HOUSE_RULES_PROGRESSION_WARNING_MULTIPLAYER;
            }
            else if (Context == GameplayModifierMenuContext.CustomGameLobby)
            {
                WarningLabel.text = Strings.OPTIONS_HOUSE_RULES_PROGRESSION_WARNING;
            }
            else
            {
                Log.Assert(Context == GameplayModifierMenuContext.InGame);
                WarningLabel.text = Strings.UI_ACTIVE_HOUSE_RULES;
            }
        }

        /// <summary>
        /// Configure the footer navigation items.
        /// If we are in multiplayer lobby and not the host, we cannot change these options.
        /// </summary>
        protected override void ConfigureNavigationItems()
        {
            MonoBehaviourSingleton<UINavigationPanel>.Instance.AddNavigationItem(Strings.UI_OK, "Select", null, OnConfirmSelect, UINavigationItemAlignment.Right, InputControlScheme.All);

            // The Back item is added in every case except the multiplayer lobby host. That host
            // gets OK only, which also returns to the queue.
            if ((Context != GameplayModifierMenuContext.MultiplayerLobby) || !MonoBehaviourSingleton<NetworkManager>.Instance.Matchmaking.IsMasterClient)
            {
                MonoBehaviourSingleton<UINavigationPanel>.Instance.AddNavigationItem(Strings.UI_BACK, "Back", null, OnBackSelect, UINavigationItemAlignment.Left, InputControlScheme.All);
            }
        }

        /// <summary>
        /// Update method so we can hide the warning dialogue in multiplayer if we detect a custom setting.
        /// </summary>
        protected void Update()
        {
            // Visibility is re-checked every frame, because the host can change
            // MultiplayerGameIsCustom while this menu is open. The label is hidden only in the
            // multiplayer lobby while the game is not custom.
            base.Update();

            // The only special case we need to resolve for is if we are in the multiplayer lobby. In this case the
            // server may have chosen progression custom game settings, in which case we don't want to create a sense
            // of urgency around how the selections we select here may not apply to progression.
            WarningLabel.gameObject.SetActive((Context != GameplayModifierMenuContext.MultiplayerLobby) || MonoBehaviourSingleton<MetaGame>.Instance.MultiplayerGameIsCustom);
        }

        /// <summary>
        /// Load the new settings (postpone if in game)
        /// </summary>
        protected override void OnConfirmSelect()
        {
            base.OnConfirmSelect();

            // Only in game are the selections pushed to the engine here. In lobbies the selections
            // are applied through OnValueChanged as each entry changes.
            if (Context == GameplayModifierMenuContext.InGame)
            {
                foreach (GameplayModifierUIEntry e in Entries)
                {
                    // We need to keep the engine aware of what's going on with in game settings. We
                    // need to be able to pass these settings down to the server.
                    Game.Instance.ChangeGameplayOption(e.GameplayModifier.Data, e.GetSelectedOptionAsset().GameplayModifierOptionData);
                }
            }

            // In multiplayer lobby context return to the multi view, we are not leaving networking yet
            // or in custom game lobby, we will just move forward to screen and begin the game.
            if (Context == GameplayModifierMenuContext.MultiplayerLobby)
            {
                // Confirm and Back both return to the queue state, because leaving this menu must
                // keep the network session alive.
                StateMachine.ChangeState<MultiplayerQueueState>();
            }
            else if (Context == GameplayModifierMenuContext.CustomGameLobby)
            {
                // Confirming in the custom lobby starts the game straight away rather than
                // returning to a menu.
                MonoBehaviourSingleton<MetaGame>.Instance.StartCustomGame();
            }
            else
            {
                Log.Assert(Context == GameplayModifierMenuContext.InGame);
                MonoBehaviourSingleton<OverlayUI>.Instance.StateMachine.ChangeState<PauseMenuState>();
            }
        }

        /// <summary>
        /// Cleanly back out of this state - main menu 
        /// OR reset choices and return to game
        /// OR return to (singleplayer) lobby
        /// OR leave multiplayer lobby.
        /// </summary>
        protected override void OnBackSelect()
        {
            base.OnBackSelect();

            if (Context == GameplayModifierMenuContext.MultiplayerLobby)
            {
                StateMachine.ChangeState<MultiplayerQueueState>();
            }
            else if (Context == GameplayModifierMenuContext.CustomGameLobby)
            {
                // The pending custom game is destroyed before returning to the main menu.
                MonoBehaviourSingleton<MetaGame>.Instance.DestroyGame();
                StateMachine.ChangeState<MainMenuState>();
            }
            else
            {
                Log.Assert(Context == GameplayModifierMenuContext.InGame);
                MonoBehaviourSingleton<OverlayUI>.Instance.StateMachine.ChangeState<PauseMenuState>();
            }
        }

        /// <summary>
        /// Override to circumvent the standard gameplay mode options.
        /// </summary>
        /// <param name="entry">The UIEntry we are altering.</param>
        protected override void OnValueChanged(GameplayModifierUIEntry entry)
        {
            // The entry's selection is applied before the base handler runs, so the base handler
            // sees the updated value.
            entry.SetGameplayModifierOption();

            // Do the base action.
            base.OnValueChanged(entry);
        }
    }
}
