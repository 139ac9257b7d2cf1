/*
 * Wraps the identity HTTP calls: logout, the OAuth authorization-code and refresh-token exchanges,
 * refresh-token revocation, user profile sync and business-account lookup. Each method builds an
 * optional request body and sends it through the base class's SendRequest against one of three
 * base URLs held in Context. Typed results come back through HandleServerResponse, while Logout
 * and RevokeRefreshToken check the status code themselves and pass failures to HandleError.
 * Context must be assigned before any call, because the parameterless constructor leaves it unset.
 */
using Garletor.BestMatchService.Common;
using Garletor.BestMatchService.Contracts.Identity;
using Garletor.BestMatchService.Contracts.Identity.V2;
using System.Collections.Concurrent;
using System.Net.Http;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;

namespace Garletor.BestMatchService.Client.Identity
{
    public class RemoteUserServiceClient : AbstractApiClient, IRemoteUserService
    {
        public RemoteUserServiceClient() { }

        public RemoteUserServiceClient(ApiContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Returns false on a non-success status after HandleError, and true only once the logout
        /// request has succeeded.
        /// </summary>
        public virtual bool Logout()
        {
            var response = SendRequest(Context.LogoutUrl, "", HttpMethod.Get);
            if (!response.IsSuccessStatusCode)
            {
                HandleError(response);
                return false;
            }

            // The translation cache is dropped only after a successful logout, so a failed logout
            // keeps it.
            Context.TranslationResourcesCache = null;
            return true;
        }

        /// <summary>
        /// Exchanges the authorization code and its code verifier for tokens. The redirectUri must
        /// match the one used in the original authorization request.
        /// </summary>
        public AccessTokenResponse GetAccessToken(string authorizationCode, string codeVerifier, string redirectUri)
        {
            AccessTokenRequest accessTokenRequest = new AccessTokenRequest
            {
                Code = authorizationCode,
                RedirectUri = redirectUri,
                ClientId = Context.ClientId,
                CodeVerifier = codeVerifier,
                GrandType = "authorization_code"
            };

            var response = SendRequest(Context.Auth0Url, "oauth/token", HttpMethod.Post, accessTokenRequest);
            return HandleServerResponse<AccessTokenResponse>(response);
        }
        public AccessTokenResponse RefreshAccessToken()
        {
            // The refresh token comes from the static ApiContext.Current, not from this instance's
            // Context.
            var accessTokenRequest = new RefreshTokenRequest
            {
                GrandType = "refresh_token",
                Scope = "openid email profile offline_access",
                RefreshToken = ApiContext.Current.RefreshToken,
                ClientId = Context.ClientId
            };

            var response = SendRequest(Context.Auth0Url, "oauth/token", HttpMethod.Post, accessTokenRequest);
            return HandleServerResponse<AccessTokenResponse>(response);
        }
        public void RevokeRefreshToken()
        {
            // Reads the refresh token from this instance's Context.
            var revokeRefreshTokenRequest = new RevokeRefreshTokenRequest
            {
                ClientId = Context.ClientId,
                RefreshToken = Context.RefreshToken
            };

            var response = SendRequest(Context.Auth0Url, "oauth/revoke", HttpMethod.Post, revokeRefreshTokenRequest);
            if (!response.IsSuccessStatusCode)
            {
                HandleError(response);
            }
        }
        public SyncUserProfileResponse SyncUserProfile()
        {
            var response = SendRequest(Context.ApiUrl, "gw-identity-web/sync-user-profile", HttpMethod.Put);
            return HandleServerResponse<SyncUserProfileResponse>(response);
        }

        public BusinessAccountsReponse GetBusinessAccounts()
        {
            var response = SendRequest(Context.ApiUrl, "account/v2/accounts/business", HttpMethod.Get);
            return HandleServerResponse<BusinessAccountsReponse>(response);
        }
    }
}
