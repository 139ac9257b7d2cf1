// Written from its callers (HtmlParser's lang handling, 029's add-in and parser): tags in HTML code and the
// language codes of the file being parsed.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pass.AddIn.Core;

namespace Utils
{
    public static class Tags
    {
        /// <summary>
        /// The names of the elements, in order, whose start tag in the HTML code holds the attribute
        /// text, e.g. lang="en-US".
        /// </summary>
        public static string[] GetAttributeTagsFromHtmlCode(string htmlCode, string attribute)
        {
            List<string> tags = new List<string>();
            foreach (Match m in Regex.Matches(htmlCode, @"<([A-Za-z][^\s/>]*)[^>]*>"))
            {
                if (m.Value.Contains(attribute))
                    tags.Add(m.Groups[1].Value.ToLower());
            }
            return tags.ToArray();
        }
    }

    public static class LangCodes
    {
        static Dictionary<int, string> _locales = new Dictionary<int, string>();

        /// <summary>The locale code of the file's source language ("" when unknown).</summary>
        public static string SourceLangCode { get; private set; } = "";

        /// <summary>The locale code of the file's target language ("" when unknown).</summary>
        public static string TargetLangCode { get; private set; } = "";

        /// <summary>Keeps the host's locale code of each language id.</summary>
        public static void SetLanguageLocales(Dictionary<int, string> locales)
        {
            _locales = locales;
        }

        /// <summary>Takes the source and target language of the file as their locale codes.</summary>
        public static void SetLanguageCodes(CPAICustomFile customFile)
        {
            SourceLangCode = Locale(customFile.GetProperty(CustFileProperty.SourceLanguage, PropSelectionType.PS_PROP_NONE));
            TargetLangCode = Locale(customFile.GetProperty(CustFileProperty.TargetLanguage, PropSelectionType.PS_PROP_NONE));
        }

        static string Locale(object lang)
        {
            string code;
            return lang is int && _locales.TryGetValue((int)lang, out code) ? code : "";
        }
    }
}
