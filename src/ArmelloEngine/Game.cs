/*
 * Holds the single running match and drives it from setup to its end result through networked game
 * events. The authority peer sends events such as SetupGame, StartGame and ChangePhaseBegin. Every
 * peer handles them in the private On… callbacks that Initialize registers. Each callback then
 * advances the managers and completes the SimpleTransaction it was given. StartGameplayState and
 * CompleteGameplayState track the phase and round steps, and when a step completes on the
 * authority, the next event is sent. The static instance is built by Create or LoadGame and
 * dropped by ClearAndReset. Save and load flatten the gameplay modifier dictionary into asset id
 * lists and call each manager's save hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using RaldeRa.Common;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
[JsonObject(MemberSerialization.OptIn)]
public class Game : ISaveGameData
{
    /// <summary>
    /// Typed message definitions broadcast by the game; the type arguments after the message type
    /// are the payloads passed to Send, for example AuthoritySwitched carries the new authority id
    /// followed by the previous one.
    /// </summary>
    public static class Message
    {
        public class Start : IMessage<Start, SimpleTransaction> {}
        public class Continue : IMessage<Continue, SimpleTransaction> {}
        public class StartRound : IMessage<StartRound, SimpleTransaction> {}
        public class AuthoritySwitched : IMessage<AuthoritySwitched, PlayerId, PlayerId> {}
        public class End : IMessage<End> {}
        public class EndEarly : IMessage<EndEarly> {}
        public class NewPrestigeLeader : IMessage<NewPrestigeLeader, Player> {}

        /// <summary>
        /// Forwards everything OnLaunchDice receives: the network event, its transaction, the
        /// creature instance id, the original side and the per-die launch info array.
        /// </summary>
        public class NetworkLaunchDice : IMessage<NetworkLaunchDice, NetworkGameEvent, SimpleTransaction, InstanceId, Side, NetworkDiceLaunchInfo[]> {}
        public class SpawnNightSpiritStone : IMessage<SpawnNightSpiritStone, Tile, SimpleTransaction> {}

        public class StartPrologue : IMessage<StartPrologue, PrologueAct> {}
        public class EndPrologue : IMessage<EndPrologue, PrologueAct> {}

        public class GameplayOptionChanged : IMessage<GameplayOptionChanged, GameplayModifierEngineData, GameplayModifierOptionEngineData> {}
    }

    /// <summary>
    /// Also used as the stride of GenerateInstanceId, so ids seeded from different local player ids
    /// fall into separate residue classes modulo 4.
    /// </summary>
    public const int MaxPlayers = 4;
    /// <summary>
    /// Backing field of the static Instance; assigned by Create and LoadGame and set to null by
    /// ClearAndReset.
    /// </summary>
    private static Game _game;

    /// <summary>
    /// Live modifier-to-option map; it is not serialized itself but flattened into the two asset id
    /// lists below by OnSaveGamePreSerialize and rebuilt from them by OnSaveGameDeserialized.
    /// </summary>
    private readonly Dictionary<GameplayModifierEngineData, GameplayModifierOptionEngineData> _activeGameplayModifiers = new Dictionary<GameplayModifierEngineData, GameplayModifierOptionEngineData>();
    /// <summary>
    /// True between StartGameplayState and CompleteGameplayState; AbortCurrentGameFlow reads it to
    /// decide whether the authority may force the current state to complete.
    /// </summary>
    private bool _currentGameplayStateProcessing;

    /// <summary>
    /// Next instance id to hand out; serialized so a loaded game continues the same sequence
    /// instead of restarting it.
    /// </summary>
    [JsonProperty]
    private int _genInstanceId;

    /// <summary>
    /// Parallel lists: index i of the option list holds the option chosen for the modifier at index
    /// i of the modifier list.
    /// </summary>
    [JsonProperty]
    private List<GameDatabaseAssetId> _serializedActiveGameplayModifiers;
    [JsonProperty]
    private List<GameDatabaseAssetId> _serializedActiveGameplayModifierOptions;
    /// <summary>
    /// Lookup of boolean option values indexed by (int)GameplayModifierBooleanType, kept in step
    /// with ActiveGameplayModifiers by SetupGameplayModifiers and ChangeGameplayOption, and
    /// serialized directly.
    /// </summary>
    [JsonProperty]
    private bool[] _boolGameplayModifierOptions;

    /// <summary>
    /// Owns the registrations made in InitGameplayMessageRegisters; ClearAndReset clears it so the
    /// handlers stop receiving messages.
    /// </summary>
    private MessageRegister _messageRegister = new MessageRegister();
    private PlayerAccoladesController _playerAccoladesController = new PlayerAccoladesController();

    [JsonProperty]
    public GameState State { get; private set; }
    [JsonProperty]
    public GameMode GameMode { get; private set; }
    [JsonProperty]
    public Random GameplayRandom { get; private set; }

    public GameConfig Config { get; private set; }
    public PrologueConfig PrologueConfig { get; private set; }
    public PlayerId MasterClientPlayerId { get; private set; }
    public PlayerId AuthorityPlayerId { get; private set; }

    /// <summary>
    /// CustomMultiplayer counts as multiplayer and CustomSingleplayer as singleplayer; Prologue is
    /// neither.
    /// </summary>
    public bool IsMultiplayer { get { return GameMode == GameMode.Multiplayer || GameMode == GameMode.CustomMultiplayer; } }
    public bool IsSingleplayer { get { return GameMode == GameMode.Singleplayer || GameMode == GameMode.CustomSingleplayer; } }
    public bool IsPrologue { get { return GameMode == GameMode.Prologue; } }

    public GameplayState GameplayState { get; private set; }
    public GameLoadState LoadState { get; private set; }

    public Dictionary<GameplayModifierEngineData, GameplayModifierOptionEngineData> ActiveGameplayModifiers { get { return _activeGameplayModifiers; } }

    /// <summary>
    /// Lazy iterator over the chosen options whose runtime type is T, yielded in dictionary order;
    /// changing ActiveGameplayModifiers while it is being enumerated makes Dictionary throw.
    /// </summary>
    public IEnumerable<T> GetActiveGameplayModifiersOfType<T>() where T : GameplayModifierOptionEngineData
    {
        foreach (GameplayModifierOptionEngineData optionAsset in ActiveGameplayModifiers.Values)
        {
            if (optionAsset is T)
            {
                yield return optionAsset as T;
            }
        }
    }

    /// <summary>
    /// Adds or replaces the option for the modifier through the indexer, so repeated calls for the
    /// same modifier keep only the latest option.
    /// </summary>
    public void ChangeGameplayOption(GameplayModifierEngineData gameplayModifier, GameplayModifierOptionEngineData option)
    {
        ActiveGameplayModifiers[gameplayModifier] = option;

        // Update direct access boolean options
        if (option is GameplayModifierBooleanEngineData boolOption)
        {
            // Keeps the direct-access boolean cache in step with the dictionary, so readers such
            // as QuickAITurnsEnabled see the new value without searching the dictionary.
            _boolGameplayModifierOptions[(int) boolOption.Type] = boolOption.Value;
        }
        
        // Broadcast only after both the dictionary and the boolean cache are updated, so listeners
        // read consistent state.
        Game.Message.GameplayOptionChanged.Send(gameplayModifier, option);
    }
    
    // Not to confuse with the actual CombatCardBurningEnabled Opt. This is just a flag to check whether we should be modifying any of the progression that takes place in Combat or Explore
    public bool ProgressionBlocked => GameMode == GameMode.Prologue || GameMode == GameMode.CustomSingleplayer || GameMode == GameMode.CustomMultiplayer;
    /// <summary>
    /// Plain public fields, not serialized; the constructor resets both to true, and Setup
    /// overrides them from PrologueConfig.SkipCardBurning.
    /// </summary>
    public bool CombatCardBurningEnabled = true;
    public bool PerilCardBurningEnabled = true;
    /// <summary>
    /// Reads the boolean cache, which stays null until SetupGameplayModifiers runs or a save
    /// containing it is deserialized.
    /// </summary>
    public bool QuickAITurnsEnabled => _boolGameplayModifierOptions[(int)GameplayModifierBooleanType.QuickAITurns];
    
    /// <summary>
    /// Only the [JsonProperty] managers are written to a save; MapManager, ExploreManager,
    /// TileEncounterManager and Combat are created fresh by the parameterless constructor.
    /// </summary>
    [JsonProperty]
    public PlayerManager PlayerManager { get; private set; }
    [JsonProperty]
    public CreatureManager CreatureManager { get; private set; }
    [JsonProperty]
    public TileManager TileManager { get; private set; }
    public MapManager MapManager { get; private set; }
    [JsonProperty]
    public TurnManager TurnManager { get; private set; }
    public ExploreManager ExploreManager { get; private set; }
    [JsonProperty]
    public QuestManager QuestManager { get; private set; }
    [JsonProperty]
    public KingsDeclarationManager KingsDecManager { get; private set; }
    [JsonProperty]
    public NPCManager NPCManager { get; private set; }
    public TileEncounterManager TileEncounterManager { get; private set; }
    public Combat Combat { get; private set; }
    [JsonProperty]
    public DeckManager DeckManager { get; private set; }

    public enum VictoryType
    {
        DefeatKing,
        BanishKing,
        Prestige,
        Rot
    }

    public VictoryType GameVictoryType { get; private set; }
    public PerilChallenge ActivePerilChallenge { get; set; }
    public IGameFlowTransaction ActiveGameFlowTransaction { get; set; }

    [JsonProperty]
    public List<PlayerId> PlayerPrestigeRanking { get; private set; }

    [JsonProperty]
    public NetworkGameSequenceManager NetworkGameSequenceManager { get; private set; }

    public bool LocalPlayerInPeril { get { return Instance.ActivePerilChallenge != null && Instance.ActivePerilChallenge.LocalPlayerInPeril; } }

    public bool LocalPlayerInEncounter { get { return Combat.LocalPlayerInCombat || LocalPlayerInPeril; } }

    /// <summary>
    /// Two turns per round, by integer division: TurnIndex 5 gives 5 / 2 = 2. NightIndex and
    /// DayIndex return the same value.
    /// </summary>
    public int RoundIndex
    {
        get
        {
            return UnityEngine.Mathf.Min(TurnManager.TurnIndex / 2);
        }
    }

    public int TurnIndex { get { return TurnManager.TurnIndex; } }

    public int NightIndex { get { return RoundIndex; } }

    public int DayIndex { get { return RoundIndex; } }

    /// <summary>
    /// Compares with the local player's id, so it needs PlayerManager.LocalPlayer to be available.
    /// </summary>
    public bool IsAuthority { get { return AuthorityPlayerId == LocalPlayer.Info.Id; } }

    public bool IsMasterClient { get { return MasterClientPlayerId == LocalPlayer.Info.Id; } }


    /// <summary>
    /// Used directly by the JSON deserializer, which is allowed to call this private constructor;
    /// it creates only the non-serialized managers, and the serialized ones are filled in from the
    /// save.
    /// </summary>
    private Game()
    {
        MapManager = new MapManager();
        Combat = new Combat();
        ExploreManager = new ExploreManager();
        TileEncounterManager = new TileEncounterManager();
        CombatCardBurningEnabled = true;
        PerilCardBurningEnabled = true;
    }

    /// <summary>
    /// Fresh-game path: it chains to the parameterless constructor for the non-serialized managers
    /// and then creates every serialized manager plus a new unseeded Random.
    /// </summary>
    private Game(GameMode gameMode) : this()
    {
        State = GameState.PreGame;
        LoadState = GameLoadState.Fresh;
        GameMode = gameMode;

        TurnManager = new TurnManager();
        PlayerManager = new PlayerManager();
        CreatureManager = new CreatureManager();
        TileManager = new TileManager();
        DeckManager = new DeckManager();
        QuestManager = new QuestManager();
        KingsDecManager = new KingsDeclarationManager();
        NPCManager = new NPCManager();
        PlayerPrestigeRanking = new List<PlayerId>();
        GameplayRandom = new Random();
        NetworkGameSequenceManager = new NetworkGameSequenceManager();
    }

    public PlayerQuestData LocalPlayerQuestData
    {
        get
        {
            return QuestManager.GetPlayerQuestData(LocalPlayer);
        }
    }

    // Creature Manager
    public List<Creature> Creatures { get { return CreatureManager.Creatures; } }
    public List<Hero> Heroes { get { return CreatureManager.Heroes; } }
    public List<NPC> NPCs { get { return CreatureManager.NPCs; } }
    public List<KingsGuard> KingsGuards { get { return CreatureManager.KingsGuards; } }
    public List<Bane> Banes { get { return CreatureManager.Banes; } }
    public King King { get { return CreatureManager.King; } }

    /// <summary>
    /// Starts the sequence at the local id plus 4; for example, a local id whose value is 1 makes
    /// successive GenerateInstanceId calls return 5, 9, 13.
    /// </summary>
    public void SeedInstanceIdGeneratorOnLocalPlayerId()
    {
        _genInstanceId = (int)LocalPlayer.Info.Id + MaxPlayers;
    }

    /// <summary>
    /// Returns the current value and then advances by MaxPlayers, so every id produced from one
    /// seed has the same remainder modulo 4.
    /// </summary>
    public InstanceId GenerateInstanceId()
    {
        InstanceId instanceId = (InstanceId) _genInstanceId;
        _genInstanceId += MaxPlayers;
        return instanceId;
    }

    // Player Manager
    public List<Player> Players { get { return PlayerManager.Players; } }
    public List<Player> PlayersInTurnOrder { get { return PlayerManager.GetPlayersInTurnOrder(); } }
    public LocalPlayer LocalPlayer { get { return PlayerManager.LocalPlayer; } }
    public IEnumerable<Player> HumanPlayers { get { return PlayerManager.HumanPlayers; } }
    public int HumanPlayerCount { get { return PlayerManager.HumanPlayerCount; } }
    public List<RemotePlayer> RemotePlayers { get { return PlayerManager.RemotePlayers; } }
    public List<AIPlayer> AIPlayers { get { return PlayerManager.AIPlayers; } }
    /// <summary>
    /// Stores only the player id; the getter looks the player up again each time, and assigning
    /// null stores PlayerId.Invalid.
    /// </summary>
    public Player Winner { get { return PlayerManager.GetPlayer(_winnerPlayerId); } private set { _winnerPlayerId = (value != null) ? value.Info.Id : PlayerId.Invalid; } }

    public Player PrestigeLeader
    {
        get
        {
            // The ranking list is ordered with the leader first; an empty list gives null.
            return PlayerPrestigeRanking.Count > 0 ? PlayerManager.GetPlayer(PlayerPrestigeRanking[0]) : null;
        }
    }

    /// <summary>
    /// By default the master client also becomes the authority; pass false to move the master
    /// client without touching authority.
    /// </summary>
    public void SetMasterClientPlayerId(PlayerId id, bool setAuthority = true)
    {
        Log.Trace(LogTag.NetworkGame, "Game.SetMasterClientPlayerId, newMasterClientPlayerId == {0}", id);
        MasterClientPlayerId = id;
        if (setAuthority)
        {
            SetAuthorityPlayerId(id);
        }
    }

    /// <summary>
    /// The previous id is captured before it is overwritten so AuthoritySwitched can report both
    /// the new and the old authority.
    /// </summary>
    public void SetAuthorityPlayerId(PlayerId id)
    {
        Log.Trace(LogTag.NetworkGame, "Game.SetAuthorityPlayerId setting authority player id to {0}", id);
        PlayerId previousAuthorityPlayerId = AuthorityPlayerId;
        AuthorityPlayerId = id;
        Game.Message.AuthoritySwitched.Send(AuthorityPlayerId, previousAuthorityPlayerId, LogTag.Gameplay);
    }

    private PlayerId _winnerPlayerId;

    /// <summary>
    /// Tears the game down and drops the static instance, after which HasInstance is false until
    /// Create or LoadGame runs again.
    /// </summary>
    public void ClearAndReset()
    {
        // A game still in Play is announced as ended early before its managers are cleared.
        if (State == GameState.Play)
        {
            Game.Message.EndEarly.Send(LogTag.Game);
        }

        // Message registrations are cleared first, so the managers' resets below do not reach this
        // game's handlers.
        _messageRegister.Clear();
        ActiveGameplayModifiers.Clear();
        DeckManager.Reset();
        QuestManager.Reset();
        KingsDecManager.Reset();
        NPCManager.Reset();
        ExploreManager.Reset();
        NetworkGameSequenceManager.Reset();
        TurnManager.Reset();
        Combat.Reset();
        PlayerManager.Reset();
        PlayerPrestigeRanking.Clear();
        CreatureManager.Reset();
        _game = null;
    }

    /// <summary>
    /// Runs for both new and loaded games: it registers every network event callback and then
    /// initializes the managers from gameConfig.
    /// </summary>
    public void Initialize(GameMode gameMode, GameConfig gameConfig, PrologueConfig prologueConfig)
    {
        Config = gameConfig;

        // network game event registration
        NetworkGameEvent<NetworkGameEvents.CompleteGameSetup>.RegisterCallback(OnCompleteGameSetup);
        NetworkGameEvent<NetworkGameEvents.SetupGame, TileInfo[], int>.RegisterCallback(OnSetupGame);
        NetworkGameEvent<NetworkGameEvents.StartGame>.RegisterCallback(OnStartGame);
        NetworkGameEvent<NetworkGameEvents.ContinueGame>.RegisterCallback(OnContinueGame);
        NetworkGameEvent<NetworkGameEvents.StartRound>.RegisterCallback(OnStartRound);
        NetworkGameEvent<NetworkGameEvents.SwitchAuthority, PlayerId>.RegisterCallback(OnSwitchAuthority);
        NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.RegisterCallback(OnChangePhaseBegin);
        NetworkGameEvent<NetworkGameEvents.ChangePhaseComplete, PhaseType>.RegisterCallback(OnChangePhaseComplete);
        NetworkGameEvent<NetworkGameEvents.StartNewPhase>.RegisterCallback(OnStartNewPhase);
        NetworkGameEvent<NetworkGameEvents.SpawnNightSpiritStone, Pos>.RegisterCallback(OnSpawnNightSpiritStone);
        NetworkGameEvent<NetworkGameEvents.AbortCurrentGameFlow>.RegisterCallback(AbortCurrentGameFlow);

        // Networked Spirit Stone spawning
        NetworkGameEvent<NetworkGameEvents.SpawnSpiritStone, Pos, InstanceId>.RegisterCallback(OnSpawnSpiritStone);

        // network events for peril
        NetworkGameEvent<NetworkGameEvents.PerilChallengeBuildDiceRollConfig>.RegisterCallback(OnPerilChallengeBuildDiceRollConfig);     
        NetworkGameEvent<NetworkGameEvents.PerilChallengeBurnCards>.RegisterCallback(OnPerilChallengeBurnCards);     
        NetworkGameEvent<NetworkGameEvents.PerilChallengeRollDice>.RegisterCallback(OnPerilChallengeRollDice);
        NetworkGameEvent<NetworkGameEvents.PerilChallengeVisualizeResolution>.RegisterCallback(OnPerilChallengeVisualizeResolution);
        NetworkGameEvent<NetworkGameEvents.PerilChallengeResolve, PerilChallengeResult>.RegisterCallback(OnPerilChallengeResolve);

        // network events for dice
        NetworkGameEvent<NetworkGameEvents.LaunchDice, InstanceId, Side, NetworkDiceLaunchInfo[]>.RegisterCallback(OnLaunchDice);
        NetworkGameEvent<NetworkGameEvents.ResolveDie, InstanceId, InstanceId, bool, DiceSymbol>.RegisterCallback(OnResolveDie);

        // Gameplay managers
        MapManager.Init(new Pos(gameConfig.NumXTiles, gameConfig.NumYTiles), gameConfig.TileConfigList, gameConfig.QuadrantPosListDictionary, gameConfig.PosAngleDictionary);
        TurnManager.Init();
        PlayerManager.Init();
        CreatureManager.Init(MapManager.HexGrid.NumHexes + 2);
        Combat.Init();
        DeckManager.Init();
        QuestManager.Init(gameConfig.QuestManagerConfig, gameConfig.SecretQuestEncounterConfig);
        ExploreManager.Init(gameConfig.ExploreTableList, gameConfig.ExploreOutcomeInfoList);
        NPCManager.Init();
        KingsDecManager.Init(gameConfig.KingsDeclarationList, gameConfig.KingMaxTier);
        TileEncounterManager.Init();

        // PrologueConfig is stored only for Prologue mode with a non-null config; otherwise it
        // keeps its previous value.
        if (gameMode == GameMode.Prologue && prologueConfig != null)
        {
            PrologueConfig = prologueConfig;
        }

        // Done last, once TurnManager and PlayerManager have been initialized above.
        InitGameplayMessageRegisters();
    }

    /// <summary>
    /// Registers the end-of-turn handler and the game flow listener on _messageRegister, then lets
    /// PlayerManager add its own registrations.
    /// </summary>
    public void InitGameplayMessageRegisters()
    {
        TurnManager.Message.TurnTakerEndTurn.Register(_messageRegister, OnTurnTakerEndTurn);
        GameFlowListener.Register(_messageRegister);

        PlayerManager.InitGameplayMessageRegisters();
    }

    /// <summary>
    /// The two arrays are paired by index: option i belongs to modifier i.
    /// </summary>
    public void SetupGameplayModifiers(GameplayModifierEngineData[] gameplayModifiers, GameplayModifierOptionEngineData[] gameplayModifierOptions)
    {
        Log.Assert(gameplayModifiers.Length == gameplayModifierOptions.Length);

        // Dictionary.Add throws if a modifier appears twice, or if modifiers were already present
        // from an earlier call without ClearAndReset.
        for (int i = 0; i < gameplayModifiers.Length; ++i)
        {
            GameplayModifierEngineData gameplayModifier = gameplayModifiers[i];
            GameplayModifierOptionEngineData gameplayModifierOption = gameplayModifierOptions[i];

            // Add to Active Gameplay Modifiers
            ActiveGameplayModifiers.Add(gameplayModifier, gameplayModifierOption);
        }
        
        // Parse through boolean options
        _boolGameplayModifierOptions = new bool[1];
        // The boolean cache is rebuilt from scratch on each call, after the dictionary has been
        // filled above.
        var boolGameplayModifiers = GetActiveGameplayModifiersOfType<GameplayModifierBooleanEngineData>();
        
        foreach (GameplayModifierBooleanEngineData boolGameplayModifier in boolGameplayModifiers)
        {
            _boolGameplayModifierOptions[(int)boolGameplayModifier.Type] = boolGameplayModifier.Value;
        }
    }

    /// <summary>
    /// Authority-only setup: it decides the map, decks, King's declarations and player placement,
    /// and sends each as a network event; the peers apply them in the On… handlers, ending with
    /// CompleteGameSetup.
    /// </summary>
    public void Setup(int mapRandomSeed)
    {
        TileInfo[] tileInfoArray=null;
        MapManager.Quadrant selectedQuadrant;

        // Prologue mode without a PrologueConfig takes the random-map path below.
        bool prologueConfigAvailable= IsPrologue && PrologueConfig != null;

        if (prologueConfigAvailable)
        {
            PerilCardBurningEnabled = !PrologueConfig.SkipCardBurning;
            CombatCardBurningEnabled = !PrologueConfig.SkipCardBurning;
            ProloguePlayerSetup localPlayerSetup=PrologueConfig.GetLocalPlayerSetup();
            //LocalPlayer is not yet fully initialised ,hence we can only use the Pregameconfig , thus we don't initialise the heroes for the prologue 
            LocalPlayer.PreGameConfig.ChosenHeroAssetId = localPlayerSetup.HeroAssetId;
            selectedQuadrant = localPlayerSetup.StartingQuadrant;
            foreach (ProloguePlayerSetup playerSetup in PrologueConfig.PlayerSetups)
            {
                // Only AI entries are handled in this loop; the local player's entry was applied
                // just above through its pre-game config.
                if (playerSetup.PlayerType != PlayerType.AI) continue;

                //find an empty playerId
                PlayerId emptyPlayerId = PlayerId.Invalid;
                // Enum values come back in ascending order, so the first PlayerId other than
                // Invalid with no registered player is picked; if every id is taken, emptyPlayerId
                // stays Invalid.
                PlayerId[] playerIds = Enum.GetValues<PlayerId>();

                foreach (PlayerId playerId in playerIds)
                {
                    if (playerId == PlayerId.Invalid) continue;
                    if (PlayerManager.GetPlayer(playerId) == null)
                    {
                        emptyPlayerId = playerId;
                        break;
                    }
                }

                // Inactive AI setups still run the id search above, but no player is created for
                // them.
                if (playerSetup.Activate)
                {
                    //Add ai-player  
                    AIPlayer aiPlayer = PlayerManager.InitAIPlayer(emptyPlayerId, EngineDataManager.Instance.GetAIConfig(playerSetup.HeroAssetId));
                    aiPlayer.PreGameConfig.ChosenHeroAssetId = playerSetup.HeroAssetId;
                    aiPlayer.AILevel = playerSetup.AILevel;
                }
            }

            // Only preset positions are filled; every other index in the array stays null. Each
            // preset tile gets a newly generated instance id.
            if (PrologueConfig.PresetTileInfoArray != null)
            {
                tileInfoArray = new TileInfo[MapManager.HexGrid.NumHexes + 1];
                foreach (TileInfo presetTileInfo in PrologueConfig.PresetTileInfoArray)
                {
                    int tileIndex = MapManager.HexGrid.PosToIndex(presetTileInfo.Pos);
                    tileInfoArray[tileIndex] = new TileInfo(presetTileInfo, GenerateInstanceId());
                }
            }
        }
        else
        {
            // Random.Next(0, 4) excludes the upper bound, so one of quadrants 0 to 3 is chosen.
            selectedQuadrant = (MapManager.Quadrant) GameplayRandom.Next(0, 4);
            tileInfoArray = MapManager.GenerateTiles();
        }

        // send map, cards and quest setup
        NetworkGameEvent<NetworkGameEvents.SetupGame, TileInfo[], int>.SendAsAuthority(tileInfoArray, mapRandomSeed);

        // send deck and excluded card info
        foreach (Deck deck in DeckManager.AllDecks)
        {
            CardNetworkInfo[] cardNetworkInfoArray = deck.GetDeckNetworkInfo();
            CardNetworkInfo[] excludedCardNetworkInfoArray = deck.GetExcludedCardNetworkInfo();
            NetworkGameEvent<NetworkGameEvents.SetupDeck, CardType, CardNetworkInfo[], CardNetworkInfo[]>.SendAsAuthority(deck.CardType, cardNetworkInfoArray, excludedCardNetworkInfoArray);             
        }

        // The King's declarations must be preselected before each tier's asset ids are read and
        // sent.
        KingsDecManager.PreselectKingsDecs();

        for (int i = 0; i < KingsDecManager.KingsDecTierCount; i++)
        {
            GameDatabaseAssetId[] preselectedDeclarationIdArray = KingsDecManager.GetPreselectedDeclarationAssetIdArray(i);
            NetworkGameEvent<NetworkGameEvents.SetupKingsDecTier, int, GameDatabaseAssetId[]>.SendAsAuthority(i, preselectedDeclarationIdArray);             
        }
        
        List<Player> sortedPlayers = Players;

        // Turn order is shuffled with GameplayRandom in multiplayer only; other modes keep the
        // order of Players.
        if (IsMultiplayer)
        {
            sortedPlayers.Shuffle(Game.Instance.GameplayRandom);
        }

        // Quadrants rotate from the selected one, so a start at 2 gives the players 2, 3, 0, 1 in
        // order.
        MapManager.Quadrant startingQuadrant=selectedQuadrant;
        // Send player info
        for (int i = 0; i < sortedPlayers.Count; ++i)
        {
            Player player = sortedPlayers[i];
            int priority = i;
            // In the prologue, each hero's setup overrides both the rotated quadrant and the
            // index-based priority.
            if (prologueConfigAvailable)
            {
                startingQuadrant=PrologueConfig.GetPlayerSetup(player.PreGameConfig.ChosenHeroAssetId).StartingQuadrant;
                priority=PrologueConfig.GetPlayerSetup(player.PreGameConfig.ChosenHeroAssetId).TurnPriority;
            }

            NetworkGameEvent<NetworkGameEvents.SetPlayerTurnPriority, PlayerId, int>.SendAsAuthority(player.Info.Id, priority);             
            NetworkGameEvent<NetworkGameEvents.SetupPlayerHero, PlayerId, InstanceId, MapManager.Quadrant>.SendAsAuthority(player.Info.Id, GenerateInstanceId(), startingQuadrant);

            // Wraps with modulo 4: quadrant 3 is followed by 0.
            startingQuadrant = (MapManager.Quadrant) (((int) startingQuadrant + 1) % 4);
        }

        NPCManager.SpawnKing();

        // A normal game always spawns the initial Kings Guards and deals starting cards, while the
        // prologue does so only where its config allows.
        if (!IsPrologue)
        {
            NPCManager.SpawnInitialKingsGuards();

            foreach (Player player in Players)
            {
                player.CardDrawEnabled = true;
                // Deal player starting cards
                DeckManager.DealStartCards(player);
            }

            King.PlaceStartPerils();
            King.PlacePalacePerils();
        }
        else if (PrologueConfig != null)
        {
            // Leaves ExploreManager.DisallowedOutcomes unchanged when the prologue lists none.
            if (PrologueConfig.DisallowedExploreOutcomes != null && PrologueConfig.DisallowedExploreOutcomes.Length > 0)
            {
                ExploreManager.DisallowedOutcomes = new List<ExploreOutcomeType>(PrologueConfig.DisallowedExploreOutcomes);
            }

            if (PrologueConfig.SpawnInitialKingsGuards)
            {
                NPCManager.SpawnInitialKingsGuards();
            }

            foreach (PrologueCreatureSetup creatureSetup in PrologueConfig.CreatureSetups)
            {
                // Only non-hero entries whose NPC asset matches the Kings Guard config spawn a
                // guard here; other creature setups are not handled in this loop.
                if (!creatureSetup.IsHero && creatureSetup.NPCId == NPCManager.KingsGuardCreatureConfig.AssetId)
                {
                    NetworkGameEvent<NetworkGameEvents.SpawnKingsGuard, InstanceId, Pos, PatrolType, int, bool>.SendAsAuthority(GenerateInstanceId(), creatureSetup.StartingPos, creatureSetup.KingsGuardStartingPatrolType, 0, false);
                }
            }

            foreach (Player player in Players)
            {
                player.CardDrawEnabled = PrologueConfig.CardDrawEnabled;
            }
        }

        // Sent last, so every peer has already handled the map, deck, declaration and player
        // events before its OnCompleteGameSetup runs.
        NetworkGameEvent<NetworkGameEvents.CompleteGameSetup>.SendAsAuthority();
    }

    /// <summary>
    /// Runs on every peer for the authority's SetupGame event; tiles must be set up before
    /// NPCManager derives its counts from TileManager.
    /// </summary>
    private void OnSetupGame(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, TileInfo[] tileInfoArray, int mapRandomSeed)
    {
        Log.Trace(LogTag.Gameplay);
        Log.Trace(LogTag.Gameplay, "--- Setup Game --------------------------------------------------------------------------------------------------------");
        Log.Trace(LogTag.Gameplay);

        TurnManager.Setup();
        TileManager.SetupTiles(tileInfoArray, mapRandomSeed);
        NPCManager.Setup();
        NPCManager.CalculateInfoFromTileManager();

        if (IsPrologue)
        {
            NPCManager.WorldKingsGuardCount = PrologueConfig.StartWorldKingsGuardCount;
            NPCManager.PalaceKingsGuardCount = PrologueConfig.StartPalaceKingsGuardCount;
            NPCManager.BanesPerNight = PrologueConfig.StartBanesPerNight;

            if (PrologueConfig.AllowAllCards)
            {
                DeckManager.Setup(Config.CardList, Config.PalacePerilCardList, true);
            }
            else
            {
                DeckManager.Setup(PrologueConfig.CardList, Config.PalacePerilCardList, false);
            }
        }
        else
        {
            // Half the settlements, rounded down by integer division: 7 settlement tiles give 3
            // world Kings Guards.
            NPCManager.WorldKingsGuardCount = TileManager.TilesByType[TileType.Settlement].Count / 2;
            DeckManager.Setup(Config.CardList, Config.PalacePerilCardList, true);
            NPCManager.PalaceKingsGuardCount = 1;
        }

        // All setup here is synchronous, so the transaction is completed before returning.
        networkEventProcessedTransaction.AcceptAndComplete();
    }

    private void OnCompleteGameSetup(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        QuestManager.SetupQuestData(Config.QuestList);

        // Only the authority generates the initial rumours; the other peers only set up quest data
        // here.
        if (IsAuthority)
        {
            QuestManager.GenerateInitialRumours();
        }

        PlayerManager.CompleteSetup();

        // Marks SetupComplete only after quest and player setup have finished on this peer.
        State = GameState.SetupComplete;

        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// Sets Play locally at once; the StartGame event sets it again on every peer, including the
    /// authority.
    /// </summary>
    public void Start()
    {
        Log.Trace(LogTag.Game, "Start game  {0}", TurnManager);

        State = GameState.Play;

        if (IsAuthority)
        {
            NetworkGameEvent<NetworkGameEvents.StartGame>.SendAsAuthority();
        }
    }

    /// <summary>
    /// The authority registers its ChangePhaseBegin follow-up before Start is broadcast, so it runs
    /// whenever a listener completes the transaction.
    /// </summary>
    private void OnStartGame(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        State = GameState.Play;
        PlayerManager.SetupInitialPlayerPrestigePositions();

        if (IsAuthority)
        {
            networkEventProcessedTransaction.InsertCompleteAction(() => {
                NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
            });
        }

        Log.Trace(LogTag.Gameplay);
        Log.Trace(LogTag.Gameplay, "--- Start Game --------------------------------------------------------------------------------------------------------");
        Log.Trace(LogTag.Gameplay);

        Game.Message.Start.Send(networkEventProcessedTransaction, LogTag.Game);

        // If no listener accepted the transaction during Send, it is accepted and completed here
        // so the event still finishes.
        if (!networkEventProcessedTransaction.Accepted)
        {
            networkEventProcessedTransaction.AcceptAndComplete();
        }
    }

    /// <summary>
    /// Resumes directly into a turn: ContinueGame followed by StartTurn, without running the
    /// phase-change sequence.
    /// </summary>
    public void Continue()
    {
        if (IsAuthority)
        {
            NetworkGameEvent<NetworkGameEvents.ContinueGame>.SendAsAuthority();
            NetworkGameEvent<NetworkGameEvents.StartTurn>.SendAsAuthority();
        }
    }

    /// <summary>
    /// Same accept fallback as OnStartGame: if no Continue listener took the transaction, it is
    /// completed here.
    /// </summary>
    private void OnContinueGame(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        Game.Message.Continue.Send(networkEventProcessedTransaction);

        if (!networkEventProcessedTransaction.Accepted)
        {
            networkEventProcessedTransaction.AcceptAndComplete();
        }
    }

    /// <summary>
    /// Local-only start with no network event; the prestige race is set up only when the prologue
    /// asks for it.
    /// </summary>
    public void StartPrologue()
    {
        State = GameState.Play;
        if (PrologueConfig.StartPrestigeRace)
        {
            PlayerManager.SetupInitialPlayerPrestigePositions();
        }
        Game.Message.StartPrologue.Send(PrologueConfig.PrologueAct, LogTag.Gameplay);
    }

    public void EndPrologue()
    {
        State = GameState.End;
        Game.Message.EndPrologue.Send(PrologueConfig.PrologueAct, LogTag.Gameplay);
    }

    /// <summary>
    /// First step of the phase-change chain. TurnManager gets a separate transaction whose
    /// completion finishes the ChangePhaseBeginning state, while the network transaction is
    /// completed at once.
    /// </summary>
    private void OnChangePhaseBegin(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        Action processChangePhaseBegin = ()=>{ CompleteGameplayState(GameplayState.ChangePhaseBeginning); };
        StartGameplayState(GameplayState.ChangePhaseBeginning);
        SimpleTransaction transaction=SimpleTransaction.Create(processChangePhaseBegin);
        TurnManager.PrepareToChangePhase(transaction);
        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// The network transaction itself is handed to TurnManager, and its completion action finishes
    /// the ChangePhaseCompleting state.
    /// </summary>
    private void OnChangePhaseComplete(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PhaseType newPhase)
    {
        Action processChangePhaseComplete = ()=>{ CompleteGameplayState(GameplayState.ChangePhaseCompleting); };
        StartGameplayState(GameplayState.ChangePhaseCompleting);
        networkEventProcessedTransaction.InsertCompleteAction(processChangePhaseComplete);
        TurnManager.CompletePhaseChange(networkEventProcessedTransaction);
    }

    /// <summary>
    /// The completion action is inserted before TurnManager runs, so it is in place even if
    /// StartNewPhase completes the transaction synchronously.
    /// </summary>
    private void OnStartNewPhase(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        Action processStartingNewPhase = ()=>{ CompleteGameplayState(GameplayState.StartingNewPhase); };

        StartGameplayState(GameplayState.StartingNewPhase);
        networkEventProcessedTransaction.InsertCompleteAction(processStartingNewPhase);
        TurnManager.StartNewPhase(networkEventProcessedTransaction);
    }

    /// <summary>
    /// The turn list is refreshed before it is logged and before StartRound listeners run.
    /// </summary>
    private void OnStartRound(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        TurnManager.UpdateTurnList();

        Log.Trace(LogTag.Gameplay);
        Log.Trace(LogTag.Gameplay, "--- Start Round --------------------------------------------------------------------------------------------------------");
        TurnManager.LogTurnList();
        Log.Trace(LogTag.Gameplay);

        // Finishing StartingRound makes the authority send StartTurn from CompleteGameplayState.
        networkEventProcessedTransaction.InsertCompleteAction(() => {
            CompleteGameplayState(GameplayState.StartingRound);
        });

        StartGameplayState(GameplayState.StartingRound);

        Game.Message.StartRound.Send(networkEventProcessedTransaction, LogTag.Gameplay);

        if (!networkEventProcessedTransaction.Accepted)
        {
            networkEventProcessedTransaction.AcceptAndComplete();
        }
    }

    /// <summary>
    /// Every peer applies the authority change and completes the event immediately.
    /// </summary>
    private void OnSwitchAuthority(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PlayerId newAuthorityPlayerId)
    {
        SetAuthorityPlayerId(newAuthorityPlayerId);
        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// Not used in the prologue. After the King ends a night turn, it may choose a charged stone
    /// circle for a night spirit stone.
    /// </summary>
    private void OnTurnTakerEndTurn(ITurnTaker turnTaker)
    {
        if (IsPrologue) return;

        // check if King is the turn taker
        if (turnTaker is King && TurnManager.CurrentPhase == PhaseType.Night && TurnManager.CurrentPhase == PhaseType.Night)
        {
            List<Tile> stoneCircleTiles = TileManager.TilesByType[TileType.StoneCircle];
            List<Tile> eligibleChargedStoneCircleTiles = new List<Tile>();
            
            foreach (Tile stoneCircleTile in stoneCircleTiles)
            {
                // If any stone circle already holds a spirit stone, nothing is spawned this night.
                if (stoneCircleTile.StoneCircleHasSpiritStone())
                {
                    return;
                }
                
                // Circles with no charge, and circles that hold a secret quest, are never
                // candidates.
                if (!stoneCircleTile.StoneCircleHasCharge() || QuestManager.CheckTileForSecretQuest(stoneCircleTile) != null) continue;

                eligibleChargedStoneCircleTiles.Add(stoneCircleTile);
            }

            if (eligibleChargedStoneCircleTiles.Count > 0)
            {
                Tile chargedStoneCircleTile = eligibleChargedStoneCircleTiles.Random(GameplayRandom);
                
                // Every peer draws from GameplayRandom here, but only the authority sends the
                // spawn event.
                if (IsAuthority)
                {
                    NetworkGameEvent<NetworkGameEvents.SpawnNightSpiritStone, Pos>.SendAsAuthority(chargedStoneCircleTile.MapPos);
                }
            }
        }
    }

    /// <summary>
    /// Completion of the transaction is left to the SpawnNightSpiritStone listeners.
    /// </summary>
    private void OnSpawnNightSpiritStone(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, Pos stoneCirclePos)
    {
        Tile stoneCircle = TileManager.GetTile(stoneCirclePos);

        Game.Message.SpawnNightSpiritStone.Send(stoneCircle, networkEventProcessedTransaction, LogTag.Gameplay);
    }
    
    /// <summary>
    /// The tile must accept the transaction during SpawnSpiritStone; the assert checks this right
    /// after the call.
    /// </summary>
    private void OnSpawnSpiritStone(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, Pos stoneCirclePos, InstanceId spawningCreatureInstanceId)
    {
        Tile stoneCircle = TileManager.GetTile(stoneCirclePos);
        Creature spawningCreature = CreatureManager.GetCreatureByInstanceId(spawningCreatureInstanceId);
        
        stoneCircle.SpawnSpiritStone(spawningCreature, networkEventProcessedTransaction);
        Log.Assert(networkEventProcessedTransaction.Accepted);
    }

    /// <summary>
    /// BuildDiceRollConfig, VisualizeResolution and Resolve pass the transaction on to the active
    /// challenge and leave its completion to that challenge; BurnCards and RollDice complete it
    /// themselves.
    /// </summary>
    private void OnPerilChallengeBuildDiceRollConfig(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        if (ActivePerilChallenge != null)
        {
            ActivePerilChallenge.BuildDiceRollConfig(networkEventProcessedTransaction);
        }
    }

    /// <summary>
    /// Card burning is only started here, and the event is completed immediately whether or not a
    /// challenge is active.
    /// </summary>
    private void OnPerilChallengeBurnCards(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        if (ActivePerilChallenge != null)
        {
            ActivePerilChallenge.StartCardBurning();
        }

        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// Dice are rolled on the active challenge, if there is one, and the event is completed right
    /// away.
    /// </summary>
    private void OnPerilChallengeRollDice(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        if (ActivePerilChallenge != null)
        {
            ActivePerilChallenge.RollDice();
        }

        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// The challenge receives the transaction, so it is completed when the visualization finishes.
    /// </summary>
    private void OnPerilChallengeVisualizeResolution(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        if (ActivePerilChallenge != null)
        {
            ActivePerilChallenge.VisualizeResolution(networkEventProcessedTransaction);
        }
    }
    
    /// <summary>
    /// The authority's result is applied on every peer through the active challenge.
    /// </summary>
    private void OnPerilChallengeResolve(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PerilChallengeResult result)
    {
        if (ActivePerilChallenge != null)
        {
            ActivePerilChallenge.OnResolve(networkEventProcessedTransaction, result);
        }
    }

    /// <summary>
    /// The transaction is passed on with the message, so completing it is left to the dice
    /// listeners.
    /// </summary>
    private void OnLaunchDice(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId creatureInstanceId, Side originalSide, NetworkDiceLaunchInfo[] list)
    {
        Game.Message.NetworkLaunchDice.Send(networkGameEvent, networkEventProcessedTransaction, creatureInstanceId, originalSide, list, LogTag.Dice);
    }

    /// <summary>
    /// Finds the creature by its instance id and lets it resolve the die with the transaction.
    /// </summary>
    private void OnResolveDie(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, InstanceId creatureInstanceId, InstanceId dieInstanceId, bool rolled, DiceSymbol dieSymbol)
    {
        Creature creature = CreatureManager.GetCreatureByInstanceId(creatureInstanceId);
        Log.Trace(LogTag.NetworkGame, "OnResolveDie called. Creature Network ID: {0}, Die Network ID: {1}, Symbol: {2}", creatureInstanceId, dieInstanceId, dieSymbol);
        creature.ResolveDie(dieInstanceId, rolled, dieSymbol, networkEventProcessedTransaction);
    }
    
    /// <summary>
    /// Aborts all active tile encounters and the active game flow transaction, then lets the
    /// authority move on from the current gameplay state.
    /// </summary>
    private void AbortCurrentGameFlow(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
    {
        Log.Trace(LogTag.Gameplay, "Game.AbortCurrentGameFlow: aborting transaction: {0}", ActiveGameFlowTransaction);

        // A copy is iterated, so the loop is unaffected if aborting an encounter changes
        // ActiveTileEncounterList.
        List<TileEncounter> tileEncounterList = new List<TileEncounter>(TileEncounterManager.ActiveTileEncounterList);

        foreach (TileEncounter tileEncounter in tileEncounterList)
        {
            tileEncounter.AbortEncounterIfAuthority();
        }

        if (ActiveGameFlowTransaction != null)
        {
            ActiveGameFlowTransaction.Abort();
        }
        
        // Special case - they may not be a ActiveGameFlowTransaction, and so we might be in the middle of some state processing
        // In this case, without aborting the current gameplay state, then the game will hang at the currently state as it waiting on a event to complete which will not complete because we've aborted that state's event.
        //
        // So here, if we aren't currently processing a gameplay state, then we can safely skip to the next game state.
        if (IsAuthority && !_currentGameplayStateProcessing)
        {
            // Passes the current state, so its normal follow-up event is sent as if the state had
            // finished.
            CompleteGameplayState(GameplayState);
        }
        
        networkEventProcessedTransaction.AcceptAndComplete();
    }

    /// <summary>
    /// Every state started here must later be finished by CompleteGameplayState with the same
    /// value, or the chain of authority events stops.
    /// </summary>
    public void StartGameplayState(GameplayState state)
    {
        Log.Trace(LogTag.Gameplay, "Starting Gameplay State: {0}", state);

        GameplayState = state;
        _currentGameplayStateProcessing = true;
    }

    /// <summary>
    /// Ends a gameplay state on every peer. Only the authority clears GameplayState and sends the
    /// next event, based on the state passed in rather than the stored one.
    /// </summary>
    public void CompleteGameplayState(GameplayState state)
    {
        Log.Trace(LogTag.Gameplay, "Completing Gameplay State: {0} {1} (CurrentGameplayStateProcessing == {2})", state, IsAuthority ? "as Authority" : "as Client", _currentGameplayStateProcessing);
        // A mismatch only logs a warning; processing continues with the passed state.
        Log.CheckWarn(state == GameplayState, "Trying to complete state {0}, but current state is {1}", state, GameplayState);
        
        _currentGameplayStateProcessing = false;
        
        if (IsAuthority)
        {
            // Clients keep their last GameplayState value; only the authority resets it to None.
            GameplayState = GameplayState.None;

            // The chain runs ChangePhaseBeginning, then ChangePhaseCompleting, StartingNewPhase
            // and StartingRound, which ends in StartTurn. After ActivatingTurnTaker, it either
            // starts a new phase change or another turn.
            switch (state)
            {
                case GameplayState.ChangePhaseBeginning:
                    NetworkGameEvent<NetworkGameEvents.ChangePhaseComplete, PhaseType>.SendAsAuthority(TurnManager.CurrentPhase);
                    break;
                case GameplayState.ChangePhaseCompleting:
                    NetworkGameEvent<NetworkGameEvents.StartNewPhase>.SendAsAuthority();
                    break;
                case GameplayState.StartingNewPhase:
                    // Once the game has ended, no further round starts after a new phase.
                    if (State != GameState.End)
                    {
                        // Kings Guards spawn at the start of each Day phase except the first, when
                        // TurnIndex is still 0.
                        if (TurnManager.CurrentPhase == PhaseType.Day && TurnIndex > 0)
                        {
                            NPCManager.SpawnKingsGuards();
                        }

                        NetworkGameEvent<NetworkGameEvents.StartRound>.SendAsAuthority();
                    }
                    break;
                case GameplayState.StartingRound:
                    NetworkGameEvent<NetworkGameEvents.StartTurn>.SendAsAuthority();
                    break;
                case GameplayState.EndingTurn:
                    NetworkGameEvent<NetworkGameEvents.TurnListMoveNext>.SendAsAuthority();
                    break;
                case GameplayState.ActivatingTurnTaker:
                    if(TurnManager.PhaseChangeRequired)
                        NetworkGameEvent<NetworkGameEvents.ChangePhaseBegin>.SendAsAuthority();
                    else
                        NetworkGameEvent<NetworkGameEvents.StartTurn>.SendAsAuthority();
                    break;
            }
        }
    }

    /// <summary>
    /// Ends the game, works out the victory type and winner, then records post-game results for
    /// each player.
    /// </summary>
    public void End()
    {
        Log.Trace(LogTag.Game, "End game  {0}", TurnManager);

        State = GameState.End;
        TurnManager.Enabled = false;

        King king = CreatureManager.King;

        // The King's killer is checked first, then a spirit stone banishment, and finally
        // prestige.
        if (king != null)
        {
            Creature mostRecentCombatant = king.CreatureStats.Killer;
            if (mostRecentCombatant != null)
            {
                bool wasKillSourceCombat = king.CreatureStats.HealthChangeSource == CreatureHealthChangeSource.Combat;
                bool didCombatantWin = mostRecentCombatant.LastCombatResult != CombatResult.Result.Defeat && mostRecentCombatant.LastCombatResult != CombatResult.Result.BothDead;

                // A killer that was not a combat kill always counts. A combat kill counts only if
                // the combatant neither lost nor died with the King.
                if (!wasKillSourceCombat || didCombatantWin)
                {
                    GameVictoryType = VictoryType.DefeatKing;

                    // Find the player for the winner
                    foreach (Player player in Players)
                    {
                        if (player.Hero == mostRecentCombatant)
                        {
                            Winner = player;
                        }
                    }

                    // A combat win by a hero with more Rot than the King turns the victory into
                    // Rot; for example, hero Rot 5 against King Rot 3 gives Rot.
                    if (wasKillSourceCombat && Winner != null && Winner.Creature.CreatureStats.Rot > king.CreatureStats.Rot)
                    {
                        GameVictoryType = VictoryType.Rot;
                    }
                }
            }
            else if (king.SpiritStoneKillerInstanceId != InstanceId.Invalid)
            {
                GameVictoryType = VictoryType.BanishKing;

                // Find the player that placed the spirit stone
                foreach (Player player in Players)
                {
                    if (player.Hero.InstanceId == king.SpiritStoneKillerInstanceId)
                    {
                        Winner = player;
                    }
                }
            }
        }

        // Any path that found no winning player, including a game with no King, falls back to the
        // prestige leader, which is null if the ranking is empty.
        if (Winner == null)
        {
            GameVictoryType = VictoryType.Prestige;
            Winner = PrestigeLeader;
        }

        // Accolades are configured before the post-game results are recorded for each player.
        _playerAccoladesController.ConfigurePlayerAccolades(Players);
        
        foreach (Player player in Players)
        {
            player.GameplayRecord.ConfigurePostGameResults(Winner == player, GameVictoryType);
        }
        
        Game.Message.End.Send(LogTag.Game);
    }

    /// <summary>
    /// Must run before serialization. The modifier dictionary, keyed by engine data objects, is
    /// turned into two parallel lists of asset ids, and each manager gets its own pre-save hook.
    /// </summary>
    public void OnSaveGamePreSerialize()
    {
        _serializedActiveGameplayModifiers = new List<GameDatabaseAssetId>();
        _serializedActiveGameplayModifierOptions = new List<GameDatabaseAssetId>();
        foreach (KeyValuePair<GameplayModifierEngineData,GameplayModifierOptionEngineData> item in ActiveGameplayModifiers)
        {
            _serializedActiveGameplayModifiers.Add(item.Key.AssetId);
            _serializedActiveGameplayModifierOptions.Add(item.Value.AssetId);
        }
        
        DeckManager.OnSaveGamePreSerialize();
        TileManager.OnSaveGamePreSerialize();
        PlayerManager.OnSaveGamePreSerialize();
        NPCManager.OnSaveGamePreSerialize();
        CreatureManager.OnSaveGamePreSerialize();
        QuestManager.OnSaveGamePreSerialize();
        KingsDecManager.OnSaveGamePreSerialize();
    }

    /// <summary>
    /// Rebuilds the modifier dictionary by index from the two asset id lists, then runs each
    /// manager's post-load hook. It is skipped if either list is missing.
    /// </summary>
    public void OnSaveGameDeserialized()
    {
        if (_serializedActiveGameplayModifiers != null && _serializedActiveGameplayModifierOptions != null)
        {
            for (int i = 0; i < _serializedActiveGameplayModifiers.Count; ++i)
            {
                GameplayModifierEngineData gameplayModifierEngineData = EngineDataManager.Instance.GetGameplayModifier(_serializedActiveGameplayModifiers[i]);
                GameplayModifierOptionEngineData gameplayModifierOptionEngineData = EngineDataManager.Instance.GetGameplayModifierOption(_serializedActiveGameplayModifierOptions[i]);
                // Adds to whatever the dictionary already holds, so it expects an empty
                // dictionary, as a freshly deserialized game has.
                ActiveGameplayModifiers.Add(gameplayModifierEngineData, gameplayModifierOptionEngineData);
            }
        }

        DeckManager.OnSaveGameDeserialized();
        TileManager.OnSaveGameDeserialized();
        PlayerManager.OnSaveGameDeserialized();
        NPCManager.OnSaveGameDeserialized();
        CreatureManager.OnSaveGameDeserialized();
        QuestManager.OnSaveGameDeserialized();
        KingsDecManager.OnSaveGameDeserialized();
    }

    public static Game Instance { get { return _game; } }
    public static bool HasInstance { get { return _game != null; } }

    /// <summary>
    /// Replaces any existing instance; the constructor and Initialize run in that order, before the
    /// game is returned.
    /// </summary>
    public static Game Create(GameMode gameMode, GameConfig gameConfig, PrologueConfig prologueConfig)
    {
        _game = new Game(gameMode); 
        _game.Initialize(gameMode, gameConfig, prologueConfig);
        return _game;
    }

    /// <summary>
    /// Shared by save and load, so both use the same contract resolver and settings.
    /// </summary>
    public static JsonSerializer CreateJsonSerializer()
    {
        JsonSerializer result=new JsonSerializer();
        result.ContractResolver=new SaveGameContractResolver();
        // Auto writes a type name only where the runtime type differs from the declared type, so
        // subclasses are restored correctly.
        result.TypeNameHandling = TypeNameHandling.Auto;
        // Lets the deserializer use Game's private parameterless constructor.
        result.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
        // Replaces objects that the constructor created rather than populating them.
        result.ObjectCreationHandling = ObjectCreationHandling.Replace;
        return result;
    }

    /// <summary>
    /// Saves the static instance into memoryStream as BSON or indented JSON. Neither writer is
    /// disposed, so the stream stays open for the caller.
    /// </summary>
    public static void SaveGameToMemoryStream(MemoryStream memoryStream, bool binary)
    {
        // Flattens the modifier dictionary and runs the managers' pre-save hooks before any JSON
        // is written.
        Instance.OnSaveGamePreSerialize();
        Log.Trace("Game.SaveGame");

        JsonSerializer serializer = CreateJsonSerializer();

        if (binary)
        {
            BsonWriter bsonWriter = new BsonWriter(memoryStream);

            serializer.Serialize(bsonWriter, Instance);
        }
        else
        {
            StreamWriter streamWriter = new StreamWriter(memoryStream);

            JsonTextWriter jsonTextWriter = new JsonTextWriter(streamWriter);
            jsonTextWriter.Formatting = Formatting.Indented;

            serializer.Serialize(jsonTextWriter, Instance);

            // Pushes the StreamWriter's buffered text into memoryStream; without it the stream
            // could be left incomplete.
            streamWriter.Flush();
        }
    }

    /// <summary>
    /// Reads from memoryStream's current position, so a stream that was just written must be
    /// rewound first. The result replaces the static instance.
    /// </summary>
    public static Game LoadGame(GameMode gameMode, GameConfig gameConfig, PrologueConfig prologueConfig, MemoryStream memoryStream, bool binary)
    {
        Log.Trace("Game.LoadGame");

        JsonSerializer serializer = CreateJsonSerializer();

        if (binary)
        {
            BsonReader bsonReader = new BsonReader(memoryStream);
            _game = serializer.Deserialize<Game>(bsonReader);
        }
        else
        {
            StreamReader streamReader = new StreamReader(memoryStream);
            JsonTextReader jsonTextReader = new JsonTextReader(streamReader);
            _game = serializer.Deserialize<Game>(jsonTextReader);
        }

        // LoadState stays Loading while Initialize and the restore hooks run, and becomes Loaded
        // afterwards.
        _game.LoadState = GameLoadState.Loading;
        // The deserialized game has no registered network callbacks and no initialized managers
        // until this call, which also reloads configuration that is not saved.
        _game.Initialize(gameMode, gameConfig, prologueConfig);
        // Restores the modifiers and runs the managers' post-load hooks after Initialize has set
        // the managers up.
        _game.OnSaveGameDeserialized();
        _game.LoadState = GameLoadState.Loaded;

        return _game;
    }

}
}
