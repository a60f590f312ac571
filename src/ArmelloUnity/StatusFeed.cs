using System.Collections.Generic;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The in-game feed of status lines; a saved game brings its lines back.</summary>
	public class StatusFeed : MonoBehaviourSingleton<StatusFeed>
	{
		public List<string> Lines = new List<string>();

		public void ShowSavedLines(StatusFeedSaveGameData data)
		{
			StringTable table = MonoBehaviourSingleton<StringTable>.Instance;
			foreach (StatusFeedSavedLine line in data.Lines)
			{
				var replacements = new object[line.ReplacementKeys.Length * 2];
				for (int i = 0; i < line.ReplacementKeys.Length; ++i)
				{
					replacements[i * 2] = line.ReplacementKeys[i];
					replacements[i * 2 + 1] = line.ReplacementValues[i];
				}
				Lines.Add(table.FormatLineReplacements(table.GetText(line.StringTableId), replacements));
			}
		}
	}
}
