/*
 * Process-wide entry point that holds at most one backend logger. A backend exists only after
 * InitFileLogger. LogMessage forwards to it, or drops the message when there is none. Shutdown
 * stops the backend and forgets it, so it can be initialized again.
 */
using System;

namespace PExceptionLogger
{
    public sealed class PLogger{
        private static PLogger m_Instance = null;
        private PBaseLogger m_Logger = null;
        private static object syncLock = new object();
        
        private PLogger(){}
        /// <summary>
        /// Double-checked locking: the unlocked check skips the lock once the instance exists, and
        /// the second check inside the lock stops two threads from each creating one.
        /// </summary>
        public static PLogger Singleton()
        {
            if (m_Instance == null) 
            {
                lock (syncLock) 
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new PLogger();
                    }
                }
            }

            return m_Instance;
        }

        /// <summary>
        /// Only the first call creates a backend, and the folder from later calls is ignored until
        /// Shutdown.
        /// </summary>
        public void InitFileLogger(string logFolder)
        {
            if (m_Logger == null)
            {
                m_Logger = new PFileLogger(logFolder);
            }
        }

        public void LogMessage(String userId, PLoggerMessage message)
        {
            if (m_Logger != null)
            {
                m_Logger.log(userId, message);
            }
        }

        public void Shutdown()
        {
            if (m_Logger != null)
            {
                m_Logger.Shutdown();
            }
            m_Logger = null;
        }
    }
}
