using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace DotNetCoreSupport.Common.Editor
{
  /// <summary>
  /// A group of methods to load the design surface and design view.
  /// </summary>
  internal class DotNetDesignerLoaderHost : IDotNetDesignerLoaderHost
  {
    /// <summary>
    /// The environment's designer loader host.
    /// </summary>
    private IDesignerLoaderHost Host;
    private IDotNetInheritanceService InheritanceService;
    private IDotNetComponentNameMappingService ComponentNameMappingService;
    private IDotNetDesignerHost DesignerHost;

    /// <summary>
    /// Inits the in the specified host.
    /// </summary>
    public DotNetDesignerLoaderHost(IDesignerLoaderHost parent)
    {
      Host = parent;
      Init();
    }

    private void Init()
    {
      // Looked up once at construction, so a mapping service registered on the host later is never
      // seen and this field stays null.
      ComponentNameMappingService = Host.GetService(typeof(IDotNetComponentNameMappingService)) as IDotNetComponentNameMappingService;
    }

    /// <summary>
    /// Gets the component name mapping service.
    /// </summary>
    /// <returns></returns>
    public IDotNetComponentNameMappingService GetComponentNameMappingService()
    {
      return ComponentNameMappingService;
    }

    /// <summary>
    /// Gets the inheritance service.
    /// </summary>
    /// <returns></returns>
    public IDotNetInheritanceService GetInheritanceService()
    {
      return InheritanceService;
    }

    /// <summary>
    /// Gets the designer host.
    /// </summary>
    /// <returns></returns>
    public IDotNetDesignerHost GetDesignerHost()
    {
	  // The host's designer service is wrapped on first use and the same wrapper is reused
	  // afterwards.
	  if (DesignerHost == null)
	  {
		IDesignerHost idesignerHost = Host.GetService(typeof(IDesignerHost)) as IDesignerHost;
		DesignerHost = new DotNetDesignerHost(idesignerHost);
	  }
      return DesignerHost;
    }

    /// <summary>
    /// Ends the load.
    /// </summary>
    public void EndLoad(string resourceName)
    {
      // Loading is always reported as successful with an empty error list.
      Host.EndLoad(resourceName, true, new System.Collections.ArrayList());
    }

    /// <summary>
    /// Creates the root component.
    /// </summary>
    /// <param name="isForm">if set to <c>true</c> [is form].</param>
    /// <returns></returns>
    public IDotNetComponent CreateRootComponent(bool isForm)
    {
      IComponent comp;
      if (isForm)
        comp = Host.CreateComponent(typeof(QUAROVIOForm));
      else
        comp = Host.CreateComponent(typeof(UserControl));

      IDotNetComponent root = DotNetComponent.WrapComponent(comp);
      // The Location read-only flag is cleared, unless its attribute is a shared instance, before
      // services are added, so the root's Location can be edited once loading is done.
      SetFormReadonlyAttrToFalse(comp);
      // Registers the root under the name "$this" and replaces the inheritance service; it needs
      // the mapping service obtained in Init.
      AddServices(root);
      return root;
    }

    /// <summary>
    /// Creates the component.
    /// </summary>
    /// <param name="itype">The itype.</param>
    /// <returns></returns>
    public IDotNetComponent CreateComponent(IDotNetType itype)
    {
      try
      {
        // The cast fails unless itype is a DotNetType; that failure, a null itype and creation
        // errors are all logged and give null.
        Type type = ((DotNetType)itype).GetTypeValue();
        IComponent component = Host.CreateComponent(type);
        return DotNetComponent.WrapComponent(component);
      }
      catch (Exception ex)
      {
        DotNetLog.Fail(ex, itype != null ? itype.GetFullName() : null);
      }
      return null;
    }

    public IDotNetComponent CreateQUAROVIOPanelComponent(string err)
    {
        // The error text is stored on the placeholder panel so it can show why the real panel
        // could not be loaded.
        IComponent component = Host.CreateComponent(typeof(__QUAROVIOPanel));
        //exception hints, when QUAROVIOPanel could not load
        (component as __QUAROVIOPanel).ExceptionMessage=err;
        return DotNetComponent.WrapComponent(component);
    }

    private static void SetFormReadonlyAttrToFalse(IComponent root)
    {
      //Fix the Form InitialLocation Property is read only when load form.
      Attribute[] _attributes = new Attribute[] { DesignOnlyAttribute.No };
      // Only non-design-only properties are searched, and the match on "Location" is
      // case-sensitive.
      PropertyDescriptor pd = TypeDescriptor.GetProperties(root, _attributes).Find("Location", false);
      if (pd != null)
      {
        ReadOnlyAttribute ros = pd.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
        if (ros != null && !ReferenceEquals(ros, ReadOnlyAttribute.Yes) && !ReferenceEquals(ros, ReadOnlyAttribute.No) && !ReferenceEquals(ros, ReadOnlyAttribute.Default))
        {
          ros.GetType().GetFields();
          // The shared static ReadOnlyAttribute instances are left untouched, so clearing the
          // private flag changes only this property's own attribute.
          FieldInfo fieldSet = ros.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
          if (fieldSet != null)
          {
            fieldSet.SetValue(ros, false, BindingFlags.Instance | BindingFlags.NonPublic, null, null);
          }
        }
      }
    }

    private void AddServices(IDotNetComponent root)
    {
      // "$this" is the name the root component is registered under.
      GetComponentNameMappingService().AddComponentName(root, "$this");

      //
      // Add the inheritance service to the form.
      //
      if (Host.GetService(typeof(IInheritanceService)) != null)
      {
        Host.RemoveService(typeof(IInheritanceService));
      }

      // Any inheritance service the host already has is removed first, because a service container
      // accepts only one entry per service type.
      InheritanceService = new DotNetInheritanceServiceImpl();
      Host.AddService(typeof(IInheritanceService), InheritanceService);
    }

    private void RemoveServices()
    {
      if (InheritanceService != null)
      {
        Host.RemoveService(typeof(IInheritanceService));
      }
    }
  }

  /// <summary>
  /// Code for save a design surface to a resx file.
  /// </summary>
  internal class DotNetDesignerSave
  {
    private DotNetDesignSurface Surface;
    //
    // The attributes we use for component scanning.
    //
    private Attribute[] _attributes = new Attribute[] { DesignOnlyAttribute.No };

    public DotNetDesignerSave(DotNetDesignSurface surface)
    {
      Surface = surface;
    }

    /// <summary>
    /// Save the data to the resx file.
    /// </summary>
    public void SaveData(IDesignerHost idh)
    {
      IComponent root = idh.RootComponent;

      // Any component scanned, nested children included, goes into this table so the loop below
      // skips it.
      Hashtable nameTable = new Hashtable(idh.Container.Components.Count);
      //
      // We scan the root component first so that its name gets
      // serialized first.  If we push in a zero count for the
      // codedom, we'll lose this name, but the rootcomponent will
      // get it back for us.
      //
      ScanObject(nameTable, idh, root);

      foreach (IComponent component in idh.Container.Components)
      {
        if (component != root && !nameTable.ContainsKey(component))
        {
          ScanObject(nameTable, idh, component);
        }
      }
    }

    private void ScanObject(System.Collections.IDictionary nametable, IDesignerHost idh, object value)
    {
      IComponent component = value as IComponent;
      if (component == null)
      {
        return;
      }
      // Menus, menu items and popup menus are skipped together with everything they contain.
      if (IsSubResourceComponent(component))//e.g., MenuStrip have MenuItems, so we should skip MenuItem, doesnt need save sub menuitems
      {
        return;
      }
      if (IsReadonlyComponent(idh, component))
      {
        return;
      }
      // Splitter and SplitContainer match only by exact type; a derived type is still scanned.
      if (IsSkipControl(component))
      {
        return;
      }

      // Components without a site or site name stay out of the name table, yet their properties
      // are still scanned.
      if (((IComponent)value).Site != null && ((IComponent)value).Site.Name != null)
      {
        nametable[value] = ((IComponent)value).Site.Name;
      }

      bool isControl = value is System.Windows.Forms.Control;

      if (isControl)
      {
        foreach (Control c in ((System.Windows.Forms.Control)value).Controls)
        {
          // Only children sited in this same container are scanned, so controls from other
          // containers are left out.
          if (c.Site != null && c.Site.Container == idh.Container)
          {
            ScanObject(nametable, idh, c);
          }
        }
      }

      try
      {
        PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, _attributes);
        if (isControl)
        {
          PropertyDescriptor hackProp = props["Controls"];
          if (hackProp != null)
          {
            // The Controls property is removed so child controls are not scanned again as content;
            // they were handled above.
            PropertyDescriptor[] filteredProps = new PropertyDescriptor[props.Count - 1];
            int idx = 0;
            foreach (PropertyDescriptor p in props)
            {
              if (p != hackProp)
              {
                filteredProps[idx++] = p;
              }
            }
            props = new PropertyDescriptorCollection(filteredProps);
          }
        }

        //
        // Get the component's name, and scan its properties.
        //
        string componentName = Surface.GetComponentNameFromService(component);
        // A failure while scanning one component is passed on, so the save fails with it like any
        // other save error instead of silently leaving that component's values unsaved.
        ScanProperties(component, componentName, props, value);
      }
      catch { throw; }
    }

    /// <summary>
    /// If the component is a control of the MenuStrip(MainMenu), MenuItem or ContextMenuStrip.
    /// </summary>
    /// <param name="component"></param>
    /// <returns></returns>
    private bool IsSubResourceComponent(IComponent component)
    {
      DotNetType.ControlType theType = DotNetType.GetInheritedFrom(component.GetType());
      switch (theType)
      {
        case DotNetType.ControlType.MainMenu:
        case DotNetType.ControlType.MenuItem:
        case DotNetType.ControlType.PopupMenu:
          return true;
      }
      return false;
    }

    private bool IsReadonlyComponent(IDesignerHost idh, IComponent component)
    {
      // Components inherited as read-only are never saved, because their values come from the base
      // type.
      if (Surface.GetRawInheritanceService().PGetInheritanceAttribute(component).InheritanceLevel == InheritanceLevel.InheritedReadOnly)
        return true;
      return false;
    }

    /// <summary>
    /// should skip save some control to resource, 
    /// e.g. Use Splitter in controls, when re-enter the design view,
    /// panel will be null, because DotNetComponent class cannot wrapper.
    /// now find some strange, remove it.
    /// </summary>
    /// <param name="component"></param>
    /// <returns></returns>
    private bool IsSkipControl(IComponent component)
    {
      Type t = component.GetType();
      if (t == typeof(Splitter) || t == typeof(SplitContainer))
      {
        return true;
      }
      return false;
    }

    private object GetPropertyValue(PropertyDescriptor property, object value)
    {
      object result = null;
      try
      {
        if (property != null)
          result = property.GetValue(value);
      }
      catch { }
      return result;
    }

    private void ScanProperties(IComponent component, string componentName, PropertyDescriptorCollection properties, object value)
    {
      Type t = component.GetType();
      bool isAutoSizeProperty = false;
      if (component is Control)
      {
        PropertyInfo info = t.GetProperty("AutoSize");
        // Read through reflection, so any control with a public bool AutoSize property counts, and
        // a true value turns off saving of its size.
        if (info != null && (bool)info.GetValue(component, null) == true)
          isAutoSizeProperty = true;
      }

      foreach (PropertyDescriptor property in properties)
      {
        if (property.ShouldSerializeValue(value))
        {
          string propertyName = property.Name;
          object propertyComponent = null;
          // A property without the visibility attribute gets the attribute's default, Visible.
          DesignerSerializationVisibility visibility = ((DesignerSerializationVisibilityAttribute)property.Attributes[typeof(DesignerSerializationVisibilityAttribute)]).Visibility;
          switch (visibility)
          {
            //
            // If the visibility is content, then 
            // recurse into this property
            //
            case DesignerSerializationVisibility.Visible:
              // Read-only properties are not saved since their values cannot be set back on
              // reload.
              if (property.IsReadOnly)
                continue;
              //
              // No AutoSize property can use Resize event, 
              // autosize properties cannot change always trigger O event
              //
              if (isAutoSizeProperty && (propertyName.Equals("Size") || propertyName.Equals("Width") || propertyName.Equals("Height")))
                continue;
              //
              // Write this property out if the value is modified.
              //
              propertyComponent = GetPropertyValue(property, value);
              if (propertyComponent != null)
              {
                // The parent decides which property names are saved; every other changed value is
                // dropped.
                if (Surface.GetParent().MustSaveChangedValue(propertyName))
                {
                  DotNetObjectValue dnov = DotNetCoreFrameworkCommon.GetObjectValue(propertyComponent, propertyName, false);
                  Surface.GetParent().SaveChangedValue(componentName, propertyName, dnov, t.AssemblyQualifiedName);
                }
              }
              break;

            case DesignerSerializationVisibility.Content:
              //
              // Nothing to serialize, just scan it.  If there are no serializable child properties,
              // we just ignore it.
              //
              propertyComponent = GetPropertyValue(property, value);
              if (propertyComponent != null)
              {
                // Collections are not scanned; their items are scanned as separate components.
                if (!typeof(System.Collections.IList).IsAssignableFrom(property.PropertyType))
                {
                  if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
                  {
                    PropertyDescriptorCollection childProps = TypeDescriptor.GetProperties(propertyComponent, _attributes);
                    // A child component's properties are saved under a dotted name, so "Text" on
                    // child "X" of "panel1" becomes "panel1.X.Text".
                    ScanProperties(propertyComponent as IComponent, componentName + "." + propertyName, childProps, propertyComponent);
                  }
                  else
                  {
                    PropertyDescriptorCollection childProps = TypeDescriptor.GetProperties(propertyComponent, _attributes);
                    // A content object that is not a component has its properties saved under the
                    // owner's own name.
                    ScanProperties(component, componentName, childProps, propertyComponent);
                  }
                }
              }
              break;
          }
        }
      }
    }
  }

  /// <summary>
  /// When compile resource & code file to exe. & dll, 
  /// need use this class to custom process resx file.
  /// </summary>
  internal class DotNetDesignerSerializationManager : IDotNetDesignerSerializationManager
  {
    /// <summary>
    /// Inherit the IDesignerSerializationManager
    /// </summary>
    private IDesignerSerializationManager SerializationManager;

    public DotNetDesignerSerializationManager(IDesignerSerializationManager serializationManager)
    {
      SerializationManager = serializationManager;
    }
  }
}
