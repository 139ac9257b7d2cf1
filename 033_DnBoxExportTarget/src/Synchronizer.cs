/*
 * Turns a list of export-target files into Box transfers for their projects. The constructor
 * resolves each file to a stored Project by the name before its first dot, records the file's sync
 * mode and local path on that project, and queues it. Files without a matching project are logged
 * as warnings and skipped. doSynchronization then walks the queue in order, downloading or
 * uploading the translation or update file in the Box root folder with the account tokens. It
 * stops at the first exception and logs its message.
 */
using Pass.AddIn.Core;
using System.IO;
using System.Windows.Forms;
using Garletor.Lc.Connector.BoxCollaborationService;
using Garletor.Lc.Connector.BoxConnectorService;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DnBoxExportTarget.Properties;
using Box.V2.Models;

namespace DnBoxExportTarget
{
   public  class Synchronizer
    {
        /// <summary>
        /// Filled by the constructor in file order; doSynchronization processes it in that order.
        /// </summary>
        private List<Project> projectsToSync = new List<Project>();

        public Synchronizer(CPAIProject project, List<CPAIExportTargetFile> files)
        {

            for (int i = 0; i < files.Count; i++)
            {
                CPAIExportTargetFile syncedFile = files[i];

                // Matches the file name before its first dot against each project's bundle name,
                // so "C:\x\Alpha.tbtrans" finds the project whose bundle is "Alpha.tbu".
                Project affectedProject = AddInComponent.BoxAddinSettings.getProjectForTranslationBundle(syncedFile.Path);
                if (affectedProject == null)
                {
                    string projectName = syncedFile.Path.Split('\\').Last().Split('.').First();
                    AddInComponent.AppTools.WriteLog(string.Format(BoxResources.ProjectRemovedFromBoxWarning, projectName), ATLogType.Warning);
                    continue;
                }
                affectedProject.Mode = syncedFile.Mode;

                // Translation modes set TransBundle.LocalPath and update modes set
                // Update.LocalPath; the file name on Box stays the one the project derived.
                if (syncedFile.Mode == SyncBundleMode.DownloadTranslations || syncedFile.Mode == SyncBundleMode.UploadTranslations)
                {
                    if (affectedProject.TransBundle == null)
                    {
                        affectedProject.TransBundle = new TranslationBundle();
                    }
                    affectedProject.TransBundle.LocalPath = syncedFile.Path;
                }
                else if (syncedFile.Mode == SyncBundleMode.DownloadUpdates || syncedFile.Mode == SyncBundleMode.UploadUpdates)
                {
                    if (affectedProject.Update == null)
                    {
                        affectedProject.Update = new BundleUpdate();
                    }
                    affectedProject.Update.LocalPath = syncedFile.Path;

                }
               
                // Any other mode still queues the project, but doSynchronization has no case for
                // it.
                this.projectsToSync.Add(affectedProject);
            }
        }

        public async Task doSynchronization()
        {
            // Without a logged-in account nothing is transferred, and only an error is logged.
            if (AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn)
            {

                // Built once and shared by every transfer in this run.
                IDictionary<string, string> settings = AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData();


                try
                {
                    // Counts the list position and is passed to the upload helpers.
                    int currentRowIndex = 0;
                    foreach (Project currETgProject in this.projectsToSync)
                    {
                        switch (currETgProject.Mode)
                        {

                            case SyncBundleMode.DownloadTranslations:
                                await downloadTranslationFile(settings, currETgProject);
                                break;
                            case SyncBundleMode.DownloadUpdates:
                                await downloadUpdateFile(settings, currETgProject);
                                break;
                            case SyncBundleMode.UploadTranslations:
                                await this.writeTranslationFile(settings, currentRowIndex, currETgProject);
                                break;
                            case SyncBundleMode.UploadUpdates:
                                await this.writeUpdateFile(settings, currentRowIndex, currETgProject);
                                break;
                        }
                        currentRowIndex++;
                    }
                }
                catch (Exception e)
                {
                    // One failure ends the loop, so projects after it are not processed.
                    AddInComponent.AppTools.WriteLog(e.Message, ATLogType.Error);
                }
            }
            else
            {
                AddInComponent.AppTools.WriteLog(BoxResources.NotLoggedInError, ATLogType.Error);
            }

        }

