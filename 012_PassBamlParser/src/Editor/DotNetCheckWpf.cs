/*
 * Runs layout checks over the controls of a target WPF editor and, when a source editor is given,
 * removes findings that the source layout shows as well. PerformCheck first lays out both designer
 * visuals. It then checks each target control for text that does not fit, placement outside its
 * parent and repeated access keys, and looks for overlapping controls; each check is switched on
 * by an ICheckOptions flag. Findings are collected per resource name in CtrlIssues, and
 * CtrlIssuesName keeps their insertion order so GetIssues can read them by index. The source pass
 * matches controls by the same resource names and drops size, outside-parent and overlap findings
 * that also occur there, while repeated-mnemonic findings stay. All collected state, mnemonic
 * history included, lasts across PerformCheck calls until Reset clears it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Generic;
using DotNetCoreSupport.Common;
using DotNetCoreSupport.Common.Editor;
using System.Linq;
using Pass.BamlParser.App;

namespace Pass.BamlParser.Editor
{
  internal class DotNetCheckWpf : IDisposable, IDotNetCheckWpf
  {
    /// <summary>
    /// Issues keyed by control resource name; later findings for a name already present are
    /// appended to its existing entry.
    /// </summary>
    private Dictionary<string, CheckIssues> CtrlIssues;
    /// <summary>
    /// Resource names in the order they were first added, so GetIssues can address them by index.
    /// </summary>
    private List<string> CtrlIssuesName;
    private ICheckOptions Options;
    private   IDotNetEditorControllerVirt Controller;

    private WpfEditor           SrcWPFEditor;
    private WpfEditor           TrgWPFEditor;

    private TabItem                                    CurrentTabItem;
    /// <summary>
    /// Pairs of mnemonic and enclosing TabItem seen so far, created on first use, used to spot a
    /// key that repeats inside the same tab.
    /// </summary>
    private List<KeyValuePair<char, TabItem>>          MnemonicInTabItem;
    /// <summary>
    /// First control seen for each lower-cased mnemonic, across all tabs.
    /// </summary>
    private Dictionary<char, FrameworkElement>         MnemonicDict;

	  public DotNetCheckWpf(ICheckOptions options, IDotNetEditorControllerVirt parent)
	  {
      Options          = options;
      Controller       = parent;
      CtrlIssues = new Dictionary<string, CheckIssues>();
      CtrlIssuesName = new List<string>();
      MnemonicDict = new Dictionary<char, FrameworkElement>();
    }

    public void PerformCheck(IWpfEditor srcEditor, IWpfEditor trgEditor)
    {
      // The target is used without a null check, so it has to be a WpfEditor; the source may be
      // null, and then only the target is checked.
      SrcWPFEditor = srcEditor as WpfEditor;
      TrgWPFEditor = trgEditor as WpfEditor;

      // Layout must run first so that ActualWidth, RenderSize and the transforms read by the
      // checks hold real values.
      UpdateDesignerLayout();

      foreach (object v in TrgWPFEditor.Visuals.Keys)
      {
        CheckFrameworkElement(v as FrameworkElement);
      }

      if (Options.CheckControlOverlap) { CheckFrameworkElementsOverlapped(TrgWPFEditor); }
      // With no target issues there is nothing for the source pass to remove.
      if (CtrlIssues.Count == 0) { return ;}

      if (SrcWPFEditor != null)
      {
        foreach (object v in SrcWPFEditor.Visuals.Keys)
        {
          CheckSrcFrameworkElement(v as FrameworkElement);
        }

        if (Options.CheckControlOverlap) { CheckSrcFrameworkElementsOverlapped(SrcWPFEditor); }
      }
    }
    /// <summary>
    /// Without this, the next PerformCheck merges into the previous issues and compares mnemonics
    /// against the previous run's controls.
    /// </summary>
    public void Reset()
    {
      CtrlIssues.Clear();
      CtrlIssuesName.Clear();
      MnemonicDict.Clear();
      if (MnemonicInTabItem != null) { MnemonicInTabItem.Clear(); }
    }

    private void UpdateDesignerLayout()
    {
      // Measuring with unbounded space and arranging at the desired size gives the designer its
      // natural size.
      TrgWPFEditor.DesignerVisual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      TrgWPFEditor.DesignerVisual.Arrange(new Rect(TrgWPFEditor.DesignerVisual.DesiredSize));
      if (SrcWPFEditor != null)
      {
        SrcWPFEditor.DesignerVisual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        SrcWPFEditor.DesignerVisual.Arrange(new Rect(SrcWPFEditor.DesignerVisual.DesiredSize));
      }
    }

    public ICheckIssues GetIssues(int index, ref string name)
    {
      // An index at or past the count returns null and leaves name unchanged; otherwise name
      // receives the index-th name in insertion order.
      if (index >= CtrlIssuesName.Count) { return null; }

      name = CtrlIssuesName[index];
      return CtrlIssues[name];
    }

    #region CheckFrameworkElements

    private void CheckFrameworkElement(FrameworkElement control)
    {
      if (control == null) { return ; }

      bool isTabItem = (control is TabItem);
      TabItem previousTabItem = null;

      // The current TabItem is saved and restored around this element; while it is checked,
      // CurrentTabItem is the nearest TabItem enclosing it, if any.
      previousTabItem = CurrentTabItem;
      CurrentTabItem = FindParentTabItem(control);

      CheckIssues checkIssues = new CheckIssues();

      // Findings for this control gather in one CheckIssues and are stored only if there is at
      // least one.
      if (Options.CheckControlSize && !CheckFrameworkElementFitsTextSize(control))
      {
        checkIssues.AddIssue(new CheckIssue(EIssueType.ControlGeometryToText));
      }

      if (Options.CheckControlOutside && CheckFrameworkElementOutsideParent(control))
      {
        checkIssues.AddIssue(new CheckIssue(EIssueType.ControlOutsideParent));
      }

      if (Options.CheckMnemonic) { CheckFrameworkElementMnemonic(control, checkIssues); }
      if (checkIssues.Count > 0) { AddIssues(control, TrgWPFEditor, checkIssues); }

      CurrentTabItem = previousTabItem;
    }

    private TabItem FindParentTabItem(FrameworkElement control)
    {
      // Starts from the control's logical parent, so the control itself is never returned; null
      // means no TabItem encloses it.
      DependencyObject parent = LogicalTreeHelper.GetParent(control);
      while (parent != null && !(parent is TabItem)) { parent = LogicalTreeHelper.GetParent(parent); }
      return parent as TabItem;
    }

    private void AddIssues(FrameworkElement control, WpfEditor editor, CheckIssues checkIssues)
    {
      string ctrlName = GetControlResourceName(control, editor);
      // A finding is dropped when the control has no resource name or the controller reports no
      // such resource.
      if (string.IsNullOrEmpty(ctrlName)) { return; }

      if (! Controller.ResourceExists(ctrlName)) { return ; }

      if (!CtrlIssues.ContainsKey(ctrlName))
      {
        // On first add the passed object itself becomes the stored entry, so issues added to it
        // afterwards are visible through CtrlIssues.
        CtrlIssues.Add(ctrlName, checkIssues);
        CtrlIssuesName.Add(ctrlName);
      }
      else
      {
        CheckIssues issues = CtrlIssues[ctrlName];
        int count = checkIssues.Count;
        for (int i = 0; i < count; i++)
        {
          issues.AddIssue(checkIssues.GetIssue(i));
        }
      }
    }

    private string GetControlResourceName(FrameworkElement control, WpfEditor editor)
    {
      // Visuals maps each control to a string, which the controller then turns into the resource
      // name; an unknown control yields "".
      if (! editor.Visuals.ContainsKey(control)) { return "";}

      string resName = editor.Visuals[control];
      resName = Controller.GetControlResourceName(resName);

      return resName;
    }

    private bool IsSizeableControl(FrameworkElement control)
    {            
      // HeaderedContentControl types, such as TabItem or GroupBox, are left out of the size,
      // outside-parent and overlap checks.
      if (control is HeaderedContentControl) { return false; }   
      return true;
    }

    private string GetControlText(FrameworkElement control)
    {
      string text = null;

      // HeaderedContentControl is tested before ContentControl because it derives from it; a
      // header or content that is not a string gives null.
      if (control is HeaderedContentControl)      { text = ((HeaderedContentControl)control).Header as string; }
      else if (control is ContentControl)         { text = ((ContentControl)control).Content as string; }
      else if (control is TextBlock)              { text = ((TextBlock)control).Text; }

      return text;
    }

    private bool CheckFrameworkElementFitsTextSize(FrameworkElement control)
    {
      // An unset Width is NaN, so MaxValue makes Min fall back to ActualWidth; for example, Width
      // 60 with ActualWidth 80 gives 60, and Width NaN gives 80.
      double currentWidth    = Math.Min(control.ActualWidth,  double.IsNaN(control.Width)  ? double.MaxValue : control.Width );
      double currentHeight   = Math.Min(control.ActualHeight, double.IsNaN(control.Height) ? double.MaxValue : control.Height);

      // A control with no text, or a headered control, counts as fitting, and the method returns
      // before any layout state is changed.
      if (string.IsNullOrEmpty(GetControlText(control))) { return true; }

      if (! IsSizeableControl(control)) { return true; }

      bool  retVal = true;

      // Saved so the control can be put back after it is temporarily laid out at its natural size.
      double previousWidth  = control.Width;
      double previousHeight = control.Height;
      Thickness previousMargin  = control.Margin;
      Size previousDesiredSize  = control.DesiredSize;
      Rect previousLayoutSlot   = LayoutInformation.GetLayoutSlot(control);

      // With size and margin cleared, measuring in unbounded space yields the size the text needs
      // on one line.
      control.Width = double.NaN;
      control.Height = double.NaN;
      control.Margin = new Thickness( 0 );
      control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      control.Arrange(new Rect(control.DesiredSize));

      if ( (currentWidth < control.ActualWidth) || 
          (currentHeight < control.ActualHeight) )
      {
        if ((control is TextBlock) &&
            ((TextWrapping)control.GetValue(TextBlock.TextWrappingProperty) != TextWrapping.NoWrap) )
        {
          // A wrapping TextBlock whose natural height already reaches the current height cannot
          // grow taller to fit, so it is reported as not fitting.
          if (currentHeight > control.ActualHeight)
          {
            // Remeasures with the width fixed to the current width so the text wraps; for example,
            // current 100x40 with an unwrapped natural size of 180x16 passes if the wrapped result
            // is 100x32.
            control.Measure(new Size(currentWidth, double.PositiveInfinity));
            control.Arrange(new Rect(control.DesiredSize));

            if ( (currentWidth  >= control.ActualWidth) && 
                (currentHeight >= control.ActualHeight) )
            {
              retVal = true;
            }
            else 
            { 
              retVal = false; 
            }
          }
          else
          {
            retVal = false;
          }
        }
        else 
        { 
          retVal = false; 
        }
      }

      // Puts back the saved size, margin and layout so that later checks see the original
      // geometry.
      control.Width   = previousWidth;
      control.Height  = previousHeight;
      control.Margin  = previousMargin;
      control.Measure(previousDesiredSize);
      control.Arrange(previousLayoutSlot);

      return retVal;
    }

    private bool CheckFrameworkElementOutsideParent(FrameworkElement control)
    {
      if (! IsSizeableControl(control)) { return false; }

      // Uses the logical Parent; a parent that is not a UIElement means the control is never
      // reported as outside.
      UIElement parent = control.Parent as UIElement;
      if (parent != null)
      {
        Rect clipRect = new Rect(parent.RenderSize);

        // If the transform fails, for example because the parent is not a visual ancestor, the
        // control counts as inside.
        try
        {
          GeneralTransform transform = control.TransformToAncestor(parent);
          // Bounds in the parent's coordinates; for example, with a 200x100 parent, a control at
          // (150,10) sized 80x20 reaches x=230 and is outside.
          Rect interRect = transform.TransformBounds(new Rect(control.RenderSize));

          if (!clipRect.Contains(interRect)) { return true; }
        }
        catch (System.Exception) { }
      }
      return false;
    }

    /// <summary>
    /// Returns the lower-cased character after the first single underscore, because "__" is skipped
    /// as a pair; for example, "Save __as _file" gives 'f', while a trailing underscore or no
    /// underscore gives '\0'.
    /// </summary>
    private char GetMnemonic(string str)
    {
      for (int i = 0; i < str.Length; i++)
      {
        if (str[i] == '_')
        {
          i++;
          if (i == str.Length) { break; }
          if (str[i] != '_') { return Char.ToLower(str[i]); }
        }
      }
      return '\0';
    }

    private void CheckFrameworkElementMnemonic(FrameworkElement control, CheckIssues issues)
    {
      string text = GetControlText(control);
      if (string.IsNullOrEmpty(text)) { return; }

      char mnemonic = GetMnemonic(text);
      if (mnemonic == '\0') { return; }

      // Outside any TabItem every repeat is reported; inside one, only a repeat within the same
      // TabItem is reported, and the first use of a key in a tab passes even if other tabs already
      // use it.
      bool appendCheckIssue = ( CurrentTabItem == null );
      if (!appendCheckIssue)
      {
        KeyValuePair<char, TabItem> key = new KeyValuePair<char, TabItem>(mnemonic, CurrentTabItem);
        if (MnemonicInTabItem == null)
        {
          MnemonicInTabItem = new List<KeyValuePair<char, TabItem>>();
          MnemonicInTabItem.Add(key);
        }
        else if (!MnemonicInTabItem.Contains(key))
        {
          MnemonicInTabItem.Add(key);
        }
        else { appendCheckIssue = true; }
      }

      // Only the first control with a given mnemonic is remembered, and each reported repeat names
      // that first control as its reference.
      if (!MnemonicDict.ContainsKey(mnemonic))
      {
        MnemonicDict.Add(mnemonic, control);
      }
      else
      {
        if (appendCheckIssue)
        {
          string ctrlName = GetControlResourceName(MnemonicDict[mnemonic], TrgWPFEditor);
          // If the first control has no resource name, the repeat is not reported.
          if (string.IsNullOrEmpty(ctrlName)) { return; }

          CheckIssueExt issueExt = new CheckIssueExt(EIssueType.SeveralMnemonics);
          issueExt.RefCtrlNames.Add(ctrlName);

          issues.AddIssue(issueExt);
        }
      }
    }

    private void CheckFrameworkElementsOverlapped(WpfEditor editor)
    {
      int count = editor.Visuals.Keys.Count;
      FrameworkElement control, control2;
      Rect controlToAncestor1, controlToAncestor2;
      CheckIssueExt controlIssueOverlapped;
      string name;

      // Compares each control with the controls after it, using bounds in DesignerVisual
      // coordinates, so each pair is examined once and the issue lands on the earlier control.
      for (int i = 0; i < count; i++)
      {
        control = editor.Visuals.Keys.ElementAt(i) as FrameworkElement;
        if (control == null) { continue; }

        if (! IsSizeableControl(control)) { continue; }

        try
        { controlToAncestor1 = control.TransformToAncestor(editor.DesignerVisual).TransformBounds(new Rect(control.RenderSize)); }
        catch (System.Exception)
        { continue; }

        controlIssueOverlapped = null;

        for (int j = i+1; j < count; j++)
        {
          control2 = editor.Visuals.Keys.ElementAt(j) as FrameworkElement;
          if (control2 == null) { continue; }

          // Nested controls always share area, so ancestor and descendant pairs are skipped.
          if ( control2.IsAncestorOf(control) || control.IsAncestorOf(control2)) { continue; }

          try
          { controlToAncestor2 = control2.TransformToAncestor(editor.DesignerVisual).TransformBounds(new Rect(control2.RenderSize)); }
          catch (System.Exception)
          { continue; }

          if (controlToAncestor1.IntersectsWith(controlToAncestor2))
          {
            if (controlIssueOverlapped == null) { controlIssueOverlapped = new CheckIssueExt(EIssueType.ControlsOverlapped); }
            name = GetControlResourceName(control2, editor);
            controlIssueOverlapped.RefCtrlNames.Add(name);
            // Only the first overlapping later control is recorded, so each overlap issue carries
            // one reference name.
            break;
          }
        }

        if (controlIssueOverlapped != null)
        {
          name = GetControlResourceName(control, editor);
          CheckIssues checkIssues;
          // If the control has no entry yet, a new one is registered through AddIssues before the
          // overlap issue is added to it.
          if (!CtrlIssues.TryGetValue(name, out checkIssues))
          {
            checkIssues = new CheckIssues();
            AddIssues(control, editor, checkIssues);
          }
          
          checkIssues.AddIssue(controlIssueOverlapped);
        }
      }
    }
    #endregion CheckFrameworkElements

    #region CheckSrcFrameworkElements

    private void CheckSrcFrameworkElement(FrameworkElement control)
    {
      if (control == null) { return ; }

      // Source controls are matched to target findings by resource name, so only names that exist
      // in both editors are filtered.
      string ctrlName  = GetControlResourceName(control, SrcWPFEditor);
      if (string.IsNullOrEmpty(ctrlName)) { return; }

      if (CtrlIssues.ContainsKey(ctrlName))
      {
        CheckIssues checkIssues = CtrlIssues[ctrlName];

        // Walks backward so that RemoveAt does not shift issues that have not been visited yet.
        for (int i = checkIssues.Count - 1; i >= 0; i--)
        {
          switch (checkIssues.GetIssue(i).Type)
          {
            case EIssueType.SeveralMnemonics : break;

            case EIssueType.ControlGeometryToText:
              // The finding is kept when the source control fits, and removed when the source
              // shows the same problem.
              if (CheckFrameworkElementFitsTextSize(control)) { continue; }
              checkIssues.RemoveAt(i);
              break;

            case EIssueType.ControlOutsideParent:
              // The finding is kept when the source control stays inside its parent, and removed
              // otherwise.
              if (!CheckFrameworkElementOutsideParent(control)) { continue; }
              checkIssues.RemoveAt(i);
              break;

            default : break;
          }
        }
      }
    }

    private void CheckSrcFrameworkElementsOverlapped(WpfEditor editor)
    {
      int count = editor.Visuals.Keys.Count;
      FrameworkElement control, control2;
      Rect controlToAncestor1, controlToAncestor2;
      string name;

      for (int i = 0; i < count; i++)
      {
        control = editor.Visuals.Keys.ElementAt(i) as FrameworkElement;
        if (control == null) { continue; }

        name = GetControlResourceName(control, editor);

        if (CtrlIssues.ContainsKey(name))
        {
          CheckIssues checkIssues = CtrlIssues[name];
          CheckIssueExt issueExt = checkIssues.GetIssue(EIssueType.ControlsOverlapped) as CheckIssueExt;

          if (issueExt != null)
          {
            try
            { controlToAncestor1 = control.TransformToAncestor(editor.DesignerVisual).TransformBounds(new Rect(control.RenderSize)); }
            catch (System.Exception)
            { continue; }

            // Every overlapping later source control is checked here, not only the first, and its
            // name is struck from the reference list.
            for (int j = i+1; j < count; j++)
            {
              control2 = editor.Visuals.Keys.ElementAt(j) as FrameworkElement;
              if (control2 == null) { continue; }

              if ( control2.IsAncestorOf(control) || control.IsAncestorOf(control2)) { continue; }

              try
              { controlToAncestor2 = control2.TransformToAncestor(editor.DesignerVisual).TransformBounds(new Rect(control2.RenderSize)); }
              catch (System.Exception)
              { continue; }

              if (controlToAncestor1.IntersectsWith(controlToAncestor2))
              {
                name = GetControlResourceName(control2, editor);
                issueExt.RemoveCtrlName(name);
              }
            }

            // The overlap issue is dropped once none of its referenced controls is left unmatched.
            if (issueExt.RefCtrlNames.Count == 0)
            {
              checkIssues.RemoveIssue(issueExt);
            }
          }
        }
      }
    }
    #endregion CheckSrcFrameworkElements

    #region IDisposable Members

    private bool Disposed = false;

    /// <summary>
    /// The Disposed flag makes repeated calls do nothing; closing both editors is attempted, and
    /// any exception is swallowed.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!Disposed)
      {
        if (disposing) 
        {
          try 
          {
            if (SrcWPFEditor != null)  
            {
              SrcWPFEditor.Close(); 
              SrcWPFEditor = null;
            }

            if (TrgWPFEditor != null)  
            { 
              TrgWPFEditor.Close();  
              TrgWPFEditor = null;
            }
          } 
          catch {}
        }

        Disposed = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members
  }
}
