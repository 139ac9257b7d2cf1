/*
 * Supports the property panel of the forms editor. ControlPropertiesEventArgs carries the current
 * position and size of a control next to its source position and size, and formats each pair as
 * text. ControlPropertyDefinitions resolves a .NET control type by name and uses it to classify
 * properties and supply the choices for boolean and enumeration properties.
 */
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;

namespace DnDotNet.Editor.WFEditor
{
  class ControlPropertiesEventArgs : System.EventArgs
  {
    System.Drawing.Size _sourceSize;
    System.Drawing.Point _sourcePosition;

    /// <summary>
    /// All four current values start at zero; the source position and size stay at their default
    /// until set.
    /// </summary>
    public ControlPropertiesEventArgs()
    {
      Left = 0;
      Top = 0;
      Width = 0;
      Height = 0;
    }

    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }

    public void SetLocation(System.Drawing.Point location)
    {
      Left = location.X;
      Top = location.Y;
    }
    public void SetSize(System.Drawing.Size size)
    {
      Width = size.Width;
      Height = size.Height;
    }

    /// <summary>
    /// Location text is "Left , Top" and size text is "Width X Height", for example "10 , 20" and
    /// "100 X 50".
    /// </summary>
    public string GetLocation()
    {
      return string.Format("{0} , {1}", Left, Top);
    }

    public string GetSize()
    {
      return string.Format("{0} X {1}", Width, Height);
    }

    public void SetSourcePosition(System.Drawing.Point pos)
    {
      _sourcePosition = pos;
    }
    public string GetSourcePosition()
    {
      return string.Format("{0} , {1}", _sourcePosition.X, _sourcePosition.Y);
    }
    public void SetSourceSize(System.Drawing.Size size)
    {
      _sourceSize = size;
    }
    public string GetSourceSize()
    {
      return string.Format("{0} X {1}", _sourceSize.Width, _sourceSize.Height);
    }
  }

  // Processes PropertyDefinitions, not values
  public class ControlPropertyDefinitions
  {
    IDotNetType ControlType;
    public ControlPropertyDefinitions(string controlType)
    {
      // Resolved once here; OverwriteType can replace it later.
      ControlType = GetControlType(controlType);
    }

    /// <summary>
    /// If controlType not found, gets DBNull type
    /// </summary>
    /// <param name="controlType"></param>
    /// <returns></returns>
    private IDotNetType GetControlType(string controlType)
    {
        IDotNetType type;
        try
        {
            // A lookup that fails or throws falls back to the DBNull type, so ControlType is not
            // left null by the constructor.
            type = global::ReflectionHelper.DotNetHelper.GetDotNetType(controlType);
            if (type != null) // If we can't find type, look at the update project routine in QuarovioProjectConntroler
                return type;
        }
        catch
        {// Even more robust
        }
        return global::ReflectionHelper.DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.DBNull);
    }

    public IDotNetType GetType()
    {
      return ControlType;
    }
    public void OverwriteType(IDotNetType type)
    {
      ControlType = type;
    }
    public global::DotNetCoreSupport.Common.PropertyAttrType GetPropertyType(string propertyName)
    {
      // Properties of a null type are reported as unsupported.
      if (ControlType == null)
        return global::DotNetCoreSupport.Common.PropertyAttrType.Unsupported;
      return ControlType.GetPropertyAttrType(propertyName);
    }

    // Method adds enum names to Elnemex, CPAIWinformControl.UpdItemNames - CPAIWinformControl (-> AddChoice...)
    public void EnumStringsToPassolo(string propertyName, int propertyIndex, global::DotNetCoreSupport.Common.PropertyAttrType propAttrType, CPAIPropertyDefinitions propdefs)
    {
      try
      {
        global::DotNetCoreSupport.Common.PropertyAttrType lPropertyAttrType = GetPropertyType(propertyName);

        if (lPropertyAttrType == global::DotNetCoreSupport.Common.PropertyAttrType.Unsupported) // Issue: The property itself is only collected if allowed but we need the enum
          return;

        // Booleans get two fixed choices, "false" with value 0 and "true" with value 1.
        if (lPropertyAttrType == global::DotNetCoreSupport.Common.PropertyAttrType.BooleanType)
        {
          propdefs.AddChoice(propertyIndex, "false", 0);
          propdefs.AddChoice(propertyIndex, "true", 1);
          return;
        }

        int[] enumvalues = null;
        string[] enumnames = null;
        if (!ControlType.GetPropertyEnumValues(propertyName, ref enumvalues, ref enumnames))
          return;

        // Enumeration names and values are added pairwise. For arrayed location-bound properties
        // the entry with value 0 is left out. Any exception ends the method without adding further
        // choices.
        for (int i = 0; i < enumvalues.Length; ++i)
        {
          if (!(lPropertyAttrType == global::DotNetCoreSupport.Common.PropertyAttrType.ArrayedLocationBoundType && enumvalues[i] == 0))
            propdefs.AddChoice(propertyIndex, enumnames[i], enumvalues[i]);
        }
      }
      catch
      {
      }
    }
  }
}
