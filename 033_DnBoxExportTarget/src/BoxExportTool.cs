using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Box.V2.Models;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace DnBoxExportTarget
{
    /// <summary>
    /// The Box export target: exported bundles are uploaded to the Box root folder and shared with a user;
    /// synchronizing a bundle uploads or downloads its translation and update files through the Synchronizer.
    /// </summary>
    internal class BoxExportTool : Tools
    {
        public override uint GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo)
        {
            if (nIndex == 0)
            {
                toolInfo.Type = ToolTypes.ttExportTargetFunction;
                return PAIExitCode.S_OK;
            }
            return 1;
        }

        /// <summary>
        /// Only translation bundles are taken, one file at a time.
        /// </summary>
        public override bool ToolGetExportTargetData(string format, CPAIExportTargetData data)
        {
            if (!format.EndsWith("translation bundle", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            data.Flags = ExpImpFlags.ttSupportsExport | ExpImpFlags.ttSupportsImport;
            data.MultiFileMode = enmMultiFileMode.mfmSingleSelect;
            data.TargetInfo = format;
            data.TargetName = "Box";
            return true;
        }

        /// <summary>
        /// Each exported bundle replaces a same-named file in the Box root folder and is shared with the user
        /// its export info names (a user of the settings by name or e-mail, else the e-mail itself). The
        /// project is kept in the settings so that later synchronizations find it. Returns 1 when not
        /// signed in or when a bundle could not be shared.
        /// </summary>
        public override uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            Settings settings = AddInComponent.BoxAddinSettings;
            if (!settings.BoxAccount.LoggedIn)
            {
                AddInComponent.AppTools.WriteLog(BoxResources.NotLoggedInError, ATLogType.Error);
                return 1;
            }
            uint result = PAIExitCode.S_OK;
            foreach (CPAIExportTargetFile file in files)
            {
                try
                {
                    Task.Run(() => shareBundle(settings, file)).Wait();
                }
                catch (Exception e)
                {
                    AddInComponent.AppTools.WriteLog(e.GetBaseException().Message, ATLogType.Error);
                    result = 1;
                }
            }
            settings.saveSettings();
            return result;
        }

        private static async Task shareBundle(Settings settings, CPAIExportTargetFile file)
        {
            IDictionary<string, string> boxSettings = settings.createBoxSettingsFromAccountData();
            User user = settings.Users.FirstOrDefault(u => string.Equals(u.Email, file.ExportInfo, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Name, file.ExportInfo, StringComparison.OrdinalIgnoreCase));
            int bundleId = settings.Projects.Count == 0 ? 1 : settings.Projects.Max(p => p.ExportedBundle.Id) + 1;
            Project exported = new Project(bundleId, file.Path);
            exported.ExportInfo = file.ExportInfo;
            exported.LangID = file.LangID;
            exported.ExportedToUser = user != null ? user.Email : file.ExportInfo;

            IList<ConnectedFileSystemEntry> fileList = await AddInComponent.BoxService.GetFolderOrFileList(boxSettings, "0");
            foreach (ConnectedFileSystemEntry item in fileList)
            {
                if (item.Name.Equals(exported.ExportedBundle.Name))
                {
                    await AddInComponent.BoxService.DeleteFile(item.Id, boxSettings);
                }
            }
            using (FileStream fileStream = new FileStream(file.Path, FileMode.Open, FileAccess.Read))
            {
                ConnectedFile boxFile = await AddInComponent.BoxService.UploadFile(boxSettings, "0", exported.ExportedBundle.Name, fileStream);
                exported.BoxFileId = boxFile.Id;
            }
            BoxCollaboration collaboration = await AddInComponent.BoxCollaborationService.CreateCollaboration(exported.BoxFileId, BoxType.file, exported.ExportedToUser);
            exported.ExportedBundle.BoxCollaborationId = collaboration.Id;

            Project old = settings.Projects.FirstOrDefault(p => p.ExportedBundle.Name == exported.ExportedBundle.Name);
            if (old != null)
            {
                settings.Projects.Remove(old);
            }
            settings.Projects.Add(exported);
        }

        /// <summary>
        /// Runs the Synchronizer for the files off the calling thread, then saves the settings, which keep
        /// the collaborations of uploaded updates.
        /// </summary>
        public override int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent)
        {
            Synchronizer synchronizer = new Synchronizer(project, files);
            Task.Run(() => synchronizer.doSynchronization()).Wait();
            AddInComponent.BoxAddinSettings.saveSettings();
            return PAIExitCode.PAI_OK;
        }
    }
}
