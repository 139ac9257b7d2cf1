/*
 * Registers the add-in with the host. Initialize stores the host's tool and add-in objects in
 * static properties that the rest of the add-in reads, fills in the add-in's identity and
 * description, and rejects the personal edition. Setup opens the cloud account setup form on the
 * add-in's data folder.
 */
using CloudAccess;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Windows.Forms;

namespace DnCloudExportTool
{
    class AddInComponent : AddIn
    {
        #region --- constant ---

        public const string Ident = "CloudExportTool";

        #endregion

        public static CPAIApplicationTools AppTools { get; private set; } = null;

        public static CPAIAddIn AddIn { get; private set; } = null;

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            AppTools = apptools;
            AddIn = addin;

            init.Ident = AddInComponent.Ident;
            init.InfoText = Resources.AddInDescription;
            init.Name = Resources.AddInName;
            init.Type = AddinType.PA_ADDIN_TYPE___DEV_TOOLS;
            init.Style = enmPAIStyle.enmPAIStyleListBased;

            // A full-version value of 0 makes Initialize return the personal-version error instead
            // of 0.
            bool nagscreen_enabled = (0 == (int)apptools.GetProperty(ATProperties.PA_PROPERTY_APP_FULL_VERSION));
            if(nagscreen_enabled)
                return PAIErrors.PAI_ERROR_ADDIN_DOESNT_WORK_ON_PERSONAL_VERSION;

            return 0;
        }

        public override int Setup()
        {
            CloudAccess.LanguageCloudSetupForm setup = new CloudAccess.LanguageCloudSetupForm(AddIn.GetDataFolder());
            setup.ShowDialog();
            return 0;
        }

        public override int OnMacroMessage(string command, int lPar, string strPar)
        {
            return 0;
        }

        #region --- Utils ---

        /// <summary>
        /// Does nothing when called before Initialize has set AppTools.
        /// </summary>
        internal static void LogError(string error)
        {
            if(AppTools != null)
                AppTools.WriteLog(error, ATLogType.enmATLogError);
        }
        #endregion
    }
}
