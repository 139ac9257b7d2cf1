/*
 * Wraps LanguageCloudService calls for the add-in: each response passes through GetData, which
 * records and logs any error in LastError and returns the payload, so most methods signal failure
 * with null and leave the message for GetLastError. Higher-level workflows chain these calls.
 * CreateProject creates a project, uploads source and reference files and optionally starts it.
 * DownloadProjectTranslatedFiles checks a project's status, starts exports of its target files,
 * polls them until finished and writes the results to a temporary folder. Locations also get depth
 * levels, and are reordered when parents do not precede children.
 */
using CloudAccess;
using DnCloudExportTool.UI;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    public class LanguageCloudMain
    {
        public LanguageCloudService LCService;
        private string LastError;

        public LanguageCloudMain(string addinDataFolder)
        {
            LCService = new LanguageCloudService(addinDataFolder);
        }

        public void LoadConfig()
        {
            // The logger is shared and created once, writing into the folder given by the service
            // configuration.
            if (CloudLogging.Logger == null)
            {
                CloudLogging.Logger = new Logging(LCService.GetConfig().CloudConfigPath);
            }
            LCService.LoadConfig();
        }

        public void SaveConfig()
        {
            LCService.SaveConfig();
        }

        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// showUI is passed straight to the service login.
        /// </summary>
        public async Task<LCResponse<LCValidatedAcount>> EnsureLoggedIn(bool showUI = true)
        {
            return await LCService.Login(showUI);
        }

        public async Task<List<LCAccount>> GetAccounts()
        {
            LCResponse<List<LCAccount>> response = await LCService.GetAccounts();
            return GetData(response);
        }

        public void SwitchAccount(LCAccount account)
        {
            LCService.SwitchAccount(account);
        }

        public CloudAccount GetCurrentAccount()
        {
            return LCService.GetCurrentAccount();
        }

        public async Task<List<LCLocation>> GetLocations()
        {
            LCResponse<List<LCLocation>> response = await LCService.GetFolders();
            List<LCLocation> locations = GetData(response);
            // Levels are assigned in one pass, which only works when each parent comes before its
            // children in the list.
            if (locations != null)
            {
                // Set level for each folder
                foreach (LCLocation location in locations)
                {
                    LCLocation parent = location.location;
                    if (parent == null)
                    {
                        location.level = 0;
                    }
                    else
                    {
                        // A parent whose level is still -1 has not been visited yet, so the list
                        // is rebuilt in parent-first order instead.
                        if (parent.level == -1)
                        {
                            // Previous locations doesn't have the level, not sure why, but
                            // probably unordered.
                            return SortLocations(locations);
                        }

                        location.level = parent.level + 1;
                    }
                }
            }
            return locations;
        }

        /// <summary>
        /// Builds a parent-first order from the root: children are inserted right after their
        /// parent and visited next, giving a depth-first preorder. For root R with children A and
        /// B, and A with child C, the list grows R; then R,A,B; then R,A,C,B, with C one level
        /// below A.
        /// </summary>
        private List<LCLocation> SortLocations(List<LCLocation> locations)
        {
            LCLocation root = locations.FirstOrDefault(item => item.location == null);
            List<LCLocation> sorted = new List<LCLocation> { root };
            for (int i = 0; i < sorted.Count; ++i)
            {
                LCLocation parent = sorted[i];
                // children is a lazy query, enumerated once to set levels and again by
                // InsertRange; both passes yield the same items.
                var children = locations.Where(item => item.location == parent);
                foreach (var child in children)
                {
                    child.level = parent.level + 1;
                }
                sorted.InsertRange(i + 1, children);
            }
            return sorted;
        }

        public async Task<List<LCProjectTemplate>> GetTemplates(LCLocation location)
        {
            LCResponse<List<LCProjectTemplate>> response = await LCService.GetProjectTemplates(location, 1);
            return GetData(response);
        }

        public async Task<List<LCFileProcessingConfiguration>> GetFileProcessingConfigurations(LCLocation location)
        {
            LCResponse<List<LCFileProcessingConfiguration>> response = await LCService.GetFileProcessingConfigurations(location, 1);
            return GetData(response);
        }

        public async Task<List<LCTranslationEngine>> GetTranslationEngines(LCLocation location)
        {
            LCResponse<List<LCTranslationEngine>> response = await LCService.GetTranslationEngines(location, 1);
            return GetData(response);
        }

        public async Task<List<LCPricingModel>> GetPricingModels(LCLocation location)
        {
            LCResponse<List<LCPricingModel>> response = await LCService.GetPricingModels(location, 1);
            // A forbidden error returns null without going through GetData, so LastError is not
            // updated for it.
            if (response.IsError && response.ErrorCode.Equals("forbidden"))
            {
                // It happens sometimes, we return empty result instead of error, otherwise it does
                // not allow project creation.
                return null;
            }
            return GetData(response);
        }

        public async Task<List<LCWorkflow>> GetWorkflows(LCLocation location)
        {
            LCResponse<List<LCWorkflow>> response = await LCService.GetWorkflows(location, 1);
            return GetData(response);
        }

        /// <summary>
        /// Steps one progress unit per stage so GetPercent tracks the run; a failed create or
        /// source upload returns null with LastError set by GetData.
        /// </summary>
        public async Task<LCProject> CreateProject(LCProjectCreate projectDef, List<ExportedSourceFile> files, SimpleProgress progress)
        {
            // Step total: one before creating, one after, one per source file, one per reference
            // file and one for starting. Three sources, two references and a start give 2 + 3 + 2
            // + 1 = 8.
            int stepCount = 2 + files.Count + projectDef.referenceFiles.Count + (projectDef.startProject ? 1 : 0);
            progress.Start(stepCount);
            progress.Step();

            // The due date is converted to UTC before it is sent.
            projectDef.dueBy = projectDef.dueBy.ToUniversalTime();
            LCResponse<LCProject> projectResponse = await LCService.CreateProject(projectDef);
            LCProject project = GetData(projectResponse);
            if (project == null)
            {
                return null;
            }
            progress.Step();

            CloudLoginConfig config = LCService.GetConfig();
            // The project is tagged with the current account's id and base URL from the login
            // config.
            project.LCAccountId = config.Account.LCAccountId;
            project.AccountBaseUrl = config.Account.BaseURL;

            foreach (var file in files)
            {
                LCSourceFile uploadedFile = await UploadProjectFile(project.id, file.FullPath, file.SrcLang);
                if (uploadedFile == null)
                {
                    return null;
                }
                // The service id is stored on the exported file; DownloadTranslatedFiles later
                // matches target files to exports by this id.
                file.ExportedId = uploadedFile.id;
                progress.Step();
            }

            string projectSrcLanguage = null;
            // Reference files use the first language direction's source language, or null when
            // there are no directions.
            if (projectDef.languageDirections.Length > 0)
            {
                projectSrcLanguage = projectDef.languageDirections[0].sourceLanguage.languageCode;
            }
            foreach (string file in projectDef.referenceFiles)
            {
                // Uploaded with isResourceFile set; the loop moves on to the next file whatever
                // the result.
                await UploadProjectFile(project.id, file, projectSrcLanguage, true);
                progress.Step();
            }

            if (projectDef.startProject)
            {
                await LCService.StartProject(project.id);
                progress.Step();
            }

            return project;
        }

        // Returns the uploaded file or null if error.
        public async Task<LCSourceFile> UploadProjectFile(string projectId, string filePath, string sourceLanguageCode, bool isResourceFile = false)
        {
            string fileName = Path.GetFileName(filePath);
            // Reads the whole file into memory; a missing or unreadable file throws rather than
            // returning null.
            byte[] fileContent = File.ReadAllBytes(filePath);

            LCUploadFile upload = new LCUploadFile(isResourceFile)
            {
                projectId = projectId,
                name = fileName,
                sourceLanguageCode = sourceLanguageCode
            };

            LCResponse<LCSourceFile> response = await LCService.UploadProjectFile(upload, fileContent);
            return GetData(response);
        }

        /// <summary>
        /// Works under the project's own account, switched temporarily and reset with null
        /// afterwards. Returns null when the project can't be fetched, or when it is completed and
        /// force is false; IsCompleted is refreshed whenever the project is found.
        /// </summary>
        public async Task<List<DownloadedTargetFile>> DownloadProjectTranslatedFiles(LanguageCloudExportedProject project, string tempFolder, bool force)
        {
            List<DownloadedTargetFile> downloadedFiles = null;
            LCService.SwitchAccountTemporary(project.LCAccountID);
            LCProject lcProject = await GetProject(project.ProjectID);
            if (lcProject != null)
            {
                project.IsCompleted = (lcProject.status == LCProjectStatus.completed);
                if (!project.IsCompleted || force)
                {
                    downloadedFiles = await DownloadTranslatedFiles(project, tempFolder);
                }
            }

            LCService.SwitchAccountTemporary(null);
            return downloadedFiles;
        }

        public async Task<LCProject> GetProject(string projectId)
        {
            LCResponse<LCProject> response = await LCService.GetProject(projectId);
            return GetData(response);
        }

        /// <summary>
        /// Downloads only target files whose source id matches a selected exported file. Non-native
        /// versions are exported first and polled every 300 ms until all exports complete, while
        /// native versions are fetched directly. Any failure returns null, and files already
        /// written stay on disk.
        /// </summary>
        public async Task<List<DownloadedTargetFile>> DownloadTranslatedFiles(LanguageCloudExportedProject project, string tempFolder)
        {
            LCResponse<List<LCTargetFile>> response = await LCService.GetProjectTargetFiles(project.ProjectID, 1);
            List<LCTargetFile> files = GetData(response);
            if (files== null || files.Count == 0)
            {
                AddInComponent.LogError(Resources.ErrorNoFilesToDownload);
                return null;
            }

            List<LCTargetFile> needDownload = new List<LCTargetFile>();
            List<ExportedFileSync> checkFiles = project.GetFiles();
            foreach (var aFile in files)
            {
                var foundAdded = checkFiles.FirstOrDefault(item => item.IsSelected && item.ExportedID.Equals(aFile.sourceFile.id));
                if (foundAdded != null)
                {
                    needDownload.Add(aFile);
                }
            }

            List<DownloadedTargetFile> downloadingFiles = new List<DownloadedTargetFile>();
            foreach (LCTargetFile file in needDownload)
            {
                DownloadedTargetFile downloaded = await GetDownloadingFile(project, file, tempFolder);
                if (downloaded == null)
                {
                    return null;
                }
                downloadingFiles.Add(downloaded);
            }

            // PoolDownloadingFiles returns null on failure, false while any export is still
            // running, and true once all are done.
            while (true)
            {
                bool? done = await PoolDownloadingFiles(project, downloadingFiles);
                if (!done.HasValue)
                {
                    return null;
                }
                if (done.Value)
                {
                    break;
                }
                // The wait blocks the calling thread between polls.
                Thread.Sleep(300);
            }

            foreach (var downloadingFile in downloadingFiles)
            {
                byte[] fileContent;
                LCTargetFile file = downloadingFile.File;

                // Native versions are downloaded as the version itself; others download the
                // finished export by its result id.
                if (downloadingFile.IsNative())
                {
                    LCResponse<byte[]> fileResponse2 = await LCService.DownloadFileVersion(project.ProjectID, file.id, file.latestVersion.id);
                    fileContent = GetData(fileResponse2);
                    if (fileResponse2.IsError)
                    {
                        return null;
                    }
                }
                else
                {
                    LCResponse<byte[]> fileResponse = await LCService.DownloadTargetFile(project.ProjectID, file.id, file.latestVersion.id, downloadingFile.Result.id);
                    fileContent = GetData(fileResponse);
                    if (fileResponse.IsError)
                    {
                        return null;
                    }
                }
                // Overwrites any earlier file at the same path.
                File.WriteAllBytes(downloadingFile.FullPath, fileContent);
            }
            return downloadingFiles;
        }

        public class DownloadedTargetFile
        {
            public LCTargetFile File;
            public LCFileExportResult Result;
            public string FullPath;

            public DownloadedTargetFile(LCTargetFile file, LCFileExportResult result, string tempFolder)
            {
                File = file;
                Result = result;
                // Named after the target file id, so each target language of a source keeps its own
                // path.
                FullPath = Path.Combine(tempFolder, file.id + ".sdlxliff");
            }

            public bool IsNative()
            {
                return File.latestVersion.type == LCVersionType.native;
            }
        }

        /// <summary>
        /// Only non-native versions need a server-side export; native ones get a null Result, which
        /// the IsNative checks skip.
        /// </summary>
        private async Task<DownloadedTargetFile> GetDownloadingFile(LanguageCloudExportedProject project, LCTargetFile file, string tempFolder)
        {
            LCFileExportResult result = null;

            if (file.latestVersion.type != LCVersionType.native)
            {
                LCResponse<LCFileExportResult> exportedTask = await LCService.ExportTargetFile(project.ProjectID, file.id, file.latestVersion.id);
                result = GetData(exportedTask);
                if (exportedTask.IsError)
                {
                    return null;
                }
            }

            return new DownloadedTargetFile(file, result, tempFolder);
        }

        /// <summary>
        /// Checks each export's status from the last poll and re-polls only those still created or
        /// in progress. For three exports with statuses completed, inProgress and completed, the
        /// pass polls the second and returns false; a later pass returns true only when every
        /// status it sees is completed.
        /// </summary>
        private async Task<bool?> PoolDownloadingFiles(LanguageCloudExportedProject project, List<DownloadedTargetFile> downloadingFiles)
        {
            bool? allDone = true;

            foreach (var downloadingFile in downloadingFiles)
            {
                if (downloadingFile.IsNative())
                {
                    continue;
                }

                LCExportStatus status = downloadingFile.Result.status;
                switch (status)
                {
                    case LCExportStatus.completed:
                        // continue here moves to the next file, skipping the poll.
                        continue;
                    case LCExportStatus.failed:
                    case LCExportStatus.skipped:
                    case LCExportStatus.cancelled:
                        // A failed, skipped or cancelled export aborts the whole download, with
                        // its error message as LastError.
                        SetLastError(downloadingFile.Result.errorMessage, "");
                        return null;
                    default:
                        SetLastError("unknown status " + status.ToString(), "");
                        return null;
                    case LCExportStatus.created:
                    case LCExportStatus.inProgress:
                        break;
                }
                allDone = false;

                LCTargetFile file = downloadingFile.File;
                var exportTask = await LCService.ExportTargetFilePoll(project.ProjectID, file.id, file.latestVersion.id, downloadingFile.Result.id);
                LCFileExportResult result = GetData(exportTask);
                if (exportTask.IsError)
                {
                    return null;
                }

                downloadingFile.Result = result;
            }
            return allDone;
        }

        /// <summary>
        /// Records the error but still returns Data, so callers treat a null or default payload as
        /// failure.
        /// </summary>
        private T GetData<T>(LCResponse<T> req)
        {
            if (req.IsError)
            {
                SetLastError(req.Error, req.ErrorCode);
            }
            return req.Data;
        }

        private void SetLastError(string message, string errorCode = "")
        {
            // A null message clears LastError and logs nothing.
            LastError = message;
            if (message != null)
            {
                AddInComponent.LogError(message);
                // For this code the logged message stays the service's text, while LastError is
                // replaced by a resource message about the account.
                if (errorCode.Equals("benefitNotAvailable"))
                {
                    LastError = Resources.ErrorAccountCannotPublishProjects;
                }
            }
        }

        internal class Logging : CloudLogging
        {
            private string LogFile;

            private const string LogFileName = "error-log.txt";

            public Logging(string path)
            {
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // The logging app id prefix combines passolo-v, the assembly file version and a
                // dash.
                LoggingAppIdPrefix = "passolo-v" + v.FileVersion + "-";
                LogFile = Path.Combine(path, LogFileName);
            }

            /// <summary>
            /// Each message appends a line to error-log.txt, opening and closing the file on every
            /// call.
            /// </summary>
            public override void LogMessage(string message)
            {
                try
                {
                    using (StreamWriter a = File.AppendText(LogFile))
                    {
                        a.WriteLine(message);
                    }
                }
                catch
                {
                    // Best effort, if this is failing, nothing else to do.
                }
            }
        }
    }
}
