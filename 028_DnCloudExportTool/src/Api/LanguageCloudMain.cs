/*
 * Wraps LanguageCloudService with operations that return plain data or null. Any request error is
 * stored as LastError and logged, so callers test for null and then read GetLastError.
 * CreateProject creates a project, uploads each source file and reference file, and can start the
 * project while stepping a progress counter. DownloadProjectTranslatedFiles checks a project's
 * status under its own account, requests sdlxliff exports for non-native target files, polls them
 * until done, and writes every file into a temp folder. LastError is shared by all calls and holds
 * the latest failure.
 */
using CloudAccess;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    public class LanguageCloudMain
    {
        public LanguageCloudService LCService;
        private string LastError;

        public LanguageCloudMain()
        {
            LCService = new LanguageCloudService();
        }

        public void LoadConfig(string path)
        {
            // The logger is static and set only once, so a later call with another path keeps
            // writing to the first log file.
            if (CloudLogging.Logger == null)
            {
                CloudLogging.Logger = new Logging(path);
            }

            LCService.LoadConfig(path);
        }

        public void SaveConfig()
        {
            LCService.SaveConfig();
        }

        public string GetLastError()
        {
            return LastError;
        }

        public async Task<LCResponse<LCValidatedAcount>> EnsureLoggedIn(bool showUI = true)
        {
            return await LCService.Login(showUI);
        }

        public async Task<List<LCAccount>> GetAccounts()
        {
            var res = await LCService.GetAccounts();
            return GetData<List<LCAccount>>(res);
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
            var res = await LCService.GetFolders();
            var locations = GetData(res);
            if (locations != null)
            {
                // GetFolders gives the root level 0, gives every other folder -1 and links each
                // one to its parent object. Walking in list order, a folder whose parent already
                // has a level gets that level plus one. If a parent still at -1 turns up, the list
                // is out of tree order, and SortLocations rebuilds the whole list instead.
                foreach (var item in locations)
                {
                    var locationParent = item.location;
                    if (locationParent == null)
                    {
                        item.level = 0;
                    }
                    else if (locationParent.level == -1)
                    {
                        return SortLocations(locations);
                    }
                    else
                    {
                        item.level = locationParent.level + 1;
                    }
                }
            }
            return locations;
        }

        /// <summary>
        /// Builds a list in which every parent comes before its children, with each child inserted
        /// directly after its parent and then processed in turn. With Root, A and B, and A1 under
        /// A: processing Root gives Root, A, B; processing A gives Root, A, A1, B. Levels are set
        /// from the parent along the way. Only the first parentless folder is used as the root, and
        /// folders not reachable from it are left out.
        /// </summary>
        List<LCLocation> SortLocations(List<LCLocation> locations)
        {
            var root = locations.FirstOrDefault(item => item.location == null);
            List<LCLocation> sorted = new List<LCLocation>();
            sorted.Add(root);
            for (int i = 0; i < sorted.Count; ++i)
            {
                var parent = sorted[i];
                var childs = locations.Where(item => item.location == parent);
                foreach (var child in childs)
                {
                    child.level = parent.level + 1;
                }
                sorted.InsertRange(i + 1, childs);
            }
            return sorted;
        }

        public async Task<List<LCProjectTemplate>> GetTemplates(LCLocation location)
        {
            var req = await LCService.GetProjectTemplates(location);
            return GetData(req);
        }

        public async Task<List<LCFileProcessingConfiguration>> GetFileProcessingConfigurations(
            LCLocation location)
        {
            var req = await LCService.GetFileProcessingConfigurations(location);
            return GetData(req);
        }

        public async Task<List<LCTranslationEngine>> GetTranslationEngines(
            LCLocation location)
        {
            var req = await LCService.GetTranslationEngines(location);
            return GetData(req);
        }

        public async Task<List<LCPricingModel>> GetPricingModels(
            LCLocation location)
        {
            var req = await LCService.GetPricingModels(location);
            return GetData(req);
        }

        public async Task<List<LCWorkflow>> GetWorkflows(
            LCLocation location)
        {
            var req = await LCService.GetWorkflows(location);
            return GetData(req);
        }

        public async Task<LCProject> CreateProject(
            LCProjectCreate projectDef, List<ExportedSourceFile> files, UI.SimpleProgress progress)
        {
            // Progress steps:
            // 2 - Project creating and getting data.
            // N - Uploading {files}.
            // M - Uploading {referenceFiles}.
            // 1 - Starting the project.
            int stepCount = 2 + files.Count + projectDef.referenceFiles.Count + (projectDef.startProject ? 1 : 0);
            // For example, 3 files, 2 reference files and startProject give 2 + 3 + 2 + 1 = 8
            // steps.
            progress.Start(stepCount);

            progress.Step();
            // The due date is sent in UTC; a value of unspecified kind, as parsed from the
            // automation data, is treated as local time by ToUniversalTime.
            projectDef.dueBy = projectDef.dueBy.ToUniversalTime();
            var res = await LCService.CreateProject(projectDef);
            var project = GetData(res);
            // A failure returns null at once; steps already done on the server, such as the
            // created project or earlier uploads, are left as they are.
            if (project == null)
            {
                return null;
            }

            progress.Step();
            // The returned project records the account id and base URL of the login configuration
            // it was created under.
            var loginConfig = LCService.GetConfig();
            project.LCAccountId = loginConfig.Account.LCAccountId;
            project.AccountBaseUrl = loginConfig.Account.BaseURL;

            foreach (var file in files)
            {
                var sourceFile = await UploadProjectFile(project.id, file.FullPath, file.SrcLang);
                if (sourceFile == null)
                {
                    return null;
                }
                file.ExportedId = sourceFile.id; // Used when save config.
                progress.Step();
            }

            // Get project src language;
            string projectSrcLanguage = null;
            // Reference files are uploaded with the source language of the first language
            // direction, or with null when there are no directions.
            if (projectDef.languageDirections.Length > 0)
            {
                projectSrcLanguage = projectDef.languageDirections[0].sourceLanguageCode;
            }

            foreach (var resFile in projectDef.referenceFiles)
            {
                await UploadProjectFile(project.id, resFile, projectSrcLanguage, true);
                progress.Step();
            }

            if (projectDef.startProject)
            {
                await LCService.StartProject(project.id);
                progress.Step();
            }

            return project;
        }

        public async Task<LCSourceFile> UploadProjectFile(
            string projectId, string filePath, string sourceLanguageCode, bool isResourceFile = false)
        {
            string fileName = Path.GetFileName(filePath);
            // The whole file is read into memory; a missing or unreadable file throws here rather
            // than returning null.
            byte[] data = File.ReadAllBytes(filePath);
            var file = new LCUploadFile(isResourceFile)
            {
                projectId = projectId,
                name = fileName,
                sourceLanguageCode = sourceLanguageCode,
            };
            var res = await LCService.UploadProjectFile(file, data);
            return GetData(res);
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
                // The name joins the source-file id and target-file id, for example
                // "s1_t7.sdlxliff", so each target language of the same source gets its own path;
                // the extension is .sdlxliff for native files too.
                FullPath = Path.Combine(tempFolder, file.sourceFile.id + "_" + file.id + ".sdlxliff");
            }

            public bool IsNative()
            {
                // Native versions are downloaded directly, while all other types must first be
                // exported to sdlxliff.
                return File.latestVersion.type == LCVersionType.native;
            }
        }

        public async Task<List<DownloadedTargetFile>> DownloadProjectTranslatedFiles(
            LanguageCloudExportedProject project, string tempFolder, bool force)
        {
            List<DownloadedTargetFile> downloadedFiles = null;
            // Requests for this project run under the account stored with it; passing null
            // afterwards ends the temporary switch.
            LCService.SwitchAccountTemporary(project.LCAccountID);

            var lcProject = await GetProject(project.ProjectID);
            if (lcProject != null)
            {
                // IsCompleted is written back to the caller's project. Files are downloaded while
                // the project is open, or also when it is completed if force is set; otherwise the
                // result stays null.
                project.IsCompleted = lcProject.status == LCProjectStatus.completed;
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
            var res = await LCService.GetProject(projectId);
            return GetData(res);
        }

        public async Task<List<DownloadedTargetFile>>
            DownloadTranslatedFiles(LanguageCloudExportedProject project, string tempFolder)
        {
            var targetFilesList = await LCService.GetProjectTargetFiles(project.ProjectID);
            var targetFiles = GetData(targetFilesList);
            // No target files, or a failed request, is logged with the no-files message and
            // returns null.
            if (targetFiles == null || targetFiles.Count == 0)
            {
                AddInComponent.LogError(Resources.ErrorNoFilesToDownload);
                return null;
            }

            var filesToDownload = new List<LCTargetFile>();
            var syncFiles = project.GetFiles();
            // Keeps only target files whose source file matches a selected synced file through the
            // id recorded at upload, so every target language of a selected source file is kept.
            foreach (LCTargetFile aFile in targetFiles)
            {
                if (syncFiles.FirstOrDefault(item =>
                    item.IsSelected && item.ExportedID.Equals(aFile.sourceFile.id)) != null)
                {
                    filesToDownload.Add(aFile);
                }
            }

            var downloadingFiles = new List<DownloadedTargetFile>();
            // An export is requested for every non-native file before any polling, and the first
            // failed request returns null.
            foreach (var file in filesToDownload)
            {
                var downloadFile = await GetDownloadingFile(project, file, tempFolder);
                if (downloadFile == null)
                {
                    return null;
                }
                downloadingFiles.Add(downloadFile);
            }

            // Rounds of polling run 300 ms apart until every export is completed; a null round
            // means an export ended badly or a poll request failed, with LastError set.
            while (true)
            {
                bool? allDone = await PoolDownloadingFiles(project, downloadingFiles);
                if (allDone == null)
                {
                    return null;
                }
                else if ((bool)allDone)
                {
                    break;
                }
                Thread.Sleep(300);
            }

            foreach (var downloadngFile in downloadingFiles)
            {
                var file = downloadngFile.File;
                byte[] buffer;
                // Native files are fetched as the version itself; the others are fetched through
                // the finished export's id.
                if (downloadngFile.IsNative())
                {
                    var req = await LCService.DownloadFileVersion(
                        project.ProjectID, file.id, file.latestVersion.id);
                    buffer = GetData(req);
                    // GetData runs first so the error is recorded; on error the method returns
                    // before the empty buffer is written.
                    if (req.IsError)
                    {
                        return null;
                    }
                }
                else
                {
                    var req = await LCService.DownloadTargetFile(
                        project.ProjectID, file.id, file.latestVersion.id, downloadngFile.Result.id);
                    buffer = GetData(req);
                    if (req.IsError)
                    {
                        return null;
                    }
                }
                // Any existing file at that path is overwritten.
                File.WriteAllBytes(downloadngFile.FullPath, buffer);
            }
            return downloadingFiles;
        }

        async Task<DownloadedTargetFile> GetDownloadingFile(
            LanguageCloudExportedProject project, LCTargetFile file, string tempFolder)
        {
            LCFileExportResult exportResult = null;
            // Native files need no export, so their Result stays null and they are skipped when
            // polling.
            if (file.latestVersion.type != LCVersionType.native)
            {
                var res = await LCService.ExportTargetFile(
                project.ProjectID, file.id, file.latestVersion.id);

                exportResult = GetData(res);
                if (res.IsError)
                {
                    return null;
                }
            }
            return new DownloadedTargetFile(file, exportResult, tempFolder);
        }

        async Task<bool?> PoolDownloadingFiles(
            LanguageCloudExportedProject project, List<DownloadedTargetFile> downloadingFiles)
        {
            // Returns true only when every non-native export has completed, false if any was still
            // created or in progress, and null on the first bad status or failed poll. A file
            // found pending is polled once and its Result replaced, but the round still returns
            // false even if the new status is completed; the next round sees the new status.
            bool? allDone = true;
            foreach (var downloadingFile in downloadingFiles)
            {
                if (downloadingFile.IsNative())
                {
                    continue;
                }
                switch (downloadingFile.Result.status)
                {
                    case LCExportStatus.completed:
                        // File translated. Done.
                        break;
                    case LCExportStatus.failed:
                    case LCExportStatus.skipped:
                    case LCExportStatus.cancelled:
                        SetLastError(downloadingFile.Result.errorMessage);
                        return null;
                    default:
                        SetLastError("unknown status " + downloadingFile.Result.status.ToString());
                        return null;
                    case LCExportStatus.inProgress:
                    case LCExportStatus.created:
                        allDone = false;
                        var file = downloadingFile.File;
                        var req = await LCService.ExportTargetFilePoll(
                              project.ProjectID, file.id, file.latestVersion.id, downloadingFile.Result.id);
                        var result = GetData(req);
                        if (req.IsError)
                        {
                            return null;
                        }
                        downloadingFile.Result = result;
                        break;
                }
            }
            return allDone;
        }

        /// <summary>
        /// Returns Data as received; callers that must tell failure from an empty result check
        /// req.IsError themselves. LastError is only set on failure and is not cleared by a
        /// success.
        /// </summary>
        private T GetData<T>(LCResponse<T> req)
        {
            if (req.IsError)
            {
                SetLastError(req.Error);
            }
            return req.Data;
        }

        /// <summary>
        /// A null message clears LastError without writing anything to the log.
        /// </summary>
        private void SetLastError(string message)
        {
            LastError = message;
            if (message != null)
            {
                AddInComponent.LogError(LastError);
            }
        }

        /// <summary>
        ///  Store errors in 'error-log.txt', in case of MT related errors, we can have more 
        ///  information from a Cloud.
        /// </summary>
        internal class Logging : CloudLogging
        {
            string LogFile;
            const string LogFileName = "error-log.txt";

            public Logging(string path)
            {
                var version = FileVersionInfo.GetVersionInfo(
                   Assembly.GetExecutingAssembly().Location);
                // The prefix includes the file version of the running assembly.
                LoggingAppIdPrefix = "passolo-v" + version.FileVersion + "-";
                LogFile = Path.Combine(path, LogFileName);
            }

            public override void LogMessage(string message)
            {
                // A failed write to the log file is swallowed, so logging never raises into the
                // cloud operation that triggered it.
                try
                {
                    using (var sw = File.AppendText(LogFile))
                    {
                        sw.WriteLine(message);
                    }
                }
                catch { }
            }
        }
    }
}
