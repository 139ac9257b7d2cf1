// Stand-in for the vendor cloud client library, second part: the REST client base, the identity and
// subscription contracts and services, and Garletor.Core's language registry, with only the members 037
// calls. Requests go to the addresses held in ApiContext (set from the configuration and the sign-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Garletor.BestMatchService.Common.Caches;
using Garletor.BestMatchService.Contracts.Identity;
using Garletor.BestMatchService.Contracts.Identity.V2;
using Garletor.BestMatchService.Contracts.Subscription;

namespace Garletor.BestMatchService.Common
{
    public partial class ApiContext
    {
        public string ApiUrl { get; set; }
        public string Auth0Url { get; set; }
        public string LogoutUrl { get; set; }
        public string ClientId { get; set; }
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessExpirationDateTime { get; set; }
        public string SessionId { get; set; }
        public string UserId { get; set; }
        public string Audience { get; set; }
        public DateTime SessionTimeout { get; private set; }

        /// <summary>Addresses and client settings from the add-in's configuration file (004), where present.</summary>
        public ApiContext()
        {
            try
            {
                var urls = WelroVex.Configuration.UrlsConfig.Config;
                Auth0Url = urls.Auth0Url;
                LogoutUrl = urls.LogoutUrl;
                ApiUrl = urls.LoginUrl;
                var settings = new WelroVex.Configuration.BestMatchServiceSettings(WelroVex.Configuration.BestMatchConfigurationSections.GetBestMatchConfigurationSections());
                ClientId = settings.ClientId;
                Audience = settings.Audience;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The session lasts as long as the access token.</summary>
        public void UpdateSessionTimeout()
        {
            SessionTimeout = AccessExpirationDateTime ?? DateTime.Now;
        }

        /// <summary>Renews the access token with the refresh token.</summary>
        public void RefreshSession()
        {
            var response = new Client.Identity.RemoteUserServiceClient(this).RefreshAccessToken();
            AccessToken = response.AccessToken;
            if (!string.IsNullOrEmpty(response.RefreshToken))
                RefreshToken = response.RefreshToken;
        }
        public bool HasUserLoggedIn { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }
        public ISubscriptionCache SubscriptionCache { get; set; }
    }

    /// <summary>JSON over HTTP with the context's Bearer token; error replies become LanguageCloudException.</summary>
    public abstract class AbstractApiClient
    {
        public ApiContext Context { get; set; } = ApiContext.Current;

        protected HttpResponseMessage SendRequest(string baseUrl, string path, HttpMethod method, object body = null)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, baseUrl.TrimEnd('/') + "/" + path);
                if (!string.IsNullOrEmpty(Context.AccessToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Context.AccessToken);
                if (body != null)
                    request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                HttpResponseMessage response = client.SendAsync(request).Result;
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        protected void HandleError(HttpResponseMessage response)
        {
            string text = response.Content == null ? "" : response.Content.ReadAsStringAsync().Result;
            ExceptionResponse error = null;
            try { error = JsonConvert.DeserializeObject<ExceptionResponse>(text); } catch (JsonException) { }
            string code = error?.CodeForError ?? ((int)response.StatusCode).ToString();
            string message = error?.Message ?? response.ReasonPhrase;
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new Exceptions.LanguageCloudAuthenticationException(message);
            throw new Exceptions.LanguageCloudException(code, message, error != null ? error.ToString() : message);
        }

        protected T HandleServerResponse<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                HandleError(response);
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
        }
    }

    public interface IRemoteUserService
    {
        bool Logout();
        AccessTokenResponse GetAccessToken(string authorizationCode, string codeVerifier, string redirectUri);
        AccessTokenResponse RefreshAccessToken();
        void RevokeRefreshToken();
        SyncUserProfileResponse SyncUserProfile();
        BusinessAccountsReponse GetBusinessAccounts();
    }

    public interface IHelperApiClient
    {
        void SetWorkingAccount(string tenantId);
        bool IsValidApiKey(string apiKey);
        object CreateFreeSubscription();
        dynamic GetSubscription();
        PackageTemplateContract GetPackageTemplate(string id);
    }

    /// <summary>Subscription and package reads of the selected tenant.</summary>
    public class HelperApiClient : AbstractApiClient, IHelperApiClient
    {
        string _tenantId;

        public void SetWorkingAccount(string tenantId)
        {
            _tenantId = tenantId;
        }

        public dynamic GetSubscription()
        {
            return HandleServerResponse<dynamic>(SendRequest(Context.ApiUrl, "account/v2/accounts/" + _tenantId + "/subscription", HttpMethod.Get));
        }

        /// <summary>An API key is valid when the service accepts it for the user's profile.</summary>
        public bool IsValidApiKey(string apiKey)
        {
            Context.ApiKey = apiKey;
            var response = SendRequest(Context.ApiUrl, "gw-identity-web/api-key/validate", HttpMethod.Post, new { apiKey });
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new System.Security.Authentication.AuthenticationException(response.ReasonPhrase);
            return response.IsSuccessStatusCode;
        }

