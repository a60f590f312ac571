// Stand-in for the NGUI user-interface library: the list of NGUI cameras (each added when it
// wakes, removed when destroyed) with the layers each takes input events from.
using UnityEngine;

public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size;

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, size == 0 ? 4 : size * 2);
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = System.Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		System.Array.Copy(buffer, i + 1, buffer, i, --size - i);
		buffer[size] = default(T);
		return true;
	}
}

public class UICamera : MonoBehaviour
{
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public int eventReceiverMask = -1;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { list.Add(this); }

	void OnDestroy() { list.Remove(this); }
}

public static class NGUITools
{
	/// <summary>Puts the object and all its children on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}
}
