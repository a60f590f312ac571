/*
 * Acts as the coordinator between menus, the saved game and the multiplayer layer. It registers
 * handlers for multiplayer, launch and quit messages, owns the chat, setup and selection
 * components, and keeps one modifier setup component per GameplayModifierType value. Singleplayer
 * starts go through InitSingleplayer, which tears down any previous game, creates or reloads the
 * save, configures the local player and applies gameplay modifiers before sequence processing
 * begins; multiplayer starts tear down and hand off to the multiplayer controller. Prompts and
 * messages go to the frontend UI in the "Frontend" scene, otherwise to the overlay UI if one
 * exists. DestroyGame is the shared reset path, guarded against re-entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using RaldeRa.Common;
using RaldeRa.UnityCommon;
using Strings = RaldeRa.UnityCommon.StringTable.Strings;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity.Ai;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloUnity
{
  /// <summary>
  /// Lives as a singleton component; InitSingletonInstance must run before any other member,
  /// because the register, the child components and the modifier dictionary are all created there.
  /// </summary>
  public class MetaGame : MonoBehaviourSingleton<MetaGame>
  {
    /// <summary>
    /// Scene name that HandleLaunchGame loads when no FrontendManager instance exists.
    /// </summary>
    public string GameLoadingScene = "Game Loading";

    public PlayerSelection PlayerSelection { get; private set; }
    public PlayerSetup PlayerSetup { get; private set; }
    public PlayerChat PlayerChat { get; private set; }

    /// <summary>
    /// Used without a null check by DestroyGame, InitSingleplayer and HandleAppQuit, so it must be
    /// assigned before any of them runs.
    /// </summary>
    public MetaSavegame Savegame;

    /// <summary>
    /// Deferred request read by Update on the next frame, which starts a singleplayer game and then
    /// clears the flag.
    /// </summary>
    public bool StartSinglePlayerGameOnLoad { get; set; }
    
    public bool MultiplayerGameIsCustom { get; set; }

    /// <summary>
    /// True when a game exists and is valid to play.
    /// </summary>
    public bool IsValidGame { get; private set; }

    /// <summary>
    /// True when the game is considered a single player game
    /// </summary>
    public bool IsSinglePlayer { get; private set; }

    /// <summary>
    /// True if the game can accept new game plag modifier changes, and the game is a multiplayer game
    /// NOTE: Game Modifiers should not be able to be updated once the game is in progress, even if this is true.
    /// </summary>
    private bool _canUpdateGameplayModifiers
    {
      get 
      {
        // Singleplayer short-circuits, so the matchmaking master-client check is consulted only in
        // multiplayer; this gates every outgoing modifier change.
        return !IsSinglePlayer && NetworkManager.Instance.Matchmaking.IsMasterClient;
      }
    }

    /// <summary>
    /// True when UnityEngine.Application.loadedLevelName == "Frontend".
    /// </summary>
    public bool IsInFrontendScene
    {
      get
      {
        // Plain string comparison against the loaded scene name; the routing in ShowPrompt,
        // ShowMessage and the panel methods depends on this.
        return Application.loadedLevelName == "Frontend";
      }
    }

    protected MessageRegister MessageRegister { get; private set; }

    private MultiplayerController MultiplayerController
    {
      get
      {
        // Re-read from NetworkManager on every access rather than cached.
        return NetworkManager.Instance.MultiplayerController;
      }
    }

    /// <summary>
    /// One setup per enum value, filled in InitSingletonInstance; every lookup indexes directly, so
    /// a type without an entry would throw KeyNotFoundException.
    /// </summary>
    private Dictionary<GameplayModifierType, GameplayModifierSetup> _gameplayModifiers;

    /// <summary>
    /// Re-entry guard for DestroyGame, set for the duration of one teardown.
    /// </summary>
    private bool _inDestroyGame;
    /// <summary>
    /// Stops a second disconnect message from stacking on the first; cleared only when the shown
    /// message's OK callback runs.
    /// </summary>
    private bool _showingDisconnectError;
    /// <summary>
    /// Last eye visibility pushed to the UI; Update compares against it so MultiplayerShowEye runs
    /// only when the value changes.
    /// </summary>
    private bool _shouldShowEye;

    public override void InitSingletonInstance()
    {
      MessageRegister = new RaldeRa.Common.MessageRegister();

      // The handlers with a string type argument receive the message's string payload, used as the
      // error text or the invite id.
      MessageRegister.Add<RaldeRa.ArmelloUnity.MultiplayerController.Message.DisconnectingWithError, string>(HandleDisconnect);
      MessageRegister.Add<RaldeRa.ArmelloUnity.MultiplayerController.Message.CountdownStart>(HandleMatchmakingCountdownStart);
      MessageRegister.Add<RaldeRa.ArmelloUnity.MultiplayerController.Message.CountdownKicked>(HandleMatchmakingCountdownKicked);
      MessageRegister.Add<RaldeRa.ArmelloUnity.MultiplayerController.Message.MatchmakingMatchBegun>(HandleMatchmakingMatchBegun);
      MessageRegister.Add<RaldeRa.ArmelloUnity.MultiplayerController.Message.FriendRequestJoinRoom, string>(HandleFriendRequestJoinRoom);

      MessageRegister.Add<PlayerSetup.Message.LaunchGame>(HandleLaunchGame);
      MessageRegister.Add<App.Message.AppQuit>(HandleAppQuit);

      // All three components are added to this object, so they share its lifetime and are the
      // instances DestroyGame resets.
      PlayerChat = gameObject.AddComponent<PlayerChat>();
      PlayerSetup = gameObject.AddComponent<PlayerSetup>();
      PlayerSelection = gameObject.AddComponent<PlayerSelection>();
      
      _gameplayModifiers = new Dictionary<GameplayModifierType, GameplayModifierSetup>();

      // Enum.GetValues yields each declared value, giving one GameplayModifierSetup component per
      // modifier type.
      foreach (GameplayModifierType modifierType in Enum.GetValues(typeof(GameplayModifierType)))
      {  
        _gameplayModifiers[modifierType] = gameObject.AddComponent<GameplayModifierSetup>();
        // Each setup is tagged with the type it is keyed under.
        _gameplayModifiers[modifierType].Type = modifierType;
      }
    }

    public override void DestroySingletonInstance()
    {
      // Drops the handlers registered in InitSingletonInstance.
      MessageRegister.Clear();
    }

    /// <summary>
    /// Show a prompt allowing the player to either do the specified action, or cancel.
    /// </summary>
    public void ShowPrompt(string text, Action onOK, Action onCancel = null, string okText = "", string cancelText = "")
    {
      // The frontend takes precedence over the overlay; with neither available the prompt is not
      // shown and neither callback ever runs, so callers waiting on onOK get nothing.
      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.ShowPrompt(text, onOK, onCancel, okText, cancelText);
      }
      else if (MonoBehaviourSingleton<OverlayUI>.HasInstance)
      {
        // OverlayUI takes the button texts before the callbacks, the reverse of the
        // FrontendManager order above.
        MonoBehaviourSingleton<OverlayUI>.Instance.ShowPrompt(text, okText, cancelText, onOK, onCancel);
      }
    }

    /// <summary>
    /// Show a prompt to a player who is trying to cancel the matchmaking process
    /// </summary>
    private void ShowPromptLeaveMatchmaking(Action onOK, Action onCancel = null)
    {
      ShowPrompt(Strings.UI_ASK_LEAVE_MATCHMAKING,
        onOK,
        onCancel,
        Strings.UI_ASK_LEAVE_MATCHMAKING_OK,
        Strings.UI_ASK_LEAVE_MATCHMAKING_CANCEL
        );
    }

    /// <summary>
    /// Show a prompt to a player who is trying to cancel/exit out of a singleplayer game
    /// </summary>
    private void ShowPromptSingleplayerExit(Action onOK, Action onCancel = null)
    {
      ShowPrompt(Strings.UI_ASK_LEAVE_GAME,
        onOK,
        onCancel,
        string.Empty,
        string.Empty
        );
    }

    /// <summary>
    /// Show a prompt to a player who is trying to cancel a party matchmaking process
    /// </summary>
    private void ShowPromptMatchmakingExit(Action onOK, Action onCancel = null)
    {
      ShowPrompt(Strings.UI_ASK_LEAVE_MATCHMAKING_PARTY,
        onOK,
        onCancel,
        Strings.UI_ASK_LEAVE_MATCHMAKING_OK,
        Strings.UI_ASK_LEAVE_MATCHMAKING_CANCEL
        );
    }

    private void ShowPromptLeaveMultiplayerPenalty(Action onOK, Action onCancel = null)
    {
      // Wraps the caller's onOK so SetJerkTimer runs only when the player confirms, and before the
      // caller's action; cancelling never calls it.
      Action onLeaveMultiplayerGame = delegate
      {
        MultiplayerController.SetJerkTimer();

        if (onOK != null)
        {
          onOK();
        }
      };

      ShowPrompt(Strings.UI_ASK_LEAVE_MULTIPLAYER_ABANDON,
        onLeaveMultiplayerGame,
        onCancel,
        Strings.UI_ASK_LEAVE_MULTIPLAYER_OK,
        Strings.UI_ASK_LEAVE_MULTIPLAYER_CANCEL);
    }
    
    public void ShowPromptLeaveMultiplayer(Action onOK, Action onCancel = null)
    {
      // Singleplayer gets the plain exit prompt; in selection or game, public rooms get the
      // penalty prompt and private rooms the plain one; while matchmaking, public rooms or private
      // rooms with more than one player get the leave-matchmaking prompt. Everything else runs
      // onOK immediately, e.g. a private room with NumPlayers 1 leaves without asking.
      if (IsSinglePlayer)
      {
        ShowPromptSingleplayerExit(onOK, onCancel);
      }
      else
      {
        if (MultiplayerController.IsInPlayerSelectionState || MultiplayerController.IsInGameState)
        {
          if (MultiplayerController.IsPublic)
          {
            ShowPromptLeaveMultiplayerPenalty(onOK, onCancel);
          }
          else
          {
            ShowPromptSingleplayerExit(onOK, onCancel);
          }
        }
        else if (MultiplayerController.IsMatchmaking)
        {
          if (MultiplayerController.IsPublic)
          {
            ShowPromptLeaveMatchmaking(onOK, onCancel);
          }
          else
          {
            if (MultiplayerController.NumPlayers > 1)
            {
              ShowPromptLeaveMatchmaking(onOK, onCancel);
            }
            else
            {
              if (onOK != null)
              {
                onOK();
              }
            }
          }
        }
        else
        {
          // Not in selection, game or matchmaking, so nothing is left to confirm.
          if (onOK != null)
          {
            onOK();
          }
        }
      }
    }

    /// <summary>
    /// Unlike ShowPrompt, when no UI is available onOK is invoked directly so the continuation
    /// still runs.
    /// </summary>
    public void ShowMessage(string text, Action onOK = null)
    {
      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.ShowMessage(text, Strings.UI_OK, onOK);
      }
      else if (MonoBehaviourSingleton<OverlayUI>.HasInstance)
      {
        MonoBehaviourSingleton<OverlayUI>.Instance.ShowMessage(text, Strings.UI_OK, onOK);
      }
      else if (onOK != null)
      {
        onOK();
      }
    }

    public void ShowMessageLeftMultiplayerPenalty()
    {
      MultiplayerController.SetJerkTimer();

      // TimePenaltyForQuittingGame fills the {0} slot of the format string.
      var message = string.Format(Strings.MP_MSG_JERK_ABANDON, MultiplayerController.TimePenaltyForQuittingGame);

      ShowMessage(message);
    }

    public void ShowMessageKickedMultiplayerPenalty()
    {
      // The penalty timer is set before the message is shown.
      MultiplayerController.SetJerkTimer();

      var message = string.Format(Strings.MP_MSG_JERK_KICKED, MultiplayerController.TimePenaltyForQuittingGame);

      ShowMessage(message);
    }

    public GameplayModifierOptionAsset GetSelectedGameplayModifier(GameplayModifierAsset houseRuleAsset)
    {
      GameplayModifierOptionAsset retVal = null;
      // TryGetValue leaves retVal null when no option is active for this asset, so callers receive
      // null rather than an exception; a null asset still throws.
      _gameplayModifiers[houseRuleAsset.Data.Type].ActiveGameplayModifiers.TryGetValue(houseRuleAsset , out retVal);
      
      return retVal;
    }

    public void GameplayModifiersBeginMatch()
    {
      List<GameplayModifierAsset> gameplayModifierAssets = GetActiveGameplayModifiers();
      // Modifiers and options are collected separately and paired by index, so each setup must
      // report its options in the same order as its modifier keys; the assert only checks that the
      // counts match.
      GameplayModifierEngineData[] gameplayModifierData = new GameplayModifierEngineData[gameplayModifierAssets.Count];

      List<GameplayModifierOptionAsset> gameplayModifierOptionAssets = GetActiveGameplayModifierOptions();
      GameplayModifierOptionEngineData[] gameplayModifierOptionData = new GameplayModifierOptionEngineData[gameplayModifierOptionAssets.Count];

      Log.Assert(gameplayModifierData.Length == gameplayModifierOptionData.Length);

      for (int i = 0; i < gameplayModifierData.Length; ++i)
      {
        gameplayModifierData[i] = gameplayModifierAssets[i].Data;
        // Index i pairs a modifier's engine data with its chosen option; e.g. two modifiers and
        // two options give two pairs.
        gameplayModifierOptionData[i] = gameplayModifierOptionAssets[i].GameplayModifierOptionData;
      }

      // The engine receives its data before the local selections are cleared on the following
      // call, so swapping these two steps would send empty arrays.
      Game.Instance.SetupGameplayModifiers(gameplayModifierData, gameplayModifierOptionData);

      // Clear all our active gameplay modifiers, so they don't conflict with whatever settings remote players choose in future games
      ClearGameplayModifiers();
    }

    public List<GameplayModifierAsset> GetActiveGameplayModifiers()
    {
      List<GameplayModifierAsset> activeModifiers = new List<GameplayModifierAsset>();
      // Flattens the active modifiers of every setup, in dictionary enumeration order.
      foreach (var modifierSetup in _gameplayModifiers.Values)
      {
        activeModifiers.AddRange(modifierSetup.ActiveGameplayModifiers.Keys);
      }
      return activeModifiers;
    }

    public List<GameplayModifierOptionAsset> GetActiveGameplayModifierOptions()
    {
      // Using the base option type returns every active option unfiltered.
      return GetActiveGameplayModifierOptionsOfType<GameplayModifierOptionAsset>();
    }

    public List<T> GetActiveGameplayModifierOptionsOfType<T>() where T : GameplayModifierOptionAsset
    {
      List<T> activeModifierOptions = new List<T>();
      foreach (var modifierSetup in _gameplayModifiers.Values)
      {
        // Each setup filters its own active options to type T, and the results are concatenated.
        activeModifierOptions.AddRange(modifierSetup.GetActiveGameplayModifiersOfType<T>());
      }
      return activeModifierOptions;
    }

    public void SendAllActiveGameplayModifiers()
    {
      // Outside a multiplayer master client this does nothing.
      if (_canUpdateGameplayModifiers)
      {
        foreach (var modifierSetup in _gameplayModifiers.Values)
        {
          modifierSetup.SendAllActiveGameplayModifiers();
        }
      }
    }

    public void UpdateGameplayModifierOption(GameplayModifierAsset houseRuleAsset , GameplayModifierOptionAsset optionAsset)
    {
      // The local selection always changes; only a multiplayer master client also broadcasts it,
      // so other clients and singleplayer change only their own copy.
      _gameplayModifiers[houseRuleAsset.Data.Type].UpdateGameplayModifierOption(houseRuleAsset , optionAsset);
      if (_canUpdateGameplayModifiers)
      {
        _gameplayModifiers[houseRuleAsset.Data.Type].SendUpdateGameplayModifierOption(houseRuleAsset, optionAsset);
      }
    }

    public bool HasSavedValues(GameplayModifierType modifierType)
    {
      // Indexes directly, so an unknown type throws rather than returning false.
      return _gameplayModifiers[modifierType].HasSavedValues;
    }

    public void ClearGameplayModifiers()
    {
      foreach (var modifierSetup in _gameplayModifiers.Values)
      {
        modifierSetup.ClearGameplayModifiers();
      }
    }

    /// <summary>
    /// Stops the current game.
    /// </summary>
    public void DestroyGame()
    {
      if (_inDestroyGame)
      {
        // This can be called multiple times and must not be recursive in the case of things like disconnecting.
        return;
      }

      // Set before anything is broadcast, so any handler that calls back into DestroyGame returns
      // at once.
      _inDestroyGame = true;

      IsValidGame = false;

      // Broadcast with LogTag.Game before the save and the child components are torn down.
      Message.DestroyGame.Send(LogTag.Game);

      // A missing save is skipped rather than destroyed.
      if (Savegame.GameExists())
      {
        Savegame.DestroyGame();
      }

      PlayerChat.DestroyGame();
      PlayerSelection.DestroyGame();
      PlayerSetup.DestroyGame();

      // Resets the static flag set by MultiplayerReadyPanelShow, so an overlay created later does
      // not show a stale ready panel.
      OverlayUI.ShouldShowGameReady = false;
      // Callers that start a new game set IsSinglePlayer again after this returns.
      IsSinglePlayer = false;
      _inDestroyGame = false;
    }

    public void SetupStartingGameplayModifiers(GameMode gameMode)
    {
      // Clears first, so nothing from an earlier game is carried over into the new setup.
      ClearGameplayModifiers();

      // Multiplayer games are set up with their starting gameplay modifers.  For singleplayer games, we will start with the previously played modifiers.
      if(gameMode == GameMode.Multiplayer || gameMode == GameMode.CustomMultiplayer)
      {
        // Both multiplayer modes reset the options and the house rules to defaults, passing true
        // to each setup.
        _gameplayModifiers[GameplayModifierType.GameplayOption].SetupDefaultGameplayModifiers(true);
        _gameplayModifiers[GameplayModifierType.HouseRule].SetupDefaultGameplayModifiers(true);
      }
      else
      {
        // Other modes restore the saved gameplay options, passing whether this is a prologue, and
        // reset the house rules with false.
        _gameplayModifiers[GameplayModifierType.GameplayOption].SetupSavedGameplayOptions(gameMode == GameMode.Prologue);
        _gameplayModifiers[GameplayModifierType.HouseRule].SetupDefaultGameplayModifiers(false);
      }
    }

    /// <summary>
    /// Create a new prologue game.
    /// </summary>
    /// <param name="prologueAct">The prologue act</param>
    public void StartPrologueGame(PrologueAct prologueAct)
    {
      // A prologue sends player ready directly instead of going through the frontend.
      InitSingleplayer(false, GameMode.Prologue, prologueAct);

      PlayerSetup.SendPlayerReady();
    }

    /// <summary>
    /// Create a new singleplayer game.
    /// </summary>
    public void StartSingleplayerGame()
    {
      InitSingleplayer(false, GameMode.Singleplayer, PrologueAct.None);

      if (RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.HasInstance)
      {
        RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.Instance.SingleplayerStartGame();
      }
    }

    public void StartCustomGame()
    {
      // CustomSingleplayer makes InitSingleplayer skip SetupStartingGameplayModifiers, so the
      // modifiers already chosen are the ones applied.
      InitSingleplayer(false, GameMode.CustomSingleplayer, PrologueAct.None);

      if (RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.HasInstance)
      {
        RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.Instance.SingleplayerStartGame();
      }
    }

    /// <summary>
    /// Continue an existing singleplayer game.
    /// </summary>
    public void ContinueSingleplayerGame()
    {
      // Continues in the mode of the currently loaded game; loadGame true skips DestroyGame and
      // save creation.
      InitSingleplayer(true, Game.Instance.GameMode, PrologueAct.None);

      if (RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.HasInstance)
      {
        RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.Instance.SingleplayerContinueGame();
      }
    }

    /// <summary>
    /// A new game tears down, creates the save and builds the local player, AI players and
    /// modifiers; a loaded game only refreshes the name and badge. Both paths then make the local
    /// player the master client and enter PreGameSetup.
    /// </summary>
    private void InitSingleplayer(bool loadGame, GameMode gameMode, PrologueAct prologueAct)
    {
      if (!loadGame)
      {
        DestroyGame();
      }

      IsValidGame = true;
      IsSinglePlayer = true;

      string playerName = NetworkManager.Instance.MultiplayerController.GetPlayerName();

      if (loadGame)
      {
        // Player config, AI players and modifiers are not rebuilt here.
        Game.Instance.LocalPlayer.Info.Name = playerName;
        BadgeAsset chosenBadgeAsset = MonoBehaviourSingleton<PlayerSaveData>.Instance.GetBadgeAsset();
        // With no badge chosen, the id falls back to GameDatabaseAssetId.Invalid.
        Game.Instance.LocalPlayer.PreGameConfig.BadgeAssetId = chosenBadgeAsset != null ? chosenBadgeAsset.AssetId : GameDatabaseAssetId.Invalid;
      }
      else
      {
        // The save is created before the local player is initialised; later in this branch the
        // prologue check reads Game.Instance.IsPrologue rather than the gameMode argument.
        Savegame.CreateGame(gameMode, prologueAct);

        PlayerConfig localPlayerConfig = new PlayerConfig
        {
          Name = playerName,
          NetworkPlayerId = NetworkManager.Instance.Matchmaking.Player.Id,
          PlayerId = PlayerId.Player1
        };
        // The local player always takes PlayerId.Player1.
        Game.Instance.PlayerManager.InitLocalPlayer(localPlayerConfig);

        // Runs only once InitLocalPlayer has set up the local player.
        Game.Instance.SeedInstanceIdGeneratorOnLocalPlayerId();

        Game.Instance.LocalPlayer.PreGameConfig.SetPreferredSkinIndices(MonoBehaviourSingleton<PlayerSaveData>.Instance.GetPreferredSkinIndices());

        BadgeAsset chosenBadgeAsset = MonoBehaviourSingleton<PlayerSaveData>.Instance.GetBadgeAsset();
        Game.Instance.LocalPlayer.PreGameConfig.BadgeAssetId = chosenBadgeAsset != null ? chosenBadgeAsset.AssetId : GameDatabaseAssetId.Invalid;

        if (!Game.Instance.IsPrologue)
        {
          // Prologue games skip the default AI players.
          PlayerSelection.FillInDefaultAIPlayers();
        }

        // Only set up our gameplay modifiers if this is NOT a custom game, otherwise the custom gameplay modifiers will be overwritten
        if(gameMode != GameMode.CustomSingleplayer)
        {
          SetupStartingGameplayModifiers(gameMode); // set up the player's gameplay options and house rules before they are finalized.
        }

        // Custom games also pass through here, so their chosen modifiers reach the engine and are
        // then cleared locally.
        GameplayModifiersBeginMatch(); // Setup the gameplay modifiers before any players are progressed
      }

      // there is no network in a single player game, so just assign the local player as the authority
      Game.Instance.SetMasterClientPlayerId(Game.Instance.LocalPlayer.Info.Id, true);

      // Processing begins only after the master client is set and the modifiers are applied; the
      // state then moves to PreGameSetup.
      Game.Instance.NetworkGameSequenceManager.BeginProcessing();
      PlayerSetup.SetPlayerGameState(PlayerGameState.PreGameSetup, false);
    }

    /// <summary>
    /// Start a multiplayer matchmaking process.
    /// </summary>
    public void StartMultiplayer(bool debug = false)
    {
      // The queue UI is shown even if matchmaking is already running.
      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerShowQueue();
      }

      // An active matchmaking is not restarted unless debug is set; with debug true it is torn
      // down and started again.
      if (MultiplayerController.IsMatchmaking && !debug)
      {
        return;
      }

      // Static flag set before matchmaking starts.
      NetworkMatchmaking.IsDebug = debug;

      StartPrivateGame();
    }

    /// <summary>
    /// Start a private multiplayer room (invite only).
    /// </summary>
    public void StartPrivateGame()
    {
      // Tears down any prior game first; DestroyGame already clears IsSinglePlayer, and the next
      // line sets it false again.
      DestroyGame();

      IsSinglePlayer = false;

      MultiplayerController.StartMatchmaking(true);
    }

    public void HandleLaunchGame()
    {
      // With a frontend present it handles the launch; otherwise the loading scene is loaded
      // directly.
      if (MonoBehaviourSingleton<FrontendManager>.HasInstance)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.LaunchGame();
      }
      else
      {
        // cursor is hidden in the frontend scene, but does not auto hide when going to the game scene, so when starting a singleplayer or multiplayer game don't make the cursor visible
        Cursor.visible = false;

        MonoBehaviourSingleton<App>.Instance.LoadLevel(GameLoadingScene);
      }
    }

    /// <summary>
    /// A singleplayer game in play is saved when the app quits, to be continued on the next start.
    /// </summary>
    private void HandleAppQuit()
    {
      // Saves only when all three hold: singleplayer, an existing save, and a game in
      // GameState.Play.
      if (IsSinglePlayer && Savegame.GameExists() && Game.Instance.State == GameState.Play)
      {
        Savegame.Save();
      }
    }

    private void HandleDisconnect(string message)
    {
      // Disconnects in singleplayer are ignored.
      if (IsSinglePlayer)
      {
        return;
      }

      // Outside the frontend scene nothing is done here, including no teardown.
      if (!IsInFrontendScene)
      {
        return;
      }

      // if we get here, that means we were in a multiplayer game but were booted back to the frontend for some reason, so notify the player (unless they opted to leave), and cleanup the game state to boot them back to the frontend
      MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerLeaveQueue();

      // The message is shown only when the controller is neither disconnected nor initializing,
      // the text is non-empty and no disconnect message is already up; DestroyGame runs in every
      // frontend case.
      if(!MultiplayerController.StateMachine.IsCurrentState<DisconnectedState>() && !MultiplayerController.StateMachine.IsCurrentState<InitializeState>() && !string.IsNullOrEmpty(message) && !_showingDisconnectError)
      {
        _showingDisconnectError = true;
        Action onBackToMainMenu = delegate
        {
          _showingDisconnectError = false;
        };

        ShowMessage(message, onBackToMainMenu);
      }

      DestroyGame();
    }

    public void MultiplayerShowEye(bool showEye)
    {
      // The static flags are set for both UI types, so whichever loads later starts in the right
      // state.
      OverlayUI.ShouldShowMultiplayerEye = showEye;
      FrontendManager.ShouldShowMultiplayerEye = showEye;

      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerShowEye(showEye);
      }
      else if (MonoBehaviourSingleton<OverlayUI>.HasInstance)
      {
        MonoBehaviourSingleton<OverlayUI>.Instance.MultiplayerShowEye(showEye);
      }
    }

    void Update()
    {
      // A timeout shows the eye only when an overlay exists; e.g. not matchmaking, timed out, no
      // overlay gives false.
      bool showMultiplayerEye = MultiplayerController.IsTimedOut && MonoBehaviourSingleton<OverlayUI>.HasInstance;
      bool showEye = MultiplayerController.IsMatchmaking || showMultiplayerEye;

      if (_shouldShowEye != showEye)
      {
        _shouldShowEye = showEye;
        MultiplayerShowEye(showEye);
      }

      // Starts the deferred game, then clears the flag so it runs once, and asks the frontend to
      // open hero select when it loads.
      if (StartSinglePlayerGameOnLoad)
      {
        StartSingleplayerGame();
        StartSinglePlayerGameOnLoad = false;
        FrontendManager.ShowHeroSelectStateOnLoad = true;
      }
    }

    private void HandleMatchmakingMatchBegun()
    {
      // In the frontend the match completes in place; elsewhere the frontend is reloaded, and the
      // static flag opens hero select when it loads.
      if (IsInFrontendScene)
      {
        RaldeRa.UnityCommon.MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerMatchmakingComplete();
      }
      else
      {
        FrontendManager.ShowHeroSelectStateOnLoad = true;
        RaldeRa.UnityCommon.MonoBehaviourSingleton<App>.Instance.LoadLevel("Frontend");
      }
    }

    private void HandleMatchmakingCountdownStart()
    {
      if (MultiplayerController.IsMatchmaking && MultiplayerController.IsPublic)
      {
        // only publicly matchmaking games get the countdown
        MultiplayerReadyPanelShow();
      }
    }

    private void HandleMatchmakingCountdownKicked()
    {
      // Only public matchmaking applies the kick penalty.
      if (MultiplayerController.IsMatchmaking && MultiplayerController.IsPublic)
      {
        // If you let the countdown happen, and you are kicked before everyone is ready, notify / penalize
        ShowMessageKickedMultiplayerPenalty();
      }
    }

    private void MultiplayerReadyPanelShow()
    {
      // Outside the frontend the static flag is also set, so an overlay created later shows the
      // panel; DestroyGame clears it.
      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerShowGameReady();
      }
      else
      {
        if (MonoBehaviourSingleton<OverlayUI>.HasInstance)
        {
          MonoBehaviourSingleton<OverlayUI>.Instance.MultiplayerShowGameReady();
        }

        OverlayUI.ShouldShowGameReady = true;
      }
    }

    public void MultiplayerReadyPanelHide()
    {
      if (IsInFrontendScene)
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerHideGameReady();
      }
      else if (MonoBehaviourSingleton<OverlayUI>.HasInstance)
      {
        MonoBehaviourSingleton<OverlayUI>.Instance.MultiplayerHideGameReady();
      }
    }

    public void MultiplayerShowQueue()
    {
      // Outside the frontend a flag requests the queue state; the scene is reloaded only if it has
      // loaded before, otherwise the flag waits for its first load.
      if (!IsInFrontendScene)
      {
        FrontendManager.ShowMultiplayerQueueStateOnLoad = true;

        if (FrontendManager.HasEverBeenLoaded)
        {
          // Only reload the frontend scene if we have ALREADY been there
          MonoBehaviourSingleton<App>.Instance.LoadLevel("Frontend");
        }
      }
      else
      {
        MonoBehaviourSingleton<FrontendManager>.Instance.MultiplayerShowQueue();
      }
    }

    public void JoinRoomInvite(string inviteId)
    {
      // The current game is torn down before joining as a friend, and then the queue is shown.
      DestroyGame();

      MultiplayerController.JoinRoomInvite(inviteId, MultiplayerController.JoinAs.Friend);
      MultiplayerShowQueue();
    }

    private void HandleFriendRequestJoinRoom(string inviteId)
    {
      // Joining goes through ShowPromptLeaveMultiplayer, so leaving the current session follows
      // the same confirm and penalty rules; the join runs only on OK or when no prompt is needed,
      // and not at all when no UI is available.
      Action onJoinFriendsGame = delegate
      {
        JoinRoomInvite(inviteId);
      };

      ShowPromptLeaveMultiplayer(onJoinFriendsGame, null);
    }

    public string CreateGameStatsString()
    {
      // Builds a multi-line report; without a game only the mode ("Not in Game") and the scene are
      // written.
      StringBuilder debugStats = new StringBuilder();
      debugStats.AppendLine("------------------------------ GAMEPLAY INFO -------------------------------");

      // General gameplay information
      debugStats.AppendFormat("Gameplay Mode: {0}\n", Game.Instance != null ? (IsSinglePlayer ? "Singleplayer" : "Multiplayer") : "Not in Game");
      debugStats.AppendFormat("Current Scene: {0}\n", Application.loadedLevelName);
      if (Game.Instance != null)
      {
        debugStats.AppendFormat("Game State: {0}\n", Game.Instance.State);
        debugStats.AppendFormat("Game Loaded State: {0}\n", Game.Instance.LoadState == GameLoadState.Fresh ? "FRESH" : "LOADED FROM SAVE");

        // Player list gameplay information
        debugStats.AppendFormat("Player List ({0}):\n", Game.Instance.Players.Count);
        foreach (Player player in Game.Instance.Players)
        {
          debugStats.AppendFormat("   {0}:\n", player.Info.Id);
          debugStats.AppendFormat("        Type: {0}\n", player.Info.Type);
          debugStats.AppendFormat("        Name: {0}\n", player.Info.Name);
          // Players with a hero show its asset id string; others show the hero chosen in their
          // pre-game config, looked up in the game database.
          if (player.Hero != null)
          {
            debugStats.AppendFormat("        Playing Hero: {0}\n", player.Hero.AssetIdString);
          }
          else
          {
            debugStats.AppendFormat("        Selected Hero: {0}\n", MonoBehaviourSingleton<GameDatabaseManager>.Instance.LookupAssetIdString(player.PreGameConfig.ChosenHeroAssetId));
          }
        }

        debugStats.AppendFormat("Current Authority: {0}\n", Game.Instance.AuthorityPlayerId);
        debugStats.AppendFormat("Current Master Client: {0}\n", Game.Instance.MasterClientPlayerId);

      }

      return debugStats.ToString();
    }
    /// <summary>
    /// Message types owned by this class; DestroyGame is broadcast from DestroyGame().
    /// </summary>
    public class Message
    {
      public class DestroyGame : RaldeRa.Common.IMessage<DestroyGame>
      {
        public DestroyGame()
          : base()
        {
        }
      }
    }
  }
}
