using System.Collections;
using UnityEngine;

namespace RaldeRa.UnityCommon
{
	/// <summary>
	/// What Bootstrap sees of every singleton: a prefab under Resources/Singletons that can bring up
	/// its single instance.
	/// </summary>
	public abstract class MonoBehaviourSingletonBase : MonoBehaviour
	{
		public bool ShouldAutoBootstrap;

		/// <summary>
		/// Returns null when the instance already exists, else the steps that create it from this
		/// prefab.
		/// </summary>
		public abstract IEnumerable TryBootstrap();
	}

	/// <summary>
	/// One live instance of T. One brought up from its prefab or on first use survives level loads;
	/// one that a scene places leaves with its scene. Instance is set before InitSingletonInstance
	/// runs, so the initialisation may read it.
	/// </summary>
	public class MonoBehaviourSingleton<T> : MonoBehaviourSingletonBase where T : MonoBehaviourSingleton<T>
	{
		private static T _instance;
		private static bool _generating;

		public static bool HasInstance { get { return _instance != null; } }

		/// <summary>Created on first use, from its prefab under Resources/Singletons if there is one.</summary>
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					GenerateSingletonInstance();
				}
				return _instance;
			}
		}

		public static void GenerateSingletonInstance()
		{
			if (_instance != null)
			{
				return;
			}
			T prefab = Resources.Load<T>("Singletons/" + typeof(T).Name);
			_generating = true;
			if (prefab != null)
			{
				Instantiate(prefab.gameObject);
			}
			else
			{
				new GameObject(typeof(T).Name).AddComponent<T>();
			}
			_generating = false;
		}

		/// <summary>Called when the single instance is destroyed, to undo InitSingletonInstance.</summary>
		public virtual void DestroySingletonInstance()
		{
		}

		public virtual void InitSingletonInstance()
		{
		}

		public override IEnumerable TryBootstrap()
		{
			return HasInstance ? null : BootstrapInstance();
		}

		private IEnumerable BootstrapInstance()
		{
			_generating = true;
			Instantiate(gameObject);
			_generating = false;
			yield return null;
		}

		protected virtual void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(gameObject);
				return;
			}
			_instance = (T)this;
			name = typeof(T).Name;
			if (_generating)
			{
				DontDestroyOnLoad(gameObject);
			}
			InitSingletonInstance();
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
				DestroySingletonInstance();
			}
		}
	}
}
