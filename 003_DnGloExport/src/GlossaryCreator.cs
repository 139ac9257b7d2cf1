/*
 * Writes a tab-separated glossary: an optional encoding preamble, a header line of language ids,
 * then one line per row with one column per language. Unicode encodings write every column with
 * the target encoding; any other encoding writes each column in the ANSI code page of its
 * language, matched by position. The constructor creates or truncates the file, and Close must be
 * called to flush it.
 */
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace DnGloExport
{
    public class GlossaryCreator
    {
        private FileStream stream = null;
        private Encoding[] encoders;
        private bool isUnicode = false;

        private Encoding targetFileEncoding;
        
        private byte[] tab;
        private byte[] rn;

        public GlossaryCreator(string filename, CultureInfo[] languages, Encoding targetEncoding)
        {
            stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            targetFileEncoding = targetEncoding;

            // With these encodings one encoder covers all languages, so the per-language encoders
            // are never built.
            if (targetEncoding is UnicodeEncoding ||
                targetEncoding is UTF32Encoding ||
                targetEncoding is UTF7Encoding ||
                targetEncoding is UTF8Encoding)
            {
                isUnicode = true;

                byte[] encodingPreamble = targetEncoding.GetPreamble();

                if (encodingPreamble != null)
                {
                    stream.Write(encodingPreamble, 0, encodingPreamble.Length);
                }
            }
            else
            {
                InitializeEncoders(languages);
            }

            string lcidString = null;

            for (int i = 0; i < languages.Length; i++)
            {
                int lcid = languages[i].LCID;

                // Each language is written as its primary id, a space and its sub id. For example,
                // LCID 1033 gives 1033 & 0x3ff = 9 and 1033 >> 10 = 1, so "9 1". Columns are
                // separated by tabs.
                lcidString += GetPrimaryId(lcid).ToString();
                lcidString += " ";
                lcidString += GetSubId(lcid).ToString();

                if (i + 1 < languages.Length)
                    lcidString += "\t";
            }

            lcidString += "\r\n";

            // The header always uses the target encoding, even in the ANSI case where WriteItem
            // switches to per-column code pages.
            byte[] glossaryHeader = targetEncoding.GetBytes(lcidString);
            stream.Write(glossaryHeader, 0, glossaryHeader.Length);

            tab = targetFileEncoding.GetBytes("\t");
            rn = targetFileEncoding.GetBytes("\r\n");
        }


        public void WriteItem(string[] data)
        {
            Encoding cEncoding = targetFileEncoding;

            for (int i = 0; i < data.Length; i++)
            {
                // In the ANSI case column i uses the code page of language i, so data must not
                // have more items than the language array had.
                if (!isUnicode)
                    cEncoding = encoders[i];

                // A null becomes an empty column instead of being skipped, and cleaning rewrites
                // the caller's array in place.
                if (data[i] == null)
                    data[i] = string.Empty;
                else
                    ClearString(ref data[i]);

                byte[] text = cEncoding.GetBytes(data[i]);
                stream.Write(text, 0, text.Length);

                if (i < data.Length - 1)
                    stream.Write(tab, 0, tab.Length);
                else
                    stream.Write(rn, 0, rn.Length);
            }
        }

        public void Close()
        {
            stream.Flush();
            stream.Close();
        }

        private void InitializeEncoders(CultureInfo[] languages)
        {
            encoders = new Encoding[languages.Length];

            for (int i = 0; i < languages.Length; i++)
            {
                encoders[i] = Encoding.GetEncoding(languages[i].TextInfo.ANSICodePage);
            }
        }

        /// <summary>
        /// Replaces CR, LF and tab with a backslash plus r, n or t, so a tab inside the text cannot
        /// split a column and a line break cannot split a row.
        /// </summary>
        private void ClearString(ref string str)
        {
            StringBuilder cleared = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\r')
                    cleared.Append("\\r");
                else if (str[i] == '\n')
                    cleared.Append("\\n");
                else if (str[i] == '\t')
                    cleared.Append("\\t");
                else
                    cleared.Append(str[i]);
            }

            str = cleared.ToString();
        }

        private int GetPrimaryId(int lcid)
        {
            return (lcid & 0x3ff);
        }

        private int GetSubId(int lcid)
        {
            return (lcid >> 10);
        }
    }
}
