/*
 * Turns a language id into a CultureInfo, with special handling for the two neutral Chinese ids
 * and a fallback through the host's language-code lookup.
 */
using System;
using System.Globalization;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    public static class CultureInfoLcidConversion
    {

        public static CultureInfo ConvertLcidToCultureInfo(CPAIApplicationTools appTools, int lcid, string lcstring = null)
        {
       		// Id 4 maps to zh-Hans unless the code string is zh-chs (in any case), in which case
       		// the plain constructor below is used. Id 31748 likewise maps to zh-Hant unless the
       		// string is zh-cht.
       		if ( lcid == 4 ) 
			{ 
				if ( lcstring == null || !lcstring.ToLower().Equals("zh-chs") ) 
				{
					return new CultureInfo("zh-Hans"); 
				}
			}
			if (lcid == 31748)
			{
				if (lcstring == null || !lcstring.ToLower().Equals("zh-cht"))
				{
					return new CultureInfo("zh-Hant");
				}
			}

            try
            {
                return new CultureInfo(lcid);
            }
            catch
            {
                // When .NET does not know the id, the host supplies a locale name; a failure there
                // is passed on to the caller.
                return ConvertLcidToCultureInfo(appTools.GetLangCode(lcid, LanguageCodeTypes.C2LocaleName));
            }

        }

        public static CultureInfo ConvertLcidToCultureInfo(string langcode)
        {
            try
            {
                return new CultureInfo(langcode);
            }
            catch
            {
                throw;
			}
        }
    }
}
