using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DrameLio.Data;
using DrameLio.Resources;

namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// Represents a Drarovex Studio API response for the list of identity providers
    /// </summary>
    public class IdentityProviderResponse
    {
        /// <summary>
        /// A unique name or Id of the identity provider
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The display name of the identity provider
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// The url to the sigin of the identity provider
        /// </summary>
        public string SigninUrl { get; set; }
    }

    /// <summary>
    /// Represents the user's auth type captured from the server
    /// </summary>
    public class IdentityProvider : IdentityProviderResponse
    {
        /// <summary>
        /// The logon type
        /// </summary>
        public PEServerAuthentication Type { get; set; }
    }

    /// <summary>
    /// A collection of identity providers supported by the Application Server
    /// </summary>
    public class ServerProvidersResponse
    {
        public string Error;
        public List<IdentityProvider> Providers;
    }

    /// <summary>
    /// Represents a healthcheck of the application server's RESTful services
    /// </summary>
    public class RestHealth
    {
        /// <summary>
        /// A flag indicating whether ok to use
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Rest service versions
        /// </summary>
        public RestVersionInfo VersionInfo { get; set; }
    }

    /// <summary>
    /// An API to communicate with a Drarovex Studio Application Server
    /// </summary>
    public class ServerApi
    {
        private Uri ServerAddress;
        /// <summary>
        /// Private, so instances exist only inside the static entry points.
        /// </summary>
        private ServerApi(Uri serverAddress)
        {
            ServerAddress = serverAddress;
        }
        /// <summary>
        /// Get a list of the identity providers configured on the server
        /// </summary>
        /// <param name="serverAddress">Server address</param>
        /// <returns>A collection of identity providers with windows auth included or an error message</returns>
        public static async Task<ServerProvidersResponse> GetIdentityProviders(Uri serverAddress)
        {
            string error = null;
            // These two providers are always returned, even when the server call fails. Server
            // providers are appended after them.
            var identityProviders = new List<IdentityProvider>
            {
                new IdentityProvider { Name = "garletorAuth", DisplayName = TSStringTable.IdentityProvider_GarletorAuthentication, Type = PEServerAuthentication.GARLETOR },
                new IdentityProvider { Name = "winAuth", DisplayName = TSStringTable.IdentityProvider_WindowsAuthentication, Type = PEServerAuthentication.Windows }
            };
            try
            {
                var api = new ServerApi(serverAddress);
                var result = await api.GetIdentityProvidersAsync().ConfigureAwait(false);
                // A null provider list with a null error means the health check failed without an
                // exception; only the built-in providers are returned.
                if (result.Providers != null)
                    identityProviders.AddRange(result.Providers);
                else
                    error = result.Error;
                
            }
            catch (Exception ex)
            {
                // Failures are reported through Error and never thrown to the caller.
                error = ex.Message;
            }

            // Providers is never null here.
            return new ServerProvidersResponse { Error = error, Providers = identityProviders };
        }
        /// <summary>
        /// Get the health check Restful service information
        /// </summary>
        /// <param name="baseAddress">The base address of the REST server.</param>
        public static RestHealth GetApplicationServerVersions(Uri baseAddress)
        {
            var api = new ServerApi(baseAddress);
            using (var httpClient = api.GetHttpClient())
            {
                // Blocks the caller until the request completes. GetResult rethrows the original
                // exception rather than an AggregateException.
                return api.GetApplicationServerVersionsAsync(httpClient).GetAwaiter().GetResult();
            }
        }
        /// <summary>
        /// Check if the REST service is ok to use.
        /// </summary>
        /// <param name="baseAddress">The base address of the REST server.</param>
        public static bool IsRest(Uri baseAddress)
        {
            var api = new ServerApi(baseAddress);
            using (var httpClient = api.GetHttpClient())
            {
                // Throws HttpRequestException on a 400 response or a network failure instead of
                // returning false.
                return api.IsRestAsync(httpClient).GetAwaiter().GetResult();
            }
        }
        /// <summary>
        /// The URLs for the REST service endpoints
        /// </summary>
        static class RestEndpoints
        {
            public const string Health = "/api/resource-management/v1/health";
            public const string IdentityProviders = "/authentication/api/identityproviders";
            public const string SamlTokenFromBearer = "/authentication/api/samltokenfrombearer";
        }
        /// <summary>
        /// Each call creates a new client, and the caller owns and disposes it.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            var httpClient = new HttpClient
            {
                BaseAddress = ServerAddress
            };
            var productDescription = Studio.ProductDescription;
            var version = Studio.GetBuildVersion();
            httpClient.DefaultRequestHeaders.Add("User-Agent", productDescription + " " + version);
            return httpClient;
        }

        /// <summary>
        /// Gets a list of identity providers configured on the server
        /// </summary>
        private async Task<ServerProvidersResponse> GetIdentityProvidersAsync()
        {
            var res = new ServerProvidersResponse();
            try
            {
                using (var httpClient = GetHttpClient())
                {
                    // Providers are requested only when the health endpoint succeeds. Otherwise
                    // both Providers and Error stay null.
                    var isRest = await IsRestAsync(httpClient)
                        .ConfigureAwait(false);
                    if (isRest)
                    {
                        var rsp = await httpClient.GetAsync(RestEndpoints.IdentityProviders).ConfigureAwait(false);
                        // A non-success status leaves providers null rather than raising.
                        var providers = rsp.IsSuccessStatusCode 
                            ? JsonConvert.DeserializeObject<List<IdentityProviderResponse>>(await rsp.Content.ReadAsStringAsync().ConfigureAwait(false)) 
                            : null;

                        if (providers != null)
                        {
                            res.Providers = new List<IdentityProvider>();
                            foreach (var provider in providers)
                            {
                                res.Providers.Add(new IdentityProvider
                                {
                                    Name = provider.Name,
                                    DisplayName = provider.DisplayName,
                                    SigninUrl = provider.SigninUrl,
                                    Type = PEServerAuthentication.Auth0
                                });
                            }
                        }
                    }
                }
                    
            }
            catch (Exception ex)
            {
                res.Error = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Gets the health check rest information
        /// </summary>
        private async Task<RestHealth> GetApplicationServerVersionsAsync(HttpClient httpClient)
        {
            var results = await GetApplicationServerVersionsInternalAsync(httpClient).ConfigureAwait(false);
            // A failed status yields null rather than an exception.
            return results.IsSuccessStatusCode ? JsonConvert.DeserializeObject<RestHealth>(await results.Content
                .ReadAsStringAsync().ConfigureAwait(false)) : default(RestHealth);
        }
        /// <summary>
        /// Checks if the REST service is ok to use.
        /// </summary>
        private async Task<bool> IsRestAsync(HttpClient httpClient)
        {
            var result = await GetApplicationServerVersionsInternalAsync(httpClient).ConfigureAwait(false);
            // A 400 response is raised as unreachable. Any other failure status returns false.
            if (result.StatusCode == HttpStatusCode.BadRequest)
            {
                throw new HttpRequestException(TSStringTable.ApplicationServerNotReachable);
            }
            return result.IsSuccessStatusCode;
        }
        /// <summary>
        /// Gets the health check rest information and return the http response.
        /// </summary>
        private async Task<HttpResponseMessage> GetApplicationServerVersionsInternalAsync(HttpClient httpClient)
        {
            return await httpClient.GetAsync(RestEndpoints.Health).ConfigureAwait(false);
        }
    }
}
