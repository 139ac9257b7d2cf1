using DnCloudExportTool.Api;

namespace DnCloudExportTool
{
    /// <summary>
    /// Codes written by the tool into the automation property; the same values as the export
    /// results' CloudAutomationErrorCode.
    /// </summary>
    enum AutomationErrors
    {
        ERR_OK = CloudAutomationErrorCode.Ok,
        ERR_EXCEPTION = CloudAutomationErrorCode.UnkownError,
        ERR_NOT_LOGGED_IN = CloudAutomationErrorCode.NotLoggedIn,
        ERR_PROJECT_NOT_FOUND = CloudAutomationErrorCode.ProjectNotFound,
        ERR_IMPORT_FAILED = CloudAutomationErrorCode.ImportFailed,
    }
}
