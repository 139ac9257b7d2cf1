/*
 * Sends source strings to a cloud machine-translation service and manages the account session used
 * for that. Translate picks one of two paths. The API-key path sends the key with each request.
 * The account path first needs Login to store a session token, which later requests send in a SID
 * header. Both paths convert the task's LCIDs to three-letter codes and fetch the service's
 * language list once, walking the JSON through HandleJObject and HandleJToken to build the
 * supported pairs. They then reject unsupported pairs, POST the text and pass the result to
 * SendTranslation. LoggedIn, _sessionId and _availableLanguagesFetched are shared by all these
 * steps, and LogOut resets the flags so the next fetch starts over.
 */
using WelroVex.Models;
using WelroVex.Extensions;
using Garletor.Core.Globalization.LanguageRegistry;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using Garletor.BestMatchService.Common;

namespace WelroVex
{
    internal class ATProviderGARLETOR : ATProvider
    {
        /// <summary>
        /// Stored in the profile as "Yes" or "No"; any other stored value loads as false.
        /// </summary>
        private bool _noThirdPartyPrompt;
        private readonly ATProviderGARLETORConfiguration _URLConfig;

        /// <summary>
        /// GetRedirectUrl swaps this marker for a one-time token. For example, the base URL plus
        /// "/login?auth=replaceMe&amp;continue=/summary" becomes the base URL plus
        /// "/login?auth=TOKEN&amp;continue=/summary".
        /// </summary>
        private const string TokenPlaceholder = "replaceMe";
        private const string LanguageCloudAutomatedLogin = "/login?auth=" + TokenPlaceholder + "&continue=";
        /// <summary>
        /// A SelectedEngines value equal to this makes TranslateViaAccount leave DomainCode unset.
        /// </summary>
        public readonly string DEFAULT_VERTICAL = "{default}";

        public readonly string ActionLanguageCloudAccountPage = "/summary";
		public readonly string ActionManageVerticalsPage = "/engines";
		public readonly string ActionManageTermbasesPage = "/terminology";

		/// <summary>
		/// Built in the constructor as the instance ID plus the first two dot-separated parts of
		/// the edition string. It stays null when either is missing, and then every Tracking header
		/// carries only the applicationKey.
		/// </summary>
		private string _applicationInstance;

        /// <summary>
        /// Set from the login response token and sent as "LC SID=..." by the account requests.
        /// LogOut does not clear it.
        /// </summary>
        private string _sessionId;

        private HttpRequestHandler _httpRequestHandler;

        /// <summary>
        /// Guards the one-time language fetch. LogOut resets it, and FetchAvailableLanguages sets
        /// it only after a fetch succeeds. The pair list and _supportedLangues are not cleared, so
        /// a refetch appends to them.
        /// </summary>
        private bool _availableLanguagesFetched;

        internal string ApiKey { get; set; }
        internal string UserName { get; set; }
        internal string Password { get; set; }
        internal bool UseAccount { get; set; }
        internal string SessionId { get => _sessionId; }
        internal Subscription Subscription { get; set; }

        /// <summary>
        /// Set by Login and cleared by LogOut or by a 401 in TranslateViaAccount. It picks the
        /// Authorization header in FetchAvailableLanguages and turns off the supported-code filter
        /// in GarletorBeGlobalLanguageCode.
        /// </summary>
        internal bool LoggedIn { get; set; }

        /// <summary>
        /// Keyed by "from-to" codes, such as "ger-fre". Each value is a domain code or
        /// DEFAULT_VERTICAL.
        /// </summary>
        internal Dictionary<string, string> SelectedEngines { get; set; }
        internal IList<string> SelectedTermbases { get; set; }

        /// <summary>
        /// Pairs are ordered: ("ger","fre") does not imply ("fre","ger"). Entries are built by
        /// matching item i of the from list with item i of the to list.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _garletorSupportedLanguagePairs = new List<KeyValuePair<string, string>>();
        private readonly List<string> _tmpGarletorSupportedFromLanguages = new List<string>();
        private readonly List<string> _tmpGarletorSupportedToLanguages = new List<string>();

