using System;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using System.Resources;
using DotNetCoreSupport.Common;
using Mono.Cecil;

using System.IO;

namespace ReflectionHelper
{
  public class FrameworkDependencies
  {
    /// <summary>
    /// Gets assembly framework from the framework struct.
    /// If assemblyDefinition is present, ignores verInfo and uses only the assembly.
    /// If assemblyDefinition is null, the framework is get from verInfo.
    /// </summary>
    /// <param name="verInfo">Version info.</param>
    /// <returns>Framework.</returns>
    internal static FrameworkVersion GetFrameworkDependency(FrameworkVersionStore verInfo)
    {
      if (verInfo.AssemblyDefinition != null)
      {
        return GetFrameworkDependency(verInfo.AssemblyDefinition);
      }

      return verInfo.Framework;
    }
    private static FrameworkVersion GetFrameworkDependency(AssemblyDefinition asm)
    {
      // References in the manifest come first; the scan of embedded resources only runs when no
      // known reference is present.
      string strVersion = GetFrameworkVersion(asm);
      if (String.IsNullOrEmpty(strVersion))
      {
        strVersion = GetFrameworkVersionExt(asm);
      }
      
      if (string.IsNullOrEmpty(strVersion))
      {
        // Logging is the only effect; an empty version still goes on and maps to Framework40.
        DotNetLog.Error("GetFrameworkDependency: unknown ver for " + asm.FullName, true);
      }

      DotNetVersion dotNetVersion = DotNetVersionInfo.GetFrameworkType(strVersion);
      return new FrameworkVersion
      {
        Version = dotNetVersion,
        VersionText = strVersion,
        Is64BitOrMSIL = DotNetVersionInfo.Is64Bit(asm) || DotNetVersionInfo.IsMSIL(asm),
        IsCore = DotNetVersionInfo.IsDotNetCore(dotNetVersion),
        DllsAvailable = true
      };
    }

    /// <summary>
    /// Returns the maximum framework version (as string). connected to the assembly.
    /// </summary>
    /// <param name="assemblyDefinition">Cecil definitiom of the assembly.</param>
    /// <returns>String represnting the version.</returns>
    private static string GetFrameworkVersion(AssemblyDefinition assemblyDefinition)
    {
      //Serachiong for assembly references - "real" framwork uses them while satelellite assemblies doesn't.

      Version sys = null;
      Version wpf = null;
      Version coreWpf = null;
      Version netstandard = null;
      Version mscorlib = null;

      // Only the highest version per assembly name is kept, in case the same name is referenced
      // more than once.
      foreach (AssemblyNameReference name in assemblyDefinition.MainModule.AssemblyReferences)
      {
        string namestring = name.Name;
        if (namestring.Equals("System.Runtime"))
        {
          sys = MaxVer(sys, name.Version);
        }
        else if (namestring.Equals("PresentationFramework"))
        {
          wpf = MaxVer(wpf, name.Version);
        }
        else if (namestring.Equals("PresentationCore"))
        {
          coreWpf = MaxVer(coreWpf, name.Version);
        }
        else if (namestring.Equals("mscorlib", StringComparison.CurrentCultureIgnoreCase))
        {
          mscorlib = MaxVer(mscorlib, name.Version);
        }
        else if (namestring.Equals("netstandard", StringComparison.CurrentCultureIgnoreCase))
        {
          netstandard = MaxVer(netstandard, name.Version);
        }
      }

      // Whichever of System.Runtime, WPF or mscorlib has the highest version wins; netstandard is
      // only a fallback when none of them is present.
      sys = MaxVer(sys, wpf);
      sys = MaxVer(sys, coreWpf);
      sys = MaxVer(sys, mscorlib);
      if (sys == null)
      {
        sys = netstandard;
        if (sys != null && sys.Equals(new Version("2.0.0.0")) && assemblyDefinition != null)
        {
          if (assemblyDefinition.MainModule?.RuntimeVersion != null &&
              assemblyDefinition.MainModule.RuntimeVersion.StartsWith("v4"))
          {
            sys = new Version("4.0.0.0");
          }
        }
      }

      return sys != null ? sys.ToString() : string.Empty;
    }

    private static Version MaxVer(Version v1, Version v2)
    {
      if (v1 == null)
      {
        return v2;
      }

      if (v2 == null)
      {
        return v1;
      }

      if (v1 > v2)
      {
        return v1;
      }

      return v2;
    }

    /// <summary>
    /// Used as handling of the rare asssemblies not having framework dependencies inside the manifest.
    /// </summary>
    /// <param name="asm">Cecil definition.</param>
    /// <returns>Dot it version string or empty string in case cuoldn's obtain proper one.</returns>
    private static string GetFrameworkVersionExt(AssemblyDefinition asm)
    {
      foreach (Resource er in asm.MainModule.Resources)
      {
        // A linked resource carries no data in the module and is skipped.
        EmbeddedResource schema = er as EmbeddedResource;
        if (schema == null)
        {
          continue;
        }
        //Framework version discovery relies now uppon case of native customized Microsoft Visual Studio 2010 applications.
        //These applications don't have any netstandard etc. depndencies (uppon assmblies) - but anyway have dependencies inside the manifest.
        try
        {
          // The first resource that yields a version wins; a resource that cannot be read is
          // skipped.
          string mssvstr = GetFrameworkDependency
            (new ResourceReader(new MemoryStream(schema.GetResourceData())));
          if (mssvstr.Length > 0)
          {
            return mssvstr;
          }
        }
        catch
        {
        }
      }

      return "";
    }

    /// <summary>
    /// Used as handling of the rare assemblies not having framework dependencies inside the manifest.
    /// </summary>
    /// <param name="rs">Reasource reader for the dependency extration.</param>
    /// <returns>Version string, or empty string if none was found.</returns>
    private static string GetFrameworkDependency(ResourceReader rs)
    {
      string strVersion = string.Empty;
      IDictionaryEnumerator id = rs.GetEnumerator();
      if (id == null)
      {
        return strVersion;
      }
      while (id.MoveNext())
      {
        rs.GetResourceData((string)id.Key, out string name, out byte[] resourceData);
        if (name != null)
        {
          string string0 = "Version=";
          if (name.StartsWith("System.Drawing") || name.StartsWith("System.Windows.Forms"))
          {
            int pos = name.IndexOf(string0);
            if (pos < 0)
            {
              return strVersion;
            }

            strVersion = name.Substring(pos + string0.Length);
            pos = strVersion.IndexOf(',');
            // When no comma follows, the whole rest of the name is kept.
            if (pos > 0)
            {
              strVersion = strVersion.Substring(0, pos);
            }

            return strVersion;
          }
        }
      }

      return strVersion;
    }
  }
}
