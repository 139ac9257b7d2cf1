using System.Security.Authentication;

namespace Garletor.BestMatchService.Common
{
    /// <summary>
    /// Runs a service call again when it fails with the given exception type.
    /// </summary>
    public class TaskHelper
    {
        /// <summary>
        /// Makes up to <paramref name="retries"/> attempts in all; the last failure is thrown to the caller,
        /// other exception types at once.
        /// </summary>
        public static TResult ExecuteWithRetry<TResult, TException>(System.Func<TResult> action, TaskType taskType, int retries)
            where TException : System.Exception
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (TException)
                {
                    if (attempt >= retries)
                        throw;
                }
            }
        }

        /// <summary>
        /// As above; <paramref name="beforeRetry"/> runs after each failure that is retried (e.g. to renew the session).
        /// </summary>
        public static TResult ExecuteWithRetry<TResult, TException>(System.Func<TResult> action, System.Action beforeRetry, TaskType taskType, int retries)
            where TException : System.Exception
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (TException)
                {
                    if (attempt >= retries)
                        throw;
                    beforeRetry();
                }
            }
        }
    }
}
