/*
 * Manages the signed-in session and account selection through a support object rooted in a data
 * folder, and exposes that session's API server and token. It also lists translation engines and
 * runs text translations. Call SetAccount before InitAsync, because SetAccounts uses
 * SelectedAccount to pick the matching entry, and IsLoggedIn depends on that match. Translate
 * hands work to the shared Translation instance, passing this object as the client, and records
 * any exception in LastError instead of throwing. GetEngines passes this object to the resources
 * client and wraps each returned engine for display.
 */
using CloudAccess;
using CloudPlatform.Common;
using WelroVex.LC.Translation;
using Garletor.BestMatchService.Client.Account;
using Garletor.BestMatchService.Common.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WelroVex.LC
{
    /// <summary>
    /// Automatically translate by using Language Cloud
    /// </summary>
    public class LCMain : ILCClient
    {
        private LanguageCloudSupport LCSupport;

        public LCValidatedAcount Accounts;
        public LCMainTranslation Translation = new LCMainTranslation();

        public string SelectedAccount;

        /// <summary>
        /// Error during last action
        /// </summary>
        public Exception LastError { get; set; }

        public LCMain(string autoTranslationDataPath)
        {
            // Points the data folder at a sibling add-in folder, for example
            // "...\AddIn\AutoTranslation" becomes "...\AddIn\CloudExportTool"; a path without that
            // segment is used unchanged.
            var path = autoTranslationDataPath.Replace("\\AddIn\\AutoTranslation", "\\AddIn\\CloudExportTool");

            // The folder is created before the support object is built on it; this does nothing if
            // the folder already exists.
            Directory.CreateDirectory(path);

            LCSupport = new LanguageCloudSupport(path);
        }

        internal bool IsLoggedIn()
        {
            return Accounts?.Account != null;
        }

        public async Task<bool> InitAsync()
        {
            var response = await LCSupport.TryLoginAsync();

            // Returns true once the login attempt completes; whether an account was actually
            // chosen is reported by IsLoggedIn, not by this result.
            SetAccounts(response.Data);

            return true;
        }

        private void SetAccounts(LCValidatedAcount accounts)
        {
            Accounts = accounts;

            if (Accounts != null)
            {
                // Find yields null when no id matches or SelectedAccount is unset, which leaves
                // IsLoggedIn false.
                var acount = Accounts.Accounts.Find(item => item.id.Equals(SelectedAccount));

                Accounts.Account = acount;
            }
        }

        internal async Task Login()
        {
            var result = await LCSupport.Login(true);

            // Unlike InitAsync, this stores the list without choosing Account from
            // SelectedAccount.
            Accounts = result.Data;
        }

        internal async Task LogoutAsync()
        {
           await LCSupport.Logout();
            // Accounts is cleared only after the logout call finishes, so an exception from Logout
            // leaves the current state in place.
            Accounts = null;
        }

        public string GetApiUrl()
        {
            // Both values are read from the support object's config on every call and are not
            // cached here.
            var config = LCSupport.GetConfig();

            return config.Server.ApiServer;
        }

        public string GetAccessToken()
        {
            var config = LCSupport.GetConfig();
            return config.Token.Token;
        }

        public string Translate(TranslationEngineInfo engine, string text)
        {
            try
            {
                // LastError is reset first so that GetLastError reports only the latest call; a
                // null result with no LastError means no translation came back.
                LastError = null;

                return Translation.Translate(engine, text, this);
            }
            catch (Exception ex)
            {
                LastError = ex;
            }

            return null;
        }

        public string GetLastError()
        {
            if (LastError != null)
                return LastError.Message;
            return null;
        }

        public List<LCTranslationEngine> GetEngines()
        {
            // The resources client receives this object as its client. Exceptions here propagate
            // to the caller and are not stored in LastError.
            var client = new TranslationResourcesServiceClient(
                Garletor.BestMatchService.Common.ApiContext.Current.TranslationResourcesCache,
                this);

            List<TranslationEngine> translationEngines = client.GetTranslationEngines();

            List<LCTranslationEngine> engines = new List<LCTranslationEngine>();

            foreach (var engine in translationEngines)
            {
                var lcEngine = new LCTranslationEngine(engine);

                engines.Add(lcEngine);
            }

            return engines;
        }

        internal void SetAccount(string account)
        {
            SelectedAccount = account;
        }

        internal string GetAccount()
        {
            return SelectedAccount;
        }
    }
}
