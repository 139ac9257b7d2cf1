// Stand-in for the Auth0 sign-in client (Auth0.OidcClient), which is not served: a plain client that
// hands the sign-in to IdentityModel.OidcClient against https://<Domain> and opens the domain's logout
// page in the given browser.
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }
        public string ClientId { get; set; }
        public IBrowser Browser { get; set; }
        public string Scope { get; set; } = "openid profile email";
        public string RedirectUri { get; set; }
        public string PostLogoutRedirectUri { get; set; }
    }

    public class Auth0Client
    {
        readonly Auth0ClientOptions _options;
        readonly IdentityModel.OidcClient.OidcClient _client;

        public Auth0Client(Auth0ClientOptions options)
        {
            _options = options;
            _client = new IdentityModel.OidcClient.OidcClient(new OidcClientOptions
            {
                Authority = "https://" + options.Domain,
                ClientId = options.ClientId,
                Scope = options.Scope,
                RedirectUri = options.RedirectUri,
                PostLogoutRedirectUri = options.PostLogoutRedirectUri,
                Browser = options.Browser
            });
        }

        public Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
        {
            // The extra parameters come as an object whose properties are the query values.
            var values = new Dictionary<string, string>();
            if (extraParameters != null)
                foreach (var p in extraParameters.GetType().GetProperties())
                    values[p.Name] = p.GetValue(extraParameters)?.ToString();
            return _client.LoginAsync(new LoginRequest { FrontChannelExtraParameters = values }, cancellationToken);
        }

        public async Task<BrowserResultType> LogoutAsync(bool federated = false, CancellationToken cancellationToken = default)
        {
            string url = $"https://{_options.Domain}/v2/logout?client_id={Uri.EscapeDataString(_options.ClientId ?? "")}"
                + $"&returnTo={Uri.EscapeDataString(_options.PostLogoutRedirectUri ?? "")}" + (federated ? "&federated" : "");
            var result = await _options.Browser.InvokeAsync(new BrowserOptions(url, _options.PostLogoutRedirectUri), cancellationToken);
            return result.ResultType;
        }
    }
}
