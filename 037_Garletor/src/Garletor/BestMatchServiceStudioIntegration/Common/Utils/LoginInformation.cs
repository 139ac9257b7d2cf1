/*
 * Holds login flags and a credential in a struct whose properties read and write static fields.
 * Every copy therefore shares the same values, so setting ShowLoginDialog on one instance changes
 * it for all.
 */
using Garletor.BestMatchServiceStudioIntegration.Common.Account.Model;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Utils
{
    public struct LoginInformation
    {
        /// <summary>
        /// Read once from LanguageCloudCredentialCache when the type is initialized; later changes
        /// to the cache are not picked up here.
        /// </summary>
        private static LanguageCloudCredential _credential = LanguageCloudCredentialCache.Credential;

        private static bool _skipSubscriptionCheck;

        /// <summary>
        /// Dialogs default to shown, while both skip flags default to false.
        /// </summary>
        private static bool _showSubscriptionDialog = true;

        private static bool _showLoginDialog = true;

        private static bool _skipQuotaCheck;

        public LanguageCloudCredential Credential
        {
            get { return _credential; }
            set { _credential = value; }
        }

        public bool SkipSubscriptionCheck
        {
            get { return _skipSubscriptionCheck; }
            set { _skipSubscriptionCheck = value; }
        }

        public bool ShowSubscriptionDialog
        {
            get { return _showSubscriptionDialog; }
            set { _showSubscriptionDialog = value; }
        }

        public bool ShowLoginDialog
        {
            get { return _showLoginDialog; }
            set { _showLoginDialog = value; }
        }

        public bool SkipQuotaCheck
        {
            get { return _skipQuotaCheck; }
            set { _skipQuotaCheck = value; }
        }
    }
}
