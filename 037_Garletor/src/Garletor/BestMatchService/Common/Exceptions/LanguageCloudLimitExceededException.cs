/*
 * Exceeded-limit exception. Both constructors use the "limit.exceeded" code, and the parameterless
 * one passes empty messages.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudLimitExceededException: LanguageCloudException
    {
        public LanguageCloudLimitExceededException() : this(string.Empty, string.Empty)
        {
        }

        public LanguageCloudLimitExceededException(string errorMessage, string message) :
            base(LanguageCloudDetailCodes.LimitExceeded, errorMessage, message)
        {
        }
    }
}