        /// <summary>
        /// Every "code" string seen in the languages response, without duplicates. When not logged
        /// in, GarletorBeGlobalLanguageCode maps any code not in this list to "".
        /// </summary>
        readonly List<string> _supportedLangues = new List<string>();

        public ATProviderGARLETOR(CPAIApplicationTools apptools, CPAIAddIn addin) : base(apptools, addin, "Language Cloud")
        {
            // A missing XML file yields the defaults from the configuration type's field
            // initializers.
            _URLConfig = ATProviderGARLETORConfiguration.ReadXML(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ATProviderGARLETORConfiguration.xml"));

            _availableLanguagesFetched = false;
            _httpRequestHandler = new HttpRequestHandler();

            _OriginName = Strings.PngName_GARLETOR;

            var instanceId = ApplicationTools.GetInstanceID();
            // An edition string of "A.B.C" with instance ID "ID" gives "ID.A.B". An edition with
            // no dot gives one part, so the instance stays unset and only a log line is written.
            var applicationTools = ApplicationTools.GetEditionString(EditionStringTypes.All).Split('.');
            if (!string.IsNullOrEmpty(instanceId) && applicationTools.Length >= 2) {
                _applicationInstance = string.Format("{0}.{1}.{2}", instanceId, applicationTools[0], applicationTools[1]);
            }
            else {
                ApplicationTools.WriteLog("Could not retrieve instanceId or versionNo correctly.", ATLogType.Information);
            }
        }

        public override bool CanActivate()
        {
            // Activation is never refused here; authentication problems come out later, during
            // Translate.
            return true;
        }

		/// <summary>
		/// Lowercases only to match. Some three-letter codes are rewritten to the alternate forms
		/// used by the service, for example "deu" to "ger" and "nob" to "nor". Any other code is
		/// returned as passed in, case unchanged.
		/// </summary>
		private string passoloToGarletorBeGlobalLanguageCode(string langName)
		{
			switch (langName.ToLowerInvariant()) {
				case "nld":
					return "dut";
				case "deu":
					return "ger";
				case "zho":
					return "chi";
				case "ell":
					return "gre";
				case "ron":
					return "rum";
				case "slk":
					return "slo";
				case "ces":
					return "cze";
				case "msa":
					return "may";
				case "fas":
					return "per";
				case "nob":
					return "nor";
				default:
					return langName;
			}
		}

        /// <summary>
        /// Turns an LCID into the service's three-letter code. Any exception, including one from
        /// the conversion, reaches the caller.
        /// </summary>
        private string GarletorBeGlobalLanguageCode(int lcid)
        {
            try {
                var cultureInfo = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid);
				string threeletterLanguageName = "";
				// A specific culture uses its parent's code, so German (Germany) takes the neutral
				// German culture's "deu", which then maps to "ger".
				if (cultureInfo.IsNeutralCulture) {
					threeletterLanguageName = cultureInfo.ThreeLetterISOLanguageName;
				} else {
					threeletterLanguageName = cultureInfo.Parent.ThreeLetterISOLanguageName;
				}
				threeletterLanguageName = passoloToGarletorBeGlobalLanguageCode(threeletterLanguageName);

                // Without a session, a code absent from the fetched list becomes "". The pair
                // check then fails and the translation is rejected. A logged-in session skips this
                // filter.
                if (!LoggedIn && !_supportedLangues.Contains(threeletterLanguageName))
                {
                    return "";
                }

                return threeletterLanguageName;
            }
            catch (Exception ex) {
                throw ex;
            }
        }
        
        private bool IsLanguagePairSupported(string langSrc, string langTrn) {
			var languagePair = new KeyValuePair<string, string>(langSrc, langTrn);
			return _garletorSupportedLanguagePairs.Contains(languagePair);
        }

