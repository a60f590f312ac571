using System.Collections.Generic;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>The rules data of a game: board, decks, quests, the King's declarations and the creatures.</summary>
	public class GameConfig : EngineData
	{
		public int NumXTiles;
		public int NumYTiles;
		public List<TileConfig> TileConfigList = new List<TileConfig>();
		public Dictionary<MapManager.Quadrant, List<Pos>> QuadrantPosListDictionary = new Dictionary<MapManager.Quadrant, List<Pos>>();
		/// <summary>The angle a hero faces on a starting position, by position.</summary>
		public Dictionary<Pos, float> PosAngleDictionary = new Dictionary<Pos, float>();

		public QuestManagerConfig QuestManagerConfig = new QuestManagerConfig();
		public SecretQuestEncounterConfig SecretQuestEncounterConfig = new SecretQuestEncounterConfig();
		public List<QuestInfo> QuestList = new List<QuestInfo>();
		public List<ExploreTable> ExploreTableList = new List<ExploreTable>();
		public List<ExploreOutcomeInfo> ExploreOutcomeInfoList = new List<ExploreOutcomeInfo>();

		public List<KingsDeclarationInfo> KingsDeclarationList = new List<KingsDeclarationInfo>();
		public int KingMaxTier;

		/// <summary>One entry a card in play; an id may stand more than once.</summary>
		public List<GameDatabaseAssetId> CardList = new List<GameDatabaseAssetId>();
		public List<GameDatabaseAssetId> PalacePerilCardList = new List<GameDatabaseAssetId>();
		/// <summary>The deck of each card a player is dealt at the start.</summary>
		public List<CardType> StartingHand = new List<CardType>();
		public int StartPerilCount;

		public int InfectedRot;
		public int CorruptedRot;

		public CreatureConfig KingCreatureConfig;
		public CreatureConfig KingsGuardCreatureConfig;
		public CreatureConfig BaneCreatureConfig;
		public List<AIConfig> AIConfigs = new List<AIConfig>();
		public List<SpecialStatusConfig> SpecialStatusConfigs = new List<SpecialStatusConfig>();
		public List<LoadoutItem> LoadoutItems = new List<LoadoutItem>();
		public List<GameplayModifierEngineData> GameplayModifiers = new List<GameplayModifierEngineData>();
		public List<GameplayModifierBooleanEngineData> GameplayModifierBooleanOptions = new List<GameplayModifierBooleanEngineData>();
		/// <summary>Options the engine does not read itself (house rules the game only records).</summary>
		public List<GameplayModifierOptionEngineData> GameplayModifierOptions = new List<GameplayModifierOptionEngineData>();
		public List<GameplayModifierTimersEngineData> GameplayModifierTimersOptions = new List<GameplayModifierTimersEngineData>();
	}

	/// <summary>Tiles of one type on the board: at the given positions, then Count more at random.</summary>
	public class TileConfig
	{
		public TileType Type;
		public List<Pos> Positions = new List<Pos>();
		public int Count;
	}

	/// <summary>The preset game of a prologue (tutorial) act.</summary>
	public class PrologueConfig : EngineData
	{
		public PrologueAct PrologueAct;
		public PhaseType StartCurrentPhase;
		public PhaseType StartNextPhase;
		public CircadianPeriod StartCircadianPeriod;
		public int StartPhaseCount;
		public bool SkipCardBurning;
		public bool SpawnInitialKingsGuards;
		public bool CardDrawEnabled;
		public bool AllowAllCards;
		public bool StartPrestigeRace;
		public int StartWorldKingsGuardCount;
		public int StartPalaceKingsGuardCount;
		public int StartBanesPerNight;
		public List<GameDatabaseAssetId> CardList = new List<GameDatabaseAssetId>();
		public List<ProloguePlayerSetup> PlayerSetups = new List<ProloguePlayerSetup>();
		public List<PrologueCreatureSetup> CreatureSetups = new List<PrologueCreatureSetup>();
		public TileInfo[] PresetTileInfoArray;
		public ExploreOutcomeType[] DisallowedExploreOutcomes;

		public ProloguePlayerSetup GetLocalPlayerSetup()
		{
			return PlayerSetups.Find(s => s.PlayerType == PlayerType.Local);
		}

		public ProloguePlayerSetup GetPlayerSetup(GameDatabaseAssetId heroAssetId)
		{
			return PlayerSetups.Find(s => s.HeroAssetId == heroAssetId);
		}
	}

	public class ProloguePlayerSetup
	{
		public GameDatabaseAssetId HeroAssetId;
		public MapManager.Quadrant StartingQuadrant;
		public PlayerType PlayerType;
		public bool Activate;
		public AILevel AILevel;
		public int TurnPriority;
	}

	public class PrologueCreatureSetup
	{
		public bool IsHero;
		public GameDatabaseAssetId NPCId;
		public Pos StartingPos;
		public PatrolType KingsGuardStartingPatrolType;
	}

	public class QuestManagerConfig
	{
		/// <summary>How many tiles each player's first rumour may lie from the player's hero, at most.</summary>
		public int RumourMaxDistance = 3;
	}

	public class SecretQuestEncounterConfig
	{
		public List<Pos> SecretQuestPositions = new List<Pos>();
	}

	public class QuestInfo : EngineData
	{
		public TileType TargetTileType;
		public int PrestigeReward;
	}

	public class ExploreTable
	{
		public TileType TileType;
		public List<ExploreOutcomeType> Outcomes = new List<ExploreOutcomeType>();
	}

	public class ExploreOutcomeInfo
	{
		public ExploreOutcomeType Type;
		public int Weight;
	}

	/// <summary>How the AI plays a hero.</summary>
	public class AIConfig : EngineData
	{
		public GameDatabaseAssetId HeroAssetId;
		public AILevel AILevel;
	}

	public class SpecialStatusConfig : EngineData
	{
		public SpecialStatusType Type;
		public List<PhaseType> Phases = new List<PhaseType>();
		public List<TileType> TileTypes = new List<TileType>();
	}

	/// <summary>A gameplay option or house rule a match can be played with.</summary>
	public class GameplayModifierEngineData : EngineData
	{
		public GameplayModifierType Type;
		public bool CanBeModifiedInPrologue;
		/// <summary>A game played with another than the default option does not count toward progress.</summary>
		public bool DoesPreventProgression;
	}

	/// <summary>One of the values a gameplay modifier can take.</summary>
	public class GameplayModifierOptionEngineData : EngineData
	{
	}

	/// <summary>An on/off option the game reads directly (Game.QuickAITurnsEnabled).</summary>
	public class GameplayModifierBooleanEngineData : GameplayModifierOptionEngineData
	{
		public GameplayModifierBooleanType Type;
		public bool Value;
	}

	/// <summary>Time limits a match can be played with; a duration of 0 is no limit.</summary>
	public class GameplayModifierTimersEngineData : GameplayModifierOptionEngineData
	{
		public GameplayModifierTimer HeroSelectTimer = new GameplayModifierTimer();
	}

	public class GameplayModifierTimer
	{
		/// <summary>In seconds.</summary>
		public int Duration;
	}
}