        public object CreateFreeSubscription()
        {
            var response = SendRequest(Context.ApiUrl, "account/v2/accounts/" + _tenantId + "/subscription/free", HttpMethod.Post, "{}");
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new Exceptions.LanguageCloudNoSubscriptionException(response.ReasonPhrase);
            return HandleServerResponse<dynamic>(response);
        }

        public PackageTemplateContract GetPackageTemplate(string id)
        {
            return HandleServerResponse<Contracts.Account.To.PackageTemplateResponse>(SendRequest(Context.ApiUrl, "account/v2/package-templates/" + id, HttpMethod.Get)).PackageTemplate;
        }
    }
}

namespace Garletor.BestMatchService.Common.Caches
{
    public interface ISubscriptionCache
    {
        string SelectedTenantId { get; set; }
        string SelectedAccountId { get; set; }
        dynamic Subscription { get; set; }
        Domain.SubscriptionPackage SubscriptionPackage { get; }
        bool HasSubscription { get; }
        bool? CanUserTranslate { get; }
        bool? IsSubscriptionExpired { get; }
        bool? IsTrial { get; }
        int? TotalSubscriptionDays { get; }
        int? PassedSubscriptionDays { get; }
        void Clear();
        void Refresh();
    }
}

namespace Garletor.BestMatchService.Common.Domain
{
    /// <summary>The package of a subscription: its name and benefits.</summary>
    public class SubscriptionPackage
    {
        public SubscriptionPackage(PackageTemplateContract template)
        {
            Name = template.Name;
            Description = template.Description;
            TrialDays = template.TrialDays;
            Benefits = template.BenefitTemplates ?? new List<BenefitTemplateContract>();
        }

        public string Name { get; }
        public string Description { get; }
        public int TrialDays { get; }
        public IList<BenefitTemplateContract> Benefits { get; }
    }
}

namespace Garletor.BestMatchService.Contracts.Identity
{
    public class AccessTokenRequest
    {
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("redirect_uri")] public string RedirectUri { get; set; }
        [JsonProperty("client_id")] public string ClientId { get; set; }
        [JsonProperty("code_verifier")] public string CodeVerifier { get; set; }
        [JsonProperty("grant_type")] public string GrandType { get; set; }
    }

    public class RefreshTokenRequest
    {
        [JsonProperty("grant_type")] public string GrandType { get; set; }
        [JsonProperty("scope")] public string Scope { get; set; }
        [JsonProperty("refresh_token")] public string RefreshToken { get; set; }
        [JsonProperty("client_id")] public string ClientId { get; set; }
    }

    public class RevokeRefreshTokenRequest
    {
        [JsonProperty("client_id")] public string ClientId { get; set; }
        [JsonProperty("token")] public string RefreshToken { get; set; }
    }

    public class AccessTokenResponse
    {
        [JsonProperty("access_token")] public string AccessToken { get; set; }
        [JsonProperty("id_token")] public string IdToken { get; set; }
        [JsonProperty("refresh_token")] public string RefreshToken { get; set; }
        [JsonProperty("expires_in")] public long ExpiresIn { get; set; }
        [JsonProperty("token_type")] public string TokenType { get; set; }
    }
}

namespace Garletor.BestMatchService.Contracts.Identity.V2
{
    public class SyncUserProfileResponse
    {
        [JsonProperty("user")] public UserTO User { get; set; }
    }

    public class UserTO
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("email")] public string Email { get; set; }
    }

    public class BusinessAccountsReponse
    {
        [JsonProperty("items")] public List<BusinessAccountTO> Items { get; set; }
    }

    public class BusinessAccountTO : IAccount
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("oosId")] public string OosId { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonIgnore] public string FullName { get; set; }
    }
}

namespace Garletor.Core.Globalization.LanguageRegistry
{
    public enum MappingType
    {
        None,
        Exact,
        Fallback
    }

    public class AlternativeLanguageCode
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// Codes other products use for a culture. No product mappings are known here: the culture's
    /// three-letter code (B form of ISO 639-2 where it differs) stands for every product.
    /// </summary>
    public class LanguageRegistryApi
    {
        public static LanguageRegistryApi Instance { get; } = new LanguageRegistryApi();

        public List<AlternativeLanguageCode> GetProductSpecificCodeWithFallback(string fromProduct, string cultureName, string toProduct, out MappingType mapping)
        {
            mapping = MappingType.Fallback;
            CultureInfo culture = CultureInfo.GetCultureInfo(cultureName);
            return new List<AlternativeLanguageCode> { new AlternativeLanguageCode { Code = culture.ThreeLetterISOLanguageName } };
        }
    }
}