        /// <summary>
        /// Lists the Box root folder ("0"), deletes every entry named exactly like
        /// TransBundle.Name, uploads the local file under that name and shares it with CreatedBy.
        /// Deleting first leaves a single copy of that name in the root.
        /// </summary>
        private async Task writeTranslationFile(IDictionary<string, string> settings, int currentRowIndex, Project currentProject)
        {
            // Opened before any Box call; the local file must exist, or FileMode.Open throws and
            // the run stops.
            FileStream fileStream = new FileStream(currentProject.TransBundle.LocalPath, FileMode.Open);
            BoxContentService contentService = AddInComponent.BoxService;
            IList<ConnectedFileSystemEntry> fileList = await contentService.GetFolderOrFileList(settings, "0", new System.Threading.CancellationToken());
            foreach (Garletor.Lc.Connector.Common.Contract.ConnectedInfo.ConnectedFileSystemEntry item in fileList)
            {
                if (item.Name.Equals(currentProject.TransBundle.Name))
                {
                    await contentService.DeleteFile(item.Id, settings);
                }
            }
            ConnectedFile newBoxFile = await contentService.UploadFile(settings, "0", currentProject.TransBundle.Name, fileStream, "", new System.Threading.CancellationToken());
            // If CreatedBy was never set, the property yields BoxResources.NoValue, and that value
            // is passed here.
            BoxCollaboration newCollaboration = await AddInComponent.BoxCollaborationService.CreateCollaboration(newBoxFile.Id, BoxType.file, currentProject.CreatedBy);            
            fileStream.Close();
            fileStream.Dispose();
        }

        /// <summary>
        /// Same sequence for the update file, shared with ExportedToUser; the new collaboration id
        /// is then stored on Update.
        /// </summary>
        private async Task writeUpdateFile(IDictionary<string, string> settings, int currentRowIndex, Project currentProject)
        {
            FileStream fileStream = new FileStream(currentProject.Update.LocalPath, FileMode.Open);
            BoxContentService contentService = AddInComponent.BoxService;
            IList<ConnectedFileSystemEntry> fileList = await contentService.GetFolderOrFileList(settings, "0", new System.Threading.CancellationToken());
            foreach (Garletor.Lc.Connector.Common.Contract.ConnectedInfo.ConnectedFileSystemEntry item in fileList)
            {
                if (item.Name.Equals(currentProject.Update.Name))
                {
                    await contentService.DeleteFile(item.Id, settings);
                }
            }
            ConnectedFile newBoxFile = await contentService.UploadFile(settings, "0", currentProject.Update.Name, fileStream, "", new System.Threading.CancellationToken());
            BoxCollaboration newCollaboration = await AddInComponent.BoxCollaborationService.CreateCollaboration(newBoxFile.Id, BoxType.file, currentProject.ExportedToUser);            
            // Stored on the in-memory project only; nothing here saves the settings.
            currentProject.Update.BoxCollaborationId = newCollaboration.Id;
            fileStream.Close();
            fileStream.Dispose();
        }

        /// <summary>
        /// Matches by substring plus the tbupd ending, so an Update.Name of "Alpha.tbupd" also
        /// matches "XAlpha.tbupd". File.Create overwrites, so the last matching entry in list order
        /// is what stays at Update.LocalPath.
        /// </summary>
        private async Task downloadUpdateFile(IDictionary<string, string> settings, Project currentProject)
        { 
            BoxContentService contentService = AddInComponent.BoxService;
            IList<ConnectedFileSystemEntry> fileList = await contentService.GetFolderOrFileList(settings, "0", new System.Threading.CancellationToken());
            foreach (ConnectedFileSystemEntry item in fileList)
            {
                if (item.FullName.Contains(currentProject.Update.Name) && item.FullName.EndsWith("tbupd"))
                {
                    Stream myStream = await contentService.Download(settings, item.Id, new System.Threading.CancellationToken());
                    FileStream fileStream = File.Create(currentProject.Update.LocalPath);
                    myStream.CopyTo(fileStream);
                    fileStream.Close();
                    myStream.Close();
                }
            }
        }

        /// <summary>
        /// Same substring rule with the tbtrans ending, writing each match to
        /// TransBundle.LocalPath.
        /// </summary>
        private async static Task downloadTranslationFile(IDictionary<string, string> settings, Project currentProject)
        {
            BoxContentService contentService = AddInComponent.BoxService;
            IList<ConnectedFileSystemEntry> fileList = await contentService.GetFolderOrFileList(settings, "0", new System.Threading.CancellationToken());
            foreach (Garletor.Lc.Connector.Common.Contract.ConnectedInfo.ConnectedFileSystemEntry item in fileList)
            {
                if (item.FullName.EndsWith("tbtrans") && item.FullName.Contains(currentProject.TransBundle.Name))
                {
                    Stream myStream = await contentService.Download(settings, item.Id, new System.Threading.CancellationToken());
                    FileStream fileStream = File.Create(currentProject.TransBundle.LocalPath);
                    myStream.CopyTo(fileStream);
                    fileStream.Close();
                }
            }
        }
    }
}
