/*
 * Runs an OIDC browser sign-in inside a WinForms window that hosts a WebView2 control, and hands
 * back the URL at which the sign-in ends. InvokeAsync gets a window from the form factory and sets
 * up WebView2 synchronously. It then shows the window and navigates to the start URL. The
 * NavigationStarting handler and the window's Closing handler share one TaskCompletionSource.
 * Reaching the redirect URI gives Success with the full URL, while closing the window first gives
 * UserCancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace CloudAccess
{
    public class WebViewBrowserControl : IBrowser
    {
        /// <summary>
        /// Null when the form-factory constructor is used; the first InvokeAsync then fills it from
        /// options.EndUrl, and later calls keep that value.
        /// </summary>
        private string RedirectUri;
        private readonly Func<Form> _formFactory;

        public WebViewBrowserControl(Func<Form> formFactory)
        {
            _formFactory = formFactory;
        }

        public WebViewBrowserControl(string redirectUri, string title = "Cloud Sign In", int width = 1024, int height = 768)
            : this(() => new Form
            {
                Name = "WebAuthentication",
                Text = title,
                Width = width,
                Height = height,
                StartPosition = FormStartPosition.CenterScreen,
                Icon = Resources.appicon
            })
        {
            RedirectUri = redirectUri;
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource<BrowserResult>();

            if (RedirectUri == null)
            {
                RedirectUri = options.EndUrl;
            }

            var window = _formFactory();

            var webView = new WebView2 { Dock = DockStyle.Fill };

            webView.NavigationStarting += (sender, e) =>
            {
                var uri = e.Uri;

                if (IsEndUri(uri))
                {
                    tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = uri });
                    // Close raises Closing after the result is already set, so the IsCompleted
                    // check there skips UserCancel.
                    window.Close();
                }
            };

            window.Closing += (sender, e) =>
            {
                // SetResult throws if the task is already completed, so a close after a successful
                // redirect must not set a second result.
                if (tcs.Task.IsCompleted == false)
                {
                    tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
                }
            };

            // Must finish before Navigate, since CoreWebView2 stays null until initialization
            // completes.
            InitWebView(webView);

            window.Controls.Add(webView);
            window.Show();



            webView.CoreWebView2.Navigate(options.StartUrl);
            return tcs.Task;
        }

        private void InitWebView(WebView2 webView)
        {
            webView.CreationProperties = null;
            webView.AccessibleName = "webView";
            webView.Name = "webView";
            webView.TabIndex = 0;

            webView.ZoomFactor = 1;
            // Browser user data goes to one fixed folder under the temp path, so every call and
            // instance shares it.
            var userFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PassoloWebView");

            var coreWebView2EnvironmentTask = CoreWebView2Environment.CreateAsync(null, userFolder);

            Task ensureCoreWebView2EnvironmentTask = null;

            // Application.DoEvents pumps Windows messages so the asynchronous environment creation
            // and control initialization can finish on this UI thread while the method still
            // returns only when they are done. A fault in either task is rethrown as its
            // AggregateException.
            while ( webView.CoreWebView2 == null)
            {
                Application.DoEvents();
                if (coreWebView2EnvironmentTask.Exception != null)
                {
                    throw coreWebView2EnvironmentTask.Exception;
                }
                if ( coreWebView2EnvironmentTask.IsCompleted )
                {
                    ensureCoreWebView2EnvironmentTask = webView.EnsureCoreWebView2Async(coreWebView2EnvironmentTask.Result);
                }
                if ( ensureCoreWebView2EnvironmentTask?.Exception != null)
                {
                    throw ensureCoreWebView2EnvironmentTask?.Exception;
                }
            }
        }

        /// <summary>
        /// This is a prefix match, so query parameters after the redirect URI still match.
        /// When the form-factory constructor is used, RedirectUri is taken from the end URL of
        /// the browser options.
        /// </summary>
        private bool IsEndUri(string uri)
        {
            if (uri == null)
            {
                return false;
            }
            return uri.StartsWith(RedirectUri);
        }

    }
}
