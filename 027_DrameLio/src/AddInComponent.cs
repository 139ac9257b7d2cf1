using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using PassLib;
using Pass.AddIn.Core; 
using Pass.AddIn.Framework;

using DrameLio.Contracts;
using ITranslationsCallback = DrameLio.Contracts.ITranslationsCallback;
using DrameLio.Data;

namespace DrameLio
{
    public class AddInComponent : AddIn
    {
        private static string SettingsFile = string.Empty;

        private static string _AppUserName = string.Empty;
        private static bool ShowErrors = true;
        private static Stopwatch LastErrorTime = null;

        public static CPAIAddIn StaticAddin { get; set; }
        public static CPAIApplicationTools StaticAppTools { get; set; }

        // Static helper wrappers.
        public static string AppUserName
        {
            get
            {
                return _AppUserName;
            }
        }

        private String _tsInstalledLocation = String.Empty;

        private DrarovexStudioTranslator _DrarovexTranslator;

        public static string AddinDataPath
        {
            get { 
                // This is valid only after Initialize has set SettingsFile. While SettingsFile is
                // still empty, GetParent throws.
                return Directory.GetParent(SettingsFile).ToString();
            }
        }

        /// <summary>
        ///  Initialze the file logging mechanism, if enabled
        /// </summary>
        /// <param name="addin"></param>
        private void InitializeFileLogger(CPAIAddIn addin)
        {
            AddinLogger.Singleton().InitFileLogger(addin.GetDataFolder());
        }

        public static bool ShowErrorsEnabled()
        {
            // Errors are reported only once at least 1000 ms have passed since the stopwatch was
            // last restarted. A call that comes sooner restarts the stopwatch, so a steady burst
            // of errors keeps them hidden.
            if (ShowErrors && LastErrorTime != null)
            {
                if (LastErrorTime.ElapsedMilliseconds >= 1000)
                    return true;
                else
                    LastErrorTime = Stopwatch.StartNew();
            }
            return false;
        }

        public static void EnableShowErrors(bool on)
        {
            // Turning error display off, or turning it on for the first time, starts the
            // one-second quiet period. While LastErrorTime is null, ShowErrorsEnabled always
            // returns false.
            if (on == false || LastErrorTime == null)
                LastErrorTime = Stopwatch.StartNew();
            ShowErrors = on;
        }
        /// <summary>
        ///  Shut down the file logging mechanism
        /// </summary>
        private void TerminateFileLogger()
        {
            AddinLogger.Singleton().Shutdown();
        }

        void InitializeThread()
        {
            if(_DrarovexTranslator != null)
                _DrarovexTranslator.InitializeThread();
        }

        void TerminateThread()
        {
            if(_DrarovexTranslator != null)
                _DrarovexTranslator.TerminateThread();
        }

        void ClearSettings()
        {
            // Settings are saved and cleared only when Initialize has run past the registration
            // return. A registration-only load has nothing to save.
            if (_DrarovexTranslator != null)
            {
                GlobalAddinSetup.Singleton.Save(SettingsFile);
                GlobalAddinSetup.Singleton.ClearSettings();
            }

        }

        // Made these into private functions to allow for the upgrade process that occurs during initialization
        private string GetSettingsFile(string dataPath)
        {
            return Path.Combine(dataPath, PConstants.ConfigFileName);
        }

        private string GetServersFile(string dataPath)
        {
            return Path.Combine(dataPath, PConstants.ServerConfigFileName);
        }

