/*
 * Hooks an FTP export-target add-in into the host. Initialize registers it and keeps the host tool
 * and add-in objects in static properties, which the setup and message-handling methods then use.
 * Setup and DoSetup pick a folder, load the user, connection and option settings, show the setup
 * form and save the settings only when it returns OK. A Connection macro message parses XML into
 * the shared ImportConnection. A later Download message transfers one file, writes that connection
 * beside it and asks the host to start a sync bundle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DnFTPExportTarget.Properties;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassLib;

namespace DnFTPExportTarget
{
    internal class AddInComponent : AddIn
    {
        /// <summary>
        /// Set by OnConnectionMessage and read by OnDownloadMessage, so a Connection message must
        /// come before a Download one; it keeps its last parsed value across calls.
        /// </summary>
        static public FTPConnection ImportConnection { get; private set; }
        /// <summary>
        /// Filled in by Initialize; DoSetup, Setup and the message handlers read these, so none of
        /// them may run before Initialize.
        /// </summary>
        static public CPAIApplicationTools AppTools { get; private set; }
        static public CPAIAddIn AddIn { get; private set; }

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			AppTools = apptools;
			AddIn = addin;

			init.Ident = "FTPExportTarget";
			init.InfoText = Resources.strAddInInfo;
			init.Name = Resources.strAddInName;
			init.Type = AddinType.EXPORT_TARGET;
			init.Style = enmPAIStyle.STARTUP;

			return 0;
		}
        
        public static void DoSetup()
        {
            FTPUsers users = new FTPUsers();
            FTPConnections cons = new FTPConnections();
            FTPOptions options = new FTPOptions();

            // Points the profile at settings.dat in the add-in's data folder; Setup and
            // OnMacroMessage repeat the same call first.
            PlProfile.SetProfileName(AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.ptPassolo);

            string appliedProjectDataFolder = AppTools.GetTempProjectFolder();
            try
            {
                users.Load(appliedProjectDataFolder + "\\users.dat", true);
                cons.Load(appliedProjectDataFolder + "\\connections.dat", true);
                options.Load();
            }
            catch (System.Xml.XmlException ex)
            {
                // A malformed XML file ends setup here, before the form is shown; other errors
                // only show a message, and the form opens with whatever loaded before the failure.
                MessageBox.Show(ex.Message);
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            using (FormSetup form = new FormSetup(users, cons, options))
            {
                // Settings are written back only on OK; cancelling discards the edits.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    users.Save(appliedProjectDataFolder + "\\users.dat");
                    cons.Save(appliedProjectDataFolder + "\\connections.dat");
                    options.Save();
                }
            }
        }
        
        public override int Setup()
        {
            FTPUsers users = new FTPUsers();
            FTPConnections cons = new FTPConnections();
            FTPOptions options = new FTPOptions();

            // FormSetup input data folder is local when we're not in a specific project
            PlProfile.SetProfileName(AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.ptPassolo);

            // check whether the configuration currently exists in the project's data folder
            string dataFolder = null;
            // A null folder means no project is open, and the add-in's local data folder is used
            // instead.
            string appliedProjectDataFolder = ApplicationTools.GetTempProjectFolder();
            string projectFile = appliedProjectDataFolder;

            if (projectFile != null)
            {
                string connectionsFile = appliedProjectDataFolder + "\\connections.dat";
                string userFile = appliedProjectDataFolder + "\\users.dat";

                // Import is offered only when neither file exists in the project folder; if just
                // one exists, the project folder is loaded as it is.
                if (!System.IO.File.Exists(connectionsFile) && !System.IO.File.Exists(userFile))
                {
                    System.Globalization.CultureInfo currentCulture, currentUICulture;
                    // The thread culture is switched to the profile's language for the prompt and
                    // the import dialog, and is put back at the end of this branch.
                    SetAppCulture(out currentCulture, out currentUICulture);
                    if (MessageBox.Show(Resources.strLoadFTPSettingsQuestion, "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        using (FormImportSettings form = new FormImportSettings(Resources.strFTPSettings, ImportOptions.ImportFile))
                        {
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                // ImportLocal reads the add-in's local folder and ImportProject
                                // reads the folder of a project the user picks, which is null if
                                // that is cancelled; any other choice keeps the project folder.
                                switch (form.GetSelectedImportOption())
                                {
                                    case ImportOptions.ImportLocal:
                                        {
                                            dataFolder = PAIAddIn.GetDataFolder();
                                            break;
                                        }
                                    case ImportOptions.ImportProject:
                                        {
                                            dataFolder = ImportFromProject();
                                            break;
                                        }
                                    default:
                                        {
                                            dataFolder = appliedProjectDataFolder;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                dataFolder = appliedProjectDataFolder;
                            }
                        }
                    }
                    else
                    {
                        dataFolder = appliedProjectDataFolder;
                    }
                    RestoreCulture(currentCulture, currentUICulture);
                }
                else
                {
                    dataFolder = appliedProjectDataFolder;
                }
            }
            else
            {
                dataFolder = PAIAddIn.GetDataFolder();
            }

            // Only an XML parse error sets this, and it later keeps the setup form from being
            // shown; other load errors are reported and setup goes on.
            bool loadFailed = false;
            try
            {
                cons.Load(dataFolder + "\\connections.dat", true);
                users.Load(dataFolder + "\\users.dat", true);
                options.Load();
            }
            catch (System.Xml.XmlException ex)
            {
                MessageBox.Show(ex.Message);
                loadFailed = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Only a folder returned by ImportFromProject differs from both the local and the
            // project folder, so this closes the temp project that call opened, once its files are
            // loaded.
            if (dataFolder != PAIAddIn.GetDataFolder() && dataFolder != appliedProjectDataFolder && dataFolder != null)
            {
                AppTools.CloseTempProject();
            }

            // Example: settings imported from the local folder into a project leave both counts at
            // 0, so the user is told nothing was loaded.
            if (dataFolder != appliedProjectDataFolder && appliedProjectDataFolder != null && cons.Count == 0 && users.Count == 0)
            {
                MessageBox.Show(String.Format(Resources.strNoFTPloaded));
            }

            using (FormSetup form = new FormSetup(users, cons, options))
            {
                // The short-circuit skips the dialog after an XML parse error; the form is still
                // constructed and disposed.
                if (!loadFailed && form.ShowDialog() == DialogResult.OK)
                {
                    // Inside a project the save always goes to the project folder, even when the
                    // settings came from elsewhere, so imported settings are copied into the
                    // project.
                    if (appliedProjectDataFolder != null)
                    {
                        dataFolder = appliedProjectDataFolder;
                    }

                    cons.Save(dataFolder + "\\connections.dat");
                    users.Save(dataFolder + "\\users.dat");
                    options.Save();
                }
            }

            return 0;
        }

        /// <summary>
        /// Callers must pass the returned cultures to RestoreCulture once the localized UI is
        /// closed.
        /// </summary>
        private static void SetAppCulture(out System.Globalization.CultureInfo currentCulture, out System.Globalization.CultureInfo currentUICulture)
        {
            currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // The profile's System/Language value is used as a culture ID; a value of 0 is
            // replaced by 9.
            int language = PlProfile.GetInt("System", "Language");
            if (language == 0)
            {
                language = 9;
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
        }

        private static void RestoreCulture(System.Globalization.CultureInfo currentCulture, System.Globalization.CultureInfo currentUICulture)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
        }

        /// <summary>
        /// Lets the user pick a project file and opens it as the temp project. Returns the folder
        /// path that OpenTempProject gives back, or null on cancel or an empty path. On success the
        /// temp project stays open for Setup to close.
        /// </summary>
        private string ImportFromProject()
        {
            OpenFileDialog loadProjectDialog = new OpenFileDialog();
            loadProjectDialog.Filter = Resources.strPassoloProjFileFilter;
            if (loadProjectDialog.ShowDialog() != DialogResult.OK)
                return null;

            var pathConnections = AppTools.OpenTempProject(loadProjectDialog.FileName);
            if (pathConnections == null || pathConnections == "")
            {
                AppTools.CloseTempProject();
                return null;
            }

            return pathConnections;
        }

        public override int OnMacroMessage(string command, int lPar, string strPar)
		{
            PlProfile.SetProfileName(AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.ptPassolo);
            // Command names match case-sensitively; an unrecognized command returns 0, the same as
            // success.
            if (String.Compare(command, "Connection", false) == 0)
            {
                return OnConnectionMessage(strPar);
            }
            else if (String.Compare(command, "Download", false) == 0)
            {
                return OnDownloadMessage(strPar);
            }

            return 0;
        }

        private int OnConnectionMessage(string strPar)
        {
            using (System.IO.StringReader strReader = new System.IO.StringReader(strPar))
            {
                using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(strReader))
                {
                    // With no resolver the reader does not fetch external resources, such as DTDs,
                    // that the message XML refers to.
                    xmlReader.XmlResolver = null;
                    try
                    {
                        FTPConnection connection = new FTPConnection();
                        // ImportConnection is replaced only when ReadData succeeds; a false result
                        // keeps the previous connection and still returns 0, while an exception
                        // returns 1.
                        if (connection.ReadData(xmlReader)) ImportConnection = connection;
                    }
                    catch (Exception)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// strPar must be "exportInfo:path", split on the first ':' only. A path with a drive
        /// letter, such as "x:C:\a.xlf", keeps its colon in the path part.
        /// </summary>
        private int OnDownloadMessage(string strPar)
        {
            List<CPAIExportTargetFile> uploadFileList = new List<CPAIExportTargetFile>();

            char split = ':';
            string[] values = strPar.Split(new char[] { split }, 2);
            // Example: "report" has no colon and splits into one element, so an error is logged
            // and 1 is returned.
            if (values.GetLength(0) != 2)
            {
                AppTools.WriteLog(String.Format(Properties.Resources.strInvalidCommand, strPar), ATLogType.ERROR);
                return 1;
            }

            CPAIExportTargetFile exportTargetFile = new CPAIExportTargetFile();

            exportTargetFile.Path = values[1];
            exportTargetFile.Mode = SyncBundleMode.IMPORT;
            exportTargetFile.ExportInfo = values[0];

            uploadFileList.Add(exportTargetFile);
            
            // Transfers the single file in import mode; cancelling, or finding no local file
            // afterward, returns 1 without messaging the host.
            using (FileTransferForm form = new FileTransferForm(null, uploadFileList, false))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return 1;
                }
                if (!System.IO.File.Exists(exportTargetFile.Path))
                {
                    return 1;
                }

                FTPConnections newFTPConnections = new FTPConnections();
                // The connection from the last Connection message is saved next to the downloaded
                // file.
                newFTPConnections.Add(ImportConnection);

                string connectionFile = exportTargetFile.Path;
                // Example: the path C:\a.xlf gives C:\a.xlf.connections.dat.
                connectionFile += ".connections.dat";
                newFTPConnections.Save(connectionFile);

                // Builds five newline-separated lines: the file path, the add-in ident, the export
                // info, the key ConnectionsDataFile and the connection file path.
                System.Text.StringBuilder strParameter = new System.Text.StringBuilder();
                strParameter.Append(exportTargetFile.Path);
                strParameter.Append("\n");
                strParameter.Append("FTPExportTarget");
                strParameter.Append("\n");
                strParameter.Append(exportTargetFile.ExportInfo);
                strParameter.Append("\n");
                strParameter.Append("ConnectionsDataFile");
                strParameter.Append("\n");
                strParameter.Append(connectionFile);

                AppTools._InternalMessage("InitSyncBundle", 0, strParameter.ToString());
            }
            
            return 0;
        }
    }
}
