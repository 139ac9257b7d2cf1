/*
 * Thin Json.NET wrappers that turn a JSON object string into a flat dictionary and back. Parse
 * lets deserialization exceptions propagate, TryParse turns them into false, and both serializers
 * write indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PeldeZo
{
    internal static class JsonOperations
    {
        /// <summary>
        /// Values must deserialize to strings; otherwise the Json.NET exception reaches the caller.
        /// </summary>
        public static void Parse(this string str, out Dictionary<string, string> jsonObject)
        {
            var dc = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
            jsonObject = dc;
        }

        public static void Parse(this string str, out Dictionary<string, object> jsonObject)
        {
            var dc = JsonConvert.DeserializeObject<Dictionary<string, object>>(str);
            jsonObject = dc;
        }

        /// <summary>
        /// Returns false with a null dictionary on any exception. It also returns false when the
        /// text deserializes to null, as the literal null does.
        /// </summary>
        public static bool TryParse(this string str, out Dictionary<string, string> jsonObject)
        {
            try
            {
                var dc = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                jsonObject = dc;
                return jsonObject != null;
            }
            catch (Exception)
            {
                jsonObject = null;
                return false;
            }
        }

        /// <summary>
        /// Writes indented JSON, one pair per line.
        /// </summary>
        public static string GetSerializedString(this Dictionary<string, string> dict)
        {
            return JsonConvert.SerializeObject(dict, Formatting.Indented);
        }

        public static string GetSerializedString(this Dictionary<string, object> dict)
        {
            return JsonConvert.SerializeObject(dict, Formatting.Indented);
        }
    }


}
