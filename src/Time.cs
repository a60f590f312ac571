/*
 * Wraps UnityEngine.Time with pass-through properties and adds a layered time scale. A game scale,
 * a debug multiplier and a pause flag are kept here and combined into the engine's scale. Setting
 * any of the three recomputes the engine value, so the setters may be called in any order.
 */
using UnityEngine;

public static class Time
{
	static bool _paused = false;
	static float _timeScale = 1f;
	static float _debugTimeScale = 1f;

	public static int captureFramerate
	{
		get { return UnityEngine.Time.captureFramerate; }
		set { UnityEngine.Time.captureFramerate = value; }
	}

	public static float deltaTime
	{
		get { return UnityEngine.Time.deltaTime; }
	}

	public static float fixedDeltaTime
	{
		get { return UnityEngine.Time.fixedDeltaTime; }
	}

	public static float fixedTime
	{
		get { return UnityEngine.Time.fixedTime; }
	}

	public static int frameCount
	{
		get { return UnityEngine.Time.frameCount; }
	}

	public static float maximumDeltaTime
	{
		get { return UnityEngine.Time.maximumDeltaTime; }
		set { UnityEngine.Time.maximumDeltaTime = value; }
	}

	public static float realtimeSinceStartup
	{
		get { return UnityEngine.Time.realtimeSinceStartup; }
	}

	public static float smoothDeltaTime
	{
		get { return UnityEngine.Time.smoothDeltaTime; }
	}

	public static float time
	{
		get { return UnityEngine.Time.time; }
	}

	public static float realTimeScale
	{
		get { return UnityEngine.Time.timeScale; }
	}

	public static float timeScale
	{
		// Reports the game scale without the debug multiplier, so game code never sees debug
		// speed-ups; realTimeScale gives the engine's combined value.
		get { return _paused ? 0f : _timeScale; }
		set
		{
			_timeScale = value;
			// Example: scale 0.5 with debug 4 gives an engine scale of 2; while paused the engine
			// gets 0 whatever the other values are.
			UnityEngine.Time.timeScale = _paused ? 0f : _timeScale * _debugTimeScale;
		}
	}

	public static float debugTimeScale
	{
		get { return _debugTimeScale; }
		set
		{
			_debugTimeScale = value;
			// Reassigning the stored scale pushes the new product to the engine.
			timeScale = _timeScale;
		}
	}

	public static bool paused
	{
		get { return _paused; }
		set
		{
			_paused = value;
			timeScale = _timeScale;
		}
	}

	public static float timeSinceLevelLoad
	{
		get { return UnityEngine.Time.timeSinceLevelLoad; }
	}

	public static float unscaledDeltaTime
	{
		get { return UnityEngine.Time.unscaledDeltaTime; }
	}

	public static float unscaledTime
	{
		get { return UnityEngine.Time.unscaledTime; }
	}
}
