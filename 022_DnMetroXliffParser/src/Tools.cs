/*
 * Shared helpers that write through the host tools set at initialization.
 */
namespace DnMetroXliffParser
{
    internal static class Tools
    {
        public static void WriteWarningLog(string warningMessage)
        {
            AddInComponent.AppTools.WriteLog(warningMessage, Pass.AddIn.Core.ATLogType.atWarning);
        }
    }
}
