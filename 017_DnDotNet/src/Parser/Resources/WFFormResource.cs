/*
 * Builds the control model of one Windows Forms form resource and writes its translatable strings
 * and target files. The controls live in _Controls, keyed by id, with "$this" as the root form.
 * They come from one of two sources: the IL of the InitializeComponent method, turned into a
 * syntax tree and walked by ControlModelFromCodeVisitor, or, when that path fails or no method was
 * found, two passes over the resource entries. FindInitializeComponent must set the method before
 * Parse can use the code path. Later calls read the same control list, and they depend on flags
 * set by earlier calls. UpdateResourceData merges satellite values, AddDefaultValues fills
 * defaults, ToFromPassolo builds the string list, Reduce trims properties, and GenerateTarget
 * writes the .resx or .resources output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Pass.AddIn.Core;

using DotNetSetup;

using TargetBuildLib;

using ResourceReaderWriter;

using DotNetCoreSupport.Common;

using DnDotNet.ProblemReport;
using DnDotNet.ReflectionHelper;
using DnDotNet.Parser.WFParser;
using DnDotNet.WFControlModel;

using Mono.Cecil;

using DraviRia;
using DraviRia.Ast;

using ReflectionHelper;

namespace DnDotNet.Parser.Resources
{
  /// <summary>
  /// Flags and hints on this object are shared state across calls: Parse sets WFBaseTypeHint,
  /// AddDefaultValues sets IsWinForm, and ToFromPassolo reads both.
  /// </summary>
  public class WFFormResource : IResource
  {
    /// <summary>
    /// Cast unchecked to CustFileProperty and read in GenerateTargetForSingleResource to get the
    /// target id handed to BuildData.
    /// </summary>
    private const int TargetIdFileProperty = -6;

    /// <summary>
    /// Keyed by control id, where "$this" is the root form; most methods look the root up by that
    /// key before doing anything else.
    /// </summary>
    internal WFControlList _Controls;
    /// <summary>
    /// Stays null until ParseResourceData creates it or the code visitor returns a list; readers
    /// check for null before use.
    /// </summary>
    internal WFPropertyList _UnlinkedStrings;
    /// <summary>
    /// Collected text messages, passed to the code visitor and appended to by the parent checks and
    /// the Type fallback.
    /// </summary>
    internal StringCollection _ParseErrors;

    /// <summary>
    /// May be null; Parse only takes the resource-entry path when it is set, while the target
    /// methods call GetDependentFramework on it directly.
    /// </summary>
    internal BaseResourceReader _ResReader;

    /// <summary>
    /// Either the method named InitializeComponent or the single constructor chosen by
    /// FindInitializeComponent; Parse runs the code analysis only when this is set.
    /// </summary>
    private MethodDefinition InitializeComponent;
    /// <summary>
    /// Filled by ToFromPassolo from the string list visitor; GetResourceId returns an empty string
    /// until then.
    /// </summary>
    private string _ResourceId = string.Empty;

    //--Public Properties
    public string Name { get; private set; }
    public string ParentName { get; set; }
    public string TypeName { get; set; }
    
    public bool IsResx { get; private set; }
    public bool IsExternalForm {get; private set; }
    public bool IsReadOnlyForm {get; private set; }
    public bool IsRootForm {get; set; }
    public bool IsWinForm { get; private set; }

    public bool UnresolvedBaseForm {get; set; }
    public bool UnresovedControls {get; set; }
    public bool UnresolvedContainerControls {get; set; }
    /// <summary>
    /// Set when FindInitializeComponent finds neither a method of that name nor exactly one fitting
    /// constructor of the same type.
    /// </summary>
    public bool MissingInitializeComponent{get; private set; }
    
    /// <summary>
    /// Copied from the code visitor and passed on to each control's AddDefaultValues and to the
    /// string list visitor.
    /// </summary>
    public bool IsAutoScaleModeEqualsFontFound {get; private set; }

    internal WinFormBaseType WFBaseType {get; set; }
    /// <summary>
    /// Set in Parse from the root's Size or ClientSize property; ToFromPassolo copies it into
    /// WFBaseType when that is None or Control.
    /// </summary>
    internal WinFormBaseType WFBaseTypeHint {get; private set; }

    /// <summary>
    /// Taken from the code visitor; AddDefaultValues adds RightToLeftLayout only when this is Resx.
    /// </summary>
    internal ResourceReaderScheme ResourceReaderScheme {get; private set; }

    /// <summary>
    /// Holds the message of a NotSupportedException from the code path; reset to null at the start
    /// of each attempt.
    /// </summary>
    public string InvalidILCode { get; private set; }

    /// <summary>
    /// Serialized syntax tree plus metadata tokens; ToFromPassolo stores it as a resource file when
    /// it is not null.
    /// </summary>
    public byte[] CodeData { get; private set; }

    public int LangId { get; private set; }
    // --

    public WFFormResource(string name, BaseResourceReader reader, bool isResx, bool isExternal, bool isReadonly, int langid)
    {
      Name = name;
      _ResReader = reader;
      IsResx = isResx;
      IsExternalForm = isExternal;
      IsReadOnlyForm = isReadonly;
      LangId = langid;

      UnresolvedBaseForm = false;
      UnresovedControls = false;
      UnresolvedContainerControls = false;
      MissingInitializeComponent = false;
      IsAutoScaleModeEqualsFontFound = false;

      WFBaseType = WinFormBaseType.None;
      WFBaseTypeHint = WinFormBaseType.None;

      ResourceReaderScheme = ResourceReaderScheme.None;
      // _UnlinkedStrings is deliberately not created here and remains null until parsing needs it.
      _Controls = new WFControlList();

      _ParseErrors = new StringCollection();
    }

    //-------------------------------------------
    public bool IsValidResource()
    {
      // Because this returns true, the guard at the top of ParseResourceData never stops parsing.
      return true;
    }

    //-----------------------------------------------------
    public bool ResourceContainsStrings()
    {
      return false;
    }

    //----------------------------------------------------
    public void AddParseError(string error)
    {
      _ParseErrors.Add(error);
    }

    //----------------------------------------------------
    public void ProbeAddControl(WFControl control)
    {
      // On a read-only form every control added through here carries the ReadOnlyForm flag on top
      // of its own flags.
      if (IsReadOnlyForm)
      {
        control.ModifiableFlags |= ModifiableFlags.ReadOnlyForm;
      }
      _Controls.ProbeAddControl(control);
    }

    //--------------------------------------------------------------
    public void AppendControls(WFControlList controls, bool deepcopy, bool markasinherited)
    {
      // Copies the controls of another list, typically a base form, into this one; deepcopy is
      // passed through unchanged.
      _Controls.AppendControls(controls, deepcopy);
      if (markasinherited)
      {
        foreach (WFControl control in _Controls)
        {
          // The loop walks the whole list, so controls added earlier are marked Inherited as well;
          // AddDefaultValues later skips every Inherited control.
          if (!control.ID.Equals("$this"))
          {
            control.ModifiableFlags |= ModifiableFlags.Inherited;
          }
        }
        if (_Controls.ContainsKey("$this"))
        {
          // Only the ReadOnlyForm bit is cleared on the root; its other flag bits are kept.
          _Controls["$this"].ModifiableFlags = _Controls["$this"].ModifiableFlags & ~ModifiableFlags.ReadOnlyForm;
        }
      }
    }

    //---------------------------------------------------
    public long AddDefaultValues()
    {
      foreach (WFControl control in _Controls)
      {
        // Inherited controls get no defaults, so values copied from the base list are left as they
        // are.
        if ((control.ModifiableFlags & ModifiableFlags.Inherited) == 0)
        {
          control.AddDefaultValues(IsAutoScaleModeEqualsFontFound);
        }
      }

      // Add RighToLeft to form

      if (!_Controls.ContainsKey("$this"))
        return 0;

      // The rest of the method adds properties to the root form only.
      WFControl form = _Controls["$this"];
      // An unresolved root receives no RightToLeft property and the method ends here.
      if (form.ResolveState == ResolvingFlags.Unresolved)
        return 0;

      // The value is obtained by converting the invariant string "No" through the RightToLeft
      // type; a null result stops the method before anything is added.
      IDotNetObject bvalue = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.RightToLeft).ConvertFromInvariantString("No");
      if (bvalue == null)
        return 0;
      // The property carries the assembly-qualified name of the converted value's own type.
      string btype = bvalue.GetObjectType().GetAssemblyQualifiedName();

      WFSimpleProperty sp = new WFSimpleProperty("RightToLeft", btype, bvalue, false);
      // The Community bit is OR'd in, so any resolve bits already set on the new property are
      // kept.
      sp.ResolveState |= ResolvingFlags.Community;
      form.AddToSimpleProps(sp);

      // For .resx files also modify RightToLeftLayout
      if (ResourceReaderScheme != ResourceReaderScheme.Resx)
        return 0;

      // hack to find out if form is winform - the type is not resolved yet
      IsWinForm = false;
      // IsWinForm is true when the base type is Form, or when it is still None and the hint is
      // Form; for example, a ClientSize found by Parse gives hint Form, so with base type None
      // this yields true, but with base type UserControl it stays false.
      if (WFBaseType == WinFormBaseType.Form)
        IsWinForm = true;

      if (!IsWinForm && WFBaseTypeHint == WinFormBaseType.Form && WFBaseType == WinFormBaseType.None)
        IsWinForm = true;

      if (IsWinForm)
      {
        // RightToLeftLayout is added as a bool with value false, only for forms that count as
        // WinForms here.
        sp = new WFSimpleProperty("RightToLeftLayout", typeof(bool).AssemblyQualifiedName, false, false);
        sp.ResolveState |= ResolvingFlags.Community;
        form.AddToSimpleProps(sp);
      }

      // Every exit returns 0, so callers cannot tell whether properties were added.
      return 0;
    }

    //--------------------------------------------------
    public long Parse()
    {
      // Starting at -1 makes the resource-entry path run whenever no InitializeComponent is known
      // or the code path returns -1, provided a reader exists.
      long result = -1;
      if (InitializeComponent != null)
      {
        result = Decompile();
      }
      // parse the resource data if decompiling did not succeed
      if (result != 0 && _ResReader != null)
        result = ParseResourceData();

      // The root's properties decide the base-type hint: Size alone gives UserControl, and
      // ClientSize gives Form.
      WFControl control = _Controls["$this"];
      if (control != null)
      {
        if (control.GetSimpleProperty("Size") != null)
        {
          WFBaseTypeHint = WinFormBaseType.UserControl;
        }
        // ClientSize is checked after Size, so a root with both ends with the Form hint.
        if (control.GetSimpleProperty("ClientSize") != null)
        {
          WFBaseTypeHint = WinFormBaseType.Form;
        }
      }

      // Check the parents of main menus
      foreach (WFControl c in _Controls)
      {
        // Each MainMenu starts a walk up its parent chain, which may turn an ancestor into an
        // IconMenu.
        if (c.ControlType == ControlType.MainMenu)
        {
          SetMainMenuControlType(c);
        }
      }
      // Returns 0 even when both parsing paths failed.
      return 0;
    }

    //-------------------------------------------------------
    private void SetMainMenuControlType(WFControl control)
    {
      // Walks up the parent chain recursively and stops when a parent id is null or unknown, when
      // the parent is already an icon or popup menu, or after converting a Normal parent.
      if (control.Parent !=null && _Controls.ContainsKey(control.Parent))
      {
        WFControl parent = _Controls[control.Parent];
        // If menu's parent is icon menu or context menu leave as is
        if (parent.ControlType == ControlType.IconMenu || parent.ControlType == ControlType.PopupMenu)
          return;

        // A plain parent control without translatable strings, with a Location or being a root that is no form becomes an IconMenu
        if (parent.ControlType == ControlType.Normal)
        {
          // A Normal parent is converted when it has no translatable strings, has a Location, or
          // is the root while IsWinForm is false; IsWinForm is only assigned in AddDefaultValues,
          // so before that call a root always meets the last test.
          if (parent.TranslatableStrings.Count == 0 ||
              parent.SimpleProperties.ContainsKey("Location") ||
              ((parent.ResName.Equals("$this") && !IsWinForm)))
          {
            parent.ChangeControlType(ControlType.IconMenu);
            return;
          }
        }
        // A Normal parent that fails all three tests, or a parent of any other type, passes the
        // check on to its own parent.
        SetMainMenuControlType(parent);
      }
    }

    //------------------------------------------------
    public void UpdateResourceData(IResource satellite)
    {
      // Only satellite resources carry a reader to merge; any other resource is ignored.
      if (!(satellite is SatelliteResource))
        return;

      BaseResourceReader reader = ((SatelliteResource)satellite).ResReader;
      if (reader == null)
        return;

      IDictionaryEnumerator en = reader.GetResourceEnumerator();

      string id = null;
      string prop = null;
      bool isMetaDataProperty = false;

      while (en.MoveNext())
      {
        object value = en.Value;
        if (value == null)
          continue;

        // Keys that cannot be split into id and property, and metadata keys, are skipped, so only
        // plain property values are merged.
        if (!ParserTools.SplitResourceKey(en.Key.ToString(), ref id, ref prop, ref isMetaDataProperty) || isMetaDataProperty)
          continue;

        string valuetype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(value);
        // When the id is not a key of the list, controls are searched by ResName instead, and the
        // first match receives the value.
        if (!_Controls.ContainsKey(id))
        {
          bool linked = false;
          foreach (WFControl control in _Controls.Controls)
          {
            if (control.ResName.Equals(id))
            {
              control.AddResourceProperty(prop, valuetype, value, false, null);
              linked = true;
              break;
            }
          }
          if (linked)
            continue;

          // Unlinked string
          if (_UnlinkedStrings != null && valuetype.StartsWith("System.String"))
          {
            // Unlinked entries are identified by the full resource key, not by id and property.
            string idm = en.Key.ToString();
            if (_UnlinkedStrings.ContainsKey(idm) )
            {
              _UnlinkedStrings.Add(new WFSimpleProperty(idm, valuetype, value, false));
            }
          }
        }
        else
        {
          // A value that reaches its control is removed from the unlinked list under the key
          // "id.prop", so it is not also kept as an unlinked string.
          _Controls[id].AddResourceProperty(prop, valuetype, value, false, null);
          // also update unlinked string
          string appkekey = id + "." + prop;
          if (_UnlinkedStrings != null && _UnlinkedStrings.ContainsKey(appkekey))
            _UnlinkedStrings.Remove(appkekey);
        }
      }
    }

    //-------------------------------------------------
    private long ParseResourceData()
    {
      // Two passes over the same entries are used: the first creates controls from Type metadata
      // and finds the framework version, and the second fills parents, z-order and values, which
      // needs the controls to exist already.
      if (!IsValidResource())
        return -1;
      string fwversion = null;
      IDictionaryEnumerator enumerator = _ResReader.GetResourceEnumerator();
      string id = null;
      string prop = null;
      bool isMetaDataProperty = false;
      while (enumerator.MoveNext())
      {
        object value = enumerator.Value;
        if (value == null)
          continue;

        string valuetype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(value);
        if (!ParserTools.SplitResourceKey(enumerator.Key.ToString(), ref id, ref prop, ref isMetaDataProperty))
          continue;

        if (fwversion == null)
        {
          if (valuetype.StartsWith("System.Drawing") || valuetype.StartsWith("System.Windows.Forms"))
          {
            int idx = valuetype.IndexOf("Version=");
            if (idx > 0)
            {
              fwversion = valuetype.Substring(idx + "Version=".Length);
              idx = fwversion.IndexOf(',');
              fwversion = (idx > 0) ? fwversion.Substring(0, idx) : null;
            }
          }
        }

        // A Type metadata entry defines a control; an existing entry with the same id is removed
        // first, so the later definition replaces it.
        if (isMetaDataProperty && prop.Equals("Type"))
        {
          if (_Controls.ContainsKey(id, StringComparison.CurrentCultureIgnoreCase))
            _Controls.Remove(id, StringComparison.InvariantCultureIgnoreCase);

          string ctltypestring = DotNetHelper.GetObjectToString(value);
          // A type string needs more than two comma-separated parts: "A.B, Asm, Version=1" has
          // three and is used as given, while "A.B, Asm" has two and becomes a Panel, with a parse
          // error recorded.
          if (ctltypestring.Contains(",") && ctltypestring.Split(',').Length > 2)
          {
            _Controls.ProbeAddControl(new WFControl(id, ctltypestring));
          }
          else
          {
            AddParseError(ctltypestring + " is not a qualified assembly name. Type will be replaced by a panel.");
            IDotNetType dt = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.Panel);
            _Controls.ProbeAddControl(new WFControl(id, dt.GetAssemblyQualifiedName()));
          }
        }
      }

      // Rewinds the enumerator so the second pass sees every entry again.
      enumerator.Reset();

      while (enumerator.MoveNext())
      {
        object value = enumerator.Value;
        if (value == null)
          continue;

        // Keys that do not split are kept as unlinked entries only for .resx sources; other
        // sources drop them.
        if (!ParserTools.SplitResourceKey(enumerator.Key.ToString(), ref id, ref prop, ref isMetaDataProperty))
        {
          // Unlinked
          if (IsResx)
          {
            if (_UnlinkedStrings == null)
              _UnlinkedStrings = new WFPropertyList();
            string valuetype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(value);
            _UnlinkedStrings.Add(new WFSimpleProperty(enumerator.Key.ToString(), valuetype, value, false));
          }
          continue;
        }
        if (isMetaDataProperty)
        {
          // Parent
          if (prop.Equals("Parent"))
          {

            if (_Controls.ContainsKey(id))
            {
              // The parent is stored as an id string; CreateHierarchy and the checks at the end of
              // this method resolve it against the list.
              _Controls[id].Parent = DotNetHelper.GetObjectToString(value);
            }
          }

          if (prop.Equals("ZOrder"))
          {

            if (_Controls.ContainsKey(id))
            {
              string zorder = DotNetHelper.GetObjectToString(value);
              // ZOrder is stored as an int property parsed from the string form of the value.
              _Controls[id].AddResourceProperty(prop, typeof(int).AssemblyQualifiedName, int.Parse(zorder), false, null);
            }
          }
        }
        else
        {
          if (_Controls.ContainsKey(id))
          {
            // The reader's comment for the key is attached to the control; each non-empty comment
            // overwrites the previous one, so the last one wins.
            string comment = _ResReader.GetComment(enumerator.Key.ToString());
            string valuetype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(value);
            _Controls[id].AddResourceProperty(prop, valuetype, value, false,null);
            if (!string.IsNullOrEmpty(comment))
            {
              _Controls[id].Comment = comment;
            }
          }
          else
          {
            string valuetype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(value);
            // Unlinked strings
            if (valuetype.StartsWith("System.String"))
            {
              if (_UnlinkedStrings == null)
                _UnlinkedStrings = new WFPropertyList();
              string idm = enumerator.Key.ToString();
              // Skip Control name
              if (!idm.EndsWith(".Name"))
              {
                _UnlinkedStrings.Add(new WFSimpleProperty(idm, valuetype, value, false));
              }
            }
          }
        }
      }

      // The detected version updates the shared parse info unless the framework has already been
      // set to CustomControl.
      if (fwversion != null)
      {
        GlobalParseData gpd = GlobalParseData.Singleton();
        if (gpd.ParseInfos.DotNetFrameworkVersion != DotNetVersion.CustomControl)
        {
          gpd.ParseInfos.DotNetFrameworkText = fwversion;
          gpd.ParseInfos.DotNetFrameworkVersion = DotNetVersionInfo.GetFrameworkType(fwversion);
        }
      }

      // The root is exempt; any other control without a parent, or with a parent id missing from
      // the list, gets an error about visual editing.
      foreach (WFControl control in _Controls)
      {
        if (!control.ResName.Equals("$this"))
        {
          if (control.Parent == null)
          {
            AddParseError(string.Format("Control {0} has no parent. Visual editing of ResX Winform is disabled", control.ResName));
          }
          else if (!_Controls.ContainsKey(control.Parent))
          {
            AddParseError(string.Format("Parent {0} of control {1} not in control list. Visual editing of ResX Winform is disabled", control.Parent, control.ResName));
          }
        }
      }

      return 0;
    }

    //---------------------------------------------------------
    private long Decompile()
    {
      // Only NotSupportedException is caught and turned into -1 with InvalidILCode set; any other
      // exception reaches the caller.
      try
      {
        GlobalParseData globalparsedata = GlobalParseData.Singleton();

        // The resource is registered in the shared parse info before the analysis starts.
        globalparsedata.ParseInfos.NewResource(Name);

        InvalidILCode = null;

        if (InitializeComponent == null)
          return 0;

        // If there is no resource for the controls we need the generated names.
        Hashtable controlsTypeHashtable = null;
        Hashtable controlsParentHashtable = null;
        if (_ResReader!=null)
        {
          controlsTypeHashtable = new Hashtable();
          controlsParentHashtable = new Hashtable();
        }
          // The IL body of the chosen method becomes a BlockStatement tree, which the visitor
          // walks to fill _Controls, using the metadata tokens and the reader to resolve values.
          Decompiler de = new Decompiler(InitializeComponent);
          BlockStatement ast = de.Decompile();
        
          ControlModelFromCodeVisitor v = new ControlModelFromCodeVisitor(_Controls, de.MetadataTokenContainer, _ResReader, globalparsedata.CommonSettings);
          v.Execute(_ParseErrors, ast);

          // The unlinked list is replaced by the visitor's result rather than merged with it.
          _UnlinkedStrings = v.GetUnlinkedStrings();
        
          IsAutoScaleModeEqualsFontFound = v.IsAutoScaleModeEqualsFontFound;
        
          // The read-only flag is first cleared when ApplyResources calls are found, then set
          // again below when the scheme is None or neither GetString nor ApplyResources was seen;
          // for example, ApplyResources found with scheme None still ends read-only.
          if (v.ApplyResourcesFound)
            IsReadOnlyForm = false;

          // More than two branches, string-constant handling reported by the visitor, or a method
          // not named InitializeComponent each record a level in the shared parse infos.
          if (de.BranchCount > 2)
          {
            GlobalParseData.Singleton().ParseInfos.SetObfuscationLevel(ObfuscationLevel.ControlFlow);
          }

          if (v.StringdEcryption == true)
            GlobalParseData.Singleton().ParseInfos.SetObfuscationLevel(ObfuscationLevel.StringConstants);

          if (v.ResourceReaderScheme ==ResourceReaderScheme.None || (v.GetStringFound == false && v.ApplyResourcesFound == false))
          {
            IsReadOnlyForm = true;
          }

          if (!InitializeComponent.Name.Equals("InitializeComponent"))
          {
            GlobalParseData.Singleton().ParseInfos.SetObfuscationLevel(ObfuscationLevel.Symbols);
          }

        // Copied only after the whole analysis has run, so an exception leaves the previous scheme
        // in place.
        ResourceReaderScheme = v.ResourceReaderScheme;
        CodeDataContainer codeDataContainer = new CodeDataContainer(ast, de.MetadataTokenContainer);
        // CodeData is set only on success and is stored with the string list in ToFromElnemex.
        CodeData = codeDataContainer.Serialize();
      }
      catch (NotSupportedException ex)
      {
        InvalidILCode = ex.Message;
        return -1;
      }
      return 0;
    }

    //------------------------------------
    public long ListContent()
    {
      // Registers the resource under its full name and language; .resx sources also suggest target
      // path rule 2.
      GlobalParseData.Singleton().CustomFile.HandleResource("Dialog.NET", ResNameMapper.ResNameToFullName(Name), LangId, 0);
      if (IsResx)
        GlobalParseData.Singleton().CustomFile.SuggestTargetPathRule(2);

        return 0;
    }

    //--------------------------------------
    private void CreateHierarchy()
    {
      foreach (WFControl control in _Controls)
      {
        if (control.Parent != null && _Controls.ContainsKey(control.Parent))
        {
          _Controls[control.Parent].Children.Add(control);
        }
      }
    }

    //--------------------------------------
    public long ToFromPassolo()
    {
      enmParsingTypes action = GlobalParseData.Singleton().Action;

      // Without a root, non-.resx resources return 0 with nothing produced, while .resx resources
      // log an info message and still produce strings.
      if (_Controls == null || !_Controls.ContainsKey("$this"))
      {
        if (!IsResx)
        {
          return 0;
        }
        GlobalParseData.Singleton().AppTools.WriteLog(Messages.InfoMsgNoRootStuctInfo, ATLogType.Info);
      }
      
      CreateHierarchy();

      WinFormBaseType bt = WFBaseType;
      // The hint from Parse wins only over None or Control; for example, base Control with hint
      // Form becomes Form, while base UserControl stays UserControl.
      if (WFBaseTypeHint != WinFormBaseType.None)
      {
        if (bt == WinFormBaseType.None || bt == WinFormBaseType.Control)
          WFBaseType = WFBaseTypeHint;
      }

      ProjectSettings ps = GlobalParseData.Singleton().ProjectSettings;
      // Each unresolved flag whose project setting is Error returns the logged error before any
      // strings are created.
      if (UnresolvedBaseForm && ps.IssueMissingBaseForm == ProjectSettings.IssueAction.Error)
        return GlobalParseData.Singleton().LogError(Messages.ErrorMissingBaseForm);

      if (UnresovedControls && ps.IssueMissingControl == ProjectSettings.IssueAction.Error)
        return GlobalParseData.Singleton().LogError(Messages.ErrorMissingControl);

      if (UnresolvedContainerControls && ps.IssueMissingContainerControl == ProjectSettings.IssueAction.Error)
        return GlobalParseData.Singleton().LogError(Messages.ErrorMissingContainerControl);

      WFStringlistCreationVisitor wsv = new WFStringlistCreationVisitor(
        ResNameMapper.ResNameToFullName(Name), WFBaseType, IsExternalForm, IsReadOnlyForm,
        UnresolvedBaseForm,IsWinForm,IsAutoScaleModeEqualsFontFound);

      // The resource id comes from the visitor and is later returned by GetResourceId.
      _ResourceId = wsv.GetResourceId();

      // visit root
      if (_Controls.ContainsKey("$this"))
      {
        // The root is visited before all other controls, and the unlinked strings are visited
        // after them.
        _Controls["$this"].Accept(wsv);
      }

      // Also visit the other controls
      foreach (WFControl control in _Controls.Where(ctrl => ctrl.ID != "$this"))
      {
        control.Accept(wsv);
      }

      wsv.VisitUnlinkedStringsList(_UnlinkedStrings);
      wsv.PostParseStep();

      if (CodeData!=null)
      {
        // CodeData goes into a temporary file, which is stored under the resource's full name and
        // then deleted.
        string _tempfilename = Path.GetTempFileName(); 
        FileStream fs = File.Open(_tempfilename, FileMode.Append, FileAccess.Write);
        fs.Write(CodeData, 0, CodeData.Length);
        fs.Close();
        GlobalParseData.Singleton().CustomFile.StoreResFile(ResNameMapper.ResNameToFullName(Name), _tempfilename);
        File.Delete(_tempfilename);
      }

      return 0;
    }

    //----------------------------
    public long Reduce()
    {
      // Reducing needs the root; without it the method returns -1 and changes nothing.
      if (_Controls == null || !_Controls.ContainsKey("$this"))
      {
        return -1;
      }

      // The visitor follows the write-only-changed setting; the root is reduced first, then the
      // other controls, then the unlinked strings.
      WFParser.WFReducePropertyVisitor v = new WFReducePropertyVisitor(GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged);
      _Controls["$this"].Reduce(v);
      foreach (WFControl control in _Controls)
      {
        if (control.ID == "$this")
          continue;
        control.Reduce(v);
      }
      v.VisitUnlinkedStringsList(_UnlinkedStrings);
      return 0;
    }

    //------------------------------------------------------
    public void FindInitializeComponent(AssemblyDefinition ad, TypeDefinition td)
    {
      List<MethodDefinition> candidates = new List<MethodDefinition>();
      foreach (MethodDefinition method in td.Methods)
      {
        if (method.Name.Equals("InitializeComponent"))
        {
          InitializeComponent = method;
          candidates.Clear();
          return;
        }
        if (method.IsConstructor)
        {
          candidates.Add(method);
        }
      }

      if (candidates.Count == 0)
      {
        MissingInitializeComponent = true;
        return;
      }

      // Last fallback: Take the most likely constructor.
      ICCandidates cr = new ICCandidates();
      foreach(MethodDefinition candidate in candidates)
      {
        cr.EvaluateConstructor(candidate);
      }
      if (cr.Count != 1)
      {
        MissingInitializeComponent = true;
        return;
      }
      if (!cr[0].DeclaringType.FullName.Equals(td.FullName))
      {
        MissingInitializeComponent = true;
        return;
      }
      InitializeComponent = cr[0];
    }

    //-----------------------
    public string AnalyzerLog()
    {
      // No analyzer log is produced; the result is always empty.
      return "";
    }

    //--------------------------------------------
    public bool GenerateReport(ReportStreamWriter stream)
    {
      // Any exception during the report is swallowed and the method returns true; otherwise it
      // returns the visitor's Issues value.
      try
      {
        ReportVisitor rv = new ReportVisitor(stream, null);
        rv.WriteHeader(Name);
        rv.ReportInstalledSoftware();
        ParseInfoCollector pi = GlobalParseData.Singleton().ParseInfos;
        stream.WriteLine("");
        stream.WriteLine("Winform ResourceReader Schemes " + pi.GetResourceReaderScheme() + ".");
        stream.WriteLine(" Assembly depends on " + DotNetVersionInfo.GetFrameworkDisplayString(pi.DotNetFrameworkVersion));
        stream.WriteLine("");
        rv.VisitWFFormResource(this);
        return rv.Issues;
      }
      catch { }
      return true;
    }

    //--------------------------------
    private void AddResourceToWriter(IBaseResourceWriter writer)
    {
      // Every control is written, then the unlinked strings; blob and missing data are copied only
      // when all data is written and a reader exists.
      WFResourceFileCreationVisitor wcv = new WFResourceFileCreationVisitor(writer);
      foreach (WFControl control in _Controls)
      {
        wcv.VisitWFControl(control);
      }

      wcv.VisitUnlinkedStringsList(_UnlinkedStrings);

      // Write nonstring resources only when needed. Extract complete file.
      if (!GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged && _ResReader != null)
      {
        writer.AddBlobData(_ResReader.GetBlobData());
        writer.CopyMissingResourceData(_ResReader);
      }

      // The writer is closed here, so callers must not use it afterwards.
      writer.Close();
    }

    //--------------------------------
    private long GenerateTargetForSingleResource(string sourcefile, string targetfile)
    {
      GlobalParseData globalparsedata = GlobalParseData.Singleton();

      // The temporary build folder is derived from the source file's directory; a failure to
      // create it is rethrown with a formatted message.
      string tempfolder = globalparsedata.GetTempFolder(Path.GetDirectoryName(sourcefile));
      string resname = Path.GetFileName(targetfile);

      try
      {
        Directory.CreateDirectory(tempfolder);
      }
      catch
      {
        throw new Exception(string.Format(Messages.CreateBuildDirError, tempfolder));
      }

      bool writeonlychanged = globalparsedata.ProjectSettings.IsWriteOnlyChanged;
      // The second argument is the inverse of the write-only-changed setting, as it is for the
      // direct writer in GenerateTarget.
      IBaseResourceWriter writer = DotNetHelper.GetResourcesWriter(Path.Combine(tempfolder, resname), !writeonlychanged);
      AddResourceToWriter(writer);

      // The target id is read from the custom file property and passed to the build together with
      // the framework of the source reader.
      int target = (int)globalparsedata.CustomFile.GetProperty(unchecked((CustFileProperty)TargetIdFileProperty), 0);

      BuildData bd = new BuildData(sourcefile, targetfile, tempfolder, target, writeonlychanged);
      bd.AddResource(resname, resname, false);
      DotNetVersion deptech = _ResReader.GetDependentFramework();

      TargetBuilder tb = new TargetBuilder();
      BuildResult br = tb.BuildTargetAssembly(bd, deptech);
      // A non-null BuildResult counts as failure and is logged as an error.
      if (br != null)
      {
        return globalparsedata.LogError(br.ToString());
      }
      return 0;
    }

    //-----------------------------------------------------------
    public long GenerateTarget(string sourcefile, string targetfile)
    {
      // The extension test is case-insensitive, and .resw targets are written as .resx.
      bool targetisresx = targetfile.ToLower().EndsWith(".resx") || targetfile.ToLower().EndsWith(".resw");
      IBaseResourceWriter writer;

      if (targetisresx)
      {
        writer = new ResXWriter(targetfile);
      }
      else
      {
        // For .resources targets with a source file, an unknown framework throws, and frameworks
        // other than Net45Resources and .NET Core go through the assembly build instead.
        if (sourcefile != null && !targetisresx)
        {
          DotNetVersion deptech = _ResReader.GetDependentFramework();
          if (deptech == DotNetVersion.UnknownFramework)
            throw new Exception("Dependent framework cannot be retrieve for .resource file");
          if (deptech != DotNetVersion.Net45Resources && !DotNetVersionInfo.IsDotNetCore(deptech))
          {
            return GenerateTargetForSingleResource(sourcefile, targetfile);
          }
        }
        writer = DotNetHelper.GetResourcesWriter(targetfile, !GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged);
      }

      AddResourceToWriter(writer);

      if (targetisresx)
      {
        // .resx targets are patched against the source file after writing.
        TargetFilePatcher.PatchTargetFile(sourcefile, targetfile);
      }

      return 0;
    }

    //----------------------------
    public void Accept(IVisitor visitor)
    {
      visitor.VisitWFFormResource(this);
    }

    #region IResource Member


    public bool IsModified()
    {
      // Always reports the resource as modified.
      return true;
    }

    public string GetResourceId()
    {
      // Empty until ToFromPassolo has run.
      return _ResourceId;
    }

    #endregion
  }

  //----------------------------------------
  class StringAndComment
  {
    /// <summary>
    /// Holds a string with its comment and a change flag; the copy constructor copies Data, Comment
    /// and Changed but leaves ExtraComment null.
    /// </summary>
    public string Data;
    public string Comment;
    public string ExtraComment;
    public bool Changed;

    public StringAndComment(string data, string comment)
    {
      Data = data;
      Comment = comment;
      Changed = false;
    }

    public StringAndComment(StringAndComment copy)
    {
      Data = copy.Data;
      Comment = copy.Comment;
      Changed = copy.Changed;
    }
  }
}
