/*
 * Writes text log entries to a single file held in static state. Enable(string) takes effect only
 * on its first call and removes an oversized file, while Enable(IDotNetLog) copies the enabled
 * state from another log instance. Info, Check, Error and Fail build a message, optionally with
 * caller location and stack, and append it. A failed write turns logging off until it is enabled
 * again, and BeginCatchUnhandledErrors routes unhandled UI-thread and domain exceptions into Fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common
{
    public class DotNetLog : IDotNetLog
	{
		public static IDotNetLog Instance { get; internal set; } = new DotNetLog();

		private static bool Enabled = false;
		private static string LogFile;

		public bool IsEnabled()
		{
			return Enabled;
		}

		public string GetLogFile()
		{
			return LogFile;
		}
		private static bool Initialized = false;

		/// <summary>
		/// Only the first call has effect, even one with no file. The size check runs before the
		/// first write, so a file over 4 MB is deleted and the version line starts a fresh file.
		/// </summary>
		public static void Enable(string logFile = null)
		{
			if (Initialized)
				return;
			Initialized = true;
			if (!string.IsNullOrEmpty(logFile))
			{
				EnableLog(logFile);

				try
				{
					// Delete the log file when it has more than 4MB
					FileInfo fi = new FileInfo(logFile);
					if (fi.Length > 4 * 1024 * 1024)
					{
						File.Delete(logFile);
					}
				}
				catch
				{
				}
				if (true)
				{
					string ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
					Log("Elnemex " + ver);
				}
			}
		}

		public static void Enable(IDotNetLog log)
		{
			if (log.IsEnabled())
			{
				// A file already set here takes precedence over the other instance's file.
				EnableLog(LogFile ?? log.GetLogFile());
			}
		}

		static void EnableLog(string logFile)
		{
			Enabled = true;
			LogFile = logFile;
		}

		static void Log(string text)
		{
			try
			{
				// The file is opened, appended to and closed for every entry.
				using (StreamWriter w = File.AppendText(LogFile))
				{
					w.WriteLine(text);
				}
			}
			catch
			{
				Enabled = false;
			}
		}

		public static void Info(string text, string ex = "")
		{
			if (Enabled)
				LogMessage("", text + " " + ex, "", true);
		}

		public static void Check(string text)
		{
			if (Enabled)
				LogMessage("CHECK", text, "", true);
		}

		public static void Error(string text, bool addCallStack = true)
		{
			if (Enabled)
				LogMessage("ERROR", text, "", addCallStack);
		}

		public static void AddError(Exception ex, IDotNetErrors errors)
		{
			var info = GetExceptionMessage(ex);
			errors.AddError(info);
		}

		public static void Fail(Exception ex, string info = "")
		{
			if (Enabled)
			{
				LogMessage("FAIL", GetExceptionMessage(ex), info, true);
			}
		}

		static void LogMessage(string level, string msg, string info = "", bool addCallStack = true)
		{
			// With a level and addCallStack, the entry gets the frame two levels up, which is the
			// caller of the public logging method, plus the trimmed stack. Info passes no level,
			// so it never gets a stack.
			if (!String.IsNullOrEmpty(level) && addCallStack)
			{
				StackFrame frame = new StackFrame(2, true);
				var loc = $"{frame.GetFileName()}[{frame.GetFileLineNumber()}]: {frame.GetMethod()?.Name}()";
				msg += Environment.NewLine + loc;
				msg += Environment.NewLine + "   ---";
				msg += Environment.NewLine + TrimStackTrace(Environment.StackTrace);
			}

			if (!string.IsNullOrEmpty(info))
			{
				msg = info + " " + msg;
			}

			string text = string.IsNullOrEmpty(level) ? msg : string.Format("{0}: {1}", level, msg);
			// Entries longer than two lines are wrapped in braces to mark where they begin and
			// end.
			if (text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).Length > 2)
			{
				text = "{ " + text + "}";
			}
			Log(text);
		}

		/// <summary>
		/// Chains each inner exception after its outer one as type name, message and stack trace.
		/// </summary>
		public static string GetExceptionMessage(Exception ex)
		{
			string msg = String.Empty;
			while (ex != null)
			{
				if (!String.IsNullOrEmpty(msg))
				{
					msg += Environment.NewLine + " ";
				}
				msg += ex.GetType().FullName + ": ";
				msg += ex.Message;
				msg += Environment.NewLine + "\t" + ex.StackTrace?.ToString();
				ex = ex.InnerException;
			}
			return msg;
		}

		static string TrimStackTrace(string stack)
		{
			// Keeps only the lines after the last line that mentions .DotNetLog., which drops the
			// logger's own frames from the trace.
			if (stack.IndexOf(".DotNetLog.") == -1)
				return stack;
			var split = stack.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var line in split)
			{
				if (line.IndexOf(".DotNetLog.") == -1)
				{
					stack += line + Environment.NewLine;
				}
				else
				{
					stack = "";
				}
			}
			return stack;
		}
		internal static void BeginCatchUnhandledErrors()
		{
			// Removing each handler before adding it keeps repeated calls from registering it
			// twice.
			var handlerForm = new ThreadExceptionEventHandler(FormUIThreadException);
			Application.ThreadException -= handlerForm;
			Application.ThreadException += handlerForm;

            var handlerDomain = new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);
			AppDomain.CurrentDomain.UnhandledException -= handlerDomain;
			AppDomain.CurrentDomain.UnhandledException += handlerDomain;
        }
        private static void FormUIThreadException(object sender, ThreadExceptionEventArgs t)
		{
			Fail(t.Exception, "Form UI thread unhandled exception");
		}

		private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Fail((Exception)e.ExceptionObject, "Domain unhandled exception");
        }
    }
}
