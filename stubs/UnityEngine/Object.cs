// Stand-in for the Unity engine (UnityEngine): objects, game objects and components, with
// Unity's message methods called by name. No renderer is rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		string _name;

		public virtual string name
		{
			get { return _name ?? GetType().Name; }
			set { _name = value; }
		}

		/// <summary>
		/// Unity gives each object a unique instance ID. This hash code of the reference is not
		/// guaranteed to be unique, so two live objects can share an ID.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }
		public override int GetHashCode() { return GetInstanceID(); }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a._destroyed;
			bool bNull = ReferenceEquals(b, null) || b._destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>
		/// The delay t is ignored and the object goes to Engine.Destroy straight away. Unity
		/// destroys it only after t seconds.
		/// </summary>
		public static void Destroy(Object obj, float t) { if (obj != null) Engine.Destroy(obj, false); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return go.Clone(null);
			if (original is Component c)
			{
				GameObject copy = c.gameObject.Clone(null);
				return copy.GetComponent(c.GetType());
			}
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)so.MemberwiseCloneObject();
				copy.name = so.name + "(Clone)";
				return copy;
			}
			// Any other kind of object, such as a TextAsset or Material, comes back as the
			// original itself, not as a copy. Unity's Instantiate clones these too.
			return original;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		internal object MemberwiseCloneObject() { return MemberwiseClone(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.Components)
				{
					if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
				}
			}
			return found.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendMessage(so, "Awake");
			Engine.SendMessage(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; }
		/// <summary>
		/// The bytes are the loaded text re-encoded as UTF-8, so bytes that were not valid text in
		/// the file are not returned as they were. Unity's TextAsset.bytes gives the file's raw
		/// bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
	}

	public class Font : Object { }

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool _awoken, _started, _onEnableCalled;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && _awoken) Engine.SetEnabledState(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool _dontDestroyOnLoad, _isPrefab;
		bool _activeSelf = true;

		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Components.Add(transform);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return !_destroyed && !_isPrefab && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy) Engine.OnActiveChanged(this, activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			Components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed); }
		public T[] GetComponents<T>() { return Components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (!includeInactive && !activeInHierarchy) return list.ToArray();
			list.AddRange(GetComponents<T>());
			foreach (Transform child in transform.Children) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in Components.ToArray())
			{
				if (c is MonoBehaviour) Engine.SendMessage(c, methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			// Only each object's own name is compared, so a path such as "Parent/Child" finds
			// nothing here. Unity's Find also accepts a hierarchy path.
			return Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		internal GameObject Clone(Transform parent)
		{
			var copy = new GameObject(name.EndsWith("(Clone)") || parent != null ? name : name + "(Clone)");
			copy._activeSelf = false;
			copy.tag = tag;
			copy.layer = layer;
			copy.transform.CopyFrom(transform);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in Components)
			{
				if (c is Transform || c._destroyed) continue;
				var cc = (Component)c.MemberwiseCloneObject();
				cc.gameObject = copy;
				if (cc is Behaviour b) { b._awoken = b._started = b._onEnableCalled = false; }
				Engine.ResetClone(cc);
				copy.Components.Add(cc);
			}
			foreach (Transform child in transform.Children.ToArray()) child.gameObject.Clone(copy.transform);
			if (_activeSelf) copy.SetActive(true);
			return copy;
		}
	}
}
