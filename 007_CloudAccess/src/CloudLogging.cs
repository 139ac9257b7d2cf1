/*
 * Static logging hook: Log forwards a message to the instance assigned to Logger and drops it when
 * Logger is null.
 */
namespace CloudAccess {
    public class CloudLogging {
        public static string LoggingAppIdPrefix="";

        public static CloudLogging Logger { get; set; }

        public static void Log (string message) {
            Logger?.LogMessage(message);
        }

        public virtual void LogMessage(string message) {
        }
    }
}
