/*
 * Sends every message to the Unity console at log, warning or error level, building the text with
 * Format. A tagged trace puts the LogTag's name in brackets first, so LogTag.Dice prints "[Dice]
 * ...". FatalError and Assert also log at error level, with their own prefix. Assert and the Check
 * methods log only when the condition is false and never throw, so execution goes on past a failed
 * check.
 */
using System;
using RaldeRa.UnityCommon;

namespace RaldeRa
{
	public enum LogTag
	{
		Card,
		Dice,
		Game,
		Gameplay,
		KingsDec,
		Matchmaking,
		Network,
		NetworkGame,
		TurnManager,
	}

	/// <summary>
	/// The game's log. A failed assert or check is logged and execution goes on.
	/// </summary>
	public class Log : MonoBehaviourSingleton<Log>
	{
		public static void Trace(string format, params object[] args)
		{
			UnityEngine.Debug.Log(Format(format, args));
		}

		public static void Trace(LogTag tag)
		{
			UnityEngine.Debug.Log("[" + tag + "]");
		}

		public static void Trace(LogTag tag, string format, params object[] args)
		{
			UnityEngine.Debug.Log("[" + tag + "] " + Format(format, args));
		}

		public static void Warn(string format, params object[] args)
		{
			UnityEngine.Debug.LogWarning(Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			UnityEngine.Debug.LogError(Format(format, args));
		}

		public static void FatalError(string format, params object[] args)
		{
			UnityEngine.Debug.LogError("FATAL: " + Format(format, args));
		}

		public static void Assert(bool condition)
		{
			Assert(condition, "Assertion failed");
		}

		public static void Assert(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				// Environment.StackTrace is taken here, so the error entry shows where the failed
				// assert was called.
				UnityEngine.Debug.LogError("ASSERT: " + Format(format, args) + Environment.NewLine + Environment.StackTrace);
			}
		}

		public static void CheckWarn(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				Warn(format, args);
			}
		}

		public static void CheckError(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				Error(format, args);
			}
		}

		private static string Format(string format, object[] args)
		{
			// With no args the format is returned untouched, so literal braces such as "{x}" pass
			// through. With args, string.Format throws a FormatException on unbalanced braces.
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}
}
