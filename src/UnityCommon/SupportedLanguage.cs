namespace RaldeRa.UnityCommon
{
	/// <summary>
	/// The languages the game's text comes in. The names are a data format: a string table file's
	/// second header is the name of its language.
	/// </summary>
	public enum SupportedLanguage
	{
		Unknown,
		English,
		BrazilianPortuguese,
		Dutch,
		French,
		German,
		Italian,
		Japanese,
		Korean,
		Polish,
		Russian,
		SimplifiedChinese,
		Spanish,
	}
}
