/*
 * Runs the Box OAuth authorization-code sign-in inside an embedded browser and reports the outcome
 * through LoginResult. The constructor opens the authorize page with the client id, a fixed
 * redirect host and a random state value. Each navigation toward that host goes to handleRedirect,
 * which checks the state and then either shows the returned error or passes the code to
 * authenticateBoxService. That method exchanges the code for tokens, switches the add-in's shared
 * settings to the signed-in user's own file and stores the tokens in its account. It then raises
 * LoginResult with the result of a connection check, or with false if any step threw.
 */
using Box.V2.Models;
using Garletor.Lc.Connector.Common.Contract.Authorization;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace DnBoxExportTarget
{
    public class LoginForm : Form
    {
        /// <summary>
        /// Raised when the code exchange ends: true only when the follow-up connection check
        /// succeeds, false when any step of the exchange threw.
        /// </summary>
        public event EventHandler<bool> LoginResult;
        private WebBrowser browser;
        /// <summary>
        /// Kept from the constructor; sent in the authorize URL and again in the token request
        /// dictionary.
        /// </summary>
        private string clientId;
        private string clientSecret;
        private System.ComponentModel.IContainer components = null;

        //the URI that Box.com will redirect the browser to when authentication is complete
        private readonly string redirect_URI_HOST = "www.google.ro";

        //random value sent with the authorization request and expected back on the redirect
        private readonly string state = createState();


        public LoginForm(string clientId, string clientSecret)
        {
            InitializeComponent();

            this.clientId = clientId;
            this.clientSecret = clientSecret;

            browser = new WebBrowser();
            browser.Dock = System.Windows.Forms.DockStyle.Fill;
            browser.Navigating += browser_Navigating;
            browser.Navigated += browser_Navigated;
            Controls.Add(browser);

            browser.Navigate(new Uri("https://account.box.com/api/oauth2/authorize?response_type=code&client_id="
                + clientId + "&redirect_uri=https://" + redirect_URI_HOST + "&state=" + state));

        }

        /// <summary>
        /// Fills 32 bytes from the cryptographic generator and renders them as uppercase hex.
        /// BitConverter.ToString gives pairs such as "0A-FF", and stripping the dashes yields
        /// "0AFF", so the result is always 64 characters.
        /// </summary>
        private static string createState()
        {
            byte[] bytes = new byte[32];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// Fires before the browser loads a page; only URLs on the redirect host are acted on, and
        /// anything else loads normally.
        /// </summary>
        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url != null && e.Url.Host == redirect_URI_HOST)
            {
                //the redirect is handled here and the page itself is not loaded
                e.Cancel = true;
                handleRedirect(e.Url);
            }
        }

        /// <summary>
        /// Passes every completed navigation to handleRedirect, which ignores any URL whose host is
        /// not the redirect host.
        /// </summary>
        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            handleRedirect(e.Url);
        }

        private void handleRedirect(Uri url)
        {

            //This runs after the successful send of the entered Box.com
            //credentials.  We check the destination URI, looking for an "error"
            //or "code" parameter.  These will determine which action to take.

            if (url != null && url.Host == redirect_URI_HOST)
            {
                // For example "?code=abc&state=9F" yields the keys code and state; a missing key
                // reads as null.
                NameValueCollection queryParameters = HttpUtility.ParseQueryString(url.Query);

                // Ordinal comparison against this form's own state; a missing or altered state
                // returns without showing anything or exchanging a code.
                if (!string.Equals(queryParameters["state"], state, StringComparison.Ordinal))
                {
                    return;
                }

                // An error takes precedence when both error and code are present; with neither
                // present, nothing happens.
                if (queryParameters.AllKeys.Contains("error")) //Box.com returned an error message
                {
                    MessageBox.Show("Error connecting to Box.com: " + queryParameters["error"] + " " + queryParameters["error_description"]);

                }
                else if (queryParameters.AllKeys.Contains("code"))//we got the authorization code from Box.com
                {
                    authenticateBoxService(queryParameters["code"]);
                }
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it, and its outcome is reported only through
        /// LoginResult. A null code returns without raising the event.
        /// </summary>
        private async void authenticateBoxService(String code)
        {
            if (code == null)
                return;

            try
            {
                // Makes sure an account object exists, so the catch block can clear tokens if the
                // exchange fails before the settings are replaced further down.
                if (AddInComponent.BoxAddinSettings.BoxAccount == null)
                {
                    AddInComponent.BoxAddinSettings.BoxAccount = new Account();
                }

                IDictionary<string, string> settings = new Dictionary<string, string>();
                settings.Add("client_id", clientId);
                settings.Add("client_secret", clientSecret);

                // At this point only client_id and client_secret are in the dictionary; the token
                // fields are added after the exchange for the user lookup.
                OAuthToken tokenResponse = await AddInComponent.BoxService.Authenticate(settings, code, new CancellationToken());

                settings.Add("access_token", tokenResponse.AccessToken);
                settings.Add("refresh_token", tokenResponse.RefreshToken);
                settings.Add("redirect_uri", "https://" + redirect_URI_HOST);
                settings.Add("expiry_date", tokenResponse.ExpiryDate.Ticks.ToString());
                settings.Add("expires_in", tokenResponse.Expires.ToString());
                settings.Add("token_type", tokenResponse.TokenType);


                // Uses the freshly filled dictionary, so the lookup runs with the new access
                // token.
                BoxUser user = await AddInComponent.BoxService.GetUserCurrentData(settings);
                // Per-user file made of the data folder, a backslash, the login and
                // "settings.dat", e.g. login "ann" gives "...\annsettings.dat". Replacing the
                // shared object here discards the account created above.
                AddInComponent.BoxAddinSettings = new Settings(AddInComponent.AddIn.GetDataFolder() + "\\" + user.Login + "settings.dat");
                // Loading has to come before the token assignments below, because loadSettings
                // replaces BoxAccount with the stored one and would overwrite them.
                AddInComponent.BoxAddinSettings.loadSettings();

                // Remembers the login in the user-scoped application settings.
                Properties.Settings.Default.LastUser = user.Login;
                Properties.Settings.Default.Save();

                AddInComponent.BoxAddinSettings.BoxAccount.AuthToken = tokenResponse.AccessToken;
                AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken = tokenResponse.RefreshToken;
                AddInComponent.BoxAddinSettings.BoxAccount.RedirectUri = "https://" + redirect_URI_HOST;
                // Expiry is stored as DateTime ticks in string form, matching the expiry_date
                // entry built above.
                AddInComponent.BoxAddinSettings.BoxAccount.ExpiryDate = tokenResponse.ExpiryDate.Ticks.ToString();
                AddInComponent.BoxAddinSettings.BoxAccount.Expires = tokenResponse.Expires.ToString();
                AddInComponent.BoxAddinSettings.BoxAccount.TokenType = tokenResponse.TokenType;
                AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = true;


                if (LoginResult != null)
                {
                    // The event argument is the awaited connection check, not simply true.
                    LoginResult(this, await AddInComponent.BoxService.IsConnectionValid(new CancellationToken()));
                }
            }
            catch (Exception)
            {

                // Clears the tokens on whichever settings object is current when the failure
                // happened; the exception itself is not reported.
                AddInComponent.BoxAddinSettings.BoxAccount.AuthToken = String.Empty;
                AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken = String.Empty;
                AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = false;

                if (LoginResult != null)
                {
                    LoginResult(this, false);
                }
            }
        }

        /// <summary>
        /// Disposes the designer components; the browser, as a child control, is disposed by
        /// base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the resource-stored properties of the form itself.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LoginForm";
            this.ResumeLayout(false);
        }
    }
}
