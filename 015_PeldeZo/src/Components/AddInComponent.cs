/*
 * Registers the add-in with the host and serves resources the other components share. Initialize
 * fills the registration record. It then stores the host's add-in object, its tool object and a
 * map of every language the host lists in static properties, which later calls read, so Initialize
 * must run first. GetIconHandle and GetErrorText answer host lookups for icons and for the
 * parser's own error code. Setup points the profile at the machine settings file before it opens
 * the setup dialog.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Collections.Generic;

namespace PeldeZo.Components
{
    public class AddInComponent : AddIn
    {
        /// <summary>
        /// Set only by Initialize and null until then; Setup and
        /// ParserComponent.EditCustomFileOptions both read it.
        /// </summary>
        internal static CPAIAddIn Addin { get; private set; }
        internal static CPAIApplicationTools AppTools { get; private set; }
        /// <summary>
        /// Maps each locale ID the host lists to its full language code from GetLangCode.
        /// </summary>
        internal static Dictionary<int, string> AllLanguageLocales { get; private set; }

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Ident = "JSON Parser";
            init.ReferFile = "PeldeZo.dll";
            init.Type = AddinType.atPAB;
            init.Name = Resources.Strings.strAddInName;
            init.InfoText = Resources.Strings.strAddInInfo;
            init.Style = enmPAIStyle.psFlowchart;

            Addin = addin;
            AppTools = apptools;
            AllLanguageLocales = GetAllLanguageLocales(apptools);

            return 0;
        }

        private static Dictionary<int, string> GetAllLanguageLocales(CPAIApplicationTools apptools)
        {
            var index = 0;
            var localeId = -1;

            var allLocales = new Dictionary<int, string>();

            // The loop runs until EnumLanguages returns false; a repeated locale ID would make Add
            // throw.
            while (apptools.EnumLanguages(index, ref localeId))
            {
                allLocales.Add(localeId, apptools.GetLangCode(localeId, LanguageCodeTypes.pctAll));
                index++;
            }

            return allLocales;
        }

        public override System.IntPtr GetIconHandle(string id, bool bLarge)
        {
            System.Drawing.Icon icon = null;
            switch (id)
            {
                case "JsonIcon":
                    icon = Resources.Icons.JsonIcon;
                    break;
                case "ArbIcon":
                    icon = Resources.Icons.ArbIcon;
                    break;
            }

            // Any id other than JsonIcon or ArbIcon gets a zero handle.
            if (icon == null)
                return System.IntPtr.Zero;
            var iSize = bLarge ? new System.Drawing.Size(32, 32) : new System.Drawing.Size(16, 16);
            // The icon is rebuilt at the requested size: 32 by 32 when bLarge is set, otherwise 16
            // by 16.
            icon = new System.Drawing.Icon(icon, iSize);
            return icon.Handle;
        }

        public override int GetErrorText(long err, ref string text)
        {
            // The cast to uint keeps the low 32 bits, so the code is compared as an unsigned
            // 32-bit value; any other code goes to the base class.
            uint err32 = (uint)err;

            if (err32 == Constants.CheckFailedError)
            {
                text = Resources.Strings.errParsingAborted;
                return 0;
            }

            return base.GetErrorText(err, ref text);
        }

        
        public override int Setup()
        {
            // PlProfile is pointed at the settings file in the add-in data folder before the
            // dialog opens.
            PassLib.PlProfile.SetProfileName(Addin.GetDataFolder() + Constants.MachineSettingsFile,
                PassLib.PlProfile.ProfileType.eSystemProfile);

            using (var setupForm = new PeldeZo.Setup.SetupForm(AppTools, Addin))
            {
                if (setupForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Project settings are saved only when the dialog returns OK; any other result
                    // drops the edits.
                    setupForm.SaveProjectSettings();
                }
            }



            return PAIExitCode.PAI_OK;
        }
    }
}
