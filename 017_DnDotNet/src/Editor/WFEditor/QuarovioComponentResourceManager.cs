/*
 * Acts as the resource-manager callback object for an editor: the constructor wraps the instance
 * in the manager returned by DotNetHelper, and that manager is what GetComponentResourceManager
 * returns. OnApplyResources sends resources for components the editor knows straight to the
 * editor. Other names go through LookupExternalResource, which caches one template sub-resource,
 * and that resource is then handed to ApplyResources. GetComponentObject and OnGetString resolve
 * "component.property" names, first against the editor and then against the cached resource. The
 * layout and control members are not supported here and log an error. TokenExStyle reads a token's
 * ExStyleV3 flags once and exposes bit tests.
 */
using System;
using System.Runtime.InteropServices;
using DotNetCoreSupport.Common;
using DnDotNet.WFControlModel;
using ReflectionHelper;
using DnDotNet.ReflectionHelper;

namespace DnDotNet.Editor.WFEditor
{
[ComVisible(true)]
public class QuarovioComponentResourceManager : IDotNetComponentResourceManagerVirt
{
    public QuarovioComponentResourceManager(QuarovioEditorControler editorWriter, IDotNetComponentNameMappingService mappingService)
    {
        _editorWriter = editorWriter;
        _mappingService = mappingService;
        // Fields are assigned before the wrapper is created, because the wrapper receives this
        // instance.
        Manager = DotNetHelper.CreateDotNetComponentResourceManager(this);
    }

    DotNetCoreSupport.Common.IDotNetComponentResourceManager
        Manager;

    #region interface IDotNetComponentVirt Member
    //-- IDotNetComponent Member ---------------------------------------------
    public bool IsNull()
    {
        return false;
    }
    public bool GetFormIsAssignableFromObject()
    {
        return false;
    }

    public bool GetTypeIsDerivedFromControl()
    {
        return false;
    }

    public IDotNetObject GetObject()
    {
        return null;
    }

    public IDotNetComponentResourceManager GetComponentResourceManager()
    {
        return Manager;
    }

    public IDotNetType GetObjectType()
    {
        return null;
    }

    public void OnApplyResources(DotNetCoreSupport.Common.IDotNetComponent value, string objectName)
    {
        // Names the editor does not know get resources only if LookupExternalResource accepts the
        // component's type and leaves a non-null cached resource.
        if(_editorWriter.HasComponent(objectName))
        {
            if(_mappingService != null)
            {
                // A null component is rejected only when a mapping service exists; without one it
                // reaches ApplyResources as is.
                if(value == null)
                    throw new UnInitializedComponentException(objectName);
                _mappingService.AddComponentName(value, objectName);
            }
            _editorWriter.ApplyResources(value, objectName, null);
        }
        else
        {
            // LookupExternalResource may replace _ExternalResource, so the null test has to come
            // after the call.
            if(LookupExternalResource(value, objectName) && _ExternalResource != null)
                _editorWriter.ApplyResources(value, objectName, _ExternalResource);
        }
    }

    public string OnGetString(string name)
    {
        DotNetCoreSupport.Common.IDotNetObject obj = null;
        if(GetComponentObject(name, ref obj))
        {
            // Reads the object's own value through an empty member path; only string values are
            // returned, and everything else yields null.
            DotNetObjectValue v = obj.GetObjectValue("", false);
            if(v.IsString())
            {
                return v.Text;
            }
        }
        return null;
    }
    //-- IDotNetComponentVirt Member indirect ----------------------------------
    public bool GetComponentObject(string name, ref DotNetCoreSupport.Common.IDotNetObject obj)
    {
        // The name is split at the first dot, so "Form1.Text" gives "Form1" and "Text", "a.b.c"
        // gives "a" and "b.c", and a name with no dot gets an empty property. The editor lookup
        // still receives the full name.
        int pos = name.IndexOf('.');
        string componentName = pos == -1 ? name : name.Substring(0, pos);
        string propertyName = pos == -1 ? "" : name.Substring(pos + 1);

        //-- check control/component
        if(_editorWriter.HasComponent(componentName) && _editorWriter.GetObject(name, ref obj))
            return true;
        
        //-- check external resource (eg Form1.en)
        if(LookupExternalResource(null, componentName) && _ExternalResource != null && GetExternalObject(componentName, propertyName, ref obj))
            return true;

        return false;
    }

    private bool GetExternalObject(string componentname, string propertyname, ref DotNetCoreSupport.Common.IDotNetObject obj)
    {

        // When the component name equals the cached resource name, no token is read and the result
        // is false; any other name is used as a token key inside the cached resource.
        if(!componentname.Equals(_ExternalResourceName))
        {
            CPAIToken2 tk = _ExternalResource[componentname];
            if(tk == null)
                return false;

            obj = tk.GetPropertyObject(propertyname, null, Pass.AddIn.Core.PropSelectionType.Default);
            if (obj != null)
                return true;
        }

        return false;
    }

    #endregion

    #region private
    private DotNetCoreSupport.Common.IDotNetComponentNameMappingService _mappingService;

