using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaldeRa.UnityCommon
{
	/// <summary>
	/// A state of a StateMachine: a component on the machine's object, enabled only while it is the
	/// current state.
	/// </summary>
	public abstract class BaseState : MonoBehaviour
	{
		public StateMachine StateMachine { get; internal set; }

		public virtual void StateEnter()
		{
		}

		public virtual void StateExit()
		{
		}
	}

	/// <summary>
	/// Runs one state at a time. A change exits the current state, then enters the new one (the
	/// same state is exited and entered again); a state may change state again while entering.
	/// </summary>
	public class StateMachine : MonoBehaviour
	{
		private readonly List<BaseState> _states = new List<BaseState>();

		public Action<BaseState> StateChangeAction { get; set; }
		public BaseState CurrentState { get; private set; }

		/// <summary>The first state entered.</summary>
		public BaseState StartState { get; private set; }

		public void AddState(BaseState state)
		{
			state.StateMachine = this;
			state.enabled = false;
			_states.Add(state);
		}

		/// <summary>The state of exactly this type; a subclass's state is another state.</summary>
		public T GetState<T>() where T : BaseState
		{
			return (T)_states.Find(s => s.GetType() == typeof(T));
		}

		public bool IsCurrentState<T>() where T : BaseState
		{
			return CurrentState != null && CurrentState.GetType() == typeof(T);
		}

		public void ChangeState<T>() where T : BaseState
		{
			ChangeState(GetState<T>());
		}

		public void ChangeState(BaseState state)
		{
			if (CurrentState != null)
			{
				CurrentState.StateExit();
				CurrentState.enabled = false;
			}
			if (StartState == null)
			{
				StartState = state;
			}
			CurrentState = state;
			state.enabled = true;
			state.StateEnter();
			// A state that changed state while entering has already been reported by that change.
			if (CurrentState == state && StateChangeAction != null)
			{
				StateChangeAction(state);
			}
		}
	}
}
