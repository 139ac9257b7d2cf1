/*
 * Connects cloud export and synchronization to the host's export tool interface for the SDLXLIFF
 * format. ToolHandleExport turns the exported files into descriptors and creates a cloud project,
 * silently when the project carries automation input and through a publish dialog otherwise.
 * ToolSynchronizeBundle loads the stored project records, downloads translated files and imports
 * them back. Async cloud calls are blocked on with Wait or Result. Automation runs report their
 * outcome by overwriting the property they read their input from.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Collections.Generic;
using System.Linq;
using DnCloudExportTool.Api;
using DnCloudExportTool.UI;
using System.Windows.Forms;
using System;
using System.Threading.Tasks;
using CloudAccess;
using System.Threading;
using System.Windows.Threading;

namespace DnCloudExportTool
{
    class CloudExportTool : Tools
    {
        #region --- Property ---
        #endregion

        #region --- Method ---

        /// <summary>
        /// Only index 0 describes a tool; any other index answers that there are no tools.
        /// </summary>
        public override uint GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo)
        {
            if(nIndex == 0)
            {
                toolInfo.Type = ToolTypes.enmToolTypeExport;
                return PAIErrors.PAI_OK;
            }

            return PAIErrors.PAI_ERROR_ADDIN_NO_TOOLS;

        }

        /// <summary>
        /// Claims only the format named exactly "SDLXLIFF Export/Import"; for any other format it
        /// returns false and sets nothing.
        /// </summary>
        public override bool ToolGetExportTargetData(string format, CPAIExportTargetData data)
        {
            if(!format.Equals("SDLXLIFF Export/Import"))
                return false;

			data.Flags = ExpImpFlags.PA_EXPIMP_FLAG_MARK_ITEM_NOT_EXPORTED | ExpImpFlags.PA_EXPIMP_FLAG_PROJECT_TARGET_LANGUAGES_ONLY;
			data.MultiFileMode = enmMultiFileMode.enmMultiFileModeFiles;
            data.TargetInfo = format;
            data.TargetName = "Cloud export";

            return true;
        }

        public override uint ExecuteTool(int nIndex, CPAIApplicationTools apptools)
        {
            return PAIErrors.PAI_OK;
        }

        /// <summary>
        /// The automation branch reports failure through SetAutomationResult rather than the return
        /// value, and the dialog branch lets the user publish. Either way the method returns
        /// PAI_OK, and only a created project is recorded and its link logged.
        /// </summary>
        public override uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
			LCProject exported_project = null;
			List<ExportedSourceFile> exported_files = ExportHelper.GetExportedFiles(files);

			string automation_data = GetAutomationInputData(project);
			if(automation_data != null)
			{
				LanguageCloudMain lc = GetLanguageCloud(false);
                // Unlike the dialog branch, the login is checked with EnsureLoggedIn(false) on the
                // calling thread, and an error result ends the run with ERR_NOT_LOGGED_IN.
                var login_task = lc.EnsureLoggedIn(false);
                login_task.Wait();
                if(login_task.Result.IsError) {
					SetAutomationResult(project, (int)AutomationErrors.ERR_NOT_LOGGED_IN, Resources.ErrorNotLoggedIn);
					return PAIErrors.PAI_OK;
				}

				CloudExportAutomation automation = new CloudExportAutomation(exported_files, automation_data);

				Task<AutomationExportResult> export_task = automation.Export(lc);
                export_task.Wait();

				AutomationExportResult res = export_task.Result;
				if(res != null) {
					exported_project = res.ExportedProject;
					SetAutomationResult(project, (int)res.ErrorCode, res.ErrorMessage);
				} else {
					SetAutomationResult(project, (int)AutomationErrors.ERR_EXCEPTION, Resources.ErrorCaption);
				}
			} else {
				var lc = GetLanguageCloud();
				if(lc == null)
					return PAIErrors.PAI_OK;

				PublishToLanguageCloudForm publish = new PublishToLanguageCloudForm(lc, exported_files);
				if(publish.ShowDialog() == DialogResult.OK) {
					exported_project = publish.ExportedProject;
				}

				publish.Dispose();
			}

			if(exported_project != null) {
				ExportHelper.AddExportedProjectToPassolo(project, exported_project, exported_files);

				AddInComponent.AppTools.WriteLog(Resources.ProjectCreated, Pass.AddIn.Core.ATLogType.enmATLogWarning);
				AddInComponent.AppTools.WriteLog(string.Format(Resources.ProjectLink, exported_project.GetProjectUrl()), Pass.AddIn.Core.ATLogType.enmATLogWarning);
			}

			return PAIErrors.PAI_OK;
        }

		/// <summary>
		/// Does nothing when no exported projects are stored. In automation, each stored project
		/// whose name equals the input's ProjectName is synced with force on and the result code is
		/// written back. Otherwise the user's string list selection decides which projects sync.
		/// The records are saved back at the end of both paths.
		/// </summary>
		public override int ToolSynchronizeBundle(CPAIProject PAIProject, List<CPAIExportTargetFile> files, bool bSilent)
        {
			ProjectDataStorage data = new ProjectDataStorage(PAIProject);
			List<LanguageCloudExportedProject> exported_projects = data.LoadProjectsFromPassolo();
			if(exported_projects.Count == 0)
				return PAIErrors.PAI_OK;

			// automation?
			string automation_data = GetAutomationInputData(PAIProject);
			if(automation_data != null) {
				LanguageCloudMain lc = GetLanguageCloud(false);
                var login_task = lc.EnsureLoggedIn(false);
                login_task.Wait();
                if(login_task.Result.IsError) {
					SetAutomationResult(PAIProject, (int)AutomationErrors.ERR_NOT_LOGGED_IN, Resources.ErrorNotLoggedIn);
					return PAIErrors.PAI_OK;
				}

				CloudExportAutomationData data_info = new CloudExportAutomationData(automation_data);
				string tempFolder = AddInComponent.AppTools.GetTempProjectFolder();
				bool found = false;
				foreach(LanguageCloudExportedProject exported_project in exported_projects) {
					if(exported_project.ProjectName.Equals(data_info.ProjectName)) {
						found = true;
						var sync_task = synchronize_project(lc, PAIProject, exported_project, tempFolder, true);
                        sync_task.Wait();
                        // A null result means the download or import failed; the loop stops at the
                        // first failure, and each success overwrites the result with ERR_OK.
                        if(sync_task.Result == null) {
							SetAutomationResult(PAIProject, (int)AutomationErrors.ERR_IMPORT_FAILED, Resources.ErrorImportFailed);
							break;
						} else {
							SetAutomationResult(PAIProject, (int)AutomationErrors.ERR_OK, "ok");
						}
					}
				}

				if(!found)
					SetAutomationResult(PAIProject, (int)AutomationErrors.ERR_PROJECT_NOT_FOUND, Resources.ErrorProjectNotFound);

			} else { // std dialog base synchronisation
				List<string> selected_string_lists = ExportHelper.GetSelectedStringLists(PAIProject);
				// A null list, meaning no selection is stored, passes on and selects every file;
				// an empty list, stored as "none", means nothing to sync.
				if(selected_string_lists != null && selected_string_lists.Count == 0)
					return PAIErrors.PAI_OK;

				var projects_to_sync = data.SelectProjects(selected_string_lists);
				if(projects_to_sync.Count == 0)
					return PAIErrors.PAI_OK;

				LanguageCloudMain lc = GetLanguageCloud();
				if(lc == null)
					return PAIErrors.PAI_OK;

				AddInComponent.AppTools.WriteLog(Resources.InfoSyncProjects, ATLogType.enmATLogSpecial1);
				string tempFolder = AddInComponent.AppTools.GetTempProjectFolder();

				foreach(LanguageCloudExportedProject exported_project in projects_to_sync) {
					// Syncing is forced, so completed projects are still imported, only when
					// exactly one string list is selected.
					bool force = (selected_string_lists != null && selected_string_lists.Count == 1);
					synchronize_project(lc, PAIProject, exported_project, tempFolder, force).Wait();
				}
			}

			data.SaveProjectsToPassolo();

			return PAIErrors.PAI_OK;
        }

        /// <summary>
        /// Builds a client on the add-in data folder and loads its config. With logIn true,
        /// EnsureLoggedIn(true) runs on a new STA thread that pumps its own WPF dispatcher, and the
        /// caller blocks on the TaskCompletionSource until the response arrives. A response with an
        /// error is logged and yields null, which callers treat as a quiet stop.
        /// </summary>
        private LanguageCloudMain GetLanguageCloud(bool logIn = true)
        {
            string appdataFolder = AddInComponent.AddIn.GetDataFolder();
            LanguageCloudMain lc = new LanguageCloudMain(appdataFolder);
			lc.LoadConfig();

			if(logIn) {
				var logInTask = new TaskCompletionSource<LCResponse<LCValidatedAcount>>();

				Thread staThread = new Thread(() =>
				{
					var dispatcher = Dispatcher.CurrentDispatcher;
					dispatcher.InvokeAsync(async () =>
					{
						var response = await lc.EnsureLoggedIn(true);
						logInTask.SetResult(response);
						dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
					});
					Dispatcher.Run();
				});

				staThread.SetApartmentState(ApartmentState.STA);
				staThread.Start();
				var result = logInTask.Task.Result;
				if(!string.IsNullOrEmpty(result.Error)) {
					AddInComponent.LogError(result.Error);
					return null;
				}
			}

			return lc;
        }

		/// <summary>
		/// Downloads the translated files first, then skips the import for a completed project
		/// unless forced. Each file is imported with the string list IDs chosen for it, found by
		/// matching the stored exported ID to the file's source file id; a file with no match gets
		/// an empty ID list. Returns null on a failed download or at the first failed import,
		/// leaving later files unimported.
		/// </summary>
		async Task<LanguageCloudExportedProject> synchronize_project(LanguageCloudMain languageCloud, CPAIProject project, LanguageCloudExportedProject exportedProject, string tempFolder, bool force)
		{
			AddInComponent.AppTools.WriteLog(string.Format(Resources.InfoSyncProject, exportedProject.ProjectName), ATLogType.enmATLogSpecial1);

			var downloaded_files = await languageCloud.DownloadProjectTranslatedFiles(exportedProject, tempFolder, force);

			if(exportedProject.IsCompleted && !force) {
				AddInComponent.AppTools.WriteLog(Resources.CompletedProjectSkip, ATLogType.enmATLogInformation);
				return exportedProject;
			}

			if(!exportedProject.IsCompleted) {
				AddInComponent.AppTools.WriteLog(string.Format(Resources.InfoProjectNotCompleted, exportedProject.ProjectName), ATLogType.enmATLogInformation);
			}

			if(downloaded_files == null)
				return null;

			// import
			List<ExportedFileSync> project_files = exportedProject.GetFiles();
			foreach(LanguageCloudMain.DownloadedTargetFile file in downloaded_files) {
				string stringListId = "";
				var fileinfo = project_files.Find(f => f.ExportedID == file.File.sourceFile.id);
				if(fileinfo != null) {
					stringListId = string.Join(",", fileinfo.SelectedStringListID);
                }

				if(project.Import("SDLXLIFF Export/Import", file.FullPath, ImportFlags.PA_IMPORT_FLAG_USE_PROVIDED_FILE, stringListId) != PAIErrors.PAI_OK) {
					AddInComponent.LogError(Resources.ErrorImportFailed);
					return null;
				}
			}

			if(exportedProject.IsCompleted) {
				AddInComponent.AppTools.WriteLog(string.Format(Resources.ProjectIsCompleted, exportedProject.ProjectName), ATLogType.enmATLogInformation);
			}

			return exportedProject;
		}

        #region --- Automation ---

		/// <summary>
		/// Treats a missing or empty property as not being an automation run by returning null.
		/// </summary>
		private string GetAutomationInputData(CPAIProject project)
		{
			string automation_data = project.GetProperty("Passolo_CloudExport_AutoData") as string;
			if(automation_data == null || automation_data == "") {
				return null;
			}

			return automation_data;
		}

		/// <summary>
		/// Overwrites the automation input property with the code, a space and the message; for
		/// example, code 4 with "failed" gives "4 failed".
		/// </summary>
		void SetAutomationResult(CPAIProject project, int err_code, string err_msg)
		{
			string res = err_code.ToString() + " " + err_msg;
			project.SetProperty("Passolo_CloudExport_AutoData", res);
		}
		#endregion

		#endregion
	}
}
