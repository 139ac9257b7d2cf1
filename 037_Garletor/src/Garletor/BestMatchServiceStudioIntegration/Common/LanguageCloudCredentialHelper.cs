/*
 * Wraps the calls made while signing in to Language Cloud: checking an API key, reading or
 * creating a subscription, and exchanging, refreshing or revoking tokens. Subscription and key
 * checks go through a single static HelperApiClient, and each passes through
 * TaskHelper.ExecuteWithRetry with a handler for AuthenticationException that refreshes the
 * ApiContext.Current session. User and token calls create a fresh RemoteUserServiceClient each
 * time. SyncUserProfile also writes the returned user id into ApiContext.Current for later calls.
 */
using System.Linq;
using System.Security.Authentication;
using Garletor.BestMatchService.Common;
using Garletor.BestMatchService.Client.Identity;
using Garletor.BestMatchService.Contracts.Identity;

namespace Garletor.BestMatchServiceStudioIntegration.Common
{
    public class LanguageCloudCredentialHelper
    {
        #region Private fields
        /// <summary>
        /// Shared by every instance and by the static IsValidApiKey, so all helper calls use one
        /// client.
        /// </summary>
        private static readonly HelperApiClient ApiClient = new HelperApiClient();
        #endregion “Private fields”

        public static bool IsValidApiKey(string apiKey)
        {
            // A null or empty key returns false without reaching the API.
            if (string.IsNullOrEmpty(apiKey))
            {
                return false;
            }

            // The lambda is handed to ExecuteWithRetry along with a session-refresh handler tied
            // to AuthenticationException, using TaskType.General and 2.
            return TaskHelper.ExecuteWithRetry<bool, AuthenticationException>(() => ApiClient.IsValidApiKey(apiKey), () =>
            {
                ApiContext.Current.RefreshSession();
            }, TaskType.General, 2);
        }

        public bool IsValidAccessToken(string accessToken)
        {
            // This only checks that a token is present; the token is never sent to a server here.
            return !string.IsNullOrEmpty(accessToken);
        }

        public object GetSubscription()
        {
            return TaskHelper.ExecuteWithRetry<object, AuthenticationException>(() =>  ApiClient.GetSubscription(), () =>
            {
                ApiContext.Current.RefreshSession();
            }, TaskType.General, 2);
        }

        public object CreateFreeSubscription()
        {
            return TaskHelper.ExecuteWithRetry<object, AuthenticationException>(() => ApiClient.CreateFreeSubscription(), () =>
            {
                ApiContext.Current.RefreshSession();
            }, TaskType.General, 2);
        }

        public bool Logout()
        {
            // A new client is made per call, so the helper keeps no user-service state between
            // calls.
            var client = new RemoteUserServiceClient();
            return client.Logout();
        }

        public void RevokeRefreshToken()
        {
            var client = new RemoteUserServiceClient();
            client.RevokeRefreshToken();
        }

        public Garletor.BestMatchService.Contracts.Identity.AccessTokenResponse GetAccessToken(string authorizationCode, string codeVerifier, string redirectURI)
        {
            var client = new RemoteUserServiceClient();
            return client.GetAccessToken(authorizationCode, codeVerifier, redirectURI);
        }

        public Garletor.BestMatchService.Contracts.Identity.AccessTokenResponse RefreshAccessToken()
        {
            var client = new RemoteUserServiceClient();
            return client.RefreshAccessToken();
        }

        public Garletor.BestMatchService.Contracts.Identity.V2.SyncUserProfileResponse SyncUserProfile()
        {
            var client = new RemoteUserServiceClient();
            var response = client.SyncUserProfile();
            // The null-conditional chain stores null when the response or its user is missing. For
            // example, a response with User == null clears UserId and does not throw.
            ApiContext.Current.UserId = response?.User?.Id;
            return response;
        }

        public System.Collections.Generic.IList<Garletor.BestMatchService.Contracts.Identity.IAccount> GetBusinessAccounts()
        {
            var client = new RemoteUserServiceClient();
            // Each BusinessAccountTO is returned as IAccount, and ToList copies the items into a
            // new list.
            return client.GetBusinessAccounts().Items.Select<Garletor.BestMatchService.Contracts.Identity.V2.BusinessAccountTO, IAccount>(businessAccount => businessAccount).ToList();
        }
    }
}
