/*
 * Loads localized text from two-column CSV assets, one per language, into hash-keyed lookup tables
 * and serves it through a singleton. Each Table parses its CSV into three maps: id hash to text,
 * groups keyed by the id with any trailing "_digits" removed (used for random variants), and a
 * sorted map from id string to hash for reverse lookups. The StringTable singleton caches one
 * Table per loaded language and reads from a current table. Every public lookup first runs
 * TryLoad, which lazily builds the table for the Steam-derived default language and selects a
 * current language. SetLanguage loads a language's table on first use, swaps the current table and
 * broadcasts LanguageChanged. Helpers hash ids case-insensitively, sanitize text for CSV, and
 * format sentences, gender tags, tag replacements, fonts and culture names; the generated Strings
 * properties look texts up by fixed hashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityCommon;
using RaldeRa.Common;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon.Utilities;
using Steamworks;

namespace RaldeRa.UnityCommon {
#pragma warning disable 0162
    public partial class StringTable : MonoBehaviourSingleton<StringTable> {
        public class Message {
            /// <summary>
            /// Sent by SetLanguage after the current table and asset have been switched, carrying
            /// the newly selected language.
            /// </summary>
            public class LanguageChanged : IMessage<LanguageChanged, SupportedLanguage> { }
        }

        /// <summary>
        /// Windows API import that returns the user's default UI language identifier; as a kernel32
        /// entry point it can only be called on Windows.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint GetUserDefaultUILanguage();

        /// <summary>
        /// Holds one language's strings, filled from a single CSV asset by Load. Lookups go through
        /// CalculateIdHash, so ids that differ only in letter case share one entry.
        /// </summary>
        public class Table {
            public readonly SupportedLanguage Language;
            public readonly TextAsset TextAsset;

            /// <summary>
            /// Maps each full id hash to its text; when duplicates are ignored, a later row with
            /// the same hash overwrites the earlier text.
            /// </summary>
            Dictionary<uint, string> _table = new Dictionary<uint, string>();
            /// <summary>
            /// Groups texts by the hash of the variant id, meaning the id with a trailing
            /// underscore-and-digits suffix removed. Inside each group, texts are keyed by the full
            /// id's hash. An id without such a suffix joins the group of its own name, so "TAUNT"
            /// and "TAUNT_1" end up in the same group.
            /// </summary>
            Dictionary<uint, Dictionary<uint, string>> _variantTable = new Dictionary<uint, Dictionary<uint, string>>();
            /// <summary>
            /// Maps each original id string to its hash, sorted by id; Ids enumerates it and
            /// LookupId scans it to turn a hash back into a name.
            /// </summary>
            SortedDictionary<string, uint> _ids = new SortedDictionary<string, uint>();

            public Table(SupportedLanguage language, TextAsset textAsset = null) {
                Language = language;
                TextAsset = textAsset;
            }

            /// <summary>
            /// Yields every loaded id string in sorted order, read lazily from _ids when
            /// enumeration starts.
            /// </summary>
            public IEnumerable<string> Ids {
                get {
                    foreach(var id in _ids.Keys)
                        yield return id;
                }
            }

            /// <summary>
            /// Replaces all three maps before parsing, so a second Load rebuilds the table instead
            /// of adding to it. With no TextAsset the table stays empty and every lookup misses.
            /// With ignoreDuplicates set, a repeated id overwrites the earlier text instead of
            /// raising a fatal error.
            /// </summary>
            public void Load(bool ignoreDuplicates = false) {
                _table = new Dictionary<uint, string>();
                _variantTable = new Dictionary<uint, Dictionary<uint, string>>();
                _ids = new SortedDictionary<string, uint>();

                if(TextAsset != null) {
                    LoadCSV(TextAsset.text, ignoreDuplicates);
                }
            }

            /// <summary>
            /// Reverse lookup by a linear scan over every id, so its cost grows with the table. It
            /// returns null when no id hashes to the value. If two ids share a hash, the first one
            /// in sorted order wins.
            /// </summary>
            public string LookupId(uint id) {
                foreach(var kvp in _ids) {
                    if(kvp.Value == id) {
                        return kvp.Key;
                    }
                }

                return null;
            }

            /// <summary>
            /// Only checks the full-id map. A name that exists only as a variant group, such as
            /// "WIN" when only "WIN_1" is loaded, reports false.
            /// </summary>
            public bool HasText(string id) {
                uint idHash = CalculateIdHash(id);
                return _table.ContainsKey(idHash);
            }

            /// <summary>
            /// On a miss, text is set to an empty string; TryGetValue alone would leave it null.
            /// </summary>
            public bool TryGetText(string id, out string text) {
                uint idHash = CalculateIdHash(id);
                if(_table.TryGetValue(idHash, out text)) {
                    return true;
                }
                text = string.Empty;
                return false;
            }

            public bool TryGetText(uint idHash, out string text) {
                if(_table.TryGetValue(idHash, out text)) {
                    return true;
                }
                text = string.Empty;
                return false;
            }

            /// <summary>
            /// Falls back to the id itself when the entry is missing, so an untranslated key shows
            /// its raw name instead of an empty string.
            /// </summary>
            public string GetText(string id) {
                uint idHash = CalculateIdHash(id);
                string text;
                if(_table.TryGetValue(idHash, out text)) {
                    return text;
                }
                return id;
            }

            /// <summary>
            /// On a miss, falls back to the id name recovered by LookupId, which is null when the
            /// hash belongs to no loaded id.
            /// </summary>
            public string GetText(uint idHash) {
                string text;
                if(_table.TryGetValue(idHash, out text)) {
                    return text;
                }
                return LookupId(idHash);
            }

            /// <summary>
            /// Returns variantId itself when no group exists. Otherwise it picks one text from the
            /// group with equal odds. UnityEngine.Random.Range with int arguments excludes the
            /// upper bound, so the index runs from 0 to Count-1.
            /// </summary>
            public string GetRandomTextVariant(string variantId) {
                uint variantIdHash = CalculateIdHash(variantId);
                Dictionary<uint, string> variants;
                if(!_variantTable.TryGetValue(variantIdHash, out variants)) {
                    return variantId;
                }

                var rand = UnityEngine.Random.Range(0, variants.Count);
                // The post-decrement compares before subtracting, so the loop returns the value at
                // the chosen position. With rand 1, the first value is skipped (rand becomes 0)
                // and the second is returned.
                foreach(var text in variants.Values) {
                    if(rand-- == 0)
                        return text;
                }
                return null;
            }

            /// <summary>
            /// Same selection as GetRandomTextVariant, but a missing group reports false with empty
            /// text instead of echoing the id.
            /// </summary>
            public bool TryGetRandomTextVariant(string variantId, out string text) {
                uint variantIdHash = CalculateIdHash(variantId);
                Dictionary<uint, string> variants;
                if(!_variantTable.TryGetValue(variantIdHash, out variants)) {
                    text = string.Empty;
                    return false;
                }

                var rand = UnityEngine.Random.Range(0, variants.Count);
                foreach(var variant in variants.Values) {
                    if(rand-- == 0) {
                        text = variant;
                        return true;
                    }
                }

                text = string.Empty;
                return false;
            }

            /// <summary>
            /// Uses the indexer, so an unknown group hash throws KeyNotFoundException rather than
            /// falling back like the string overload does.
            /// </summary>
            public string GetRandomTextVariant(uint variantIdHash) {
                var variants = _variantTable[variantIdHash];

                var rand = UnityEngine.Random.Range(0, variants.Count);
                foreach(var text in variants.Values) {
                    if(rand-- == 0)
                        return text;
                }
                return null;
            }

            /// <summary>
            /// Hash-based counterpart of the string overload. The caller passes the group hash,
            /// which is CalculateIdHash of the id without its "_digits" suffix.
            /// </summary>
            public bool TryGetRandomTextVariant(uint variantIdHash, out string text) {
                Dictionary<uint, string> variants;
                if(!_variantTable.TryGetValue(variantIdHash, out variants)) {
                    text = string.Empty;
                    return false;
                }

                var rand = UnityEngine.Random.Range(0, variants.Count);
                foreach(var variant in variants.Values) {
                    if(rand-- == 0) {
                        text = variant;
                        return true;
                    }
                }

                text = string.Empty;
                return false;
            }

            /// <summary>
            /// Returns a fresh list copied from the group's texts, so callers may change it;
            /// returns null when the group does not exist.
            /// </summary>
            public List<string> GetTextVariantsOrNull(string variantId) {
                uint variantIdHash = CalculateIdHash(variantId);
                Dictionary<uint, string> variants;
                if(_variantTable.TryGetValue(variantIdHash, out variants)) {
                    return new List<string>(variants.Values);
                }
                return null;
            }

            /// <summary>
            /// Returns copies of the group members' full id hashes, each usable with GetText(uint);
            /// returns null when the group does not exist.
            /// </summary>
            public List<uint> GetIdVariantsOrNull(string variantId) {
                uint variantIdHash = CalculateIdHash(variantId);
                Dictionary<uint, string> variants;
                if(_variantTable.TryGetValue(variantIdHash, out variants)) {
                    return new List<uint>(variants.Keys);
                }
                return null;
            }

            /// <summary>
            /// Expects a header row and exactly two columns: the id, then the text. The second
            /// header must equal Language.ToString() (for example "German" for
            /// SupportedLanguage.German). Otherwise the file is skipped after a log line and the
            /// table stays empty.
            /// </summary>
            void LoadCSV(string csvText, bool ignoreDuplicates) {
                using(var sr = new StringReader(csvText)) {
                    using(var csv = new CsvReader(sr, hasHeaders: true)) {
                        var fieldCount = csv.FieldCount;
                        Log.Assert(fieldCount == 2, "Only 1 language per CSV is supported");

                        var headers = csv.GetFieldHeaders();
                        var language = headers[1];

                        if(language == Language.ToString()) {
                            int currentLine = 2;
                            while(csv.ReadNextRecord()) {
                                string id = null;
                                try {
                                    id = csv[0];

                                    // The full id hash keys both _table and the group entry, and
                                    // the variant hash selects the group; for example "WIN_2"
                                    // joins group "WIN".
                                    uint idHash = CalculateIdHash(id);

                                    var variantId = GetVariantId(id);
                                    uint variantIdHash = CalculateIdHash(variantId);

                                    // The CSV stores line breaks as the two characters backslash
                                    // and n, which is the form SanitizeText produces; they are
                                    // turned back into real newlines here.
                                    var text = csv[1].Replace(@"\n", "\n");

                                    Dictionary<uint, string> variants;
                                    // Creates the group the first time its variant id appears.
                                    if(!_variantTable.TryGetValue(variantIdHash, out variants)) {
                                        variants = new Dictionary<uint, string>();
                                        _variantTable.Add(variantIdHash, variants);
                                    }

                                    string existing;
                                    // A repeated id (the same hash already in this group) is fatal
                                    // unless ignoreDuplicates is set. In that case the newer text
                                    // replaces the older one in both maps.
                                    if(variants.TryGetValue(idHash, out existing) && !ignoreDuplicates) {
                                        Log.FatalError("String table already contains an entry for: {0}/{1}", id, existing);
                                    } else {
                                        variants[idHash] = text;
                                        _table[idHash] = text;

                                        _ids[id] = idHash;
                                    }
                                } catch(Exception ex) {
                                    // A row that throws, for example one with a missing column, is
                                    // only logged and skipped, and loading continues with the next
                                    // record. The id is included in the warning when it was read
                                    // before the failure.
                                    if(string.IsNullOrEmpty(id)) {
                                        Log.Warn("{0}: bad string table line: {1}: {2}", Language, currentLine, ex);
                                    } else {
                                        Log.Warn("{0}: bad string table id: {1} line: {2}: {3}", Language, id, currentLine, ex);
                                    }
                                }
                                // Advanced outside the try block, so skipped rows still count
                                // toward later line numbers.
                                currentLine++;
                            }
                        } else {
                            Debug.Log("Bad header found: " + language);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive djb2-style hash. It starts at 5381, then for each character computes
        /// hash*33 plus the upper-cased character, with uint arithmetic wrapping on overflow in the
        /// default unchecked context. Example: "a" and "A" both give 5381*33 + 65 = 177638. Any
        /// format arguments are applied with string.Format first. The empty string maps to 0, which
        /// the StringTable wrappers treat as "no id".
        /// </summary>
        public static uint CalculateIdHash(string format, params object[] formatArgs) {
            if(formatArgs.Length > 0)
                format = string.Format(format, formatArgs);

            if(format.Length == 0)
                return 0;

            uint hash = 5381;
            foreach(char c in format)
                hash = ((hash << 5) + hash) + (char.ToUpper(c));

            return hash;
        }

        /// <summary>
        /// Matches an underscore followed by digits at the very end of an id. It is an instance
        /// field, so GetVariantId needs the singleton Instance to exist.
        /// </summary>
        readonly Regex _variantRegex = new Regex(@"_\d+$");

        /// <summary>
        /// Strips one trailing "_digits" suffix: "QUIP_12" becomes "QUIP" and "A_1_2" becomes
        /// "A_1". "QUIP_1A" and "QUIP" are returned unchanged.
        /// </summary>
        public static string GetVariantId(string id) {
            return MonoBehaviourSingleton<StringTable>.Instance._variantRegex.Replace(id, string.Empty);
        }

        /// <summary>
        /// Rewrites text for storage in the CSV. A straight double quote maps to a doubled one,
        /// curly double quotes to a doubled straight quote, curly single quotes to an apostrophe,
        /// and ellipsis forms to three dots. CRLF, LF and CR each become backslash-n, which LoadCSV
        /// turns back into newlines. It needs InitSingletonInstance to have built the regex and
        /// evaluator.
        /// </summary>
        public static string SanitizeText(string text) {
            return MonoBehaviourSingleton<StringTable>.Instance._sanitizeCSVRegex.Replace(text, MonoBehaviourSingleton<StringTable>.Instance._sanitizeCSVRegexMatchEvaluator);
        }

        /// <summary>
        /// Null or empty format yields an empty string. A format the arguments cannot satisfy, such
        /// as "{1}" with one argument, is logged and returned unformatted instead of throwing.
        /// </summary>
        public static string FormatText(string format, params object[] args) {
            if(string.IsNullOrEmpty(format))
                return string.Empty;

            try {
                return string.Format(format, args);
            } catch(Exception ex) {
                Log.Warn("Invalid string table format: {0}", ex.Message);
            }

            return format;
        }

        /// <summary>
        /// The Steam game language name selects the starting language; English is used when
        /// SteamManager is not initialized or the name is not listed.
        /// </summary>
        public static SupportedLanguage GetDefaultLanguage() {
            if(!SteamManager.Initialized) {
				return SupportedLanguage.English;
			}

            string sLang = SteamApps.GetCurrentGameLanguage();
            switch(sLang) {
                case "brazilian":
                    return SupportedLanguage.BrazilianPortuguese;
                case "dutch":
                    return SupportedLanguage.Dutch;
                case "french":
                    return SupportedLanguage.French;
                case "german":
                    return SupportedLanguage.German;
                case "italian":
                    return SupportedLanguage.Italian;
                case "japanese":
                    return SupportedLanguage.Japanese;
                case "koreana":
                    return SupportedLanguage.Korean;
                case "polish":
                    return SupportedLanguage.Polish;
                case "russian":
                    return SupportedLanguage.Russian;
                case "schinese":
                    return SupportedLanguage.SimplifiedChinese;
                case "spanish":
                    return SupportedLanguage.Spanish;
                default:
                    return SupportedLanguage.English;
            }
        }

        /// <summary>
        /// Unknown means no language has been chosen yet; TryLoad replaces it with the default
        /// language on first use.
        /// </summary>
        SupportedLanguage _currentLanguage = SupportedLanguage.Unknown;

        public SupportedLanguage CurrentLanguage {
            get { return _currentLanguage; }
        }

        /// <summary>
        /// The current language's string table asset, set by SetLanguage.
        /// </summary>
        public StringTableAsset CurrentAsset { get; private set; }

        float _nextSaveTime = 0;

        /// <summary>
        /// _currentTable is the table every lookup reads. _tables caches each language loaded so
        /// far, so switching back to one does not reparse its CSV.
        /// </summary>
        Table _currentTable;
        Dictionary<SupportedLanguage, Table> _tables;

        /// <summary>
        /// Built once in InitSingletonInstance: a map from matched text to replacement, one
        /// alternation regex made from its keys, and an evaluator that looks matches up in the map.
        /// </summary>
        Dictionary<string, string> _sanitizeCSVRegexReplacements;
        Regex _sanitizeCSVRegex;
        MatchEvaluator _sanitizeCSVRegexMatchEvaluator;

        /// <summary>
        /// Builds the sanitize machinery first, then calls TryLoad, so the default string table is
        /// loaded as part of singleton initialization.
        /// </summary>
        public override void InitSingletonInstance() {
            _sanitizeCSVRegexReplacements = new Dictionary<string, string>();
            _sanitizeCSVRegexReplacements.Add(@"""", @"""""");
            _sanitizeCSVRegexReplacements.Add(@"“", @"""""");
            _sanitizeCSVRegexReplacements.Add(@"”", @"""""");
            _sanitizeCSVRegexReplacements.Add(@"‘", @"'");
            _sanitizeCSVRegexReplacements.Add(@"’", @"'");
            _sanitizeCSVRegexReplacements.Add(@"…", @"...");
            _sanitizeCSVRegexReplacements.Add(@"â€¦", @"...");
            _sanitizeCSVRegexReplacements.Add(@"" + '\r' + '\n', @"\n");
            _sanitizeCSVRegexReplacements.Add(@"" + '\n', @"\n");
            _sanitizeCSVRegexReplacements.Add(@"" + '\r', @"\n");

            _sanitizeCSVRegexReplacements.Add(@"[" + '"' + @"]+", @"""");

            var keys = new string[_sanitizeCSVRegexReplacements.Count];
            _sanitizeCSVRegexReplacements.Keys.CopyTo(keys, 0);
            // Joins the keys into a single pattern of alternatives such as (a|b|c); the keys are
            // inserted as regex text without escaping.
            _sanitizeCSVRegex = new Regex("(" + string.Join(@"|", keys) + ")");

            // Returns the replacement stored under the exact matched text; for example, a matched
            // ellipsis character yields three dots.
            _sanitizeCSVRegexMatchEvaluator = m => {
                return _sanitizeCSVRegexReplacements[m.Value];
            };

            TryLoad();
        }

        /// <summary>
        /// Returns null for a language SetLanguage has not loaded yet; TryLoad only guarantees the
        /// default language.
        /// </summary>
        public Table GetTable(SupportedLanguage language) {
            TryLoad();

            Table outTable;
            _tables.TryGetValue(language, out outTable);

            return outTable;
        }

        /// <summary>
        /// Reverse lookup in the current language's table; returns null when no id matches.
        /// </summary>
        public string LookupId(uint id) {
            TryLoad();
            return _currentTable.LookupId(id);
        }

        /// <summary>
        /// Needs _tables to exist already, and TryLoad creates it. Calling SetLanguage before
        /// InitSingletonInstance has run TryLoad would dereference a null dictionary.
        /// </summary>
        public void SetLanguage(SupportedLanguage language) {
            _currentLanguage = language;
            // A language not loaded yet is loaded from its string table asset first.
            if(!_tables.ContainsKey(language)) {
                _tables[language] = new Table(language, MonoBehaviourSingleton<GameDatabaseManager>.Instance.GetStringTableAsset(language).CSVFile);
                _tables[language].Load();
            }
            _currentTable = _tables[_currentLanguage];
            CurrentAsset = MonoBehaviourSingleton<GameDatabaseManager>.Instance.GetStringTableAsset(_currentLanguage);
            // Listeners are notified only after the current table has changed, so they can read
            // the new texts right away.
            Message.LanguageChanged.Send(language);
        }

        /// <summary>
        /// Each public lookup below follows one pattern. It rejects a null or empty id, or a zero
        /// hash, without loading anything, then runs TryLoad and delegates to the current table.
        /// </summary>
        public bool HasText(string id) {
            if(string.IsNullOrEmpty(id))
                return false;

            TryLoad();

            return _currentTable.HasText(id);
        }

        public bool TryGetText(string id, out string text) {
            if(string.IsNullOrEmpty(id)) {
                text = string.Empty;
                return false;
            }

            TryLoad();

            return _currentTable.TryGetText(id, out text);
        }

        /// <summary>
        /// 0 is what CalculateIdHash returns for an empty id, so it is treated as no id.
        /// </summary>
        public bool TryGetText(uint idHash, out string text) {
            if(idHash == 0) {
                text = string.Empty;
                return false;
            }

            TryLoad();

            return _currentTable.TryGetText(idHash, out text);
        }

        /// <summary>
        /// Null or empty input gives an empty string; a missing id still comes back as the id
        /// itself, through the table.
        /// </summary>
        public string GetText(string id) {
            if(string.IsNullOrEmpty(id))
                return string.Empty;

            TryLoad();

            return _currentTable.GetText(id);
        }

        public string GetText(uint idHash) {
            if(idHash == 0)
                return string.Empty;

            TryLoad();

            return _currentTable.GetText(idHash);
        }

        public string GetRandomTextVariant(string variantId) {
            if(string.IsNullOrEmpty(variantId))
                return string.Empty;

            TryLoad();

            return _currentTable.GetRandomTextVariant(variantId);
        }

        public bool TryGetRandomTextVariant(string variantId, out string text) {
            if(string.IsNullOrEmpty(variantId)) {
                text = string.Empty;
                return false;
            }

            TryLoad();

            return _currentTable.TryGetRandomTextVariant(variantId, out text);
        }

        /// <summary>
        /// Forwards to the table overload that uses the indexer, so a non-zero hash with no group
        /// throws KeyNotFoundException.
        /// </summary>
        public string GetRandomTextVariant(uint variantIdHash) {
            if(variantIdHash == 0)
                return string.Empty;
            
            TryLoad();

            return _currentTable.GetRandomTextVariant(variantIdHash);
        }

        public bool TryGetRandomTextVariant(uint variantIdHash, out string text) {
            if(variantIdHash == 0) {
                text = string.Empty;
                return false;
            }

            TryLoad();

            return _currentTable.TryGetRandomTextVariant(variantIdHash, out text);
        }

        public List<string> GetTextVariantsOrNull(string variantId) {
            if(string.IsNullOrEmpty(variantId))
                return null;

            TryLoad();

            return _currentTable.GetTextVariantsOrNull(variantId);
        }

        public List<uint> GetIdVariantsOrNull(string variantId) {
            if(string.IsNullOrEmpty(variantId))
                return null;

            TryLoad();

            return _currentTable.GetIdVariantsOrNull(variantId);
        }

        /// <summary>
        /// Capitalises the first character. For English only, it also appends a period unless the
        /// sentence already ends with '.' or '!'. Example: "you win" becomes "You win." in English.
        /// Null or empty input is returned unchanged.
        /// </summary>
        public string FormatSentence(string sentence) {
            if(string.IsNullOrEmpty(sentence))
                return sentence;

            TryLoad();

            var firstChar = sentence[0];
            if(!char.IsUpper(firstChar)) {
                sentence = char.ToUpper(firstChar) + sentence.Substring(1);
            }

            switch(_currentLanguage) {
                case SupportedLanguage.English: {
                        if(sentence[sentence.Length - 1] != '.' && sentence[sentence.Length - 1] != '!')
                            sentence += ".";
                    }
                    break;
            }

            return sentence;
        }

        /// <summary>
        /// Resolves a tag of the form $TAG${female text[f]|male text[m]}: Male keeps the second
        /// group and any other gender the first. Example: "$HEROGENDER${She[f]|He[m]} attacks" with
        /// Gender.Male gives "He attacks". The tag is inserted into the pattern as regex text.
        /// </summary>
        public string FormatGender(string text, Gender gender, string tag = "HEROGENDER") {
            return Regex.Replace(text, @"\$" + tag + @"\$\{(.+)\[f\]\|(.+)\[m\]\}", (gender == Gender.Male) ? "$2" : "$1");
        }

        /// <summary>
        /// Takes alternating arguments, a ReplacementKey then a string, and applies each pair in
        /// order to the previous result. An odd count throws from the index, and a wrong type
        /// throws from the cast.
        /// </summary>
        public string FormatLineReplacements(string text, params object[] replacements) {
            var result = text;
            for(int i = 0, ii = replacements.Length; i < ii; i += 2) {
                var key = (ReplacementKey)replacements[i];
                var value = (string)replacements[i + 1];
                result = FormatLineReplacement(result, key, value);
            }
            return result;
        }

        string FormatPerilURL(string text, string cardAssetIdString) {
            return Regex.Replace(text, "<\\s*perilcard_url\\s*>([^<]+)</\\s*perilcard_url\\s*>", m => {
                return string.Format("[url=\"card://{0}\"][u]{1}[/u][/url]", cardAssetIdString, m.Groups[1].Value);
            });
        }

        /// <summary>
        /// Replaces the literal "&lt;key&gt;" (the enum name in angle brackets) in text with the
        /// localized val. format_perilcard_url is handled separately, with val used as the card id.
        /// </summary>
        public string FormatLineReplacement(string text, ReplacementKey key, string val) {
            if (key == ReplacementKey.format_perilcard_url) {
                return FormatPerilURL(text, val);
            }

            // Each <stringtableid=ID> inside val is replaced by the localized text of ID. For the
            // hero-related keys, if ID is a hero's name id, the lambda also rewrites the captured
            // text for that hero's gender, so HEROGENDER tags in the line match the named hero.
            val = Regex.Replace(val, "<\\s*stringtableid\\s*=\\s*([^> ]+)\\s*>", m => {
                string id = m.Groups[1].Value;

                switch (key) {
                case ReplacementKey.hero:
                case ReplacementKey.to_creature:
                case ReplacementKey.peril_challenger:
                case ReplacementKey.bounty_target: {
                        // Not the most efficient way to do this
                        GameDatabaseManager gameDB = MonoBehaviourSingleton<GameDatabaseManager>.Instance;
                        var heroes = gameDB.GetAssets<HeroAsset>();
                        foreach (var hero in heroes) {
                            if (hero.NameStringTableId == id) {
                                text = FormatGender(text, hero.HeroConfig.Gender, "HEROGENDER");
                                break;
                            }
                        }
                    }
                    break;
                }

                // Returns the localized text, or the id itself when the current table lacks it.
                return GetText(id);
            });

            // Example: key hero, val "<stringtableid=HERO_A>", text "<hero> wins". val first
            // becomes HERO_A's localized name. "<hero>" is then replaced by GetText of that name,
            // which returns the name itself unless it is also an id. A plain id passed as val is
            // localized directly.
            string keyString = string.Format("<{0}>", key);
            return text.Replace(keyString, MonoBehaviourSingleton<StringTable>.Instance.GetText(val));
        }

        void TryLoad() {
            // Only the default language's table gets built here. Other languages return null from
            // GetTable until SetLanguage loads them.
            if(_tables == null || _currentTable == null) {
                // This branch also runs when _tables exists but _currentTable is null, and the
                // cache is then rebuilt from scratch.
                _tables = new Dictionary<SupportedLanguage, Table>();

                var initialLanguage = GetDefaultLanguage();
                
                var textAsset = MonoBehaviourSingleton<GameDatabaseManager>.Instance.GetStringTableAsset(initialLanguage);
                var table = new Table(initialLanguage, textAsset.CSVFile);
                _tables[initialLanguage] = table;

                table.Load();
            }

            // Example first run: Steam reports "german", so the German table has just been loaded
            // above while _currentLanguage is still Unknown. SetLanguage(German) then finds that
            // table cached, makes it current and sends LanguageChanged.
            if(_currentLanguage == SupportedLanguage.Unknown || _currentTable == null) {
                SetLanguage(_currentLanguage != SupportedLanguage.Unknown ? _currentLanguage : GetDefaultLanguage());
            }

            Log.Assert(_currentTable != null);
        }

        /// <summary>
        /// Returns the current language's override font when one applies, otherwise the given font;
        /// a null font gives null.
        /// </summary>
        public Font GetTrueTypeFont(Font font) {
            if (font == null)
                return null;

            Font overrideFont = GetOverrideTrueTypeFont(font.name);
            return overrideFont != null ? overrideFont : font;
        }

        /// <summary>
        /// Unlike the Font overload, this returns null when no override applies instead of a
        /// fallback font.
        /// </summary>
        public Font GetTrueTypeFont(UIFont uiFont) {
            return GetOverrideTrueTypeFont(uiFont.name);
        }

        /// <summary>
        /// Applies only when the current language's asset defines at least one override. A font
        /// name containing "bold" in any case gets the bold override and every other name gets the
        /// regular one; either can be null when only the other is set. Example: "Title-Bold" picks
        /// OverrideBoldFont.
        /// </summary>
        private Font GetOverrideTrueTypeFont(string fontName) {
            StringTableAsset stringTable = MonoBehaviourSingleton<GameDatabaseManager>.Instance.GetStringTableAsset(_currentLanguage);
            if (stringTable != null) {
                if (stringTable.OverrideBoldFont != null || stringTable.OverrideRegularFont != null) {
                    bool bold = fontName.IndexOf("bold", StringComparison.OrdinalIgnoreCase) >= 0;
                    return bold ? stringTable.OverrideBoldFont : stringTable.OverrideRegularFont;
                }
            }
            return null;
        }

        /// <summary>
        /// Culture name for the current language; unlisted languages, including Unknown, fall back
        /// to en-US.
        /// </summary>
        public string GetCultureString() {
            switch (CurrentLanguage) {
                case SupportedLanguage.English:
                    return "en-US";
                case SupportedLanguage.French:
                    return "fr-FR";
                case SupportedLanguage.Italian:
                    return "it-IT";
                case SupportedLanguage.German:
                    return "de-DE";
                case SupportedLanguage.Spanish:
                    return "es-ES";
                case SupportedLanguage.Russian:
                    return "ru-RU";
                case SupportedLanguage.Dutch:
                    return "nl-NL";
                case SupportedLanguage.SimplifiedChinese:
                    return "zh-CHS";
                case SupportedLanguage.Korean:
                    return "ko-KR";
                case SupportedLanguage.Japanese:
                    return "ja-JP";
                case SupportedLanguage.BrazilianPortuguese:
                    return "pt-BR";
                case SupportedLanguage.Polish:
                    return "pl-PL";
                default:
                    return "en-US";
            }
        }

        public static partial class Strings {
            /// <summary>
            /// Each property looks up its text by a fixed numeric id hash through
            /// StringTable.TryGetText(uint). When the current table has no entry, it falls back to
            /// its own name, as Table.GetText(string) does for a missing id.
            /// </summary>
            public static string ACCOLADE_ALLQUESTSCOMPLETED_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(14951284, out result))
                        return result;
                    return "ACCOLADE_ALLQUESTSCOMPLETED_FEMALE";
                }
            }

            public static string ACCOLADE_ALLQUESTSCOMPLETED_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3510381097, out result))
                        return result;
                    return "ACCOLADE_ALLQUESTSCOMPLETED_MALE";
                }
            }

            public static string ACCOLADE_COOPERATIVECARDSPLAYEDMORETHANTWICE_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1404154112, out result))
                        return result;
                    return "ACCOLADE_COOPERATIVECARDSPLAYEDMORETHANTWICE_FEMALE";
                }
            }

            public static string ACCOLADE_COOPERATIVECARDSPLAYEDMORETHANTWICE_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2750473397, out result))
                        return result;
                    return "ACCOLADE_COOPERATIVECARDSPLAYEDMORETHANTWICE_MALE";
                }
            }

            public static string ACCOLADE_EQUIPPEDTHREEORMOREFOLLOWERS_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1447406143, out result))
                        return result;
                    return "ACCOLADE_EQUIPPEDTHREEORMOREFOLLOWERS_FEMALE";
                }
            }

            public static string ACCOLADE_EQUIPPEDTHREEORMOREFOLLOWERS_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(778535476, out result))
                        return result;
                    return "ACCOLADE_EQUIPPEDTHREEORMOREFOLLOWERS_MALE";
                }
            }

            public static string ACCOLADE_EQUIPPEDTHREEORMORETREASURES_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3866670720, out result))
                        return result;
                    return "ACCOLADE_EQUIPPEDTHREEORMORETREASURES_FEMALE";
                }
            }

            public static string ACCOLADE_EQUIPPEDTHREEORMORETREASURES_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2251852341, out result))
                        return result;
                    return "ACCOLADE_EQUIPPEDTHREEORMORETREASURES_MALE";
                }
            }

            public static string ACCOLADE_LEASTGOLDSPENT_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(977607010, out result))
                        return result;
                    return "ACCOLADE_LEASTGOLDSPENT_FEMALE";
                }
            }

            public static string ACCOLADE_LEASTGOLDSPENT_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2221591703, out result))
                        return result;
                    return "ACCOLADE_LEASTGOLDSPENT_MALE";
                }
            }

            public static string ACCOLADE_MORETHAN4SETTLEMENTSHELDATANYPOINT_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1729659911, out result))
                        return result;
                    return "ACCOLADE_MORETHAN4SETTLEMENTSHELDATANYPOINT_FEMALE";
                }
            }

            public static string ACCOLADE_MORETHAN4SETTLEMENTSHELDATANYPOINT_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3886631420, out result))
                        return result;
                    return "ACCOLADE_MORETHAN4SETTLEMENTSHELDATANYPOINT_MALE";
                }
            }

            public static string ACCOLADE_MOSTAPSPENTINSTEALTH_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2079111267, out result))
                        return result;
                    return "ACCOLADE_MOSTAPSPENTINSTEALTH_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTAPSPENTINSTEALTH_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1575794520, out result))
                        return result;
                    return "ACCOLADE_MOSTAPSPENTINSTEALTH_MALE";
                }
            }

            public static string ACCOLADE_MOSTBANESKILLEDINCOMBAT_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3526938279, out result))
                        return result;
                    return "ACCOLADE_MOSTBANESKILLEDINCOMBAT_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTBANESKILLEDINCOMBAT_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1257663644, out result))
                        return result;
                    return "ACCOLADE_MOSTBANESKILLEDINCOMBAT_MALE";
                }
            }

            public static string ACCOLADE_MOSTDEATHS_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2123648181, out result))
                        return result;
                    return "ACCOLADE_MOSTDEATHS_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTDEATHS_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1788809002, out result))
                        return result;
                    return "ACCOLADE_MOSTDEATHS_MALE";
                }
            }

            public static string ACCOLADE_MOSTGOLDEARNED_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1005161297, out result))
                        return result;
                    return "ACCOLADE_MOSTGOLDEARNED_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTGOLDEARNED_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2501637830, out result))
                        return result;
                    return "ACCOLADE_MOSTGOLDEARNED_MALE";
                }
            }

            public static string ACCOLADE_MOSTHEROESKILLEDINCOMBAT_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1186413220, out result))
                        return result;
                    return "ACCOLADE_MOSTHEROESKILLEDINCOMBAT_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTHEROESKILLEDINCOMBAT_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1476375897, out result))
                        return result;
                    return "ACCOLADE_MOSTHEROESKILLEDINCOMBAT_MALE";
                }
            }

            public static string ACCOLADE_MOSTKINGSGUARDSKILLEDINCOMBAT_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1318545760, out result))
                        return result;
                    return "ACCOLADE_MOSTKINGSGUARDSKILLEDINCOMBAT_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTKINGSGUARDSKILLEDINCOMBAT_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1464665365, out result))
                        return result;
                    return "ACCOLADE_MOSTKINGSGUARDSKILLEDINCOMBAT_MALE";
                }
            }

            public static string ACCOLADE_MOSTROTGAINED_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3168243545, out result))
                        return result;
                    return "ACCOLADE_MOSTROTGAINED_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTROTGAINED_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3710474446, out result))
                        return result;
                    return "ACCOLADE_MOSTROTGAINED_MALE";
                }
            }

            public static string ACCOLADE_MOSTROTGAINEDFROMSPELLS_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(2871833184, out result))
                        return result;
                    return "ACCOLADE_MOSTROTGAINEDFROMSPELLS_FEMALE";
                }
            }

            public static string ACCOLADE_MOSTROTGAINEDFROMSPELLS_MALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(3422293525, out result))
                        return result;
                    return "ACCOLADE_MOSTROTGAINEDFROMSPELLS_MALE";
                }
            }

            /// <summary>
            /// Every property here goes through Instance and then TryLoad, so the first access
            /// loads the default table if nothing has been loaded yet.
            /// </summary>
            public static string ACCOLADE_MOSTROTGIVENTOOTHERS_FEMALE {
                get {
                    string result;
                    if (MonoBehaviourSingleton<StringTable>.Instance.TryGetText(1309257922, out result))
                        return result;
                    return "ACCOLADE_MOSTROTGIVENTOOTHERS_FEMALE";
                }
            }
        }
#pragma warning restore 0162
    }
}
