using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The string table of one language: its CSV file and the fonts that replace the usual ones.</summary>
	public class StringTableAsset : GameDatabaseAsset
	{
		public SupportedLanguage Language;
		public TextAsset CSVFile;
		public Font OverrideBoldFont;
		public Font OverrideRegularFont;

		public override string AssetIdString { get { return "StringTable" + Language; } }
	}
}
