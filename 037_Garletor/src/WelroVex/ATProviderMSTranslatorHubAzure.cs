using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using WelroVex.Forms;
using WelroVex.Models;
using Newtonsoft.Json;
using Pass.AddIn.Framework;

namespace WelroVex
{
    class ATProviderMSTranslatorHubAzure : ATProvider
    {
        #region Constants

        // API URL contstants (the service's address can be set in the settings: ServiceUrl)
        private string TRANSLATE_URL = "https://api.cognitive.microsofttranslator.com/translate?api-version=3.0";
        private string LANGUAGES_URL = "https://api.cognitive.microsofttranslator.com/languages?api-version=3.0";
        private string TOKEN_URL = "https://api.cognitive.microsoft.com/sts/v1.0/issueToken";

        #endregion

        #region Properties

        // Api for communication with microsoft web services
        private HttpRequestHandler _httpRequestHandler = new HttpRequestHandler();

        // Security information
        private string _requestToken;

        // List of supported languages
        private List<String> _availableLanguages;

        // Microsoft Azure authentication key
        internal string APIKey { get; set; }

        // Category key
        internal string Category { get; set; }

        // New auth token manager class
        private AzureAuthToken azureTokenManager;
        #endregion

        #region Constructors

        public ATProviderMSTranslatorHubAzure(Pass.AddIn.Core.CPAIApplicationTools apptools, Pass.AddIn.Core.CPAIAddIn addin)
            : base(apptools, addin, "Microsoft Translator Hub (Azure Subscription)")
        {
        }

        #endregion

        #region Load/Save provider settings methods

        // Loads the provider settings from profile (ini) file
        protected override void LoadProviderSettings()
        {
            // The category is stored under the profile key "ACategory", and saving uses the same
            // key; both must stay in step or a saved category will not be read back.
            APIKey = GetProfileString("APIKey");
            Category = GetProfileString("ACategory");
            string serviceUrl = GetProfileString("ServiceUrl");
            if (serviceUrl != "")
            {
                TRANSLATE_URL = serviceUrl + "translate?api-version=3.0";
                LANGUAGES_URL = serviceUrl + "languages?api-version=3.0";
                TOKEN_URL = serviceUrl + "sts/v1.0/issueToken";
            }

            // Define the azure token manager class
            if (!string.IsNullOrEmpty(APIKey))
            {
                // The token manager is recreated only when a key is present. With an empty key,
                // any earlier manager stays in place.
                azureTokenManager = new AzureAuthToken(this.APIKey, TOKEN_URL);
            }
        }

        // Saves the current provider settings to the active profile (ini) file.
        protected override void SaveProviderSettings()
        {
            // Write the current settings
            WriteProfileString("APIKey", APIKey);
            WriteProfileString("ACategory", Category);

            // Define the azure token manager class
            if (!string.IsNullOrEmpty(APIKey))
            {
                // Saving rebuilds the token manager so a changed key takes effect without
                // reloading settings.
                azureTokenManager = new AzureAuthToken(this.APIKey, TOKEN_URL);
            }
        }
        #endregion

        #region Abstract methods implementation

        // Gets whether the provider can be activated based on profile settings. This is called before activating the provider,
        // and involves determining whether the language pairs for which the provider is enabled are actually supported, and whatever else checks out.
        public override bool CanActivate()
        {
            // Activation never checks the key or language support; problems only appear per
            // segment during Translate as log entries.
            return true;
        }

        // Perform the actual translation of a CPAITranslationTask. This is called for each segment like default providers
        public override void Translate(TranslationTask task)
        {

            // A fresh token is requested for every segment before anything else; if that fails the
            // segment is left untranslated and only the generic bad-request message is logged.
            // This throws if LoadProviderSettings never saw a key, because azureTokenManager is
            // then null.
            try
            {
                _requestToken = azureTokenManager.GetAccessToken();
            }
            catch (Exception)
            {
                ApplicationTools.WriteLog(Strings.errorAzureBadRequest, Pass.AddIn.Core.ATLogType.Error);
                return;
            }

            // Any failure while loading the language list is logged by message and the segment is
            // skipped; the list stays empty, so the next segment retries the load.
            try
            {
                // Get available languages if it has not yet been provides such that the correct langcode can be used in the provider.
                if (_availableLanguages == null || _availableLanguages.Count == 0)
                    RetrieveAvailableLanguages();
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, Pass.AddIn.Core.ATLogType.Error);
                return;
            }

            // Parameters for the web request header
            NameValueCollection headerParameters = new NameValueCollection()
            {
                { "Authorization", string.Format("Bearer {0}", _requestToken) }
            };

            // Get language codes for both languages
            string srcLangString;
            string trgLangString;

            // log error and return empty
            if (!TryGetLanguageName(task.SrcLang, out srcLangString) || !TryGetLanguageName(task.TrnLang, out trgLangString))
                return;

            // Web request URL string
            string urlString;

