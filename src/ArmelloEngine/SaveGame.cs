/*
 * Sets up JSON serialization for save games and defines the save header. The resolver picks up
 * non-public as well as public instance members, then drops every property that Json.NET marks as
 * not writable. The header stores a version, a timestamp, and three sizes named for the header,
 * engine and Unity parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace RaldeRa.ArmelloEngine
{
    internal class SaveGameContractResolver : DefaultContractResolver
    {
        public SaveGameContractResolver() : base()
        {
            DefaultMembersSearchFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        }
        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            var properties = new List<JsonProperty>(base.CreateProperties(type, memberSerialization));
            properties.RemoveAll(p => !p.Writable);
            return properties;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class SaveGameHeader
    {
        [JsonProperty]
        public int Version;

        [JsonProperty]
        public DateTime DateTime;

        [JsonProperty]
        public int HeaderSize;

        [JsonProperty]
        public int EngineSize;

        [JsonProperty]
        public int UnitySize;
    }
}
