using System;
using System.Text;
using System.Reflection;
using System.IO;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BriteTia
{
    /// <summary>
    /// A collection of useful methods
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Only these tag names count as having no text in IsEmptyString; any other tag makes the
        /// string non-empty.
        /// </summary>
        private static readonly String[] EmptyElements = {
                    "a", "hr" };

        #region util methods
        /// <summary>
        /// Returns true if string starts with comment
        /// </summary>
        /// <param name="str">input</param>
        /// <returns>result</returns>
        public static bool IsComment(String str)
        {
            if (str == null) return false;

            int iLength = str.Length;
            // The loop stops four characters before the end so the "<!--" check never reads past
            // the string.
            for (int i = 0; i < iLength - 3; i++)
            {
                if (!Char.IsWhiteSpace(str[i]))
                {
                    if (str[i] == '<' && str[i + 1] == '!' && str[i + 2] == '-' && str[i + 3] == '-')
                        return true;
                    // Only the first non-whitespace character decides; text before a comment means
                    // the result is false.
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips all XML and DOCTYPE instructions and returns the position of the first HTML tag
        /// </summary>
        /// <param name="buffer">input buffer</param>
        public static Int32 SkipXHTMLInstructions(byte[] buffer)
        {
            Int32 length = 1;
            Int32 Start = 0;
            // Only the first 100 bytes, rounded down to an even count, are checked for a zero byte
            // to tell single-byte text from UTF-16.
            Int32 Check = 100;
            if (buffer.Length < Check) Check = buffer.Length;
            if ((Check % 2) != 0) Check--;
            for (int i = 0; i < Check; i++)
            {
                if (buffer[i] == 0)
                {
                    length = 2;
                    // A zero at an odd index means the text bytes sit at even offsets,
                    // little-endian; at an even index they sit at odd offsets, so Start is 1.
                    if ((i % 2) == 0) Start = 1;
                    break;
                }
            }

            int position = 0;
            int state = 1;                                  // initial state is looking for '<'
            // Stopping 100 bytes before the end lets the look-ahead of up to ten characters stay
            // inside the buffer; a buffer of 100 bytes or less returns 0.
            for (int i = 0; i < buffer.Length - 100; i += length)
            {
                // States: 1 looks for the XML declaration, 2 for its end, 3 for DOCTYPE, 4 for its
                // end, 5 for the first tag; any other tag in state 1 or 3 ends the search.
                if (state == 1 && buffer[i + Start] == '<')
                {
                    if (buffer[i + Start + 1 * length] == '?' && buffer[i + Start + 2 * length] == 'x' && buffer[i + Start + 3 * length] == 'm' && buffer[i + Start + 4 * length] == 'l' && Char.IsWhiteSpace((char)buffer[i + Start + 5 * length]))
                        state = 2;
                    else
                        return position;
                }
                if (state == 2 && buffer[i + Start] == '>')
                {
                    // The position returned is just past the '>' counted in whole bytes; with
                    // UTF-16 it points into the middle of the two-byte character.
                    position = i + 1;
                    state = 3;
                }
                if (state == 3 && buffer[i + Start] == '<')
                {
                    if (buffer[i + Start + 1 * length] == '!' && buffer[i + Start + 2 * length] == 'D' && buffer[i + Start + 3 * length] == 'O' && buffer[i + Start + 4 * length] == 'C' && buffer[i + Start + 5 * length] == 'T' && buffer[i + Start + 6 * length] == 'Y' && buffer[i + Start + 7 * length] == 'P' && buffer[i + Start + 8 * length] == 'E' && Char.IsWhiteSpace((char)buffer[i + Start + 9 * length]))
                        state = 4;
                    else
                        return position;
                }
                if (state == 4 && buffer[i + Start] == '>')
                {
                    position = i + 1;
                    state = 5;
                }
                if (state == 5 && buffer[i + Start] == '<')
                {
                    return i;
                }
            }

            return position;
        }

        /// <summary>
        /// Returns true if the string contains no textual content (whitespaces, empty HTML tags, well known entities)
        /// </summary>
        /// <param name="str">input</param>
        /// <returns>result</returns>
        public static bool IsEmptyString(String str)
        {
            // The same builder collects tag names and entity names and is cleared at the start
            // of each tag or entity.
            StringBuilder sbEntity = new StringBuilder(str.Length);
            Int32 state = 1;            // remove whitespace

            // must consist only of empty elements and whitespaces
            for (Int32 i = 0, iLength = str.Length; i < iLength; i++)
            {
                if (state == 1)         // "remove whitespace" state
                {
                    if (!Char.IsWhiteSpace(str[i]))
                    {
                        sbEntity.Length = 0;
                        if (str[i] == '<')
                            state = 2;  // tag state
                        else if (str[i] == '&')
                            state = 4;  // entity state
                        else
                            return false;
                    }
                }
                else if (state == 2)    // "tag" state
                {
                    if (str[i] == '/')
                    {
                        state = 3;
                        continue;
                    }
                    // A '<!' opens a comment or declaration, which is treated as content.
                    if (str[i] == '!')
                    {
                        return false;
                    }
                    if (str[i] == '>' || Char.IsWhiteSpace(str[i]))
                    {
                        // tag name has to be in list of empty elements
                        bool isEmptyTag = false;
                        for (int n = 0; n < EmptyElements.Length; n++)
                        {
                            if (EmptyElements[n].Equals(sbEntity.ToString().ToLower()))
                            {
                                isEmptyTag = true;
                                break;
                            }
                        }
                        if (!isEmptyTag)
                            return false;
                        // A recognised empty tag moves on to skip up to its closing '>'.
                        state = 3;
                    }
                    else
                        sbEntity.Append(str[i]);
                }
                else if (state == 3)     // "end tag" state
                {
                    if (str[i] == '>')
                    {
                        state = 1;
                    }
                }
                else if (state == 4)     // "entity" state
                {
                    if (str[i] == ';')
                    {
                        // Only &nbsp; counts as empty; any other entity makes the string
                        // non-empty.
                        if (!(sbEntity.ToString().ToLower().Equals("nbsp")))
                            return false;
                        state = 1;
                    }
                    else
                        sbEntity.Append(str[i]);
                }
            }

            // after looping still in whitespace mode
            return true;
        }

        /// <summary>
        /// Replaces all whitespaces with a single space
        /// </summary>
        /// <param name="str">input</param>
        public static void ClearWhitespace(ref String str)
        {
            Int32 state = 0;
            Char lastchar = ' ';
            StringBuilder sb = new StringBuilder(str.Length);
            for (int i = 0; i < str.Length; i++)
            {
                if (state == 0)     // other strings
                {
                    // Only line breaks start folding; spaces and tabs inside a line are kept as
                    // they are.
                    if (str[i] == '\r' || str[i] == '\n')
                        state = 1;      // remove more whitespace
                    else
                    {
                        lastchar = str[i];
                        sb.Append(lastchar);
                    }
                }
                if (state == 1)     // remove more whitespace
                {
                    if (str[i] != ' ' && str[i] != '\r' && str[i] != '\n' && str[i] != '\t')
                    {
                        // A break and the whitespace after it become one space, unless the last
                        // kept character was already whitespace; e.g. "a\r\n  b" gives "a b".
                        if (!Char.IsWhiteSpace(lastchar)) sb.Append(' ');
                        lastchar = str[i];
                        sb.Append(lastchar);
                        state = 0;
                    }
                }
            }
            // Whitespace left at the end of the input is dropped because no non-whitespace
            // character follows it.
            str = sb.ToString();
        }
        #endregion

        #region writeback
        /// <summary>
        /// Converts all entities to UTF-16 (unicode) strings
        /// </summary>
        /// <param name="str">input</param>
        public static void EntitiesToString(ref String str)
        {
            // Resolves HTML/XML entities and converts them to a string representing a single character
            if (!str.Contains("&")) return;

            Int32 state = 0;
            StringBuilder sb = new StringBuilder(str.Length);
            StringBuilder entity = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                string c = str[i].ToString();
                if (state == 0)         // look for '&'
                {
                    if (c == "&")
                        state = 1;
                    else
                    {
                        sb.Append(c);
                        continue;
                    }
                }
                if (state == 1)         // got '&'
                {
                    // The entity is gathered from '&' up to and including ';', e.g. "&amp;".
                    if (c == ";") state = 2;
                    entity.Append(c);
                }
                if (state == 2)
                {
                    string e = entity.ToString();
                    entity = new StringBuilder();
                    string r = "";

                    // Numeric entities take "&#" with decimal or "&#x" with hex digits; e.g.
                    // "&#x41;" gives code 65.
                    bool isnumeric = e[1] == '#';
                    int code = 0;
                    if (isnumeric)
                    {
                        int Base = 10;
                        int offs = 2;
                        if (e[2] == 'x' || e[2] == 'X')
                        {
                            Base = 16;
                            offs = 3;
                        }
                        // Digits that do not form a valid number make Convert.ToInt32 throw, which
                        // this method does not catch.
                        code = System.Convert.ToInt32(e.Substring(offs, e.Length - (offs + 1)), Base);
                        // Code 153 is mapped to 8482, the trade mark sign, before the character is
                        // built.
                        if (code == 153) code = 8482;
                        r += ((char)code).ToString();

                        // A numeric result that matches an XML table entry is swapped for that
                        // entry's first column.
                        for (int x=0; x < Pass.HtmlTagging.TagHelper.m_entityXMLTable.GetLength(0);x++)
                        {
                            if (Pass.HtmlTagging.TagHelper.m_entityXMLTable[x,1] == r )
                            {
                                r = Pass.HtmlTagging.TagHelper.m_entityXMLTable[x,0].ToString();
                                break;
                            }
                        }
                    }

                    if (isnumeric == false)
                    {
                        for (int x = 0; x < Pass.HtmlTagging.TagHelper.m_entityHTMLTable.GetLength(0); x++)
                        {
                            if (Pass.HtmlTagging.TagHelper.m_entityHTMLTable[x, 0] == e)
                            {
                                r = Pass.HtmlTagging.TagHelper.m_entityHTMLTable[x,1];
                                break;
                            }
                        }
                    }

                    string cp = (isnumeric == true) ? code.ToString() : e;
                    int indexseek = (isnumeric == true) ? 1 : 0;
                    // The tag table is checked last and its hit overrides the earlier results;
                    // numeric entities are compared by code in column 1, named ones by text in
                    // column 0.
                    for (int x = 0; x < Pass.HtmlTagging.TagHelper.m_entityTagTable.GetLength(0) ; x++)
                    {
                        if (Pass.HtmlTagging.TagHelper.m_entityTagTable.GetValue(x,indexseek).ToString() == cp )
                        {
                            r = Pass.HtmlTagging.TagHelper.m_entityTagTable[x,0];
                            break;
                        }
                    }

                    // An entity found in no table is kept exactly as written.
                    if (r == "")
                    {
                        r = e;
                    }

                    sb.Append(r);
                    state = 0;
                }
            }
            // An '&' with no ';' after it is copied back unchanged.
            if (state == 1) sb.Append(entity.ToString());
            str = sb.ToString();
        }
        #endregion

        /// <summary>
        /// Returns true if the file is a HTML file
        /// </summary>
        /// <param name="filename">Filename of the file to check</param>
        public static bool IsHtmlFile(String filename)
        {
            bool foundHTML = false;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // The reader uses its default encoding detection; the first line containing
                // "<html" in any case counts as HTML.
                StreamReader sr = new StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    if (sr.ReadLine().ToLower().Contains("<html"))
                    {
                        foundHTML = true;
                        break;
                    }
                }
                return foundHTML;
            }
        }

        /// <summary>
        /// Returns true if the CPAIResData object is a HTML or a XML file
        /// </summary>
        /// <param name="resdata">resource data to check</param>
        public static bool IsHTMLOrXML(CPAIResData resdata)
        {
            byte[] mem = resdata.GetMem();
            for (int i = 0; i < mem.Length; i++)
            {
                // Zero bytes, byte order mark bytes and whitespace are skipped; the first other
                // byte decides, so leading text returns false.
                if (mem[i] != 0x00 && mem[i] != 0xFF && mem[i] != 0xEF &&
                    mem[i] != 0xBB && mem[i] != 0xBF && mem[i] != 0xFE &&
                    !Char.IsWhiteSpace((char)mem[i]))
                    return mem[i] == '<';
            }
            return false;
        }

        /// <summary>
        /// Checks if a v7 resource is marked to be scanned for meta tags
        /// </summary>
        /// <param name="resource">View of a resource object</param>
        public static bool ExtractMetaData(CPAIResource resource)
        {
            // A missing property counts as not marked instead of failing on the cast.
            if (resource.GetProperty("ExtractMetaData") == null)        // for Passolo 8
                return false;
            return ((int)(resource.GetProperty("ExtractMetaData")) == 1);
        }

        /// <summary>
        /// Checks if comment are supposed to be ignored
        /// </summary>
        /// <param name="cf">source file</param>
        public static bool DeleteComments(CPAICustomFile cf)
        {
            // Passolo 8.2: package comments
            Object isIgnoreCommentsProp = cf.GetProperty("IgnoreComments", PropSelectionType.PROPERTY_PARENT);
            // A missing property means comments are kept.
            if (isIgnoreCommentsProp == null)       // hm, by mistake setting was not properly created in Passolo 8.0
                return false;
            return ((int)isIgnoreCommentsProp == 1);
        }

        /// <summary>
        /// Checks if comment are supposed to be ignored
        /// </summary>
        /// <param name="resource">View of a resource object</param>
        public static bool DeleteComments(CPAIResource resource)
        {
            // Passolo 8.2: package comments
            Object isIgnoreCommentsProp = resource.GetProperty("IgnoreComments", PropSelectionType.PROPERTY_PARENT);
            if (isIgnoreCommentsProp == null)       // hm, by mistake setting was not properly created in Passolo 8.0
                return false;
            return ((int)isIgnoreCommentsProp == 1);
        }

        /// <summary>
        /// Compares the contents of two files
        /// </summary>
        /// <param name="file1">First file</param>
        /// <param name="file2">Second file</param>
        public static bool CompareFileContent(string file1, string file2)
        {
            // A missing file counts as different.
            if (!File.Exists(file1) || !File.Exists(file2)) return false;

            using (FileStream FS1 = new FileStream(file1, FileMode.Open, FileAccess.Read))
            {
                using (FileStream FS2 = new FileStream(file2, FileMode.Open, FileAccess.Read))
                {
                    // Files of different length differ without being read further.
                    if (FS1.Length != FS2.Length) return false;

                    int i = 0, j = 0;
                    do
                    {
                        i = FS1.ReadByte();
                        j = FS2.ReadByte();
                    }
                    while (i == j && i != -1);
                    // Equal at the end means both reads returned -1 together.
                    return (i == j);
                }
            }
        }

        /// <summary>
        /// Check if file is really a XML file, may be incorrect
        /// </summary>
        /// <param name="path">path of the file to check</param>
        public static bool IsXMLFile(string path)
        {
            if (!File.Exists(path))
                return false;

            string line;
            using (StreamReader sr = new StreamReader(path))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line != String.Empty)
                    {
                        sr.Close();
                        // Only the first non-blank line counts, and it must start with "<?xml "
                        // including the space.
                        if (line.StartsWith("<?xml "))
                            return true;
                        return false;
                    }
                }
            }
            return false;
        }
    }
}