        // -------------------------------------------------------------------------------
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        // -------------------------------------------------------------------------------
        // Initialize call back function (required)
        // -------------------------------------------------------------------------------
        // Called when the system initializes the add-in after loading. This function will
        // only be called once after the add-in is loaded. We suggest the following tasks:
        // - Fill all initialization fields
        // - Create all objects
        // - Register event handlers (if needed)
        // - Cache settings like the addin directory
        // Return: 0
        // -------------------------------------------------------------------------------
        {
            // Mandatory member initialization
            init.Ident = DrameLio.Resources.TSStringTable.STR_ADDIN_IDENT;
            init.InfoText = DrameLio.Resources.TSStringTable.STR_ADDIN_INFOTEXT;
            init.Name = DrameLio.Resources.TSStringTable.STR_ADDIN_NAME;
            init.Style = enmPAIStyle.Embed_Sideview;

            init.Type = AddinType.Editor;

            StaticAddin = addin;
            StaticAppTools = apptools;

            // A registration pass fills in only the identity fields. No logger, settings, callback
            // or worker thread is created, so the guards elsewhere see a null translator.
            if ( init.IsRegistration )
                return 0;

            // The logger starts first so that settings loading and thread start-up can already
            // log.
            InitializeFileLogger(addin);
            _DrarovexTranslator = DrarovexStudioTranslator.Singleton;

            String dataPath = addin.GetDataFolder();

            SettingsFile = GetSettingsFile(dataPath);
            String serversFile = GetServersFile(dataPath);

            // Settings must be loaded before the callback and the thread start, because the worker
            // reads them.
            _DrarovexTranslator.InitializeSettings(SettingsFile, serversFile);

            ITranslationsCallback drarovex = new TranslationsCallback(apptools, addin);
            _DrarovexTranslator.InitializeCallback(drarovex);

            _AppUserName = apptools.GetProperty(ATProperties.UserName) as string;

            InitializeThread();
            
            return 0;
        }

        // -------------------------------------------------------------------------------
        public override int LoadAddIn()
        // -------------------------------------------------------------------------------
        // Called when the add-in is loaded. You may use it to load setup data.
        // Return: 0
        // -------------------------------------------------------------------------------
        {
            return base.LoadAddIn();
        }

        // -------------------------------------------------------------------------------
        public override int Setup()
        // -------------------------------------------------------------------------------
        // Setup call back function (optional)
        // -------------------------------------------------------------------------------
        // This function is called when the user open the setup dialog box.
        // Return: 0
        // -------------------------------------------------------------------------------
        {
            try
            {
                Application.SetCompatibleTextRenderingDefault(false);
                Application.EnableVisualStyles();
            }
            catch
            {
            }
            // The profile path is fixed to settings.dat in the add-in data folder, separate from
            // the xfg configuration file.
            PlProfile.SetProfileName(StaticAddin.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.AppData);

            if (SettingsFile != String.Empty)
            {
                // The worker is stopped while the dialog edits the settings file and restarted
                // afterwards. This way it never runs on settings that are half edited.
                TerminateThread();

                TMSetupForm setupForm = new TMSetupForm(SettingsFile);
                setupForm.StartPosition = FormStartPosition.CenterScreen;
                setupForm.ShowDialog();
                setupForm.Dispose();

                InitializeThread();
                // After setup, errors are shown again. LastErrorTime is left as it is, so the
                // one-second check still applies.
                ShowErrors = true;
            }

            return 0;
        }

        // -------------------------------------------------------------------------------
        public override int GetErrorText(long err, ref String text)
        // -------------------------------------------------------------------------------
        // Called when the system needs text about the specified error (optional)
        // -------------------------------------------------------------------------------
        // After an error occurs, a add-in may supply a error description that will
        // appear in the GUI. This function is optional, but it makes the application
        // easier for your users.
        // Return: 0
        // -------------------------------------------------------------------------------
        {
            // Any other error code leaves the text unchanged and still returns 0.
            if (err == PConstants.ErrTSInstallLocation)
            {
                text = DrameLio.Resources.TSStringTable.MSG_TS_INSTALL_LOCATION;
            }
            else if (err == PConstants.ErrTSInstallLocationError)
            {
                text = DrameLio.Resources.TSStringTable.MSG_TS_INSTALL_LOCATION_ERROR;
            }

            return 0;
        }

        // -------------------------------------------------------------------------------
        public override int Exit()
        // -------------------------------------------------------------------------------
        // Exit call back function (optional)
        // -------------------------------------------------------------------------------
        // This function is called before an add-in is removed from memory.
        // Return: 0
        // -------------------------------------------------------------------------------
        {
            if (_DrarovexTranslator != null)
            {
                // The order matters: the thread stops before its settings are saved and cleared,
                // and logging shuts down last so the earlier steps can still log. Setting the
                // translator to null makes a second Exit do nothing.
                TerminateThread();
                ClearSettings();
                TerminateFileLogger();
                _DrarovexTranslator = null;
            }

            return base.Exit();
        }
    }
}
