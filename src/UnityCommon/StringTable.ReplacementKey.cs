namespace RaldeRa.UnityCommon
{
	public partial class StringTable : MonoBehaviourSingleton<StringTable>
	{
		/// <summary>
		/// The tags FormatLineReplacement fills. Each name in angle brackets is the tag written in
		/// the text (e.g. "&lt;hero&gt;"), so the names stay lower-case.
		/// </summary>
		public enum ReplacementKey
		{
			player,
			hero,
			to_creature,
			peril_challenger,
			bounty_target,
			format_perilcard_url,
		}
	}
}
