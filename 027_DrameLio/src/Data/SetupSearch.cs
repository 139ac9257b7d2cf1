/*
 * Holds the search settings: minimum match and hit limits for translation lookups and for
 * concordance lookups, a fuzzy-match flag and a search mode. It gives them value equality, cloning
 * and an XML round trip. A new instance starts from fixed defaults, while the copy constructor
 * takes every value from another ISetupSearch. Save writes a SearchOption element with one child
 * per setting, and Load reads those children back until it meets the closing SearchOption tag.
 * Both sides must therefore agree on element names, on writing the flag as 1 or 0, and on writing
 * the mode as its integer value.
 */
using System;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    public class SetupSearch : ISetupSearch
    {
        public SetupSearch()
        {
            SetDefault();
        }

        public SetupSearch(ISetupSearch copy)
        {
            TranslationMinimumMatch = copy.TranslationMinimumMatch;
            TranslationMaximumHits = copy.TranslationMaximumHits;
            SearchFuzzyMatches = copy.SearchFuzzyMatches;
            ConcordanceMinimumMatch = copy.ConcordanceMinimumMatch;
            ConcordanceMaximumHits = copy.ConcordanceMaximumHits;
            SearchMode = copy.SearchMode;
        }

        /// <summary>
        /// Only the parameterless constructor applies these values. Load changes only the settings
        /// it finds, so any setting missing from a loaded file keeps these values.
        /// </summary>
        private void SetDefault()
        {
            TranslationMinimumMatch = 70;
            TranslationMaximumHits = 5;
            SearchFuzzyMatches = true;
            ConcordanceMinimumMatch = 70;
            ConcordanceMaximumHits = 30;
            SearchMode = PESearchMode.BestMatchesFromAll;
        }

        /// <summary>
        /// Two nulls compare equal through ReferenceEquals, and the casts to object keep the null
        /// checks from calling this operator again and recursing. Otherwise all six settings must
        /// match.
        /// </summary>
        public static bool operator ==(SetupSearch a, SetupSearch b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.TranslationMinimumMatch == b.TranslationMinimumMatch && a.TranslationMaximumHits == b.TranslationMaximumHits && a.SearchFuzzyMatches == b.SearchFuzzyMatches && a.ConcordanceMinimumMatch == b.ConcordanceMinimumMatch && a.ConcordanceMaximumHits == b.ConcordanceMaximumHits && a.SearchMode == b.SearchMode;
        }

        public static bool operator !=(SetupSearch a, SetupSearch b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals a
        /// base SetupSearch even with identical settings. The settings comparison is the same as in
        /// operator ==.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            var pos = obj as SetupSearch;
            if ((object)pos == null)
                return false;

            return TranslationMinimumMatch == pos.TranslationMinimumMatch && TranslationMaximumHits == pos.TranslationMaximumHits && SearchFuzzyMatches == pos.SearchFuzzyMatches && ConcordanceMinimumMatch == pos.ConcordanceMinimumMatch && ConcordanceMaximumHits == pos.ConcordanceMaximumHits && SearchMode == pos.SearchMode;
        }

        public int TranslationMinimumMatch { get; set; }

        public int TranslationMaximumHits { get; set; }

        public bool SearchFuzzyMatches { get; set; }

        public int ConcordanceMinimumMatch { get; set; }

        public int ConcordanceMaximumHits { get; set; }

        public PESearchMode SearchMode { get; set; }

        public bool Load(XmlTextReader xmlTextReader)
        {
            bool result = true;
            string value = String.Empty;

            // The last element name seen is kept in value, and the next text node is assigned to
            // the setting of that name; unknown names are ignored. For
            // <TranslationMaximumHits>5</TranslationMaximumHits>, the Element case stores the name
            // and the Text case parses 5 into TranslationMaximumHits.
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        value = xmlTextReader.Name;
                        break;

                    case XmlNodeType.Text:

                        switch (value)
                        {
                            case "TranslationMinimumMatch":
                                // int.Parse throws FormatException on non-numeric text, and the
                                // exception propagates out of Load rather than setting result to
                                // false.
                                TranslationMinimumMatch = int.Parse(xmlTextReader.Value);
                                break;

                            case "TranslationMaximumHits":
                                TranslationMaximumHits = int.Parse(xmlTextReader.Value);
                                break;

                            case "SearchFuzzyMatches":
                                // Only the exact text 1 gives true; 0, true or any other text
                                // gives false.
                                SearchFuzzyMatches = xmlTextReader.Value == "1" ? true : false;
                                break;

                            case "ConcordanceMinimumMatch":
                                ConcordanceMinimumMatch = int.Parse(xmlTextReader.Value);
                                break;

                            case "ConcordanceMaximumHits":
                                ConcordanceMaximumHits = int.Parse(xmlTextReader.Value);
                                break;

                            case "SearchMode":
                                // The integer is cast without checking that it names a defined
                                // PESearchMode member.
                                SearchMode = (PESearchMode)int.Parse(xmlTextReader.Value);
                                break;
                        }

                        break;
                }

                // The loop stops on the closing SearchOption tag and leaves the reader there for
                // the caller. Whenever Load returns normally, the result is true.
                if ((xmlTextReader.NodeType == XmlNodeType.EndElement) && xmlTextReader.Name.Equals("SearchOption"))
                    break;
            }

            return result;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool result = true;

            xmlTextWriter.WriteStartElement("SearchOption");
            xmlTextWriter.WriteElementString("TranslationMinimumMatch", TranslationMinimumMatch.ToString());
            xmlTextWriter.WriteElementString("TranslationMaximumHits", TranslationMaximumHits.ToString());
            xmlTextWriter.WriteElementString("SearchFuzzyMatches", SearchFuzzyMatches ? "1" : "0");
            xmlTextWriter.WriteElementString("ConcordanceMinimumMatch", ConcordanceMinimumMatch.ToString());
            xmlTextWriter.WriteElementString("ConcordanceMaximumHits", ConcordanceMaximumHits.ToString());
            xmlTextWriter.WriteElementString("SearchMode", ((int)SearchMode).ToString());
            xmlTextWriter.WriteEndElement();

            return result;
        }
        /// <summary>
        /// All settings are value types, so the memberwise copy is fully independent of the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
