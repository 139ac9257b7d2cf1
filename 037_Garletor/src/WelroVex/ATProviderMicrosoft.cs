/*
 * Translates through the Microsoft Translator OData service, using a TranslatorContainer client
 * whose credentials carry the API key. The client is built lazily on the first Translate call,
 * which also downloads the list of supported language codes. Windows language IDs are then mapped
 * to those codes through CultureInfo and cached per ID. Consent prompting, profile-stored settings
 * and the monthly character count work as in the Google v2 provider, with a default cap of
 * 2,000,000 characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Globalization;
using System.Data.Services.Client;

namespace WelroVex
{
    internal class ATProviderMicrosoft : ATProvider
    {
        #region fields and properties

        private bool _NoThirdPartyPrompt;
        internal string APIKey  { get; set; }

        internal bool UseLimit  { get; set; }
        internal int  LimitChars { get; set; }

        #endregion

        /// <summary>
        /// Null until the first successful CreateLanguageServiceClient, and null again after a
        /// failed one, so creation is retried on the next Translate.
        /// </summary>
        private Microsoft.TranslatorContainer _TranslatorContainer;
        /// <summary>
        /// Supported codes fetched from the service. IsValidLanguage reads this array, so it may
        /// only be used after creation succeeded.
        /// </summary>
        private Microsoft.Language[] _ValidLanguages;
        private const string _MicrosoftTranslatorUri = "https://api.datamarket.azure.com/Bing/MicrosoftTranslator/v1/Translate";

        /// <summary>
        /// Per-LCID cache of resolved codes. It also holds empty results for unsupported languages,
        /// so a failed lookup is not repeated.
        /// </summary>
        Dictionary<int, string> _LanguageNames = new Dictionary<int, string>();

        #region Translator container

        /// <summary>
        /// Returns at once when a client already exists. Otherwise it builds one and fetches the
        /// language list in the same step. Any exception clears the client, is passed to
        /// ReportFatalError and yields false.
        /// </summary>
        private bool CreateLanguageServiceClient()
        {
            if (_TranslatorContainer != null)
                return true;

            try
            {
                Uri uri = new Uri(_MicrosoftTranslatorUri);

                // Create container service context using the service endpoint URI and the account key. 
                _TranslatorContainer = new Microsoft.TranslatorContainer(uri);

                // The API key serves as both user name and password.
                _TranslatorContainer.Credentials = new NetworkCredential(APIKey, APIKey);

                // Create query to get languages list.
                var query = _TranslatorContainer.GetLanguagesForTranslation();

                // Get languages list.
                _ValidLanguages = query.Execute().ToArray();

                return true;
            }
            catch (Exception exception)
            {
                _TranslatorContainer = null;
                ReportFatalError(exception.Message);
                return false;
            }
        }

        private bool IsValidLanguage(string name)
        {
            // Compares the name exactly, and case-sensitively, against each supported code.
            foreach (var l in _ValidLanguages)
                if (l.Code == name)
                    return true;
            return false;
        }

        private string GetLanguageName(int lcid)
        {
            if (_LanguageNames.ContainsKey(lcid))
                return _LanguageNames[lcid];
            string res = "";
            try
            {
                // Tries the culture's own name first, then its parent: if pt-BR were not listed
                // but pt were, pt is returned. Conversion errors are swallowed and leave the empty
                // result.
                System.Globalization.CultureInfo culture = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid, null);
                if (IsValidLanguage(culture.Name))
                    res = culture.Name;
                else if (culture.Parent != null && IsValidLanguage(culture.Parent.Name))
                    res = culture.Parent.Name;
            }
            catch(Exception)
            {
            }
            // Stored even when empty; Translate treats an empty result as an unsupported language.
            _LanguageNames[lcid] = res;
            return res;
        }

        #endregion 

        #region Constructor

        public ATProviderMicrosoft(Pass.AddIn.Core.CPAIApplicationTools apptools, Pass.AddIn.Core.CPAIAddIn addin) : base(apptools, addin, "Microsoft Translator")
        {
            _OriginName = Strings.originMicrosoft;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Shows the consent dialog unless the user chose not to be asked again; that choice is
        /// saved only when the answer is Yes.
        /// </summary>
        public override bool CanActivate()
        {
            if (_NoThirdPartyPrompt)
                return true;
            using (PromptMicrosoftBing dlg = new PromptMicrosoftBing())
            {
                dlg.Text += ProviderName;
                DialogResult res = dlg.ShowDialog();
                if (res == DialogResult.Yes && dlg.chkNotAgain.Checked)
                {
                    _NoThirdPartyPrompt = true;
                    SaveProviderSettings();
                }
                if (res != DialogResult.Yes)
                    return false;
            }
            return true;
        }

        protected override void LoadProviderSettings()
        {
            _NoThirdPartyPrompt = GetProfileString("NoThirdPartyPrompt") == "Yes";
            APIKey = GetProfileString("APIKey");
            UseLimit = GetProfileString("UseLimit") == "Yes";
            LimitChars = GetProfileInt("LimitChars", 2000000);
        }

        protected override void SaveProviderSettings()
        {
            WriteProfileString("NoThirdPartyPrompt", _NoThirdPartyPrompt?"Yes":"No");
            WriteProfileString("APIKey", APIKey);
            WriteProfileString("UseLimit", UseLimit ? "Yes" : "No");
            WriteProfileInt("LimitChars", LimitChars);
        }

        public int GetCurrentCharacterCount()
        {
            int lastchars = GetProfileInt("CountCharacter", 0);
            int lastmonth = GetProfileInt("CountMonth", 0);

            // Same monthly reset as the Google provider: a change in the year*100+month key zeroes
            // the running count.
            int month = DateTime.Now.Year * 100 + DateTime.Now.Month;
            if (month != lastmonth)
            {
                lastchars = 0;
                WriteProfileInt("CountMonth", month);
            }

            return lastchars;
        }

        public bool CheckLimit(int len)
        {
            int lastchars = GetCurrentCharacterCount();
            lastchars += len;

            // Reaching the cap refuses the string and leaves the stored count as it was.
            if (UseLimit && lastchars >= LimitChars)
                return false;

            WriteProfileInt("CountCharacter", lastchars);

            return true;
        }

        #endregion

        #region Translating

        public override void Translate(TranslationTask task)
        {
            try
            {
                // The client is created before the key is checked. When creation fails, the error
                // has already been reported, so Translate simply returns.
                if (!CreateLanguageServiceClient())
                    return;
                if (string.IsNullOrEmpty(APIKey))
                {
                    throw new Exception(Strings.errBingAPIKey);
                }

                // Characters are counted before language mapping, so a task dropped for an
                // unsupported language still adds to the count.
                if (!CheckLimit(task.SourceString.Length))
                    throw new Exception(Strings.errBingLimitExtended);
                string lang1 = GetLanguageName(task.SrcLang);
                string lang2 = GetLanguageName(task.TrnLang);
                // An empty code means the service does not offer that language, and the task is
                // skipped without a log entry.
                if (lang1 == "" || lang2 == "")
                    return;
                // The target code lang2 is passed before the source code lang1.
                List<Microsoft.Translation> results = _TranslatorContainer.Translate(task.SourceString, lang2, lang1).Execute().ToList();

                // Get first translation from the result.
                var translatedText = results.Count > 0 ? results.First().Text : null;

                SendTranslation(task, translatedText, "");
            }
            catch (Exception exception)
            {
                // Unlike the Google provider, this provider logs errors whatever the task's
                // MinMatch.
                ApplicationTools.WriteLog(exception.Message, ATLogType.Error);
            }
        }

        #endregion

    }
}
