/*
 * Translates one task per call through the Microsoft Translator HTTP API. Translate first obtains
 * an OAuth bearer token with the stored client ID and secret, then downloads the list of language
 * codes the service accepts. It maps the task's source and target LCIDs to culture names on that
 * list, issues a GET, and passes the deserialized string to SendTranslation. The token and the
 * language list are cached in fields across calls. Credentials and category are read from and
 * written to the settings file through the base class hooks.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Specialized;
using System.Web;

using Pass.AddIn.Framework;
using Pass.AddIn.Core;
using WelroVex.Models;

namespace WelroVex
{
    #region Microsoft Translator

    class ATProviderMSTranslatorHub : ATProvider
    {
        internal string ClientID { get; set; }
        internal string ClientSecret { get; set; }
        internal string Category { get; set; }
        private static readonly string DATAMARKET_ACCESS_URL = 
            "https://datamarket.accesscontrol.windows.net/v2/OAuth2-13";
        private static readonly string TRANSLATE_URL = 
            "https://api.microsofttranslator.com/v2/Http.svc/Translate";

        private static readonly string LANGUAGES_URL = 
            "https://api.microsofttranslator.com/V2/Http.svc/GetLanguagesForTranslate";

        /// <summary>
        /// Cached bearer token; null or empty means a new one is fetched before the next request.
        /// </summary>
        private string _requestToken;
        private HttpRequestHandler _httpRequestHandler;
        /// <summary>
        /// Cached language codes from the service; null or empty triggers a download on the next
        /// Translate.
        /// </summary>
        private List<string> _availableLanguages;

        // constructor
        public ATProviderMSTranslatorHub(CPAIApplicationTools apptools, CPAIAddIn addin)
            : base(apptools, addin, "Microsoft Translator Hub")
        {
            // Results are labelled with this origin rather than with ProviderName.
            _OriginName = Strings.originMSTranslatorHub;
            _httpRequestHandler = new HttpRequestHandler();
        }

        #region Provider settings

        protected override void LoadProviderSettings()
        {
            ClientID = GetProfileString("ClientID");
            ClientSecret = GetProfileString("ClientSecret");
            Category = GetProfileString("Category");
        }

        protected override void SaveProviderSettings()
        {
            WriteProfileString("ClientID", ClientID);
            WriteProfileString("ClientSecret", ClientSecret);
            WriteProfileString("Category", Category);
        }

       #endregion

        public override void Translate(TranslationTask task)
        {
            // The token is fetched once and reused; a failed request clears it so the next call fetches a new one.
            if (string.IsNullOrEmpty(_requestToken))
            {
                // This call and the language download below sit outside the try, so missing
                // credentials or network errors propagate to the caller instead of being logged
                // here.
                RefreshRequestToken();
            }

            if (_availableLanguages == null || _availableLanguages.Count == 0)
            {
                RetrieveAvailableLanguages();
            }

            var headerValue = new NameValueCollection { { "Authorization", String.Format("Bearer {0}", _requestToken) } };

            string sourceLanguageName, translationLanguageName;
            // If either language is unsupported, TryGetLanguageName has already logged why, and
            // the task ends with no translation sent.
            if (!TryGetLanguageName(task.SrcLang, out sourceLanguageName) || 
                !TryGetLanguageName(task.TrnLang, out translationLanguageName))
            {
                return;
            }

            string request;
            // The category parameter is added, URL-encoded, only when set. The language names go
            // in as returned, as culture names such as "de-DE".
            if (string.IsNullOrEmpty(Category))
            {
                request = string.Format("{0}?text={1}&from={2}&to={3}",
                    TRANSLATE_URL, HttpUtility.UrlEncode(task.SourceString), sourceLanguageName, translationLanguageName);
            }
            else
            {
                request = string.Format("{0}?text={1}&from={2}&to={3}&category={4}",
                    TRANSLATE_URL, HttpUtility.UrlEncode(task.SourceString), sourceLanguageName, translationLanguageName, HttpUtility.UrlEncode(Category));
            }

            // Build request
            var httpWebRequest = _httpRequestHandler.CreateWebRequest(request, headerValue, "GET");
            try
            {
                // The handler returns the response body as a string, read below as an
                // XML-serialized string element.
                var result = _httpRequestHandler.HandleWebRequest(httpWebRequest);

                //Deserialize the response
                var TranslationResult = (string)(new DataContractSerializer(typeof(string)))
                    .ReadObject(XmlReader.Create(new StringReader(result)));


                SendTranslation(task, TranslationResult);
            }
            catch (Exception e)
            {
                // Any failure, including a deserialization error, also clears the token; the
                // cached language list is kept.
                _requestToken = null;
                ApplicationTools.WriteLog(e.Message, ATLogType.Error);
            }
        }

        public override bool CanActivate()
        {
            return true;
        }

        private void RefreshRequestToken()
        {
            // validate provider credentials
            if (string.IsNullOrEmpty(ClientID))
            {
                throw new Exception(Strings.errMSHubClientId);
            }

            if (string.IsNullOrEmpty(ClientSecret))
            {
                throw new Exception(Strings.errMSHubClientSecret);
            }
            
            //generate an access token
            string accessTokenRequest =
                string.Format(
                    "grant_type=client_credentials&client_id={0}&client_secret={1}&scope=http://api.microsofttranslator.com",
                    System.Web.HttpUtility.UrlEncode(ClientID),
                    System.Web.HttpUtility.UrlEncode(ClientSecret));

            var wr = WebRequest.Create(DATAMARKET_ACCESS_URL);
            wr.ContentType = "application/x-www-form-urlencoded";
            wr.Method = "POST";
            // ASCII suffices because the URL-encoded form body contains only ASCII characters.
            byte[] bytes = Encoding.ASCII.GetBytes(accessTokenRequest);
            wr.ContentLength = bytes.Length;
            using (Stream outputStream = wr.GetRequestStream())
            {
                outputStream.Write(bytes, 0, bytes.Length);
            }

            using (var response = wr.GetResponse())
            {
                // Only access_token is read from the JSON reply. The cached token is replaced only
                // after a failed Translate request clears it.
                var token = (MTHubAccessToken)new DataContractJsonSerializer(typeof(MTHubAccessToken)).ReadObject(response.GetResponseStream());
                _requestToken = token.access_token;
            }
        }

        private void RetrieveAvailableLanguages()
        {
            if (string.IsNullOrEmpty(_requestToken))
            {
                RefreshRequestToken();
            }

            var headerValue = new NameValueCollection { { "Authorization", String.Format("Bearer {0}", _requestToken) } };
            var httpWebRequest = _httpRequestHandler.CreateWebRequest(LANGUAGES_URL, headerValue, "GET");
            // Unlike the translation request, a failure here is not caught, so it propagates and
            // the token stays cached.
            var result = _httpRequestHandler.HandleWebRequest(httpWebRequest);

            var dcs = new DataContractSerializer(typeof(List<string>));
            _availableLanguages = (List<string>)dcs.ReadObject(XmlReader.Create(new StringReader(result)));
        }

        private bool TryGetLanguageName(int lcid, out string languageName)
        {
            languageName = null;

            try
            {
                // Tries the exact culture name first and then its parent: en-GB with only "en" on
                // the list gives "en".
                var cultureInfo = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid);
                if (_availableLanguages.Contains(cultureInfo.Name))
                {
                    languageName = cultureInfo.Name;
                }
                else if (cultureInfo.Parent != null && _availableLanguages.Contains(cultureInfo.Parent.Name))
                {
                    languageName = cultureInfo.Parent.Name;
                }
                else
                {
                    // Logs the display name of the unsupported culture and reports failure.
                    ApplicationTools.WriteLog(string.Format(Strings.errMSHubLanguageNotSupported, cultureInfo.DisplayName), ATLogType.Error);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Conversion or lookup failures are logged and treated as an unsupported language.
                ApplicationTools.WriteLog(e.Message, ATLogType.Error);
            }

            return false;
        }
    }

    #endregion Microsoft Translator Hub
}