        /// <summary>
        /// UseAccount defaults to true when the stored text is missing or not "True" or "False".
        /// For example, "" gives true and "False" gives false.
        /// </summary>
        protected override void LoadProviderSettings()
        {
            _noThirdPartyPrompt = GetProfileString("NoThirdPartyPrompt") == "Yes";
            ApiKey = GetProfileString("APIKey");
            UserName = GetProfileString("LCUserName");
            Password = GetProfileString("LCPassword");
            bool isBool;
            bool useAccount = bool.TryParse(GetProfileString("UseAccount"), out isBool);
            UseAccount = useAccount ? Convert.ToBoolean(GetProfileString("UseAccount")) : true;
            SelectedEngines = JsonOperations.DeserializeDictionary(GetProfileString("SelectedEngines"));
            SelectedTermbases = JsonOperations.DeserializeList(GetProfileString("SelectedTermbases"));
        }

        protected override void SaveProviderSettings()
        {
            // Writes the same keys LoadProviderSettings reads. UseAccount is written as "True" or
            // "False", which bool.TryParse accepts on the next load.
            WriteProfileString("NoThirdPartyPrompt", _noThirdPartyPrompt ? "Yes" : "No");
            WriteProfileString("APIKey", ApiKey);
            WriteProfileString("LCUserName", UserName);
            WriteProfileString("LCPassword", Password);
            WriteProfileString("UseAccount", UseAccount.ToString());
            WriteProfileString("SelectedEngines", JsonOperations.SerializeDictionary(SelectedEngines));
            WriteProfileString("SelectedTermbases", JsonOperations.SerializeList(SelectedTermbases));
        }
        
        /// <summary>
        /// Visits an object's string properties first, then arrays, then nested objects. That way
        /// every "code" at one level is recorded before any deeper one. parentPath holds the
        /// backslash-joined property names from the root.
        /// </summary>
        private void HandleJObject(JObject jObject, string parentPath = "")
        {
            var objectContents = jObject.Properties();
            var strings = objectContents.Where(prop => prop.Value.Type == JTokenType.String);
            var arrays = objectContents.Where(prop => prop.Value.Type == JTokenType.Array);
            var objects = objectContents.Where(prop => prop.Value.Type == JTokenType.Object);

			if (strings.Any()) {
                foreach (var childObject in strings)
                {
                    HandleJToken(childObject.Value, parentPath, childObject.Name);
                }
            }

			foreach (var childObject in arrays) {
                HandleJToken(childObject.Value, parentPath, childObject.Name);
            }

            foreach (var childObject in objects)
            {
                HandleJToken(childObject.Value, parentPath, childObject.Name);
            }
        }

