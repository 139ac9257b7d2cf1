using System;
using Microsoft.Extensions.Logging;
using System.IO;

namespace Garletor.Passolo.Licensing
{
    /// <summary>
    /// Poor mans simple file based logger.
    /// </summary>
    class LicenseLogger : ILogger
    {
        /// <summary>
        /// Nothing reads this flag, so it has no effect on whether lines are written.
        /// </summary>
        const bool Enabled = true;
        /// <summary>
        /// The verbatim string keeps both backslashes, giving c:\\test-passolo\\passolo.txt.
        /// </summary>
        const string LogFile = @"c:\\test-passolo\\passolo.txt";


        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        /// <summary>
        /// This always returns false. Log still writes its message anyway, because Log never
        /// consults IsEnabled.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return false;
        }

        /// <summary>
        /// Bridge static method to logmessage
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            string exceptionMsg = GetExceptionMessage(exception);
            // The formatter is ignored, and state is written using its ToString.
            LogMessage($"{logLevel} {state} {exceptionMsg}");

        }

        /// <summary>
        /// This returns an empty string for null. Otherwise it walks the whole InnerException chain
        /// and appends each message and stack trace, but names only the outermost exception's type.
        /// </summary>
        public static string GetExceptionMessage(Exception ex)
        {
            if (ex == null) return string.Empty;
            string Message = ex.GetType().FullName + ": ";
            while (ex != null)
            {
                Message += ex.Message;
                Message += Environment.NewLine + "\t" + ex.StackTrace?.ToString();
                ex = ex.InnerException;
            }
            return Message;
        }

        /// <summary>
        /// Write Message to LogFile. Internally used
        /// </summary>
        /// <param name="msg"></param>
        private static void LogMessage(string msg)
        {
            // Logging failures, such as a missing directory or a denied write, are swallowed so
            // that they never break a licensing call.
            try
            {
                using (StreamWriter sw = File.AppendText(LogFile))
                {
                    sw.WriteLine(msg);
                }
            }
            catch { }

        }

        /// <summary>
        /// Log a simple user custom Message to Log
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(string msg)
        {
            LogMessage($"- {msg}");
        }
    }
}
