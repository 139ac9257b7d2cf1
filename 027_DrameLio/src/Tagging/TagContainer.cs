using System;
using System.Collections.Generic;

namespace DrameLio.Tagging
{
    /// <summary>
    /// Maps an ITD marker string to the full tag string.
    /// </summary>
    public class TagContainer : Dictionary<String, String>
    {
        public TagContainer()
        {
        }

        /// <summary>
        /// Copies the entries, but always uses the default key comparison, whatever comparer the
        /// copy has.
        /// </summary>
        public TagContainer(TagContainer copy)
        {
            this.Clear();
            foreach (KeyValuePair<String, String> kvPair in copy)
            {
                this.Add(kvPair.Key, kvPair.Value);
            }
        }
        /// <summary>
        /// Checks if the container contains the given key. If not the string is empty otherwise the value is return
        /// </summary>
        /// <param name="key">key lookup or retrieve</param>
        /// <returns>string belonging to key or empty</returns>
        public string GetTagString(string key)
        {
            string str = string.Empty;
            if (this.ContainsKey(key))
            {
                this.TryGetValue(key, out str);
            }
            return str;
        }
    }
}
