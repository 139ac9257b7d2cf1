/*
 * Runs an unattended export to the cloud. The constructor parses the settings text, then Export
 * reads locations and templates through LanguageCloudMain, resolves the configured location path
 * and template name, and creates and starts a project from the exported files and reference files.
 * Lookup failures are thrown as ExportException with an error code, and Export turns that or any
 * other exception into an AutomationExportResult, so callers always get a result object back.
 * Export stores the LanguageCloudMain instance before any lookup, because ThrowLastError reads
 * that instance's last error.
 */
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    class CloudExportAutomation
    {
        // Data from Passolo automation
        List<ExportedSourceFile> ExportedFiles;
        /// <summary>
        /// Parsed once in the constructor; Export reads its project name, description, due date,
        /// location path, template name and reference files.
        /// </summary>
        CloudExportAutomationData Data;

        // Entry point
        LanguageCloudMain LanguageCloud;

        public CloudExportAutomation(
            List<ExportedSourceFile> exportedFiles, string exp_auto_data)
        {
            ExportedFiles = exportedFiles;
            Data = new CloudExportAutomationData(exp_auto_data);
        }

        // Main method to export the files
        internal async Task<AutomationExportResult> Export(LanguageCloudMain languageCloud)
        {
            LanguageCloud = languageCloud;
            try
            {
                // An empty name stops the export before any cloud request; the thrown
                // ExportException is caught below and becomes a CreateProjectFailed result with
                // the resource message.
                if (string.IsNullOrEmpty(Data.ProjectName))
                {
                    ThrowError(CloudAutomationErrorCode.CreateProjectFailed,
                        Resources.ErrorEmptyProjectName);
                }

                var accounts = await languageCloud.GetAccounts();
                SetAccount(accounts, Data.Account);

                var locations = await LanguageCloud.GetLocations();
                var location = FindLocation(locations, Data.Location);

                var templates = await LanguageCloud.GetTemplates(location);
                var template = FindTemplate(templates, Data.Template);

                // startProject is true here, so CreateProject also starts the project and counts
                // one extra progress step for it.
                var lcProject = new LCProjectCreate
                {
                    name = Data.ProjectName,
                    description = Data.Description,
                    dueBy = Data.DueDate,
                    projectTemplate = new LCSimpleProjectTemplate(template),
                    languageDirections = ExportHelper.GetLanguageDirections(ExportedFiles),
                    location = location.id,
                    referenceFiles = Data.ReferenceFiles,
                    startProject = true,
                };

                // With a null tick handler the progress object only counts steps; nothing is
                // notified while this export runs.
                var progress = new UI.SimpleProgress(null);
                var exported = await LanguageCloud.CreateProject(lcProject, ExportedFiles, progress);
                // CreateProject returns null at its first failed request and leaves the reason in
                // the last error, which becomes the message of the failed result.
                if (exported != null)
                {
                    return new AutomationExportResult(exported);
                }
                else
                {
                    return new AutomationExportResult(
                        CloudAutomationErrorCode.CreateProjectFailed, LanguageCloud.GetLastError());
                }

            }
            catch (ExportException ex)
            {
                // The message here is already resolved: either the text given when thrown (for
                // example the service's last error) or the resource text for the code.
                return new AutomationExportResult(ex.ErrCode, ex.Message);
            }
            catch (Exception ex)
            {
                // Anything else, for example a file read failure during upload, is reported as
                // UnkownError with the exception's own message.
                return new AutomationExportResult(
                    CloudAutomationErrorCode.UnkownError, ex.Message);
            }
        }

        void SetAccount(List<CloudAccess.LCAccount> accounts, string account)
        {
        }

        LCProjectTemplate FindTemplate(
            List<LCProjectTemplate> templates, string templateName)
        {
            // A null list means the template request failed, so the message comes from the
            // service's last error instead of the generic InvalidTemplate text.
            if (templates == null)
            {
                ThrowLastError(CloudAutomationErrorCode.InvalidTemplate);
            }
            // Exact, case-sensitive name match; when several templates share the name, the first
            // in the list is used.
            var template = templates.Find(item => item.name.Equals(templateName));
            if (template == null)
            {
                ThrowError(CloudAutomationErrorCode.InvalidTemplate);
            }
            return template;
        }

        LCLocation FindLocation(List<LCLocation> locations, string path)
        {
            if (locations == null)
            {
                ThrowLastError(CloudAutomationErrorCode.InvalidLocation);
            }
            // The location is a slash-separated path matched one level at a time. For
            // "Root/Sales/EU" the first segment must be the folder with no parent, which
            // GetFolders names Root. Then Sales must have that exact Root object as parent, and EU
            // must have Sales as parent. Parents are compared by reference, which works because
            // GetFolders links each folder to the parent object from the same list.
            var paths = path.Split('/');
            LCLocation location = null;
            for (int i = 0; i < paths.Length; ++i)
            {
                location = locations.Find(loc => (loc.location == location) && (loc.name == paths[i]));
                if (location == null)
                {
                    // A segment without a match leaves location null, so the whole path is
                    // reported as InvalidLocation.
                    break;
                }
            }

            if (location == null)
            {
                ThrowError(CloudAutomationErrorCode.InvalidLocation);
            }
            return location;
        }

        void ThrowLastError(CloudAutomationErrorCode code)
        {
            string message = LanguageCloud.GetLastError();
            ThrowError(code, message);
        }

        /// <summary>
        /// Always throws; a null message lets ExportException pick the default text for the code.
        /// </summary>
        void ThrowError(CloudAutomationErrorCode code, string message = null)
        {
            throw new ExportException(code, message);
        }

        class ExportException : Exception
        {
            public CloudAutomationErrorCode ErrCode;

            public ExportException(CloudAutomationErrorCode errCode, string message)
                : base(GetMessage(errCode, message))
            {
                ErrCode = errCode;
            }

            /// <summary>
            /// A non-empty message is kept as is; otherwise the three known codes get their
            /// resource text and any other code an empty string.
            /// </summary>
            static string GetMessage(CloudAutomationErrorCode errCode, string message)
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
