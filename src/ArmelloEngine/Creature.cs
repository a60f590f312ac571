/*
 * Models a creature on the game board: its config, stats, special statuses, status effects,
 * equipped item and follower cards, loadout items, and a CreatureState whose changes are
 * broadcast. Movement, death, combat, card effects and bow strikes are announced through nested
 * Message types that carry SimpleTransactions; listeners accept them and complete them later, and
 * completion drives the next step, such as BeginMove leading to EndMove. Where nobody accepts,
 * some methods complete the transaction themselves, while BeginMove, SnapPosition and BeginDeath
 * assert that a listener accepted it. The full constructor builds state, then Setup equips
 * starting cards and loadout items before setting stats to start values. Saving flattens the slot
 * arrays and loadout items into id fields that OnSaveGameDeserialized resolves back into cards and
 * items.
 */
using System;
using System.Collections.Generic;
using RaldeRa.Serialization;
using RaldeRa.Common;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
    /// <summary>
    /// Opt-in serialization saves only [JsonProperty] members, so the equipped-card lists, slot
    /// arrays and loadout list are rebuilt from the _serialized fields after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Creature : Placeable
    {
        /// <summary>
        /// Events this creature sends; the generic arguments after the message type give the
        /// payload, starting with the sending creature, and transaction arguments let a listener
        /// hold the flow until it completes them.
        /// </summary>
        public static class Message
        {
            /// <summary>
            /// The transaction carried here runs EndMove when completed, so the move only finishes
            /// once a listener completes it.
            /// </summary>
            public class MoveStart : IMessage<MoveStart, Creature, CreatureMoveType, SimpleTransaction> { }
            public class MoveEnd : IMessage<MoveEnd, Creature, SimpleTransaction> { }
            /// <summary>
            /// Both transactions are handed straight through from Routed without being accepted
            /// here.
            /// </summary>
            public class Routed : IMessage<Routed, Creature, Pos, SimpleTransaction, SimpleTransaction> { }
            public class SnapPosition : IMessage<SnapPosition, Creature, SimpleTransaction> { }
            public class CombatBegin : IMessage<CombatBegin, Creature> { }
            public class CombatEnd : IMessage<CombatEnd, Creature> { }
            public class ProcessPostCombatEffects : IMessage<ProcessPostCombatEffects, Creature> { }
            /// <summary>
            /// The first transaction is the caller's animation transaction; the second applies the
            /// damage to the target when completed.
            /// </summary>
            public class BowStrike : IMessage<BowStrike, Creature, Creature, SimpleTransaction, SimpleTransaction> { }
            public class NinjaStealth : IMessage<NinjaStealth, Creature, SimpleTransaction> { }
            public class PerilChallengeBegin : IMessage<PerilChallengeBegin, Creature> { }
            public class DeathBegin : IMessage<DeathBegin, Creature, SimpleTransaction> { }
            public class DeathEnd : IMessage<DeathEnd, Creature, SimpleTransaction> { }
            public class RollDiceEarly : IMessage<RollDiceEarly, Creature> { }
            public class RerollDice : IMessage<RerollDice, Creature> { }
            public class StartCardBurning : IMessage<StartCardBurning, Creature, CardBurnContext> { }
            public class CompleteCardBurning : IMessage<CompleteCardBurning, Creature, CardBurnContext> { }
            /// <summary>
            /// The int is the slot index the card went into; UnequipCard also carries where the
            /// card ended up.
            /// </summary>
            public class EquipCard : IMessage<EquipCard, Creature, Card, int> { }
            public class UnequipCard : IMessage<UnequipCard, Creature, Card, UnequippedCardDestination, int> { }
            /// <summary>
            /// Sent only from the CreatureState setter, and only when the value actually differs.
            /// </summary>
            public class CreatureStateChanged : IMessage<Message.CreatureStateChanged, Creature, CreatureState> { }
        }

        /// <summary>
        /// These sizes fix the length of both slot arrays and bound the free-slot searches.
        /// </summary>
        public const int MaxItemSlots = 3;
        public const int MaxFollowerSlots = 3;

        /// <summary>
        /// Saved form of the slot arrays: slot index mapped to card instance id, with
        /// InstanceId.Invalid for an empty slot.
        /// </summary>
        [JsonProperty] private Dictionary<int, InstanceId> _serializedEquippedItemCardInstanceIds;
        [JsonProperty] private Dictionary<int, InstanceId> _serializedEquippedFollowerCardInstanceIds;
        /// <summary>
        /// Loadout items are saved by asset id and looked up again through EngineDataManager on
        /// load.
        /// </summary>
        [JsonProperty] private List<GameDatabaseAssetId> _serializedLoadoutItemAssetIds;

        /// <summary>
        /// Builds a creature with no config, stats or statuses; only Init runs, so those members
        /// must come from serialized data, with the AssetId setter resolving the config.
        /// </summary>
        protected Creature() { Init(); }

        /// <summary>
        /// Order matters here: CreatureStats must exist before the Rot checks below, and the
        /// special-status objects must exist before Infected and Corrupted are touched.
        /// </summary>
        protected Creature(CreatureConfig creatureConfig, InstanceId instanceId, StatsConfig statsConfig, Pos startPos)
            : base(startPos, instanceId)
        {
            // Set before Init, so the config is present for anything that follows.
            CreatureConfig = creatureConfig;
            Init();

            // Sized by SpecialStatusType and indexed by its int value; only five slots get objects
            // here, so other slots stay null and GetSpecialStatus can return null for types such
            // as Scout or Evade, which callers null-check.
            SpecialStatuses = new SpecialStatus[10];
            SpecialStatuses[(int)SpecialStatusType.Corrupted] = new Corrupted(this, EngineDataManager.Instance.GetSpecialStatusConfig(SpecialStatusType.Corrupted));
            SpecialStatuses[(int)SpecialStatusType.HigherGround] = new HigherGround(this, EngineDataManager.Instance.GetSpecialStatusConfig(SpecialStatusType.HigherGround));
            SpecialStatuses[(int)SpecialStatusType.Infected] = new Infected(this, EngineDataManager.Instance.GetSpecialStatusConfig(SpecialStatusType.Infected));
            SpecialStatuses[(int)SpecialStatusType.Poisoned] = new Poisoned(this, EngineDataManager.Instance.GetSpecialStatusConfig(SpecialStatusType.Poisoned));
            SpecialStatuses[(int)SpecialStatusType.Stealth] = new Stealth(this, EngineDataManager.Instance.GetSpecialStatusConfig(SpecialStatusType.Stealth));

            StatusEffectList = new CreatureStatusEffectList(this);
            CreatureStats = new CreatureStats(this, statsConfig);

            // Starting rot can already activate the statuses; with hypothetical thresholds
            // InfectedRot 3 and CorruptedRot 5, a Rot of 4 starts Infected but not Corrupted, and
            // 5 starts both.
            var config = Game.Instance.Config;
            Infected.IsActive = CreatureStats.Rot >= config.InfectedRot;
            Corrupted.IsActive = CreatureStats.Rot >= config.CorruptedRot;

            // Each encounter sequence is copied from a virtual method, so a subclass override runs
            // during this base constructor, before the subclass constructor body; an override must
            // not rely on fields that body sets.
            ActiveEncounterStates = new List<TileEncounterState>(CalculateInitialActiveEncounterStates());
            PassiveOnTurnEncounterStates = new List<TileEncounterState>(CalculateInitialPassiveOnTurnEncounterStates());
            PassiveOffTurnEncounterStates = new List<TileEncounterState>(CalculateInitialPassiveOffTurnEncounterStates());
            StartTurnEncounterStates = new List<TileEncounterState>(CalculateInitialStartTurnEncounterStates());
            RoutedEncounterStates = new List<TileEncounterState>(CalculateInitialRoutedEncounterStates());
        }

        public abstract ITurnTaker GetTurnTaker();
        public abstract TurnTakerId TurnTakerId { get; }
        public abstract CreatureType Type { get; }
        /// <summary>
        /// Non-null while the creature is in an encounter, which alone makes Busy true.
        /// </summary>
        public TileEncounter CurrentTileEncounter { get; set; }

        public string AssetIdString { get { return CreatureConfig.AssetIdString; } }

        //handling serialization
        [JsonProperty]
        public GameDatabaseAssetId AssetId
        {
            // Read by the loader before it sets the value, while a loaded creature has no config yet.
            get { return CreatureConfig != null ? CreatureConfig.AssetId : GameDatabaseAssetId.Invalid; }
            // An asset id with no config leaves CreatureConfig unchanged, which stays null on a
            // freshly loaded creature.
            private set
            {
                CreatureConfig assetConfig = EngineDataManager.Instance.GetCreatureConfig(value);

                if (assetConfig != null)
                {
                    CreatureConfig = assetConfig;
                }
            }

        }


        //all aspects of config takes from CreatureConfig. Creature-specific, instance-specific and immutable
        public CreatureConfig CreatureConfig { get; private set; }

        //basic attributes. Health, AP, SP, etc.
        [JsonProperty] public CreatureStats CreatureStats { get; private set; }

        /// <summary>
        /// By default any creature that isn't dead counts as hostile, including this creature
        /// itself; subclasses narrow this.
        /// </summary>
        public virtual bool IsHostileTo(Creature creature) { return !creature.CreatureStats.IsDead; }
        public virtual bool CanAttack(Creature creature) { return true; }
        public virtual bool CanBeAmbushed { get { return false; } }
        /// <summary>
        /// Holds the MapPos before the latest BeginMove or SnapPosition.
        /// </summary>
        [JsonProperty] public Pos LastPos { get; protected set; }
        /// <summary>
        /// Set by BeginCombat and cleared by EndCombat; AbortCombat leaves it set.
        /// </summary>
        public CombatConfig CurrentCombatConfig { get; private set; }
        /// <summary>
        /// Set by combat or a peril challenge; BurnCard and ResolveDie do nothing useful while it
        /// is null.
        /// </summary>
        public DiceRollConfig CurrentDiceRollConfig { get; private set; }
        [JsonProperty] public CombatResult.Result LastCombatResult { get; set; }
        /// <summary>
        /// Creatures that can see this one despite stealth; filled through AccidentallyRevealedBy,
        /// cleared at the start of every BeginMove, and not saved.
        /// </summary>
        private List<Creature> _accidentallyRevealedBy = new List<Creature>();

        /// <summary>
        /// Visible when any holds: the viewer is this creature, stealth is off, this creature is in
        /// combat, the viewer's Scout status has scouted this tile, or the viewer revealed it. With
        /// the flag set, stealth is judged by availability for the current phase and tile instead
        /// of its IsActive flag.
        /// </summary>
        public bool IsVisibleTo(Creature creature, bool checkStealthActiveOnCurrentTile = false)
        {
            bool isStealthActive = checkStealthActiveOnCurrentTile
                ? Stealth.IsAvailable(Game.Instance.TurnManager.CurrentPhase, GetTile())
                : Stealth.IsActive;
            // Many creatures have no Scout object, so this can be null; in the return expression
            // && binds tighter than ||, so the null check guards HasScoutedTile.
            Scout scout = ((Scout)creature.GetSpecialStatus(SpecialStatusType.Scout));
            return creature == this
                || !isStealthActive
                || Game.Instance.Combat.IsInCombat(this)
                || scout != null && scout.HasScoutedTile(GetTile())
                || _accidentallyRevealedBy.Contains(creature);
        }

        public bool IsVisibleToLocalPlayer(bool checkStealthActiveOnCurrentTile = false)
        {
            // The local player's hero is the viewer.
            return IsVisibleTo(Game.Instance.LocalPlayer.Hero, checkStealthActiveOnCurrentTile);
        }

        public CreatureState CreatureState
        {
            get { return _creatureState; }
            // Setting the same state again is silent; only a real change sends
            // CreatureStateChanged.
            protected set
            {
                var oldState = _creatureState;
                _creatureState = value;
                if (oldState != _creatureState)
                {
                    Message.CreatureStateChanged.Send(this, _creatureState, LogTag.Gameplay);
                }
            }
        }
        /// <summary>
        /// Remembered by StartTakingDamage and restored by EndTakingDamage.
        /// </summary>
        private CreatureState _preTakingDamageCreatureState;
        private CreatureState _creatureState;

        /// <summary>
        /// Matches by asset id across items and followers, so any copy of the card counts.
        /// </summary>
        public bool HasCardEquipped(GameDatabaseAssetId cardAssetId)
        {
            foreach (var eqCard in _equippedCards)
            {
                if (eqCard.AssetId == cardAssetId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These return the live lists; the equip and unequip code mutate them directly.
        /// EquippedCards holds every card that is in either of the other two.
        /// </summary>
        public List<Card> EquippedCards { get { return _equippedCards; } }
        public List<Card> EquippedItems { get { return _equippedItems; } }
        public List<Card> EquippedFollowers { get { return _equippedFollowers; } }

        /// <summary>
        /// Only Treasure and KingTreasure cards count; plain Item cards in the item slots are
        /// excluded.
        /// </summary>
        public int EquippedTreasureCount
        {
            get
            {
                var count = 0;
                foreach (var eqCard in _equippedItems)
                {
                    if (eqCard.Type == CardType.Treasure || eqCard.Type == CardType.KingTreasure)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Live slot arrays where null means empty; the index is the slot number sent with
        /// EquipCard and UnequipCard.
        /// </summary>
        public Card[] EquippedItemSlots { get { return _equippedItemSlots; } }
        public Card[] EquippedFollowerSlots { get { return _equippedFollowerSlots; } }
        [JsonProperty] public CreatureStatusEffectList StatusEffectList { get; private set; }
        /// <summary>
        /// Returns null for any type whose slot was never filled.
        /// </summary>
        public SpecialStatus GetSpecialStatus(SpecialStatusType type) { return SpecialStatuses[(int)type]; }
        [JsonProperty] public SpecialStatus[] SpecialStatuses { get; private set; }
        /// <summary>
        /// These typed accessors cast the fixed slots filled by the full constructor; a wrong
        /// object type there throws on cast.
        /// </summary>
        public Corrupted Corrupted { get { return (Corrupted)SpecialStatuses[(int)SpecialStatusType.Corrupted]; } }
        public HigherGround HigherGround { get { return (HigherGround)SpecialStatuses[(int)SpecialStatusType.HigherGround]; } }
        public Infected Infected { get { return (Infected)SpecialStatuses[(int)SpecialStatusType.Infected]; } }
        public Poisoned Poisoned { get { return (Poisoned)SpecialStatuses[(int)SpecialStatusType.Poisoned]; } }
        public Stealth Stealth { get { return (Stealth)SpecialStatuses[(int)SpecialStatusType.Stealth]; } }

        public bool IsIdle { get { return CreatureState == CreatureState.Idle; } }

        /// <summary>
        /// Busy if the state is anything other than Idle, if the creature is in an encounter, or if
        /// its tile is running an encounter for anyone.
        /// </summary>
        public bool Busy
        {
            get
            {
                return !IsIdle || CurrentTileEncounter != null || GetTile().ActiveTileEncounter;
            }
        }

        public virtual bool Interactable { get { return !Busy; } }

        /// <summary>
        /// Each returns the first matching loadout item, or null when none is equipped.
        /// </summary>
        public LoadoutItem Amulet { get { return GetFirstLoadoutItem(LoadoutItemType.Amulet); } }
        public LoadoutItem Signet { get { return GetFirstLoadoutItem(LoadoutItemType.Signet); } }

        public List<LoadoutItem> LoadoutItems { get { return _loadoutItems; } }

        /// <summary>
        /// The focus tile is saved as its position, with InvalidPos meaning no focus tile.
        /// </summary>
        [JsonProperty] private Pos _serializedFocusTilePos;
        public Tile FocusTile { get; set; }

        /// <summary>
        /// Ordered step lists used for each kind of tile encounter; they are saved so a loaded
        /// creature keeps any customised sequence.
        /// </summary>
        [JsonProperty] public List<TileEncounterState> ActiveEncounterStates { get; private set; }
        [JsonProperty] public List<TileEncounterState> PassiveOnTurnEncounterStates { get; private set; }
        [JsonProperty] public List<TileEncounterState> PassiveOffTurnEncounterStates { get; private set; }
        [JsonProperty] public List<TileEncounterState> StartTurnEncounterStates { get; private set; }
        [JsonProperty] public List<TileEncounterState> RoutedEncounterStates { get; private set; }

        /// <summary>
        /// The full sequence for the creature's own active move, and the only one that deducts
        /// action points.
        /// </summary>
        protected virtual TileEncounterState[] CalculateInitialActiveEncounterStates()
        {
            return new[]
            {
                TileEncounterState.Start,
                TileEncounterState.ContinueWhenReady,
                TileEncounterState.DeductActionPoints,
                TileEncounterState.PreCombat,
                TileEncounterState.Combat,
                TileEncounterState.MoveOntoTile,
                TileEncounterState.UpdateStatusEffects,
                TileEncounterState.CollectSpiritStone,
                TileEncounterState.HandleTileEffects,
                TileEncounterState.EncounterSettlement,
                TileEncounterState.Complete
            };
        }

        /// <summary>
        /// Same as the active sequence without DeductActionPoints.
        /// </summary>
        protected virtual TileEncounterState[] CalculateInitialPassiveOnTurnEncounterStates()
        {
            return new[]
            {
                TileEncounterState.Start,
                TileEncounterState.ContinueWhenReady,
                TileEncounterState.PreCombat,
                TileEncounterState.Combat,
                TileEncounterState.MoveOntoTile,
                TileEncounterState.UpdateStatusEffects,
                TileEncounterState.CollectSpiritStone,
                TileEncounterState.HandleTileEffects,
                TileEncounterState.EncounterSettlement,
                TileEncounterState.Complete
            };
        }

        /// <summary>
        /// Off-turn passive moves skip the combat steps as well as action-point deduction.
        /// </summary>
        protected virtual TileEncounterState[] CalculateInitialPassiveOffTurnEncounterStates()
        {
            return new[]
            {
                TileEncounterState.Start,
                TileEncounterState.ContinueWhenReady,
                TileEncounterState.MoveOntoTile,
                TileEncounterState.UpdateStatusEffects,
                TileEncounterState.CollectSpiritStone,
                TileEncounterState.HandleTileEffects,
                TileEncounterState.EncounterSettlement,
                TileEncounterState.Complete
            };
        }

        /// <summary>
        /// Start-of-turn encounters only wait until ready and then finish.
        /// </summary>
        protected virtual TileEncounterState[] CalculateInitialStartTurnEncounterStates()
        {
            return new[]
            {
                TileEncounterState.Start,
                TileEncounterState.ContinueWhenReady,
                TileEncounterState.Complete
            };
        }

        /// <summary>
        /// A routed creature only runs the Routed step between Start and Complete.
        /// </summary>
        protected virtual TileEncounterState[] CalculateInitialRoutedEncounterStates()
        {
            return new[]
            {
                TileEncounterState.Start,
                TileEncounterState.Routed,
                TileEncounterState.Complete
            };
        }

        /// <summary>
        /// Built fresh on each call. Swamps are always avoided, and stone circles too while
        /// Corrupted; an avoided tile next to the preferred tile loses the extra 1 in
        /// GetPushbackTileSortKey.
        /// </summary>
        protected virtual List<TileType> AvoidRetreatTileTypes
        {
            get
            {
                var avoidTypes = new List<TileType>
                {
                    TileType.Swamp
                };

                if (Corrupted.IsActive)
                {
                    avoidTypes.Add(TileType.StoneCircle);
                }

                return avoidTypes;
            }
        }

        /// <summary>
        /// Tiles of these types get the lowest sort key; empty in the base class.
        /// </summary>
        protected virtual List<TileType> LastResortRetreatTileTypes
        {
            get { return new List<TileType>(); }
        }

        /// <summary>
        /// Tiles of these types are removed before sorting; empty in the base class.
        /// </summary>
        protected virtual List<TileType> ForbiddenRetreatTileTypes
        {
            get { return new List<TileType>(); }
        }

        /// <summary>
        /// The three effect helpers are created in Init and reset in Reset.
        /// </summary>
        private LoadoutItemEffects _loadoutItemEffects;
        private EquippableCardEffects _equippableCardEffects;
        private ConsumableCardEffects _consumableCardEffects;
        private readonly List<Card> _equippedCards = new List<Card>();
        private readonly List<Card> _equippedItems = new List<Card>();
        private readonly List<Card> _equippedFollowers = new List<Card>();
        private readonly Card[] _equippedItemSlots = new Card[MaxItemSlots];
        private readonly Card[] _equippedFollowerSlots = new Card[MaxFollowerSlots];
        private readonly List<LoadoutItem> _loadoutItems = new List<LoadoutItem>();
        /// <summary>
        /// Tracks the burn window opened by StartCardBurning; BurnCard works only while it is not
        /// None.
        /// </summary>
        private CardBurnContext _currentCardBurnContext;

        /// <summary>
        /// Holds this creature's message subscriptions so Reset can drop them all at once.
        /// </summary>
        protected MessageRegister MessageRegister = new MessageRegister();

        /// <summary>
        /// Both constructors call this; it creates the effect helpers and subscribes OnPhaseChange
        /// to every phase start.
        /// </summary>
        public virtual void Init()
        {
            _loadoutItemEffects = new LoadoutItemEffects(this);
            _equippableCardEffects = new EquippableCardEffects(this);
            _consumableCardEffects = new ConsumableCardEffects(this);

            MessageRegister.Add<TurnManager.Message.PhaseStart, PhaseType>(OnPhaseChange);
        }

        /// <summary>
        /// Stats are set to start values last so they include changes made by the starting cards
        /// and loadout items.
        /// </summary>
        public virtual void Setup()
        {
            EquipStartingCards();
            EquipStartingLoadoutItems();

            // Set the stats at the end to make sure any additional changes are encapsulated
            CreatureStats.SetToStartValues();
        }

        /// <summary>
        /// Subscriptions are cleared first so no phase handler fires while the rest is reset; the
        /// helper and status-list checks allow for members that were never built.
        /// </summary>
        public virtual void Reset()
        {
            MessageRegister.Clear();

            if (_loadoutItemEffects != null)
            {
                _loadoutItemEffects.Reset();
            }

            if (_equippableCardEffects != null)
            {
                _equippableCardEffects.Reset();
            }

            if (_consumableCardEffects != null)
            {
                _consumableCardEffects.Reset();
            }

            if (StatusEffectList != null)
            {
                StatusEffectList.Reset();
            }

            foreach (var special in SpecialStatuses)
            {
                if (special != null)
                {
                    special.Reset();
                }
            }

            CreatureStats.Reset();
        }

        /// <summary>
        /// The caller's transaction is accepted at once and completed only by EndMove. Chain:
        /// caller T is accepted, T' wrapping EndMove(T) goes out with MoveStart and must be
        /// accepted, and when the listener completes T', EndMove sets Idle and completes T through
        /// MoveEnd. Reveals are cleared before the position changes.
        /// </summary>
        public virtual void BeginMove(Pos newPos, CreatureMoveType moveType, SimpleTransaction moveCompleteTransaction)
        {
            moveCompleteTransaction.Accept();

            _accidentallyRevealedBy.Clear();
            LastPos = MapPos;
            MapPos = newPos;
            CreatureState = CreatureState.Move;

            var creatureMoveCompleteTransaction = SimpleTransaction.Create(() => EndMove(moveCompleteTransaction));
            Message.MoveStart.Send(this, moveType, creatureMoveCompleteTransaction, LogTag.Gameplay);
            Log.Assert(creatureMoveCompleteTransaction.Accepted, "Creature.BeginMove (moveType:{0} - moveCompleteTransaction not accepted after sent out through Creature.Message.MoveStart for creature: {1}", moveType, AssetIdString);
        }

        /// <summary>
        /// If no MoveEnd listener accepts, the wrapper completes immediately, so the caller's
        /// transaction still completes.
        /// </summary>
        public virtual void EndMove(SimpleTransaction moveCompleteTransaction)
        {
            CreatureState = CreatureState.Idle;

            var creatureMoveCompleteTransaction = SimpleTransaction.Create(moveCompleteTransaction.Complete);
            Message.MoveEnd.Send(this, creatureMoveCompleteTransaction, LogTag.Gameplay);
            if (!creatureMoveCompleteTransaction.Accepted)
            {
                creatureMoveCompleteTransaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Only relays the request; the movement itself is done by whoever handles the message.
        /// </summary>
        public void Routed(Pos towardPos, SimpleTransaction moveTransaction, SimpleTransaction networkTransaction)
        {
            Message.Routed.Send(this, towardPos, moveTransaction, networkTransaction);
        }

        /// <summary>
        /// Only the first call saves the prior state, so nested calls don't overwrite it with
        /// TakingDamage.
        /// </summary>
        public virtual void StartTakingDamage()
        {
            if (CreatureState != CreatureState.TakingDamage)
            {
                _preTakingDamageCreatureState = CreatureState;
                CreatureState = CreatureState.TakingDamage;
            }
        }

        /// <summary>
        /// Restores the saved state only if still TakingDamage; a state set meanwhile, such as
        /// Dying, is left alone.
        /// </summary>
        public virtual void EndTakingDamage()
        {
            if (CreatureState == CreatureState.TakingDamage)
            {
                CreatureState = _preTakingDamageCreatureState;
            }
        }

        public void AccidentallyRevealedBy(Player player)
        {
            // Records the player's hero, so the reveal applies to that viewer only and lasts until
            // this creature next moves.
            _accidentallyRevealedBy.Add(player.Hero);
        }

        #region Settlements

        /// <summary>
        /// Settlement hooks default to doing nothing.
        /// </summary>
        public virtual bool ShouldUnterroriseSettlements() { return false; }
        public virtual bool ShouldCaptureSettlements() { return false; }
        public virtual bool ShouldTerroriseSettlements() { return false; }
        /// <summary>
        /// The base throws, so any subclass whose callers reach this must override it.
        /// </summary>
        public virtual SettlementOwnerChangeSource GetTerroriseSource() { throw new NotImplementedException(); }

        #endregion

        #region SpiritStones

        public virtual bool ShouldCollectSpiritStones() { return false; }

        /// <summary>
        /// Sets CollectingSpiritStone and queues completion actions that return the creature to
        /// Idle and, for a hero, add one spirit stone, before the tile runs the collection with the
        /// same transaction.
        /// </summary>
        public void CollectSpiritStone(Tile stoneCircleTile, SimpleTransaction completeTransaction)
        {
            CreatureState = CreatureState.CollectingSpiritStone;
            completeTransaction.InsertCompleteAction(() => CreatureState = CreatureState.Idle);

            if (this is Hero)
            {
                completeTransaction.InsertCompleteAction(() => CreatureStats.ChangeStatRelative(CreatureStatsType.SpiritStones, 1, CreatureHealthChangeSource.None, CreatureResourceChangeSource.StoneCircle, null));
            }

            stoneCircleTile.CollectSpiritStone(this, completeTransaction);
        }

        #endregion

        /// <summary>
        /// The status list may accept the transaction to finish later; if it doesn't, the
        /// transaction completes here, so onCompleteAction runs before this method returns. Stats
        /// are recalculated right after the status update call, whether or not it finished.
        /// </summary>
        public void UpdateStatusEffect(Action onCompleteAction)
        {
            var transaction = SimpleTransaction.Create(onCompleteAction);

            StatusEffectList.UpdateStatuses(transaction);
            CreatureStats.UpdateAllStats();

            if (!transaction.Accepted)
            {
                transaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Candidates are the tiles adjacent to the current position.
        /// </summary>
        public virtual Pos GetRetreatPos(Pos preferredPos)
        {
            var adjacentTiles = Game.Instance.TileManager.GetAdjacentTiles(MapPos);

            return GetRetreatPos(adjacentTiles, preferredPos);
        }

        /// <summary>
        /// Modifies the passed list (forbidden tiles removed, then sorted) and each tile's
        /// SortTieBreakValue. The first sorted tile that passes PassiveMoveValidator is returned,
        /// or InvalidPos if none does.
        /// </summary>
        public virtual Pos GetRetreatPos(List<Tile> allowedTiles, Pos preferredPos)
        {
            var preferredTile = Game.Instance.TileManager.GetTile(preferredPos);
            for (var i = 0; i < allowedTiles.Count; i++)
            {
                var tile = allowedTiles[i];
                if (ForbiddenRetreatTileTypes.Contains(tile.Type))
                {
                    // Stepping i back keeps the element that shifted into this index from being
                    // skipped.
                    allowedTiles.RemoveAt(i);
                    i--;
                    continue;
                }

                // One gameplay-random value per kept tile, so every call advances the shared
                // random stream by the number of kept tiles.
                tile.SortTieBreakValue = Game.Instance.GameplayRandom.Value();
            }

            // With no preferred tile the order is purely random, highest tie-break value first.
            if (preferredTile == null)
                allowedTiles.Sort((t0, t1) => t1.SortTieBreakValue.CompareTo(t0.SortTieBreakValue));
            else
            {
                // Highest key first; keys come from GetPushbackTileSortKey.
                allowedTiles.Sort((t0, t1) =>
                {
                    var t1Key = GetPushbackTileSortKey(t1, preferredTile);
                    var t0Key = GetPushbackTileSortKey(t0, preferredTile);

                    return t1Key.CompareTo(t0Key);
                });
            }

            foreach (var tile in allowedTiles)
            {
                Log.Trace(LogTag.Gameplay, "allowed tile order: {0}", tile.MapPos);
            }

            var retreatPos = Pos.InvalidPos;
            foreach (var tile in allowedTiles)
            {
                // Each candidate is checked as a passive move for this creature; the loop stops at
                // the first success.
                var validationCode = new PassiveMoveValidator().Validate(
                    tile.MapPos,
                    PassiveMoveValidator.MakeContext(this),
                    null);
                if (validationCode != ValidationCode.Success)
                {
                    continue;
                }

                retreatPos = tile.MapPos;
                break;
            }

            return retreatPos;
        }

        /// <summary>
        /// Example with tie-break r = 0.4: the preferred tile gets 3; a tile adjacent to it gets
        /// 1.4 plus 1 if not avoided, so 2.4; any other tile gets -0.6; a last-resort tile gets -2.
        /// The last-resort check comes first, so even the preferred tile gets -2 if its type is
        /// last-resort.
        /// </summary>
        private float GetPushbackTileSortKey(Tile tile, Tile preferredTile)
        {
            float key;
            if (LastResortRetreatTileTypes.Contains(tile.Type))
            {
                key = -2f;
            }
            else if (tile == preferredTile)
            {
                key = 3f;
                Log.Trace(LogTag.Gameplay, "GetPushbackTileSortKey of preferred tile({0}): {1}", tile.MapPos, key);
            }
            else if (preferredTile.AdjacentTiles.Contains(tile))
            {
                key = 1f + tile.SortTieBreakValue;
                if (!AvoidRetreatTileTypes.Contains(tile.Type))
                {
                    key += 1f;
                }
                Log.Trace(LogTag.Gameplay, "GetPushbackTileSortKey of preferredTile.AdjacentTiles tile({0}): {1}", tile.MapPos, key);
            }
            else
            {
                key = tile.SortTieBreakValue - 1f;
                Log.Trace(LogTag.Gameplay, "GetPushbackTileSortKey of other tile({0}): {1}", tile.MapPos, key);
            }

            return key;
        }

        /// <summary>
        /// Moves instantly without changing CreatureState or calling EndMove; a listener must
        /// accept the transaction, and its completion does nothing.
        /// </summary>
        public void SnapPosition(Pos newPos)
        {
            LastPos = MapPos;
            MapPos = newPos;

            var snapTransaction = SimpleTransaction.Create(() => { });
            Message.SnapPosition.Send(this, snapTransaction, LogTag.Gameplay);
            Log.Assert(snapTransaction.Accepted, "Creature.SnapPosition - snapTransaction not accepted after sent out through Creature.Message.SnapPosition for creature: {0}", AssetIdString);
        }

        /// <summary>
        /// Stealth is broken before CombatBegin goes out, so listeners already see the creature as
        /// unstealthed.
        /// </summary>
        public virtual void BeginCombat(CombatConfig combatConfig)
        {
            CurrentCombatConfig = combatConfig;
            CurrentDiceRollConfig = combatConfig.DiceRollConfig;
            CreatureState = CreatureState.Combat;

            Stealth.BreakStealth();

            Message.CombatBegin.Send(this, LogTag.Gameplay);
        }

        /// <summary>
        /// Only a Combat state is returned to Idle, so a state set during combat, such as Dying,
        /// survives.
        /// </summary>
        public virtual void EndCombat(CombatResult result)
        {
            CurrentCombatConfig = null;
            CurrentDiceRollConfig = null;
            if (CreatureState == CreatureState.Combat)
                CreatureState = CreatureState.Idle;
            Message.CombatEnd.Send(this, LogTag.Gameplay);
        }

        public void ProcessPostCombatEffects()
        {
            Message.ProcessPostCombatEffects.Send(this, LogTag.Gameplay);
        }

        /// <summary>
        /// Unlike EndCombat this keeps CurrentCombatConfig and sends no CombatEnd.
        /// </summary>
        public virtual void AbortCombat()
        {
            CurrentDiceRollConfig = null;
            if (CreatureState == CreatureState.Combat)
                CreatureState = CreatureState.Idle;
        }

        #region Card Equipping and Playing

        /// <summary>
        /// Instant and peril cards go to the consumable helper; every other action goes to the
        /// equippable helper.
        /// </summary>
        public PrecalculatedEffectResult PrecalculateCardEffectResult(Card card, bool isPeril)
        {
            if (card.Action == CardAction.Instant || card.Action == CardAction.Peril)
            {
                return _consumableCardEffects.PrecalculateCardEffectResult(card, isPeril);
            }
            return _equippableCardEffects.PrecalculateCardEffectResult(card);
        }

        /// <summary>
        /// The state goes back to Idle on completion only if it is still BeingAffectedByCard, so a
        /// change made by the effect itself is kept. The null encounter and -1 fail amount mark a
        /// non-peril effect.
        /// </summary>
        public virtual void TakeCardEffect(Card card, ITurnTaker cardPlayer, StatChangeInfo statPaidInfo, PrecalculatedEffectResult precalculatedResult, SimpleTransaction<CardEffectResult> onCompleteTransaction)
        {
            CreatureState = CreatureState.BeingAffectedByCard;
            onCompleteTransaction.InsertCompleteAction(cardEffectResult =>
            {
                if (CreatureState == CreatureState.BeingAffectedByCard)
                {
                    CreatureState = CreatureState.Idle;
                }
            });

            _consumableCardEffects.ApplyEffect(card, cardPlayer, statPaidInfo, precalculatedResult, onCompleteTransaction, null, -1);
        }

        /// <summary>
        /// Same state handling as TakeCardEffect, but passes the peril encounter and fail amount on
        /// to the consumable helper.
        /// </summary>
        public void TakePerilEffect(Card card, ITurnTaker cardPlayer, StatChangeInfo statPaidInfo, PrecalculatedEffectResult precalculatedResult, SimpleTransaction<CardEffectResult> onCompleteTransaction, TileEncounter perilTileEncounter, int perilFailAmount)
        {
            CreatureState = CreatureState.BeingAffectedByCard;
            onCompleteTransaction.InsertCompleteAction(cardEffectResult =>
            {
                if (CreatureState == CreatureState.BeingAffectedByCard)
                {
                    CreatureState = CreatureState.Idle;
                }
            });
            _consumableCardEffects.ApplyEffect(card, cardPlayer, statPaidInfo, precalculatedResult, onCompleteTransaction, perilTileEncounter, perilFailAmount);
        }

        /// <summary>
        /// Sets the dice config that BurnCard and ResolveDie use until EndPerilChallenge clears it.
        /// </summary>
        public void BeginPerilChallenge(DiceRollConfig diceRollConfig)
        {
            CurrentDiceRollConfig = diceRollConfig;
            Message.PerilChallengeBegin.Send(this, LogTag.Gameplay);
        }

        public void EndPerilChallenge()
        {
            CurrentDiceRollConfig = null;
        }

        #endregion

        #region Death and Respawning

        public virtual void ProcessKillerDeathEffects()
        {
            // For extending
        }

        public virtual void ProcessSelfDeathEffects()
        {
            // For extending
        }

        /// <summary>
        /// Killer effects run before self effects. A DeathBegin listener must accept the
        /// transaction, and completing it runs EndDeath with onComplete.
        /// </summary>
        public virtual void BeginDeath(bool processEffects = true, Action onComplete = null)
        {
            CreatureState = CreatureState.Dying;

            if (processEffects)
            {
                ProcessKillerDeathEffects();
                ProcessSelfDeathEffects();
            }

            var deathTransaction = SimpleTransaction.Create(() => EndDeath(onComplete));
            Message.DeathBegin.Send(this, deathTransaction, LogTag.Gameplay);
            Log.Assert(deathTransaction.Accepted, "Creature.BeginDeath - transaction not accepted after sent out through Creature.Message.DeathBegin.");
        }

        /// <summary>
        /// Logs a warning but carries on if not Dying. The state becomes Combat when the last
        /// health change came from combat, otherwise Idle; if no DeathEnd listener accepts, the
        /// transaction completes here, so onComplete still runs.
        /// </summary>
        public virtual void EndDeath(Action onComplete = null)
        {
            if (CreatureState != CreatureState.Dying)
            {
                Log.Warn("Creature.EndDeath = CreatureState {0} != Dying", CreatureState);
            }

            if (CreatureStats.HealthChangeSource == CreatureHealthChangeSource.Combat)
            {
                CreatureState = CreatureState.Combat;
            }
            else
            {
                CreatureState = CreatureState.Idle;
            }

            var deathTransaction = onComplete != null
                ? SimpleTransaction.Create(() => onComplete())
                : SimpleTransaction.Create(null);

            Message.DeathEnd.Send(this, deathTransaction, LogTag.Gameplay);

            if (!deathTransaction.Accepted)
            {
                deathTransaction.AcceptAndComplete();
            }
        }

        #endregion


        #region StatusEffects Add Functions - to be encapsulated
        /// <summary>
        /// These overloads forward to StatusEffectList, differing only in what source the effect is
        /// tied to.
        /// </summary>
        public void AddStatusEffect(StatusEffectConfig effectConfig, PlayedCardData playedCardData, StatusEffectOptionalData effectOptionalData = null)
        {
            StatusEffectList.AddStatus(effectConfig, playedCardData, effectOptionalData);
        }
        public void AddStatusEffect(StatusEffectConfig effectConfig, LoadoutItem loadoutItem, StatusEffectOptionalData effectOptionalData = null)
        {
            StatusEffectList.AddStatus(effectConfig, loadoutItem, effectOptionalData);
        }
        public void AddStatusEffect(StatusEffectConfig effectConfig)
        {
            StatusEffectList.AddStatus(effectConfig, null);
        }
        public void AddStatusEffect(StatusEffectConfig effectConfig, StatusEffectOptionalData effectOptionalData)
        {
            StatusEffectList.AddStatus(effectConfig, effectOptionalData);
        }
        #endregion

        /// <summary>
        /// A null tile yields false; otherwise availability depends on the phase and the tile's
        /// type.
        /// </summary>
        public bool IsSpecialStatusAvailable(SpecialStatusType specialStatus, PhaseType phase, Tile tile)
        {
            if (tile != null)
            {
                return StatusEffectList.IsSpecialStatusAvailable(specialStatus, phase, tile.Type);
            }
            return false;
        }

        #region Loadoutitems

        /// <summary>
        /// Null is ignored; duplicates are not checked, and the item's effects are applied as it is
        /// added.
        /// </summary>
        public void EquipLoadoutItem(LoadoutItem item)
        {
            if (item == null)
            {
                return;
            }

            Log.Trace(LogTag.Gameplay, "Creature Equipping {0}: {1}", item.Type, item.AssetIdString);
            LoadoutItems.Add(item);
            _loadoutItemEffects.EquipLoadoutItemEffect(item);
        }

        public LoadoutItem GetFirstLoadoutItem(LoadoutItemType type)
        {
            foreach (var item in LoadoutItems)
            {
                if (item.Type == type) return item;
            }

            return null;
        }

        #endregion


        #region Equipping and Unequipping non-loadoutitem cards

        /// <summary>
        /// Returns the lowest empty slot index, or -1 when all are full.
        /// </summary>
        public int GetFirstAvailableItemSlot()
        {
            for (var i = 0; i < MaxItemSlots; ++i)
            {
                if (EquippedItemSlots[i] == null)
                    return i;
            }

            return -1;
        }

        public int GetFirstAvailableFollowerSlot()
        {
            for (var i = 0; i < MaxFollowerSlots; ++i)
            {
                if (EquippedFollowerSlots[i] == null)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Routing depends on IsEquippableItem; a slotIndex of -1 means the first free slot.
        /// Effects are applied after the card is in its slot.
        /// </summary>
        public void EquipCard(Card card, StatChangeInfo statPaidInfo = null, PrecalculatedEffectResult precalculatedResult = null, int slotIndex = -1)
        {
            if (card.IsEquippableItem)
                EquipItemToSlot(card, slotIndex);
            else
                EquipFollowerToSlot(card, slotIndex);
            _equippableCardEffects.EquipEffect(card, statPaidInfo, precalculatedResult);
        }

        /// <summary>
        /// When every slot is full, slot 0 is replaced: with items [A, B, C], -1 becomes 0 and A is
        /// unequipped, kept if a status effect allows it, otherwise discarded, before the new card
        /// goes into slot 0.
        /// </summary>
        private void EquipItemToSlot(Card card, int slotIndex)
        {
            if (slotIndex == -1)
            {
                slotIndex = GetFirstAvailableItemSlot();
                if (slotIndex == -1)
                    slotIndex = 0;
            }

            var prevItem = EquippedItemSlots[slotIndex];
            if (prevItem != null)
            {
                var cardDest = UnequippedCardDestination.Discarded;
                if (StatusEffectList.CanKeepCard(prevItem))
                    cardDest = UnequippedCardDestination.Kept;

                UnequipCard(prevItem, cardDest);
            }

            EquipCardToSlot(card, slotIndex);
        }

        /// <summary>
        /// A displaced follower is discarded, since no destination is passed.
        /// </summary>
        private void EquipFollowerToSlot(Card card, int slotIndex)
        {
            if (slotIndex == -1)
            {
                slotIndex = GetFirstAvailableFollowerSlot();
                if (slotIndex == -1)
                    slotIndex = 0;
            }

            var prevFollower = EquippedFollowerSlots[slotIndex];
            if (prevFollower != null)
                UnequipCard(prevFollower);

            EquipCardToSlot(card, slotIndex);
        }

        /// <summary>
        /// Card types outside these cases are not slotted and send no EquipCard message.
        /// </summary>
        private void EquipCardToSlot(Card card, int slot)
        {
            switch (card.Type)
            {
                case CardType.Item:
                case CardType.Treasure:
                case CardType.KingTreasure:
                    EquippedItems.Add(card);
                    EquippedCards.Add(card);
                    Log.Assert(EquippedItemSlots[slot] == null);

                    EquippedItemSlots[slot] = card;
                    break;
                case CardType.Follower:
                    EquippedFollowers.Add(card);
                    EquippedCards.Add(card);
                    Log.Assert(EquippedFollowerSlots[slot] == null);

                    EquippedFollowerSlots[slot] = card;
                    break;
                default:
                    return;
            }

            Message.EquipCard.Send(this, card, slot, LogTag.Gameplay);
        }

        /// <summary>
        /// Slot stays 0 for card types the switch doesn't handle. Discarded cards go back to the
        /// deck manager; Kept and StolenBySelf return the card to the hero's player; other
        /// destinations only send the message.
        /// </summary>
        public void UnequipCard(Card card, UnequippedCardDestination cardDest = UnequippedCardDestination.Discarded)
        {
            var slot = 0;

            switch (card.Type)
            {
                case CardType.Item:
                case CardType.Treasure:
                case CardType.KingTreasure:
                    Log.Assert(EquippedCards.Remove(card));
                    Log.Assert(EquippedItems.Remove(card));
                    slot = Array.IndexOf(EquippedItemSlots, card);
                    Log.Assert(slot >= 0);

                    EquippedItemSlots[slot] = null;
                    break;
                case CardType.Follower:
                    Log.Assert(EquippedCards.Remove(card));
                    Log.Assert(EquippedFollowers.Remove(card));
                    slot = Array.IndexOf(EquippedFollowerSlots, card);
                    Log.Assert(slot >= 0);

                    EquippedFollowerSlots[slot] = null;
                    break;
            }

            if (cardDest == UnequippedCardDestination.Discarded)
            {
                Game.Instance.DeckManager.GiveDiscardedCard(card);
            }
            else if (cardDest == UnequippedCardDestination.Kept || cardDest == UnequippedCardDestination.StolenBySelf)
            {
                // Kept and StolenBySelf are valid only for a hero.
                Log.Assert(this is Hero);
                (this as Hero).Player.AddCard(card, CardSource.Unequip, CardDisplayState.Idle);
            }

            Message.UnequipCard.Send(this, card, cardDest, slot, LogTag.Gameplay);
        }

        #endregion

        /// <summary>
        /// Builds the key-value context the active move validator reads, filled from this creature
        /// and the given stats.
        /// </summary>
        protected Dictionary<string, object> MakeActiveMoveContext(CreatureStats charStats)
        {
            var context = new Dictionary<string, object>();

            ActiveMoveValidator.FillContext(context, this, charStats, this as ITurnTaker);

            return context;
        }

        /// <summary>
        /// Opens a burn window; BurnCard resolves burns only until CompleteCardBurning resets the
        /// context to None.
        /// </summary>
        public void StartCardBurning(CardBurnContext cardBurnContext)
        {
            _currentCardBurnContext = cardBurnContext;
            Message.StartCardBurning.Send(this, cardBurnContext, LogTag.Gameplay);
        }

        /// <summary>
        /// Needs both an active dice roll and an open burn window; otherwise it only warns.
        /// </summary>
        public void BurnCard(Card card)
        {
            if (CurrentDiceRollConfig != null && _currentCardBurnContext != CardBurnContext.None)
            {
                Log.Trace(LogTag.Gameplay, "Creature.BurnCard - {0} burned card successfully in {1} context", AssetIdString,
                    _currentCardBurnContext);
                CurrentDiceRollConfig.ResolveBurnDie(card);
            }
            else
            {
                Log.Warn(
                    "Creature.BurnCard - couldn't burn card because _currentDiceRollConfig({0}) was null or _currentCardBurnContext({1}) == None",
                    CurrentDiceRollConfig, _currentCardBurnContext);
            }
        }

        public void CompleteCardBurning(CardBurnContext cardBurnContext)
        {
            _currentCardBurnContext = CardBurnContext.None;
            Message.CompleteCardBurning.Send(this, cardBurnContext, LogTag.Gameplay);
        }

        /// <summary>
        /// Ignored when no combat or peril dice roll is active.
        /// </summary>
        public void ResolveDie(InstanceId dieInstanceId, bool rolled, DiceSymbol symbol, SimpleTransaction dieResolvedTransaction)
        {
            if (CurrentDiceRollConfig != null)
            {
                CurrentDiceRollConfig.ResolveDie(dieInstanceId, rolled, symbol, dieResolvedTransaction);
            }
        }

        /// <summary>
        /// The base picks Fight as the combat stat, then status effects may change it; the effects
        /// that did so are returned.
        /// </summary>
        public virtual List<StatusEffect> SetCombatStat(Creature opponent)
        {
            CurrentCombatConfig.CombatStat = CreatureStatsType.Fight;
            return StatusEffectList.ChangeCombatStat(this, opponent);
        }

        /// <summary>
        /// A pierce check runs first; otherwise the symbol table applies. Own status effects then
        /// adjust the result, active Evade turns a defender's Hit or Pierce into Block, and the
        /// opponent's effects act last. Examples: Moon by day is a Miss, Sword is a Hit, and Rot
        /// hits only while Corrupted.
        /// </summary>
        public SymbolResolver.Resolution ResolveSymbol(DiceSymbol symbol, CombatConfig combatConfig, PhaseType phase, RollResolveType resolveType)
        {
            var isPierce = combatConfig.DiceRollConfig.RollResolver.ResolvePierce(symbol, resolveType);
            SymbolResolver.Resolution result;
            if (isPierce)
            {
                result = SymbolResolver.Resolution.Pierce;
            }
            else
            {
                switch (symbol)
                {
                    case DiceSymbol.Rot:
                        result = Corrupted.IsActive ? SymbolResolver.Resolution.Hit : SymbolResolver.Resolution.Miss;
                        break;
                    case DiceSymbol.Shield:
                        result = SymbolResolver.Resolution.Block;
                        break;
                    case DiceSymbol.Moon:
                        result = phase == PhaseType.Night ? SymbolResolver.Resolution.Hit : SymbolResolver.Resolution.Miss;
                        break;
                    case DiceSymbol.Sun:
                        result = phase == PhaseType.Day ? SymbolResolver.Resolution.Hit : SymbolResolver.Resolution.Miss;
                        break;
                    case DiceSymbol.Sword:
                        result = SymbolResolver.Resolution.Hit;
                        break;
                    case DiceSymbol.WyldTree:
                        result = Corrupted.IsActive ? SymbolResolver.Resolution.Miss : SymbolResolver.Resolution.Hit;
                        break;
                    default:
                        // Any symbol outside the table throws.
                        throw new ArgumentOutOfRangeException("symbol");
                }
            }

            StatusEffectList.ChangeSymbolResolution(ref result, symbol, resolveType);

            var evade = (Evade)GetSpecialStatus(SpecialStatusType.Evade);
            if (evade != null && evade.IsActive && combatConfig.CombatRole == CombatRole.Defender)
            {
                if (result == SymbolResolver.Resolution.Hit || result == SymbolResolver.Resolution.Pierce)
                {
                    result = SymbolResolver.Resolution.Block;
                }
            }

            if (combatConfig.Opponent != null)
            {
                combatConfig.Opponent.StatusEffectList.ChangeOpponentSymbolResolution(ref result, symbol, resolveType);
            }

            return result;
        }

        /// <summary>
        /// Adds Rot while Corrupted, otherwise WyldTree, to the explodes from status effects,
        /// removes duplicates, then strips non-explodes, which can cancel the built-in one.
        /// Example: effects give [Sword]; while not Corrupted WyldTree is added, and non-explodes
        /// [Sword] leave [WyldTree]. The result is not sorted.
        /// </summary>
        public virtual List<DiceSymbol> GetExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole = StatusEffectCombatRole.All)
        {
            var explodes = StatusEffectList.GetExplodes(phase, context, combatRole);

            if (Corrupted.IsActive)
            {
                explodes.Add(DiceSymbol.Rot);
            }
            else
            {
                explodes.Add(DiceSymbol.WyldTree);
            }

            // remove duplicates
            var hashExplodes = new HashSet<DiceSymbol>();
            foreach (var explode in explodes)
            {
                hashExplodes.Add(explode);
            }

            // remove non-explodes
            var nonExplodes = StatusEffectList.GetNonExplodes(phase, context, combatRole);
            foreach (var explode in nonExplodes)
            {
                hashExplodes.Remove(explode);
            }

            // convert back to list
            return new List<DiceSymbol>(hashExplodes);
        }

        public virtual List<DiceSymbol> GetLimitedExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole = StatusEffectCombatRole.All)
        {
            return StatusEffectList.GetLimitedExplodes(phase, context, combatRole);
        }

        public bool ResolveBonusExplode(CardType burnedCardType)
        {
            return StatusEffectList.ResolveBonusExplode(burnedCardType);
        }


        public virtual List<DiceSymbol> GetLimitedPierces(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole = StatusEffectCombatRole.All)
        {
            return StatusEffectList.GetLimitedPierces(phase, context, combatRole);
        }

        /// <summary>
        /// Every phase start updates status effects first; at Day, an Infected creature then loses
        /// 1 health sourced as DawnRot.
        /// </summary>
        protected virtual void OnPhaseChange(PhaseType phase)
        {
            UpdateStatusEffect(null);

            if (phase == PhaseType.Day)
            {
                if (Infected.IsActive)
                {
                    Log.Trace(LogTag.Gameplay, "{0} taking dawn damage due to rot, AssetId: {0}", AssetIdString);
                    CreatureStats.ChangeStatRelative(CreatureStatsType.Health, -1, CreatureHealthChangeSource.DawnRot, CreatureResourceChangeSource.None, null);
                }
            }
        }

        /// <summary>
        /// Use for bosses that need dice rolled at the start of their turn.
        /// </summary>
        public void RollDiceEarly()
        {
            // Sends no transaction, so nothing waits on the message.
            Message.RollDiceEarly.Send(this);
        }

        /// <summary>
        /// Used after rolling early to get more dice and restart the reroll process.
        /// </summary>
        public void RerollDice()
        {
            Message.RerollDice.Send(this);
        }

        #region Serialization

        /// <summary>
        /// Every slot gets an entry: items [A, null, C] become {0: A's id, 1: Invalid, 2: C's id}.
        /// Base, focus tile, loadout ids, then stats, special statuses and status effects are
        /// prepared in that order.
        /// </summary>
        public override void OnSaveGamePreSerialize()
        {
            base.OnSaveGamePreSerialize();

            // Ugh, JSON and .NET don't like serializing arrays at all.
            _serializedEquippedItemCardInstanceIds = new Dictionary<int, InstanceId>();
            for (var i = 0; i < EquippedItemSlots.Length; ++i)
            {
                var card = EquippedItemSlots[i];
                if (card != null)
                {
                    _serializedEquippedItemCardInstanceIds[i] = card.InstanceId;
                }
                else
                {
                    _serializedEquippedItemCardInstanceIds[i] = InstanceId.Invalid;
                }
            }

            _serializedEquippedFollowerCardInstanceIds = new Dictionary<int, InstanceId>();
            for (var i = 0; i < EquippedFollowerSlots.Length; ++i)
            {
                var card = EquippedFollowerSlots[i];
                if (card != null)
                {
                    _serializedEquippedFollowerCardInstanceIds[i] = card.InstanceId;
                }
                else
                {
                    _serializedEquippedFollowerCardInstanceIds[i] = InstanceId.Invalid;
                }
            }

            _serializedFocusTilePos = FocusTile != null ? FocusTile.MapPos : Pos.InvalidPos;

            _serializedLoadoutItemAssetIds = new List<GameDatabaseAssetId>();
            foreach (var item in LoadoutItems)
            {
                _serializedLoadoutItemAssetIds.Add(item.AssetId);
            }

            CreatureStats.OnSaveGamePreSerialize();

            foreach (var special in SpecialStatuses)
            {
                if (special != null)
                {
                    special.OnSaveGamePreSerialize();
                }
            }

            StatusEffectList.OnSaveGamePreSerialize();
        }

        /// <summary>
        /// Loadout items are added to the list directly, not through EquipLoadoutItem, so this
        /// method does not reapply their effects. Slot ids are resolved through the deck manager
        /// without sending EquipCard messages.
        /// </summary>
        public override void OnSaveGameDeserialized()
        {
            base.OnSaveGameDeserialized();

            if (_serializedLoadoutItemAssetIds != null)
            {
                foreach (var itemAssetId in _serializedLoadoutItemAssetIds)
                {
                    LoadoutItems.Add(EngineDataManager.Instance.GetLoadoutItem(itemAssetId));
                }
            }

            // The focus tile is restored only when a valid position was saved.
            if (_serializedFocusTilePos != Pos.InvalidPos)
            {
                FocusTile = Game.Instance.TileManager.GetTile(_serializedFocusTilePos);
            }

            for (var i = 0; i < MaxItemSlots; ++i)
            {
                InstanceId instanceId;
                if (_serializedEquippedItemCardInstanceIds != null && _serializedEquippedItemCardInstanceIds.TryGetValue(i, out instanceId))
                {
                    var card = Game.Instance.DeckManager.GetCardByInstanceId(instanceId);

                    // A slot whose id doesn't resolve to a card stays empty.
                    if (card != null)
                    {
                        EquippedItems.Add(card);
                        EquippedCards.Add(card);
                        Log.Assert(EquippedItemSlots[i] == null);

                        EquippedItemSlots[i] = card;
                    }
                }
            }

            for (var i = 0; i < MaxFollowerSlots; ++i)
            {
                InstanceId instanceId;
                if (_serializedEquippedFollowerCardInstanceIds != null && _serializedEquippedFollowerCardInstanceIds.TryGetValue(i, out instanceId))
                {
                    var card = Game.Instance.DeckManager.GetCardByInstanceId(instanceId);

                    if (card != null)
                    {
                        EquippedFollowers.Add(card);
                        EquippedCards.Add(card);
                        Log.Assert(EquippedFollowerSlots[i] == null);

                        EquippedFollowerSlots[i] = card;
                    }
                }
            }

            CreatureStats.OnSaveGameDeserialized();

            foreach (var special in SpecialStatuses)
            {
                if (special != null)
                {
                    special.OnSaveGameDeserialized();
                }
            }
            StatusEffectList.OnSaveGameDeserialized();
        }

        #endregion

        /// <summary>
        /// Runs only on the authority and does not equip anything locally: each initial card's
        /// effect is precalculated and sent in an authority network event with the card's asset id
        /// and a newly generated instance id.
        /// </summary>
        public void EquipStartingCards()
        {
            if (Game.Instance.IsAuthority)
            {
                // Start bosses with any equippable card they're meant to have equipped
                foreach (var equippableCardAssetId in Game.Instance.CreatureManager.GetInitialEquippedCardsForCreature(this))
                {
                    var card = EngineDataManager.Instance.GetCard(equippableCardAssetId);
                    var precalculatedResult = PrecalculateCardEffectResult(card, false);
                    NetworkGameEvent<NetworkGameEvents.CreatureEquipTemporaryCard, InstanceId, GameDatabaseAssetId, PrecalculatedEffectResult, InstanceId>
                        .SendAsAuthority(InstanceId, equippableCardAssetId, precalculatedResult, Game.Instance.GenerateInstanceId());
                }
            }
        }

        /// <summary>
        /// Unlike starting cards, loadout items are equipped directly on every instance, with no
        /// authority check.
        /// </summary>
        public void EquipStartingLoadoutItems()
        {
            foreach (var item in Game.Instance.CreatureManager.GetInitialLoadoutItemsForCreature(this))
            {
                EquipLoadoutItem(item);
            }
        }

        #region LoadoutItem Functions

        /// <summary>
        /// Deals 1 health damage to the target, sourced as a loadout item, with this creature's
        /// stats passed as the source. If no listener accepts the damage transaction, the damage is
        /// applied immediately.
        /// </summary>
        public void BowStrike(Creature target, SimpleTransaction animationTransaction)
        {
            var creatureBowStrikeTransaction = SimpleTransaction.Create(() =>
            {
                target.CreatureStats.ChangeStatRelative(CreatureStatsType.Health,
                                                        -1,
                                                        CreatureHealthChangeSource.LoadoutItem,
                                                        CreatureResourceChangeSource.None,
                                                        CreatureStats);
            });
            Message.BowStrike.Send(this, target, animationTransaction, creatureBowStrikeTransaction, LogTag.Gameplay);
            if (!creatureBowStrikeTransaction.Accepted)
            {
                creatureBowStrikeTransaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Only relays the animation transaction; this method applies no status change itself.
        /// </summary>
        public void NinjaStealth(SimpleTransaction animationTransaction)
        {
            Message.NinjaStealth.Send(this, animationTransaction, LogTag.Gameplay);
        }

        #endregion
    }
}
