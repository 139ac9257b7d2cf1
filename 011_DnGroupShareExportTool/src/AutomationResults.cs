namespace DnGroupShareExportTool
{
    /// <summary>Codes written as the first word of GARLETOR_GroupShare_AutoData after an automated export.</summary>
    public enum AutomationExportError
    {
        ExportOk = 0,
        CannotConnectToServer = 1,
        OrganizationNotFound = 2,
        TemplateNotFound = 3,
        EmptyProjectName = 4,
        PackageError = 5,
        CreateProjectError = 6,
        VerifyFailed = 7,
        VerifyTimeout = 8
    }

    public class AutomationExportResult
    {
        public AutomationExportError ErrorCode;
        public string ErrorMessage = "";
        public ExportedProjectInfo Exported;

        public AutomationExportResult SetError(AutomationExportError code, string message)
        {
            ErrorCode = code;
            ErrorMessage = message;
            return this;
        }
    }

    /// <summary>Codes written as the first word of GARLETOR_GroupShare_AutoData after an automated synchronization
    /// (1 is the project-not-found answer of the tool itself).</summary>
    public enum AutomationImportError
    {
        ImportOk = 0,
        CannotConnectToServer = 2,
        DownloadError = 3,
        ImportFailed = 4
    }

    public class AutomationImportResult
    {
        public AutomationImportError ErrorCode;
        public string ErrorMessage = "";

        public AutomationImportResult SetError(AutomationImportError code, string message)
        {
            ErrorCode = code;
            ErrorMessage = message;
            return this;
        }
    }
}
