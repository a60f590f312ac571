/*
 * Shows a hero's name unchanged and its description after a lookup through the string table
 * singleton.
 */
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    public class HeroSelectDescription : MonoBehaviour
	{
		public UILabel Name;
		public UILabel Description;

		public void SetNameDesc(string name, string description)
		{
			Name.text = name;
			// The description argument is a string-table key, not display text.
			Description.text = MonoBehaviourSingleton<global::RaldeRa.UnityCommon.StringTable>.Instance.GetText(description);
		}
	}
}
