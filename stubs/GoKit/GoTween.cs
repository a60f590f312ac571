// Stand-in for the GoKit tween library: a tween runs float properties of its target to their end
// values over its duration, on the frame loop of a Go object made on first use, linearly, then
// calls its completion handler.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Go.to puts each GoTween in the shared Tweens list and makes a lasting Go object the first time.
/// Each Update, LateUpdate or FixedUpdate steps only the tweens of that update type, setting the
/// target's properties by reflection. A finished tween leaves the list. Run walks a copy of the
/// list and checks membership, so tweens killed during a step are skipped.
/// </summary>
public enum GoUpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

public class GoTweenConfig
{
	internal readonly List<KeyValuePair<string, float>> FloatProps = new List<KeyValuePair<string, float>>();
	internal GoUpdateType UpdateType;
	internal Action<AbstractGoTween> OnComplete;

	public GoTweenConfig floatProp(string propertyName, float endValue)
	{
		FloatProps.Add(new KeyValuePair<string, float>(propertyName, endValue));
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		UpdateType = updateType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		OnComplete = onComplete;
		return this;
	}
}

public abstract class AbstractGoTween
{
	public float duration { get; protected set; }
}

public class GoTween : AbstractGoTween
{
	internal readonly object Target;
	readonly GoTweenConfig _config;
	float[] _start;
	float _elapsed;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		Target = target;
		this.duration = duration;
		_config = config;
	}

	internal GoUpdateType UpdateType { get { return _config.UpdateType; } }

	/// <summary>Advances the tween; true once it has completed.</summary>
	internal bool Step(float deltaTime)
	{
		if (_start == null) _start = _config.FloatProps.ConvertAll(p => Convert.ToSingle(Property(p.Key).GetValue(Target))).ToArray();
		_elapsed += deltaTime;
		float t = duration <= 0 ? 1f : Mathf.Clamp01(_elapsed / duration);
		for (int i = 0; i < _start.Length; i++)
		{
			Property(_config.FloatProps[i].Key).SetValue(Target, Mathf.LerpUnclamped(_start[i], _config.FloatProps[i].Value, t));
		}
		if (t < 1f) return false;
		_config.OnComplete?.Invoke(this);
		return true;
	}

	PropertyInfo Property(string name)
	{
		return Target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}
}

public partial class Go
{
	static Go _instance;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (_instance == null)
		{
			var go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<Go>();
		}
		var tween = new GoTween(target, duration, config);
		Tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target)
	{
		Tweens.RemoveAll(t => t.Target == target);
	}

	void Update()
	{
		Run(GoUpdateType.Update, Time.deltaTime);
		Run(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
	}

	void LateUpdate() { Run(GoUpdateType.LateUpdate, Time.deltaTime); }

	void FixedUpdate() { Run(GoUpdateType.FixedUpdate, Time.fixedDeltaTime); }

	static void Run(GoUpdateType type, float deltaTime)
	{
		foreach (GoTween tween in Tweens.ToArray())
		{
			if (tween.UpdateType == type && Tweens.Contains(tween) && tween.Step(deltaTime)) Tweens.Remove(tween);
		}
	}
}
