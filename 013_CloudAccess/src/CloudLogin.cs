/*
 * Obtains, renews and ends access tokens through an OpenID Connect sign-in shown in an embedded
 * web view. Login and Logout use the Auth0 client. Refresh uses the plain OIDC client against the
 * same domain, with the same client id, scope, redirect URI and audience. RenewToken hands back
 * the current token when it is still valid and otherwise tries a refresh. Login, Refresh and
 * Logout catch exceptions and report them on the returned CloudToken rather than throwing.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CloudAccess
{
	public class CloudLogin
	{
		CloudAuth Config;
		const string RedirectUri = "http://www.vendor.example/";
		const string Scope = "openid profile email offline_access";
		string BrowserDataFolder;

		public CloudLogin(CloudAuth config, string cloudConfigPath)
		{
			Config = config;
			// Every web view created below for sign-in, refresh or logout is given this same data
			// folder.
			BrowserDataFolder = WebViewBrowserControl.GetBrowserDataFolder(cloudConfigPath);
		}

		public async Task<CloudToken> RenewToken(CloudToken currentToken)
		{
			if (currentToken.IsValid())
				return currentToken;

			if (currentToken.CanRefresh())
			{
				// Any error carried by a failed refresh result is discarded here.
				var response = await Refresh(currentToken);

				if (response.IsValid())
					return response;
			}

			// Reached when there is no refresh token or the refresh fails, so the caller gets the
			// stale token back and must check IsValid itself.
			return currentToken;
		}

		public async Task<CloudToken> Login()
		{
			var response = new CloudToken();

			try
			{
				var options = new Auth0ClientOptions()
				{
					Domain = Config.Domain,
					ClientId = Config.ClientId,
					Browser = new WebViewBrowserControl(RedirectUri, BrowserDataFolder, "Cloud Sign In"),
					Scope = Scope,
					RedirectUri = RedirectUri,
					PostLogoutRedirectUri = RedirectUri
				};

				var client = new Auth0Client(options);

				// The audience goes out as an extra login parameter; Refresh sends the same value
				// so renewed tokens are issued for the same API.
				var extraParams = new
				{
					audience = Config.Audience
				};

				LoginResult result = await client.LoginAsync(extraParams);

				if (result.IsError)
				{
					response.SetError(result.Error);
					return response;
				}

				// Login stores the refresh token it receives, while Refresh below carries the
				// caller's existing refresh token forward.
				response = new CloudToken()
				{
					Token = result.AccessToken,
					TokenExpiration = result.AccessTokenExpiration,
					RefreshToken = result.RefreshToken,
				};
			}
			catch (Exception ex)
			{
				response.SetError(ex);
			}

			return response;
		}

		async Task<CloudToken> Refresh(CloudToken token)
		{
			var response = new CloudToken();

			try
			{
				var options = new OidcClientOptions()
				{
					Authority = "https://" + Config.Domain,
					ClientId = Config.ClientId,
					Browser = new WebViewBrowserControl(RedirectUri, BrowserDataFolder, "Cloud Sign In"),
					Scope = Scope,
					RedirectUri = RedirectUri,
					PostLogoutRedirectUri = RedirectUri
				};

				var extraParams = new Dictionary<string, string>()
				{
					{ "audience", Config.Audience },
				};

				var client = new OidcClient(options);

				RefreshTokenResult result = await client.RefreshTokenAsync(token.RefreshToken, extraParams);

				if (result.IsError)
				{
					response.SetError(result.Error);
					return response;
				}

				response = new CloudToken()
				{
					Token = result.AccessToken,
					TokenExpiration = result.AccessTokenExpiration,
					RefreshToken = token.RefreshToken
				};
			}
			catch (Exception ex)
			{
				response.SetError(ex);
			}

			return response;
		}
		public async Task<CloudToken> Logout()
		{
			var response = new CloudToken();

			try
			{
				var options = new Auth0ClientOptions()
				{
					Domain = Config.Domain,
					ClientId = Config.ClientId,
					Browser = new WebViewBrowserControl(RedirectUri, BrowserDataFolder, "Cloud Sign In"),
					Scope = Scope,
					RedirectUri = RedirectUri,
					PostLogoutRedirectUri = RedirectUri
				};
				var extraParams = new Dictionary<string, string>();
				{
					extraParams.Add("audience", Config.Audience);
				};

				var client = new Auth0Client(options);

				// On success the returned CloudToken is empty with IsError false.
				await client.LogoutAsync();
			}
			catch (Exception ex)
			{
				response.SetError(ex);
			}

			return response;
		}

	}


}