    private QuarovioEditorControler _editorWriter;
    //-- external Resources ------------------------------------
    private PAIResourceE _ExternalResource;
    private string _ExternalResourceName;

    public bool SetDimensions(DotNetObjectValue position, DotNetObjectValue size)
    {
        // Each unsupported member logs through BadOperation, and the bool versions return its
        // false.
        return BadOperation();
    }

    public void SetPropertyValue(string propertyName, string value)
    {
        BadOperation();
    }

    public bool SetPropertyValue(string propertyName, DotNetObjectValue value)
    {
        return BadOperation();
    }

    public void SetPropertyValue(string propName, DotNetCoreSupport.Common.IDotNetObject dnData)
    {
        BadOperation();
    }

    public bool IsAutoSize()
    {
        return BadOperation();
    }

    public void SuspendLayout()
    {
        BadOperation();
    }

    public void ResumeLayout()
    {
        BadOperation();
    }

    public void SetControlName(string name)
    {
        BadOperation();
    }

    public void AddControl(DotNetCoreSupport.Common.IDotNetComponent dotNetComponent)
    {
        BadOperation();
    }

    public void SetControlChildIndex(DotNetCoreSupport.Common.IDotNetComponent dotNetComponent, int index)
    {
        BadOperation();
    }

    /// <summary>
    /// These type queries answer false without logging.
    /// </summary>
    public bool IsControl()
    {
        return false;
    }

    public bool IsQUAROVIOPanel()
    {
        return false;
    }

    public void SetQUAROVIOPanelInfo(string assemblyFullName, string typeFullName)
    {
        BadOperation();
    }

    public void AddControls(DotNetCoreSupport.Common.IDotNetComponent from)
    {
        BadOperation();
    }


    #endregion

    #region private helper
    private bool LookupExternalResource(DotNetCoreSupport.Common.IDotNetComponent value, string objectName)
    {
        // A null component counts as a template; otherwise the type's InheritedFrom value is cast
        // to ControlType.
        ControlType ct= (value == null) ? ControlType.T_Template :
                             (ControlType)((IDotNetBasicObject)value).GetObjectType().InheritedFrom();
        // Only templates, data trees and bitmaps pass; a data tree returns true without touching
        // the cache.
        if(ct != ControlType.T_Template && ct != ControlType.T_DataTree && ct != ControlType.T_Bitmap)
            return false;

        if(ct == ControlType.T_Template || ct == ControlType.T_Bitmap)
        {
            //-- look for external templates -- those defined over x.y.[en].z
            string eRes = objectName;
            // The cache is reused when it already holds this name.
            if(_ExternalResource == null || _ExternalResourceName == null || !_ExternalResourceName.Equals(eRes))
            {
                PAIResourceE res = _editorWriter._resourceE.FindSubResource(Pass.AddIn.Core.enmPredefinedResourceTypes.TemplateFile, eRes);
                // If nothing is found but a component was passed, the name is still cached, so
                // callers must test _ExternalResource for null.
                if(res != null || value != null)
                {
                    _ExternalResourceName = eRes;
                    _ExternalResource = _editorWriter._resourceE.FindSubResource(Pass.AddIn.Core.enmPredefinedResourceTypes.TemplateFile, eRes);
                }
            }
        }
        // True means the type was accepted, not that a resource was found.
        return true;
    }

    #endregion

    #region Helper
    private bool BadOperation()
    {
        // Returning false lets the bool members pass the result straight through.
        DotNetCoreSupport.Common.DotNetLog.Error("BadOperation", true);
        return false;
    }
    #endregion
}

#region TokenExStyle

public class TokenExStyle
{
    private TokenFlags _flags;

    public TokenExStyle(CPAIToken2 token, Pass.AddIn.Core.PropSelectionType selType)
    {
        // The property value is cast to TokenFlags; both constructors read the same property and
        // differ only in the token type.
        _flags = (TokenFlags)token.GetProperty(Pass.AddIn.Core.enmTokenProperties.ExStyleV3, selType);
    }
    public TokenExStyle(Pass.AddIn.Core.CPAIToken token, Pass.AddIn.Core.PropSelectionType selType)
    {
        _flags = (TokenFlags)token.GetProperty(Pass.AddIn.Core.enmTokenProperties.ExStyleV3, selType);
    }

    public bool HasSize
    {
        // Comparing against the flag itself requires all of its bits, while the != 0 tests below
        // accept any one of the flag's bits.
        get { return (_flags & TokenFlags.HasSize) == TokenFlags.HasSize; }
    }

    public bool HasPosition
    {
        get { return (_flags & TokenFlags.HasPosition) == TokenFlags.HasPosition; }
    }

    public bool HasText
    {
        get { return (_flags & TokenFlags.HasText) != 0; }
    }

    public bool IsWinForm
    {
        get { return (_flags & TokenFlags.IsWinForm) != 0; }
    }

    public bool UnresolvedBaseForm
    {
        get { return (_flags & TokenFlags.UnresolvedBaseForm) != 0; }
    }
}

#endregion
}
