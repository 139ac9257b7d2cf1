/*
 * Carries one log entry's fields as strings plus a level. It can be filled in by hand or built
 * from an exception. When built from an exception, the file name and line number are taken from
 * the first stack-trace frame that shows a file, matching the line label of the installed UI
 * culture.
 */
using System;
using System.Globalization;

namespace PExceptionLogger
{
    public class PLoggerMessage
    {
        private string m_UserId = String.Empty;
        private string m_Source = String.Empty;
        private string m_FileName = String.Empty;
        private string m_MethodName = String.Empty;
        private string m_LineNo = String.Empty;
        private string m_Message = String.Empty;
        private string m_Description = String.Empty;
        /// <summary>
        /// Left unset, it defaults to Critical, the enum's zero value, so such a message goes to
        /// the Critical file.
        /// </summary>
        private eLogLevel m_Level;

        public PLoggerMessage() { }

        /// <summary>
        /// UserId and Description stay empty here. A null Source or Message becomes empty, and a
        /// missing TargetSite gives "Unavailable".
        /// </summary>
        public PLoggerMessage(Exception ex, eLogLevel level)
        {
            m_Source = ex.Source != null ? ex.Source : String.Empty;
            m_FileName = GetFileName(ex);
            m_LineNo = GetLineNumber(ex);
            m_Message = ex.Message != null ? ex.Message : String.Empty;
            m_Level = level;
            m_MethodName = ex.TargetSite != null ? ex.TargetSite.Name : "Unavailable";
        }

        public string UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        public string Source
        {
            get { return m_Source; }
            set { m_Source = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public string MethodName
        {
            get { return m_MethodName; }
            set { m_MethodName = value; }
        }

        public string LineNo
        {
            get { return m_LineNo; }
            set { m_LineNo = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public eLogLevel LogLevel
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        /// <summary>
        /// LCIDs 1031 and 1033 (German and US English) use their localized stack-trace labels.
        /// Every other culture uses "Line:".
        /// </summary>
        private static string GetDelimeter()
        {
            string delimeter = "Line:";
            switch (CultureInfo.InstalledUICulture.LCID)
            {
                case 1031:
                    delimeter = ":Zeile";
                    break;
                case 1033:
                    delimeter = ":line";
                    break;
                default:
                    break;
            }
            return delimeter;
        }

        private static string GetFileName(Exception error)
        {
            if (String.IsNullOrEmpty(error.StackTrace))
            {
                return String.Empty;
            }

            int index = error.StackTrace.IndexOf(GetDelimeter());
            if (index == -1)
            {
                return "Unavailable";
            }
            // Only backslashes are split on, so a path with forward slashes is returned whole from
            // the "at" onward.
            string[] parts = error.StackTrace.Substring(0, index).Split('\\');
            return parts[parts.Length - 1];
        }

        private static string GetLineNumber(Exception error)
        {
            if (String.IsNullOrEmpty(error.StackTrace))
            {
                return String.Empty;
            }

            // In the example trace, the space-separated tokens include "C:\src\A.cs:line" followed
            // by "42" plus CRLF. The token after the first one ending in the label is the number.
            string[] parts = error.StackTrace.Split(' ');
            int index = 0;
            foreach (string part in parts)
            {
                if (part.EndsWith(GetDelimeter()))
                {
                    break;
                }
                index++;
            }
            // No token ending in the label means no line number, which is returned as an empty
            // string.
            if (index == parts.Length)
            {
                return "";
            }
            string result = parts[index + 1];
            // Strips a trailing CRLF from the token, so "42" plus CRLF becomes "42".
            if (result.EndsWith(@"/r/n") || result.EndsWith("\r\n"))
            {
                result = result.Substring(0,result.Length - 2);
            }
            else if (result.EndsWith(@"./r/n") || result.EndsWith(".\r\n"))
            {
                result = result.Substring(0, result.Length - 3);
            }

            return result;
        }
    }
}
