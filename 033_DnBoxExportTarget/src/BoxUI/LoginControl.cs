/*
 * Runs the Box OAuth2 sign-in inside an embedded browser and reports the outcome through
 * LoginResult. The constructor opens the authorize page; browser_Navigated waits for the redirect
 * host, shows any error and passes the returned code to authenticateBoxService. That method
 * exchanges the code for a token, loads the per-user settings, fills in and stores the account
 * data, and sets up the collaboration service. On any failure it clears the tokens and raises
 * LoginResult with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Box.V2.Auth;
using Pass.AddIn.Core;
using DnBoxExportTarget;

using System.Collections.Specialized;
using Garletor.Lc.Connector.Common.Contract.Authorization;

namespace DnBoxExportTarget.BoxUI
{
    public partial class LoginControl : UserControl
    {
        /// <summary>
        /// The browser fills the whole control and carries the user through the Box authorization
        /// pages.
        /// </summary>
        private WebBrowser browser;

        /// <summary>
        /// Raised with true or false after a code exchange; an error shown in browser_Navigated
        /// does not raise it.
        /// </summary>
        public event EventHandler<bool> LoginResult;
        
        /// <summary>
        /// Host of the OAuth redirect URI; the same value, with https added, is sent in the
        /// authorize request and saved on the account.
        /// </summary>
        readonly string redirect_URI_HOST = "www.box.com";
        readonly string clientId = "YOUR_CLIENT_ID";
        readonly string clientSecret = "YOUR_CLIENT_SECRET";

        public LoginControl()
        {
            InitializeComponent();
            
            browser = new WebBrowser();

            browser.Dock = DockStyle.Fill;

            browser.Navigated += new WebBrowserNavigatedEventHandler(browser_Navigated);

            this.Controls.Add(browser);

            // Asks Box for an authorization code and sends the browser to redirect_URI_HOST when
            // done, which is what browser_Navigated watches for.
            browser.Navigate(
                new Uri("https://account.box.com/api/oauth2/authorize" +
                "?response_type=code" +
                "&client_id=" + clientId +
                "&redirect_uri=https://" + redirect_URI_HOST
            ));
        }

        /// <summary>
        /// Runs after each navigation; only pages on the redirect host are examined, so the Box
        /// sign-in pages pass through unchanged.
        /// </summary>
        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url.Host == redirect_URI_HOST)
            {
                NameValueCollection queryStrings = HttpUtility.ParseQueryString(e.Url.Query);

                // An error parameter in the redirect is shown to the user and the flow stops there
                // without raising LoginResult.
                if (queryStrings.AllKeys.Contains("error"))
                {
                    MessageBox.Show("Error connecting to Box.com: " + queryStrings["error"] + " " + queryStrings["error_description"]);
                    return;
                }

                if (queryStrings.AllKeys.Contains("code"))
                {
                    authenticateBoxService(queryStrings["code"]);
                }
            }
        }

        async private void authenticateBoxService(string code)
        {
            // Nothing happens for a null code, and LoginResult is not raised.
            if (code == null)
            {
                return;
            }

            try
            {

                // Makes sure an Account exists before the exchange, so the catch block has one to
                // clear if a step before the settings swap fails.
                if (AddInComponent.BoxAddinSettings.BoxAccount == null)
                {
                    AddInComponent.BoxAddinSettings.BoxAccount = new Account();
                }

                // Only the client id and secret are needed for the code exchange; the token data
                // is added afterwards so the same dictionary can be used for the user lookup.
                var settings = new Dictionary<string, string>();
                settings.Add("client_id", clientId);
                settings.Add("client_secret", clientSecret);

                //Exchange the code for a token and configure the setting for box service
                OAuthToken token = await AddInComponent.BoxService.Authenticate(settings, code);
                

                settings.Add("access_token", token.AccessToken);
                settings.Add("refresh_token", token.RefreshToken);
                settings.Add("redirect_uri", "https://" + redirect_URI_HOST);
                settings.Add("expires_in", token.Expires.ToString());

                // Expiry is now plus Expires seconds, stored as a tick count; for example Expires
                // 3600 adds 36,000,000,000 ticks, since a tick is 100 ns.
                DateTime expiryDate = DateTime.Now;
                expiryDate = expiryDate.AddSeconds(token.Expires);
                
                settings.Add("expiry_date", expiryDate.Ticks.ToString());
                settings.Add("token_type", token.TokenType);

                var currentUser = await AddInComponent.BoxService.GetUserCurrentData(settings);

                // Settings are kept per login in the data folder, with the login put directly in
                // front of settings.dat, so login user1 gives user1settings.dat; this replaces the
                // settings object and loads what was saved before.
                AddInComponent.BoxAddinSettings = new Settings(AddInComponent.AddIn.GetDataFolder() + "\\" + currentUser.Login + "settings.dat");
                AddInComponent.BoxAddinSettings.loadSettings();

                // Stores the last user's login in the application settings and saves them straight
                // away.
                Properties.Settings.Default.LastUser = currentUser.Login;
                Properties.Settings.Default.Save();

                // These values are written after loadSettings, so the fresh token data overrides
                // whatever the loaded file held.
                AddInComponent.BoxAddinSettings.BoxAccount.UserEmailAddress = currentUser.Login;
                AddInComponent.BoxAddinSettings.BoxAccount.AuthToken = token.AccessToken;
                AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken = token.RefreshToken;
                AddInComponent.BoxAddinSettings.BoxAccount.RedirectUri = "https://" + redirect_URI_HOST;
                AddInComponent.BoxAddinSettings.BoxAccount.Expires = token.Expires.ToString();
                AddInComponent.BoxAddinSettings.BoxAccount.ExpiryDate = expiryDate.Ticks.ToString();
                AddInComponent.BoxAddinSettings.BoxAccount.TokenType = token.TokenType;
                AddInComponent.BoxAddinSettings.BoxAccount.ClientId = clientId;
                AddInComponent.BoxAddinSettings.BoxAccount.ClientSecret = clientSecret;
                AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = true;


                // The shared collaboration service gets the new account settings, because later
                // page actions use it without passing settings.
                AddInComponent.BoxCollaborationService.ApplySetting(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());

                //Trigger login result event so the main control knows what to next
                if (LoginResult != null)
                {
                    // The result reports IsConnectionValid rather than plain success, so a
                    // completed exchange can still report false.
                    LoginResult(this, await AddInComponent.BoxService.IsConnectionValid());
                }
            }
            catch (Exception e)
            {
                // On failure the tokens are emptied and LoggedIn is cleared, then the error is
                // logged and LoginResult reports false.
                AddInComponent.BoxAddinSettings.BoxAccount.AuthToken = String.Empty;
                AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken = String.Empty;
                AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = false;
                AddInComponent.AppTools.WriteLog(e.Message, ATLogType.Error);                
                if (LoginResult != null)
                {
                    LoginResult(this, false);
                }
            }
           
        }
    }
}
