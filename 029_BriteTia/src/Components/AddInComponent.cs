using System.Collections.Generic;
using System.Diagnostics;
using BriteTia.Properties;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BriteTia.Components
{
    /// <summary>
    /// This class is the framework AddIn object.
    /// </summary>
    public class AddInComponent : AddIn
    {
        /// <summary>
        /// Holds the host add-in object passed to Initialize, so static code such as the option
        /// dialogs can reach the data folder; it stays null until Initialize has run.
        /// </summary>
        public static CPAIAddIn StaticAddin { get; private set; }

        public static CPAIApplicationTools StaticAppTools { get; private set; }

        /// <summary>
        /// Builds a map from language id to locale code by asking the host for languages at index
        /// 0, 1, 2 and so on until EnumLanguages returns false. Dictionary.Add throws if the host
        /// reports the same language id twice.
        /// </summary>
        private static Dictionary<int, string> GetAllLanguageLocales(CPAIApplicationTools apptools)
        {
            var n = 0;
            var langid = -1;
            var locales = new Dictionary<int, string>();

            while (apptools.EnumLanguages(n, ref langid))
            {
                // langid starts at -1, so a successful enumeration call is expected to have
                // written a real id into it.
                Debug.Assert(langid != -1);
                locales.Add(langid, apptools.GetLangCode(langid, LanguageCodeTypes.LCT_LOCALE));
                n++;
            }

            return locales;
        }

        /// <summary>
        /// Initializes the addin. Extended.
        /// </summary>
        /// <remarks>
        /// This methods is called when the addin is loaded by the host application.
        /// </remarks>
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Ident = "HTML Parser";
            init.InfoText = Resources.strAddInInfo;
            init.Style = 0;
            init.Name = Resources.strAddInName;
            init.Type = AddinType.ADN_PARSER | AddinType.ADN_RES_DISPLAYS | AddinType.ADN_TAGGER;

            // Save language to locale mapping
            Utils.LangCodes.SetLanguageLocales(GetAllLanguageLocales(apptools));
            // The statics are set after the locale map, so code that reads them can rely on the
            // language locales already being stored.
            StaticAddin = addin;
            StaticAppTools = apptools;

            // Zero tells the host that initialization succeeded.
            return 0;
        }
        /// <summary>
        /// Returns the description text for the given error code. Extended.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This methods is called when an error code from this addin should be
        /// resolved. If the error code is unknown the string parameter should
        /// be set to <b>null</b>.
        /// </para>
        /// </remarks>
        public override int GetErrorText(long err, ref string text)
        {
            // Known codes are mapped to fixed strings first; anything else falls through to the
            // dynamic range check.
            var code = (ParserErrorCode)err;

            switch (code)
            {
                case ParserErrorCode.SourceFileNotFound:
                    text = Strings.SourceFileNotFound;
                    return 0;

                case ParserErrorCode.NotSameTargetFile:
                    text = Strings.ErrorNotSameTargetFile;
                    return 0;

                case ParserErrorCode.NotSameTargetFolder:
                    text = Strings.ErrorNotSameTargetFolder;
                    return 0;

                case ParserErrorCode.MissingCHMProjectFile:
                    text = Strings.ErrorMissingCHMProjectFile;
                    return 0;
            }
            // Check for dynamic errors
            if (err >= DynamicErrors.FirstCode && err <= DynamicErrors.LastCode)
            {
                text = DynamicErrors.GetMessage(err);
                return 0;
            }

            return 1; // Not Implemented
        }
        /// <summary>
        /// Returns the icon handle for a given ID. Extended.
        /// </summary>
        /// <remarks>
        /// This method is called once for each icon which is suspect to be implemented.
        /// Suspected icons are determined by declaring them in the developer configuration
        /// 
        /// The possible suspect-IDs are
        /// "js" - A customized script-icon for script resource
        /// "file" - An icon for a file instead of a standard icon
        /// 
        /// See the SDK for instructions for implementing an own icon.
        /// </remarks>
        public override nint GetIconHandle(string id, bool bLarge)
        {
            System.Drawing.Icon icon = null;
            // Only "js" has its own icon; any other id returns a zero handle, which makes the host
            // use its standard icon.
            if (id == "js")
            {
                icon = Properties.Resources.JavaScript;
            }

            if (icon == null)
            {
                return System.IntPtr.Zero;
            }

            // Large icons are 32x32 and small ones 16x16. The new Icon picks the closest image
            // size from the resource.
            var size = bLarge ? new System.Drawing.Size(32, 32) : new System.Drawing.Size(16, 16);
            icon = new System.Drawing.Icon(icon, size);

            return icon.Handle;
        }
    }
}
