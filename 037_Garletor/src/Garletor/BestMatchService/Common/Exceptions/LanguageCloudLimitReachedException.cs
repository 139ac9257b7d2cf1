/*
 * Reached-limit exception. Both constructors use the "limit.reached" code, and the parameterless
 * one passes empty messages.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudLimitReachedException : LanguageCloudException
    {
        public LanguageCloudLimitReachedException() : this(string.Empty, string.Empty)
        {
        }

        public LanguageCloudLimitReachedException(string errorMessage, string message) :
            base(LanguageCloudDetailCodes.LimitReached, errorMessage, message)
        {
        }
    }
}
