using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VelnoBex.Tools
{
    /// <summary>
    /// Reads the languages from the header line of a glossary file: the first language is the source, the others
    /// are the targets. A field is "lcid" or "primary sub"; other fields (CATEGORY) are skipped.
    /// </summary>
    public class PLanguageParser
    {
        private string m_FilePath;
        private char m_Delimiter;

        public PLanguageParser(string filePath, char delimiter)
        {
            m_FilePath = filePath;
            m_Delimiter = delimiter;
            TrgLanguages = new List<PLanguage>();
        }

        public PLanguage SrcLanguage { get; private set; }

        public List<PLanguage> TrgLanguages { get; private set; }

        /// <summary>
        /// False when the header names no language.
        /// </summary>
        public bool ParseLanguages()
        {
            string header;
            using (StreamReader reader = new StreamReader(m_FilePath, Encoding.Default, true))
            {
                header = reader.ReadLine();
            }
            if (header == null)
                return false;
            foreach (string field in header.Split(m_Delimiter))
            {
                string[] items = field.Trim().Split(' ');
                int lcid;
                if (!int.TryParse(items[0], out lcid))
                    continue;
                int sub;
                if (items.Length == 2 && int.TryParse(items[1], out sub))
                    lcid = (sub << 10) | lcid;
                if (SrcLanguage == null)
                    SrcLanguage = new PLanguage(lcid);
                else
                    TrgLanguages.Add(new PLanguage(lcid));
            }
            return SrcLanguage != null;
        }
    }
}