        /// <summary>
        /// Records "code" string values into _supportedLangues, without duplicates, wherever they
        /// occur. They go into the from or to list only when the enclosing path ends in "\from" or
        /// "\to". Arrays are followed only when named "Q1", and other token types are ignored.
        /// </summary>
        private void HandleJToken(JToken jToken, string parentPath, string tokenName)
        {
            string path;
            if (parentPath == string.Empty) {
                path = tokenName;
            }
            else {
                path = parentPath + "\\" + tokenName;
            }
            switch (jToken.Type)
            {
                case JTokenType.Object:
                    HandleJObject((JObject)jToken, path);
                    break;
                case JTokenType.String:
                    if (tokenName == "code")
                    {
                        var propertyValue = jToken.Value<string>();

                        if (!_supportedLangues.Contains(propertyValue)) {
							_supportedLangues.Add(propertyValue);
						}

                        // Example: a root "Q1" array whose first element has a "from" object gives
                        // the path "Q1\Q1.1\from", so that object's "code" goes to the from list.
                        // A "from" object at the root has the path "from" with no backslash, so it
                        // does not match.
                        if (parentPath.EndsWith("\\from")) {
                            _tmpGarletorSupportedFromLanguages.Add(propertyValue);
                        }
                        else if (parentPath.EndsWith("\\to")) {
                            _tmpGarletorSupportedToLanguages.Add(propertyValue);
                        }
                    }
                    break;
                case JTokenType.Array:
                    if (tokenName == "Q1")
                    {
                        var array = (JArray)jToken;
                        for (int ii = 0; ii < array.Count(); ii++)
                        {
                            // Elements get 1-based names ("Q1.1", "Q1.2", ...). They only form the
                            // path, because HandleJToken tests the name for "Q1" only on arrays.
                            HandleJToken(array[ii], path, tokenName + "." + (ii + 1).ToString());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false after logging a failure. Callers then abandon the translation without
        /// touching the task's success flag.
        /// </summary>
        private bool FetchAvailableLanguages()
        {
            try
            {
                var headers = new NameValueCollection();
                // A logged-in session authorizes with its SID. Otherwise the API key is used.
                if (LoggedIn)
                {
                    headers.Add("Authorization", $"LC SID={_sessionId}");
                }
                else
                {
                    headers.Add("Authorization", $"LC apiKey={ApiKey}");
                }

                if (!string.IsNullOrEmpty(_applicationInstance))
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
                }
                else
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
                }
                
                HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.AvailableLanguagesUri, headers, "GET", string.Empty);
                var respObj = _httpRequestHandler.HandleWebRequest(request);
                var parsed = JObject.Parse(respObj);

                HandleJObject(parsed);
                // Matching relies on the from and to lists having the same order and length. If
                // the to list is shorter, ElementAt throws, and the general catch logs it and
                // returns false.
                for (int ii = 0; ii < _tmpGarletorSupportedFromLanguages.Count(); ii++) {
                    var fromLang = _tmpGarletorSupportedFromLanguages.ElementAt(ii);
                    var toLang = _tmpGarletorSupportedToLanguages.ElementAt(ii);
                    _garletorSupportedLanguagePairs.Add(new KeyValuePair<string, string>(fromLang, toLang));
				}
                // Emptied so the next fetch starts its from and to lists empty.
                _tmpGarletorSupportedFromLanguages.Clear();
                _tmpGarletorSupportedToLanguages.Clear();

                _availableLanguagesFetched = true;
            }
            catch (WebException webException)
            {
                HandleError(webException);
                return false;
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
                return false;
            }

            return true;
        }

        public override void Translate(TranslationTask task)
        {
            // UseAccount picks the session path, logging in first if needed. A failed login only
            // sets AuthenticatedInCloud to false and leaves TranslationSuccesful unchanged.
            if (UseAccount)
            {
                if (!LoggedIn)
                {
                    if (!Login())
                    {
                        task.AuthenticatedInCloud = false;
                        return;
                    }
                    task.AuthenticatedInCloud = true;
                    TranslateViaAccount(task);
                }
                else
                {
                    task.AuthenticatedInCloud = true;
                    TranslateViaAccount(task);
                }
            }
            else
            {
                TranslateViaApiKey(task);
            }
        }

        private void TranslateViaApiKey(TranslationTask task)
        {
            try
            {
                // The fetch must come first: without a session, GarletorBeGlobalLanguageCode
                // checks codes against the list this fill.
                if (!_availableLanguagesFetched && !FetchAvailableLanguages())
                {
                    return;
                }

                var headers = new NameValueCollection();
                headers.Add("Authorization", $"LC apiKey={ApiKey}");
                if (!string.IsNullOrEmpty(_applicationInstance))
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
                }
                else
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
                }
                
                var postParams = new Dictionary<string, string>();
                var from = GarletorBeGlobalLanguageCode(task.SrcLang);
                var to = GarletorBeGlobalLanguageCode(task.TrnLang);

                // An unsupported pair, including one with a "" code, throws into the general catch
                // below. That catch logs the message and sets TranslationSuccesful to false.
                if (!IsLanguagePairSupported(from, to)) {
					throw new Exception(Strings.errLCLanguagePair);
				}

				postParams.Add("to", to);
                // "%" is sent as the HTML entity "&#37;", so "50%" goes out as "50&#37;".
                postParams.Add("text", task.SourceString.Replace("%", "&#37;"));
                postParams.Add("from", from);



                var json = JsonConvert.SerializeObject(postParams, Newtonsoft.Json.Formatting.Indented);

                HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.TranslateUri, headers, "POST", json);
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                // A response without a "translation" key throws KeyNotFoundException, which the
                // general catch handles.
                var translation = deserialized["translation"];

