/*
 * Enumerations for log levels, log-file periods, logger kinds and quota units. Levels run from
 * Critical at 0 to All, and the period chooses the date stamp in log file names.
 */
namespace PExceptionLogger
{
    public enum eLogLevel
    {
        Critical,
        Error,
        Warning,
        Info,
        Debug,
        All,
        // Spellings the callers in other parts use.
        eFatal = Critical,
        /// <summary>
        /// Each alias has its target's numeric value, so dictionary lookups and switches treat
        /// eError, ERROR and error the same as Error.
        /// </summary>
        eError = Error,
        ERROR = Error,
        error = Error,
        eInfo = Info,
        eDebug = Debug
    }
    public enum eLogPeriod
    {
        None,
        Day,
        Week,
        Month
    }
    public enum eLoggerType
    {
        File,
        Event
    }
    public enum eQuotaFormat
    {
        NoRestriction,
        KBytes,
        Lines
    }
}
