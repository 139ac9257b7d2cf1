/*
 * Holds the outcome of an automated export: the created project on success, or an error code and
 * message, with each non-Ok error written to the add-in log as it is set.
 */
using DnCloudExportTool.UI;
using Pass.AddIn.Core;

namespace DnCloudExportTool.Api
{
    // Used on automation.
    public class AutomationExportResult
    {
        public LCProject ExportedProject;
        public string ErrorMessage;
        public CloudAutomationErrorCode ErrorCode;

        public AutomationExportResult(CloudAutomationErrorCode err_code, string err_msg)
        {
            SetError(err_code, err_msg);
        }

        public AutomationExportResult(LCProject exported)
        {
            ExportedProject = exported;
            SetError(CloudAutomationErrorCode.Ok, "ok");
        }

        /// <summary>
        /// Returns this instance so a result can be built and re-flagged in one expression.
        /// </summary>
        public AutomationExportResult SetError(CloudAutomationErrorCode err_code, string err_msg)
        {
            if (err_code != CloudAutomationErrorCode.Ok)
            {
                AddInComponent.AppTools.WriteLog(err_msg, ATLogType.enmATLogError);
            }
            ErrorMessage = err_msg;
            ErrorCode = err_code;
            return this;
        }
    }
}
