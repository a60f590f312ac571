/*
 * Keeps the turn order and moves the game through day and night phases and the circadian clock.
 * TurnTakers holds every registered taker sorted by id. _turnList holds the ids taking turns this
 * phase, ordered by turn priority, and _turnIndex marks the current slot. Handlers registered in
 * Init drive each turn: the authority picks the next taker, activation sets the index and later
 * Current, start and end flip turn states, and prepare-to-take-action asks the current taker to
 * act. Phase changes run through PrepareToChangePhase, StartNewPhase and CompletePhaseChange, and
 * each step is announced through the nested Message types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using RaldeRa.Common;

namespace RaldeRa.ArmelloEngine
{
    /// <summary>
    /// Only members marked JsonProperty are saved: the phase state, Enabled, the current id, the
    /// index and the turn list. TurnTakers, PhaseChangeRequired and the pending prepare transaction
    /// are not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TurnManager
    {
        /// <summary>
        /// AddTurnTaker keeps this sorted by ascending id, which both the binary search and the
        /// player-slot lookup in GetTurnTaker depend on.
        /// </summary>
        public List<ITurnTaker> TurnTakers { get; private set; }

        [JsonProperty]
        public PhaseType CurrentPhase { get; private set; }

        [JsonProperty]
        public PhaseType NextPhase { get; private set; }

        [JsonProperty]
        public CircadianPeriod CircadianPeriod { get; private set; }

        [JsonProperty]
        public int PhaseCount { get; private set; }

        // turnIndex is equal to the number of turns since the beginning of gameplay (at the end of the beginning prologue)
        // We use phaseCount - 1 because phase count starts at 1, so when phaseCount==1 we are on turn index 0
        public int TurnIndex { get { return (PhaseCount - 1); } }

        /// <summary>
        /// Set from the activation event's flag when the turn list is about to wrap, and cleared by
        /// PrepareToChangePhase.
        /// </summary>
        public bool PhaseChangeRequired { get; private set; }

        /// <summary>
        /// Builds a new list on every read and resolves each id through the game's global
        /// TurnManager, not through this instance. An id that resolves to nothing yields a null
        /// entry.
        /// </summary>
        public List<ITurnTaker> TurnTakerOrderList
        {
            get
            {
                var turnTakerList = new List<ITurnTaker>();
                foreach (var turnTakerId in _turnList)
                {
                    turnTakerList.Add(Game.Instance.TurnManager.GetTurnTaker(turnTakerId));
                }
                return turnTakerList;
            }
        }

        /// <summary>
        /// Yields lazily and skips takers that are not Player, so it can produce fewer items than
        /// the turn list has.
        /// </summary>
        public IEnumerable<Player> PlayersInOrder
        {
            get
            {
                foreach (var turnTakerId in _turnList)
                {
                    var turnTaker = Game.Instance.TurnManager.GetTurnTaker(turnTakerId);
                    var player = turnTaker as Player;
                    if (player != null)
                    {
                        yield return player;
                    }
                }
            }
        }

        [JsonProperty]
        public bool Enabled { get; set; }

        /// <summary>
        /// The current taker is stored as an id so that it survives serialization. Current resolves
        /// the id on every read, and assigning null stores Invalid.
        /// </summary>
        [JsonProperty]
        private TurnTakerId _currentTurnTakerId = TurnTakerId.Invalid;
        public ITurnTaker Current
        {
            get { return Game.Instance.TurnManager.GetTurnTaker(_currentTurnTakerId); }
            private set { _currentTurnTakerId = (value != null) ? value.Id : TurnTakerId.Invalid; }
        }

        public TurnTakerId CurrentTurnTakerId { get { return _currentTurnTakerId; } }

        [JsonProperty]
        private int _turnIndex;

        [JsonProperty]
        private List<TurnTakerId> _turnList = new List<TurnTakerId>();

        /// <summary>
        /// Held from PrepareToChangePhase until that transaction completes, so that
        /// CompletePhaseChange can chain onto it.
        /// </summary>
        private SimpleTransaction _prepareToChangePhaseTransaction;

        public TurnManager()
        {
            TurnTakers = new List<ITurnTaker>();
        }

        /// <summary>
        /// Orders ids by their takers' TurnPriority. Equal priorities return 1 instead of 0, so a
        /// tie is never reported as equal.
        /// </summary>
        private class TurnPriorityComparer : IComparer<TurnTakerId>
        {
            public int Compare(TurnTakerId tt0, TurnTakerId tt1)
            {
                var priorityComp = Game.Instance.TurnManager.GetTurnTaker(tt0).TurnPriority.CompareTo(Game.Instance.TurnManager.GetTurnTaker(tt1).TurnPriority);
                return (priorityComp == 0) ? 1 : priorityComp;
            }
        }

        private static TurnPriorityComparer _priorityComparer = new TurnPriorityComparer();

        /// <summary>
        /// The turn event handlers only fire once they are registered here.
        /// </summary>
        public void Init()
        {
            NetworkGameEvent<NetworkGameEvents.StartTurn>.RegisterCallback(OnTurnTakerStartTurn);

            NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.RegisterCallback(OnTurnTakerEndTurn);

            NetworkGameEvent<NetworkGameEvents.TurnListMoveNext>.RegisterCallback(OnTurnListMoveNext);

            NetworkGameEvent<NetworkGameEvents.ActivateNewTurnTaker, TurnTakerId, bool>.RegisterCallback(OnActivateNewTurnTaker);

            NetworkGameEvent<NetworkGameEvents.PrepareToTakeAction>.RegisterCallback(OnPrepareToTakeAction);
        }

        /// <summary>
        /// Prologue games take all four phase values from the prologue config. Other games start
        /// with both phases set to Day and leave PhaseCount unchanged, so the first StartNewPhase
        /// makes Day current and Night next.
        /// </summary>
        public void Setup()
        {
            // set starting phase values 
            if (Game.Instance.IsPrologue)
            {
                CurrentPhase = Game.Instance.PrologueConfig.StartCurrentPhase;
                NextPhase = Game.Instance.PrologueConfig.StartNextPhase;
                CircadianPeriod = Game.Instance.PrologueConfig.StartCircadianPeriod;
                PhaseCount = Game.Instance.PrologueConfig.StartPhaseCount;
            }
            else
            {
                CurrentPhase = PhaseType.Day;
                NextPhase = PhaseType.Day;
            }

            Enabled = true;
        }

        public void PrepareToChangePhase(SimpleTransaction prepareToChangePhaseTransaction)
        {
            // reset it here so we don't go right back into it
            PhaseChangeRequired = false;

            // Set the circadian clock to the beginning of the new phase at the beginning of the prepare phase
            SetCircadianPeriod((NextPhase == PhaseType.Day) ? CircadianPeriod.SixAm : CircadianPeriod.EightPm);

            // The completion action drops the reference, so once the prepare transaction has
            // finished, CompletePhaseChange completes its transaction at once instead of chaining
            // onto a finished one.
            _prepareToChangePhaseTransaction = prepareToChangePhaseTransaction;
            prepareToChangePhaseTransaction.InsertCompleteAction(() => _prepareToChangePhaseTransaction = null);

            TurnManager.Message.PrepareToChangePhase.Send(NextPhase, prepareToChangePhaseTransaction, LogTag.Gameplay);
        }

        public void CompletePhaseChange(SimpleTransaction changePhaseCompleteTransaction)
        {
            // Complete the prepare phase transaction after we complete the phase
            if (_prepareToChangePhaseTransaction != null)
            {
                // The transaction is accepted now but completes only when the prepare transaction
                // does, because its Complete is added to that transaction's completion actions.
                changePhaseCompleteTransaction.Accept();
                _prepareToChangePhaseTransaction.InsertCompleteAction(changePhaseCompleteTransaction.Complete);
            }
            else
            {
                changePhaseCompleteTransaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Worked example: starting from Setup's Day/Day with PhaseCount 0, the first call skips
        /// PhaseEnd, makes Day current and Night next, and sets PhaseCount to 1. The next call ends
        /// Day, starts Night and sets PhaseCount to 2.
        /// </summary>
        public void StartNewPhase(SimpleTransaction phaseChangeTransaction)
        {
            if (PhaseCount >= 1) // don't send on boot
            {
                // Fire the end phase message
                TurnManager.Message.PhaseEnd.Send(CurrentPhase, LogTag.Game);
            }

            CurrentPhase = NextPhase;
            NextPhase = (CurrentPhase == PhaseType.Day) ? PhaseType.Night : PhaseType.Day;
            PhaseCount++;

            // Fire the begin phase message
            TurnManager.Message.PhaseStart.Send(CurrentPhase, LogTag.Game);
            if (CurrentPhase == PhaseType.Day)
            {
                TurnManager.Message.DayPhaseStart.Send(LogTag.Game);
            }
            else
            {
                TurnManager.Message.NightPhaseStart.Send(LogTag.Game);
            }

            // Complete the flow transaction
            TurnManager.Message.PhaseChangeComplete.Send(phaseChangeTransaction);
            // If no PhaseChangeComplete listener accepted the transaction, it is accepted and
            // completed here so that it still finishes. A listener that did accept it is left to
            // complete it.
            if (phaseChangeTransaction != null && !phaseChangeTransaction.Accepted)
            {
                phaseChangeTransaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Setting the period it already has sends no message.
        /// </summary>
        public void SetCircadianPeriod(CircadianPeriod period)
        {
            if (period != CircadianPeriod)
            {
                CircadianPeriod = period;
                TurnManager.Message.CircadianPeriodChanged.Send(CircadianPeriod);
            }
        }

        /// <summary>
        /// Only the turn list is emptied; TurnTakers, _turnIndex and the current id stay as they
        /// are.
        /// </summary>
        public void Reset()
        {
            _turnList.Clear();
        }

        /// <summary>
        /// Ids below 1 + MaxPlayers are taken as player ids and read directly from index id - 1,
        /// which relies on players holding the lowest ids and therefore the first slots of the
        /// sorted list. For example, id 3 reads TurnTakers[2]. Other ids go through the binary
        /// search and give null when absent.
        /// </summary>
        public ITurnTaker GetTurnTaker(TurnTakerId id)
        {
            if (id == TurnTakerId.Invalid)
            {
                return null;
            }
            else if ((int)id < 1 + Game.MaxPlayers)
            {
                // This is a Player Id, so we are more likely to find the TurnTaker directly in the list
                return (Player)TurnTakers[(int)id - 1];
            }
            else
            {
                // This is not a Player Id, so use a binary search to find it in the turn taker list
                var index = BinarySearchTurnTaker(id);
                return (index >= 0) ? TurnTakers[index] : null;
            }
        }

        /// <summary>
        /// Follows the List.BinarySearch contract: it returns the index when found, otherwise the
        /// bitwise complement of the insertion point, which is negative. Example with ids 1, 2, 5
        /// and a search for 4: i=1 moves lo to 2, i=2 moves hi to 1, the loop ends, and ~2 = -3 is
        /// returned.
        /// </summary>
        private int BinarySearchTurnTaker(TurnTakerId id)
        {
            int lo = 0;
            int hi = TurnTakers.Count - 1;

            while (lo <= hi)
            {
                int i = lo + ((hi - lo) >> 1);
                int order = id.CompareTo(TurnTakers[i].Id);

                if (order == 0) return i;
                if (order < 0)
                {
                    hi = i - 1;
                }
                else
                {
                    lo = i + 1;
                }
            }
            return ~lo;
        }

        public void AddTurnTaker(ITurnTaker turnTaker)
        {
            // Do a binary search on the list of turn takers to find the current index of the id, or the index that we should insert it at
            var index = BinarySearchTurnTaker(turnTaker.Id);
            Log.Assert(index < 0, "Adding a TurnTaker: {0} to the TurnTaker list that has the same Id as an existing TurnTaker: {1} in the list", turnTaker, turnTaker.Id);
            // Complementing the miss gives the insertion point. For example, -3 becomes 2, so the
            // new id lands before 5 and the id order holds.
            index = ~index;

            // Insert the turn taker into the proper position and tricker update to turntaker priority list
            TurnTakers.Insert(index, turnTaker);

            if (!_turnList.Contains(turnTaker.Id))
            {
                AddTurnTakerToTurnList(turnTaker);
            }
        }

        /// <summary>
        /// With removeFromTurnList false, the id stays in _turnList, and a later AddTurnTaker with
        /// that id does not list it a second time.
        /// </summary>
        public void RemoveTurnTaker(ITurnTaker turnTaker, bool removeFromTurnList = true)
        {
            if (removeFromTurnList)
            {
                RemoveTurnTakerFromTurnList(turnTaker);
            }
            TurnTakers.Remove(turnTaker);
        }

        /// <summary>
        /// Like every handler here, when disabled it still accepts and completes the event so that
        /// the event finishes. Otherwise it marks the current taker on turn, announces it, and
        /// calls StartTurn.
        /// </summary>
        private void OnTurnTakerStartTurn(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
        {
            if (!Enabled)
            {
                networkEventProcessedTransaction.AcceptAndComplete();
                return;
            }

            Game.Instance.StartGameplayState(GameplayState.TakingTurn);

            Log.Trace(LogTag.Gameplay, "");
            Log.Trace(LogTag.Gameplay, "--- Start Turn --------------------------------------------------------------------------------------------------------");
            Log.Trace(LogTag.Gameplay, "{0}", Current);
            Log.Trace(LogTag.Gameplay, "");
            Current.TurnState = TurnState.OnTurn;

            TurnManager.Message.TurnTakerStartTurn.Send(Current, LogTag.TurnManager);

            Current.StartTurn();

            networkEventProcessedTransaction.AcceptAndComplete();
        }

        private void OnTurnTakerEndTurn(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, TurnTakerId turnTakerId)
        {
            if (!Enabled)
            {
                networkEventProcessedTransaction.AcceptAndComplete();
                return;
            }

            // The TakingTurn state ends and EndingTurn begins. EndingTurn completes only when the
            // event transaction does, and that transaction is handed to the taker's EndTurn.
            Game.Instance.CompleteGameplayState(GameplayState.TakingTurn);
            networkEventProcessedTransaction.InsertCompleteAction(() => Game.Instance.CompleteGameplayState(GameplayState.EndingTurn));
            Game.Instance.StartGameplayState(GameplayState.EndingTurn);

            TurnManager.Message.TurnTakerEndTurn.Send(Current, LogTag.TurnManager);

            if (Current != null)
            {
                if (Current.IncreaseCircadianPeriod)
                {
                    // Advances one period and wraps, so the last value before EnumSize goes back
                    // to value 0.
                    var newPeriod = (CircadianPeriod)(((int)CircadianPeriod + 1) % ((int)CircadianPeriod.EnumSize));
                    SetCircadianPeriod(newPeriod);
                }

                Log.Assert(Current.Id == turnTakerId, "Error - Current turn taker is {0}, but end turn called for turn taker {1} (id: {2})", Current, Game.Instance.TurnManager.GetTurnTaker(turnTakerId), turnTakerId);
                Current.TurnState = TurnState.OffTurn;
                Current.EndTurn(networkEventProcessedTransaction);
            }
            else
            {
                networkEventProcessedTransaction.AcceptAndComplete();
            }
        }

        private void AddTurnTakerToTurnList(ITurnTaker turnTaker)
        {
            // Takers not active in the current phase are never listed. On the game's first turn,
            // takers flagged IgnoreFirstTurn are left out as well.
            var isInitialTurn = Game.Instance.TurnIndex == 0;
            if (turnTaker.ActivePhases.Contains(CurrentPhase))
            {
                if (!isInitialTurn || !turnTaker.IgnoreFirstTurn)
                {
                    _turnList.InsertInOrder(turnTaker.Id, _priorityComparer);
                }
            }

            // if the turn taker has been inserted at or before the current turnIndex we need to
            // increment the turnIndex so our current taker doesn't change
            var turnTakerTurnIndex = _turnList.IndexOf(turnTaker.Id);
            // For example, with _turnIndex 1, a taker inserted at slot 0 or 1 pushes the current
            // taker to slot 2, and the index follows to 2. A taker that was not listed gives -1
            // and leaves the index alone.
            if (turnTakerTurnIndex >= 0 && turnTakerTurnIndex <= _turnIndex)
            {
                _turnIndex++;
            }

            TurnManager.Message.TurnTakerAdd.Send(turnTaker);
        }

        private void RemoveTurnTakerFromTurnList(ITurnTaker turnTaker)
        {
            // The message is sent before the list changes, so listeners can still find the taker
            // in the turn list.
            TurnManager.Message.TurnTakerRemove.Send(turnTaker);

            // if the turn taker has been removed before the current turnIndex or at position 0 (which would mean the list is now empty)
            // we need to decrement the turnIndex so our current taker doesn't change
            var turnTakerTurnIndex = _turnList.IndexOf(turnTaker.Id);
            // Removing at or before the current slot shifts later entries down by one, so
            // decrementing keeps the same taker current; removing the current taker at position 0
            // leaves -1, so the next in the list is the new first taker.
            if (turnTakerTurnIndex >= 0 && turnTakerTurnIndex <= _turnIndex)
            {
                _turnIndex--;
            }

            _turnList.Remove(turnTaker.Id);
        }

        public ITurnTaker GetNextInTurnList()
        {
            // Wraps past the end: with three entries and _turnIndex 2, the next taker is in slot
            // 0.
            var nextInList = (_turnIndex + 1) % _turnList.Count;
            return GetTurnTaker(_turnList[nextInList]);
        }

        public void LogTurnList()
        {
            Log.Trace(LogTag.Gameplay, "Turn List (count: {0})", _turnList.Count);
            for (int i = 0; i < _turnList.Count; ++i)
            {
                var turnTakerId = _turnList[i];
                Log.Trace(LogTag.Gameplay, "    {0,2}: Turn Id: {1,5}, {2}", i, turnTakerId, Game.Instance.TurnManager.GetTurnTaker(turnTakerId));
            }
        }

        /// <summary>
        /// Only the authority picks the next taker. Other peers just acknowledge this event and
        /// learn the choice from the ActivateNewTurnTaker event the authority sends.
        /// </summary>
        private void OnTurnListMoveNext(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
        {
            if (!Enabled)
            {
                networkEventProcessedTransaction.AcceptAndComplete();
                return;
            }

            if (Game.Instance.IsAuthority)
            {
                var nextTurnTaker = GetNextInTurnList();
                if (nextTurnTaker != null)
                {
                    var player = nextTurnTaker as RemotePlayer;
                    // A departed player's program is gone: the authority stays here and ends that turn.
                    if (player != null && player.PlayerGameState == PlayerGameState.Left)
                    {
                        player = null;
                    }
                    // When the next taker is a remote player still in the game, authority is
                    // handed to that player before the activation event is sent.
                    if (player != null)
                    {
                        Log.Trace(LogTag.Gameplay, "OnTurnListMoveNext - changing authority player id from {0} to {1}", Game.Instance.AuthorityPlayerId, player.Info.Id);
                        NetworkGameEvent<NetworkGameEvents.SwitchAuthority, PlayerId>.SendAsAuthority(player.Info.Id);
                    }
                    else
                    {
                        Log.Trace(LogTag.Gameplay, "OnTurnListMoveNext - non player with id {0}", nextTurnTaker.Id);
                    }
                    Log.Trace(LogTag.Gameplay, "OnTurnListMoveNext({0}.turnTakerId:{1})", nextTurnTaker.Creature, nextTurnTaker.Id);
                    Log.Trace(LogTag.Gameplay, "turnIndex: {0} current: {1}.turnTakerId:{2}", _turnIndex, Current != null ? Current.Creature : null, Current != null ? Current.Id : TurnTakerId.Invalid);
                    LogTurnList();

                    // True when the current slot is the last one, so this move wraps to slot 0.
                    // With four entries and _turnIndex 3, the flag is set.
                    var phaseChangeRequired = _turnIndex == (_turnList.Count - 1);
                    NetworkGameEvent<NetworkGameEvents.ActivateNewTurnTaker, TurnTakerId, bool>.SendAsAuthority(nextTurnTaker.Id, phaseChangeRequired);
                }
            }

            networkEventProcessedTransaction.AcceptAndComplete();
        }

        /// <summary>
        /// Runs on every peer. The index is updated at once, but Current changes only when the
        /// event transaction completes, which also ends the ActivatingTurnTaker state.
        /// </summary>
        private void OnActivateNewTurnTaker(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, TurnTakerId newTurnTakerId, bool phaseChangeRequired)
        {
            Log.Trace(LogTag.Gameplay, "OnActivateNewTurnTaker - changing turn taker to id {0}", newTurnTakerId);

            // Update the index and make the new turn taker current
            var newTurnTaker = GetTurnTaker(newTurnTakerId);
            if (newTurnTaker != null)
            {
                // Update states
                _turnIndex = _turnList.IndexOf(newTurnTakerId);
                PhaseChangeRequired = phaseChangeRequired;

                networkEventProcessedTransaction.InsertCompleteAction(() =>
                    {
                        var previousTurnTaker = Current;
                        // Update current
                        Current = GetTurnTaker(_turnList[_turnIndex]);
                        TurnManager.Message.CurrentTurnTakerChanged.Send(Current, previousTurnTaker, LogTag.TurnManager);

                        Game.Instance.CompleteGameplayState(GameplayState.ActivatingTurnTaker);
                    });
                Game.Instance.StartGameplayState(GameplayState.ActivatingTurnTaker);
                newTurnTaker.TurnState = TurnState.PreparingTurn;

                TurnManager.Message.ActivateNewTurnTaker.Send(newTurnTaker, networkEventProcessedTransaction, LogTag.TurnManager);
                // The assert checks that an ActivateNewTurnTaker listener accepted the
                // transaction. The fallback below accepts and completes it when none did, or when
                // the id resolved to no taker.
                Log.Assert(networkEventProcessedTransaction.Accepted, "OnActivateNewTurnTaker - turnTakerActivatedTransaction not accepted!");
            }

            if (!networkEventProcessedTransaction.Accepted)
            {
                networkEventProcessedTransaction.AcceptAndComplete();
            }
        }

        /// <summary>
        /// Runs only on the authority. A taker flagged ForcedToEndTurn while on turn gets an
        /// EndTurn event instead. Otherwise the taker prepares, and acts only if it is still on
        /// turn when preparation calls back.
        /// </summary>
        private void OnPrepareToTakeAction(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
        {
            if (!Enabled)
            {
                networkEventProcessedTransaction.AcceptAndComplete();
                return;
            }

            if (Game.Instance.IsAuthority)
            {
                if (!ProcessForcedToEndTurn(Current))
                {
                    // The taker is captured so that the callback acts on the taker that prepared,
                    // even if Current changes before the callback runs.
                    var turnTaker = Current;
                    turnTaker.PrepareToTakeAction(() =>
                    {
                        if (turnTaker.TurnState == TurnState.OnTurn)
                        {
                            turnTaker.TakeAction();
                        }
                    });
                }
            }

            networkEventProcessedTransaction.AcceptAndComplete();
        }

        /// <summary>
        /// In multiplayer it only logs an error. The new index is not range-checked.
        /// </summary>
        public void OverrideTurnIndex(int turnIndex)
        {
            Log.CheckError(!Game.Instance.IsMultiplayer, "Cannot use TurnManager.OverrideTurnIndex in GameMode.Multiplayer.");
            if (!Game.Instance.IsMultiplayer)
            {
                _turnIndex = turnIndex;
            }
        }

        /// <summary>
        /// Rebuilds the turn list from scratch, going through TurnTakers in id order and inserting
        /// each one by priority, then resets the index to 0 and makes the first slot current.
        /// </summary>
        public void UpdateTurnList()
        {
            var isInitialTurn = Game.Instance.TurnIndex == 0;

            _turnIndex = 0;
            _turnList = new List<TurnTakerId>();
            foreach (var turnTaker in TurnTakers)
            {
                if (turnTaker.ActivePhases.Contains(CurrentPhase))
                {
                    if (!isInitialTurn || !turnTaker.IgnoreFirstTurn)
                    {
                        _turnList.InsertInOrder(turnTaker.Id, _priorityComparer);
                    }
                }
            }

            Current = Game.Instance.TurnManager.GetTurnTaker(_turnList[_turnIndex]);
        }

        /// <summary>
        /// The flag is cleared either way. It returns true only when the taker was already on turn
        /// and an EndTurn event was sent, so a taker flagged before its turn starts just loses the
        /// flag.
        /// </summary>
        public bool ProcessForcedToEndTurn(ITurnTaker turnTaker)
        {
            if (turnTaker.ForcedToEndTurn)
            {
                turnTaker.ForcedToEndTurn = false;              // complete forced to end turn state

                if (turnTaker.TurnState == TurnState.OnTurn)    // If we have already started the turn we need to force de the proper end turn call. Otherwise just clean up and give up.
                {
                    NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(turnTaker.Id);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Message types used as keys for Send. Each type's generic arguments after itself give the
        /// payload sent with it.
        /// </summary>
        public class Message
        {
            // General Turn Taker
            public class TurnTakerStartTurn : IMessage<TurnTakerStartTurn, ITurnTaker> { }
            public class TurnTakerChangeTurnState : IMessage<TurnTakerChangeTurnState, ITurnTaker> { }
            public class TurnTakerEndTurn : IMessage<TurnTakerEndTurn, ITurnTaker> { }
            public class CurrentTurnTakerChanged : IMessage<CurrentTurnTakerChanged, ITurnTaker, ITurnTaker> { }

            // turnlist, activateing turn taker
            public class TurnTakerAdd : IMessage<TurnTakerAdd, ITurnTaker> { }
            public class TurnTakerRemove : IMessage<TurnTakerRemove, ITurnTaker> { }
            public class ActivateNewTurnTaker : IMessage<ActivateNewTurnTaker, ITurnTaker, SimpleTransaction> { }

            // Phase messages
            public class PhaseStart : IMessage<PhaseStart, PhaseType> { }
            public class PhaseEnd : IMessage<PhaseEnd, PhaseType> { }
            public class DayPhaseStart : IMessage<DayPhaseStart> { }
            public class NightPhaseStart : IMessage<NightPhaseStart> { }
            public class PhaseChangeComplete : IMessage<PhaseChangeComplete, SimpleTransaction> { }
            public class CircadianPeriodChanged : IMessage<CircadianPeriodChanged, CircadianPeriod> { }
            public class PrepareToChangePhase : IMessage<PrepareToChangePhase, PhaseType, SimpleTransaction> { }

            // master client
            public class SwitchMasterClient : IMessage<SwitchMasterClient, PlayerId> { }
        }
    }
}
