using System;

namespace VelnoBex.Tools
{
    /// <summary>
    /// Class containing lcids and a function to convert those into a string.
    /// </summary>
    public class PLanguage
    {
        /// <summary>
        /// Setting the LCID value.
        /// </summary>
        public PLanguage(int lcid)
        {
            LCID = lcid;
        }

        public int LCID { get; set; }

        /// <summary>
        /// Returns the PrimaryLangId of the specified value.
        /// </summary>
        public int PrimaryLangId
        {
            get { return PRIMARYLANGID(LCID); }
        }

        /// <summary>
        /// Returns the name of the specified language.
        /// </summary>
        public string Name
        {
            get { return GetName(LCID); }
        }

        private static int PRIMARYLANGID(int lcid)
        {
            // The low 10 bits of an LCID hold the primary language; for example 0x0407 gives
            // 0x007. The cast to ushort cannot change a value that is already below 0x400.
            return (ushort)(lcid & 0x3FF);
        }

        /// <summary>
        /// Returns the name of the specified language.
        /// </summary>
        public override String ToString()
        {
            return Name;
        }

        /// <summary>
        /// Returns a string based on LCID values.
        /// </summary>
        public static string GetName(int lcid)
        {
            string sLanguagePair;

            // The first attempt converts the full LCID, including any user-defined extension bits.
            // Only if that throws is the value split into its base and extension.
            try
            {
                // Return the overall language name including any extended user defined language portions of the LCID
                sLanguagePair = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(
                            AddInComponent.StaticAppTools, lcid, null).EnglishName;
            }
            catch (Exception)
            {
                // Handle the user defined language mapping that worked in conjunction with the old idiom of str detection
                int lcidBase = lcid & 0x3FF;
                // Bits above the low 10 are kept as an extension number and appended to the name,
                // so 0x1407 gives the name for 0x007 followed by "-5".
                int lcidExt = lcid >> 10;

                string strBase = "";

                try
                {
                    // Return the overall language name including any extended user defined language portions of the LCID
                    strBase = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(
                                AddInComponent.StaticAppTools, lcidBase, null).EnglishName;
                }
                catch (Exception)
                {
                    // If the base id cannot be converted either, the bare number stands in for the
                    // name, so this method never throws for any int.
                    strBase = lcidBase.ToString();
                }


                sLanguagePair = strBase;

                if (lcidExt != 0)
                {
                    sLanguagePair += "-" + lcidExt.ToString();
                }
            }

            return sLanguagePair;
        }
    }
}
