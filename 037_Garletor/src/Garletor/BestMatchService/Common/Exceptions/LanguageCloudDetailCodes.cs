/*
 * String constants used as error codes and error values. The limit, subscription and feedback
 * exceptions in this namespace each pass one of them as the error code of LanguageCloudException.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudDetailCodes
    {
        public const string SubscriptionInactive = "inactive.subscription";
        public const string LimitExceeded = "limit.exceeded";
        public const string LimitReached = "limit.reached";


        /// <summary>
        /// Short generic values such as "duplicate" and "disabled" only carry meaning together with
        /// the exception that uses them; FeedbackNotSupportedException uses "disabled".
        /// </summary>
        public const string DuplicateEngineLabel = "duplicate";
        public const string FeedbackNotSupported = "disabled";

        public const string Error_Code_InsufficientAuthorization = "insufficient.authorization";
        public const string MissingStudioLicense = "missingStudioLicense";

        public const string NotFound = "notFound";

        public const string TranslationError = "translation.error";

        /// <summary>
        /// Lower-case error values, kept separate from the dotted detail codes above.
        /// </summary>
        public const string ErrorValueInactive = "inactive";
        public const string ErrorValueMissing = "missing";
        public const string ErrorValueAdaptiveEngine = "adaptive_engine";
        public const string ErrorValueAdaptiveSubscription = "subscription";

        /// <summary>
        /// Upper-case exception codes, distinct in form from the dotted detail codes above.
        /// </summary>
        public const string ErrorCodeMTGatewayException = "MACHINE_TRANSLATION_GATEWAY_EXCEPTION";
        public const string ErrorCodeAuthenticationException = "AUTHENTICATION_EXCEPTION";
        public const string ErrorCodeAuthorizationException = "AUTHORIZATION_EXCEPTION";
        public const string ErrorCodeEntityNotFoundException = "ENTITY_NOT_FOUND_EXCEPTION";
    }
}
