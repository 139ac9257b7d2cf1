/*
 * Extension helpers for string-keyed dictionaries. GetCustomSerializedString gives a compact
 * single-quoted dump, and AddValueOrUpdateExisting adds or overwrites. The two plural-form checks
 * rename accepted keys to standard ones and report keys outside a given list through the Tools log
 * wrappers.
 */
using System.Collections.Generic;
using System.Text;

namespace PeldeZo
{
    internal static class DictionaryOperations
    {
        public static string GetCustomSerializedString(this Dictionary<string, string> dictionary)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("{");
            foreach (var pair in dictionary)
            {
                stringBuilder.AppendFormat("'{0}': '{1}',", pair.Key, pair.Value);
            }
            // Removes the comma left after the last pair, so {a=1, b=2} becomes {'a': '1','b':
            // '2'}.
            stringBuilder.Remove(stringBuilder.Length - 1, 1);
            stringBuilder.Append("}");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Overwrites the value when the key already exists, where Dictionary.Add would throw.
        /// </summary>
        public static void AddValueOrUpdateExisting<T>(this Dictionary<string, T> dictionary, string key, T value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Moves the value from acceptedKey to standardKey and logs the rename. Nothing changes
        /// when acceptedKey is absent or standardKey already exists, so an existing standard entry
        /// is never overwritten.
        /// </summary>
        public static void ReplaceAcceptedKeyWithStandard(this Dictionary<string, string> pluralsDictionary, string acceptedKey, string standardKey)
        {
            if (!pluralsDictionary.ContainsKey(acceptedKey))
            {
                return;
            }
            if (pluralsDictionary.ContainsKey(standardKey))
            {
                return;
            }

            var value = pluralsDictionary[acceptedKey];
            pluralsDictionary.Remove(acceptedKey);
            pluralsDictionary.Add(standardKey, value);                
            Tools.WriteMessageLog(string.Format(Resources.Strings.msgAcceptedKeyReplaced, acceptedKey, standardKey));
        }

        /// <summary>
        /// Logs one warning for each key missing from list. A key found in
        /// Constants.AcceptedPluralForms is reported under its mapped name, and keyAt goes into the
        /// message text.
        /// </summary>
        public static void CheckListForKey(this Dictionary<string, string> dict, List<string> list, string keyAt)
        {
            foreach (var pair in dict)
            {
                var entry = pair.Key;

                if (list.Contains(entry))
                {
                    continue;
                }

                if (Constants.AcceptedPluralForms.ContainsKey(entry))
                {
                    entry = Constants.AcceptedPluralForms[entry];
                }

                Tools.WriteWarningLog(string.Format(Resources.Strings.msgPluralFormNotSupported, entry, keyAt));
            }
        }
    }
}