                task.TranslationSuccesful = true;
                task.AuthenticatedInCloud = true;
                SendTranslation(task, translation);
            }
            catch (WebException webException)
            {
                task.TranslationSuccesful = false;
                ApplicationTools.WriteLog(Strings.errLCNetworkCommunication + webException.Message, ATLogType.Error);
            }
            catch (Exception ex)
            {
                task.TranslationSuccesful = false;
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }
        }

        /// <summary>
        /// Uses the same codes as the API-key path, unless the language registry offers a
        /// product-specific code. Translates only when SelectedEngines has an entry for the pair;
        /// otherwise it returns without changing the task. On success it leaves
        /// TranslationSuccesful unchanged.
        /// </summary>
        private void TranslateViaAccount(TranslationTask task)
        {
            try
            {
                var from = GarletorBeGlobalLanguageCode(task.SrcLang);
                var to = GarletorBeGlobalLanguageCode(task.TrnLang);

				try {
					// GetCultureInfo(int) yields names such as "de-DE", which serve as the
					// registry lookup keys.
					string srcP = CultureInfo.GetCultureInfo(task.SrcLang).Name;
					string trgP = CultureInfo.GetCultureInfo(task.TrnLang).Name;
                    MappingType mapping = 0;
                    AlternativeLanguageCode AlternativeCode1 = null;
                    AlternativeLanguageCode AlternativeCode2 = null;
                    // Each lookup runs twice, once to test Count and once to take the first match.
                    // The out mapping is ignored.
                    if (LanguageRegistryApi.Instance.GetProductSpecificCodeWithFallback("Passolo 2016", srcP, "LC 2.1", out mapping).Count > 0) {
                        AlternativeCode1 = LanguageRegistryApi.Instance.GetProductSpecificCodeWithFallback("Passolo 2016", srcP, "LC 2.1", out mapping).First<AlternativeLanguageCode>();
                    }
					if (LanguageRegistryApi.Instance.GetProductSpecificCodeWithFallback("Passolo 2016", trgP, "LC 2.1", out mapping).Count > 0) {
						AlternativeCode2 = LanguageRegistryApi.Instance.GetProductSpecificCodeWithFallback("Passolo 2016", trgP, "LC 2.1", out mapping).First<AlternativeLanguageCode>();
					}
					if (AlternativeCode1 != null) {
						from = AlternativeCode1.Code;
					}
					if (AlternativeCode2 != null) {
						to = AlternativeCode2.Code;
					}
				} catch (Exception) {
				}

				// The key format SelectedEngines uses. For example, "ger" and "fre" give
				// "ger-fre".
				var srcTrgPair = from + "-" + to;

                if (SelectedEngines.Count > 0 && SelectedEngines.ContainsKey(srcTrgPair))
                {
                    // The fetch sends the SID header here, because this path runs only with
                    // LoggedIn true.
                    if (!_availableLanguagesFetched && !FetchAvailableLanguages())
                    {
                        return;
                    }

					if (!IsLanguagePairSupported(from, to)) {
						throw new Exception(Strings.errLCLanguagePair);
					}

					var postParams = new TranslationPostParam();
                    postParams.Text = task.SourceString.Replace("%", "&#37;");
                    postParams.From = from;
                    postParams.To = to;
                    if (SelectedEngines[srcTrgPair] != DEFAULT_VERTICAL)
                    {
                        postParams.DomainCode = SelectedEngines[srcTrgPair];
                    }
                    // An empty termbase list leaves TermbaseIds unset, so the serialized request
                    // does not take the list.
                    if (SelectedTermbases.Count > 0)
                    {
                        postParams.TermbaseIds = SelectedTermbases;
                    }
                    var json = JsonConvert.SerializeObject(postParams);

                    var headers = new NameValueCollection();
                    headers.Add("Authorization", $"LC SID={_sessionId}");
                    if (!string.IsNullOrEmpty(_applicationInstance)) {
                        headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
                    } else {
                        headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
                    }

                    HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.TranslateUri, headers, "POST", json);
                    var result = _httpRequestHandler.HandleWebRequest(request);
                    var deserialized = JsonConvert.DeserializeObject<SingleTranslationResponse>(result);
                    SendTranslation(task, deserialized.Translation);
                }
            }
            catch (WebException webException)
            {
                task.TranslationSuccesful = false;
                // A 401 is recognized from the exception text. Clearing LoggedIn makes the next
                // Translate log in again.
                if (webException.Message.Contains("(401)") && webException.Message.Contains("Unauthorized")) {
                    LoggedIn = false;
                }
                ApplicationTools.WriteLog(Strings.errLCNetworkCommunication + webException.Message, ATLogType.Error);
            }
            catch (Exception ex)
            {
                task.TranslationSuccesful = false;
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }
        }

        /// <summary>
        /// Returns true only after the token is stored. The flags are set after QuerySubscription,
        /// whose own failures are logged but still let the login succeed.
        /// </summary>
        public bool Login()
        {
            try
            {
                // This checks only for empty strings; a null value is not caught here.
                if (UserName == string.Empty || Password == string.Empty)
                {
                    ApplicationTools.WriteLog(Strings.errMissingLoginCredentials, ATLogType.Information);
                    return false;
                }

                var postParams = new Dictionary<string, string>() { { "email", UserName }, { "password", Password } };
                var json = JsonConvert.SerializeObject(postParams);

                var headers = new NameValueCollection();
                if (!string.IsNullOrEmpty(_applicationInstance))
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
                }
                else
                {
                    headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
                }

                HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.LoginUri, headers, "POST", json);
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<LoginResponse>(result);
                _sessionId = deserialized.Token;
                // Must follow the token assignment, because QuerySubscription sends the new SID.
                QuerySubscription();

                LoggedIn = true;
                Activated = true;

                return true;
            }
            catch (WebException webException)
            {
                HandleError(webException);

                return false;
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Gets the one-time token for the automatic web login. It returns null on failure;
        /// a failure without a response is logged from the exception message.
        /// </summary>
        public string GetUniqueAuthenticationToken()
        {
            var headers = new NameValueCollection();
            headers.Add("Authorization", $"LC SID={_sessionId}");
            if (!string.IsNullOrEmpty(_applicationInstance))
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
            }
            else
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
            }

            HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.UniqueTokenUri, headers, "GET", string.Empty);
            try
            {
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<TokenResponse>(result);
                return deserialized.Token;
            }
            catch (WebException webException)
            {
                HandleError(webException);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }

            return null;
        }

        /// <summary>
        /// Returns null after logging on failure. It uses the same session and tracking headers as
        /// the other account queries.
        /// </summary>
        public ViewLanguageExpertiseResponse GetLanguages()
        {
            var headers = new NameValueCollection();
            headers.Add("Authorization", $"LC SID={_sessionId}");
            if (!string.IsNullOrEmpty(_applicationInstance))
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
            }
            else
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
            }

            HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.LanguagesUri, headers, "GET", string.Empty);
            try
            {
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<ViewLanguageExpertiseResponse>(result);
                return deserialized;
            }
            catch (WebException webException)
            {
                HandleError(webException);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }

            return null;
        }

        /// <summary>
        /// Reads the verticals endpoint into the same response type as GetLanguages, returning null
        /// after logging on failure.
        /// </summary>
        public ViewLanguageExpertiseResponse GetVerticals()
        {
            var headers = new NameValueCollection();
            headers.Add("Authorization", $"LC SID={_sessionId}");
            if (!string.IsNullOrEmpty(_applicationInstance))
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
            }
            else
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
            }

            HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.VerticalsUri, headers, "GET", string.Empty);
            try
            {
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<ViewLanguageExpertiseResponse>(result);
                return deserialized;
            }
            catch (WebException webException)
            {
                HandleError(webException);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }

            return null;
        }

        /// <summary>
        /// On failure Subscription keeps its previous value, which can be null before the first
        /// success.
        /// </summary>
        public void QuerySubscription()
        {
            var headers = new NameValueCollection();
            headers.Add("Authorization", $"LC SID={_sessionId}");
            if (!string.IsNullOrEmpty(_applicationInstance))
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
            }
            else
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
            }

            HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.SubscriptionUri, headers, "GET", string.Empty);
            try
            {
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<SubscriptionResponse>(result);
                Subscription = deserialized.Subscription;
            }
            catch (WebException webException)
            {
                HandleError(webException);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }
        }

        /// <summary>
        /// Returns null after logging on failure, so callers must check the result before use.
        /// </summary>
        public ViewTermbasesResponse GetTermbases()
        {
            var headers = new NameValueCollection();
            headers.Add("Authorization", $"LC SID={_sessionId}");
            if (!string.IsNullOrEmpty(_applicationInstance))
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey} applicationInstance={_applicationInstance}");
            }
            else
            {
                headers.Add("Tracking", $"applicationKey={_URLConfig.ApplicationKey}");
            }

            HttpWebRequest request = _httpRequestHandler.CreateWebRequest(_URLConfig.TermbasesUri, headers, "GET", string.Empty);

            try
            {
                var result = _httpRequestHandler.HandleWebRequest(request);
                var deserialized = JsonConvert.DeserializeObject<ViewTermbasesResponse>(result);

                return deserialized;
            }
            catch (WebException webException)
            {
                HandleError(webException);
            }
            catch (Exception ex)
            {
                ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
            }

            return null;
        }

        /// <summary>
        /// With no action it returns the base URL. With an action but no session it returns the
        /// base URL plus the action. With a session it returns the automated-login URL. If the
        /// token request fails, the null token makes Replace remove the placeholder, leaving
        /// "auth=" empty.
        /// </summary>
        public string GetRedirectUrl(string requiredAction = null) {
            if (requiredAction != null) {
                if (LoggedIn)
                {
                    return (_URLConfig.LanguageCloudUrl + LanguageCloudAutomatedLogin + requiredAction).Replace(TokenPlaceholder, GetUniqueAuthenticationToken());
                }
                return _URLConfig.LanguageCloudUrl + requiredAction;
            }

            return _URLConfig.LanguageCloudUrl;
        }

        /// <summary>
        /// Logs the message from the service's JSON error body. A body that is not in that shape is
        /// logged as the parse exception instead.
        /// </summary>
        /// <summary>
        /// Logs the service's error from the exception's response, or the exception message when
        /// a connection-level failure left no response.
        /// </summary>
        protected void HandleError(WebException webException)
        {
            if (webException.Response != null)
            {
                HandleError(webException.Response);
            }
            else
            {
                ApplicationTools.WriteLog(webException.Message, ATLogType.Error);
            }
        }

        protected void HandleError(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string errorContent = reader.ReadToEnd();

                try
                {
                    var deserialized = JsonConvert.DeserializeObject<ExceptionResponse>(errorContent);
                    ApplicationTools.WriteLog(Strings.errLCNetworkCommunication + deserialized.Message, ATLogType.Error);
                }
                catch (Exception ex)
                {
                    ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
                }
            }
        }

        /// <summary>
        /// Keeps _sessionId and Subscription. Because the fetch flag is cleared, the next fetch
        /// runs again, and without a session it sends the API key.
        /// </summary>
        public void LogOut()
        {
            LoggedIn = false;
            _availableLanguagesFetched = false;
            Activated = false;
        }

        public bool ValidSubscription()
        {
            // Compares the end date with local time. A missing subscription counts as invalid.
            return Subscription != null && Subscription.CurrentSubscriptionDetails.EndDate > DateTime.Now;
        }
    }
}
