/*
 * Holds one set of cloud login data (an API key or access, refresh and ID tokens, plus the
 * selected tenant and account) and drives login, logout and token refresh through the shared
 * ApiContext.Current. Login first validates the stored credential, either by checking the API key
 * or by syncing the user profile with up to three token refreshes. It then finishes through the
 * API-key path or the access-token path, each of which fills the subscription cache and raises
 * LoginStatusChanged. Selecting a working account saves the data through the repository and starts
 * a one-shot timer that rechecks the token every minute. Logout revokes the refresh token, deletes
 * the cache file, and resets the tokens, login flag and subscription cache in the context.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Authentication;
using System.Security.Claims;
using System.Threading;
using System.Xml.Linq;
using WelroVex.Configuration;
using WelroVex.LC.Base;
using Garletor.BestMatchService.Common;
using Garletor.BestMatchService.Common.Exceptions;
using Garletor.BestMatchService.Contracts.Identity;
using Garletor.BestMatchServiceStudioIntegration.Common.Account.Converters;
using Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers;
using Microsoft.IdentityModel.Tokens;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Model
{
    public class LanguageCloudCredential
    {
        private readonly LanguageCloudCredentialHelper _credentialHelper;
        private readonly ILanguageCloudCredentialRepository _credentialRepository;
        /// <summary>
        /// Current login data, read by the properties and login methods; LoadFrom replaces it as a
        /// whole.
        /// </summary>
        private CredentialData _credentialData;
        private string _firstName;
        /// <summary>
        /// Set true once the profile sync succeeds or an access-token login completes, so
        /// HasValidConnection can skip a server round trip.
        /// </summary>
        private bool _hasConnection;
        private string _lastName;
        /// <summary>
        /// Static, so every instance shares one refresh timer; each persisted SetWorkingAccount
        /// replaces it and Logout disposes it.
        /// </summary>
        private static Timer _refreshAccessTokenTimer;

        public LanguageCloudCredential(string credentialString)
        {
            _credentialHelper = new LanguageCloudCredentialHelper();
            _credentialRepository = new LanguageCloudCredentialRepository();
            // Builds the data from a serialized credential string; Persist keeps its default of
            // false.
            _credentialData = _credentialRepository.Load(credentialString);
        }

        internal LanguageCloudCredential(LanguageCloudCredentialHelper credentialHelper)
        {
            _credentialData = new CredentialData();
            _credentialHelper = credentialHelper;
            _credentialRepository = new LanguageCloudCredentialRepository();
            Persist = true;
        }

        internal LanguageCloudCredential(LanguageCloudCredentialHelper credentialHelper, ILanguageCloudCredentialRepository repository)
        {
            // _credentialData is not set here, so LoadFrom must run before any member that reads
            // it.
            _credentialRepository = repository;
            _credentialHelper = credentialHelper;
            Persist = true;
        }

        public bool IsLoggedIn
        {
            get
            {
                // Only checks that the token or key is present, not that it is still valid; any
                // other account type counts as logged out.
                switch (_credentialData.AccountType)
                {
                    case AccountType.AccessToken:
                        return !string.IsNullOrEmpty(_credentialData.AccessToken);
                    case AccountType.ApiKey:
                        return !string.IsNullOrEmpty(_credentialData.ApiKey);
                }

                return false;
            }
        }

        public IList<IAccount> Accounts { get; set; }

        public AccountType AccountType
        {
            get { return _credentialData.AccountType; }
            private set
            {
                _credentialData.AccountType = value;
            }
        }

        public bool Persist { get; private set; }

        public IAccount SelectedAccount
        {
            get
            {
                var accounts = Accounts;
                // Null when Accounts is null or no account matches the selected tenant id;
                // SingleOrDefault throws if several accounts share that id.
                return accounts?.SingleOrDefault(a => a.Id == _credentialData.SelectedTenantId);
            }
        }

        public string UserName
        {
            get { return _credentialData.UserName ?? string.Empty; }
        }

        public string Password
        {
            get { return _credentialData.Password ?? string.Empty; }
        }

        public string ApiKey
        {
            get { return _credentialData.ApiKey ?? string.Empty; }
        }

        public string AccessToken
        {
            get { return _credentialData.AccessToken; }
        }

        public string IdToken
        {
            get { return _credentialData.IdToken ?? string.Empty; }
        }

        public string RefreshToken
        {
            get { return _credentialData.RefreshToken ?? string.Empty; }
        }

        public string FirstName
        {
            get
            {
                return _firstName ?? string.Empty;
            }
        }

        public string LastName
        {
            get
            {
                return _lastName ?? string.Empty;
            }
        }

        public bool IsValid()
        {
            // && binds tighter than ||, so this is true when an API-key account has a valid key or
            // an access-token account has a valid token.
            return _credentialData.AccountType == AccountType.ApiKey && LanguageCloudCredentialHelper.IsValidApiKey(_credentialData.ApiKey) ||
                _credentialData.AccountType == AccountType.AccessToken && _credentialHelper.IsValidAccessToken(_credentialData.AccessToken);
        }


        private static string Uri
        {
            get { return UrlsConfig.Config.LoginUrl; }
        }

        public DateTime? AccessExpirationDateTime => _credentialData.AccessExpirationDateTime;

        public event EventHandler LoginStatusChanged;

        public bool Login()
        {

            // The stored tokens are pushed to the context first; if the context already reports a
            // logged-in user, no validation or account setup runs.
            ApiContext.Current.AccessToken = _credentialData.AccessToken;
            ApiContext.Current.RefreshToken = _credentialData.RefreshToken;
            if (ApiContext.Current.HasUserLoggedIn)
            {
                return true;
            }

            // Any other account type logs the session out and fails.
            if (_credentialData.AccountType != AccountType.AccessToken && _credentialData.AccountType != AccountType.ApiKey)
            {
                Logout();
                return false;
            }

            // Validation runs before the login path; for access tokens it also fills Accounts,
            // which ReadClientIdToken needs.
            var validLogin = _credentialData.AccountType == AccountType.ApiKey
                ? ValidateLoginWithApiKey(_credentialData.ApiKey)
                : ValidateLoginWithAccessToken(_credentialData);
            if (!validLogin)
            {
                return false;
            }

            switch (_credentialData.AccountType)
            {
                case AccountType.ApiKey:
                    return LoginViaApiKey();
                case AccountType.AccessToken:
                    return LoginViaAccessToken();
            }

            return false;
        }

        private bool LoginViaAccessToken()
        {
            ReadClientIdToken();
            // The expiry comes from the JWT expiration claim and is stored in both the data and
            // the context, so ForceRefresh can compare against it.
            ApiContext.Current.AccessExpirationDateTime = _credentialData.AccessExpirationDateTime = UnixTimeConverter.ConvertDateTimeFromUnixTime(
                JwtExtractor.ExtractJwtAccessTokenExpirationClaim(_credentialData.AccessToken));
            // A tenant id and an account id must both be stored already; without them login fails
            // and HasUserLoggedIn stays false.
            if(string.IsNullOrEmpty(_credentialData.SelectedTenantId) || string.IsNullOrEmpty(_credentialData.SelectedAccountId)) return false;

            // SetWorkingAccount loads the subscription and raises LoginStatusChanged, and with
            // persistence it saves the data and starts the refresh timer.
            SetWorkingAccount(_credentialData.SelectedTenantId,_credentialData.SelectedAccountId);
            ApiContext.Current.HasUserLoggedIn = true;
            _hasConnection = true;

            return true;
        }

        private bool LoginViaApiKey()
        {
            // API-key login clears the email and password in the context and needs no tenant or
            // account selection.
            ApiContext.Current.Email = string.Empty;
            ApiContext.Current.Password = string.Empty;
            ApiContext.Current.SubscriptionCache.Subscription = _credentialHelper.GetSubscription();
            ApiContext.Current.HasUserLoggedIn = true;
            OnLoginStatusChanged();

            return true;
        }

        public bool Login(string apiKey, bool persist)
        {
            Persist = persist;
            _credentialData.SetForApiKey(apiKey);
            var success = Login();

            // Saves unless a persisted login failed: persist false always saves (with Persist
            // false), while persist true saves only on success.
            if (success && persist || !persist)
            {
                _credentialRepository.Save(_credentialData, Persist);
            }

            return success;
        }

        public bool LoginWithAccessToken(AccessTokenResponse accessToken)
        {
            // The data is updated before the null check, so a null response still reaches
            // SetForAccessTokens.
            _credentialData.SetForAccessTokens(accessToken);

            if (accessToken != null)
            {
                ApiContext.Current.AccessToken = accessToken.AccessToken;
                ApiContext.Current.IdToken = accessToken.IdToken;
                ApiContext.Current.RefreshToken = accessToken.RefreshToken;
            }

            // Email is taken from UserName before Login runs; ReadClientIdToken may later replace
            // UserName with the ID token's email claim.
            ApiContext.Current.Email = _credentialData.UserName;
            return Login();
        }

        public void SetWorkingAccount(IAccount account)
        {
            // The account's Id is used as the tenant id and its OosId as the account id.
            SetWorkingAccount(account.Id, account.OosId);
        }

        private void SetWorkingAccount(string tenantId, string accountId)
        {
            _credentialData.SetAccountIds(tenantId, accountId);
            ApiContext.Current.SubscriptionCache.SelectedTenantId = tenantId;
            ApiContext.Current.SubscriptionCache.SelectedAccountId = accountId;
            // Only LanguageCloudNoSubscriptionException leads to creating a free subscription;
            // other exceptions propagate.
            try
            {
                ApiContext.Current.SubscriptionCache.Subscription = _credentialHelper.GetSubscription();
            }
            catch (LanguageCloudNoSubscriptionException)
            {
                CreateFreeSubscription();
            }
            OnLoginStatusChanged();

            if (_credentialData.SelectedTenantId != null && Persist)
            {
                _credentialRepository.Save(_credentialData, Persist);
                // A one-shot timer: it fires RefreshAccessToken after 60 000 ms (one minute) and
                // repeats only when that method calls Change.
                _refreshAccessTokenTimer = new Timer(RefreshAccessToken, null, 60000, Timeout.Infinite);
            }
        }

        private void RefreshAccessToken(object state)
        {

            // Returning here without calling Change ends the refresh chain until SetWorkingAccount
            // starts a new timer.
            if (string.IsNullOrEmpty(_credentialData.AccessToken))
            {
                return;
            }

            if (AccessExpirationDateTime == null) return;
            // Both success and failure schedule the next check one minute later, so a failed
            // refresh is retried.
            try
            {
                ForceRefresh();
                _refreshAccessTokenTimer?.Change(60000, Timeout.Infinite);
            }
            catch (Exception)
            {
                _refreshAccessTokenTimer?.Change(60000, Timeout.Infinite);
            }
        }
        private void ForceRefresh()
        {
            DateTime accessExpiration;
            accessExpiration = DateTime.Now.ToLocalTime();
            var accessExpirationDateTime = AccessExpirationDateTime.Value;

            // Refreshes only when less than five minutes remain: with an expiry of 10:00, a check
            // at 09:56 compares 09:55 with 09:56 and refreshes, while a check at 09:54 does
            // nothing.
            if (DateTime.Compare(accessExpirationDateTime.Subtract(new TimeSpan(0,5,0)), accessExpiration) < 0)
            {
                var response = _credentialHelper.RefreshAccessToken();
                ApiContext.Current.AccessToken = response.AccessToken;
                // The new token is stored and saved, and its own exp claim becomes the next
                // expiry.
                _credentialData.SetTokens(response.AccessToken);
                ApiContext.Current.AccessExpirationDateTime = _credentialData.AccessExpirationDateTime = UnixTimeConverter.ConvertDateTimeFromUnixTime(
                    JwtExtractor.ExtractJwtAccessTokenExpirationClaim(_credentialData.AccessToken));
                _credentialRepository.Save(_credentialData, Persist);
            }
        }

        public bool Logout()
        {
            // The refresh token is revoked before the logout call, so a failed logout returns
            // false with local data and context left as they were.
            _credentialHelper.RevokeRefreshToken();

            if (!_credentialHelper.Logout())
            {
                return false;
            }

            // Deletes the encrypted credentials file through the cache.
            LanguageCloudCredentialCache.Clear(GlobalServices.GetCredentialsFilePath());

            _credentialData.Clear();
            ApiContext.Current.ApiKey = string.Empty;
            ApiContext.Current.AccessToken = string.Empty;
            ApiContext.Current.IdToken = string.Empty;
            ApiContext.Current.RefreshToken = string.Empty;
            ApiContext.Current.SessionId = string.Empty;
            ApiContext.Current.HasUserLoggedIn = false;
            ApiContext.Current.SubscriptionCache.Clear();       
            ApiContext.Current.AccessExpirationDateTime = null;
            OnLoginStatusChanged();
            // Disposes the shared timer, which stops any scheduled refresh for all instances.
            _refreshAccessTokenTimer?.Dispose();
            _hasConnection = false;

            return true;
        }

        public bool HasValidConnection()
        {
            // Without a known connection this runs a full validation, which calls the server and
            // may refresh tokens up to three times.
            return _hasConnection || ValidateLoginWithAccessToken(_credentialData);
        }

        private void OnLoginStatusChanged()
        {
            LoginStatusChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void CreateFreeSubscription()
        {
            try
            {
                ApiContext.Current.SubscriptionCache.Subscription = _credentialHelper.CreateFreeSubscription();
            }
            catch (LanguageCloudNoSubscriptionException)
            {
                ApiContext.Current.SubscriptionCache.Subscription = null;
            }
        }

        public override string ToString()
        {
            return _credentialData.ToXml().ToString();
        }

        private void ReadClientIdToken()
        {
            // ReadToken throws on a malformed ID token; if the token is not a JwtSecurityToken,
            // the names and UserName stay unchanged.
            var clientIdToken = new JwtSecurityTokenHandler().ReadToken(_credentialData.IdToken) as JwtSecurityToken;

            if (clientIdToken != null)
            {
                // First throws if the given_name, family_name or email claim is missing.
                _firstName = clientIdToken.Claims.First(claim => claim.Type.Equals("given_name")).Value;
                _lastName = clientIdToken.Claims.First(claim => claim.Type.Equals("family_name")).Value;
                _credentialData.UserName = clientIdToken.Claims
                    .First(claim => claim.Type.Equals("email")).Value;
            }

            // Accounts must be non-null here; EnsureValidConnectionWithAccessToken fills it. The
            // same account objects get FullName set to the given name, a space and the family
            // name, or to a single space when both names are empty.
            Accounts = Accounts.Select(account =>
                {
                    account.FullName = FirstName + " " + LastName;
                    return account;
                })
                .ToList();

            ApiContext.Current.UpdateSessionTimeout();
            ApiContext.Current.IdToken = _credentialData.IdToken;
        }

        internal void LoadFrom(XElement element)
        {
            // Replaces the whole data object from XML; LanguageCloudCredentialCache calls this
            // after reading the file.
            _credentialData = _credentialRepository.Load(element);
        }

        private static bool ValidateLoginWithApiKey(string apiKey)
        {
            // The context URL and key are set before the check, so they stay set even when the key
            // is invalid.
            ApiContext.Current.ApiUrl = Uri;
            ApiContext.Current.ApiKey = apiKey;
            return LanguageCloudCredentialHelper.IsValidApiKey(apiKey);
        }


        private bool ValidateLoginWithAccessToken(CredentialData credentialData)
        {
            ApiContext.Current.AccessToken = credentialData.AccessToken;
            ApiContext.Current.RefreshToken = credentialData.RefreshToken;

            // Up to three attempts, and each failed attempt refreshes the access token first. For
            // example, attempt 1 hits an AuthenticationException and refreshes, attempt 2
            // succeeds, so the result is true after two tries.
            var retry = 0;
            bool success = false;
            while (!success && retry < 3)
            {
                success = EnsureValidConnectionWithAccessToken();
                retry++;
            }

            return success;
        }

        private bool EnsureValidConnectionWithAccessToken()
        {
            bool success;
            try
            {
                // Success needs both the profile sync and the business-accounts call; Accounts
                // then holds the returned list.
                _credentialHelper.SyncUserProfile();
                Accounts = _credentialHelper.GetBusinessAccounts();
                success = true;
                _hasConnection = true;

            }
            catch (AuthenticationException)
            {
                // Only AuthenticationException is handled; other errors, including any thrown by
                // this refresh call, propagate to the caller.
                var response = _credentialHelper.RefreshAccessToken();
                ApiContext.Current.AccessToken = response.AccessToken;
                // Only the access token is replaced in the data; the next loop attempt uses the
                // new token from the context.
                _credentialData.SetTokens(response.AccessToken);
                success = false;
                _hasConnection = false;
            }

            return success;
        }

    }
}
