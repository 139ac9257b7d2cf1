/*
 * Logging helpers. Each passes its message to StaticApplicationTools.WriteLog with an error,
 * message or warning log type. StaticApplicationTools comes from the static import of
 * AddInComponent.
 */
using Pass.AddIn.Core;

using static BelviVel.Components.AddInComponent;

namespace BelviVel
{
    internal static class Tools
    {
        internal static void WriteErrorLog(string errorMessage)
        {
            StaticApplicationTools.WriteLog(errorMessage, ATLogType.ATLT_ERROR);
        }

        internal static void WriteMessageLog(string infoMessage)
        {
            StaticApplicationTools.WriteLog(infoMessage, ATLogType.ATLT_MESSAGE);
        }

        internal static void WriteWarningLog(string warningMessage)
        {
            StaticApplicationTools.WriteLog(warningMessage, ATLogType.ATLT_WARNING);
        }
    }
}
