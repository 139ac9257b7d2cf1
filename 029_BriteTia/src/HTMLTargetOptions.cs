using System;
using System.Text;

namespace BriteTia
{
    /// <summary>
    /// Contains post processing infrmation for files located in a HTML project
    /// </summary>
    public class HTMLTargetOptions
    {
        /// <summary>
        /// Creates a new HTMLTargetOptions object
        /// </summary>
        public HTMLTargetOptions()
        {

        }

        /// <summary>
        /// Encoding
        /// </summary>
        public String htmlEncoding { get; set; }

        /// <summary>
        /// Use the source file's encoding?
        /// </summary>
        public bool UseSourceEncoding { get; set; }

        /// <summary>
        /// Restores all options from a string
        /// </summary>
        /// <param name="storage">Storage string</param>
        public void ReadStorage(String storage)
        {
            // No reset is done here, so htmlEncoding keeps its previous value when the string has
            // no Encoding line.
            string[] lines = storage.Split('\n');
            foreach (string s in lines)
            {
                int sep = s.IndexOf('=');
                if (sep >= 0)
                {
                    string name = s.Substring(0, sep);
                    string val = s.Substring(sep + 1);

                    // Only the first '=' splits the line, so the encoding name is everything after
                    // it.
                    if (name == "Encoding")
                        htmlEncoding = val;
                }
            }
        }

        /// <summary>
        /// Creates a string with all current options
        /// </summary>
        public string GetStorageString()
        {
            StringBuilder sb = new StringBuilder();

            // htmlEncoding must be set before calling this, because ToString on a null value
            // throws.
            sb.AppendFormat("Encoding={0}\n", htmlEncoding.ToString());

            return sb.ToString();
        }
    } // HTMLTargetOptions
}
