using CloudAccess;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;

namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// Runs single sign-on in the form's browser. It watches requests until both a token-exchange
    /// body and the user cookies have been seen, then reports credentials.
    /// </summary>
    class Auth0Login
    {
        private string _ssoProviderToken;
        private IAuth0LoginForm LoginForm;
        internal void DoLogin(IAuth0LoginForm loginForm, string signingUrl)
        {
            LoginForm = loginForm;
            loginForm.Browser.Navigate(signingUrl);
            // Removed again in OnLoginDone, so requests after a successful login are no longer
            // inspected.
            loginForm.Browser.WebResourceRequested += Web_WebResourceRequested;
        }

        private void OnLoginDone(UserCredentials credentials)
        {
            LoginForm.Browser.WebResourceRequested -= Web_WebResourceRequested;

            LoginForm.OnUserLoggedIn(credentials);
        }

        private void Web_WebResourceRequested(object sender, WebResourceRequested request)
        {
            // Case-insensitive substring match on the request URL.
            bool isTokenExchange = request.RequestUri.ToLower().Contains("tokenexchange");
            var content = request.RequestContent;
            if (isTokenExchange && content != null)
            {
                // The posted body is kept base64-encoded in _ssoProviderToken and reused for every
                // later request.
                byte[] postData = new byte[content.Length];
                content.Read(postData, 0, postData.Length);
                _ssoProviderToken = StealSAMLDataFromTokenExchange(postData);
            }

            // After a token exchange has been seen, every later request's cookies are checked, so
            // the user cookies may arrive on a later request.
            if (_ssoProviderToken != null)
            {
                ExtractAutenthicationDataFromCookie(request.CookiesString, _ssoProviderToken);
            }
        }

        private string StealSAMLDataFromTokenExchange(byte[] postData)
        {
            // postData must hold at least one byte. A trailing zero byte is dropped, so a 5-byte
            // body ending in 0 encodes 4 bytes.
            int length = (postData[postData.Length - 1] == 0) ? postData.Length - 1 : postData.Length;
            string result = Convert.ToBase64String(postData, 0, length);
            return result;
        }

        private bool ExtractAutenthicationDataFromCookie(string cookies, string ssoProviderToken)
        {
            // An sso_error cookie ends the check with true, and no credentials are reported.
            MatchCollection result = Regex.Matches(cookies, @".*sso_error=\s*([^('|;)]*)");
            if (result.Count >= 1 && result[0].Groups.Count > 1)
                return true;
            result = Regex.Matches(cookies, @".*sso_user=\s*([^('|;)]*)");
            if (result.Count == 0 || result[0].Groups.Count < 2)
                return false;
            var sso_user = result[0].Groups[1].Value;

            // access_token and expires_in are matched as JSON-style "key":value text inside the
            // cookie string.
            result = Regex.Matches(cookies, @".*access_token"":""\s*([^""]*)");
            if (result.Count == 0 || result[0].Groups.Count < 2)
                return false;
            var access_token = result[0].Groups[1].Value;

            result = Regex.Matches(cookies, @".*expires_in"":\s*([^,]*)");
            if (result.Count == 0 || result[0].Groups.Count < 2)
                return false;
            // expires_in is in seconds from now, so 3600 gives an expiry one hour after this call.
            // int.Parse throws on non-numeric text.
            var expiration = DateTime.UtcNow.AddSeconds(int.Parse(result[0].Groups[1].Value));

            // The SAML token cookie is optional and stays empty when absent.
            var samlOneToken = string.Empty;
            result = Regex.Matches(cookies, @".*sso_saml_token=\s*([^('|;)]*)");
            if (result.Count >= 1 && result[0].Groups.Count > 1)
                samlOneToken = result[0].Groups[1].Value;

            SetSsoData(sso_user, access_token, expiration, samlOneToken, ssoProviderToken);
            return true;
        }

        private void SetSsoData(string sso_user, string access_token, DateTime expiration, string samlOneToken, string ssoProviderToken)
        {
            // Credentials are reported only when there is an access token and at least one of the
            // two SSO tokens.
            if (string.IsNullOrEmpty(access_token) || (string.IsNullOrEmpty(ssoProviderToken) && string.IsNullOrEmpty(samlOneToken)))
                return;
            var credentials = new UserCredentials()
            {
                UserName = sso_user,
                UserType = UserManagerTokenType.Saml2User,
                AuthToken = access_token,
                ExpirationDate = expiration
            };
            OnLoginDone(credentials);
        }


    }
}
