/*
 * Routes error, tool-message and warning text to AppTools.WriteLog, each with its own ATLogType.
 * It also declares an exception type for failed file checks.
 */
using static PeldeZo.Components.AddInComponent;
using Pass.AddIn.Core;
using System;

namespace PeldeZo
{
    internal static class Tools
    {
        public static void WriteErrorLog(string errorMessage)
        {
            AppTools.WriteLog(errorMessage, ATLogType.Error);
        }

        public static void WriteMessageLog(string infoMessage)
        {
            AppTools.WriteLog(infoMessage, ATLogType.ToolMessage);
        }

        public static void WriteWarningLog(string warningMessage)
        {
            AppTools.WriteLog(warningMessage, ATLogType.Warning);
        }
    }

    /// <summary>
    /// Carries no message or inner exception; its type alone marks the failure.
    /// </summary>
    public class FileCheckFailedException : Exception
    {
        public FileCheckFailedException() : base()
        {

        }
    }

}
