using System;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Custom property values as the strings a Steam lobby keeps: JSON of the value's type; an
    /// empty or missing string is no value.
    /// </summary>
    public static class NetworkTypes
    {
        public static string SerializeCustomObjectToString(object value, Type type)
        {
            return value == null ? null : JsonConvert.SerializeObject(value, type, null);
        }

        public static object DeserializeCustomObjectFromString(string s, Type type)
        {
            return string.IsNullOrEmpty(s) ? null : JsonConvert.DeserializeObject(s, type);
        }
    }
}
