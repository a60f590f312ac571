/*
 * Runs startup initialization for singletons. On Awake it creates the log singleton. A coroutine
 * then bootstraps each singleton in the serialized list, followed by each auto-bootstrap singleton
 * found under Resources/Singletons. Each singleton's TryBootstrap steps are spread over frames
 * when AsyncLoad is set and run in one go otherwise. IsLoading stays true from Awake until the
 * last singleton finishes, and the Add, Get and Remove methods edit the serialized list by exact
 * runtime type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace RaldeRa.UnityCommon
{
	public class Bootstrap : MonoBehaviour
	{
		#region Public Interface
		public static bool AsyncLoad { get; private set; }
		public static bool IsLoading { get; private set; }

		[SerializeField]
		private List<MonoBehaviourSingletonBase> _singletons = new List<MonoBehaviourSingletonBase>();
		public List<MonoBehaviourSingletonBase> Singletons
		{
			get { return _singletons; }
		}
		#endregion Public Interface

		private void Awake()
		{
			IsLoading = true;
			MonoBehaviourSingleton<Log>.GenerateSingletonInstance();
			name = "Bootstrap [" + Application.loadedLevelName + "]";
			StartCoroutine(BootstrapCoroutine());
		}

		private IEnumerator BootstrapCoroutine()
		{
			// Only play mode on the scene named "Splash Screen" loads across frames; every other
			// scene runs all bootstrap work synchronously.
			AsyncLoad = Application.isPlaying && Application.loadedLevelName == "Splash Screen";
				
			// Try loading on background thread
			Application.backgroundLoadingPriority = ThreadPriority.High;

			foreach (MonoBehaviourSingletonBase singleton in _singletons)
			{
				// Empty inspector slots are skipped instead of failing.
				if (singleton == null)
				{
					continue;
				}
				foreach (var e in BootstrapEnumerable(singleton))
				{
					yield return e;
				}
			}

			MonoBehaviourSingletonBase[] allSingletons = Resources.LoadAll<MonoBehaviourSingletonBase>("Singletons");
			foreach (MonoBehaviourSingletonBase singleton in allSingletons)
			{
				// Resource singletons that don't opt in are loaded but never bootstrapped here.
				if (!singleton.ShouldAutoBootstrap)
				{
					continue;
				}
				foreach (var e in BootstrapEnumerable(singleton))
				{
					yield return e;
				}
			}

			Application.backgroundLoadingPriority = ThreadPriority.Normal;
			IsLoading = false;
		}

		private IEnumerable BootstrapEnumerable(MonoBehaviourSingletonBase singleton)
		{
			// A null result means the singleton has nothing to bootstrap, so no start or end is
			// logged.
			IEnumerable enumerable = singleton.TryBootstrap();
			if (enumerable != null)
			{
				Debug.Log(string.Format("[TRY BOOTSTRAP] Start: {0}", singleton.GetType()));
				float startLoadTime = Time.realtimeSinceStartup;
				if (AsyncLoad)
				{
					foreach (var e in enumerable)
					{
						yield return e;
					}
				}
				else
				{
					// Drains every step without yielding, so the whole bootstrap finishes inside
					// the current frame.
					var e = enumerable.GetEnumerator();
					while (e.MoveNext()) ;
				}
				Debug.Log(string.Format("[TRY BOOTSTRAP] End: {0}:{1}", singleton.GetType(), (Time.realtimeSinceStartup - startLoadTime)));
			}
		}

		public MonoBehaviourSingletonBase AddSingleton(Type type)
		{
			UnityEngine.Object[] singletons = Resources.LoadAll("Singletons/", type);
			// Exactly one asset must match. Zero matches or several log an error and return null
			// without changing the list.
			if (singletons.Length == 1)
			{
				MonoBehaviourSingletonBase singleton = singletons[0] as MonoBehaviourSingletonBase;
				_singletons.Add(singleton);
				return singleton;
			}
			Log.Error("Could not find singleton of type: {0}", type.Name);
			return null;
		}

		public MonoBehaviourSingletonBase GetSingleton(Type type)
		{
			foreach (MonoBehaviourSingletonBase singleton in _singletons)
			{
				// Compares exact runtime types, so a subclass of the requested type does not
				// match.
				if (singleton != null && singleton.GetType() == type)
				{
					return singleton;
				}
			}
			return null;
		}

		public void RemoveSingleton(Type type)
		{
			MonoBehaviourSingletonBase singleton = GetSingleton(type);
			if (singleton != null)
			{
				_singletons.Remove(singleton);
			}
		}

		public T AddSingleton<T>() where T : MonoBehaviourSingletonBase
		{
			// The asset must be named after the type, for example "Singletons/Log" for Log; if it
			// is missing, null is returned and nothing is added.
			T singleton = Resources.Load<T>("Singletons/" + typeof(T).Name);
			if (singleton != null)
			{
				_singletons.Add(singleton);
			}
			return singleton;
		}

		public T GetSingleton<T>() where T : MonoBehaviourSingletonBase
		{
			foreach (MonoBehaviourSingletonBase singleton in _singletons)
			{
				if (singleton != null && singleton.GetType() == typeof(T))
				{
					return singleton as T;
				}
			}
			return null;
		}

		public void RemoveSingleton<T>() where T : MonoBehaviourSingletonBase
		{
			T singleton = GetSingleton<T>();
			if (singleton != null)
			{
				_singletons.Remove(singleton);
			}
		}
	}
}
