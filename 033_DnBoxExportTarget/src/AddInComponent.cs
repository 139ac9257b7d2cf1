using DnBoxExportTarget.BoxUI;
using Garletor.Lc.Connector.BoxCollaborationService;
using Garletor.Lc.Connector.BoxConnectorService;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace DnBoxExportTarget
{
    /// <summary>
    /// Entry of the Box export target. Holds the host objects, the settings of the last signed-in user and
    /// the two Box services that the tool, the synchronizer and the setup pages share.
    /// </summary>
    internal class AddInComponent : AddIn
    {
        static public CPAIApplicationTools AppTools { get; private set; }
        static public CPAIAddIn AddIn { get; private set; }
        static public Settings BoxAddinSettings { get; set; }
        static public BoxContentService BoxService { get; private set; }
        static public CollaborationService BoxCollaborationService { get; private set; }

        /// <summary>
        /// Loads the settings of the last signed-in user (the same file the sign-in writes) and hands a
        /// saved session to both services.
        /// </summary>
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            AppTools = apptools;
            AddIn = addin;

            init.Ident = "BoxExportTarget";
            init.InfoText = StringResources.strAddInInfo;
            init.Name = StringResources.strAddInName;
            init.Type = AddinType.EXPORT_TARGET;
            init.Style = enmPAIStyle.STARTUP;

            BoxAddinSettings = new Settings(AddIn.GetDataFolder() + "\\" + Properties.Settings.Default.LastUser + "settings.dat");
            BoxAddinSettings.loadSettings();
            BoxService = new BoxContentService();
            BoxCollaborationService = new CollaborationService();
            if (BoxAddinSettings.BoxAccount.LoggedIn)
            {
                BoxService.ApplySettings(BoxAddinSettings.createBoxSettingsFromAccountData());
                BoxCollaborationService.ApplySetting(BoxAddinSettings.createBoxSettingsFromAccountData());
            }
            return 0;
        }

        /// <summary>
        /// Sign-in, the shared bundles and the users bundles go to; the settings are saved when it closes.
        /// </summary>
        public override int Setup()
        {
            using (SetupForm form = new SetupForm())
            {
                form.ShowDialog();
            }
            BoxAddinSettings.saveSettings();
            return 0;
        }
    }
}
