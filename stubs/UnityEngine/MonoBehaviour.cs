// Stand-in for the Unity engine: MonoBehaviour with coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Progress is only ever 0 or 1 here. Unity reports values in between while the operation
		/// runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
	}

	/// <summary>A running coroutine: a stack of enumerators, the innermost on top.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal float WaitUntil;
		internal bool Done;
		internal IEnumerator Root;
		internal int Frame;
	}

	public class MonoBehaviour : Behaviour
	{
		readonly List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { Root = routine };
			co.Stack.Push(routine);
			_coroutines.Add(co);
			Step(co, false, true);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.SendMessage(this, methodName) ?? EmptyRoutine());
		}

		static IEnumerator EmptyRoutine() { yield break; }

		public void StopAllCoroutines() { ClearCoroutines(); }

		internal void ClearCoroutines()
		{
			foreach (Coroutine co in _coroutines) co.Done = true;
			_coroutines.Clear();
		}

		/// <summary>
		/// Invoke runs as a coroutine here, so StopAllCoroutines also cancels a pending Invoke,
		/// which it does not do in Unity.
		/// </summary>
		public void Invoke(string methodName, float time) { StartCoroutine(InvokeRoutine(methodName, time)); }

		IEnumerator InvokeRoutine(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Engine.SendMessage(this, methodName);
		}

		internal void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (!co.Done && (endOfFrame || co.Frame != Time.frameCount)) Step(co, endOfFrame, false);
			}
			_coroutines.RemoveAll(c => c.Done);
		}

		static bool IsWaiting(Coroutine co, bool endOfFrame)
		{
			object w = co.Waiting;
			if (w == null) return endOfFrame;
			if (w is WaitForEndOfFrame) return !endOfFrame;
			if (endOfFrame) return true;
			if (w is WaitForSeconds) return Time.time < co.WaitUntil;
			if (w is Coroutine inner) return !inner.Done;
			if (w is AsyncOperation op) return !op.isDone;
			return false;
		}

		void Step(Coroutine co, bool endOfFrame, bool first)
		{
			if (!first && IsWaiting(co, endOfFrame)) return;
			co.Waiting = null;
			co.Frame = Time.frameCount;
			while (co.Stack.Count > 0 && !co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				if (!top.MoveNext())
				{
					co.Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction && !((CustomYieldInstruction)y).keepWaiting))
				{
					co.Stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds wfs) co.WaitUntil = Time.time + wfs.Seconds;
				co.Waiting = y;
				if (y is Coroutine inner && inner.Done) continue;
				return;
			}
			co.Done = true;
		}
	}
}
