/*
 * Runs an unattended export: settings parsed from a key=value string drive lookups on the cloud
 * service, then a project is created and started with the exported files. Export fetches accounts,
 * resolves the location path, finds the named template inside that location, and hands the
 * assembled definition to LanguageCloudMain.CreateProject. Failed checks are raised as a private
 * ExportException carrying an error code. The catch blocks turn it, or any other exception, into
 * an AutomationExportResult, so callers get a result object rather than an exception.
 */
using CloudAccess;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    class CloudExportAutomation
    {
        private List<ExportedSourceFile> ExportedFiles;
        private CloudExportAutomationData Data;
        private LanguageCloudMain LanguageCloud;

        public CloudExportAutomation(List<ExportedSourceFile> exportedFiles, string exp_auto_data)
        {
            ExportedFiles = exportedFiles;
            Data = new CloudExportAutomationData(exp_auto_data);
        }

        /// <summary>
        /// The service instance is stored in a field before any lookup so ThrowLastError can read
        /// the service's last error message.
        /// </summary>
        internal async Task<AutomationExportResult> Export(LanguageCloudMain languageCloud)
        {
            LanguageCloud = languageCloud;

            try
            {
                // Checked before any network call, so a missing project_name fails fast with
                // CreateProjectFailed.
                if (string.IsNullOrEmpty(Data.ProjectName))
                {
                    ThrowError(CloudAutomationErrorCode.CreateProjectFailed, Resources.ErrorEmptyProjectName);
                }

                List<LCAccount> accounts = await languageCloud.GetAccounts();
                SetAccount(accounts, Data.Account);

                List<LCLocation> locations = await LanguageCloud.GetLocations();
                LCLocation location = FindLocation(locations, Data.Location);

                List<LCProjectTemplate> templates = await LanguageCloud.GetTemplates(location);
                LCProjectTemplate template = FindTemplate(templates, Data.Template);

                // Language directions come from the exported files, and startProject is true, so
                // CreateProject also uploads the files and starts the project.
                LCProjectCreate projectDef = new LCProjectCreate
                {
                    name = Data.ProjectName,
                    description = Data.Description,
                    dueBy = Data.DueDate,
                    projectTemplate = new LCSimpleProjectTemplate(template),
                    languageDirections = ExportHelper.GetLanguageDirections(ExportedFiles),
                    location = location.id,
                    referenceFiles = Data.ReferenceFiles,
                    startProject = true
                };

                UI.SimpleProgress progress = new UI.SimpleProgress(null);
                LCProject project = await LanguageCloud.CreateProject(projectDef, ExportedFiles, progress);
                if (project != null)
                {
                    return new AutomationExportResult(project);
                }
                // A null project means the create step or a source upload failed; the message is
                // whatever the service recorded last.
                return new AutomationExportResult(CloudAutomationErrorCode.CreateProjectFailed, LanguageCloud.GetLastError());
            }
            catch (ExportException e)
            {
                return new AutomationExportResult(e.ErrCode, e.Message);
            }
            catch (Exception e)
            {
                // Any other exception, including parse or null errors, ends as UnkownError with
                // the exception message.
                return new AutomationExportResult(CloudAutomationErrorCode.UnkownError, e.Message);
            }
        }

        private void SetAccount(List<LCAccount> accounts, string account)
        {
        }

        private LCProjectTemplate FindTemplate(List<LCProjectTemplate> templates, string templateName)
        {
            if (templates == null)
            {
                ThrowLastError(CloudAutomationErrorCode.InvalidTemplate);
            }

            // Template names match exactly and case-sensitively; the first match wins.
            LCProjectTemplate template = templates.Find(item => item.name.Equals(templateName));
            if (template == null)
            {
                ThrowError(CloudAutomationErrorCode.InvalidTemplate);
            }
            return template;
        }

        /// <summary>
        /// Resolves a slash-separated path one segment at a time, each segment matched by name
        /// among the children of the location found for the previous segment. For "Root/Team", the
        /// first pass finds a location with no parent named Root, and the second finds its child
        /// named Team.
        /// </summary>
        private LCLocation FindLocation(List<LCLocation> locations, string path)
        {
            if (locations == null)
            {
                ThrowLastError(CloudAutomationErrorCode.InvalidLocation);
            }

            string[] paths = path.Split('/');
            LCLocation location = null;
            for (int i = 0; i < paths.Length; ++i)
            {
                // The lambda runs inside Find before the assignment, so it compares against the
                // previous segment's location, which is null on the first pass.
                location = locations.Find(loc => loc.location == location && loc.name == paths[i]);
                if (location == null)
                {
                    break;
                }
            }

            if (location == null)
            {
                ThrowError(CloudAutomationErrorCode.InvalidLocation);
            }
            return location;
        }

        private void ThrowLastError(CloudAutomationErrorCode code)
        {
            string lastError = LanguageCloud.GetLastError();
            ThrowError(code, lastError);
        }

        private void ThrowError(CloudAutomationErrorCode code, string message = null)
        {
            throw new ExportException(code, message);
        }

        private class ExportException : Exception
        {
            public CloudAutomationErrorCode ErrCode;

            public ExportException(CloudAutomationErrorCode errCode, string message) : base(GetMessage(errCode, message))
            {
                ErrCode = errCode;
            }

            /// <summary>
            /// An explicit message wins; otherwise a per-code resource text is used, and an empty
            /// string for codes without one.
            /// </summary>
            private static string GetMessage(CloudAutomationErrorCode errCode, string message)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }

                switch (errCode)
                {
                    case CloudAutomationErrorCode.CreateProjectFailed:
                        return Resources.ErrorCreateProject;
                    case CloudAutomationErrorCode.InvalidLocation:
                        return Resources.ErrorInvalidLocation;
                    case CloudAutomationErrorCode.InvalidTemplate:
                        return Resources.ErrorInvalidTemplate;
                    default:
                        return "";
                }
            }
        }
    }
}
