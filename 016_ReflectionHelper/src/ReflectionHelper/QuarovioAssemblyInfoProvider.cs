using System.IO;
using Mono.Cecil;
using Pass.AddIn.Framework;
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace ReflectionHelper
{
  /// <summary>
  /// Holds source language and signing information about an assembly.
  /// </summary>
  public class QuarovioAssemblyInfo
  {
    /// <summary>
    /// Lcid of source language if source language hint can be applied.
    /// </summary>
    public int SourceLanguage { get; private set; }

    /// <summary>
    /// The name key file of keygen processing.
    /// </summary>
    public string KeyFileName { get; private set; }

    /// <summary>
    /// The signature state.
    /// </summary>
    public EnmAssemblySignature Signature { get; private set; }

    public QuarovioAssemblyInfo(int sourcelanguage, string keyfilename, EnmAssemblySignature signature)
    {
      SourceLanguage = sourcelanguage;
      KeyFileName = keyfilename;
      Signature = signature;
    }
  }

  public static class QuarovioAssemblyInfoProvider
  {
    /// <summary>
    /// Verifies the signature of a given assembly.
    /// If the assembly change it will brick the signature, causing this to evaluate to false.
    /// https://msdn.microsoft.com/en-us/library/xc31ft41.aspx
    /// </summary>
    /// <param name="wszFilePath">Path to the assembly.</param>
    /// <param name="fForceVerification">Force verification.</param>
    /// <param name="pfWasVerified">Output flag indicating if assembly was verified or not. </param>
    /// <returns>True if the signature is valid, false otherwise.</returns>
    [DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    private static extern Boolean StrongNameSignatureVerificationEx(
      [MarshalAs(UnmanagedType.LPWStr)] String wszFilePath,
      [MarshalAs(UnmanagedType.U1)] Boolean fForceVerification,
      [MarshalAs(UnmanagedType.U1)] ref Boolean pfWasVerified);

    public static QuarovioAssemblyInfo GetQuarovioAssemblyInfo(AssemblyDefinition assemblyDefinition, string filename)
    {
      // A missing file cannot be checked, so the signature is Unknown, but the language is still
      // read from the metadata.
      if (!File.Exists(filename))
      {
        return new QuarovioAssemblyInfo(CheckSatelliteAssembly(assemblyDefinition), null, EnmAssemblySignature.Unknown);
      }

      // An assembly name without a public key token is unsigned, so the signature check is
      // skipped.
      if (assemblyDefinition.Name.FullName.Contains(
        "PublicKeyToken=null"))
      {
        return new QuarovioAssemblyInfo(CheckSatelliteAssembly(assemblyDefinition), null, EnmAssemblySignature.Unsigned);
      }

      string keyFileName = null;
      if (assemblyDefinition.HasCustomAttributes)
      {
        foreach (CustomAttribute attr in assemblyDefinition.CustomAttributes)
        {
          if (attr.Constructor.DeclaringType.Name.Equals("AssemblyKeyFileAttribute") &&
              attr.ConstructorArguments.Count == 1)
          {
            keyFileName = DotNetHelper.GetCustomAttributeConstructorArgumentsValue(attr, 0).ToString();
            break;
          }
        }
      }

      bool wasVerified = false;
      // Passing true forces verification even when the machine has a verification skip entry for
      // the assembly.
      bool valid = StrongNameSignatureVerificationEx(filename, true, ref wasVerified);

      return new QuarovioAssemblyInfo(CheckSatelliteAssembly(assemblyDefinition), keyFileName, valid ? EnmAssemblySignature.Valid : EnmAssemblySignature.Invalid);
    }

    private static int CheckSatelliteAssembly(AssemblyDefinition ass)
    {
      string strLook = ".resources";
      // Satellite assemblies are named like "App.resources"; any other name yields 0 (no
      // language).
      string name = ass.Name.Name.ToLower();
      //(culture).resources.dll

      if (!name.EndsWith(strLook.ToLower()))
      {
        return 0;
      }

      //Alternate identification of satellite assemblies
      bool needSystemReference = false;
      foreach (AssemblyNameReference aref in ass.MainModule.AssemblyReferences)
      {
        if (aref.Name.Equals("System"))
        {
          needSystemReference = true;
          break;
        }
      }

      // A satellite-named assembly that references System and has a neutral culture is treated as
      // code, not as a satellite.
      if (needSystemReference && ass.FullName.ToLower().Contains("culture=neutral"))
      {
        return 0;
      }

      int langRes = 0;

      string prevSatName = "";
      foreach (Resource res in ass.MainModule.Resources)
      {
        // When we edit resourcedata for example a icon then dbase results will report also all mulitiple appareantes.
        // Have to filter just proper e.g. unigue lcid data names.
        if (res.ResourceType == ResourceType.Embedded)
        {
          //example to decompose:
          //PSLSATTEST.test.fr.resources
          int lastdot = res.Name.LastIndexOf('.');
          // A resource name without two dots stops the whole scan and keeps whatever language was
          // found so far.
          if (lastdot < 1)
          {
            break;
          }
          int predlastdot = res.Name.LastIndexOf('.', lastdot - 1);

          if (predlastdot < 1)
          {
            break;
          }

          // The culture part sits between the last two dots; "PSLSATTEST.test.fr.resources" gives
          // "fr".
          string lastrespart = res.Name.Substring(predlastdot + 1, lastdot - predlastdot - 1);
          // Only consecutive repeats are skipped; the check after this catches repeats that are
          // not next to each other.
          if (lastrespart.Equals(prevSatName))
          {
            continue;
          }

          prevSatName = lastrespart;

          int possiblelang = get_potential_lang(lastrespart);
          if (possiblelang != 0)
          {
            if (langRes == 0)
            {
              langRes = possiblelang;
            }
            else if (possiblelang != langRes)
            {
              // If resources name two different cultures, no single source language applies, so
              // the result is 0.
              langRes = 0;
              break;
            }
          }
        }
      }

      return langRes;
    }

    private static int get_potential_lang(string possiblelangcode)
    {
      // Only codes shaped like "fr" or "fr-CA" are tried; names such as "Form1" are ignored
      // without a lookup.
      if (possiblelangcode.Length == 2 || (possiblelangcode.Length > 2 && possiblelangcode[2] == '-'))
      {
        CultureInfo cu;
        try
        {
          cu = CultureInfoLcidConversion.ConvertLcidToCultureInfo(possiblelangcode);
        }
        catch
        {
          // An unknown code counts as no language instead of failing the whole check.
          return 0;
        }

        return cu.LCID;
      }

      return 0;
    }
  }
}
