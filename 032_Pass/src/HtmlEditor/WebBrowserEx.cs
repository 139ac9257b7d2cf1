// Written from its caller (HtmlEditorControl) and IDocHostShowUI.cs: the preview's browser control, whose site
// keeps the page's script message boxes and help from showing.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pass.HtmlEditor
{
    public class WebBrowserEx : WebBrowser
    {
        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            return new WebBrowserSiteEx(this);
        }

        [ComVisible(true)]
        protected class WebBrowserSiteEx : WebBrowserSite, IDocHostShowUI
        {
            public WebBrowserSiteEx(WebBrowser host) : base(host)
            {
            }

            public uint ShowMessage(IntPtr hwnd, string lpstrText, string lpstrCaption, uint dwType, string lpstrHelpFile, uint dwHelpContext, out int lpResult)
            {
                lpResult = 0;
                return 0;
            }

            public uint ShowHelp(IntPtr hwnd, string pszHelpFile, uint uCommand, uint dwData, tagPOINT ptMouse, object pDispatchObjectHit)
            {
                return 0;
            }
        }
    }
}
