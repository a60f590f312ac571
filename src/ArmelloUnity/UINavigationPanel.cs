using System;
using System.Collections.Generic;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	public enum UINavigationItemAlignment { Left, Right }

	public enum InputControlScheme { All }

	/// <summary>The footer of a menu: labelled items, each bound to an input action such as "Select" or "Back".</summary>
	public class UINavigationPanel : MonoBehaviourSingleton<UINavigationPanel>
	{
		public class Item
		{
			public string Label;
			public string InputAction;
			public Action OnSelect;
			public UINavigationItemAlignment Alignment;
		}

		public List<Item> Items = new List<Item>();

		public void AddNavigationItem(string label, string inputAction, object icon, Action onSelect, UINavigationItemAlignment alignment, InputControlScheme scheme)
		{
			Items.Add(new Item { Label = label, InputAction = inputAction, OnSelect = onSelect, Alignment = alignment });
		}

		public void ClearNavigationItems()
		{
			Items.Clear();
		}

		/// <summary>The player gave an input action: the item bound to it is selected.</summary>
		public void OnInputAction(string inputAction)
		{
			Item item = Items.Find(i => i.InputAction == inputAction);
			if (item != null)
			{
				item.OnSelect();
			}
		}
	}
}
