/*
 * Serves fixed text entries as static, read-only string properties of the nested Strings class,
 * each tied to one numeric key. Every getter passes its key to StringTable.Instance.TryGetText and
 * returns the out text when that call reports success. When the call reports failure, the getter
 * returns a literal equal to the property's own name, so a missing entry still gives a non-null,
 * recognizable string. Nothing is cached, and each read repeats the lookup. The only state the
 * properties share is the singleton they query.
 */
using UnityEngine;

namespace RaldeRa.UnityCommon
{
    public partial class StringTable : MonoBehaviourSingleton<StringTable>
    {
        public static partial class Strings
        {
            /// <summary>
            /// Every property in this class has the same shape: one fixed key passed to TryGetText,
            /// and a fallback literal spelled the same as the property. When adding a property by
            /// copying one, change the key and the literal together. A copied key under a new name
            /// would return another entry's text behind a correct-looking name.
            /// </summary>
            public static string GMCC_KING_BODY_VLOW_OPTIONNAME
            {
                // Getter only, with no setter, so callers can read the value but never assign it.
                // The result is worked out again on each read, so it reflects whatever TryGetText
                // yields at that moment.
                get
                {
                    // No initializer is needed here, because C# requires the callee to assign an
                    // out argument before returning.
                    string retVal;
                    // Worked case: if TryGetText reports false for 759500916, control reaches the
                    // else branch and the caller gets "GMCC_KING_BODY_VLOW_OPTIONNAME". If it
                    // reports true, retVal is returned exactly as the call wrote it.
                    if (StringTable.Instance.TryGetText(759500916, out retVal))
                        return retVal;
                    else
                        return @"GMCC_KING_BODY_VLOW_OPTIONNAME";
                }
            }

            /// <summary>
            /// Found text is returned without a null or empty check. An entry that holds an empty
            /// string under its key therefore yields an empty string here, not the fallback name.
            /// </summary>
            public static string GMM_DEFAULT_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // Both branches return, so every path out of this getter gives either the text
                    // found for 958040877 or the literal "GMM_DEFAULT_DESCRIPTION".
                    if (StringTable.Instance.TryGetText(958040877, out retVal))
                        return retVal;
                    else
                        return @"GMM_DEFAULT_DESCRIPTION";
                }
            }

            /// <summary>
            /// Read as StringTable.Strings.GMM_DEFAULT_OPTIONNAME. Strings is a static class, so no
            /// StringTable object is passed in, and the lookup reaches the table through the
            /// Instance singleton instead.
            /// </summary>
            public static string GMM_DEFAULT_OPTIONNAME
            {
                get
                {
                    string retVal;
                    // The key 3418037091 is above int.MaxValue (2147483647), and C# types such a
                    // literal as uint. TryGetText's key parameter must therefore hold that range,
                    // and assigning the key to an int local would not compile without an unchecked
                    // cast.
                    if (StringTable.Instance.TryGetText(3418037091, out retVal))
                        return retVal;
                    else
                        return @"GMM_DEFAULT_OPTIONNAME";
                }
            }

            /// <summary>
            /// Renaming this property changes neither the key nor the fallback literal. The literal
            /// must be edited by hand to keep it equal to the name, while lookup of 1190674241 is
            /// unaffected.
            /// </summary>
            public static string GMM_SUMMER_DESCRIPTION
            {
                get
                {
                    // retVal's value matters only on the success branch. After a false result,
                    // whatever the call left in it is discarded.
                    string retVal;
                    // With an entry for 1190674241 the getter returns that entry. Without one it
                    // returns "GMM_SUMMER_DESCRIPTION", so a gap in the table shows up as the raw
                    // identifier wherever the string is displayed.
                    if (StringTable.Instance.TryGetText(1190674241, out retVal))
                        return retVal;
                    else
                        return @"GMM_SUMMER_DESCRIPTION";
                }
            }

