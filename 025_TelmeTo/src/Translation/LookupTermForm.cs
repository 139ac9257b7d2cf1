/*
 * Shows the results of a terminology lookup in a dialog. The constructor starts a background
 * worker, which runs the lookup, removes duplicate entries by id and stores them in _Entries. When
 * the worker completes, SetData builds a tree with one group node per run of entries that share
 * the same settings object, then selects the first entry. Selecting an entry fills the entry
 * attribute pane and the term list. Selecting a term fills the term pane. Attributes arrive as
 * flat name/value arrays and are rendered into an HTML template. Closing while the worker is busy
 * only requests cancellation, and the form closes once the worker finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Windows.Forms;
using Com.Idiominc.Webservices.Client;
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Client.Td;
using Com.Idiominc.Webservices.Data;
using TelmeTo.Data;
using TelmeTo.Properties;
using Pass.AddIn.Core;
using PassLib;

namespace TelmeTo.Translation
{
    /// <summary>
    /// Screen to show results of a WorldServer term lookup.
    /// </summary>
    public class LookupTermForm : PlForm
    {
        /// <summary>
        /// Contains data for lookup result.
        /// </summary>
        class EntryItem
        {
            /// <summary>
            /// The wrapped service entry; its terms and attributes are read from it only when first
            /// needed.
            /// </summary>
            WSTdEntry _Entry;
            /// <summary>
            /// The settings that produced this entry; SetData compares this by reference to decide
            /// when to start a new group node.
            /// </summary>
            public TDSettings Settings;
            /// <summary>
            /// Stays null until MakeData runs, so null means "not built yet" rather than "no
            /// terms".
            /// </summary>
            List<TermItem> _TermItems;
            /// <summary>
            /// Alternating name/value strings, cached after the first read.
            /// </summary>
            string[] _Attributes;

            /// <summary>
            /// Returns the entry.
            /// </summary>
            public WSTdEntry Entry
            {
                get
                {
                    return _Entry;
                }
            }

            /// <summary>
            /// Returns list of term data.
            /// </summary>
            public List<TermItem> TermItems
            {
                get
                {
                    // Built on first access, so terms are only collected for entries the user
                    // actually selects.
                    if (_TermItems == null)
                        MakeData();
                    return _TermItems;
                }
            }

            /// <summary>
            /// Returns the entry's attributes.
            /// </summary>
            public string[] Attributes
            {
                get
                {
                    // Reading attributes also builds the term list; SetEntryData reads Attributes
                    // first, so term collection happens at that point.
                    if (_TermItems == null)
                        MakeData();
                    if (_Attributes == null)
                        _Attributes = Entry.getAttributes;
                    return _Attributes;
                }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="entry"></param>
            public EntryItem(WSTdEntry entry, TDSettings settings)
            {
                _Entry = entry;
                Settings = settings;
            }

            /// <summary>
            /// Collects all data for the entry.
            /// </summary>
            private void MakeData()
            {
                // The wait cursor covers the loop that reads and wraps every term of the entry.
                Cursor.Current = Cursors.WaitCursor;
                if (_TermItems != null)
                    return;                           // don't make data twice

                _TermItems = new List<TermItem>();
                // Terms are kept in the order the entry returns them; SetEntryData reorders them
                // for display.
                foreach (WSTdTerm term in Entry.getTerms)
                    _TermItems.Add(new TermItem(term));
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Contains data for term.
        /// </summary>
        class TermItem
        {
            public WSTdTerm Term;
            public int LCID;
            public string Text;
            public TdWSTdValidationStatus Status;
            string[] _Attributes;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="term"></param>
            public TermItem(WSTdTerm term)
            {
                Term = term;

                // If the language id is not an integer, TryParse leaves lcid at 0, which matches
                // neither task language, so such a term goes to the end of the list.
                int lcid = 0;
                int.TryParse((term.getLanguage as WSObject).getId, out lcid);
                LCID = lcid;
                Text = term.getText;
                // Text and status are copied once here and used by the list drawing code.
                Status = term.getTdValidationStatus;
            }

            /// <summary>
            /// Return the term's attributes.
            /// </summary>
            public string[] Attributes
            {
                get
                {
                    // Fetched once, then reused on later selections of the same term.
                    if (_Attributes == null)
                        _Attributes = Term.getAttributes;
                    return _Attributes;
                }
            }
        }

        /// <summary>
        /// Supplies the source text and the source and translation language ids used to order
        /// terms.
        /// </summary>
        TerminologyTask _Task;          // terminology lookup task
        WorldServerSettings _Settings;
        CPAIApplicationTools _ApplicationTools;
        TDConnections _Connections;
        List<EntryItem> _Entries;
        EntryItem _CurrentEntry;            // current entry--selected in the left side tree control
        TermItem _CurrentTerm;              // current term--selected in the right side list control
        /// <summary>
        /// Saves and restores the window placement and the splitter position.
        /// </summary>
        PlStorePosition _StorePosition = new PlStorePosition();
        /// <summary>
        /// A strip of 16x16 icons, where the integer value of a validation status is the image
        /// index.
        /// </summary>
        ImageList _StatusImageList;
        /// <summary>
        /// Set by DelayCloseForm; tells the completion handler to close the form instead of showing
        /// data.
        /// </summary>
        bool _CloseFormOnRunWorkerCompleted;

        /// <summary>
        /// Used in txtLanguage_Paint to put the form's font into the device context and restore the
        /// previous object afterwards.
        /// </summary>
        [DllImport("GDI32.dll")]
        private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        /// <summary>
        /// Frees the font handle created by Font.ToHfont once it is no longer selected.
        /// </summary>
        [DllImport("GDI32.dll")]
        public static extern bool DeleteObject(IntPtr objectHandle);

        /// <summary>
        /// Constructor
        /// </summary>
        internal LookupTermForm(CPAIApplicationTools apptools, TDConnections connections, TerminologyTask task, WorldServerSettings settings)
        {
            _ApplicationTools = apptools;
            _Connections = connections;
            _Task = task;
            _Settings = settings;

            // Must run before _StorePosition and the controls below are touched, since it creates
            // them.
            InitializeComponent();

            _StorePosition.Initialize(this);
            _StorePosition.Add(splitContainer);

            _StatusImageList = new ImageList();
            _StatusImageList.ColorDepth = ColorDepth.Depth32Bit;
            _StatusImageList.ImageSize = new System.Drawing.Size(16, 16);
            // AddStrip cuts the resource image into 16-pixel-wide frames, so a 160-pixel-wide
            // strip would give 10 status images.
            _StatusImageList.Images.AddStrip(Resources.statuses);

            txtSourceText.Text = task.SourceString;

            // Stays visible until the completion handler hides it.
            imageWait.Visible = true;
            // Started last, after every field DoWork reads (_Connections, _Task, _Settings) has
            // been assigned.
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Called to perform background work--pull down data from the WorldServer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The sender is the worker itself; it is polled for cancellation and passed to the
            // lookup call.
            var bw = sender as System.ComponentModel.BackgroundWorker;
            // A new empty list is made even if the lookup returns null, so SetData then shows the
            // "none found" message.
            _Entries = new List<EntryItem>();       // new empty list of terms

            var allLookups = _Connections.LookupTerminology(_Task, _Settings, bw);  // look up all terms
            // Early returns leave _Entries empty or partial. Cancellation is only requested by
            // DelayCloseForm, which also sets the close flag, so a partial list is not shown.
            if (allLookups == null || bw.CancellationPending)
                return;                             // done

            //
            // Copy looked up entries to the member data structure.
            //
            var lookedUp = new List<string>();
            foreach (var lookup in allLookups)
            {
                if (bw.CancellationPending)
                    return;                             // don't spin chasing data after user aborts

                // Several lookups can hit terms of the same entry. For example, terms from entries
                // A, A, B give two EntryItems, A then B, each keeping the settings of its first
                // lookup.
                var entry = lookup.Term.getEntry();     // get term entry
                var id = (entry as WSObject).getId;     // its id

                // A linear search over ids already added; the first occurrence wins.
                if (lookedUp.IndexOf(id) < 0)
                {
                    lookedUp.Add(id);                   // record this entry has been used
                    _Entries.Add(new EntryItem(entry, lookup.Settings));
                }
            }
        }

        /// <summary>
        /// Called when backgroudn work is finished.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Hidden whether the work finished, was cancelled or failed.
            imageWait.Visible = false;

            if (_CloseFormOnRunWorkerCompleted)
            {
                // Setting DialogResult closes the modal form. The worker is no longer busy, so
                // FormClosing lets the close proceed.
                DialogResult = DialogResult.Cancel;
                return;
            }

            SetData();                                  // display whatever we got
        }

        /// <summary>
        /// Called after retrieving look-up data to show it.
        /// </summary>
        private void SetData()
        {
            // All panes are cleared first so nothing from an earlier fill remains.
            treeEntry.Nodes.Clear();

            webBrowserEntry.DocumentText = "";
            listTerms.Items.Clear();
            webBrowserTerm.DocumentText = "";
            txtTerm.Text = "";

            if (_Entries == null || _Entries.Count == 0)
            {
                SetBrowserText(webBrowserEntry, "No terminology entries found.");
                return;
            }

            TreeNode parentNode = null;
            TDSettings lastSettings = null;
            TreeNode firstEntryNode = null;

            foreach (EntryItem entry in _Entries)
            {
                // A reference comparison, so a new group node starts whenever consecutive entries
                // have different settings; two non-adjacent runs with the same settings get two
                // group nodes.
                if (lastSettings != entry.Settings)
                {
                    lastSettings = entry.Settings;
                    parentNode = treeEntry.Nodes.Add(lastSettings.ToString());
                }

                // parentNode stays null only while every entry so far has null Settings; such
                // entries get no tree node.
                if (parentNode != null)
                {
                    // The number counts within the group and starts at 1. Count is read before the
                    // add, so the third entry under a group is "Entry 3".
                    TreeNode entryNode = parentNode.Nodes.Add(string.Format("Entry {0}", parentNode.Nodes.Count + 1));
                    entryNode.Tag = entry;
                    if (firstEntryNode == null)
                        firstEntryNode = entryNode;
                }
            }

            treeEntry.ExpandAll();
            // Setting SelectedNode raises AfterSelect, so the first entry is shown without a
            // click.
            if (firstEntryNode != null)
                treeEntry.SelectedNode = firstEntryNode;
        }

        /// <summary>
        /// Called after user selects a different entry node in the tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeEntry_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Group nodes carry no Tag, so selecting one leaves the right side as it was.
            var entry = e.Node.Tag as EntryItem;
            if (entry == null)
                return;

            SetEntryData(entry);
        }

        /// <summary>
        /// Called after user selects a different term in the list box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listTerms_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected; SetTermData then just clears
            // _CurrentTerm.
            var term = listTerms.SelectedItem as TermItem;
            SetTermData(term);
        }

        /// <summary>
        /// Called when new entry is selected.
        /// </summary>
        /// <param name="entry"></param>
        private void SetEntryData(EntryItem entry)
        {
            _CurrentEntry = entry;

            // Reading Attributes here also triggers MakeData, which fills entry.TermItems for the
            // loop below.
            string html = MakeAttributeHtml(_CurrentEntry.Attributes);
            SetBrowserText(webBrowserEntry, html);

            listTerms.Items.Clear();
            int selectedIndex = -1;

            // Matching terms are inserted at the top and all others appended. With source en and
            // translation fr, terms [de, en, fr] become [fr, en, de].
            foreach (var term in entry.TermItems)
            {
                if (term.LCID == _Task.TrnLang)     // translation language
                {
                    listTerms.Items.Insert(0, term);
                    selectedIndex = 0;              // want to select it
                }
                else if (term.LCID == _Task.SrcLang)     // source language
                {
                    listTerms.Items.Insert(0, term);
                    if (selectedIndex < 0)
                        selectedIndex = 0;          // want to select it
                }
                else
                    listTerms.Items.Add(term);
            }

            // If no term matches either language, nothing is selected and the term pane is not
            // refreshed.
            if (selectedIndex >= 0)
                listTerms.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Selects new term for display.
        /// </summary>
        /// <param name="term"></param>
        private void SetTermData(TermItem term)
        {
            _CurrentTerm = term;
            if (_CurrentTerm == null)
                return;

            // Shows the term text read from the service term; this can differ from the cached
            // TermItem.Text.
            txtTerm.Text = term.Term.getText;

            string html = MakeAttributeHtml(_CurrentTerm.Attributes);
            SetBrowserText(webBrowserTerm, html);

            // Invalidate only queues a repaint. The paint handlers read _CurrentTerm, which was
            // assigned above, before either repaint can run.
            txtLanguage.Invalidate();           // draw flag when able

            txtStatus.Invalidate();             // draw validation status when able
            toolTip.SetToolTip(txtStatus, GetStatusText(_CurrentTerm.Status));
        }

        /// <summary>
        /// Set the text in the given browser control.
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="text"></param>
        private static void SetBrowserText(WebBrowser browser, string text)
        {
            // Loading about:blank gives the control a document, so OpenNew and Write have
            // something to write into.
            browser.Navigate("about:blank");
            browser.Document.OpenNew(false);
            browser.Document.Write(text);
            browser.Refresh();
        }

        /// <summary>
        /// Renders a system attribute as HTML.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="attributes"></param>
        /// <param name="attribute"></param>
        /// <param name="prompt"></param>
        /// <param name="asDate"></param>
        /// <returns></returns>
        private static bool AppendSystemAttribute(HtmlTextWriter writer, string[] attributes, string attribute, string prompt, bool asDate)
        {
            // Names sit at even indexes and values at the following odd index. A hit counts only
            // at an even index with a value after it; in ["a","1","_td_created_by","x"] the name
            // is at 2 and the value is "x". If the first match is a value slot, nothing is
            // written.
            int index = Array.IndexOf(attributes, attribute);
            if (index < 0 || index % 2 == 1 || index >= attributes.Length - 1)
                return false;

            string value = attributes[index + 1];

            if (asDate)
            {
                long milli;
                if (long.TryParse(value, out milli))
                {
                    // The value is milliseconds since 1970-01-01, and one millisecond is 10,000
                    // ticks. For example, 86400000 gives 1970-01-02. No time zone conversion is
                    // applied, and values that are not numbers are shown unchanged.
                    DateTime format = new DateTime(1970, 1, 1) + new TimeSpan(10000 * milli);
                    value = format.ToShortDateString();
                }
            }

            // Writes the bold prompt, then the HTML-encoded value, then a line break.
            writer.WriteFullBeginTag("b");
            writer.WriteEncodedText(prompt);
            writer.WriteEncodedText(": ");
            writer.WriteEndTag("b");

            writer.WriteEncodedText(value);

            writer.WriteBreak();

            return true;
        }

        /// <summary>
        /// Returns the comparison of two attribute items.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static int CompareAttributeItems(Tuple<string, string> x, Tuple<string, string> y)
        {
            // Sorts names case-insensitively. List.Sort is not stable, so attributes with equal
            // names may appear in either order.
            return string.Compare(x.Item1, y.Item1, true);     // compare names ignoring case
        }

        /// <summary>
        /// Returns attributes string as a nice HTML table.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private string MakeAttributeHtml(string[] attributes)
        {
            StringWriter stringWriter = new StringWriter();
            var attributeArray = new List<Tuple<string, string>>();

            // Stops one short of the end, so an unpaired trailing name is ignored. With length 5,
            // pairs 0-1 and 2-3 are read and index 4 is dropped.
            for (int i = 0; i < attributes.Length-1; i += 2)
            {
                string name = attributes[i];
                string value = attributes[i + 1];
                // Names starting with _td_ are kept out of the main rows. Some of them are shown
                // later under System Attributes.
                if (!name.StartsWith("_td_"))
                    attributeArray.Add(new Tuple<string, string>(name, value));
            }

            // Sorting happens after filtering, so only the shown rows are ordered.
            attributeArray.Sort(CompareAttributeItems);    // sort attributes by name

            string tableHtml = Resources.table_html;
            string prefix = "";
            string suffix = "";

            //
            // Break the resource HTML into prefix (<HTML><HEAD> ...STYLE stuff...</HEAD><BODY>), with
            // <TABLE> left off, and suffix (</BODY></HTML>) with </TABLE> left off.
            //
            int beginTable = tableHtml.IndexOf("<table");
            // The prefix is everything before the template's own table.
            if (beginTable >= 0)
                prefix = tableHtml.Substring(0, beginTable);
            
            int endTable = tableHtml.IndexOf("</table>");
            // "</table>" is 8 characters long, so the suffix starts right after the closing tag.
            if (endTable >= beginTable)
                suffix = tableHtml.Substring(endTable + 8);

            //
            // Make it so...
            //
            using (var renderer = new HtmlTextWriter(stringWriter))
            {
                // Writes the template head, then a table built here in place of the template's
                // table, then the template tail.
                renderer.Write(prefix);

                //
                // Finish the <TABLE>.
                //
                renderer.WriteBeginTag("table");
                renderer.WriteAttribute("class", "ws");
                renderer.Write('>');

                //
                // For each attribute, write a row
                //
                foreach (var item in attributeArray)
                {
                    string name = item.Item1;
                    string value = item.Item2;

                    renderer.WriteFullBeginTag("tr");

                    renderer.WriteBeginTag("td");
                    renderer.WriteAttribute("class", "prompt");
                    renderer.Write('>');
                    // Encoded so that any < or & in a name or value shows as text instead of being
                    // taken as markup.
                    renderer.WriteEncodedText(name);
                    renderer.WriteEncodedText(": ");
                    renderer.WriteEndTag("td");

                    renderer.WriteBeginTag("td");
                    renderer.WriteAttribute("class", "value");
                    renderer.Write('>');
                    renderer.WriteEncodedText(value);
                    renderer.WriteEndTag("td");

                    renderer.WriteEndTag("tr");
                }

                // The final cell pair lists the system attributes, one per line.
                // AppendSystemAttribute skips those that are absent or misplaced.
                renderer.WriteBeginTag("td");
                renderer.WriteAttribute("class", "prompt");
                renderer.Write('>');
                renderer.WriteEncodedText("System Attributes:");
                renderer.WriteEndTag("td");

                renderer.WriteBeginTag("td");
                renderer.WriteAttribute("class", "value");
                renderer.Write('>');
                AppendSystemAttribute(renderer, attributes, "_td_created_by", "Created by", false);
                AppendSystemAttribute(renderer, attributes, "_td_created_date", "Created on", true);
                AppendSystemAttribute(renderer, attributes, "_td_modified_by", "Modified by", false);
                AppendSystemAttribute(renderer, attributes, "_td_modified_date", "Modified on", true);
                AppendSystemAttribute(renderer, attributes, "_td_approved_by", "Approved by", false);
                AppendSystemAttribute(renderer, attributes, "_td_approved_date", "Approved on", true);
                renderer.WriteEndTag("td");

                renderer.WriteEndTag("table");

                renderer.Write(suffix);
            }

            // The writer is disposed by the using block before the collected text is returned.
            return stringWriter.ToString();
        }

        /// <summary>
        /// Override to draw term item in listview.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listTerms_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is painted first, so the row is cleared even when the index is out of
            // range, such as -1 for an empty list.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= listTerms.Items.Count)
                return;
            TermItem item = listTerms.Items[e.Index] as TermItem;
            if (item == null)
                return;

            Graphics graphics = e.Graphics;
            var flagRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, e.Bounds.Left + 2 + 16, e.Bounds.Top + 16);
            // While the HDC is held, GDI+ drawing on graphics cannot be used. The flag is
            // therefore drawn and the HDC released before the status icon and text.
            var hdc = graphics.GetHdc();
            _ApplicationTools.DrawLanguageFlag(hdc, flagRect, item.LCID, false);
            e.Graphics.ReleaseHdc();

            // Moves the rectangle 20 pixels right, past the 16-pixel flag plus a gap, for the
            // status icon.
            flagRect.Offset(20, 0);

            DrawValidationStatus(graphics, flagRect.Left, flagRect.Top, item.Status);

            // Text is white on the selection highlight and black otherwise.
            bool selected = (e.State & DrawItemState.Selected) != 0;
            Brush brush = new SolidBrush(selected ? Color.White : Color.Black);

            // The text starts just right of the status icon, 2 pixels lower.
            graphics.DrawString(item.Text, Font, brush, flagRect.Right + 1, flagRect.Top + 2);
        }

        /// <summary>
        /// Draw the validation status, as a small image, at the given coords.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="status"></param>
        private void DrawValidationStatus(Graphics g, int x, int y, TdWSTdValidationStatus status)
        {
            // The enum's integer value is the image index; values outside the strip draw nothing.
            int iStatus = (int)status;
            if (iStatus >= 0 && iStatus < _StatusImageList.Images.Count)
                _StatusImageList.Draw(g, new Point(x, y), iStatus);
        }

        /// <summary>
        /// Get the text to set in the tooltip for the given status.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private string GetStatusText(TdWSTdValidationStatus status)
        {
            // TD_STATUS_SUGGESTED is shown as "Proposed". Statuses not listed fall through to the
            // enum name.
            switch (status)
            {
                case TdWSTdValidationStatus.TD_STATUS_APPROVED:
                    return "Approved";
                case TdWSTdValidationStatus.TD_STATUS_DEPRECATED:
                    return "Deprecated";
                case TdWSTdValidationStatus.TD_STATUS_LEGAL:
                    return "Legal";
                case TdWSTdValidationStatus.TD_STATUS_PREFERRED:
                    return "Preferred";
                case TdWSTdValidationStatus.TD_STATUS_REGULATED:
                    return "Regulated";
                case TdWSTdValidationStatus.TD_STATUS_REJECTED:
                    return "Rejected";
                case TdWSTdValidationStatus.TD_STATUS_SUGGESTED:
                    return "Proposed";
                case TdWSTdValidationStatus.TD_STATUS_STANDARDIZED:
                    return "Standardized";
                case TdWSTdValidationStatus.TD_STATUS_SUPERSEDED:
                    return "Superseded";
            }
            return status.ToString();
        }

        /// <summary>
        /// Paint the language flag.
        /// We just draw the selected term's flag--always in the same place.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtLanguage_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = txtLanguage.ClientRectangle;
            Graphics graphics = e.Graphics;
            // With no term selected, the label is painted plain white.
            if (_CurrentTerm == null)
            {
                graphics.FillRectangle(Brushes.White, r);
                return;
            }

            // The font handle is selected into the device context around the flag call. The old
            // object is restored before the context is released, and the handle is deleted only
            // after it is no longer selected.
            var form = Font.ToHfont();
            var hdc = e.Graphics.GetHdc();
            var old = SelectObject(hdc, form);
            _ApplicationTools.DrawLanguageFlag(hdc, r, _CurrentTerm.LCID, true);

            SelectObject(hdc, old);
            e.Graphics.ReleaseHdc();
            DeleteObject(form);
        }

        /// <summary>
        /// Paint the validation status image.
        /// We draw only the currently selected item--always in the same place.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtStatus_Paint(object sender, PaintEventArgs e)
        {
            // With no term selected, nothing is drawn and the label keeps its default painting.
            if (_CurrentTerm == null)
                return;

            DrawValidationStatus(e.Graphics, 0, 0, _CurrentTerm.Status);
        }

        /// <summary>
        /// Closes the dialog, or postpones the close while the lookup is still running.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            //
            // If worker is busy, don't cancel immediately--wait for work to stop.
            //
            if (backgroundWorker.IsBusy)
            {
                // Resetting DialogResult keeps this click from closing the form; the completion
                // handler closes it later.
                DelayCloseForm();
                DialogResult = DialogResult.None;
                return;
            }

            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Called before form closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LookupTermForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            //
            // If worker is busy, don't cancel immediately--wait for work to stop.
            //
            if (backgroundWorker.IsBusy)
            {
                // Cancelling the close keeps the form open until the worker stops; the completion
                // handler then closes it through DialogResult.
                DelayCloseForm();
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Cancel the background worker when its fiished you want to close this
        /// form.
        /// </summary>
        private void DelayCloseForm()
        {
            // The flag is set before CancelAsync so that the completion handler is sure to see it.
            _CloseFormOnRunWorkerCompleted = true;
            backgroundWorker.CancelAsync();
            // Disabling the button stops repeated clicks while waiting for the worker.
            btnClose.Enabled = false;
            btnClose.Text = "Wait...";
        }

        #region VERBATUM Standard Dispose
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer-created components, such as the tooltip, when called from
            // Dispose rather than a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookupTermForm));
            this.treeEntry = new System.Windows.Forms.TreeView();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.webBrowserEntry = new System.Windows.Forms.WebBrowser();
            this.txtStatus = new System.Windows.Forms.Label();
            this.txtLanguage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTerm = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.webBrowserTerm = new System.Windows.Forms.WebBrowser();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.btnClose = new System.Windows.Forms.Button();
            this.imageWait = new System.Windows.Forms.PictureBox();
            this.txtSourceText = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.listTerms = new System.Windows.Forms.ListBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageWait)).BeginInit();
            this.SuspendLayout();
            // 
            // treeEntry
            // 
            this.treeEntry.HideSelection = false;
            resources.ApplyResources(this.treeEntry, "treeEntry");
            this.treeEntry.Name = "treeEntry";
            this.treeEntry.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeEntry_AfterSelect);
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.label3);
            this.splitContainer.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.txtStatus);
            this.splitContainer.Panel2.Controls.Add(this.txtLanguage);
            this.splitContainer.Panel2.Controls.Add(this.label1);
            this.splitContainer.Panel2.Controls.Add(this.txtTerm);
            this.splitContainer.Panel2.Controls.Add(this.panel2);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.webBrowserEntry);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // webBrowserEntry
            // 
            resources.ApplyResources(this.webBrowserEntry, "webBrowserEntry");
            this.webBrowserEntry.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserEntry.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserEntry.Name = "webBrowserEntry";
            this.webBrowserEntry.ScriptErrorsSuppressed = true;
            // 
            // txtStatus
            // 
            resources.ApplyResources(this.txtStatus, "txtStatus");
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.txtStatus_Paint);
            // 
            // txtLanguage
            // 
            resources.ApplyResources(this.txtLanguage, "txtLanguage");
            this.txtLanguage.Name = "txtLanguage";
            this.txtLanguage.Paint += new System.Windows.Forms.PaintEventHandler(this.txtLanguage_Paint);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtTerm
            // 
            resources.ApplyResources(this.txtTerm, "txtTerm");
            this.txtTerm.Name = "txtTerm";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.webBrowserTerm);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // webBrowserTerm
            // 
            resources.ApplyResources(this.webBrowserTerm, "webBrowserTerm");
            this.webBrowserTerm.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserTerm.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserTerm.Name = "webBrowserTerm";
            this.webBrowserTerm.ScriptErrorsSuppressed = true;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // imageWait
            // 
            this.imageWait.Image = global::TelmeTo.Properties.Resources.wait;
            resources.ApplyResources(this.imageWait, "imageWait");
            this.imageWait.Name = "imageWait";
            this.imageWait.TabStop = false;
            // 
            // txtSourceText
            // 
            resources.ApplyResources(this.txtSourceText, "txtSourceText");
            this.txtSourceText.Name = "txtSourceText";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // listTerms
            // 
            resources.ApplyResources(this.listTerms, "listTerms");
            this.listTerms.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listTerms.FormattingEnabled = true;
            this.listTerms.Name = "listTerms";
            this.listTerms.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listTerms_DrawItem);
            this.listTerms.SelectedIndexChanged += new System.EventHandler(this.listTerms_SelectedIndexChanged);
            // 
            // LookupTermForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listTerms);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtSourceText);
            this.Controls.Add(this.imageWait);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.treeEntry);
            this.Name = "LookupTermForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LookupTermForm_FormClosing);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageWait)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Contains the required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The tree's top level holds one node per settings group; child nodes carry an EntryItem
        /// in Tag.
        /// </summary>
        private TreeView treeEntry;
        private SplitContainer splitContainer;
        private WebBrowser webBrowserEntry;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private Button btnClose;
        private PictureBox imageWait;
        private WebBrowser webBrowserTerm;
        private Label txtSourceText;
        private Panel panel1;
        private Label label1;
        private Label txtTerm;
        private Panel panel2;
        private Label label2;
        private Label label3;
        /// <summary>
        /// Owner-drawn list; each row shows a flag, a status icon and text via listTerms_DrawItem.
        /// </summary>
        private ListBox listTerms;
        /// <summary>
        /// Painted by txtLanguage_Paint with the selected term's language flag.
        /// </summary>
        private Label txtLanguage;
        /// <summary>
        /// Painted by txtStatus_Paint with the selected term's status icon; its tooltip gives the
        /// status name.
        /// </summary>
        private Label txtStatus;
        private ToolTip toolTip;
    }
}