            // The category is appended only when set; with an empty value the request uses the
            // general model. Language codes and category are inserted into the query as they are.
            if (!string.IsNullOrEmpty(Category))
                urlString = string.Format("{0}&from={1}&to={2}&category={3}", TRANSLATE_URL, srcLangString, trgLangString, Category);
            else
                urlString = string.Format("{0}&from={1}&to={2}", TRANSLATE_URL, srcLangString, trgLangString);

            // Format segment to valid json
            string jsonString = JsonConvert.SerializeObject(new[] { new { Text = task.SourceString } });

            // Create a web request
            HttpWebRequest webRequest = _httpRequestHandler.CreateWebRequest(urlString, headerParameters, "POST", jsonString, isRestRequest: false);

            try
            {
                // Get the json result as string
                string jsonResult = _httpRequestHandler.HandleWebRequest(webRequest);

                // Convert it to the specific result object
                TranslationResponse transResult = JsonConvert.DeserializeObject<List<TranslationResponse>>(jsonResult)[0];

                // Get the translation string from the result object
                string transString = transResult.Translations[0].Text;

                // Send result to buffer
                SendTranslation(task, transString);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(Strings.errorAzureBadRequest +"\n" + ex.Message, Pass.AddIn.Core.ATLogType.Error);
            }
        }
        #endregion

        #region Private methods

        // Retrieves a list of supported language codes and names and stores it in the local _availableLanguages variable
        private void RetrieveAvailableLanguages()
        {
            try
            {
                // This overwrites _requestToken, the same field Translate has just filled, so the
                // header below carries the most recent token.
                _requestToken = azureTokenManager.GetAccessToken();

            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Parameters for the web request header
            NameValueCollection headerParameters = new NameValueCollection()
            {
                { "Authorization", string.Format("Bearer {0}", _requestToken) }
            };

            // Result string
            string jsonResult = null;

            // Create a web request
            HttpWebRequest webRequest = _httpRequestHandler.CreateWebRequest(LANGUAGES_URL,
                headerParameters, "GET", "", isRestRequest: false);

            try
            {
                jsonResult = _httpRequestHandler.HandleWebRequest(webRequest);
            }
            catch (Exception httpex)
            {
                throw httpex;
            }

            // Parse the json result to get the language codes and store it in the local _availableLanguages variable
            LanguagesResponse languageResult = JsonConvert.DeserializeObject<LanguagesResponse>(jsonResult);
            // Only the keys, the language codes, are kept; names and direction are dropped. A
            // reply without "translation" makes this throw, and the caller logs it.
            _availableLanguages = languageResult.Translation.Select(item => item.Key).ToList();
        }

        // Get the two letter iso language code
        private bool TryGetLanguageName(int lcid, out string languageName)
        {
            languageName = null;

            // Any exception here, including a null _availableLanguages or a failed LCID
            // conversion, is logged and reported as an unsupported language instead of being
            // thrown.
            try
            {
                // The codes held in _availableLanguages are the keys of the "translation" object,
                // so they are compared against .NET culture names such as "de-DE" or "de".
                CultureInfo cultureInfo = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid);

                // Try specific culture (language-region)
                if (_availableLanguages.Contains(cultureInfo.Name))
                {
                    languageName = cultureInfo.Name;
                }
                // or take supported parent culture as alternative
                else if (cultureInfo.Parent != null && _availableLanguages.Contains(cultureInfo.Parent.Name))
                {
                    languageName = cultureInfo.Parent.Name;
                }
                // write log and return false
                else
                {
                    ApplicationTools.WriteLog(string.Format(Strings.errMSHubLanguageNotSupported, cultureInfo.DisplayName), Pass.AddIn.Core.ATLogType.Error);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, Pass.AddIn.Core.ATLogType.Error);
                return false;
            }
        }

        #endregion

        #region Auxiliary classes

        // This class maps the initial languages json reply as a list of supported languages
        public class LanguagesResponse
        {
            /// <summary>
            /// The languages endpoint returns an object whose "translation" property maps each
            /// language code to its details, e.g. "de" mapped to name, native name and direction.
            /// </summary>
            [JsonProperty(PropertyName = "translation")]
            public Dictionary<String, Language> Translation { get; set; }
        }

        // A supported language
        public class Language
        {
            /// <summary>
            /// Display name of the language in English.
            /// </summary>
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            /// <summary>
            /// Display name of the language in the locale native to this language.
            /// </summary>
            [JsonProperty(PropertyName = "nativeName")]
            public string NativeName { get; set; }

            /// <summary>
            /// Directionality, which is rtl for right-to-left languages or ltr for
            /// left-to-right languages.
            /// </summary>
            [JsonProperty(PropertyName = "dir")]
            public string Dir { get; set; }
        }

        // Single translation response object
        public class TranslationResponse
        {
            /// <summary>
            /// The translate endpoint returns one such object for each input text, each holding a
            /// list of translations, one per target language.
            /// </summary>
            [JsonProperty(PropertyName = "translations")]
            public List<Translation> Translations { get; set; }
        }

        // Single translation object
        public class Translation
        {
            // The text translated
            [JsonProperty(PropertyName = "text")]
            public string Text { get; set; }

            // Language translated to
            [JsonProperty(PropertyName = "to")]
            public string To { get; set; }
        }
        #endregion
    }
}
