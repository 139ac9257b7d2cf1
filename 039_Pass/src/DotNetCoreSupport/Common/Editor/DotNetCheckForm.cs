#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;


#endregion

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Check Form using .NET Core Framework implementation
    /// </summary>
    public class DotNetCheckForm : IDisposable, IDotNetCheckForm
    {
        private ICheckOptions Options;
        private Form _srcForm;
        private Form _trgForm;
        private Graphics _trgFormGraphics;
        private bool _disposed;
        /// <summary>
        /// Keyed by control name, so controls sharing a name in one form share one entry and their
        /// issues are merged.
        /// </summary>
        private Dictionary<string, CheckIssues> CtrlIssues = new Dictionary<string, CheckIssues>();
        /// <summary>
        /// Keeps first-seen order of CtrlIssues keys so GetIssues can index issues in a stable
        /// order.
        /// </summary>
        private List<string> CtrlIssuesName = new List<string>();

        /// <summary>
        /// Maps each lowercased access key to the first control seen with it; later controls with
        /// the same key are reported against it.
        /// </summary>
        private Dictionary<char, Control> MnemonicDict = new Dictionary<char, Control>();
        private TabPage CurrentTabPage;
        /// <summary>
        /// Created lazily on the first access key met inside a tab page, so it stays null until
        /// then.
        /// </summary>
        private List<KeyValuePair<char, TabPage>> MnemonicInTabPage;

        private IDotNetEditorControllerVirt Controller;

        /// <summary>
        /// Constructor and only store the check options and create new src and target forms.
        /// </summary>
        public DotNetCheckForm(ICheckOptions options, IDotNetEditorControllerVirt controller)
        {
            Options = options;
            Controller = controller;

            _srcForm = new QUAROVIOForm();
            _trgForm = new QUAROVIOForm();
        }

        /// <summary>
        /// Return the source or the target form based on param,
        /// wrapped as a component.
        /// </summary>
        public IDotNetComponent GetForm(bool isSrc)
        {
            return DotNetComponent.WrapComponent(isSrc ? _srcForm : _trgForm);
        }

        /// <summary>
        /// Public call to initiate the check routine against the _trgForm.
        /// This will call CheckControls that will call CheckControl.
        /// </summary>
        public void PerformCheck()
        {
            // Text measuring in CheckCtrlFitsTextSize draws through this Graphics, so it must
            // exist for the whole check and is disposed even if a check throws.
            _trgFormGraphics = _trgForm.CreateGraphics();

            try
            {
                CheckControls();
            }
            finally
            {
                _trgFormGraphics.Dispose();
            }
        }

        /// <summary>
        /// Initiate the check of controls in _trgForm.
        /// Depending on the result set, we need to invoke controls in the
        /// _srcForm to help filtering out false positives discovered in the _trgForm.
        /// Issues that also occur in the _srcForm are discarded
        /// from CtrlIssues dictionary.
        /// </summary>
        private void CheckControls()
        {
            // Only top-level controls are iterated here; CheckControl recurses into children.
            foreach (Control control in _trgForm.Controls)
            {
                CheckControl(control);
            }

            if (Options.CheckControlOverlap)
            {
                CheckCtrlsOverlapped(_trgForm);
            }

            // With no issues in the target form there is nothing to filter, so the source form is
            // not walked.
            if (CtrlIssues.Count == 0)
            {
                return;
            }

            // The source walk only removes issues also present in the source form, leaving issues
            // the translation introduced.
            if (_srcForm != null)
            {
                foreach (Control control in _srcForm.Controls)
                {
                    CheckSrcControl(control);
                }

                if (Options.CheckControlOverlap)
                {
                    CheckSrcCtrlsOverlapped(_srcForm);
                }
            }
        }

        /// <summary>
        /// Clear local data structures before performing a new check.
        /// </summary>
        public void Reset()
        {
            // Without clearing, access keys and issues from the previous check would produce
            // duplicate reports on the next run.
            CtrlIssues.Clear();
            MnemonicDict.Clear();
            if (MnemonicInTabPage != null)
            {
                MnemonicInTabPage.Clear();
            }
            CtrlIssuesName.Clear();
        }

        /// <summary>
        /// Add issues to the CtrlIssues List.
        /// If an item already exist for the key constructed 
        /// by resourceId and resourceName,
        /// Merge the issue in with the existing issue.
        /// Normally, this will NOT happen because the controls are organized
        /// in a tree hierarchy, however this method can be called with arbitrary
        /// resourceId:s and resourceNames.
        /// </summary>
        private void AddIssues(string controlName, CheckIssues checkIssues)
        {
            // Issues for controls unknown to the controller are dropped, so only controls with a
            // resource are reported.
            if (!Controller.ResourceExists(controlName))
            {
                return;
            }

            if (!CtrlIssues.ContainsKey(controlName))
            {
                CtrlIssues.Add(controlName, checkIssues);
                CtrlIssuesName.Add(controlName);
            }
            else
            {
                CheckIssues resIssues = CtrlIssues[controlName];
                int count = checkIssues.Count;
                for (int i = 0; i < count; i++)
                {
                    resIssues.AddIssue(checkIssues.GetIssue(i));
                }
          }
        }

        /// <summary>
        /// Check if static text or localized dynamic text fits size.
        /// In this context wordWrap is always true, since controls inserted
        /// in the Panel does not have wordWrap set which should be handled 
        /// as false. If wordWrap is false, we do not care about wrap at all.
        /// </summary>
        public bool CheckCtrlFitsTextSize(Control control, bool wordWrap)
        {
            // Empty text always fits; auto-sized controls size themselves; tab pages are not
            // measured.
            if (control.Text.Length == 0)
            {
                return true;
            }

            if (control.AutoSize)
            {
                return true;
            }

            if (!IsSizeableControl(control))
            {
                return true;
            }

            DotNetCheckControlSize ctrlSize = new DotNetCheckControlSize(control);
            Size extSize = ctrlSize.GetCtrlExtSize(true);

            // Three checks in increasing cost: extent size, then measured string size, then a real
            // draw of the text; the first failure returns false.
            if(control.Size.Width < extSize.Width || 
               control.Size.Height < extSize.Height)
            {
                return false;
            }

            Size measuredStringSize = ctrlSize.GetMeasureStringSize();

            if (control.Size.Width < measuredStringSize.Width ||
                control.Size.Height < measuredStringSize.Height)
            {
                return false;
            }

            return ctrlSize.CheckDrawTextW(_trgFormGraphics, wordWrap);
        }

        public bool IsSizeableControl(Control control)
        {
            // Matched by type name suffix, so any class named TabPage in any namespace is excluded
            // from size, outside and overlap checks.
            if (control.GetType().ToString().EndsWith(".TabPage"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Perform and aggregate all check on the controls and store result
        /// in CheckIssues. Each control is checked for fit text size, outside parent bounds
        /// and pressed mnemonic. Recursive call to check child controls.
        /// </summary>
        private void CheckControl(Control control)
        {
            // The enclosing tab page is saved and restored around the recursion so access keys are
            // tracked per tab page and children of nested pages see the right one.
            bool isTabPage = (control is TabPage);
            TabPage prevTabPage= null;

            if (isTabPage)
            {
                prevTabPage= CurrentTabPage;
                CurrentTabPage = (TabPage)control;
            }

            CheckIssues issues = new CheckIssues();

            if (Options.CheckControlSize)
            {
                if (!CheckCtrlFitsTextSize(control, true))
                {
                    issues.AddIssue(new CheckIssue(EIssueType.TextFitsSize));
                }
            }
            if (Options.CheckControlOutside)
            {
                if (CheckCtrlOutsideParent(control))
                {
                    issues.AddIssue(new CheckIssue(EIssueType.OutsideParent));
                }
            }

            if (Options.CheckMnemonic)
            {
                CheckCtrlMnemonic(control, issues);
            }
       
            if (issues.Count > 0)
            {
                // Issues are stored under the control name; controls with no issues add nothing.
                AddIssues(control.Name, issues);
            }

            foreach (Control child in control.Controls)
            {
                CheckControl(child);
            }

            if (isTabPage)
            {
                CurrentTabPage = prevTabPage;
            }
        }


        /// <summary>
        /// Check the child controls for overlapping bounds with their following siblings.
        /// A continued check include recursive calls to verify children and their children etc.
        /// </summary>
        private void CheckCtrlsOverlapped(Control control)
        {
            int controlCount = control.Controls.Count;

            for (int i = 0; i < controlCount; i++)
            {
                Control refControl = control.Controls[i];
                if (IsSizeableControl(refControl))
                {
                    CheckIssueExt issue = null;
                    // Only following siblings are compared, so each pair is tested once and the
                    // issue sits on the earlier control in the collection.
                    for (int j = i + 1; j < controlCount; j++)
                    {
                        if (refControl.Bounds.IntersectsWith(control.Controls[j].Bounds))
                        {
                            if(issue == null)
                            { 
                                issue = new CheckIssueExt(EIssueType.Overlapped);
                            }

                            issue.RefCtrlNames.Add(control.Controls[j].Name);
                            // Stops at the first overlap, so RefCtrlNames holds at most one name
                            // per control.
                            break; // at least one overlap fire the warning
                        }
                    }
                    if (issue != null)
                    {
                        CheckIssues issues;
                        // Appends to an existing entry directly, bypassing the resource check in
                        // AddIssues that the entry already passed.
                        if (CtrlIssues.TryGetValue(refControl.Name, out issues))
                        {
                            issues.AddIssue(issue);
                        }
                        else
                        {
                            issues = new CheckIssues();
                            issues.AddIssue(issue);
                            AddIssues(refControl.Name, issues);
                        }
                    }
                }
                // Recurses for every child, including tab pages, even when the child itself is not
                // compared.
                CheckCtrlsOverlapped(refControl);
            }
        }

        /// <summary>
        /// Check if the control bound is outside the parent
        /// </summary>
        private bool CheckCtrlOutsideParent(Control control)
        {
            if (!IsSizeableControl(control))
            {
                return false;
            }

            Rectangle ctrlRect = control.Bounds;

            // Parent client origin is (0,0), so a control at X = -2 or with Right 310 in a
            // 300-wide parent counts as outside.
            Rectangle containingRect = new Rectangle(0, 0, control.Parent.ClientSize.Width, control.Parent.ClientSize.Height);

            if(!containingRect.Contains(ctrlRect))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get first mnemonic charcter
        /// </summary>
        private char GetMnemonic(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '&')
                {
                    // Skips the ampersand; a trailing ampersand or "&&" yields no key and the scan
                    // continues.
                    i++;
                    // && is an escaped ampersand and no shortcut key
                    if (i != str.Length && str[i] != '&')
                    {
                        // Lowercased so "&O" and "&o" are treated as the same key.
                        return Char.ToLower(str[i]);
                    }
                }
            }

            return '\0';
        }

        /// <summary>
        /// Check if the control text has a mnemonic
        /// and if the mnemonic overlap with other mnemonic.
        /// </summary>
        private void CheckCtrlMnemonic(Control control, CheckIssues issues)
        {
            if (String.IsNullOrEmpty(control.Text))
            {
                return;
            }

            char firstMnemonic = GetMnemonic(control.Text);
            if (firstMnemonic == '\0')
            {
                return;
            }

            // Outside tab pages every repeated key is a duplicate; inside one, only a repeat on
            // the same tab page is reported, since pages are shown one at a time.
            bool reportDuplicate = (CurrentTabPage == null);
            if (!reportDuplicate)
            {
                KeyValuePair<char, TabPage> value = new KeyValuePair<char, TabPage>(firstMnemonic, CurrentTabPage);

                if (MnemonicInTabPage == null)
                {
                    MnemonicInTabPage = new List<KeyValuePair<char, TabPage>>();
                }

                if (MnemonicInTabPage.Contains(value) == false)
                {
                    MnemonicInTabPage.Add(value);
                }
                else
                {
                    reportDuplicate = true;
                }
            }

            // The first owner of a key stays in the dictionary and is the one named by every later
            // duplicate.
            if (MnemonicDict.ContainsKey(firstMnemonic) == false)
            {
                MnemonicDict.Add(firstMnemonic, control);
            }
            else
            {
                if (reportDuplicate)
                {
                    CheckIssueExt issue = new CheckIssueExt(EIssueType.Mnemonic);

                    issue.RefCtrlNames.Add(MnemonicDict[firstMnemonic].Name);

                    issues.AddIssue(issue);
                }
            }
        }

        /// <summary>
        /// Walks the source form and removes a target issue when the matching source control, found
        /// by name, has the same problem.
        /// </summary>
        private void CheckSrcControl(Control control)
        {
            if (CtrlIssues.ContainsKey(control.Name))
            {
                CheckIssues srcIssues = CtrlIssues[control.Name];

                // Iterates backwards so RemoveAt does not shift indices still to be visited.
                for (int i = srcIssues.Count - 1; i >= 0; i--)
                {
                    switch (srcIssues.GetIssue(i).Type)
                    {
                        case EIssueType.TextFitsSize:
                            if (!CheckCtrlFitsTextSize(control, true))
                            {
                                srcIssues.RemoveAt(i);
                            }
                            break;
                        case EIssueType.OutsideParent:
                            if (CheckCtrlOutsideParent(control))
                            {
                                srcIssues.RemoveAt(i);
                            }
                            break;
                    }
                }
            }

            foreach (Control child in control.Controls)
            {
                CheckSrcControl(child);
            }
        }

        private void CheckSrcCtrlsOverlapped(Control control)
        {
            int controlCount = control.Controls.Count;

            for (int i = 0; i < controlCount; i++)
            {
                Control refControl = control.Controls[i];
                // Only controls already flagged in the target form are re-tested; only the overlap
                // issue is touched.
                if (CtrlIssues.ContainsKey(refControl.Name))
                {
                    CheckIssues srcIssues = CtrlIssues[control.Controls[i].Name];
                    CheckIssueExt srcIssue = srcIssues.GetIssue(EIssueType.Overlapped) as CheckIssueExt;
                    if (srcIssue != null)
                    {
                        Rectangle refBounds = control.Controls[i].Bounds;

                        for (int j = i + 1; j < controlCount; j++)
                        {
                            if (refBounds.IntersectsWith(control.Controls[j].Bounds))
                            {
                                // Overlap names also present in the source form are removed; if
                                // none remain the overlap issue is dropped.
                                srcIssue.RemoveCtrlName(control.Controls[j].Name);
                            }
                        }

                        if (srcIssue.RefCtrlNames.Count == 0)
                        {
                            srcIssues.RemoveIssue(srcIssue);
                        }
                    }
                }
                CheckSrcCtrlsOverlapped(refControl);
            }
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_trgFormGraphics != null)
                    {
                        _trgFormGraphics.Dispose();
                    }

                    // Errors while disposing the forms are swallowed so disposal still completes
                    // and marks the object disposed.
                    try
                    {
                        if (_srcForm != null)
                        {
                            _srcForm.Dispose();
                            _srcForm = null;
                        }

                        if (_trgForm != null)
                        {
                            _trgForm.Dispose();
                            _trgForm = null;
                        }
                    }
                    catch { }
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Public Dispose
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns null once index passes the last issue, which lets callers loop from 0 until
        /// null; name receives the control name.
        /// </summary>
        public ICheckIssues GetIssues(int index, ref string name)
        {
            if (index >= CtrlIssuesName.Count)
            {
                return null;
            }
            name = CtrlIssuesName[index];
            return CtrlIssues[name];
        }
    }
}
