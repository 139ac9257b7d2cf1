using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using DotNetCoreSupport.Common.Editor;
using System.Globalization;

namespace DotNetCoreSupport.Common.Editor
{
  /// <summary>
  /// A custom version of the ComponentResourceManager.
  /// The local ComponentResourceManager class design.
  /// </summary>
  public class DotNetComponentResourceManager : ComponentResourceManager, IDotNetComponentResourceManager
  {
    private IDotNetComponentResourceManagerVirt Parent;

    /// <summary>
    /// Init a new instance of the DotNetComponentResourceManager class that looks up resources contained in the component resource managers.
    /// </summary>
    /// <param name="parent">The parent.</param>
    public DotNetComponentResourceManager(IDotNetComponentResourceManagerVirt parent)
    {
      Parent = parent;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is null.
    /// </summary>
    /// <returns><c>true</c> if this instance is null; otherwise, <c>false</c>.</returns>
    public bool IsNull()
    {
      // This resource manager always reports itself as a non-null object, while the other queries
      // report no form, control or object.
      return false;
    }

    /// <summary>
    /// Gets the form is assignable from object.
    /// </summary>
    /// <returns></returns>
    public bool GetFormIsAssignableFromObject()
    {
      return false;
    }

    /// <summary>
    /// Gets the type is derived from control.
    /// </summary>
    /// <returns></returns>
    public bool GetTypeIsDerivedFromControl()
    {
      return false;
    }

    /// <summary>
    /// Gets the object.
    /// </summary>
    /// <returns></returns>
    public IDotNetObject GetObject()
    {
      return null;
    }

    /// <summary>
    /// Gets the type of the object.
    /// </summary>
    /// <returns></returns>
    public IDotNetType GetObjectType()
    {
      // The call's result is discarded, so this always returns null.
      BadOperation();
      return null;
    }

    /// <summary>
    /// Applies the resources to the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="objectName">Name of the object.</param>
    /// <param name="cultureInfo">The culture info.</param>
    public override void ApplyResources(object value, string objectName, CultureInfo cultureInfo)
    {
	  // Only an IComponent gets wrapped; any other value, including one that already implements
	  // IDotNetComponent, reaches the parent as null.
	  IComponent component = value as IComponent;
	  IDotNetComponent idc = value as IDotNetComponent;
	  if (component != null)
		idc = DotNetComponent.WrapComponent(component);
	  else
		idc = null;
	  // The parent is told which object and name to apply; the culture argument is not passed on.
	  this.Parent.OnApplyResources(idc, objectName);
    }

    /// <summary>
    /// Returns the value of the string resource
    ///             localized for the specified culture.
    /// </summary>
    /// <param name="name">The name of the resource to retrieve.</param>
    /// <returns>
    /// The value of the string resource localized for the specified culture.
    /// </returns>
    public override string GetString(string name)
    {
      // String lookups go to the parent, which decides the result for every culture.
      return this.Parent.OnGetString(name);
    }

    /// <summary>
    /// Returns the value of the object resource
    ///             localized for the specified culture.
    /// </summary>
    /// <param name="name">The name of the resource to retrieve.</param>
    /// <returns>
    /// The value of the object resource
    ///             localized for the specified culture.
    /// </returns>
    public override object GetObject(string name)
    {
      // Only a dotted name such as "button1.Text" is looked up in the parent; a name without a
      // dot, or starting with a dot, goes straight to the not-found result.
      int signIndex = name.IndexOf('.');
      if (signIndex > 0)
      {
        // For "button1.Text" the key is "button1", while the full dotted name is still what the
        // parent receives.
        string key = name.Substring(0, signIndex);
        IDotNetObject childControl = null;
        // A failed parent lookup falls through to the not-found result, so this override never
        // returns null.
        if (Parent.GetComponentObject(name, ref childControl))
        {
          return new StringObjectPair(key, childControl);
        }
      }
      return new ObjectNotFoundInResources(name);
    }

    /// <summary>
    /// Bads the operation.
    /// </summary>
    /// <returns></returns>
    private bool BadOperation()
    {
      return false;
    }

    /// <summary>
    /// Sets the value of the given property.
    /// </summary>
    /// <param name="propertyName">Type of the parameter.</param>
    /// <param name="value">The value.</param>
    public void SetPropertyValue(string propertyName, string value)
    {
      BadOperation();
    }

    /// <summary>
    /// Sets the size and position of the object.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="size">The size.</param>
    /// <returns></returns>
    public bool SetDimensions(DotNetObjectValue position, DotNetObjectValue size)
    {
      return BadOperation();
    }

    /// <summary>
    /// Sets the property value.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <param name="value">The value.</param>
    public bool SetPropertyValue(string propertyName, DotNetObjectValue value)
    {
      return BadOperation();
    }

    /// <summary>
    /// Sets the property value.
    /// </summary>
    /// <param name="propName">Name of the prop.</param>
    /// <param name="dnData">The dn data.</param>
    public void SetPropertyValue(string propName, IDotNetObject dnData)
    {
      BadOperation();
    }

    /// <summary>
    /// If the control is an autosize control.
    /// </summary>
    /// <returns></returns>
    public bool IsAutoSize()
    {
      return BadOperation();
    }

    /// <summary>
    /// Suspends layout.
    /// </summary>
    public void SuspendLayout()
    {
      BadOperation();
    }

    /// <summary>
    /// Resumes the layout.
    /// </summary>
    public void ResumeLayout()
    {
      BadOperation();
    }

    /// <summary>
    /// Sets the name of the control.
    /// </summary>
    /// <param name="name">The name.</param>
    public void SetControlName(string name)
    {
      BadOperation();
    }

    /// <summary>
    /// Adds the control to the control's control collection.
    /// </summary>
    /// <param name="dotNetComponent">The dot net component.</param>
    public void AddControl(IDotNetComponent dotNetComponent)
    {
      BadOperation();
    }

    /// <summary>
    /// Adds the control to the control's control collection.
    /// </summary>
    /// <param name="dotNetComponent">The dot net component.</param>
    /// <param name="index">The index.</param>
    public void SetControlChildIndex(IDotNetComponent dotNetComponent, int index)
    {
      BadOperation();
    }

    /// <summary>
    /// Determines whether this instance is control.
    /// </summary>
    /// <returns><c>true</c> if this instance is control; otherwise, <c>false</c>.</returns>
    public bool IsControl()
    {
      return false;
    }

	/// <summary>
	/// Always false; this resource manager never stands for a panel.
	/// </summary>
	public bool IsQUAROVIOPanel()
	{
	  return false;
	}

    /// <summary>
    /// Mostly used to set the QUAROVIOPanelInfo property field combo box default value in design mode.
    /// </summary>
    /// <param name="assemblyFullName">Full name of the assembly.</param>
    /// <param name="typeFullName">Full name of the type.</param>
    public void SetQUAROVIOPanelInfo(string assemblyFullName, string typeFullName)
    {
      BadOperation();
    }

    /// <summary>
    /// Like the other setters here, this does nothing and reports nothing back to the caller.
    /// </summary>
    public void AddControls(IDotNetComponent from)
    {
      BadOperation();
    }
  }
}
