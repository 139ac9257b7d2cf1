/*
 * Inactive-subscription exception. Both constructors use the "inactive.subscription" code, and the
 * parameterless one passes empty messages.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudSubscriptionInactiveException: LanguageCloudException
    {
        public LanguageCloudSubscriptionInactiveException() : this(string.Empty, string.Empty)
        {
        }

        public LanguageCloudSubscriptionInactiveException(string errorMessage, string message) :
            base(LanguageCloudDetailCodes.SubscriptionInactive, errorMessage, message)
        {
        }
    }
}
