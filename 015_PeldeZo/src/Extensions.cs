using static PeldeZo.Components.AddInComponent;
using PeldeZo.Parsers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PeldeZo
{
    internal static class Extensions
    {
        internal static void UnicodeToBarred(ref string input, out HashSet<string> replacedForms)
        {
            replacedForms = new HashSet<string>();

            Regex regexUnicode = new Regex(@"(?<!\\)\\[uU][0-9A-F]{4}");
            Match matchUnicode = regexUnicode.Match(input);
            while (matchUnicode.Success)
            {
                string safetyForm = matchUnicode.Value.Substring(2);
                replacedForms.Add(safetyForm);
                matchUnicode = matchUnicode.NextMatch();
            }

            // With no match the string is left exactly as passed in.
            if (!replacedForms.Any())
            {
                return;
            }

            input = Regex.Replace(input, @"(?<!\\)\\[uU](?<u_code>[0-9A-F]{4})", @"|${u_code}|");
        }
        internal static void BarredToUnicode(ref string input, HashSet<string> safetyHashSet)
        {
            if (safetyHashSet == null || safetyHashSet.Count == 0) return;

            Regex regexSafetyCodes = new Regex(@"\|[0-9A-F]{4}\|");
            Match matchSafetyCodes = regexSafetyCodes.Match(input);

            if (!matchSafetyCodes.Success)
            {
                return;
            }

            input = regexSafetyCodes.Replace(input, delegate (Match m)
            {
                string ret = m.Value.Substring(1, 4);
                if (safetyHashSet.Contains(ret))
                {
                    return ((char)int.Parse(ret, System.Globalization.NumberStyles.HexNumber)).ToString();
                }
                return m.Value;
            });
        }
        /// <summary>
        /// Replaces every apostrophe not preceded by a backslash with a fixed marker;
        /// BrackettedToUnescapedApostrophe turns the marker back into an apostrophe.
        /// </summary>
        internal static void UnescapedApostropheToBracketted(ref string input)
        {
            var matchesApost = Regex.Matches(input, @"(?<!\\)'");
            if (matchesApost.Count == 0)
            {
                return;
            }

            input = Regex.Replace(input, @"(?<!\\)'", @"<<Ap0str0pHe>>");
        }
        /// <summary>
        /// Same scheme as the apostrophe method, for forward slashes not preceded by a backslash;
        /// BrackettedToUnescapedSolidus restores them.
        /// </summary>
        internal static void UnescapedSolidusToBracketted(ref string input)
        {
            var matchesApost = Regex.Matches(input, @"(?<!\\)/");
            if (matchesApost.Count == 0)
            {
                return;
            }

            input = Regex.Replace(input, @"(?<!\\)/", @"<<S0l!duS>>");
        }
        internal static void BrackettedToUnescapedApostrophe(ref string input)
        {
            var matchesApost = Regex.Matches(input, @"<<Ap0str0pHe>>");
            if (matchesApost.Count == 0)
            {
                return;
            }

            input = Regex.Replace(input, @"<<Ap0str0pHe>>", @"'");
        }
        internal static void BrackettedToUnescapedSolidus(ref string input)
        {
            var matchesApost = Regex.Matches(input, @"<<S0l!duS>>");
            if (matchesApost.Count == 0)
            {
                return;
            }

            input = Regex.Replace(input, @"<<S0l!duS>>", @"/");
        }
        /// <summary>
        /// Reads a resource embedded in this assembly by its manifest name.
        /// </summary>
        private static Stream GetEmbeddedResourceStream(string resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Builds the result one character at a time, replacing each character found in
        /// EscapeCharsReplace. For example, a'b/ becomes a\'b\/.
        /// </summary>
        internal static string Escape(this string input)
        {
            char[] inputChars = input.ToCharArray();
            StringBuilder stringBuilder = new StringBuilder();

            foreach (char ch in inputChars)
            {
                if (EscapeCharsReplace.ContainsKey(ch))
                {
                    stringBuilder.Append(EscapeCharsReplace[ch]);
                }
                else
                {
                    stringBuilder.Append(ch);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Turns each unescaped single quote into a double quote, so 'x' becomes "x"; \' is left as
        /// it is.
        /// </summary>
        internal static void NormalizeApostrophes(ref string text)
        {
            Regex apostropheRegex = new Regex(@"(?<!\\)'");
            Match apostropheMatch = apostropheRegex.Match(text);

            if (!apostropheMatch.Success)
            {
                return;
            }

            text = Regex.Replace(text, @"(?<!\\)'", "\"");
        }

        
        /// <summary>
        /// Maps a language ID to the list of plural form categories defined
        /// for its language.
        /// </summary>
        /// <param name="langId">Language ID to map.</param>
        internal static List<string> GetPluralisationFormsList(this int langId)
        {
            // The list stays empty when the language ID, its ISO attribute, the matching plurals
            // entry or its pluralForms element is not found.
            List<string> pluralFormsList = new List<string>();

            string languageId  = langId.ToString();
            string languageIso = null;

            // Both XML resources are loaded anew on every call.
            XDocument configXdoc = XDocument.Load(
                Extensions.GetEmbeddedResourceStream(@"PeldeZo.XML.languages.xml"));

            XElement root = configXdoc.Element("Languages");
            if (root != null)
            {
                XElement localeIdElement =
                    root.Elements("Language")
                        .FirstOrDefault(x => (string) x.Attribute("LangId") == languageId);
                if (localeIdElement != null)
                {
                    XAttribute isoAttribute = localeIdElement.Attribute("ISO");
                        
                    if (isoAttribute != null)
                    {
                        languageIso = isoAttribute.Value;
                    }
                }
            }

            if (languageIso != null)
            {
                XDocument xdoc = XDocument.Load(
                    Extensions.GetEmbeddedResourceStream(@"PeldeZo.XML.plurals.xml"));

                XElement pluralsRoot = xdoc.Element(@"Languages");
                if (pluralsRoot != null)
                {
                    XElement languageElement =
                        pluralsRoot.Elements(@"Language")
                                   .FirstOrDefault(x => (string) x.Attribute(@"code") == languageIso);

                    if (languageElement != null)
                    {
                        XElement pluralFormsElement = languageElement.Element(@"pluralForms");
                        if (pluralFormsElement != null)
                        {
                            foreach (XElement formElement in pluralFormsElement.Elements(@"PluralForm"))
                            {
                                // Only PluralForm elements with this attribute contribute, in
                                // document order.
                                XAttribute categoryAttribute = formElement.Attribute(@"cathegory");

                                if (categoryAttribute != null)
                                {
                                    pluralFormsList.Add(categoryAttribute.Value);
                                }
                            }
                        }
                    }
                }
            }

            return pluralFormsList;
        }
        
        
        
        
        /// <summary>
        /// Sets the locator's end position from the token that SelectToken finds at the path
        /// pl.Key. It returns without change when jdom is null, the path matches nothing, or the
        /// token carries no line info.
        /// </summary>
        internal static void SetLineInfo(this PrimitiveLocator pl, JObject jdom, int offsetLine = 0, int offsetColumn = 0)
        {
            if (jdom == null)
            {
                return;
            }

            var tok = jdom.SelectToken(pl.Key);
            if (tok == null)
            {
                return;
            }

            var lineInfo = tok as IJsonLineInfo;
            if (!lineInfo.HasLineInfo())
            {
                return;
            }

            pl.SetEndLine(lineInfo.LineNumber - 1 + offsetLine);
            pl.SetEndColumn(lineInfo.LinePosition - 2 + offsetColumn);
        }

        /// <summary>
        /// Copies the locator's length, start line and start column onto the token, both setting
        /// each one and defining it with WriteBack. It is skipped when TextValue equals
        /// Constants.TextValueNotAssigned.
        /// </summary>
        internal static void VolatileHighlightInfo(this CPAIToken tok, PrimitiveLocator pl)
        {
            if (pl.TextValue == Constants.TextValueNotAssigned)
            {
                return;
            }
            tok.SetProperty("Length", pl.Length);
            tok.DefineProperty("Length", pl.Length, PropertyFlags.WriteBack);

            tok.SetProperty("Line", pl.StartLine);
            tok.DefineProperty("Line", pl.StartLine, PropertyFlags.WriteBack);

            tok.SetProperty("Column", pl.StartColumn);
            tok.DefineProperty("Column", pl.StartColumn, PropertyFlags.WriteBack);
        }

        /// <summary>
        /// Character-to-escape map used by Escape; characters not listed are copied unchanged.
        /// </summary>
        private static readonly Dictionary<char, string> EscapeCharsReplace = new Dictionary<char, string>
        {
            {'\'', @"\'"},
            {'\"', @"\"""},
            {'\\', @"\\"},
            {'/', @"\/"},
            {'\b', @"\b"},
            {'\n', @"\n"},
            {'\r', @"\r"},
            {'\f', @"\f"},
            {'\t', @"\t"}
        };
    }
}
