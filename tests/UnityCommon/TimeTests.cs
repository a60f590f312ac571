/*
 * Checks the game's Time wrapper over UnityEngine.Time, where the game scale, debug multiplier and
 * pause combine. Also checks that real-time waits go on while the game is paused.
 */
using System.Collections;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;

namespace Tests.UnityCommon
{
	public class TimeTests
	{
		class Waiter : MonoBehaviour
		{
			public bool Done;
			public IEnumerator Wait(float seconds)
			{
				yield return Coroutines.WaitForRealSeconds(seconds);
				Done = true;
			}
		}

		[Fact]
		public void GameScaleDebugMultiplierAndPauseApplyToTheClock()
		{
			global::Time.timeScale = 0.5f;
			global::Time.debugTimeScale = 2f;
			// A game scale of 0.5 times the debug multiplier of 2 gives 1.
			Assert.Equal(1f, UnityEngine.Time.timeScale);
			global::Time.paused = true;
			Assert.Equal(0f, UnityEngine.Time.timeScale);
			Assert.Equal(0f, global::Time.timeScale);
			global::Time.paused = false;
			Assert.Equal(1f, UnityEngine.Time.timeScale);
			// Both scales are put back because they stay set for later tests.
			global::Time.debugTimeScale = 1f;
			global::Time.timeScale = 1f;
		}

		[Fact]
		public void WaitForRealSecondsRunsWhileGameTimeIsPaused()
		{
			Scene.Start();
			global::Time.paused = true;
			Waiter waiter = new GameObject("waiter").AddComponent<Waiter>();
			waiter.StartCoroutine(waiter.Wait(0.05f));
			float gameTime = UnityEngine.Time.time;
			Scene.Frames(2);
			Assert.False(waiter.Done);
			// Ten frames of 10 ms each give about 100 ms of real time, past the 0.05 s wait.
			Scene.Frames(10, 10);
			global::Time.paused = false;
			Assert.True(waiter.Done);
			// Game time didn't advance while paused.
			Assert.Equal(gameTime, UnityEngine.Time.time);
		}
	}
}
