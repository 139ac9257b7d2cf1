using System;
using System.Linq;

namespace DnDotNet.Parser.WFParser
{
    /// <summary>
    /// A helper class for reading/writing tagged strings;
    /// a tagged string is used to be able to translate keyboard accelerator keys.
    /// </summary>
    internal class TagHelper
    {

        #region Attributes
        /// <summary>
        /// Start tag
        /// </summary>
        private const string TAG_BEGIN = "\x2p0100n";

        /// <summary>
        /// Separation tag
        /// </summary>
        private const string TAG_MID = "\x4x:=";

        /// <summary>
        /// End tag
        /// </summary>
        private const string TAG_END = "\x3";
        #endregion


        #region Methods
        /// <summary>
        /// Returns tagged string for above special chars.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string CreateTaggedString(string str)
        {
            string taggedString = str;

            //If raw(editable) string contains '\t' character,
            //we need tagged string in PRSheet to translate shortcut key(mnemonic.accelerator)
            //At first, we need to tag the original string,
            //then we can copy raw(editable) string into tagged string.
            //If this value is not tagged with separation and end tags,
            //translated string value will be broken in runtime resource editor.
            
            //strip out mnemonic part
            string[] parts = str.Split('\t');                   
            //find last position
            int nPos = 0;
            // Ends at the index of the last tab, or stays -1 when there is none; for
            // "File\tCtrl+S" it is 4.
            int nLastPos = -1;                                          
            while ((nPos = str.IndexOf('\t', nPos)) != -1)    
            {
                nLastPos = nPos;
                ++nPos;
            }

            // Check if we have a TAB in the string since we do not want to add
            // tags to a string that does not contain a "shortcut"
            if (-1 != nLastPos)
            {
                //copy raw(editable) string into tagged string
                string raw_string = (string)parts[parts.Count()-1];
                // The text after the last tab is written twice, once as the source and once as the
                // editable copy, e.g. "File" + TAG_BEGIN + "Ctrl+S" + TAG_MID + "Ctrl+S" +
                // TAG_END.
                taggedString = str.Substring(0, nLastPos) + TAG_BEGIN + raw_string + TAG_MID + raw_string + TAG_END ;
            }
            else
            {
                
                // A string with no tab is tagged only when it is itself a shortcut starting with
                // Shift+, Alt+ or Ctrl+; all other strings are returned unchanged.
                if (str.StartsWith("Shift+") || str.StartsWith("Alt+") || str.StartsWith("Ctrl+"))
                {
                    string raw_string = (string)parts[parts.Count()-1];
                    taggedString = TAG_BEGIN + raw_string + TAG_MID + raw_string + TAG_END;
                }
            }
            return taggedString;
        }


        /// <summary>
        /// Remove tags from given tagged string and returns new raw string.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string CreateUntaggedString(string str)
        {
            string capital_str = null;
            // Returns null instead of the input when either tag is missing, so callers must handle
            // null.
            int nBeginPos = str.IndexOf(TAG_BEGIN);
            if (nBeginPos == -1)
            {
                return null;
            }

            //first, copy normal(header) part
            capital_str = str.Substring(0, nBeginPos);

            //find separation position
            string middle_str = str.Substring(nBeginPos + TAG_BEGIN.Count());
            int nMidPos = middle_str.IndexOf(TAG_MID);
            if (nMidPos == -1)
            {
                return null;
            }

            //copy capital string next to normal(header) part
            capital_str = capital_str + (nBeginPos > 0 ? "\t" : "") + middle_str.Substring(0, nMidPos); ;

            return capital_str;
        }
        #endregion
    }
}
