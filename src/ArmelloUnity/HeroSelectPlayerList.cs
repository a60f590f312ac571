/*
 * Parents added transforms to this object, scales them, and spaces all of them in a row centred on
 * x = 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	public class HeroSelectPlayerList : MonoBehaviour
	{
		public float ItemSpacing;
		public float InitialScale = 1;
		public float FirstItem = -350;

		readonly List<Transform> _items = new List<Transform> ();

		public List<Transform> HeroList {
			get { return _items; }
		}

		public void AddItem (Transform item)
		{
			item.parent = transform;
			item.localScale = Vector3.one * InitialScale;
			_items.Add (item);
			RepositionItems ();
		}

		void RepositionItems ()
		{
			// The offset is i minus half the count plus 0.5, so with 3 items and spacing 100 the x
			// positions are -100, 0 and 100.
			for (int i = 0; i < _items.Count; i++) {
				// Centred on an x-position of 0
				_items [i].localPosition = Vector3.right * (ItemSpacing * (i - _items.Count * 0.5f + 0.5f));
			}
		}

		public void DestroyAll ()
		{
			foreach (var item in _items) {
				Object.Destroy (item.gameObject);
			}
			// Clearing after destroying stops HeroList from holding destroyed objects.
			_items.Clear ();
		}
	}
}
