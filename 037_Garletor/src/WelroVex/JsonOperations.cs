using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelroVex
{
    /// <summary>Settings values kept as JSON text; an empty or missing value reads back as an empty collection.</summary>
    internal static class JsonOperations
    {
        public static Dictionary<string, string> DeserializeDictionary(string json)
        {
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(json)) ?? new Dictionary<string, string>();
        }

        public static List<string> DeserializeList(string json)
        {
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<string>>(json)) ?? new List<string>();
        }

        public static string SerializeDictionary(Dictionary<string, string> dictionary)
        {
            return JsonConvert.SerializeObject(dictionary ?? new Dictionary<string, string>());
        }

        public static string SerializeList(IList<string> list)
        {
            return JsonConvert.SerializeObject(list ?? new List<string>());
        }
    }
}
