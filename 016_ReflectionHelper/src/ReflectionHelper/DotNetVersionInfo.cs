using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Cecil;
using Microsoft.Win32;
using System.IO;

namespace ReflectionHelper
{
  /// <summary>
  /// Class used to check availability and to get path of the given frame version.
  /// </summary>
  public class DotNetVersionInfo
  {
    /// <summary>
    /// Check if the framework type is .Net CORE.
    /// </summary>
    /// <param name="framework">Framework version.</param>
    /// <returns>True if .Net CORE framework, false otherwise.</returns>
    public static bool IsDotNetCore(DotNetCoreSupport.Common.DotNetVersion framework)
    {
      // Only NET 5.0 through 9.0 count as Core here; Core30 returns false even though it is
      // handled alongside them elsewhere.
      if (framework == DotNetCoreSupport.Common.DotNetVersion.NET50 ||
          framework == DotNetCoreSupport.Common.DotNetVersion.NET60 ||
          framework == DotNetCoreSupport.Common.DotNetVersion.NET70 ||
          framework == DotNetCoreSupport.Common.DotNetVersion.NET80 ||
          framework == DotNetCoreSupport.Common.DotNetVersion.NET90)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Gets a list (a NET Core application can use multiple assemblies) of folders containing assemblies used by a .Net CORE application.
    /// </summary>
    /// <param name="dotNetVersion">Version required.</param>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net CORE application, or null if no such version is installed.</returns>
    public static List<string> GetNetCoreAssembliesFolders(DotNetCoreSupport.Common.DotNetVersion dotNetVersion)
    {
      List<string> assDir = null;
      // Framework35 is served by this method too even though the name says Core; any version
      // without a case returns null, the same result as "not installed".
      switch (dotNetVersion)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Framework35:
          {
            assDir = GetNETFramework35AssembliesFolders();
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.Core30:
          {
            assDir = GetNETCore30AssembliesFolders();
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET50:
          {
            assDir = GetNET50AssembliesFolders();
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET60:
          {
            assDir = GetNET60AssembliesFolders();
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET70:
          {
            assDir = GetNET70AssembliesFolders();
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET80:
          {
            assDir = GetNET80AssembliesFolders();
            break;
          }

        case DotNetCoreSupport.Common.DotNetVersion.NET90:
        {
          assDir = GetNET90AssembliesFolders();
          break;
        }
        default:
          {
            break;
          }
      }

      return assDir;
    }

    /// <summary>
    /// Checks if the assembly is for 64 bit architecture.
    /// </summary>
    /// <param name="asm">Assembly.</param>
    /// <returns> True if the assembly is for 64 arch., false otherwise.</returns>
    public static bool Is64Bit(AssemblyDefinition asm)
    {
      // Only AMD64 counts as 64 bit; other 64-bit architectures return false.
      return asm.MainModule.Architecture == Mono.Cecil.TargetArchitecture.AMD64;
    }

    public static bool IsMSIL(AssemblyDefinition asm)
    {
      // Pure IL is recognised as an I386 module with the ILOnly flag set; a module that mixes
      // native code fails the flag test.
      return (asm.MainModule.Architecture == Mono.Cecil.TargetArchitecture.I386) && ((asm.MainModule.Attributes & ModuleAttributes.ILOnly) != 0);
    }

    /// <summary>
    /// Checks if the .Net Framework directory of the given version exists, in the operation system.
    /// </summary>
    /// <param name="framework">Framework.</param>
    /// <returns>True if the framework version exists, false otherwise.</returns>
    public static bool IsFrameworkInstalled(DotNetCoreSupport.Common.DotNetVersion framework)
    {
      // Framework 1.0, 1.1 and 2.0 check their own policy key, Core and NET versions check the
      // shared dotnet folders, and every other value falls back to the v4.0 policy key.
      string policyVersion;

      switch (framework)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Framework10:
          {
            policyVersion = "1.0";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework11:
          {
            policyVersion = "1.1";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework20:
          {
            policyVersion = "2.0";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.Core30:
        case DotNetCoreSupport.Common.DotNetVersion.NET50:
        case DotNetCoreSupport.Common.DotNetVersion.NET60:
        case DotNetCoreSupport.Common.DotNetVersion.NET70:
        case DotNetCoreSupport.Common.DotNetVersion.NET80:
        case DotNetCoreSupport.Common.DotNetVersion.NET90:
        {
          return IsWPFFrameworkInstalled(framework);
        }
        default:
          {
            policyVersion = "4.0";
            break;
          }
      }

      string pvKey = string.Format(@"SOFTWARE\Microsoft\.NETFramework\policy\v{0}", policyVersion);
      RegistryKey hklm = Registry.LocalMachine;
      // Only the key's presence matters; the opened key is not read and is not disposed.
      return hklm.OpenSubKey(pvKey) != null;
    }

    /// <summary>
    /// Maps a .Net version string to a .NetCoreSupport.Common.DotNetVersion enum value.
    /// </summary>
    /// <param name="fwstring">Version string.</param>
    /// <returns>Frameowrk version, as enum.</returns>
    public static DotNetCoreSupport.Common.DotNetVersion GetFrameworkType(string fwstring)
    {
      //  System.Runtime.dll     4.2.2.0  netcoreapp3.1 (net5.0 references 5.0.0.0)
      //  System.Runtime.dll     4.2.1.0  netcoreapp3.0
      //netstandard.dll 2.0.0.0
      //System.Windows.Forms v3.1.3.0 - many .resources: 3.1.3.0, 3.1.0.0

      switch (fwstring)
      {
        case "1.0.3300.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.Framework10;
        }
        case "1.0.5000.0":
        case "7.0.5000.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.Framework11;
        }
        case "2.0.0.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.Framework35;
        }
        case "3.5.0.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.Framework40;
        }
        case "4.2.1.0":
        // Both System.Runtime versions that Core 3.x assemblies reference map to Core30, per the
        // sample values above.
        case "4.2.2.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.Core30;
        }
        case "5.0.0.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.NET50;
        }
        case "6.0.0.0":
        {
          return DotNetCoreSupport.Common.DotNetVersion.NET60;
        }
        default:
          {
            if (fwstring.StartsWith("6."))
            {
              return DotNetCoreSupport.Common.DotNetVersion.NET60;
            }
            else if (fwstring.StartsWith("7."))
            {
              return DotNetCoreSupport.Common.DotNetVersion.NET70;
            }
            else if (fwstring.StartsWith("8."))
            {
              return DotNetCoreSupport.Common.DotNetVersion.NET80;
            }
            else if (fwstring.StartsWith("9."))
            {
              return DotNetCoreSupport.Common.DotNetVersion.NET90;
            }

            break;
          }
      }

      // Any string that is not recognised, including an empty string, falls back to Framework40
      // rather than failing.
      return DotNetCoreSupport.Common.DotNetVersion.Framework40;
    }

    /// <summary>
    /// Maps a .Net version enum value to a display string.
    /// </summary>
    /// <param name="ver">Version enum value.</param>
    /// <returns>Display string (e.g. "Framework 2.0").</returns>
    public static string GetFrameworkDisplayString(DotNetCoreSupport.Common.DotNetVersion ver)
    {
      switch (ver)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Framework10:
          {
            return "Framework 1.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework11:
          {
            return "Framework 1.1";
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework20:
          {
            return "Framework 2.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework35:
          {
            return "Framework 3.5";
          }
        case DotNetCoreSupport.Common.DotNetVersion.Framework40:
          {
            return "Framework 4.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.Core30:
          {
            return "Core 3.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET50:
          {
            return "NET 5.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET60:
          {
            return "NET 6.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET70:
          {
            return "NET 7.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET80:
          {
            return "NET 8.0";
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET90:
          {
            return "NET 9.0";
          }
      }

      return "undetermined Framework";
    }

    /// <summary>
    /// Maps a .Net version enum value to a display string made of just decimal numbers (e.g. "2.0") - used in registry folders names.
    /// </summary>
    /// <param name="framework">Framework version enum value.</param>
    /// <returns>Display string made of decimal numbers.</returns>
    public static string GetFrameworkString(DotNetCoreSupport.Common.DotNetVersion framework)
    {
      // Only 3.5, Core 3.0, NET 5.0 and NET 6.0 have their own strings; every other value,
      // including Framework 1.x and 2.0, yields "4.0".
      string frameworkString = string.Empty;

      switch (framework)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Framework35:
          {
            frameworkString = "3.5";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.Core30:
          {
            frameworkString = "3.0";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET50:
          {
            frameworkString = "5.0";
            break;
          }
        case DotNetCoreSupport.Common.DotNetVersion.NET60:
          {
            frameworkString = "6.0";
            break;
          }
        default:
          {
            frameworkString = "4.0";
            break;
          }
      }

      return frameworkString;
    }

    /// <summary>
    /// Checks if the WPF part (in windows OS) of the given .Net version is available.
    /// As there are no sepearane WPF distributions, just these frameworks have a WPF part:
    /// .Net 3.0
    /// .Net 3.5
    /// .Net 4.0
    /// .NetCore 3.0
    /// .NetCore 5.0
    /// .NetCore 6.0
    /// .NetCore 7.0
    /// .NetCore 8.0
    /// .NetCore 9.0
    /// </summary>
    /// <param name="framework">Framework version value.</param>
    /// <returns>True if WPF is installed on the specified .Net framework, false otherwise. </returns>
    public static bool IsWPFFrameworkInstalled(DotNetCoreSupport.Common.DotNetVersion framework)
    {
      switch (framework)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Core30:
        {
          return IsNETCore30Installed();
        }
        case DotNetCoreSupport.Common.DotNetVersion.NET50:
        {
          return IsNET50Installed();
        }
        case DotNetCoreSupport.Common.DotNetVersion.NET60:
        {
          return IsNET60Installed();
        }
        case DotNetCoreSupport.Common.DotNetVersion.NET70:
        {
          return IsNET70Installed();
        }
        case DotNetCoreSupport.Common.DotNetVersion.NET80:
        {
          return IsNET80Installed();
        }
        case DotNetCoreSupport.Common.DotNetVersion.NET90:
        {
          return IsNET90Installed();
        }
        default:
        {
          // The default branch covers the classic Framework versions, so they are checked through
          // the registry and not on disk.
          string frameworkString = GetFrameworkString(framework);

          string pvKey = string.Format(@"SOFTWARE\Microsoft\.NETFramework\policy\v{0}", frameworkString);
          RegistryKey hklm = Registry.LocalMachine;
          if (hklm.OpenSubKey(pvKey) != null)
          {
            return true;
          }

          // Windows stopped writing policy, so we'll check another key
          pvKey = string.Format(@"SOFTWARE\Microsoft\.NETFramework\v{0}", frameworkString);
          // Either key is enough; the versioned key is only tried when no policy key exists.
          return hklm.OpenSubKey(pvKey) != null;
        }
      }
    }

    private static bool IsNETCore30Installed()
    {
      return GetNETCore30AssembliesFolders() != null;
    }

    private static bool IsNET50Installed()
    {
      return GetNET50AssembliesFolders() != null;
    }

    private static bool IsNET60Installed()
    {
      return GetNET60AssembliesFolders() != null;
    }

    private static bool IsNET70Installed()
    {
      return GetNET70AssembliesFolders() != null;
    }

    private static bool IsNET80Installed()
    {
      return GetNET80AssembliesFolders() != null;
    }

    private static bool IsNET90Installed()
    {
      return GetNET90AssembliesFolders() != null;
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 3.5 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 3.5 application, or null if no such version is installed.</returns>
    public static List<string> GetNETFramework35AssembliesFolders()
    {
      //  C:\WINDOWS\Microsoft.NET\Framework
      //	  v1.0.3705 - SP1
      //		  v2.0.50215
      //		  v2.0.50727 - is SP1 + OpenOffice.org.Interop
      //		  v3.0

      string winPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
      // The folder path is returned without checking that it exists, so this never returns null
      // despite what the summary says.
      string netDir = Path.Combine(winPath, @"Microsoft.NET\Framework\v2.0.50727");

      var result = new List<string>();

      result.Add(netDir);

      return result;
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net core 3.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net core 3.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNETCore30AssembliesFolders()
    {
      //  https://github.com/dotnet/installer/blob/master/src/redist/patches/targeting_pack.md
      //  https://github.com/dotnet/installer/blob/master/src/dotnet/commands/dotnet-new/TemplateResources/SettingsFiles/.gitignore

      var result = GetNETXAssembliesFolders("3.1");
      // 3.1 is preferred because it is a drop-in runtime for 3.0 apps; 3.0 is only tried when no
      // 3.1 folder is found.
      if (result != null)
      {
        return result;
      }
      result = GetNETXAssembliesFolders("3.0");

      return result;
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 5.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 5.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNET50AssembliesFolders()
    {
      return GetNETXAssembliesFolders("5.0");
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 6.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 6.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNET60AssembliesFolders()
    {
      return GetNETXAssembliesFolders("6.0");
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 7.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 7.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNET70AssembliesFolders()
    {
      return GetNETXAssembliesFolders("7.0");
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 8.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 8.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNET80AssembliesFolders()
    {
      return GetNETXAssembliesFolders("8.0");
    }

    /// <summary>
    /// Gets a list (a .Net application can use multiple assemblies) of folders containing assemblies used by a .Net 9.0 application.
    /// </summary>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net 9.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNET90AssembliesFolders()
    {
      return GetNETXAssembliesFolders("9.0");
    }

    /// <summary>
    /// Gets a list of folders containing assemblies used by a .Net application of the given version.
    /// </summary>
    /// <param name="ver">".Net version string (e.g. "5.0").</param>
    /// <returns>List of folders containing assemblies of the specified version required by a .Net x.0 application, or null if no such version is installed.</returns>
    public static List<string> GetNETXAssembliesFolders(string ver)
    {
      // .NET Core directory for own DLLs:
      // WPF: C:\Program Files\dotnet\shared\Microsoft.WindowsDesktop.App\5.0.0\
      //      C:\Program Files\dotnet\shared\Microsoft.WindowsDesktop.App\3.0.0
      // Microsoft.Core: C:\Program Files\dotnet\shared\Microsoft.NETCore.App\5.0.0\
      //                 C:\Program Files\dotnet\shared\Microsoft.NETCore.App\3.0.0.

      var result = new List<string>();

      // The desktop folder comes first in the list, so its copies of shared assemblies are found
      // before the base runtime's.
      string path = GetNETXFolder("Microsoft.WindowsDesktop.App", ver);
      if (path != null)
      {
        result.Add(path);
      }
      path = GetNETXFolder("Microsoft.NETCore.App", ver);
      if (path != null)
      {
        result.Add(path);
      }

      // An empty list is turned into null, because callers treat null as "not installed".
      if (result.Count <= 0)
      {
        return null;
      }

      return result;
    }

    private static string GetNETXFolder(string name, string ver)
    {
      string progFilesPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
      string dotNetDir = Path.Combine(progFilesPath, @"dotnet\shared\");
      string path = Path.Combine(dotNetDir, name);
      try
      {
        // The pattern "5.0.*" matches folders such as 5.0.17; a missing dotnet folder throws, and
        // that is reported as null.
        List<string> dirs = new List<string>(Directory.EnumerateDirectories(path, ver + ".*"));
        return GetMaxVersionDir(dirs);
      }
      catch (Exception)
      {
      }

      return null;
    }

    /// <summary>
    /// Picks the newest patch folder by its last number only, so 5.0.17 wins over 5.0.9. Ties keep
    /// the first folder, and an empty list gives null.
    /// </summary>
    private static string GetMaxVersionDir(List<string> dirs)
    {
      if (dirs.Count == 0)
      {
        return null;
      }

      int maxVer = GetVerLastNo(dirs[0]);
      int maxi = 0;
      for (int i = 1; i < dirs.Count; ++i)
      {
        int ver = GetVerLastNo(dirs[i]);
        if (ver > maxVer)
        {
          maxVer = ver;
          maxi = i;
        }
      }

      return dirs[maxi];
    }

    private static int GetVerLastNo(string str)
    {
      int pos = str.LastIndexOf('.');
      str = str.Substring(pos + 1);
      // For a path ending in "...\6.0.25" this yields 25; a name with no dot is parsed whole.
      return atoi(str);
    }

    private static int atoi(string s)
    {
      // Only leading digits are used, so a suffix like "1-preview" gives 1 and a name with no
      // leading digits gives 0; a very long digit run makes int.Parse overflow.
      Match match = Regex.Match(s, @"^\s*(\d+)");
      if (!match.Success)
      {
        return 0;
      }
      return int.Parse(match.Groups[1].Value);
    }

    public static bool IsSilverlightAssembly(AssemblyDefinition asm)
    {
      // According to discussion at http://stackoverflow.com/questions/442676/detecting-silverlight-app-programtically
      // Assembly has a reference to mscorlib version 2.0.5.0:
      // (<AssemblyName>mscorlib, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e

      for (int i = 0; i < asm.MainModule.AssemblyReferences.Count; ++i)
      {
        // Only the first mscorlib reference is checked, and its version alone decides the result.
        if (asm.MainModule.AssemblyReferences[i].Name.Equals("mscorlib", StringComparison.CurrentCultureIgnoreCase))
        {
          return asm.MainModule.AssemblyReferences[i].Version.ToString() == "2.0.5.0";
        }
      }

      return false;
    }
  }
}
