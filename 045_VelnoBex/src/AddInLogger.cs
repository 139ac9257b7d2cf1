using System;
using Pass.AddIn.Core;
using PExceptionLogger;

namespace VelnoBex
{
    /// <summary>
    /// A singleton class to handle logging via logger modules.
    /// </summary>
    /// <remarks>
    /// This class provides the singleton implementation to handle logging via 
    /// PExceptionLogger loggers.
    /// Currently only file logging is enabled.
    /// </remarks>
    public sealed class AddinLogger
    {
        /// <summary>
        /// Created lazily by Singleton(); never reset, so the same instance lives for the whole
        /// add-in lifetime.
        /// </summary>
        private static AddinLogger _instance = null;
        private static readonly object syncLock = new object();
        /// <summary>
        /// Stays null until InitFileLogger runs and again after Shutdown; every logging method
        /// checks for null, so messages sent outside that window are dropped silently.
        /// </summary>
        private PBaseLogger _logger = null;

        private AddinLogger()
        {
        }

        /// <summary>
        /// Singleton logger instance.
        /// </summary>
        public static AddinLogger Singleton()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both saw null from each creating one.
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new AddinLogger();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Initializes a file logger. Must be called prior to first logging to 
        /// enable file logging.
        /// </summary>
        public void InitFileLogger(string logFolder)
        {
            // A second call is ignored, so the first log folder passed in wins for the rest of the
            // session.
            if (_logger == null)
            {
                _logger = new PFileLogger(logFolder);
            }
        }

        // Converts PExceptionLogger.eLogLevel to Pass.AddIn.Core.ATLogType.
        private ATLogType ConvertLogLevel(eLogLevel level)
        {
            // eFatal and any unknown level both map to ATMessage, while eDebug and eInfo share
            // ATEventLog.
            switch (level)
            {
                case eLogLevel.eDebug:
                case eLogLevel.eInfo:
                    return ATLogType.ATEventLog;
                case eLogLevel.eError:
                    return ATLogType.ATErrLog;
                case eLogLevel.eFatal:
                    return ATLogType.ATMessage;
                default:
                    return ATLogType.ATMessage;
            }
        }

        /// <summary>
        /// Logs a Exception message.
        /// </summary>
        /// <remarks>
        /// Executes all active logging modules to log the incoming message.
        /// </remarks>
        public void LogMessage(string userId, PLoggerMessage message)
        {
            // file logging
            if (_logger != null)
            {
                _logger.log(userId, message);
            }
        }

        /// <summary>
        /// Logs a regular system exception message.
        /// </summary>
        public void LogMessage(string userId, Exception exception, eLogLevel level)
        {
            if(_logger != null)
            {
                PLoggerMessage message = new PLoggerMessage(exception, level);
                _logger.log(userId, message);
            }          
        }

        /// <summary>
        /// Shutdowns the logger module before the addin exits.
        /// </summary>
        public void Shutdown()
        {
            // Shutdown may run before InitFileLogger or run twice; the null check makes both cases
            // a no-op.
            if(_logger != null)
            {
                _logger.Shutdown();
            }
            // shutdown done, logger can be deleted
            _logger = null;
        }
    }
}
