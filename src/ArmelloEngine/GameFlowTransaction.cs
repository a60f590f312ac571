/*
 * Creates game-flow transactions, each tagged with a flow type and the turn taker it concerns, and
 * publishes the newest one as the game's active game-flow transaction. Completing or aborting
 * clears that active slot. Aborting also runs a list of abort actions and marks the transaction
 * aborted. The parameterless class and the one-parameter generic class hold the same logic and
 * differ only in the completion signature they inherit. A caller creates the transaction through
 * Create, accepts it, and then ends it with either Complete or Abort, and the asserts check that
 * only one of these happens.
 */
using System;
using System.Collections.Generic;

namespace RaldeRa.ArmelloEngine
{
    public class GameFlowTransaction : SimpleTransaction, IGameFlowTransaction
    {

        /// <summary>
        /// Abort runs these in list order. InsertAbortAction puts an action at the front, so it
        /// runs before every action added earlier, and AppendAbortAction puts it at the back:
        /// appending A, appending B and then inserting C runs C, A, B.
        /// </summary>
        private List<Action> _abortActionList = new List<Action>();

        public GameFlowTransactionType Type { get; private set; }
        public ITurnTaker TurnTaker { get; private set; }

        public bool Aborted { get; private set; }

        private GameFlowTransaction()
        {
        }

        /// <summary>
        /// The optional action becomes a completion action. Whatever transaction sat in the game's
        /// active slot is replaced by the new one, since the slot holds a single transaction.
        /// </summary>
        public static GameFlowTransaction Create(GameFlowTransactionType type, ITurnTaker turnTaker, Action action = null)
        {
            var result = new GameFlowTransaction()
            {
                Type = type,
                TurnTaker = turnTaker
            };

            if (action != null)
            {
                result.InsertCompleteAction(action);
            }

            Game.Instance.ActiveGameFlowTransaction = result;

            return result;
        }

        public void InsertAbortAction(Action action)
        {
            _abortActionList.Insert(0, action);
        }

        public void AppendAbortAction(Action action)
        {
            _abortActionList.Add(action);
        }

        /// <summary>
        /// The active slot is cleared before base completion runs the completion actions. This way,
        /// a completion action that creates a follow-up transaction leaves that new one active
        /// instead of having it wiped afterwards.
        /// </summary>
        public override void Complete()
        {
            Log.Assert(!Aborted, "Error - GameFlowTransaction is being Completed after being Aborted!");

            Game.Instance.ActiveGameFlowTransaction = null;
            base.Complete();
        }

        public void Abort()
        {
            // Aborting an unaccepted transaction only logs.
            Log.Assert(Accepted, "Error - GameFlowTransaction Aborted without being Accepted!");
            Log.Assert(!Aborted, "Error - GameFlowTransaction is being Aborted twice!");
            Log.Assert(!Completed, "Error - GameFlowTransaction is being Aborted after being Completed!");

            // The slot is cleared before the abort actions run, for the same reason as in
            // Complete. Aborted becomes true only after every action returns, so the actions
            // themselves still see it as false.
            Game.Instance.ActiveGameFlowTransaction = null;
            foreach (var action in _abortActionList)
            {
                action();
            }
            Aborted = true;
        }
    }

    /// <summary>
    /// This is the same flow as the class above, except that Create takes an Action&lt;TParam0&gt;
    /// as its completion action and completion takes one TParam0 value.
    /// </summary>
    public class GameFlowTransaction<TParam0> : SimpleTransaction<TParam0>, IGameFlowTransaction
    {

        private List<Action> _abortActionList = new List<Action>();

        public GameFlowTransactionType Type { get; private set; }
        public ITurnTaker TurnTaker { get; private set; }

        public bool Aborted { get; private set; }

        private GameFlowTransaction()
        {
        }

        public static GameFlowTransaction<TParam0> Create(GameFlowTransactionType type, ITurnTaker turnTaker, Action<TParam0> action = null)
        {
            var result = new GameFlowTransaction<TParam0>()
            {
                Type = type,
                TurnTaker = turnTaker
            };

            if (action != null)
            {
                result.InsertCompleteAction(action);
            }

            Game.Instance.ActiveGameFlowTransaction = result;

            return result;
        }

        public void InsertAbortAction(Action action)
        {
            _abortActionList.Insert(0, action);
        }

        public void AppendAbortAction(Action action)
        {
            _abortActionList.Add(action);
        }

        public override void Complete(TParam0 param0)
        {
            Log.Assert(!Aborted, "Error - GameFlowTransaction is being Completed after being Aborted!");

            // The slot is cleared before base completion, so a transaction created by a completion
            // action stays active.
            Game.Instance.ActiveGameFlowTransaction = null;
            base.Complete(param0);
        }

        public void Abort()
        {
            Log.Assert(Accepted, "Error - GameFlowTransaction Aborted without being Accepted!");
            Log.Assert(!Aborted, "Error - GameFlowTransaction is being Aborted twice!");
            Log.Assert(!Completed, "Error - GameFlowTransaction is being Aborted after being Completed!");

            Game.Instance.ActiveGameFlowTransaction = null;
            foreach (var action in _abortActionList)
            {
                action();
            }
            Aborted = true;
        }
    }
}
