/*
 * Helpers used while parsing. SplitResourceKey splits a resource key of the form control.property
 * and flags a ">>" prefix. Two helpers build assembly qualified names for a Mono.Cecil type and
 * its base type. EvaluateWinFormBaseType walks a Windows Forms type's base chain until it reaches
 * one of a few known base types.
 */
using System;
using System.Windows;
using PassLib;
using ExtensionMethods;
using Mono.Cecil;

namespace DnDotNet.WFControlModel
{
	public class ParserTools
	{
		// returns true for WinForm data
		// returns false for WPF data
		public static bool SplitResourceKey(string key, ref string controlName, ref string propertyName, ref bool structData)
		{
			// structData is assigned before any dot check, so it is set even when the method
			// returns false. Example: ">>button1.Name" gives structData true, controlName
			// "button1" and propertyName "Name".
			if (key == null)
				return false;
			if (structData = key.StartsWith(">>"))
				key = key.Substring(2);
			// The split is made at the first dot, so "a.b.c" yields control "a" and property
			// "b.c".
			int pos = key.IndexOf('.');
			if (pos < 0)
				return false;	// WPN for Resource.POT parser
			controlName = key.Substring(0, pos);
			if (controlName == null || controlName.Equals(string.Empty))
				return false;		// WPN for Resource.POT parser
			propertyName = key.Substring(pos + 1);
			return true;
		}
		public static string GetFullQualifiedAssemblyName(TypeDefinition td)
		{
			// The type's scope is cast to ModuleDefinition, which assumes the type is defined in a
			// loaded module; the result is the full type name, a comma and the module's assembly
			// name.
			ModuleDefinition assemblyModule = (ModuleDefinition)(td.Scope);
			return(td.FullName + ", " + assemblyModule.Assembly.Name);
		}
		public static string GetFullQualifiedAssemblyBaseName(TypeDefinition td)
		{
      // When the base type is defined in a module or is a generic instance, the name is built with
      // ResNameMapper.GenericFullTypeName and the full assembly name, taken from either a
      // reference or a module scope.
      if (td.BaseType is TypeDefinition || td.BaseType is GenericInstanceType)
      {
        string name;
        if (td.BaseType.Scope is AssemblyNameReference)
          name = ((AssemblyNameReference)(td.BaseType.Scope)).FullName;
        else
        {
          name = ((ModuleDefinition)(td.BaseType.Scope)).Assembly.Name.FullName;
        }
        return (ResNameMapper.GenericFullTypeName(td.BaseType) + ", " + name);
      }
		  // Any other base type uses its FullName followed by its scope's ToString text.
		  return (td.BaseType.FullName + ", " + td.BaseType.Scope.ToString());
		}

    public static WinFormBaseType EvaluateWinFormBaseType(string typeName)
    {
      switch (typeName)
      {
        case "System.Windows.Forms.Form":
          return WinFormBaseType.Form;
        case "System.Windows.Forms.UserControl":
          return WinFormBaseType.UserControl;
        case "System.ComponentModel.Component":
          return WinFormBaseType.Component;
        case "System.Windows.Forms.Control":
          return WinFormBaseType.Control;
        case "System.Windows.Forms.Panel":
          return WinFormBaseType.Panel;
        case "System.Object":
          return WinFormBaseType.Object;
        default:
          // Names outside System.Windows.Forms map to None; unlisted Windows Forms names fall
          // through and are resolved through their base type.
          if (!typeName.StartsWith("System.Windows.Forms"))
            return WinFormBaseType.None;
          break;
      }
      try
      {
        // Add assembly name
        string assemblyName = new System.Windows.Forms.Button().GetType().Assembly.FullName;
        // The type is loaded from the assembly that contains Button, and the name is replaced by
        // its base type name.
        typeName = System.Type.GetType(typeName + ", " + assemblyName).BaseType.FullName;
      }
      catch
      {   // Class doesn't inherit from an own class or controller or  etc -> Handle as UserControl
        return WinFormBaseType.UserControl;
      }
      // Each call moves one level up the base chain. For example, Button resolves to ButtonBase
      // and then to Control, which is returned as Control.
      return EvaluateWinFormBaseType(typeName);
    }
	}
}
