/*
 * Maps lookup keys to CustomProperty entries that decide how a form property is treated. The
 * constructor seeds fixed defaults, and config lists can then add or remove entries. A key is
 * either the bare property name, which matches any control, or "Property ControlType" for one
 * control type. An empty or "*" control type counts as any control. GetCustomProperty tries the
 * bare name first, then the name joined with the normalized control type; Contains and
 * TreatAsComplexProperty both rely on it.
 */
using System;
using System.Collections.Generic;
using DotNetSetup;

namespace ReflectionHelper
{
  /// <summary>
  /// Holds a list of default properties.
  /// The rules for inclusion come from classparserconfig.xml AND DEFAULT PROPERTIES (here)
  /// Properties from classparserconfig.xml match on property name.
  /// In addition, exclusions match on controltype name (converted to relaxed form, if full qualified).
  /// If an exclusion item doesn't specify a controltype name it matches any control.
  /// </summary>
  public class ParserPropertyList : Dictionary<string, CustomProperty>
  {
    /// <summary>
    /// Seeds a localizable entry with no control type. Dictionary.Add throws on a duplicate key, so
    /// each seeded name may appear only once.
    /// </summary>
    private void QuickAdd(string propname)
    {
      CustomProperty cprop = new CustomProperty(propname, null, true);
      Add(propname, cprop);
    }

    public ParserPropertyList()
    {
      QuickAdd("Text");
      QuickAdd("Size");
      QuickAdd("ClientSize");
      QuickAdd("Dock");
      QuickAdd("ZOrder");
      QuickAdd("Location");
      QuickAdd("Localizable");
      QuickAdd("RightToLeft");
      QuickAdd("RightToLeftLayout");
      QuickAdd("Anchor");

      QuickAdd("Font");

      QuickAdd("ToolTip"); //backwards compatibility
      QuickAdd("ToolTipText");

      QuickAdd("Alignment");
      QuickAdd("ImageAlign");
      QuickAdd("LinkArea");
      QuickAdd("Multiline");
      QuickAdd("TextAlign");
      QuickAdd("AutoSize");
      QuickAdd("ImageStream");
      QuickAdd("Image");
      QuickAdd("BackgroundImage");
      QuickAdd("ShortCut");
      QuickAdd("ShortcutKeys");
      QuickAdd("Title");
      QuickAdd("SplitterDistance");
      QuickAdd("HeaderText");
      QuickAdd("BalloonTipTitle");
      QuickAdd("TabIndex");
      QuickAdd("Hint"); //Syncfusion Hint

      // These defaults are not localizable, so TreatAsComplexProperty returns false for them.
      Add("Margin", new CustomProperty("Margin", null, false));
      Add("Padding", new CustomProperty("Padding", null, false));
      Add("LayoutSettings", new CustomProperty("LayoutSettings", null, false));
      Add("SizeMode", new CustomProperty("SizeMode", null, false));
      Add("AutoScaleDimensions", new CustomProperty("AutoScaleDimensions", null, false));
      Add("Orientation", new CustomProperty("Orientation", null, false));
      Add("SplitterWidth", new CustomProperty("SplitterWidth", null, false));
      Add("IsSplitterFixed", new CustomProperty("IsSplitterFixed", null, false));
      Add("VisibleIndex", new CustomProperty("VisibleIndex", null, false));

      // This call stores the key "FlowDirection System.Windows.Forms.FlowLayoutPanel", so the
      // entry matches only that control type.
      AddCustomProperty(new CustomProperty("FlowDirection", "System.Windows.Forms.FlowLayoutPanel", false));
    }

    private void AddCustomProperty(CustomProperty prop)
    {
      string libcname = null;
      if (prop.Controltype != null && prop.Controltype.Length > 0 && !(prop.Controltype.Equals("*")))
      {
        libcname = prop.Controltype;
      }
      string libname = prop.Property;
      if (libcname != null)
      {
        libname = libname + " " + libcname;
      }

      // An existing key wins. For example, a config entry for "Text" with localizable false leaves
      // the seeded localizable Text in place.
      if (ContainsKey(libname))
      {
        return;
      }

      // The stored copy uses libcname, so an empty or "*" control type is saved as null.
      this.Add(libname, new CustomProperty(prop.Property, libcname, prop.Localizable));
    }

    public void AddCustomProperties(List<CustomProperty> more)
    {
      foreach (CustomProperty cp in more)
      {
        AddCustomProperty(cp);
      }
    }

    public void RemoveProperties(List<ExcludedProperty> props)
    {
      foreach (ExcludedProperty epi in props)
      {
        string libcname = null;
        if (epi.Controltype != null && epi.Controltype.Length > 0 && !(epi.Controltype.Equals("*")))
        {
          libcname = epi.Controltype;
        }
        string libname = epi.Property;
        if (libcname != null)
        {
          libname = libname + " " + libcname;
        }
        // Removal builds keys the same way as adding. Excluding Text with type "*" removes the
        // bare default. Excluding Text for one control removes only a control-specific key, not
        // the bare one.
        if ((ContainsKey(libname)))
        {
          Remove(libname);
        }
      }
    }

    public bool Contains(string propname, string controltypename)
    {
      return (GetCustomProperty(propname, controltypename) != null);
    }

    public CustomProperty GetCustomProperty(string propname, string controltypename)
    {
      CustomProperty cpri = null;

      // ImageStream on a DevExpress ImageCollection is never found, even though ImageStream is a
      // default. controltypename must be non-null for this comparison.
      if (propname == "ImageStream" && controltypename.StartsWith("DevExpress.Utils.ImageCollection"))
      {
        return null;
      }

      // A bare-name entry takes precedence over any control-specific entry.
      if (TryGetValue(propname, out cpri))
      {
        return cpri;
      }
      if (this.TryGetValue(propname + " " + DnDotNet.ResNameMapper.RelaxedFullQualifiedAssmblyNameToFullName(controltypename), out cpri))
      {
        return cpri;
      }

      return null;
    }

    public bool TreatAsComplexProperty(string propname, string controltypename)
    {
      CustomProperty prop = GetCustomProperty(propname, controltypename);
      // Only a found, non-localizable entry gives false. For example, Margin returns false, while
      // Text and an unknown name both return true.
      if (prop != null && !prop.Localizable)
      {
        return false;
      }
      return true;
    }
  }
}
