/*
 * Exposes texts as static properties. Each getter asks StringTable.Instance.TryGetText for a fixed
 * numeric id and, when that fails, returns the property's own name, so the result is never null
 * and a missing entry shows on screen as its key. Nothing is cached, so every read repeats the
 * lookup. Instance builds the StringTable singleton when none exists, so the first read brings it
 * up, from Resources/Singletons/StringTable if that prefab is present. The properties run
 * alphabetically, from the palace peril card type through the pause menu and prologue to the first
 * three bandit quests.
 */
using UnityEngine;

namespace RaldeRa.UnityCommon
{
    public partial class StringTable : MonoBehaviourSingleton<StringTable>
    {
        public static partial class Strings
        {
            /// <summary>
            /// The id passed to TryGetText and the fallback string are separate literals, and the
            /// property name plays no part in the lookup. Renaming a property, or pointing it at
            /// another entry, therefore means editing both literals by hand.
            /// </summary>
            public static string PALACEPERILCARDTYPE_NAME { get { string result;if(StringTable.Instance.TryGetText(2909965731,out result))return result;return "PALACEPERILCARDTYPE_NAME"; } }
            /// <summary>
            /// The getter adds no formatting of its own to what TryGetText returns.
            /// </summary>
            public static string PALACEPERILCARDTYPE_STATUSFEEDRECEIVEDMESSAGE { get { string result;if(StringTable.Instance.TryGetText(140345606,out result))return result;return "PALACEPERILCARDTYPE_STATUSFEEDRECEIVEDMESSAGE"; } }
            /// <summary>
            /// Pause menu labels. Every read goes through Instance, so a menu built after the
            /// StringTable singleton was destroyed makes a new one.
            /// </summary>
            public static string PAUSE_MENU_AV_OPTIONS { get { string result;if(StringTable.Instance.TryGetText(3899726008,out result))return result;return "PAUSE_MENU_AV_OPTIONS"; } }
            public static string PAUSE_MENU_CONTINUE { get { string result;if(StringTable.Instance.TryGetText(968255035,out result))return result;return "PAUSE_MENU_CONTINUE"; } }
            public static string PAUSE_MENU_CONTROLS { get { string result;if(StringTable.Instance.TryGetText(968579274,out result))return result;return "PAUSE_MENU_CONTROLS"; } }
            public static string PAUSE_MENU_GAME_GUIDE { get { string result;if(StringTable.Instance.TryGetText(4130111389,out result))return result;return "PAUSE_MENU_GAME_GUIDE"; } }
            /// <summary>
            /// Each entry is looked up again on every read. A menu that rebuilds its labels often
            /// repeats the lookup each time, so keep the string when it is needed repeatedly.
            /// </summary>
            public static string PAUSE_MENU_GAMEPLAY_OPTIONS { get { string result;if(StringTable.Instance.TryGetText(2713042545,out result))return result;return "PAUSE_MENU_GAMEPLAY_OPTIONS"; } }
            public static string PAUSE_MENU_HOUSE_RULES { get { string result;if(StringTable.Instance.TryGetText(1871467908,out result))return result;return "PAUSE_MENU_HOUSE_RULES"; } }
            public static string PAUSE_MENU_QUIT { get { string result;if(StringTable.Instance.TryGetText(1320851641,out result))return result;return "PAUSE_MENU_QUIT"; } }
            /// <summary>
            /// Peril screen texts. A missed lookup yields the literal key: PERIL_TITLE reads
            /// "PERIL_TITLE" when TryGetText finds nothing for 467341058.
            /// </summary>
            public static string PERIL_INSTRUCTION_TEXT { get { string result;if(StringTable.Instance.TryGetText(2479041126,out result))return result;return "PERIL_INSTRUCTION_TEXT"; } }
            public static string PERIL_RETURN_TO_BOARD { get { string result;if(StringTable.Instance.TryGetText(1280346953,out result))return result;return "PERIL_RETURN_TO_BOARD"; } }
            public static string PERIL_STAT_VERSUS_PERIL { get { string result;if(StringTable.Instance.TryGetText(1766961790,out result))return result;return "PERIL_STAT_VERSUS_PERIL"; } }
            public static string PERIL_TITLE { get { string result;if(StringTable.Instance.TryGetText(467341058,out result))return result;return "PERIL_TITLE"; } }
            /// <summary>
            /// The prestige leader title and description each come in a plain and a _LEADER
            /// variant. The getters only fetch text, so choosing between the variants is left to
            /// the caller.
            /// </summary>
            public static string PRESTIGELEADER_ANNOUNCE { get { string result;if(StringTable.Instance.TryGetText(3031700363,out result))return result;return "PRESTIGELEADER_ANNOUNCE"; } }
            public static string PRESTIGELEADER_DAWN { get { string result;if(StringTable.Instance.TryGetText(2073903518,out result))return result;return "PRESTIGELEADER_DAWN"; } }
            public static string PRESTIGELEADER_DESC { get { string result;if(StringTable.Instance.TryGetText(2073907731,out result))return result;return "PRESTIGELEADER_DESC"; } }
            public static string PRESTIGELEADER_DESC_LEADER { get { string result;if(StringTable.Instance.TryGetText(2402935807,out result))return result;return "PRESTIGELEADER_DESC_LEADER"; } }
            /// <summary>
            /// The NONE announce is its own entry, not built from PRESTIGELEADER_ANNOUNCE, so each
            /// variant needs its own text in the table.
            /// </summary>
            public static string PRESTIGELEADER_NONE_ANNOUNCE { get { string result;if(StringTable.Instance.TryGetText(1658541402,out result))return result;return "PRESTIGELEADER_NONE_ANNOUNCE"; } }
            public static string PRESTIGELEADER_TITLE { get { string result;if(StringTable.Instance.TryGetText(4033565622,out result))return result;return "PRESTIGELEADER_TITLE"; } }
            public static string PRESTIGELEADER_TITLE_LEADER { get { string result;if(StringTable.Instance.TryGetText(2147962946,out result))return result;return "PRESTIGELEADER_TITLE_LEADER"; } }
            /// <summary>
            /// Prologue outros, two lines for each of acts one to four. No getter here takes an act
            /// number, so callers pick the property by its name.
            /// </summary>
            public static string PROLOGUE_ACT1_OUTRO_1 { get { string result;if(StringTable.Instance.TryGetText(3753393538,out result))return result;return "PROLOGUE_ACT1_OUTRO_1"; } }
            /// <summary>
            /// The _2 line has its own id, separate from _1, so either can be missing while the
            /// other shows.
            /// </summary>
            public static string PROLOGUE_ACT1_OUTRO_2 { get { string result;if(StringTable.Instance.TryGetText(3753393539,out result))return result;return "PROLOGUE_ACT1_OUTRO_2"; } }
            public static string PROLOGUE_ACT2_OUTRO_1 { get { string result;if(StringTable.Instance.TryGetText(1412738691,out result))return result;return "PROLOGUE_ACT2_OUTRO_1"; } }
            public static string PROLOGUE_ACT2_OUTRO_2 { get { string result;if(StringTable.Instance.TryGetText(1412738692,out result))return result;return "PROLOGUE_ACT2_OUTRO_2"; } }
            public static string PROLOGUE_ACT3_OUTRO_1 { get { string result;if(StringTable.Instance.TryGetText(3367051140,out result))return result;return "PROLOGUE_ACT3_OUTRO_1"; } }
            public static string PROLOGUE_ACT3_OUTRO_2 { get { string result;if(StringTable.Instance.TryGetText(3367051141,out result))return result;return "PROLOGUE_ACT3_OUTRO_2"; } }
            public static string PROLOGUE_ACT4_OUTRO_1 { get { string result;if(StringTable.Instance.TryGetText(1026396293,out result))return result;return "PROLOGUE_ACT4_OUTRO_1"; } }
            public static string PROLOGUE_ACT4_OUTRO_2 { get { string result;if(StringTable.Instance.TryGetText(1026396294,out result))return result;return "PROLOGUE_ACT4_OUTRO_2"; } }
            /// <summary>
            /// Each letter body is paired with its sender by name, but each has its own id. A table
            /// that holds one but not the other shows real text beside a bare key.
            /// </summary>
            public static string PROLOGUE_AMBER_LETTER { get { string result;if(StringTable.Instance.TryGetText(2693872647,out result))return result;return "PROLOGUE_AMBER_LETTER"; } }
            public static string PROLOGUE_AMBER_LETTER_SENDER { get { string result;if(StringTable.Instance.TryGetText(1856491719,out result))return result;return "PROLOGUE_AMBER_LETTER_SENDER"; } }
            public static string PROLOGUE_MERCURIO_LETTER { get { string result;if(StringTable.Instance.TryGetText(436233574,out result))return result;return "PROLOGUE_MERCURIO_LETTER"; } }
            public static string PROLOGUE_MERCURIO_LETTER_SENDER { get { string result;if(StringTable.Instance.TryGetText(1287444806,out result))return result;return "PROLOGUE_MERCURIO_LETTER_SENDER"; } }
            public static string PROLOGUE_SANA_LETTER { get { string result;if(StringTable.Instance.TryGetText(2005835971,out result))return result;return "PROLOGUE_SANA_LETTER"; } }
            public static string PROLOGUE_SANA_LETTER_SENDER { get { string result;if(StringTable.Instance.TryGetText(512035331,out result))return result;return "PROLOGUE_SANA_LETTER_SENDER"; } }
            public static string PROLOGUE_THANE_LETTER { get { string result;if(StringTable.Instance.TryGetText(3167697008,out result))return result;return "PROLOGUE_THANE_LETTER"; } }
            public static string PROLOGUE_THANE_LETTER_SENDER { get { string result;if(StringTable.Instance.TryGetText(2027068688,out result))return result;return "PROLOGUE_THANE_LETTER_SENDER"; } }
            /// <summary>
            /// Config texts for the four prologue acts: a description, a name and two pieces of
            /// refill advice each, sixteen getters in all.
            /// </summary>
            public static string PROLOGUEACT1CONFIG_DESCRIPTION { get { string result;if(StringTable.Instance.TryGetText(1914838260,out result))return result;return "PROLOGUEACT1CONFIG_DESCRIPTION"; } }
            public static string PROLOGUEACT1CONFIG_NAME { get { string result;if(StringTable.Instance.TryGetText(52167921,out result))return result;return "PROLOGUEACT1CONFIG_NAME"; } }
            /// <summary>
            /// The two refill advice texts are separate lookups with separate fallbacks, and each
            /// fallback is the full property name.
            /// </summary>
            public static string PROLOGUEACT1CONFIG_REFILLCARDADVICE { get { string result;if(StringTable.Instance.TryGetText(2629147412,out result))return result;return "PROLOGUEACT1CONFIG_REFILLCARDADVICE"; } }
            public static string PROLOGUEACT1CONFIG_REFILLRESOURCESADVICE { get { string result;if(StringTable.Instance.TryGetText(2499182389,out result))return result;return "PROLOGUEACT1CONFIG_REFILLRESOURCESADVICE"; } }
            /// <summary>
            /// Act 2's config group, in the same four-getter order as act 1.
            /// </summary>
            public static string PROLOGUEACT2CONFIG_DESCRIPTION { get { string result;if(StringTable.Instance.TryGetText(586974005,out result))return result;return "PROLOGUEACT2CONFIG_DESCRIPTION"; } }
            public static string PROLOGUEACT2CONFIG_NAME { get { string result;if(StringTable.Instance.TryGetText(873423442,out result))return result;return "PROLOGUEACT2CONFIG_NAME"; } }
            public static string PROLOGUEACT2CONFIG_REFILLCARDADVICE { get { string result;if(StringTable.Instance.TryGetText(1805586933,out result))return result;return "PROLOGUEACT2CONFIG_REFILLCARDADVICE"; } }
            public static string PROLOGUEACT2CONFIG_REFILLRESOURCESADVICE { get { string result;if(StringTable.Instance.TryGetText(1796369078,out result))return result;return "PROLOGUEACT2CONFIG_REFILLRESOURCESADVICE"; } }
            public static string PROLOGUEACT3CONFIG_DESCRIPTION { get { string result;if(StringTable.Instance.TryGetText(3554077046,out result))return result;return "PROLOGUEACT3CONFIG_DESCRIPTION"; } }
            public static string PROLOGUEACT3CONFIG_NAME { get { string result;if(StringTable.Instance.TryGetText(1694678963,out result))return result;return "PROLOGUEACT3CONFIG_NAME"; } }
            public static string PROLOGUEACT3CONFIG_REFILLCARDADVICE { get { string result;if(StringTable.Instance.TryGetText(982026454,out result))return result;return "PROLOGUEACT3CONFIG_REFILLCARDADVICE"; } }
            public static string PROLOGUEACT3CONFIG_REFILLRESOURCESADVICE { get { string result;if(StringTable.Instance.TryGetText(1093555767,out result))return result;return "PROLOGUEACT3CONFIG_REFILLRESOURCESADVICE"; } }
            public static string PROLOGUEACT4CONFIG_DESCRIPTION { get { string result;if(StringTable.Instance.TryGetText(2226212791,out result))return result;return "PROLOGUEACT4CONFIG_DESCRIPTION"; } }
            public static string PROLOGUEACT4CONFIG_NAME { get { string result;if(StringTable.Instance.TryGetText(2515934484,out result))return result;return "PROLOGUEACT4CONFIG_NAME"; } }
            public static string PROLOGUEACT4CONFIG_REFILLCARDADVICE { get { string result;if(StringTable.Instance.TryGetText(158465975,out result))return result;return "PROLOGUEACT4CONFIG_REFILLCARDADVICE"; } }
            public static string PROLOGUEACT4CONFIG_REFILLRESOURCESADVICE { get { string result;if(StringTable.Instance.TryGetText(390742456,out result))return result;return "PROLOGUEACT4CONFIG_REFILLRESOURCESADVICE"; } }
            /// <summary>
            /// Each bandit quest follows one scheme of thirteen getters. There are two actions,
            /// each with action text and a default outcome's journal and outcome text, and action 0
            /// also has a test-success outcome. Encounter, journal encounter, journal rumour,
            /// rumour and title texts follow.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(785992640,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_ACTIONTEXT"; } }
            /// <summary>
            /// An outcome's journal text and outcome text are two lookups, so showing both calls
            /// TryGetText twice.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(1726679741,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(907774558,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            /// <summary>
            /// Action 0's test-success texts sit beside its default ones. Which pair applies is
            /// decided outside these getters, which only return text.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(19096209,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(3495158322,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT"; } }
            /// <summary>
            /// Action 1 has only default-outcome getters here, in each of the three quests.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(1607248161,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_ACTIONTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(3917941278,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(3099036095,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            /// <summary>
            /// Encounter and rumour texts each have a journal form under its own id, so changing
            /// one entry in the table leaves the other as it was.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_ENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(1858706966,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_ENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_JOURNALENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(4141282321,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_JOURNALENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_JOURNALRUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(861722664,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_JOURNALRUMOURTEXT"; } }
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_RUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(2966894669,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_RUMOURTEXT"; } }
            /// <summary>
            /// Title of quest 1_1, the last of its thirteen getters; quest 1_2's set follows in the
            /// same order.
            /// </summary>
            public static string QUEST_BANDIT_1_1_QUESTINFODATA_TITLE { get { string result;if(StringTable.Instance.TryGetText(1482409472,out result))return result;return "QUEST_BANDIT_1_1_QUESTINFODATA_TITLE"; } }
            /// <summary>
            /// Quest 1_2 repeats the 1_1 layout with its own ids. A getter added to one quest is
            /// not mirrored in the others.
            /// </summary>
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(875240481,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_ACTIONTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(2590735646,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(1771830463,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(174595442,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(3650657555,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(1696496002,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_ACTIONTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(487029887,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(3963092000,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_ENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(1155893655,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_ENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_JOURNALENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(4230530162,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_JOURNALENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_JOURNALRUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(1150589993,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_JOURNALRUMOURTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_RUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(3757697902,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_RUMOURTEXT"; } }
            public static string QUEST_BANDIT_1_2_QUESTINFODATA_TITLE { get { string result;if(StringTable.Instance.TryGetText(2842214529,out result))return result;return "QUEST_BANDIT_1_2_QUESTINFODATA_TITLE"; } }
            /// <summary>
            /// Quest 1_3 has the same thirteen texts. A line copied to add another quest must get
            /// both a new id and a new fallback, or the new property reads quest 1_3's text.
            /// </summary>
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(964488322,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_ACTIONTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(3454791551,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(2635886368,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(330094675,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(3806156788,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_0_TESTSUCCESSOUTCOME_OUTCOMETEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_ACTIONTEXT { get { string result;if(StringTable.Instance.TryGetText(1785743843,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_ACTIONTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT { get { string result;if(StringTable.Instance.TryGetText(1351085792,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_JOURNALTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT { get { string result;if(StringTable.Instance.TryGetText(532180609,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ACTIONS_1_DEFAULTOUTCOME_OUTCOMETEXT"; } }
            /// <summary>
            /// A QUEST_BANDIT_ string showing in the UI means TryGetText found nothing for that
            /// getter's id.
            /// </summary>
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_ENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(453080344,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_ENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_JOURNALENCOUNTERTEXT { get { string result;if(StringTable.Instance.TryGetText(24810707,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_JOURNALENCOUNTERTEXT"; } }
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_JOURNALRUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(1439457322,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_JOURNALRUMOURTEXT"; } }
            /// <summary>
            /// The rumour text of quest 1_3 closes this set. It has no setter, so changing the text
            /// means changing the table entry for 253533839.
            /// </summary>
            public static string QUEST_BANDIT_1_3_QUESTINFODATA_RUMOURTEXT { get { string result;if(StringTable.Instance.TryGetText(253533839,out result))return result;return "QUEST_BANDIT_1_3_QUESTINFODATA_RUMOURTEXT"; } }
        }
    }
}
