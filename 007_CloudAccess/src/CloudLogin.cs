/*
 * Gets and refreshes OAuth access tokens for the configured CloudAuth domain, client id and
 * audience. RenewToken keeps a token that is still valid, and otherwise tries a refresh-token
 * exchange through the IdentityModel OIDC client. Login runs the interactive Auth0 sign-in, and
 * Logout runs the Auth0 sign-out. Login, Refresh and Logout catch exceptions and record them with
 * SetError on the returned CloudToken, so callers must check IsError or IsValid.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CloudAccess {
    public class CloudLogin {
        private CloudAuth Config;

        public CloudLogin(CloudAuth config) {
            this.Config = config;
        }

        private const string RedirectUri = "http://www.vendor.example/";
        /// <summary>
        /// offline_access is the OIDC scope that asks the server for a refresh token, and Refresh
        /// depends on that token later.
        /// </summary>
        private const string Scope = "openid profile email offline_access";

        /// <summary>
        /// Returns the input token when it has at least 30 minutes left. Otherwise, if a refresh
        /// token exists, the refreshed token is returned only if it is itself valid. A failed
        /// refresh, or a missing refresh token, returns the original and possibly expired token, so
        /// the caller has to test IsValid again, as LanguageCloudSupport.Login does.
        /// </summary>
        public async Task<CloudToken> RenewToken(CloudToken currentToken) {
            // Update Token
            if (currentToken.IsValid()) {
                return currentToken;
            }

            if (currentToken.CanRefresh()) {
                CloudToken refreshedToken = await Refresh(currentToken);
                if (refreshedToken.IsValid())
                    return refreshedToken;
            }

            // renewed Token is not valid
            return currentToken;
        }

        /// <summary>
        /// Opens the interactive sign-in and passes the audience as an extra authorize parameter,
        /// so the access token is issued for that API. On success the token, its expiry and the
        /// refresh token are copied into a new CloudToken. A library error string, or any
        /// exception, becomes the error of an otherwise empty CloudToken.
        /// </summary>
        public async Task<CloudToken> Login() {
            var response = new CloudToken();

            try {
                var auth0 = new Auth0Client(new Auth0ClientOptions {
                    Domain = this.Config.Domain,
                    ClientId = this.Config.ClientId,
                    Browser = new WebViewBrowserControl(RedirectUri, "Cloud Sign In", 1024, 768),
                    Scope = Scope,
                    RedirectUri = RedirectUri,
                    PostLogoutRedirectUri = RedirectUri
                });

                LoginResult result = await auth0.LoginAsync(new {
                    audience = this.Config.Audience
                });

                if (!result.IsError) {
                    response = new CloudToken() {
                        Token = result.AccessToken,
                        TokenExpiration = result.AccessTokenExpiration,
                        RefreshToken = result.RefreshToken
                    };
                } else {
                    response.SetError(result.Error);
                }
            } catch (Exception e) {
                response.SetError(e);
            }

            return response;
        }

        private async Task<CloudToken> Refresh(CloudToken token) {
            var response = new CloudToken();

            try {
                var oidcOptions = new OidcClientOptions();
                oidcOptions.Authority = "https://" + this.Config.Domain;
                oidcOptions.ClientId = this.Config.ClientId;
                oidcOptions.Browser = new WebViewBrowserControl(RedirectUri, "Cloud Sign In", 1024, 768);
                oidcOptions.Scope = Scope;
                oidcOptions.RedirectUri = RedirectUri;
                oidcOptions.PostLogoutRedirectUri = RedirectUri;

                var parameters = new Dictionary<string, string>
                {
                    { "audience", this.Config.Audience },
                };

                var Client = new IdentityModel.OidcClient.OidcClient(oidcOptions);
                RefreshTokenResult result = await Client.RefreshTokenAsync(token.RefreshToken, parameters);

                if (!result.IsError) {
                    response = new CloudToken() {
                        Token = result.AccessToken,
                        TokenExpiration = result.AccessTokenExpiration,
                        RefreshToken = token.RefreshToken
                    };
                } else {
                    response.SetError(result.Error);
                }
            } catch (Exception e) {
                response.SetError(e);
            }

            return response;
        }

        /// <summary>
        /// Runs the sign-out flow with the same options as Login. The returned CloudToken carries
        /// no token; it has an error only if the call throws. Clearing stored credentials is left
        /// to the caller.
        /// </summary>
        public async Task<CloudToken> Logout() {
            var response = new CloudToken();

            try {
                var auth0 = new Auth0ClientOptions();
                auth0.Domain = this.Config.Domain;
                auth0.ClientId = this.Config.ClientId;
                auth0.Browser = new WebViewBrowserControl(RedirectUri, "Cloud Sign In", 1024, 768);
                auth0.Scope = Scope;
                auth0.RedirectUri = RedirectUri;
                auth0.PostLogoutRedirectUri = RedirectUri;

                var parameters = new Dictionary<string, string>();
                parameters.Add("audience", this.Config.Audience);

                var Client = new Auth0Client(auth0);
                await Client.LogoutAsync();
            } catch (Exception e) {
                response.SetError(e);
            }

            return response;
        }

    }
}
