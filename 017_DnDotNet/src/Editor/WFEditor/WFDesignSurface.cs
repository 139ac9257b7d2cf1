using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DotNetCoreSupport.Common;
using DnDotNet.WFControlModel;
using Pass.AddIn.Core;

namespace DnDotNet.Editor.WFEditor
{
    /// <summary>Names of the layout properties the editor reads and writes on the surface's controls.</summary>
    public static class NameofProperty
    {
        public const string Location = "Location";
        public const string Size = "Size";
        public const string Width = "Width";
        public const string Height = "Height";
        public const string X = "X";
        public const string Y = "Y";
        public const string Left = "Left";
        public const string Top = "Top";
        public const string Dock = "Dock";
        public const string Anchor = "Anchor";
        public const string RightToLeftLayout = "RightToLeftLayout";
    }

    /// <summary>
    /// The visual editor's side of the WinForms design surface (039's DotNetDesignSurface): hands the
    /// surface's changes, selections and size questions to the editor controller, which keeps them in
    /// the host's strings.
    /// </summary>
    public class WFDesignSurface : IDotNetDesignSurfaceVirt
    {
        private readonly QuarovioEditorControler _editorControler;

        public IDotNetDesignSurface Surface { get; private set; }
        public string StatusText { get; private set; }
        public bool IsRightToLeft { get; private set; }

        public WFDesignSurface(QuarovioEditorControler editorControler)
        {
            _editorControler = editorControler;
            Surface = global::ReflectionHelper.DotNetHelper.CreateDotNetDesignSurface(this);
        }

        /// <summary>Writes a value changed on a live control (e.g. by flipping) back to the control's string.</summary>
        public void SetValueToPassolo(string componentName, string propname, object value, Control control)
        {
            _editorControler.SetChangedValue(componentName, propname, global::ReflectionHelper.DotNetHelper.GetObjectValue(value, propname, true), value.GetType().AssemblyQualifiedName);
        }

        public void ShowComponentSizeAndLocationValue()
        {
            DotNetComponentInfo info = new DotNetComponentInfo();
            StatusText = Surface != null && Surface.GetPrimarySelectionInfo(ref info)
                ? string.Format("{0}, {1} - {2} x {3}", info.X, info.Y, info.Dx, info.Dy) : string.Empty;
        }

        public static string GetComponentName(IComponent component)
        {
            if (component.Site != null)
            {
                return component.Site.Name;
            }
            Control control = component as Control;
            return control?.Name;
        }

        public static string GetComponentName(IDesignerHost host, IComponent component)
        {
            if (host != null && component == host.RootComponent)
            {
                return "$this";
            }
            return GetComponentName(component);
        }

        public static void LogPropertySettingError(string propname, string componentName, Exception ex)
        {
            DotNetLog.Error(string.Format("Setting property {0} of {1} failed: {2}", propname, componentName, DotNetLog.GetExceptionMessage(ex)), false);
        }

        /// <summary>Only the translation display can be edited; the others show the form read-only.</summary>
        public void ResetDialog(PropSelectionType displayType)
        {
            Surface.SetFormReadonly(displayType != PropSelectionType.Quarovio);
            Surface.ResetControls();
            ShowComponentSizeAndLocationValue();
        }

        public void PerformFlush()
        {
            Surface.PerformSave();
        }

        #region IDotNetDesignSurfaceVirt
        public void OnLoaded(bool rtl)
        {
            IsRightToLeft = rtl;
        }

        public void OnDispose(bool disposing)
        {
        }

        public void UpdateComponentProperties(string componentName, IDotNetComponent dotNetComponent)
        {
            _editorControler.ApplyResources(dotNetComponent, componentName, null);
        }

        public void OnSelectComponents(string[] names, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _editorControler.SelectComponent(names[i], i > 0);
            }
            ShowComponentSizeAndLocationValue();
        }

        public bool MustSaveChangedValue(string propName)
        {
            return _editorControler.MustSaveChangedValue(propName);
        }

        public void SaveChangedValue(string componentName, string propName, DotNetObjectValue dotNetValue, string assemblyQualifiedName)
        {
            _editorControler.SetChangedValue(componentName, propName, dotNetValue, assemblyQualifiedName);
        }

        public void SetValueToPassolo(string componentName, string memberName, DotNetObjectValue value, string componentType)
        {
            _editorControler.SetChangedValue(componentName, memberName, value, componentType);
        }

        public bool OnComponentChanged(IDotNetComponent changedComponent, string componentName, string changedMemberName)
        {
            return _editorControler.MustSaveChangedValue(changedMemberName);
        }

        /// <summary>Bit 1: the control's string holds a size, bit 2: a position.</summary>
        public int GetComponentHasSizeAndPosition(string componentName)
        {
            CPAIToken2 token = _editorControler.GetReadOnlyToken(componentName);
            if (token == null)
            {
                return 0;
            }
            TokenFlags flags = (TokenFlags)Convert.ToInt32(token.GetProperty(enmTokenProperties.PAIToken_Flags) ?? 0);
            return ((flags & TokenFlags.HasSize) != 0 ? 1 : 0) | ((flags & TokenFlags.HasPosition) != 0 ? 2 : 0);
        }

        public bool GetOriginalScaledDimension(string controlName, ref DotNetObjectValue dim, string propName)
        {
            return false;
        }

        public bool GetFlippedTokenPropertyNames(string ctlName, bool formIsFlipped, ref string[] propNames)
        {
            return false;
        }

        public void OnContextMenuAction(EDotNetFormMenuAction action, string info)
        {
            if (action == EDotNetFormMenuAction.ControlException)
            {
                _editorControler.ForceEdit();
            }
        }
        #endregion
    }
}
