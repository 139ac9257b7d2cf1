/*
 * Abstract contract for a logger backend: take one user's message and shut down.
 */
using System;

namespace PExceptionLogger
{
    public abstract class PBaseLogger
    {
        public abstract void log(String userId, PLoggerMessage message);
        public abstract void Shutdown();
    }
}
