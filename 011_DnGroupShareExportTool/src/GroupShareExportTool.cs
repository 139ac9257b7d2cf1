/*
 * Registers one export target that publishes exported SDLXLIFF files to a GroupShare server, and
 * later pulls translated files back into the project. ToolHandleExport runs either a
 * non-interactive path driven by a project property or a two-dialog path. On success it records
 * the published project in the project's export info and saves the add-in settings.
 * ToolSynchronizeBundle walks those records, downloads each server project, reads the list IDs
 * stored in every downloaded SDLXLIFF file and imports matching files through project.Import. In
 * automation mode each outcome is written back into the same project property as an error code
 * followed by a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pass.AddIn.Framework;
using Pass.AddIn.Core;
using PassLib;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml;
using DnGroupShareExportTool.UI;
using Garletor.Community.GroupShareKit.Models.Response;

namespace DnGroupShareExportTool
{
    class GroupShareExportTool : Tools
    {
        /// <summary>
        /// Index 0 describes the single export-target tool this add-in offers; any other index
        /// returns 1 and leaves toolInfo untouched.
        /// </summary>
        public override uint GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo)
        {
            if (nIndex == 0)
            {
                toolInfo.Type = ToolTypes.ttExportTarget;
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// This function is called when an export target is selected by the user to create a project bundle. Export your data.
        /// </summary>
        /// <param name="format">Contains the corresponding Format returned by GetToolInfo if the requested part is 'info'</param>
        /// <param name="data">You must now fill the data using the AC_SetTargetData callback.</param>
        /// <returns>True if no error occured. On error return FALSE and log an error message.</returns>
        public override bool ToolGetExportTargetData(string format, CPAIExportTargetData data)
        {
            // Only the SDLXLIFF format is accepted; for any other format no target data is filled
            // and false is returned.
            if (format != "SDLXLIFF Export/Import")
                return false;

            // The target asks for one archive holding all languages, with the files combined into
            // a single multi-file set.
            data.Flags = ExpImpFlags.expimpSingleArchive | ExpImpFlags.expimpMultiLanguage;
            data.MultiFileMode = enmMultiFileMode.MultiFileModeCombined;
            data.TargetInfo = format;
            data.TargetName = "Drarovex GroupShare";
            return true;
        }

        /// <summary>
        /// The export target needs no standalone tool action, so this returns 0 without doing
        /// anything.
        /// </summary>
        public override uint ExecuteTool(int nIndex, CPAIApplicationTools apptools)
        {
            return 0;
        }

        /// <summary>
        /// This function is called when the user chooses a publish target to export a project bundle
        /// </summary>
        public override uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            // Points the settings profile at settings.dat in the add-in data folder, so the
            // saveSettings call further down writes to that file.
            PlProfile.SetProfileName(AddInComponent.AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.User);

            // The source language and the distinct target languages are read from the exported
            // files up front, because both paths below need them.
            GroupShareExportedFilesInfo files_info = GetExportedFilesInfo(files);
            // A non-empty GARLETOR_GroupShare_AutoData property switches to the non-interactive path.
            // The result is later written back into that same property, which replaces the input.
            string automation_data = GetAutomationInputData(project);
            ExportedProjectInfo exported = null;
            if (automation_data != null)
            {
                GroupShareExportAutomation data = new GroupShareExportAutomation(files, files_info, automation_data);

                // The export task is awaited synchronously with Wait, so this call blocks until
                // the upload finishes; a null result is reported as code -1.
                var session = new Session();
                var task = session.Export(data);
                task.Wait();
                AutomationExportResult export_result = task.Result;
                if (export_result != null)
                {
                    exported = export_result.Exported;
                    SetAutomationResult(project, (int)export_result.ErrorCode, export_result.ErrorMessage);
                }
                else
                {
                    SetAutomationResult(project, -1, GroupShareExportToolResources.ErrorCaption);
                }
            }
            else
            {
                // If the location dialog is not confirmed with OK, exported stays null and nothing
                // is recorded or logged.
                SelectLocationForm SelectForm = new SelectLocationForm();

                if (SelectForm.ShowDialog() == DialogResult.OK)
                {
                    Organization organization = SelectForm.SelectedLocation;
                    SelectForm.Dispose();

                    string serverUrl = SelectForm.SelectedServerAddress;
                    var projectDetails = new PublishToGroupShareForm(files, files_info, serverUrl, organization);
                    projectDetails.ShowDialog();

                    exported = projectDetails.ExportedProject;
                    projectDetails.Dispose();
                }
            }

            // Both paths meet here, and only a non-null exported project is recorded with its id,
            // name and server, persisted, and logged with its link.
            if (exported != null)
            {
                GroupShareExportInfo info = new GroupShareExportInfo(project);
                info.addExported(exported.ProjectId, exported.ProjectName, exported.ServerAddr);
                AddInComponent.GroupShareSettings.saveSettings();

                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.ProjectCreated, ATLogType.atltInfo);
                AddInComponent.AppTools.WriteLog(string.Format(GroupShareExportToolResources.ProjectLink, exported.ProjectUrl), ATLogType.atltLink);
            }

            // Always returns 0; failures are reported through the automation property or the log
            // instead.
            return 0;
        }

        /// <summary>
        /// Synchronize the bundle with the data in the publish target or settings, e.g. update the status. This function is called when the a user
        /// synchronizes a bundle or when the project is opened
        /// </summary>
        /// <param name="project">Project for which to perform the update</param>
        /// <param name="files">Path to the project files that have been imported</param>
        /// <param name="bSilent">if true, do not perform any user interactions, e.g. message boxes, etc.</param>
        /// <returns>Return 0 if no error has occured</returns>
        public override int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent)
        {
            // In automation mode only the first recorded export whose project name equals the one
            // in the automation data is synchronized.
            string automation_data = GetAutomationInputData(project);
            if (automation_data != null)
            {
                GroupShareExportAutomation data = new GroupShareExportAutomation(automation_data);

                GroupShareExportInfo exports = new GroupShareExportInfo(project);

                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoSyncProjects, ATLogType.atltWarnMsg);

                AutomationImportResult import_result = null;
                foreach (GroupShareExportInfoItem item in exports.Items)
                {
                    if (item.ProjectName == data.ProjectName)
                    {
                        AddInComponent.AppTools.WriteLog(string.Format(GroupShareExportToolResources.InfoSyncProject, item.ProjectName), ATLogType.atltWarnMsg);
                        // A null server and the automation data are passed, so synchronize_project
                        // connects with the credentials carried in the automation data and imports
                        // without a selection.
                        import_result = synchronize_project(project, item, null, data, null);
                        break;
                    }
                }

                // No recorded export with that name gives code 1 and a not-found message.
                if(import_result == null)
                {
                    SetAutomationResult(project, 1, GroupShareExportToolResources.ErrorGSProjectNotFound);
                }
                else
                {
                    SetAutomationResult(project, (int)import_result.ErrorCode, import_result.ErrorMessage);
                }

                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoSyncDone, ATLogType.atltWarnMsg);
            }
            else
            {
                // The interactive path does nothing when no servers are configured.
                if (AddInComponent.GroupShareSettings.ServerList != null)
                {
                    PlProfile.SetProfileName(AddInComponent.AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.User);

                    GroupShareExportInfo exports = new GroupShareExportInfo(project);
                    if (exports.Items.Count == 0)
                    {
                        return 0;
                    }

                    // A null selection means synchronize everything, while an empty list (property
                    // value "none") means synchronize nothing and return at once.
                    List<string> selected = GetSelectedStringLists(project);
                    if ((selected != null) && (selected.Count == 0))
                    {
                        return 0;
                    }

                    AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoSyncProjects, ATLogType.atltWarnMsg);

                    foreach (GroupShareExportInfoItem item in exports.Items)
                    {
                        if (export_item_is_selected(item, selected))
                        {
                            synchronize_project_from_ui(project, item, selected);
                        }
                    }

                    exports.UpdateRemovedItems();

                    AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoSyncDone, ATLogType.atltWarnMsg);
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns true for a null selection; otherwise true when any of the item's exported
        /// targets appears in the selection, e.g. targets ["4","9"] with selection ["9"] gives
        /// true.
        /// </summary>
        private bool export_item_is_selected(GroupShareExportInfoItem item, List<string> selected)
        {
            if(selected == null)
            {
                // no selected items => synchronize all of them
                return true;
            }

            foreach (string targets in item.ExportedTargets)
            {
                if (selected.Contains(targets))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Synchronizes one recorded export, logging instead of failing when its server is not
        /// configured. Completed projects are skipped unless exactly one list is selected.
        /// </summary>
        private void synchronize_project_from_ui(CPAIProject project, GroupShareExportInfoItem item, List<string> selected)
        {
            Server server = get_item_server(item);

            AddInComponent.AppTools.WriteLog(string.Format(GroupShareExportToolResources.InfoSyncProject, item.ProjectName), ATLogType.atltWarnMsg);
            if (server == null)
            {
                AddInComponent.AppTools.WriteLog(string.Format(GroupShareExportToolResources.ErrorServerNotFound, item.ServerAddress), ATLogType.atltError);
                return;
            }

            // For example a selection of ["12"] forces an import even for a completed project,
            // while ["12","13"] or no selection does not.
            bool to_import = (selected != null) && (selected.Count == 1);
            if (!item.IsCompleted || to_import)
            {
                AutomationImportResult result = synchronize_project(project, item, server, null, selected);
                if (result.ErrorCode != AutomationImportError.ImportOk)
                {
                    AddInComponent.AppTools.WriteLog(result.ErrorMessage, ATLogType.atltError);
                }
                // IsCompleted has just been refreshed by the synchronization, so this warns when
                // the project became or remained completed.
                if (item.IsCompleted)
                {
                    AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.GSProjectIsCompleted, ATLogType.atltWarning);
                }
            }
            else
            {
                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.GSCompletedProjectSkip, ATLogType.atltWarning);
            }
        }

        /// <summary>
        /// With a stored server address, returns the first configured server whose Address matches
        /// exactly. With an empty address, returns the first server whose ExportedProjects list
        /// contains the item's ProjectID. Returns null when none matches.
        /// </summary>
        private Server get_item_server(GroupShareExportInfoItem item)
        {
            foreach (Server srv in AddInComponent.GroupShareSettings.ServerList)
            {
                if (item.ServerAddress != "")
                {
                    if (srv.Address != item.ServerAddress)
                    {
                        continue;
                    }
                }
                else
                {
                    if(srv.ExportedProjects == null)
                    {
                        continue;
                    }
                    // Find yields null when no entry equals the ProjectID, which IsNullOrEmpty
                    // treats as "not on this server".
                    if(String.IsNullOrEmpty(srv.ExportedProjects.Find((itm) => 
                        {
                            return itm.Equals(item.ProjectID); 
                        })))
                    {
                        continue;
                    }
                }
                return srv;
            }
            return null;
        }

        /// <summary>
        /// Connects, downloads the project into the temp project folder, imports every SDLXLIFF
        /// file that carries list IDs, then refreshes the completion status. The first failing
        /// import stops the run, but files already imported stay imported. Any exception becomes
        /// ImportFailed.
        /// </summary>
        private AutomationImportResult synchronize_project(CPAIProject project, GroupShareExportInfoItem item, Server server, GroupShareExportAutomation exp, List<string> selected)
        {            
            AutomationImportResult import_result = new AutomationImportResult();

            try
            {
                Session session = new Session(server);

                if (server != null)
                {
                    session.connect().Wait();
                }
                else
                {
                    // Only the automation connection reports success as a bool; false ends the run
                    // with CannotConnectToServer.
                    var task = session.connect(exp);
                    task.Wait();
                    if (!task.Result)
                    {
                        return import_result.SetError(AutomationImportError.CannotConnectToServer, GroupShareExportToolResources.ServerStatusError);
                    }
                }

                var task1 = session.downloadProjectFiles(item.ProjectID, AddInComponent.AppTools.GetTempProjectFolder());
                task1.Wait();

                string error_msg = session.ErrorMessage;
                // Download failures are detected through the session's ErrorMessage rather than
                // the task result; any non-empty text aborts with DownloadError.
                if (error_msg != "")
                {
                    return import_result.SetError(AutomationImportError.DownloadError, error_msg);
                }

                foreach (string file in getFilesForSynchronization(task1.Result))
                {
                    string ListIDs = GetExportedFileListIDs(file);
                    // A file without list IDs is logged and skipped, and it does not stop the
                    // other files.
                    if (String.IsNullOrEmpty(ListIDs))
                    {
                        AddInComponent.AppTools.WriteLog(string.Format(GroupShareExportToolResources.ErrorNoID, file), ATLogType.atltError);
                        continue;
                    }
                    // A null result means the file holds none of the selected lists and is
                    // skipped; with no selection an empty ID string is passed to Import.
                    string ids = GetSelectedIDs(ListIDs, selected);
                    if (ids != null)
                    {
                        if (project.Import(
                                "SDLXLIFF Export/Import",
                                file,
                                ImportFlags.impfImmediateImport,
                                ids) != 0)
                        {
                            return import_result.SetError(AutomationImportError.ImportFailed, GroupShareExportToolResources.ImportError);
                        }
                    }
                }

                // Status is refreshed only after every file imported, so an early return leaves
                // IsCompleted unchanged.
                update_project_status(session, item);
            }
            catch(Exception)
            {
                return import_result.SetError(AutomationImportError.ImportFailed, GroupShareExportToolResources.ImportError);
            }

            return import_result.SetError(AutomationImportError.ImportOk, "");
        }

        /// <summary>
        /// Intersects a comma-separated ID list with the selection, keeping selection order. For
        /// example fileIDs "3,7,12" and selection ["7","12","2"] become ",3,7,12,", then ",7," and
        /// ",12," match and ",2," does not, giving "7,12". The commas around each ID stop "2" from
        /// matching inside "12". Returns "" for a null selection and null when nothing overlaps.
        /// </summary>
        private string GetSelectedIDs(string fileIDs, List<string> selectedIDs)
        {
            if(selectedIDs == null)
            {
                return "";
            }

            string ids = "";
            fileIDs = "," + fileIDs + ",";

            foreach (string id in selectedIDs)
            {
                if (fileIDs.IndexOf("," + id + ",") != -1)
                {
                    if (!String.IsNullOrEmpty(ids))
                    {
                        ids += ",";
                    }
                    ids += id;
                }
            }

            if (String.IsNullOrEmpty(ids))
            {
                return null;
            }

            return ids;
        }

        private void update_project_status(Session session, GroupShareExportInfoItem item)
        {
            var task2 = session.getProjectDetails(item.ProjectID);
            task2.Wait();

            ProjectDetails details = task2.Result;
            // A null details result counts as not completed; only a status value of 4 marks the
            // item completed.
            item.IsCompleted = (details != null) && (details.Status == 4);
        }

        /// <summary>
        /// Only files directly inside the immediate subfolders of the download folder are scanned,
        /// not the folder itself or deeper levels. The extension comparison is case-sensitive, so
        /// only ".sdlxliff" matches.
        /// </summary>
        private string[] getFilesForSynchronization(string projectFolderPath)
        {
            List<string> list = new List<string>();
            foreach (string nfldr in Directory.GetDirectories(projectFolderPath))
            {
                var files = Directory.GetFiles(nfldr).ToList();
                files.Remove("SourceFiles");

                foreach (string name in files)
                {
                    if (Path.GetExtension(name) == ".sdlxliff")
                    {
                        list.Add(name);
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Streams the file and, for each file-info element, walks its following value elements
        /// until one has key "passoloListID". That value is appended comma-separated, e.g. two file
        /// sections with IDs 3 and 7 give "3,7", and no such value gives "".
        /// </summary>
        private string GetExportedFileListIDs(string file_name)
        {
            string ids = "";
            using (XmlReader reader = XmlReader.Create(file_name))
            {
                reader.MoveToContent();
                while (reader.ReadToFollowing("file-info"))
                {
                    reader.Read();
                    while (reader.Name == "value")
                    {
                        XElement file_info = (XElement)XNode.ReadFrom(reader);
                        if (file_info.Attribute("key").Value == "passoloListID")
                        {
                            if (!String.IsNullOrEmpty(ids))
                            {
                                ids += ",";
                            }
                            ids += file_info.Value.ToString();
                            break;
                        }
                    }
                }
            }
            return ids;
        }

        private string GetAutomationInputData(CPAIProject project)
        {
            // A missing value and an empty string both return null, so callers treat either as "no
            // automation".
            string data = project.GetProperty("GARLETOR_GroupShare_AutoData") as string;
            if ((data == null) || (data == ""))
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// Overwrites the automation input with "code message", e.g. code 1 and message M become "1
        /// M".
        /// </summary>
        private void SetAutomationResult(CPAIProject project, int err_code, string err_msg)
        {
            string string_data = err_code.ToString() + " " + err_msg;
            project.SetProperty("GARLETOR_GroupShare_AutoData", string_data);            
        }

        /// <summary>
        /// Maps the selection property to null when missing or empty, to an empty list for "none",
        /// or to its comma-split parts, e.g. "3,7" becomes ["3","7"] with no trimming.
        /// </summary>
        private List<string> GetSelectedStringLists(CPAIProject project)
        {
            string select_data = project.GetProperty("GARLETOR_GroupShare_SelectedStrings") as string;
            if ((select_data == null) || (select_data == ""))
            {
                return null;
            }
            if(select_data.Equals("none"))
            {
                return new List<string>();
            }
            return select_data.Split(',').ToList();
        }

        /// <summary>
        /// Function from SDLXLIFF Export/Import Publish Target
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static GroupShareExportedFilesInfo GetExportedFilesInfo(List<CPAIExportTargetFile> files)
        {
            // Reads only the first file element of each document. CheckCharacters is off so
            // invalid XML characters do not stop loading. SrcLang is overwritten per file, so the
            // last file's source language wins. Target languages are added only once each.
            GroupShareExportedFilesInfo files_info = new GroupShareExportedFilesInfo();
            foreach (CPAIExportTargetFile et_file in files)
            {
                string Path = et_file.Path;

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.CheckCharacters = false;
                XDocument xmlDoc;

                using (XmlReader xmlReader = XmlReader.Create(Path, xmlReaderSettings))
                {
                    xmlDoc = XDocument.Load(xmlReader);
                }
                XNamespace m_namespace = xmlDoc.Root.GetDefaultNamespace();
                XElement xFile = xmlDoc.Element(m_namespace + "xliff").Element(m_namespace + "file");

                files_info.SrcLang = xFile.Attribute("source-language").Value;
                string lng = xFile.Attribute("target-language").Value;
                if (!files_info.TrgLang.Contains(lng))
                {
                    files_info.TrgLang.Add(lng);
                }
            }
            return files_info;
        }
    }
}
