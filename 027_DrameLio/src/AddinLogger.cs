/*
 * Holds one process-wide file logger: AddInComponent starts it with its data folder in Initialize
 * and stops it in Exit, and any message sent outside that span is dropped.
 */
using System;
using Pass.AddIn.Core;
using PExceptionLogger;

namespace DrameLio
{
    public sealed class AddinLogger
    {

        private static AddinLogger _Instance = null;
        private static Object syncLock = new Object();

        PBaseLogger _Logger = null;

        AddinLogger() { }

        public static AddinLogger Singleton()
        {
            // Null is checked before and again inside the lock, so only the first of several
            // concurrent callers creates the instance.
            if (_Instance == null)
            {
                lock (syncLock)
                {
                    if (_Instance == null)
                        _Instance = new AddinLogger();
                }
            }
            return _Instance;
        }

        public void InitFileLogger(string logFolder)
        {
            // A second call is ignored, even with another folder, until Shutdown clears the
            // logger.
            if( _Logger == null )
                _Logger = new PFileLogger(logFolder);
        }

        public void LogMessage(string userId, PLoggerMessage message)
        {
           if (_Logger != null)
              _Logger.log(userId, message);
        }

        public void LogMessage(string userId, Exception exception, eLogLevel level)
        {
            if (_Logger != null)
            {
                PLoggerMessage mssg = new PLoggerMessage(exception, level);
                _Logger.log(userId, mssg);
            }
        }

        public void Shutdown()
        {
            if( _Logger != null )
                _Logger.Shutdown();
            // Clearing the field lets a later InitFileLogger start a fresh logger.
            _Logger = null;
        }
    }
}
