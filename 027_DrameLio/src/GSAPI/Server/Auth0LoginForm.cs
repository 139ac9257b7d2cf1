using System;
using System.IO;
using System.Windows.Forms;
using CloudAccess;

namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// The single sign-on window: shows the identity provider's page in a browser and closes once
    /// Auth0Login has read the credentials from the token exchange.
    /// </summary>
    internal class Auth0LoginForm : Form, IAuth0LoginForm
    {
        private UserCredentials _Credentials;

        private Auth0LoginForm()
        {
            Text = "Sign In";
            Width = 800;
            Height = 700;
            StartPosition = FormStartPosition.CenterScreen;
            Browser = new WebViewBrowserWindow(this, Path.Combine(Path.GetTempPath(), "DrameLio.WebView2"));
        }

        public WebViewBrowserWindow Browser { get; }

        public void OnUserLoggedIn(UserCredentials credentials)
        {
            _Credentials = credentials;
            BeginInvoke(new Action(() => { DialogResult = DialogResult.OK; Close(); }));
        }

        /// <summary>The credentials of the sign-in; null when the window was closed first.</summary>
        internal static UserCredentials ShowLoginDialog(string signinUrl)
        {
            using (var form = new Auth0LoginForm())
            {
                var login = new Auth0Login();
                form.Shown += (s, e) => login.DoLogin(form, signinUrl);
                form.ShowDialog();
                form.Browser.CloseBrowser();
                return form._Credentials;
            }
        }
    }
}
