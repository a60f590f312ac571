// Stand-in for the Unity engine's player loop: it keeps the live objects, calls the message
// methods by name (public or private, as Unity does), runs coroutines and frames, and loads scenes
// through builders that the host program registers. No renderer is rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Object> _pendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> _sceneList = new List<string>();
		static string _pendingScene;
		internal static readonly Stopwatch Clock = Stopwatch.StartNew();
		static float _lastFrameReal;

		/// <summary>Set when Application.Quit is called; the host stops running frames.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Registers how a scene's objects are created, in build order (its index for LoadLevel(int)).</summary>
		public static void RegisterScene(string sceneName, Action build)
		{
			_sceneBuilders[sceneName] = build;
			if (!_sceneList.Contains(sceneName)) _sceneList.Add(sceneName);
		}

		internal static void Register(GameObject go) { Objects.Add(go); }

		internal static void RequestLoad(string sceneName) { _pendingScene = sceneName; }
		internal static void RequestLoad(int index) { _pendingScene = _sceneList[index]; }

		/// <summary>Loads a scene now: every object not kept with DontDestroyOnLoad is destroyed,
		/// the scene's builder runs, then every live behaviour gets OnLevelWasLoaded.</summary>
		public static void LoadScene(string sceneName)
		{
			_pendingScene = null;
			foreach (GameObject go in Objects.ToArray())
			{
				if (go.transform.parent == null && !go._dontDestroyOnLoad) Destroy(go, true);
			}
			Application.loadedLevelName = sceneName;
			Application.loadedLevel = _sceneList.IndexOf(sceneName);
			Time.OnLevelLoaded();
			Action build;
			if (_sceneBuilders.TryGetValue(sceneName, out build)) build();
			foreach (Behaviour b in LiveBehaviours()) SendMessage(b, "OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of
		/// frame, pending destroys and a pending level load.</summary>
		public static void RunFrame()
		{
			float now = (float)Clock.Elapsed.TotalSeconds;
			float unscaled = Time.frameCount == 0 && _lastFrameReal == 0 ? 0f : now - _lastFrameReal;
			_lastFrameReal = now;
			Time.Advance(unscaled);

			foreach (Behaviour b in LiveBehaviours())
			{
				if (!b._started && b.isActiveAndEnabled) { b._started = true; SendMessage(b, "Start"); }
			}
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Broadcast("Update");
			foreach (MonoBehaviour mb in LiveBehaviours().OfType<MonoBehaviour>()) mb.StepCoroutines(false);
			foreach (ParticleSystem ps in Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>())) ps.Simulate(Time.deltaTime);
			Broadcast("LateUpdate");
			FlushDestroys(); // objects destroyed this frame are gone before rendering, as in Unity
			Camera.RenderFrame();
			foreach (MonoBehaviour mb in LiveBehaviours().OfType<MonoBehaviour>()) mb.StepCoroutines(true);
			FlushDestroys();
			if (_pendingScene != null) LoadScene(_pendingScene);
		}

		/// <summary>Ends the run as Unity does: every live behaviour gets OnApplicationQuit.</summary>
		public static void Quit()
		{
			foreach (Behaviour b in LiveBehaviours()) SendMessage(b, "OnApplicationQuit");
		}

		static void FlushDestroys()
		{
			foreach (Object o in _pendingDestroy.ToArray()) Destroy(o, true);
			_pendingDestroy.Clear();
		}

		static void Broadcast(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b.isActiveAndEnabled && b._started) SendMessage(b, message);
			}
		}

		internal static List<Behaviour> LiveBehaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.Components.ToArray())
				{
					if (c is Behaviour b && !b._destroyed) list.Add(b);
				}
			}
			return list;
		}

		/// <summary>Calls a Unity message method by name, if the object's class declares one.</summary>
		public static object SendMessage(object target, string methodName, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), methodName);
			if (m == null) return null;
			int n = m.GetParameters().Length;
			object[] callArgs = n == 0 ? null : (args ?? new object[0]).Take(n).Concat(Enumerable.Repeat<object>(null, Math.Max(0, n - (args?.Length ?? 0)))).ToArray();
			object result = m.Invoke(target, callArgs);
			if (result is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			return result;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo m;
			if (_methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			}
			_methods[(type, name)] = m;
			return m;
		}

		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b._awoken) return;
			b._awoken = true;
			SendMessage(b, "Awake");
			if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) { b._onEnableCalled = true; SendMessage(b, "OnEnable"); }
		}

		internal static void SetEnabledState(Behaviour b, bool enabled)
		{
			if (enabled && !b._onEnableCalled) { b._onEnableCalled = true; SendMessage(b, "OnEnable"); }
			else if (!enabled && b._onEnableCalled)
			{
				b._onEnableCalled = false;
				(b as MonoBehaviour)?.StopAllCoroutines();
				SendMessage(b, "OnDisable");
			}
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.Components.ToArray())
			{
				if (!(c is Behaviour b)) continue;
				if (active) { if (!b._awoken) Awaken(b); else if (b.enabled) SetEnabledState(b, true); }
				else if (b._awoken) SetEnabledState(b, false);
			}
			foreach (Transform child in go.transform.Children.ToArray())
			{
				if (child.gameObject.activeSelf) OnActiveChanged(child.gameObject, active);
			}
		}

		internal static void ResetClone(Component c) { (c as MonoBehaviour)?.ClearCoroutines(); }

		internal static void Destroy(Object obj, bool immediate)
		{
			if (obj._destroyed) return;
			if (!immediate) { if (!_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj); return; }
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.Children.ToArray()) Destroy(child.gameObject, true);
				foreach (Component c in go.Components.ToArray()) Destroy(c, true);
				go._destroyed = true;
				go.transform.SetParent(null, false);
				Objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b._awoken)
				{
					if (b._onEnableCalled) SetEnabledState(b, false);
					SendMessage(b, "OnDestroy");
				}
				c._destroyed = true;
				(c as MonoBehaviour)?.ClearCoroutines();
			}
			else
			{
				SendMessage(obj, "OnDestroy");
				obj._destroyed = true;
			}
		}

		/// <summary>Destroys every object and forgets the loaded scene, so a test can start afresh.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) Destroy(go, true);
			Objects.Clear();
			_pendingDestroy.Clear();
			_pendingScene = null;
			QuitRequested = false;
		}
	}
}
