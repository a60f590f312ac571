using System;
using System.Collections.Generic;

namespace RaldeRa
{
	/// <summary>
	/// A hand-off between a sender and whoever takes on the work: the taker accepts it, and
	/// completing it runs its complete actions once, in list order.
	/// </summary>
	public class SimpleTransaction
	{
		private readonly List<Action> _completeActions = new List<Action>();

		public bool Accepted { get; private set; }
		public bool Completed { get; private set; }

		protected SimpleTransaction()
		{
		}

		public static SimpleTransaction Create(Action onComplete)
		{
			var transaction = new SimpleTransaction();
			if (onComplete != null)
			{
				transaction._completeActions.Add(onComplete);
			}
			return transaction;
		}

		public void Accept()
		{
			Accepted = true;
		}

		/// <summary>Puts the action before those already there.</summary>
		public void InsertCompleteAction(Action action)
		{
			_completeActions.Insert(0, action);
		}

		public virtual void Complete()
		{
			if (Completed)
			{
				return;
			}
			Completed = true;
			foreach (Action action in _completeActions.ToArray())
			{
				action();
			}
		}

		public void AcceptAndComplete()
		{
			Accept();
			Complete();
		}
	}

	/// <summary>A transaction whose completion hands a result to its complete actions.</summary>
	public class SimpleTransaction<T>
	{
		private readonly List<Action<T>> _completeActions = new List<Action<T>>();

		public bool Accepted { get; private set; }
		public bool Completed { get; private set; }

		protected SimpleTransaction()
		{
		}

		public static SimpleTransaction<T> Create(Action<T> onComplete)
		{
			var transaction = new SimpleTransaction<T>();
			if (onComplete != null)
			{
				transaction._completeActions.Add(onComplete);
			}
			return transaction;
		}

		public void Accept()
		{
			Accepted = true;
		}

		public void InsertCompleteAction(Action<T> action)
		{
			_completeActions.Insert(0, action);
		}

		public virtual void Complete(T result)
		{
			if (Completed)
			{
				return;
			}
			Completed = true;
			foreach (Action<T> action in _completeActions.ToArray())
			{
				action(result);
			}
		}

		public void AcceptAndComplete(T result)
		{
			Accept();
			Complete(result);
		}
	}
}
