/*
 * Routes messages to one background file handler per log level, each with its own file. The
 * constructor creates a "Log Files" subfolder under the given folder, or under the current
 * directory when none is given. It then sets the name, extension and period defaults and creates
 * handlers for Critical, Error, Warning and Info using paths from GetLogPath. The log method looks
 * up the handler for the message's level, and Shutdown signals every handler and clears the map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PExceptionLogger
{
    public class PFileLogger : PBaseLogger
    {
        /// <summary>
        /// Holds at most one handler per level. Levels without an entry, such as Debug and All by
        /// default, are dropped by log.
        /// </summary>
        private SortedDictionary<eLogLevel, PBaseEventHandler> m_LoggerDict;
        private eLogPeriod m_LogPeriod;
        private string m_LogBasePath;
        private string m_LogFileName;
        private string m_LogFileType;
        /// <summary>
        /// Cap in kilobytes passed to each handler, so 4096 means 4194304 bytes before trimming.
        /// </summary>
        private int m_LogMaxSize = 4096;

        public PFileLogger(string logFolder)
        {
            m_LoggerDict = new SortedDictionary< eLogLevel, PBaseEventHandler>();

            DirectoryInfo folder = null;
            if (String.IsNullOrEmpty(logFolder))
            {
                // The empty or null case falls back to the working directory, with trailing
                // backslashes removed.
                folder = new DirectoryInfo(Environment.CurrentDirectory.TrimEnd('\\'));
            }
            else
            {
                folder = new DirectoryInfo(logFolder);
            }

            // CreateSubdirectory returns the existing folder if it is already there, and
            // SetDefaultValue must run before InitFileLogger because the paths depend on its
            // fields.
            SetDefaultValue(folder.CreateSubdirectory("Log Files").FullName);
            InitFileLogger();
        }

        private void SetDefaultValue(string logFolder)
        {
            m_LogBasePath = logFolder;
            // Log file names start with the app domain's friendly name.
            m_LogFileName = System.AppDomain.CurrentDomain.FriendlyName;
            m_LogFileType = ".psltmlog";
            m_LogPeriod = eLogPeriod.Day;
        }

        /// <summary>
        /// File paths, including the date stamp, are fixed here when the handlers are created.
        /// Later changes to the properties only affect later GetLogPath calls.
        /// </summary>
        private void InitFileLogger()
        {
            AddSpecialLogger(eLogLevel.Critical, GetLogPath(eLogLevel.Critical));
            AddSpecialLogger(eLogLevel.Error, GetLogPath(eLogLevel.Error));
            AddSpecialLogger(eLogLevel.Warning, GetLogPath(eLogLevel.Warning));
            AddSpecialLogger(eLogLevel.Info, GetLogPath(eLogLevel.Info));
        }

        private void AddSpecialLogger(eLogLevel level, string filename)
        {
            AddSpecialLogger(level, new PFileEventHandler(filename, m_LogMaxSize));
        }

        /// <summary>
        /// The first handler registered for a level wins, and later duplicates are ignored.
        /// </summary>
        private void AddSpecialLogger(eLogLevel level, PBaseEventHandler handler)
        {
            if (!m_LoggerDict.ContainsKey(level))
            {
                m_LoggerDict.Add(level, handler);
            }
        }

        /// <summary>
        /// TryGetValue finds nothing after Shutdown or for unmapped levels, and in that case the
        /// message is dropped.
        /// </summary>
        public override void log(string userId, PLoggerMessage message)
        {
            PBaseEventHandler handler = null;
            if (m_LoggerDict.TryGetValue(message.LogLevel, out handler))
            {
                handler.log(userId, message);
            }
        }

        /// <summary>
        /// Each handler drains its queue on its own thread after this returns. Clearing the map
        /// makes later log calls do nothing.
        /// </summary>
        public override void Shutdown()
        {
            foreach (KeyValuePair<eLogLevel, PBaseEventHandler> kp in m_LoggerDict)
            {
                if (kp.Value != null)
                {
                    kp.Value.shutdown();
                }
            }
            m_LoggerDict.Clear();
        }

        /// <summary>
        /// The week rule comes from the en-US culture, while the first day of the week is forced to
        /// Monday.
        /// </summary>
        private string GetWeek()
        {
            var ci = new CultureInfo("en-US");
            var cal = ci.Calendar;
            var calWkRule = ci.DateTimeFormat.CalendarWeekRule;
            var firstDow = DayOfWeek.Monday;
            return cal.GetWeekOfYear(DateTime.Now, calWkRule, firstDow).ToString();
        }

        /// <summary>
        /// Builds base path, separator, name, level suffix, underscore, date stamp and extension.
        /// For example, Error with the Day period gives name_Err_ plus the eight-digit yyyyMMdd
        /// date plus .psltmlog.
        /// </summary>
        public string GetLogPath(eLogLevel loglevel)
        {
            string filename = m_LogFileName;
            switch (loglevel)
            {
                case eLogLevel.Critical:
                    filename += "_Cri";
                    break;
                case eLogLevel.Error:
                    filename += "_Err";
                    break;
                case eLogLevel.Warning:
                    filename += "_Warn";
                    break;
                case eLogLevel.Info:
                    filename += "_Info";
                    break;
                case eLogLevel.Debug:
                    filename += "_Debug";
                    break;
                case eLogLevel.All:
                    filename += "_All";
                    break;
            }

            // When the period is None the stamp stays empty, so the name ends in an underscore
            // before the extension.
            string filenameprefix = "";
            if (m_LogPeriod != eLogPeriod.None)
            {
                DateTime dt = DateTime.Now;
                switch (m_LogPeriod)
                {
                    case eLogPeriod.Day:
                        filenameprefix = dt.ToString("yyyyMMdd");
                        break;
                    case eLogPeriod.Week:
                        string weekofyear = GetWeek();
                        // The letters w, e and k and the week digits are not date specifiers, so
                        // they pass through as text and give the four-digit year, then "week" and
                        // the number.
                        filenameprefix = dt.ToString(@"yyyyweek" + weekofyear);
                        break;
                    case eLogPeriod.Month:
                        filenameprefix = dt.ToString(@"yyyyMM");
                        break;
                }
            }

            return m_LogBasePath + Path.DirectorySeparatorChar
                                  + filename + "_" + filenameprefix
                                  + m_LogFileType;
        }

        /// <summary>
        /// These setters change only the values GetLogPath uses. Handlers that already exist keep
        /// their files.
        /// </summary>
        public string LogBasePath
        {
            get { return m_LogBasePath; }
            set { m_LogBasePath = value; }
        }

        public string LogFileName
        {
            get { return m_LogFileName; }
            set { m_LogFileName = value; }
        }

        public string LogFileType
        {
            get { return m_LogFileType; }
            set { m_LogFileType = value; }
        }

        public eLogPeriod LogPeriod
        {
            get { return m_LogPeriod; }
            set { m_LogPeriod = value; }
        }
    }
}
