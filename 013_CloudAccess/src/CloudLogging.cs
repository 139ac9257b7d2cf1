/*
 * Routes log messages through a static, replaceable CloudLogging instance; when no Logger is set,
 * Log drops messages, and the base LogMessage does nothing.
 */
using System;

namespace CloudAccess
{
    public class CloudLogging
    {
		public static string LoggingAppIdPrefix = "";
		public static CloudLogging Logger { get;  set; }

        public static void Log(String message)
        {
            if (Logger != null)
                Logger.LogMessage(message);
        }

        public virtual void LogMessage(String message)
        {
        }
	}
}
