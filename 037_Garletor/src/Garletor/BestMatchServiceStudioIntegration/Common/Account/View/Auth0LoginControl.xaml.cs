/*
 * Hosts the embedded login browser. At construction it turns off cookie persistence through
 * WinINet. On each navigation it publishes WebBrowserStartedNavigating events through the event
 * aggregator, and on each page load it blocks the default context menu and restyles the page. When
 * navigation reaches the redirect address, the view model extracts the authorization code and
 * Dispose unhooks the handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using mshtml;
using Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers;
using Garletor.BestMatchServiceStudioIntegration.Common.Account.ViewModel;
using Garletor.Desktop.Platform.Services;
using WelroVex.LC.Base;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.View
{
    /// <summary>
    /// Interaction logic for Auth0LoginControl.xaml
    /// </summary>
    public partial class Auth0LoginControl : IDisposable
    {
        /// <summary>
        /// These two constants are passed together to InternetSetOption by SetPolicyForCookies.
        /// </summary>
        private const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        private const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set once any path contains "login" and never reset. Until then, "authorize" paths
        /// publish nothing.
        /// </summary>
        private bool _hasPassedThroughLoginUri;
        /// <summary>
        /// Limits the "authorize" publish to once. The "callback" branch publishes whether or not
        /// this is set.
        /// </summary>
        private bool _hasPublished;

        /// <summary>
        /// Passing IntPtr.Zero as the handle applies the option to the whole process rather than to
        /// one connection.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref int flag, int dwBufferLength);

        public Auth0LoginControl()
        {
            // InitializeComponent must run first, because it creates LoginWebBrowser before
            // LoadCompleted is hooked.
            InitializeComponent();
            _eventAggregator = GlobalServices.GetEventAggregator();
            LoginWebBrowser.LoadCompleted += LoginWebBrowser_OnLoadCompleted;
            SetPolicyForCookies();
        }

        public Auth0LoginViewModel ViewModel
        {
            get
            {
                // Returns null when DataContext is absent or is not an Auth0LoginViewModel.
                return DataContext as Auth0LoginViewModel;
            }
        }

        /// <summary>
        /// Declared dynamic so that oncontextmenu can be assigned late-bound on the COM document.
        /// </summary>
        dynamic HTMLDocument;
        /// <summary>
        /// Kept in a field so that Dispose can detach the context-menu handler.
        /// </summary>
        DHTMLEventHandler CustomBrowserEventHandler;

        /// <summary>
        /// Only detaches event handlers. It is also called from Navigating once the code has been
        /// extracted.
        /// </summary>
        public void Dispose()
        {
            if (CustomBrowserEventHandler != null && CustomBrowserEventHandler.Handler != null)
                CustomBrowserEventHandler.Handler -= new DHTMLEvent(Browser_ContextMenuStandardEvent);
            if (this.LoginWebBrowser != null)
            {
                this.LoginWebBrowser.LoadCompleted -= LoginWebBrowser_OnLoadCompleted;
            }
        }

        private void LoginWebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Runs before the redirect check, so the final redirect is also tracked.
            CheckUriStates(e);

            // this is where we extract the Authorization code from the url
            if (e.Uri != null && e.Uri.ToString().StartsWith("https://www.vendor.example/") && DataContext != null)
            {
                ViewModel?.ExtractAuthorizationCode(e.Uri);
                // Detaching handlers here stops any further load or context-menu handling after
                // the code is taken.
                Dispose();
            }
        }

        private void CheckUriStates(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri == null)
            {
                return;
            }

            if (e.Uri.AbsolutePath.Contains("login"))
            {
                _hasPassedThroughLoginUri = true;
            }

            // For example, the sequence /login then /authorize publishes true once, and a second
            // /authorize publishes nothing. If that second path also contains "callback" or
            // "decision", it falls through to those branches.
            if (_hasPassedThroughLoginUri && e.Uri.AbsolutePath.Contains("authorize") && !_hasPublished)
            {
                _eventAggregator.Publish(new WebBrowserStartedNavigating(true));
                _hasPublished = true;
            }
            else if (e.Uri.AbsolutePath.Contains("callback"))
            {
                _eventAggregator.Publish(new WebBrowserStartedNavigating(true));
                _hasPublished = true;
            }
            else if (e.Uri.AbsolutePath.Contains("decision"))
            {
                // Publishes false and leaves _hasPublished untouched, so a later callback can
                // still publish true.
                _eventAggregator.Publish(new WebBrowserStartedNavigating(false));
            }
        }

        private void LoginWebBrowser_OnLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Every page load builds a new handler and overwrites the field, so Dispose can only
            // reach the most recent one.
            HTMLDocument = LoginWebBrowser.Document as mshtml.HTMLDocumentEvents_Event;
            CustomBrowserEventHandler = new DHTMLEventHandler(HTMLDocument);
            CustomBrowserEventHandler.Handler += new DHTMLEvent(Browser_ContextMenuStandardEvent);
            // Assigning the handler object to oncontextmenu routes right-clicks to
            // Browser_ContextMenuStandardEvent.
            HTMLDocument.oncontextmenu = CustomBrowserEventHandler;
            InjectCssChanges(HTMLDocument);
        }

        void Browser_ContextMenuStandardEvent(IHTMLEventObj e)
        {
            // Setting returnValue to false cancels the browser's default context menu.
            e.returnValue = false;
        }

        static void InjectCssChanges(dynamic doc)
        {
            // A null document skips both restyling passes.
            if (doc != null)
            {
                // Hides every footer element and gives it a white background.
                dynamic coll = doc.getElementsByTagName("footer");
                foreach (IHTMLElement curElem in coll)
                {
                    curElem.style.setAttribute("visibility", "collapse", 1);
                    curElem.style.setAttribute("padding", "0px", 1);
                    curElem.style.setAttribute("position", "fixed", 1);
                    curElem.style.setAttribute("background", "#ffffff", 1);
                }
            }

            if (doc != null)
            {
                // Gives the root html element a white background to match.
                dynamic coll = doc.getElementsByTagName("html");
                foreach (IHTMLElement curElem in coll)
                {
                    curElem.style.setAttribute("background", "#ffffff", 1);
                }
            }
        }

        void SetPolicyForCookies()
        {
            // Despite its name, this variable holds the suppress flag value, and the actual buffer
            // length passed is sizeof(Int32).
            int bufferSize = INTERNET_SUPPRESS_COOKIE_PERSIST;
            if (!InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, ref bufferSize, sizeof(Int32)))
            {
                Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }
    }
}
