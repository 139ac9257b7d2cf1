using System;
using System.Collections.Generic;
using DotNetSetup;

namespace ReflectionHelper
{
  /// <summary>
  /// Holds a list of excluded/non-localizable properties.
  /// The rules for inclusion come from classparserconfig.xml AND are extended DEFAULT PROPERTIES.
  /// Properties from classparserconfig.xml match on property name.
  /// In addition, exclusions match on controltype name (converted to relaxed form, if full qualified).
  /// If an exclusion item doesn't specify a controltype name it matches any control.
  /// </summary>
  public class ParserPropertyExclusionList : HashSet<string>
  {
    public void AddExclusionProperties(List<ExcludedProperty> props)
    {
      foreach (ExcludedProperty epi in props)
      {
        string libcname = null;
        // An empty controltype or "*" means any control, so the key is the bare property name;
        // otherwise the key is "Property ControlType".
        if (epi.Controltype != null && epi.Controltype.Length > 0 && !(epi.Controltype.Equals("*")))
        {
          libcname = epi.Controltype;
        }
        string libname = epi.Property;
        if (libcname != null)
        {
          libname = libname + " " + libcname;
        }
        // HashSet.Add already ignores duplicates, so this check only avoids the extra call.
        if (!this.Contains(libname))
        {
          Add(libname);
        }
      }
    }

    public bool Contains(string propname, string controltypename)
    {
      // A bare-name entry matches every control type, so it is tested before the type-qualified
      // key.
      if (Contains(propname))
      {
        return true;
      }

      if (Contains(propname + " " + DnDotNet.ResNameMapper.RelaxedFullQualifiedAssmblyNameToFullName(controltypename)))
      {
        return true;
      }

      return false;
    }
  }
}
