/*
 * Stores status feed lines in a JSON-serializable form for save games; only fields marked
 * JsonProperty are written, because of OptIn. Each saved line keeps a string table id, looked up
 * from a numeric id, and parallel arrays of replacement keys and string values. Once a save is
 * loaded, the data is passed to the StatusFeed singleton so the lines can be shown again.
 */
using System.Collections.Generic;
using RaldeRa.UnityCommon;
using Newtonsoft.Json;
using ReplacementKey = RaldeRa.UnityCommon.StringTable.ReplacementKey;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StatusFeedSavedLine
    {
        [JsonProperty]
        public string StringTableId;
        [JsonProperty]
        public ReplacementKey[] ReplacementKeys;
        [JsonProperty]
        public string[] ReplacementValues;

        #pragma warning disable 0169 // (shuts up build warnings) This function is called by Newtonsoft.Json to construct the object.
        private StatusFeedSavedLine() { }
        #pragma warning restore 0169
        
        public StatusFeedSavedLine(uint stringTableId, object[] replacements)
        {
            StringTableId = MonoBehaviourSingleton<StringTable>.Instance.LookupId(stringTableId);
            // The replacements array alternates key and value, and integer division drops any
            // unpaired trailing element, so a length of 5 gives 2 pairs.
            var numReplacements = replacements.Length / 2;

            ReplacementKeys = new ReplacementKey[numReplacements];
            ReplacementValues = new string[numReplacements];

            for (int i = 0; i < numReplacements; ++i)
            {
                // Even-index elements are unboxed as int before the cast to the enum, and
                // odd-index elements are cast to string; any other type throws
                // InvalidCastException.
                ReplacementKeys[i] = (ReplacementKey)(int)replacements[i * 2];
                ReplacementValues[i] = (string)replacements[i * 2 + 1];
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class StatusFeedSaveGameData : ISaveGameData
    {
        [JsonProperty]
        public List <StatusFeedSavedLine> Lines = new List<StatusFeedSavedLine>();

        public void OnSaveGamePreSerialize()
        {}
        public void OnSaveGameDeserialized()
        {
            // The StatusFeed singleton instance is used here, during deserialization, to show the
            // saved lines.
            MonoBehaviourSingleton<StatusFeed>.Instance.ShowSavedLines(this);
        }
    }
}
