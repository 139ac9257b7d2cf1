/*
 * Shows an HTML document in a hosted browser and treats each div with an integer segmentID
 * attribute as a selectable segment. When the document finishes loading, DetectElements maps each
 * segment number to its div and only then is LoadCompleted raised, so handlers already see the
 * filled map. Selecting a segment, by number or by a point in the page, outlines the chosen div in
 * red, scrolls to it unless the _doScroll flag is off, and raises SelectedSegmentChanged. SetBase
 * and the segment methods work on the loaded document, so they are meant for use after loading
 * completes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Pass.HtmlEditor
{
    public class HtmlEditorControl : UserControl
    {
        private const uint GW_CHILD = 5;
        private WebBrowserEx _webBrowser;
        private int _segmentCount;
        /// <summary>
        /// Segment number to div; a later div with the same number replaces an earlier one.
        /// </summary>
        private Dictionary<int, HtmlElement> _htmlElements = new Dictionary<int, HtmlElement>();
        /// <summary>
        /// -1 means nothing is selected; it is reset on every load.
        /// </summary>
        private int _selectedIndex = -1;
        public event SelectedSegmentChangedEventHandler SelectedSegmentChanged;
        public event EventHandler LoadCompleted;
        /// <summary>
        /// Cleared only while SelectSegmentByCoord runs, so a selection made by clicking does not
        /// scroll the page.
        /// </summary>
        private bool _doScroll = true;

        public HtmlEditorControl()
        {
            // The registry settings are written before the browser is created.
            DisableScriptDebugging();
            _webBrowser = new WebBrowserEx();
            _webBrowser.AllowNavigation = false;
            _webBrowser.IsWebBrowserContextMenuEnabled = false;
            _webBrowser.ScriptErrorsSuppressed = true;
            _webBrowser.Dock = DockStyle.Fill;
            _webBrowser.DocumentCompleted += _webBrowser_DocumentCompleted;
            Controls.Add(_webBrowser);
        }

        /// <summary>
        /// Follows the first-child chain (GW_CHILD) below the control's window until a window of
        /// class Internet Explorer_Server is found; only first children are tried, and zero comes
        /// back when the chain ends.
        /// </summary>
        public IntPtr GetWebBrowserHandle()
        {
            string name = null;
            IntPtr hwnd = _webBrowser.Handle;
            StringBuilder sb = new StringBuilder(255);
            string testName = "Internet Explorer_Server";
            while (name != testName)
            {
                hwnd = Win32.GetWindow(hwnd, GW_CHILD);
                if (hwnd == IntPtr.Zero || Win32.GetClassName(hwnd, sb, 255) == 0)
                    break;
                name = sb.ToString();
            }
            return hwnd;
        }

        public void LoadHtmlDocument(string path)
        {
            _webBrowser.Navigate(path);
        }

        public void SetBase(string path)
        {
            HtmlDocument doc = _webBrowser.Document;
            HtmlElementCollection htmlElements = doc.GetElementsByTagName("head");
            if (htmlElements.Count > 0 &&
                doc.GetElementsByTagName("base").Count == 0)
            {
                string fixedPath = path;
                fixedPath = fixedPath.TrimEnd('\\');
                fixedPath = fixedPath.TrimEnd('/');
                fixedPath += "\\";
                HtmlElement baseEle = doc.CreateElement("base");
                baseEle.SetAttribute("href", "file:///" + fixedPath);
                htmlElements[0].AppendChild(baseEle);
            }
        }

        private void _webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            DetectElements();
            if (LoadCompleted != null)
            {
                LoadCompleted(this, null);
            }
            DetectImages();
        }

        public void SelectSegmentByCoord(int x, int y)
        {
            HtmlElement htmlEle = _webBrowser.Document.GetElementFromPoint(new Point(x, y));
            // Climbs from the hit element to the nearest div; with no div above it, the topmost
            // ancestor is checked instead.
            while (htmlEle.TagName.ToLower() != "div")
            {
                if (htmlEle.Parent == null)
                    break;
                htmlEle = htmlEle.Parent;
            }
            string segmentId = htmlEle.GetAttribute("segmentID");
            if (string.IsNullOrEmpty(segmentId))
                return;
            int index = 0;
            if (int.TryParse(segmentId, out index))
            {
                _doScroll = false;
                SelectSegmentByIndex(index);
                _doScroll = true;
            }
        }

        /// <summary>
        /// Unknown numbers and the current selection are ignored without raising the event.
        /// </summary>
        public void SelectSegmentByIndex(int index)
        {
            if (_htmlElements == null || !_htmlElements.ContainsKey(index))
                return;
            if (_selectedIndex == index)
                return;
            if (_selectedIndex != -1 && _htmlElements[_selectedIndex] != null)
            {
                // Clearing Style removes every inline style of the previous div, not only the red
                // border.
                _htmlElements[_selectedIndex].Style = string.Empty;
            }
            _selectedIndex = index;
            if (_selectedIndex != -1 && _htmlElements[_selectedIndex] != null)
            {
                _htmlElements[_selectedIndex].Style = "border-color:red; border-width:thin; border-style:solid;";
                if (_doScroll)
                    _htmlElements[_selectedIndex].ScrollIntoView(false);
            }
            if (SelectedSegmentChanged!=null)
            {
                SelectedSegmentChanged(this, _selectedIndex);
            }
        }

        public void SetSegmentText(int index, string newText)
        {
            if (_htmlElements == null || !_htmlElements.ContainsKey(index))
                return;
            HtmlElement htmlEle = _htmlElements[index];
            if (htmlEle != null)
            {
                // When the div's parent is a pre element the new text is wrapped in its own pre;
                // newText is inserted as HTML.
                if (htmlEle.Parent != null && htmlEle.Parent.TagName.ToLower() == "pre")
                {
                    newText = "<pre>" + newText + "</pre>";
                }
                htmlEle.InnerHtml = newText;
            }
        }

        /// <summary>
        /// Rebuilds the segment map from all divs; divs whose segmentID is missing or not an
        /// integer are skipped.
        /// </summary>
        private void DetectElements()
        {
            _htmlElements.Clear();
            _segmentCount = 0;
            _selectedIndex = -1;
            HtmlElementCollection htmlElements = _webBrowser.Document.GetElementsByTagName("div");
            foreach (HtmlElement htmlEle in htmlElements)
            {
                string segmentId = htmlEle.GetAttribute("segmentID");
                if (!string.IsNullOrEmpty(segmentId))
                {
                    int index = 0;
                    if (int.TryParse(segmentId, out index))
                    {
                        // Every integer id is counted, so duplicates raise the count even though
                        // the map keeps one entry.
                        _segmentCount++;
                        _htmlElements[index] = htmlEle;
                    }
                }
            }
        }

        private void DetectImages()
        {
            HtmlElementCollection documentImages = _webBrowser.Document.Images;
            foreach (HtmlElement imgElement in documentImages)
            {
                string src = imgElement.GetAttribute("src");
            }
        }

        /// <summary>
        /// Sets Disable Script Debugger and DisableScriptDebuggerIE to yes under the current user's
        /// Internet Explorer Main key, but only for values that already exist and differ from yes
        /// ignoring case; every error is swallowed so the control still loads.
        /// </summary>
        private void DisableScriptDebugging()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Main", true);
                if (key != null)
                {
                    try
                    {
                        string res = (string)key.GetValue("Disable Script Debugger");
                        if (res != null && res.ToLower() != "yes")
                        {
                            key.SetValue("Disable Script Debugger", "yes");
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        string res = (string)key.GetValue("DisableScriptDebuggerIE");
                        if (res != null && res.ToLower() != "yes")
                        {
                            key.SetValue("DisableScriptDebuggerIE", "yes");
                        }
                    }
                    catch
                    {
                    }
                }
                key.Close();
            }
            catch
            {
            }
        }
    }

}