            /// <summary>
            /// Reading this property twice in a row makes two TryGetText calls with the same key.
            /// Code that needs the value repeatedly can hold it in a local.
            /// </summary>
            public static string GMM_SUMMER_OPTIONNAME
            {
                get
                {
                    string retVal;
                    // Example of success: if the table holds text under 3555237111, that text is
                    // returned and the literal "GMM_SUMMER_OPTIONNAME" is never used.
                    if (StringTable.Instance.TryGetText(3555237111, out retVal))
                        return retVal;
                    else
                        return @"GMM_SUMMER_OPTIONNAME";
                }
            }

            /// <summary>
            /// The WINTER pair uses two unrelated keys, 2688767457 here and 3470483351 for the
            /// option name. Either can be absent from the table on its own, leaving one property
            /// with table text and the other showing its raw name.
            /// </summary>
            public static string GMM_WINTER_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // The verbatim @ prefix on the fallback literal changes nothing here, because
                    // the text has no backslashes or quotes. It would matter only for a literal
                    // that contains such characters.
                    if (StringTable.Instance.TryGetText(2688767457, out retVal))
                        return retVal;
                    else
                        return @"GMM_WINTER_DESCRIPTION";
                }
            }

            public static string GMM_WINTER_OPTIONNAME
            {
                get
                {
                    string retVal;
                    // Only the failure path produces "GMM_WINTER_OPTIONNAME". A true result for
                    // 3470483351 returns the table's text in its place.
                    if (StringTable.Instance.TryGetText(3470483351, out retVal))
                        return retVal;
                    else
                        return @"GMM_WINTER_OPTIONNAME";
                }
            }

            /// <summary>
            /// DESCRIPTION and OPTIONNAME properties share a name stem but not a key. This one
            /// queries 1115906911 and its partner queries 2121315669, so nothing but naming links
            /// them.
            /// </summary>
            public static string GMT_BURNDOWN_ONLY_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // A failed lookup is not logged or flagged by this getter. The only sign of a
                    // miss is that the returned string equals "GMT_BURNDOWN_ONLY_DESCRIPTION".
                    if (StringTable.Instance.TryGetText(1115906911, out retVal))
                        return retVal;
                    else
                        return @"GMT_BURNDOWN_ONLY_DESCRIPTION";
                }
            }

            /// <summary>
            /// Trace for a miss: 2121315669 goes to TryGetText, the call returns false, and the
            /// caller receives "GMT_BURNDOWN_ONLY_OPTIONNAME" unchanged.
            /// </summary>
            public static string GMT_BURNDOWN_ONLY_OPTIONNAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2121315669, out retVal))
                        return retVal;
                    else
                        return @"GMT_BURNDOWN_ONLY_OPTIONNAME";
                }
            }

            /// <summary>
            /// Comparing the result with the property name detects a missing entry, since a miss
            /// returns exactly "GMT_DEBUG_SHORT_DESCRIPTION". The same test also matches when the
            /// table itself stores that identical text.
            /// </summary>
            public static string GMT_DEBUG_SHORT_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1836815205, out retVal))
                        return retVal;
                    else
                        return @"GMT_DEBUG_SHORT_DESCRIPTION";
                }
            }

            /// <summary>
            /// 2273311899 is another key above int.MaxValue. Keys on both sides of that limit go
            /// through the same TryGetText call in this file, so its parameter accepts the whole
            /// range used here.
            /// </summary>
            public static string GMT_DEBUG_SHORT_OPTIONNAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2273311899, out retVal))
                        return retVal;
                    else
                        return @"GMT_DEBUG_SHORT_OPTIONNAME";
                }
            }

            /// <summary>
            /// No try/catch wraps the lookup. An exception raised while reading
            /// StringTable.Instance or inside TryGetText reaches the caller rather than turning
            /// into the fallback name.
            /// </summary>
            public static string GMT_DISABLED_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // Instance is read afresh on every access rather than captured. The lookup for
                    // 432766375 therefore always goes to whatever object Instance returns at that
                    // time.
                    if (StringTable.Instance.TryGetText(432766375, out retVal))
                        return retVal;
                    else
                        return @"GMT_DISABLED_DESCRIPTION";
                }
            }

            /// <summary>
            /// Example of a miss: with no entry for 2491066013, a caller that shows this property
            /// displays "GMT_DISABLED_OPTIONNAME" verbatim, underscores and capitals included.
            /// </summary>
            public static string GMT_DISABLED_OPTIONNAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2491066013, out retVal))
                        return retVal;
                    else
                        return @"GMT_DISABLED_OPTIONNAME";
                }
            }

            /// <summary>
            /// In the NORMAL pair, DESCRIPTION uses 944712472 and OPTIONNAME uses 1335224814.
            /// Changing either key affects only its own property.
            /// </summary>
            public static string GMT_NORMAL_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // The success branch returns retVal as is, with no trimming or formatting. Any
                    // formatting the text needs is left to the caller.
                    if (StringTable.Instance.TryGetText(944712472, out retVal))
                        return retVal;
                    else
                        return @"GMT_NORMAL_DESCRIPTION";
                }
            }

            /// <summary>
            /// A caller cannot tell from the return value's type whether the text came from the
            /// table. The value is a string in both cases, and only its content differs.
            /// </summary>
            public static string GMT_NORMAL_OPTIONNAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1335224814, out retVal))
                        return retVal;
                    else
                        return @"GMT_NORMAL_OPTIONNAME";
                }
            }

            /// <summary>
            /// 3083204607 is written as a literal straight into the call. Moving it into an int
            /// variable would fail to compile, because it exceeds 2147483647.
            /// </summary>
            public static string GMT_SHORT_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3083204607, out retVal))
                        return retVal;
                    else
                        return @"GMT_SHORT_DESCRIPTION";
                }
            }

            /// <summary>
            /// The SHORT pair uses one key per property, 3083204607 for the description and
            /// 358823413 here, each with a fallback equal to its name.
            /// </summary>
            public static string GMT_SHORT_OPTIONNAME
            {
                get
                {
                    string retVal;
                    // If 358823413 has an entry holding whitespace only, that whitespace is
                    // returned, because only TryGetText's boolean decides between table text and
                    // fallback.
                    if (StringTable.Instance.TryGetText(358823413, out retVal))
                        return retVal;
                    else
                        return @"GMT_SHORT_OPTIONNAME";
                }
            }

            /// <summary>
            /// Properties in this file are listed in alphabetical order of name, so the graphics
            /// entries run CUSTOM, HIGH, LOW, MEDIUM, VERYHIGH, VERYLOW. The order has no effect on
            /// lookup or behavior.
            /// </summary>
            public static string GRAPHICSOPTIONSCUSTOM_NAME
            {
                get
                {
                    string retVal;
                    // Trace: 130709437 is looked up, a hit returns the stored text, and a miss
                    // returns "GRAPHICSOPTIONSCUSTOM_NAME".
                    if (StringTable.Instance.TryGetText(130709437, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSCUSTOM_NAME";
                }
            }

            /// <summary>
            /// Each graphics entry is a separate lookup. A menu listing all six calls TryGetText
            /// six times, and any subset can fall back independently.
            /// </summary>
            public static string GRAPHICSOPTIONSHIGH_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(728538466, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSHIGH_NAME";
                }
            }

            public static string GRAPHICSOPTIONSLOW_NAME
            {
                get
                {
                    string retVal;
                    // 2673664756 exceeds int.MaxValue like several keys in this group, and it is
                    // handled identically to the smaller ones such as 728538466.
                    if (StringTable.Instance.TryGetText(2673664756, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSLOW_NAME";
                }
            }

            /// <summary>
            /// Nothing ties the six graphics properties to one another in code. Adding a seventh
            /// means adding a new property with its own key and its own matching fallback literal.
            /// </summary>
            public static string GRAPHICSOPTIONSMEDIUM_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3497992707, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSMEDIUM_NAME";
                }
            }

            /// <summary>
            /// With no entry for 1681108520, the result is "GRAPHICSOPTIONSVERYHIGH_NAME", the same
            /// characters as the property identifier.
            /// </summary>
            public static string GRAPHICSOPTIONSVERYHIGH_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1681108520, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSVERYHIGH_NAME";
                }
            }

            /// <summary>
            /// Last of the graphics group; its key 1401025274 is independent of every other key in
            /// the group.
            /// </summary>
            public static string GRAPHICSOPTIONSVERYLOW_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1401025274, out retVal))
                        return retVal;
                    else
                        return @"GRAPHICSOPTIONSVERYLOW_NAME";
                }
            }

            /// <summary>
            /// Each numbered hero variant in this file has three properties, DESCRIPTION, NAME and
            /// TOOLTIPBODYTEXT, each with its own key. Showing one hero's full text therefore takes
            /// three lookups, and any one can fall back while the others succeed.
            /// </summary>
            public static string HERO_BANDIT_01_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // Example: if 3548669319 is found but the NAME key 998317284 is not, the
                    // caller receives real description text next to the raw string
                    // "HERO_BANDIT_01_NAME".
                    if (StringTable.Instance.TryGetText(3548669319, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_01_DESCRIPTION";
                }
            }

            /// <summary>
            /// Shape is unchanged from the other getters: key 998317284, and the fallback
            /// "HERO_BANDIT_01_NAME" on a miss.
            /// </summary>
            public static string HERO_BANDIT_01_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(998317284, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_01_NAME";
                }
            }

            /// <summary>
            /// Tooltip body text comes back as a single string from the table. This getter does not
            /// split or join it, so line breaks stored in the entry reach the caller unchanged.
            /// </summary>
            public static string HERO_BANDIT_01_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1174961825, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_01_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// Variant 02 reuses none of variant 01's keys. 585330440, 1037452677 and 3638714530
            /// are this variant's own lookups.
            /// </summary>
            public static string HERO_BANDIT_02_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(585330440, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_02_DESCRIPTION";
                }
            }

            public static string HERO_BANDIT_02_NAME
            {
                get
                {
                    string retVal;
                    // A true result for 1037452677 returns the table text even if it happens to
                    // match another hero's name, since the getter compares nothing.
                    if (StringTable.Instance.TryGetText(1037452677, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_02_NAME";
                }
            }

            public static string HERO_BANDIT_02_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3638714530, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_02_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// Variant 03 has the same three-property set as the others in this group. Its
            /// description queries 1916958857.
            /// </summary>
            public static string HERO_BANDIT_03_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1916958857, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_03_DESCRIPTION";
                }
            }

            public static string HERO_BANDIT_03_NAME
            {
                get
                {
                    string retVal;
                    // On a miss the literal "HERO_BANDIT_03_NAME" is returned. Keeping it
                    // identical to the property name is the only link between the two.
                    if (StringTable.Instance.TryGetText(1076588070, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_03_NAME";
                }
            }

            public static string HERO_BANDIT_03_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1807499939, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_03_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// Variant 04 closes the BANDIT group. The description key 3248587274 is above
            /// int.MaxValue, the name key 1115723463 is below it, and both pass through the same
            /// call.
            /// </summary>
            public static string HERO_BANDIT_04_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3248587274, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_04_DESCRIPTION";
                }
            }

            public static string HERO_BANDIT_04_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1115723463, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_04_NAME";
                }
            }

            public static string HERO_BANDIT_04_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    // Key 4271252644 is close to uint.MaxValue (4294967295) but still fits the
                    // uint range that a literal of this size takes.
                    if (StringTable.Instance.TryGetText(4271252644, out retVal))
                        return retVal;
                    else
                        return @"HERO_BANDIT_04_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// The BEAR group repeats the BANDIT layout with four variants of three properties,
            /// twelve lookups in all, each keyed separately.
            /// </summary>
            public static string HERO_BEAR_01_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2132807791, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_01_DESCRIPTION";
                }
            }

            public static string HERO_BEAR_01_NAME
            {
                get
                {
                    string retVal;
                    // Trace: 2493299916 is passed to TryGetText. True yields the stored name and
                    // false yields "HERO_BEAR_01_NAME".
                    if (StringTable.Instance.TryGetText(2493299916, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_01_NAME";
                }
            }

            public static string HERO_BEAR_01_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1540316553, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_01_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// Deleting this property removes only the caller-facing accessor for 3464436208; the
            /// table entry itself is not touched by anything in this file.
            /// </summary>
            public static string HERO_BEAR_02_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3464436208, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_02_DESCRIPTION";
                }
            }

            public static string HERO_BEAR_02_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2532435309, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_02_NAME";
                }
            }

            public static string HERO_BEAR_02_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    // If the tooltip entry for 4004069258 exists but is empty, the caller gets an
                    // empty tooltip, not the fallback, because the success branch returns retVal
                    // whatever its content.
                    if (StringTable.Instance.TryGetText(4004069258, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_02_TOOLTIPBODYTEXT";
                }
            }

            public static string HERO_BEAR_03_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(501097329, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_03_DESCRIPTION";
                }
            }

            public static string HERO_BEAR_03_NAME
            {
                get
                {
                    string retVal;
                    // Variant 03's name uses 2571570702, which differs from variant 02's
                    // 2532435309. Keys are not shared across variants even when the names differ
                    // only in the digits.
                    if (StringTable.Instance.TryGetText(2571570702, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_03_NAME";
                }
            }

            public static string HERO_BEAR_03_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2172854667, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_03_TOOLTIPBODYTEXT";
                }
            }

            public static string HERO_BEAR_04_DESCRIPTION
            {
                get
                {
                    string retVal;
                    // Each of these getters runs the whole lookup on every access. A panel
                    // refreshed each frame repeats TryGetText for 1832725746 each frame.
                    if (StringTable.Instance.TryGetText(1832725746, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_04_DESCRIPTION";
                }
            }

            public static string HERO_BEAR_04_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2610706095, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_04_NAME";
                }
            }

            public static string HERO_BEAR_04_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    // Last BEAR entry: a miss on 341640076 returns "HERO_BEAR_04_TOOLTIPBODYTEXT".
                    if (StringTable.Instance.TryGetText(341640076, out retVal))
                        return retVal;
                    else
                        return @"HERO_BEAR_04_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// Unlike the numbered hero entries, HERO_BODY has no variant suffix. Its fallback is
            /// the short literal "HERO_BODY".
            /// </summary>
            public static string HERO_BODY
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3391509792, out retVal))
                        return retVal;
                    else
                        return @"HERO_BODY";
                }
            }

            /// <summary>
            /// HERO_FIGHT sits in the same family as HERO_BODY, HERO_HEALTH, HERO_SPIRIT and
            /// HERO_WITS. All are plain single-key properties with identical fallback handling.
            /// </summary>
            public static string HERO_FIGHT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(255204292, out retVal))
                        return retVal;
                    else
                        return @"HERO_FIGHT";
                }
            }

            public static string HERO_HEALTH
            {
                get
                {
                    string retVal;
                    // A miss on 4200090248 returns "HERO_HEALTH". A caller that concatenates this
                    // with a number would show that raw identifier beside the value.
                    if (StringTable.Instance.TryGetText(4200090248, out retVal))
                        return retVal;
                    else
                        return @"HERO_HEALTH";
                }
            }

            /// <summary>
            /// RABBIT has two variants, 01 and 02, each again split into description, name and
            /// tooltip keys.
            /// </summary>
            public static string HERO_RABBIT_01_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3186294345, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_01_DESCRIPTION";
                }
            }

            public static string HERO_RABBIT_01_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2573396966, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_01_NAME";
                }
            }

            public static string HERO_RABBIT_01_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    // Trace for the tooltip: 3216091235 found returns the stored body text, and
                    // not found returns "HERO_RABBIT_01_TOOLTIPBODYTEXT".
                    if (StringTable.Instance.TryGetText(3216091235, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_01_TOOLTIPBODYTEXT";
                }
            }

            public static string HERO_RABBIT_02_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(222955466, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_02_DESCRIPTION";
                }
            }

            public static string HERO_RABBIT_02_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2612532359, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_02_NAME";
                }
            }

            public static string HERO_RABBIT_02_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1384876644, out retVal))
                        return retVal;
                    else
                        return @"HERO_RABBIT_02_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// The RAT group mirrors RABBIT: two variants with three keys each, six independent
            /// lookups.
            /// </summary>
            public static string HERO_RAT_01_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(307915996, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_01_DESCRIPTION";
                }
            }

            public static string HERO_RAT_01_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1576266201, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_01_NAME";
                }
            }

            public static string HERO_RAT_01_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    // Example: with no entry for 2223777910, the tooltip reads
                    // "HERO_RAT_01_TOOLTIPBODYTEXT" while the name and description can still show
                    // table text.
                    if (StringTable.Instance.TryGetText(2223777910, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_01_TOOLTIPBODYTEXT";
                }
            }

            public static string HERO_RAT_02_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1639544413, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_02_DESCRIPTION";
                }
            }

            public static string HERO_RAT_02_NAME
            {
                get
                {
                    string retVal;
                    // A true result for 1615401594 returns retVal as written by TryGetText. This
                    // file performs no check that the text is non-null.
                    if (StringTable.Instance.TryGetText(1615401594, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_02_NAME";
                }
            }

            public static string HERO_RAT_02_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(392563319, out retVal))
                        return retVal;
                    else
                        return @"HERO_RAT_02_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// The HERO_SHELF_ group has one key per label and no DESCRIPTION/NAME split, except
            /// where a separate _DESC property is listed.
            /// </summary>
            public static string HERO_SHELF_AMULET
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3987726699, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_AMULET";
                }
            }

            public static string HERO_SHELF_FOLLOWERS_TITLE
            {
                get
                {
                    string retVal;
                    // On a miss, "HERO_SHELF_FOLLOWERS_TITLE" is returned. Code matching on that
                    // literal to detect gaps must use the exact casing and underscores.
                    if (StringTable.Instance.TryGetText(3326779713, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_FOLLOWERS_TITLE";
                }
            }

            public static string HERO_SHELF_GOLD
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3340465481, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_GOLD";
                }
            }

            public static string HERO_SHELF_ITEMS_TITLE
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3866654182, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_ITEMS_TITLE";
                }
            }

            public static string HERO_SHELF_JOURNAL_QUEST_TITLE
            {
                get
                {
                    string retVal;
                    // The key 3329551728 is passed directly, and the getter neither validates it
                    // nor checks it against any list.
                    if (StringTable.Instance.TryGetText(3329551728, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_JOURNAL_QUEST_TITLE";
                }
            }

            public static string HERO_SHELF_KING_BYLINE
            {
                get
                {
                    string retVal;
                    // Trace: 2885930926 found returns the stored byline, and not found returns
                    // "HERO_SHELF_KING_BYLINE".
                    if (StringTable.Instance.TryGetText(2885930926, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_KING_BYLINE";
                }
            }

            public static string HERO_SHELF_MAGIC
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2867785668, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_MAGIC";
                }
            }

            public static string HERO_SHELF_PRESTIGE
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1293993702, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_PRESTIGE";
                }
            }

            public static string HERO_SHELF_ROT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(491689784, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_ROT";
                }
            }

            /// <summary>
            /// HERO_SHELF_SETTLEMENTS and HERO_SHELF_SETTLEMENTS_DESC are two unrelated lookups,
            /// 3499211675 and 2018231961. Having one entry in the table does not imply the other.
            /// </summary>
            public static string HERO_SHELF_SETTLEMENTS
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3499211675, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SETTLEMENTS";
                }
            }

            public static string HERO_SHELF_SETTLEMENTS_DESC
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2018231961, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SETTLEMENTS_DESC";
                }
            }

            public static string HERO_SHELF_SIGNET
            {
                get
                {
                    string retVal;
                    // A miss on 391951853 gives "HERO_SHELF_SIGNET". The success branch returns
                    // whatever the call stored in retVal.
                    if (StringTable.Instance.TryGetText(391951853, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SIGNET";
                }
            }

            public static string HERO_SHELF_SPIRIT_STONES
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2556662553, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SPIRIT_STONES";
                }
            }

            /// <summary>
            /// The two SPIRIT_STONES _DESC properties use separate keys, 1842992087 and 2139915223.
            /// Each falls back to its own full name.
            /// </summary>
            public static string HERO_SHELF_SPIRIT_STONES_REQUIRED_DESC
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1842992087, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SPIRIT_STONES_REQUIRED_DESC";
                }
            }

            public static string HERO_SHELF_SPIRIT_STONES_SPIRITWALKER_DESC
            {
                get
                {
                    string retVal;
                    // The fallback literal here must be the whole name
                    // "HERO_SHELF_SPIRIT_STONES_SPIRITWALKER_DESC". A truncated literal would
                    // break any caller that compares results with property names.
                    if (StringTable.Instance.TryGetText(2139915223, out retVal))
                        return retVal;
                    else
                        return @"HERO_SHELF_SPIRIT_STONES_SPIRITWALKER_DESC";
                }
            }

            public static string HERO_SPIRIT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(348951085, out retVal))
                        return retVal;
                    else
                        return @"HERO_SPIRIT";
                }
            }

            /// <summary>
            /// HERO_WITS uses 3392258457, which lies above int.MaxValue and is passed through
            /// unchanged like the smaller keys.
            /// </summary>
            public static string HERO_WITS
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3392258457, out retVal))
                        return retVal;
                    else
                        return @"HERO_WITS";
                }
            }

            /// <summary>
            /// The WOLF group has two variants with three keys each, like RABBIT and RAT.
            /// </summary>
            public static string HERO_WOLF_01_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(180795533, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_01_DESCRIPTION";
                }
            }

            public static string HERO_WOLF_01_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2228316842, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_01_NAME";
                }
            }

            public static string HERO_WOLF_01_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(749266087, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_01_TOOLTIPBODYTEXT";
                }
            }

            public static string HERO_WOLF_02_DESCRIPTION
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1512423950, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_02_DESCRIPTION";
                }
            }

            public static string HERO_WOLF_02_NAME
            {
                get
                {
                    string retVal;
                    // Trace: 2267452235 found returns the stored name, and not found returns
                    // "HERO_WOLF_02_NAME".
                    if (StringTable.Instance.TryGetText(2267452235, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_02_NAME";
                }
            }

            public static string HERO_WOLF_02_TOOLTIPBODYTEXT
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3213018792, out retVal))
                        return retVal;
                    else
                        return @"HERO_WOLF_02_TOOLTIPBODYTEXT";
                }
            }

            /// <summary>
            /// ITEMCARDTYPE_NAME and ITEMCARDTYPE_STATUSFEEDRECEIVEDMESSAGE are separate keys,
            /// 1028389520 and 315851795, that follow the same hit-or-name rule.
            /// </summary>
            public static string ITEMCARDTYPE_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1028389520, out retVal))
                        return retVal;
                    else
                        return @"ITEMCARDTYPE_NAME";
                }
            }

            public static string ITEMCARDTYPE_STATUSFEEDRECEIVEDMESSAGE
            {
                get
                {
                    string retVal;
                    // Status feed text comes back as stored. If the entry holds placeholders, this
                    // getter leaves them unfilled for the caller.
                    if (StringTable.Instance.TryGetText(315851795, out retVal))
                        return retVal;
                    else
                        return @"ITEMCARDTYPE_STATUSFEEDRECEIVEDMESSAGE";
                }
            }

            public static string KINGTREASURECARDTYPE_STATUSFEEDRECEIVEDMESSAGE
            {
                get
                {
                    string retVal;
                    // A miss on 3960007192 returns
                    // "KINGTREASURECARDTYPE_STATUSFEEDRECEIVEDMESSAGE". This is the only
                    // KING-prefixed property in this file.
                    if (StringTable.Instance.TryGetText(3960007192, out retVal))
                        return retVal;
                    else
                        return @"KINGTREASURECARDTYPE_STATUSFEEDRECEIVEDMESSAGE";
                }
            }

            /// <summary>
            /// Eleven AMU entries, AMU01 through AMU11, follow. The digits in each name play no
            /// part in lookup, which uses only the literal key in its TryGetText call.
            /// </summary>
            public static string LOADOUTITEM_AMU01_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1871257359, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU01_NAME";
                }
            }

            public static string LOADOUTITEM_AMU02_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1910392752, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU02_NAME";
                }
            }

            public static string LOADOUTITEM_AMU03_NAME
            {
                get
                {
                    string retVal;
                    // Example: if 1949528145 is absent, "LOADOUTITEM_AMU03_NAME" is returned, even
                    // when AMU02 and AMU04 resolve normally.
                    if (StringTable.Instance.TryGetText(1949528145, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU03_NAME";
                }
            }

            public static string LOADOUTITEM_AMU04_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1988663538, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU04_NAME";
                }
            }

            public static string LOADOUTITEM_AMU05_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2027798931, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU05_NAME";
                }
            }

            public static string LOADOUTITEM_AMU06_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2066934324, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU06_NAME";
                }
            }

            public static string LOADOUTITEM_AMU07_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2106069717, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU07_NAME";
                }
            }

            public static string LOADOUTITEM_AMU08_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2145205110, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU08_NAME";
                }
            }

            public static string LOADOUTITEM_AMU09_NAME
            {
                get
                {
                    string retVal;
                    // 2184340503 is the first AMU key above int.MaxValue. The getter treats it
                    // exactly like the smaller AMU keys before it.
                    if (StringTable.Instance.TryGetText(2184340503, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU09_NAME";
                }
            }

            public static string LOADOUTITEM_AMU10_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3123589935, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU10_NAME";
                }
            }

            public static string LOADOUTITEM_AMU11_NAME
            {
                get
                {
                    string retVal;
                    // Last AMU entry: key 3162725328, with the fallback "LOADOUTITEM_AMU11_NAME".
                    if (StringTable.Instance.TryGetText(3162725328, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_AMU11_NAME";
                }
            }

            /// <summary>
            /// The CLN_DAY and CLN_NIGHT names are separate lookups, 951958853 and 3027321121, so
            /// one can resolve while the other falls back.
            /// </summary>
            public static string LOADOUTITEM_CLN_DAY_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(951958853, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_CLN_DAY_NAME";
                }
            }

            public static string LOADOUTITEM_CLN_NIGHT_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(3027321121, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_CLN_NIGHT_NAME";
                }
            }

            /// <summary>
            /// GAMESCOMPLETED and GAMESCOMPLETEDWITHCLAN share a stem but not a key. Matching the
            /// shorter name as a prefix would also catch the longer one.
            /// </summary>
            public static string LOADOUTITEM_GAMESCOMPLETED
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2911497173, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_GAMESCOMPLETED";
                }
            }

            public static string LOADOUTITEM_GAMESCOMPLETEDWITHCLAN
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1421336271, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_GAMESCOMPLETEDWITHCLAN";
                }
            }

            /// <summary>
            /// This is the longest name in the file, and its fallback repeats it in full. A miss on
            /// 2608643124 returns that whole identifier.
            /// </summary>
            public static string LOADOUTITEM_PERMASCOUT_LOADOUTITEMDATA_STATUSEFFECTCONFIG_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(2608643124, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_PERMASCOUT_LOADOUTITEMDATA_STATUSEFFECTCONFIG_NAME";
                }
            }

            public static string LOADOUTITEM_PERMASCOUT_NAME
            {
                get
                {
                    string retVal;
                    // 4126379150 resolves the plain PERMASCOUT name, independently of the longer
                    // PERMASCOUT property above it.
                    if (StringTable.Instance.TryGetText(4126379150, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_PERMASCOUT_NAME";
                }
            }

            /// <summary>
            /// The POW entries start at 00, and three follow: POW00, POW01 and POW02. Each is keyed
            /// on its own.
            /// </summary>
            public static string LOADOUTITEM_POW00_NAME
            {
                get
                {
                    string retVal;
                    if (StringTable.Instance.TryGetText(1800340257, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_POW00_NAME";
                }
            }

            public static string LOADOUTITEM_POW01_NAME
            {
                get
                {
                    string retVal;
                    // Trace: 1839475650 found returns the stored text, and not found returns
                    // "LOADOUTITEM_POW01_NAME".
                    if (StringTable.Instance.TryGetText(1839475650, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_POW01_NAME";
                }
            }

            public static string LOADOUTITEM_POW02_NAME
            {
                get
                {
                    string retVal;
                    // Last lookup in this part of Strings: a hit on 1878611043 returns the table
                    // text, otherwise "LOADOUTITEM_POW02_NAME".
                    if (StringTable.Instance.TryGetText(1878611043, out retVal))
                        return retVal;
                    else
                        return @"LOADOUTITEM_POW02_NAME";
                }
            }
        }
    }
}
