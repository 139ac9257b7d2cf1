/*
 * Holds the outcome of an automated export: either the created project with code Ok and message
 * "ok", or an error code with its message. SetError is the single place both fields are set, and
 * every non-Ok code passed through it is also written to the add-in log as an error.
 */
using Pass.AddIn.Core;
namespace DnCloudExportTool.Api
{
    public class AutomationExportResult
    {
        public LCProject ExportedProject;
        public string ErrorMessage;
        public CloudAutomationErrorCode ErrorCode;

        // Constructor for negative result
        public AutomationExportResult(CloudAutomationErrorCode err_code, string err_msg)
        {
            SetError(err_code, err_msg);
        }

        // Constructor for positive results
        public AutomationExportResult(LCProject exported)
        {
            ExportedProject = exported;
            SetError(CloudAutomationErrorCode.Ok, "ok");
        }

        /// <summary>
        /// Returns this, so a caller can set a new error and hand back the same result in one
        /// expression.
        /// </summary>
        public AutomationExportResult SetError(CloudAutomationErrorCode err_code, string err_msg)
        {
            if (err_code != CloudAutomationErrorCode.Ok)
            {
                AddInComponent.AppTools.WriteLog(err_msg, ATLogType.Error);
            }
            ErrorMessage = err_msg;
            ErrorCode = err_code;
            return this;
        }
    }
}
