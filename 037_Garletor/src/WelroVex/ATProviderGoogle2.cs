/*
 * Sends one source string per task to the Google Translate v2 API through the Google client
 * library and passes each returned translation to SendTranslation. Before a request goes out, the
 * user must have given consent in CanActivate, an API key must be present, and there must be room
 * under an optional monthly character limit. Settings and the running character count live in the
 * provider's profile entries. They are read by LoadProviderSettings and written back as "Yes"/"No"
 * strings and integers. Windows language IDs become Google codes by way of CultureInfo.
 */
using System;
using System.Collections.Generic;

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
    internal class ATProviderGoogle2 : ATProvider
    {
        #region fields and properties

        private bool _NoThirdPartyPrompt;
        internal string APIKey { get; set; }
        // Address of the service (empty: Google's own); set in the settings to reach another server.
        internal string ServiceUrl { get; set; }

        internal bool UseLimit { get; set; }
        internal int LimitChars { get; set; }

        #endregion

        #region Constructor

        public ATProviderGoogle2(Pass.AddIn.Core.CPAIApplicationTools apptools, Pass.AddIn.Core.CPAIAddIn addin) : base(apptools, addin, "Google Translate v2")
        {
            _OriginName = "{{Google}}";
        }

        #endregion

        #region Settings

        /// <summary>
        /// Returns true only after a Yes answer, or when the prompt was turned off earlier. The
        /// dialog title gets ProviderName appended, and the opt-out is saved at once, but only
        /// together with a Yes.
        /// </summary>
        public override bool CanActivate()
        {
            if (_NoThirdPartyPrompt)
                return true;

            using (ThirdPartyPrompt dlg = new ThirdPartyPrompt())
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
            ServiceUrl = GetProfileString("ServiceUrl");
            UseLimit = GetProfileString("UseLimit") == "Yes";
            // Without a stored value the cap defaults to 1,000,000 characters, and it applies only
            // when UseLimit is on.
            LimitChars = GetProfileInt("LimitChars", 1000000);
        }

        protected override void SaveProviderSettings()
        {
            WriteProfileString("NoThirdPartyPrompt", _NoThirdPartyPrompt ? "Yes" : "No");
            WriteProfileString("APIKey", APIKey);
            WriteProfileString("UseLimit", UseLimit ? "Yes" : "No");
            WriteProfileInt("LimitChars", LimitChars);
        }

        public int GetCurrentCharacterCount()
        {
            int lastchars = GetProfileInt("CountCharacter", 0);
            int lastmonth = GetProfileInt("CountMonth", 0);

            // Year times 100 plus month gives a six-digit key that changes every month. When it
            // changes, the count is treated as zero and the new key is stored, while the zero
            // itself is only written by a later successful CheckLimit.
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

            // The limit is hit on reaching it, not only on passing it. With 999,990 characters
            // counted, a 10-character string makes 1,000,000 and is refused under the default cap,
            // and the stored count stays as it was. With UseLimit off, every length is added.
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
                if (string.IsNullOrEmpty(APIKey))
                {
                    throw new Exception("Google Translate v2 needs an API key. [[cmd:addinsetup:AutoTranslation|Click here]] to enter your API key.");
                }
                // The length is counted before the request is sent, so it stays counted even if
                // the request later throws.
                if (!CheckLimit(task.SourceString.Length))
                    throw new Exception("Google Translate v2 monthly character limit has been reached.");

                var service = new Google.Apis.Translate.v2.TranslateService(new Google.Apis.Services.BaseClientService.Initializer
                {
                    ApiKey = APIKey,
                    BaseUri = string.IsNullOrEmpty(ServiceUrl) ? null : ServiceUrl
                });

                // trg holds the source language code and trn the target code. trn is passed to
                // List, and trg is set as Source.
                string trg = GetGoogleLanguage(task.SrcLang);
                string trn = GetGoogleLanguage(task.TrnLang);

                var extResult = service.Translations.List(new[] { task.SourceString }, trn);
                extResult.Source = trg;

                var extTrans = extResult.Execute();
                // A single input string is sent, and each translation returned is passed on
                // separately.
                foreach (var t in extTrans.Translations)
                {
                    SendTranslation(task, t.TranslatedText, "");
                }
            }
            catch (Exception exception)
            {
                // Every error ends here, including the missing-key and limit messages; it is at
                // most logged and never rethrown to the caller.
                if (task.MinMatch<100) // MinMatch==100 is ApplyTM during auto propagation
                    ApplicationTools.WriteLog(exception.Message, ATLogType.Error);
            }
        }

        #endregion

        #region PRIMARYLANGID function https://msdn.microsoft.com/en-us/library/dd318693.aspx

        /// <summary>
        /// Bit helpers for language IDs: the low 10 bits are the primary part and the rest is the
        /// sublanguage. For example, 0x0C0A gives primary 0x0A and sub 3, and MAKELANGID(0x0A, 3)
        /// rebuilds 0x0C0A.
        /// </summary>
        private static int PRIMARYLANGID(int lgid) { return lgid & 0x3ff; }
        private static int SUBLANGID(int lgid) { return lgid >> 10/*PRIMARYLANGID_SHIFT*/; }
        private static int MAKELANGID(int primary, int sub)
        {
            return (((ushort)sub) << 10/*PRIMARYLANGID_SHIFT*/) | ((ushort)primary);
        }
        #endregion

        #region Get Google language code

        private string GetGoogleLanguage(int lcid)
        {
            System.Globalization.CultureInfo ci = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid, null);
            // Only the zh-TW culture keeps its full name, in its own casing. Every other culture
            // is cut to its two-letter code, so pt-BR becomes pt.
            if (ci.Name.ToLowerInvariant() == "zh-tw")
                return ci.Name;

            return ci.TwoLetterISOLanguageName;
        }

        #endregion
    }
}
