/*
 * Holds the fixed values the service shares: product ids, error detail names and values,
 * account-setting keys, help ids, relative API paths, OAuth parameters, a timer period and
 * result-type markers. There is no behaviour here; callers compare against these strings or format
 * them, so changing a value changes what is sent, matched or looked up.
 */
namespace Garletor.BestMatchService.Common
{
    public static class Constants
    {
        public const string LanguageCloudProductId = "GARLETOR MT";
        public const string StudioProductId = "Studio 2014 SP2";
        public const string LanguageCloudApplicationMenu = "LanguageCloudApplicationMenu";
        public const string TranslationResourceID = "TranslationResourceID";

        public const string Error_Name_Benefit = "benefit";
        public const string Error_Name_Subscription = "subscription";
        public const string Error_Name_Engine = "engine";

        /// <summary>
        /// Error_Value_Character holds the same text, "character", as BenefitCharsLimit below; the
        /// two constants are separate, so changing one does not change the other.
        /// </summary>
        public const string Error_Value_Termbase = "termbase";
        public const string Error_Value_Vertical = "vertical";
        public const string Error_Value_Character = "character";
        public const string Error_Value_Studio = "studio";

        public const string Error_Name_Task = "task";

        /// <summary>
        /// These are static readonly, not const, so referencing assemblies read them at run time
        /// instead of having the text copied in when they compile.
        /// </summary>
        public static readonly string Error_LC_Auth_User_Not_Linked_To_OOS = "Account already exists.";
        public static readonly string Error_LC_Auth_User_Not_Linked_To_Multiple_OOS = "Too many OOS Accounts. Contact Support.";

        //benefit type
        public const string BenefitCharsLimit = "character";
        /// <summary>
        /// BenefitCharsLimit and BenefitCharactersLimit differ only by the trailing "s"; both
        /// spellings are kept as distinct values.
        /// </summary>
        public const string BenefitCharactersLimit = "characters";
        public const string BenefitAdaptiveEngine = "adaptive_engine";

        //keys for account settings
        public const string AccountXml = "account";
        public const string TypeXml = "type";
        public const string UserXml = "user";
        public const string PasswordXml = "pass";
        public const string SelectedAccountXml = "selectedAccount";
        public const string SelectedTenantXml = "selectedTenant";
        public const string ApiKeyXml = "apiKey";
        public const string AccessTokenXml = "accessToken";
        public const string IdTokenXml = "idToken";
        public const string RefreshTokenXml = "refreshToken";
        public const string ExpirationDate = "accessTokenExpirationTime";

        public const string ProfilesManagementHelpId = "BestMatch_Profiles";
        public const string ResourcesAdaptiveEnginesHelpId = "BestMatch_Resources_AdaptiveEngines";
        public const string ResourcesTMsHelpId = "BestMatch_Resources_TMs";
        public const string ResourcesTermbasesHelpId = "BestMatch_Resources_Termbases";
        public const string ResourcesNewAdaptiveEngineHelpId = "BestMatch_Resources_NewAdaptiveEngine";

        public const string UrlSeparator = "/";
        public const string TokenPlaceholder = "replaceMe";
        /// <summary>
        /// A format string with one slot: string.Format(AccountPlaceholder, "abc") gives "t/abc/".
        /// </summary>
        public const string AccountPlaceholder = "t/{0}/";

        /// <summary>
        /// Some paths below start with "/" and others do not, and several carry a {0} slot to be
        /// filled with string.Format before use.
        /// </summary>
        public const string UsersApiUrl = "gw-identity-web/users";
        public const string ResetPasswordApiUrl = "gw-identity-web/reset-password";
        public const string ChangePasswordApiUrl = "gw-identity-web/change-password";
        public const string LogoutApiUrl = "studio/logout";
        public const string OosMigrationUsersApiUrl = "gw-identity-web/admin/oos-migration-users/";
        public const string AdminMigrateUserInOosApiUrl = "gw-identity-web/admin-migrate-user-in-oos";
        public const string UserByAccountApiUrl = "gw-identity-web/accounts/{0}/users";
        public const string UniqueAuthTokenApiUrl = "gw-identity-web/unique-auth-token";
        public const string ValidateUniqueAuthTokenApiUrl = "gw-identity-web/validate-unique-auth-token";
        public const string KeyValidationApiUrl = "gw-account-web/keys/{0}/valid";
        public const string SetWorkingAccountApiUrl = "/studio/session/oos-account/{0}";
        public const string SubscriptionApiUrl = "/studio/subscription";
        public const string FreeSubscriptionApiUrl = "/studio/free-subscription";
        public const string LanguageCloudAccountPage = "dashboard";
        public const string LanguageCloudTranslationEngineDetailsPage = "resources/translation-engines/edit/{0}";
        public const string LanguageCloudTranslationEnginesPage = "resources/translation-engines";
        public const string PackageApiUrl = "gw-account-web/package-templates/{0}";
        public const string SyncUserProfilePath = "gw-identity-web/sync-user-profile";
        public const string GetBusinessAccountsPath = "account/v2/accounts/business";

        public const string RedirectUrl = "https://www.translation-vendor.example/";
        /// <summary>
        /// Joined when compiled, so the value is "/authorize".
        /// </summary>
        public const string AuthorizationUrl = UrlSeparator + "authorize";

        /// <summary>
        /// S256 is the OAuth PKCE method in which the code challenge is the base64url-encoded
        /// SHA-256 hash of the code verifier.
        /// </summary>
        public const string CodeChallengeMethod = "S256";
        public const string GrantTypeAuthorizationCode = "authorization_code";
        public const string GrantTypeRefreshToken = "refresh_token";


        public const string AuthRevokePath = "oauth/revoke";
        public const string AuthTokenPath = "oauth/token";

        /// <summary>
        /// A space-separated scope list; in OpenID Connect, offline_access asks for a refresh
        /// token.
        /// </summary>
        public const string TokenScopes = "openid email profile offline_access";

        /// <summary>
        /// If used as a .NET timer period, which is given in milliseconds, 60000 is one minute.
        /// </summary>
        public const int RefreshTimerCallbackDuration = 60000;

        /// <summary>
        /// Result markers are upper case while the sub-segment match types below are capitalised,
        /// so keep the exact case of each value.
        /// </summary>
        public const string SubSegmentResult = "SUBSEGMENT";
        public const string PlainResult = "PLAIN";

        public const string SubsegmentMatchTypeBaseline = "Baseline";
        public const string SubsegmentMatchTypeFull = "Full";

        public const string MachineTranslationResult = "MT";

        /// <summary>
        /// EngineType is a key name, unlike the neighbouring constants, which are values.
        /// </summary>
        public const string EngineType="engineType";
        public const string NeuralMachineTranslationResult = "NEURAL";
    }
}
