// ReSharper disable All
namespace RaldeRa.UnityCommon
{
	public partial class StringTable : MonoBehaviourSingleton<StringTable>
	{
		public static partial class Strings
		{
			/// <summary>
			/// Resolves ID 2585196932 through Instance.TryGetText and returns the text found there;
			/// when the lookup reports false it returns the property's own name as a literal
			/// instead. That fallback is a non-null string, so a missing entry shows up as the key
			/// name itself wherever this property is displayed.
			/// </summary>
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_ACTIONTEXT
			{
				// TryGetText is called first, and result is read only when it returns true, so
				// anything it writes to result on a miss is thrown away. Nothing is cached in the
				// property, so every read of it repeats the lookup on Instance.
				get { if (Instance.TryGetText(2585196932, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_ACTIONTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT
			{
				// The number 1488175233 is the only link between this property and its table
				// entry. The name appears twice, once as the identifier and once as the fallback
				// literal, and neither is used by the lookup. Changing the number points the
				// property at a different entry, or at none.
				get { if (Instance.TryGetText(1488175233, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT
			{
				// Like the two properties above, this one belongs to ACTIONS_1 of the same quest.
				// The three share no ID pattern (2585196932, 1488175233, 669270050), so each entry
				// is matched only through its own literal.
				get { if (Instance.TryGetText(669270050, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ENCOUNTERTEXT
			{
				// 3126519769 is above int.MaxValue (2147483647), so this literal has type uint.
				// TryGetText's key parameter therefore takes uint or a wider integer type; with an
				// int parameter this line would not compile.
				get { if (Instance.TryGetText(3126519769, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_ENCOUNTERTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_JOURNALENCOUNTERTEXT
			{
				get { if (Instance.TryGetText(824263796, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_JOURNALENCOUNTERTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_JOURNALRUMOURTEXT
			{
				// The rumour and journal-rumour texts are separate entries (372460395 and
				// 4242022640), so a change to one does not reach the other.
				get { if (Instance.TryGetText(372460395, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_JOURNALRUMOURTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_RUMOURTEXT
			{
				// 4242022640 is the largest ID in this file, close to the uint ceiling of
				// 4294967295.
				get { if (Instance.TryGetText(4242022640, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_RUMOURTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_TITLE
			{
				get { if (Instance.TryGetText(1213004995, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_2_QUESTINFODATA_TITLE"; }
			}
			
			/// <summary>
			/// The AI_2 group repeats the field layout of the group above, except that its action
			/// is numbered 0 rather than 1 and it adds test-success outcome texts. Its IDs have no
			/// link to the first group's: here 562978892 against 2585196932. The two quests' texts
			/// therefore resolve to separate entries even though their names differ only in the AI
			/// segment.
			/// </summary>
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_ACTIONTEXT
			{
				get { if (Instance.TryGetText(562978892, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_ACTIONTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT
			{
				get { if (Instance.TryGetText(2020587337, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT
			{
				get { if (Instance.TryGetText(1201682154, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT"; }
			}
			
			/// <summary>
			/// In this file only the AI_2 action has TESTSUCCESSOUTCOME properties. The journal and
			/// outcome texts for a successful test are two separate lookups (1728279837 and
			/// 909374654), and the DEFAULTOUTCOME pair above has its own two.
			/// </summary>
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT
			{
				get { if (Instance.TryGetText(1728279837, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT
			{
				get { if (Instance.TryGetText(909374654, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ENCOUNTERTEXT
			{
				get { if (Instance.TryGetText(982644770, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_ENCOUNTERTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_JOURNALENCOUNTERTEXT
			{
				get { if (Instance.TryGetText(3918268573, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_JOURNALENCOUNTERTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_JOURNALRUMOURTEXT
			{
				// 10180660 is the smallest ID in the AI_2 group. It is still an ordinary key and
				// goes through the same lookup-or-fallback path as the rest.
				get { if (Instance.TryGetText(10180660, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_JOURNALRUMOURTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_RUMOURTEXT
			{
				get { if (Instance.TryGetText(2331176409, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_RUMOURTEXT"; }
			}
			
			public static string QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_TITLE
			{
				get { if (Instance.TryGetText(3944797196, out var result)) { return result; } return "QUEST_WOLF_PROLOGUE_AI_2_QUESTINFODATA_TITLE"; }
			}
			
			/// <summary>
			/// The two choose-quest strings (2620156734 and 2981467868) are unrelated numbers. On a
			/// miss each one falls back to its own name, so the title and description can fail
			/// independently.
			/// </summary>
			public static string QUESTS_CHOOSE_QUEST_DESCRIPTION
			{
				get { if (Instance.TryGetText(2620156734, out var result)) { return result; } return "QUESTS_CHOOSE_QUEST_DESCRIPTION"; }
			}
			
			public static string QUESTS_CHOOSE_QUEST_TITLE
			{
				get { if (Instance.TryGetText(2981467868, out var result)) { return result; } return "QUESTS_CHOOSE_QUEST_TITLE"; }
			}
			
			/// <summary>
			/// The ten tier-1 descriptions use consecutive IDs that rise by one with the trailing
			/// digit of the name. DESCRIPTION_0 reads 1961663568, and DESCRIPTION_9 reads
			/// 1961663568 + 9 = 1961663577. The properties are fixed members with no indexer, so a
			/// numeric index never reaches the lookup directly.
			/// </summary>
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_0
			{
				get { if (Instance.TryGetText(1961663568, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_0"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_1
			{
				get { if (Instance.TryGetText(1961663569, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_1"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_2
			{
				get { if (Instance.TryGetText(1961663570, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_2"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_3
			{
				get { if (Instance.TryGetText(1961663571, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_3"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_4
			{
				// Following the tier-1 step, DESCRIPTION_4 is 1961663568 + 4 = 1961663572. A
				// number here that broke that step would still compile and simply look up whatever
				// entry it names.
				get { if (Instance.TryGetText(1961663572, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_4"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_5
			{
				get { if (Instance.TryGetText(1961663573, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_5"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_6
			{
				get { if (Instance.TryGetText(1961663574, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_6"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_7
			{
				get { if (Instance.TryGetText(1961663575, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_7"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_8
			{
				get { if (Instance.TryGetText(1961663576, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_8"; }
			}
			
			public static string QUESTS_TIER_1_QUEST_DESCRIPTION_9
			{
				get { if (Instance.TryGetText(1961663577, out var result)) { return result; } return "QUESTS_TIER_1_QUEST_DESCRIPTION_9"; }
			}
			
			/// <summary>
			/// Tier 2 follows the same one-per-digit step from 3321468625 through 3321468634. For
			/// example, DESCRIPTION_5 is 3321468625 + 5 = 3321468630.
			/// </summary>
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_0
			{
				get { if (Instance.TryGetText(3321468625, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_0"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_1
			{
				get { if (Instance.TryGetText(3321468626, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_1"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_2
			{
				get { if (Instance.TryGetText(3321468627, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_2"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_3
			{
				get { if (Instance.TryGetText(3321468628, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_3"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_4
			{
				get { if (Instance.TryGetText(3321468629, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_4"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_5
			{
				get { if (Instance.TryGetText(3321468630, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_5"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_6
			{
				get { if (Instance.TryGetText(3321468631, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_6"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_7
			{
				get { if (Instance.TryGetText(3321468632, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_7"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_8
			{
				get { if (Instance.TryGetText(3321468633, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_8"; }
			}
			
			public static string QUESTS_TIER_2_QUEST_DESCRIPTION_9
			{
				get { if (Instance.TryGetText(3321468634, out var result)) { return result; } return "QUESTS_TIER_2_QUEST_DESCRIPTION_9"; }
			}
			
			/// <summary>
			/// Tier 3 starts at 386306386, which is lower than both tier 1 and tier 2. The ID order
			/// therefore does not follow the tier order, and sorting these properties by ID would
			/// not group them by tier. Within the tier the one-per-digit step still holds, up to
			/// 386306395.
			/// </summary>
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_0
			{
				get { if (Instance.TryGetText(386306386, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_0"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_1
			{
				get { if (Instance.TryGetText(386306387, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_1"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_2
			{
				get { if (Instance.TryGetText(386306388, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_2"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_3
			{
				get { if (Instance.TryGetText(386306389, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_3"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_4
			{
				get { if (Instance.TryGetText(386306390, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_4"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_5
			{
				get { if (Instance.TryGetText(386306391, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_5"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_6
			{
				get { if (Instance.TryGetText(386306392, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_6"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_7
			{
				get { if (Instance.TryGetText(386306393, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_7"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_8
			{
				get { if (Instance.TryGetText(386306394, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_8"; }
			}
			
			public static string QUESTS_TIER_3_QUEST_DESCRIPTION_9
			{
				get { if (Instance.TryGetText(386306395, out var result)) { return result; } return "QUESTS_TIER_3_QUEST_DESCRIPTION_9"; }
			}
			
			/// <summary>
			/// Tier 4 runs from 1746111443 to 1746111452 with the same step. DESCRIPTION_7, for
			/// instance, is 1746111443 + 7 = 1746111450.
			/// </summary>
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_0
			{
				get { if (Instance.TryGetText(1746111443, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_0"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_1
			{
				get { if (Instance.TryGetText(1746111444, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_1"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_2
			{
				get { if (Instance.TryGetText(1746111445, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_2"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_3
			{
				get { if (Instance.TryGetText(1746111446, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_3"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_4
			{
				get { if (Instance.TryGetText(1746111447, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_4"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_5
			{
				get { if (Instance.TryGetText(1746111448, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_5"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_6
			{
				get { if (Instance.TryGetText(1746111449, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_6"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_7
			{
				get { if (Instance.TryGetText(1746111450, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_7"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_8
			{
				get { if (Instance.TryGetText(1746111451, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_8"; }
			}
			
			public static string QUESTS_TIER_4_QUEST_DESCRIPTION_9
			{
				get { if (Instance.TryGetText(1746111452, out var result)) { return result; } return "QUESTS_TIER_4_QUEST_DESCRIPTION_9"; }
			}
			
			/// <summary>
			/// Tier 5 runs from 3105916500 to 3105916509. All of its values are above int.MaxValue,
			/// so, as with 3126519769 above, these literals are uint.
			/// </summary>
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_0
			{
				get { if (Instance.TryGetText(3105916500, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_0"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_1
			{
				get { if (Instance.TryGetText(3105916501, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_1"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_2
			{
				get { if (Instance.TryGetText(3105916502, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_2"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_3
			{
				get { if (Instance.TryGetText(3105916503, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_3"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_4
			{
				get { if (Instance.TryGetText(3105916504, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_4"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_5
			{
				get { if (Instance.TryGetText(3105916505, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_5"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_6
			{
				get { if (Instance.TryGetText(3105916506, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_6"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_7
			{
				get { if (Instance.TryGetText(3105916507, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_7"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_8
			{
				get { if (Instance.TryGetText(3105916508, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_8"; }
			}
			
			public static string QUESTS_TIER_5_QUEST_DESCRIPTION_9
			{
				get { if (Instance.TryGetText(3105916509, out var result)) { return result; } return "QUESTS_TIER_5_QUEST_DESCRIPTION_9"; }
			}
			
			/// <summary>
			/// The report-bug strings are unrelated numbers with no shared step, so neighbouring
			/// labels cannot be found from one another by ID. Each needs its own literal kept as it
			/// is.
			/// </summary>
			public static string REPORT_BUG_ATTACH_LOG
			{
				get { if (Instance.TryGetText(1615183347, out var result)) { return result; } return "REPORT_BUG_ATTACH_LOG"; }
			}
			
			public static string REPORT_BUG_CATEGORY
			{
				// REPORT_BUG_CATEGORY and its three option strings, BUG, DESIGN and TYPO
				// (2233727192, 575145876 and 699204902), are four independent lookups. If one
				// option is missing, its fallback key name shows among otherwise resolved options.
				get { if (Instance.TryGetText(1234470747, out var result)) { return result; } return "REPORT_BUG_CATEGORY"; }
			}
			
			public static string REPORT_BUG_CATEGORY_BUG
			{
				get { if (Instance.TryGetText(2233727192, out var result)) { return result; } return "REPORT_BUG_CATEGORY_BUG"; }
			}
			
			public static string REPORT_BUG_CATEGORY_DESIGN
			{
				get { if (Instance.TryGetText(575145876, out var result)) { return result; } return "REPORT_BUG_CATEGORY_DESIGN"; }
			}
			
			public static string REPORT_BUG_CATEGORY_TYPO
			{
				get { if (Instance.TryGetText(699204902, out var result)) { return result; } return "REPORT_BUG_CATEGORY_TYPO"; }
			}
			
			public static string REPORT_BUG_DESCRIPTION_INSTRUCTIONS
			{
				get { if (Instance.TryGetText(718381781, out var result)) { return result; } return "REPORT_BUG_DESCRIPTION_INSTRUCTIONS"; }
			}
			
			public static string REPORT_BUG_EMAIL_INSTRUCTIONS
			{
				get { if (Instance.TryGetText(321235833, out var result)) { return result; } return "REPORT_BUG_EMAIL_INSTRUCTIONS"; }
			}
			
			public static string REPORT_BUG_REPRODUCTION_INSTRUCTIONS
			{
				get { if (Instance.TryGetText(1649146735, out var result)) { return result; } return "REPORT_BUG_REPRODUCTION_INSTRUCTIONS"; }
			}
			
			public static string REPORT_BUG_SCREENSHOT
			{
				get { if (Instance.TryGetText(1295382843, out var result)) { return result; } return "REPORT_BUG_SCREENSHOT"; }
			}
			
			public static string REPORT_BUG_SUBJECT_INSTRUCTIONS
			{
				get { if (Instance.TryGetText(3791843681, out var result)) { return result; } return "REPORT_BUG_SUBJECT_INSTRUCTIONS"; }
			}
			
			public static string REPORT_BUG_TAKE_SCREENSHOT_INSTRUCTIONS
			{
				get { if (Instance.TryGetText(1833974803, out var result)) { return result; } return "REPORT_BUG_TAKE_SCREENSHOT_INSTRUCTIONS"; }
			}
			
			/// <summary>
			/// The three SENTENCE_ properties hold separate entries (1599858164, 1332502766 and
			/// 4142444522). If one is missing, the full key name, such as SENTENCE_COLON, is
			/// returned in place of the text, and it ends up in any string built from it.
			/// </summary>
			public static string SENTENCE_COLON
			{
				get { if (Instance.TryGetText(1599858164, out var result)) { return result; } return "SENTENCE_COLON"; }
			}
			
			public static string SENTENCE_ENDING
			{
				get { if (Instance.TryGetText(1332502766, out var result)) { return result; } return "SENTENCE_ENDING"; }
			}
			
			public static string SENTENCE_SEPARATOR
			{
				get { if (Instance.TryGetText(4142444522, out var result)) { return result; } return "SENTENCE_SEPARATOR"; }
			}
			
			/// <summary>
			/// Each special-status name is its own entry. The status kind appears only in the
			/// property name and the fallback literal, never in the lookup, which uses only the
			/// number.
			/// </summary>
			public static string SPECIALSTATUSBOUNTY_NAME
			{
				get { if (Instance.TryGetText(245871851, out var result)) { return result; } return "SPECIALSTATUSBOUNTY_NAME"; }
			}
			
			public static string SPECIALSTATUSCORRUPTED_NAME
			{
				get { if (Instance.TryGetText(447387714, out var result)) { return result; } return "SPECIALSTATUSCORRUPTED_NAME"; }
			}
			
			public static string SPECIALSTATUSEVADE_NAME
			{
				get { if (Instance.TryGetText(512895631, out var result)) { return result; } return "SPECIALSTATUSEVADE_NAME"; }
			}
			
			public static string SPECIALSTATUSHIGHERGROUND_NAME
			{
				get { if (Instance.TryGetText(1345482896, out var result)) { return result; } return "SPECIALSTATUSHIGHERGROUND_NAME"; }
			}
			
			public static string SPECIALSTATUSINFECTED_NAME
			{
				get { if (Instance.TryGetText(487964972, out var result)) { return result; } return "SPECIALSTATUSINFECTED_NAME"; }
			}
			
			public static string SPECIALSTATUSPERILVISION_NAME
			{
				get { if (Instance.TryGetText(1291823070, out var result)) { return result; } return "SPECIALSTATUSPERILVISION_NAME"; }
			}
			
			public static string SPECIALSTATUSPOISONED_NAME
			{
				get { if (Instance.TryGetText(781631339, out var result)) { return result; } return "SPECIALSTATUSPOISONED_NAME"; }
			}
			
			/// <summary>
			/// The poisoned overhead icon name (1569355456) is an entry separate from the poisoned
			/// name (781631339), so the two may resolve to different texts or miss independently.
			/// </summary>
			public static string SPECIALSTATUSPOISONED_OVERHEAD_ICON_NAME
			{
				get { if (Instance.TryGetText(1569355456, out var result)) { return result; } return "SPECIALSTATUSPOISONED_OVERHEAD_ICON_NAME"; }
			}
			
			/// <summary>
			/// The multiplayer messages resolve the same way as the rest. On a miss the caller gets
			/// the key, such as MP_MSG_CONNECT_FAIL, as the message text.
			/// </summary>
			public static string MP_MSG_CONNECT_FAIL
			{
				get { if (Instance.TryGetText(415096396, out var result)) { return result; } return "MP_MSG_CONNECT_FAIL"; }
			}
			
			public static string MP_MSG_DISCONNECTED
			{
				get { if (Instance.TryGetText(3051167258, out var result)) { return result; } return "MP_MSG_DISCONNECTED"; }
			}
			
			public static string MP_MSG_INVALID_VERSION_ERROR
			{
				get { if (Instance.TryGetText(972091196, out var result)) { return result; } return "MP_MSG_INVALID_VERSION_ERROR"; }
			}
			
			/// <summary>
			/// The three JERK strings are distinct entries (926249299, 622797925 and 1459800861),
			/// one per name.
			/// </summary>
			public static string MP_MSG_JERK
			{
				get { if (Instance.TryGetText(926249299, out var result)) { return result; } return "MP_MSG_JERK"; }
			}
			
			public static string MP_MSG_JERK_ABANDON
			{
				get { if (Instance.TryGetText(622797925, out var result)) { return result; } return "MP_MSG_JERK_ABANDON"; }
			}
			
			public static string MP_MSG_JERK_KICKED
			{
				get { if (Instance.TryGetText(1459800861, out var result)) { return result; } return "MP_MSG_JERK_KICKED"; }
			}
			
			public static string MP_MSG_LOBBY_ENTERED_THE_ROOM
			{
				get { if (Instance.TryGetText(3677757345, out var result)) { return result; } return "MP_MSG_LOBBY_ENTERED_THE_ROOM"; }
			}
			
			public static string MP_MSG_LOBBY_PLAYER_GAINED_ROOM_CONTROL
			{
				get { if (Instance.TryGetText(337402766, out var result)) { return result; } return "MP_MSG_LOBBY_PLAYER_GAINED_ROOM_CONTROL"; }
			}
			
			public static string MP_MSG_LOBBY_PLAYER_JOINED
			{
				get { if (Instance.TryGetText(1565251491, out var result)) { return result; } return "MP_MSG_LOBBY_PLAYER_JOINED"; }
			}
			
			public static string MP_MSG_LOBBY_PLAYER_LEFT
			{
				get { if (Instance.TryGetText(1228068309, out var result)) { return result; } return "MP_MSG_LOBBY_PLAYER_LEFT"; }
			}
			
			public static string MP_MSG_PS4_MATCHMAKING_ERROR
			{
				get { if (Instance.TryGetText(4028216010, out var result)) { return result; } return "MP_MSG_PS4_MATCHMAKING_ERROR"; }
			}
			
			/// <summary>
			/// ROOM_CREATE_FAIL (3058529746) and ROOM_CREATE_FAILED (2139241339) are two separate
			/// entries. Which of the two properties a caller reads decides which table text is
			/// shown, and each one falls back to its own name.
			/// </summary>
			public static string MP_MSG_ROOM_CREATE_FAIL
			{
				get { if (Instance.TryGetText(3058529746, out var result)) { return result; } return "MP_MSG_ROOM_CREATE_FAIL"; }
			}
			
			public static string MP_MSG_ROOM_CREATE_FAILED
			{
				get { if (Instance.TryGetText(2139241339, out var result)) { return result; } return "MP_MSG_ROOM_CREATE_FAILED"; }
			}
			
			public static string MP_MSG_ROOM_JOIN_FAIL
			{
				get { if (Instance.TryGetText(3598612270, out var result)) { return result; } return "MP_MSG_ROOM_JOIN_FAIL"; }
			}
			
			public static string MP_MSG_STATUS_MATCHMAKING
			{
				get { if (Instance.TryGetText(2985000910, out var result)) { return result; } return "MP_MSG_STATUS_MATCHMAKING"; }
			}
			
			public static string MP_MSG_STEAM_NOT_INITIALIZED
			{
				get { if (Instance.TryGetText(662052230, out var result)) { return result; } return "MP_MSG_STEAM_NOT_INITIALIZED"; }
			}
			
			public static string MP_MSG_TIMED_OUT
			{
				get { if (Instance.TryGetText(216386769, out var result)) { return result; } return "MP_MSG_TIMED_OUT"; }
			}
			
			/// <summary>
			/// The three house-rules warnings are independent lookups. The multiplayer progression
			/// warning (603993284) is a different entry from the plain progression warning
			/// (3253683085).
			/// </summary>
			public static string OPTIONS_HOUSE_RULES_FIRST_TIME_WARNING
			{
				get { if (Instance.TryGetText(947513608, out var result)) { return result; } return "OPTIONS_HOUSE_RULES_FIRST_TIME_WARNING"; }
			}
			
			public static string OPTIONS_HOUSE_RULES_PROGRESSION_WARNING
			{
				get { if (Instance.TryGetText(3253683085, out var result)) { return result; } return "OPTIONS_HOUSE_RULES_PROGRESSION_WARNING"; }
			}
			
			public static string OPTIONS_HOUSE_RULES_PROGRESSION_WARNING_MULTIPLAYER
			{
				get { if (Instance.TryGetText(603993284, out var result)) { return result; } return "OPTIONS_HOUSE_RULES_PROGRESSION_WARNING_MULTIPLAYER"; }
			}
			
			public static string UI_ACTIVE_HOUSE_RULES
			{
				get { if (Instance.TryGetText(3053429675, out var result)) { return result; } return "UI_ACTIVE_HOUSE_RULES"; }
			}
			
			public static string UI_ASK_LEAVE_GAME
			{
				get { if (Instance.TryGetText(22503654, out var result)) { return result; } return "UI_ASK_LEAVE_GAME"; }
			}
			
			public static string UI_ASK_LEAVE_MATCHMAKING
			{
				get { if (Instance.TryGetText(37828528, out var result)) { return result; } return "UI_ASK_LEAVE_MATCHMAKING"; }
			}
			
			/// <summary>
			/// The leave-matchmaking prompt and its three choices, CANCEL, OK and PARTY, resolve
			/// separately, so a dialog assembled from them can mix found texts with fallback key
			/// names.
			/// </summary>
			public static string UI_ASK_LEAVE_MATCHMAKING_CANCEL
			{
				get { if (Instance.TryGetText(2466907125, out var result)) { return result; } return "UI_ASK_LEAVE_MATCHMAKING_CANCEL"; }
			}
			
			public static string UI_ASK_LEAVE_MATCHMAKING_OK
			{
				get { if (Instance.TryGetText(2234251337, out var result)) { return result; } return "UI_ASK_LEAVE_MATCHMAKING_OK"; }
			}
			
			public static string UI_ASK_LEAVE_MATCHMAKING_PARTY
			{
				get { if (Instance.TryGetText(2172585055, out var result)) { return result; } return "UI_ASK_LEAVE_MATCHMAKING_PARTY"; }
			}
			
			public static string UI_ASK_LEAVE_MULTIPLAYER_ABANDON
			{
				get { if (Instance.TryGetText(899287190, out var result)) { return result; } return "UI_ASK_LEAVE_MULTIPLAYER_ABANDON"; }
			}
			
			/// <summary>
			/// The leave-multiplayer CANCEL, OK and ABANDON strings are separate from the
			/// leave-matchmaking CANCEL and OK above. Their IDs differ (3749005897 against
			/// 2466907125 for CANCEL), so the same button can read differently in the two dialogs.
			/// </summary>
			public static string UI_ASK_LEAVE_MULTIPLAYER_CANCEL
			{
				get { if (Instance.TryGetText(3749005897, out var result)) { return result; } return "UI_ASK_LEAVE_MULTIPLAYER_CANCEL"; }
			}
			
			public static string UI_ASK_LEAVE_MULTIPLAYER_OK
			{
				get { if (Instance.TryGetText(3077125277, out var result)) { return result; } return "UI_ASK_LEAVE_MULTIPLAYER_OK"; }
			}
			
			/// <summary>
			/// UI_BACK and UI_OK are short general labels that follow the same lookup-or-name path.
			/// If an entry is missing, the button shows the key, for example UI_OK, instead of
			/// translated text.
			/// </summary>
			public static string UI_BACK
			{
				get { if (Instance.TryGetText(1140508083, out var result)) { return result; } return "UI_BACK"; }
			}
			
			public static string UI_OK
			{
				get { if (Instance.TryGetText(237685052, out var result)) { return result; } return "UI_OK"; }
			}
		}
	}
}
