using Pass.AddIn.Framework;
using Pass.AddIn.Core;

namespace DnMetroXliffParser
{
    // Code for building add-ins: http://help.multilizer.com/Developing_Multilizer_AddIns

    public class AddInComponent : AddIn
    {
        #region Properties

        /// <summary>
        /// Set once in Initialize; other classes use it for logging and language lookups, so they
        /// fail if called before it.
        /// </summary>
        internal static CPAIApplicationTools AppTools { get; private set; }
        public static System.Collections.Generic.Dictionary<int, string> AllLanguageLocales { get; private set; }

        #endregion

        #region Method Overrides

        // We use this method to provide Passolo(Multilizer) with information about this specific add-in.
        public override int Initialize( CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin )
        {
            // These settings will show up when the add-ins are being loaded in Passolo(Multilizer).
            init.Ident = "Parser for Windows 8 Modern UI XLIFF";
            init.ReferFile = "DnWin8XLIFFParser.dll";
            init.Type = AddinType.Parser;

            init.Name = Strings.strAddInName;
            init.InfoText = Strings.strAddInInfoText;
            AppTools = apptools;

            // Built once at load so later lookups from a language id to its country code need no
            // call to the host.
            AllLanguageLocales = GetAllLanguageLocales(apptools);

            return 0;
        }

        private static System.Collections.Generic.Dictionary<int, string> GetAllLanguageLocales(CPAIApplicationTools apptools)
        {
            var index = 0;
            var langId = -1;
            System.Collections.Generic.Dictionary<int, string> allLangLocales = new System.Collections.Generic.Dictionary<int, string>();

            // EnumLanguages returns false after the last language; index counts upward from 0.
            while (apptools.EnumLanguages( index, ref langId))
            {
                // Add throws if the host reports the same id twice.
                allLangLocales.Add(langId, apptools.GetLangCode(langId, LanguageCodeTypes.locIsoCountry));
                index++;
            }
            
            return allLangLocales;
        }

        // Called by Passolo(Multilizer) whenever an error occured.
        public override int GetErrorText( long err, ref string text )
        {
            // Simply override the text with a custom error string.
            text = MetroXliffParser.LastError;
            return 0;
        }

        #endregion
    }
}
