/*
 * Decides, for one BAML property at a time, whether it should be localized and whether its value
 * is text, by inspecting the declaring types with Mono.Cecil. A caller runs InitializeRequest for
 * a parent element and a property, then reads IsLocalizable and IsTextual. Those flags hold the
 * outcome in instance fields until the next request. Each helper loads an assembly from
 * DotNetAssemblyManager.Definitions, finds a type in its main module and scans its events,
 * properties, fields or custom attributes. A failed lookup yields false or null instead of an
 * exception.
 */
using DotNetCoreSupport.Common;
using Mono.Cecil;
using ReflectionHelper;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ReflectionHelper.Assembly
{
   public class CecilLocalizabilityResolver : ILocalizabilityResolver
   {
      /// <summary>
      /// Property types whose values are never localizable. Only the keys matter; every value is
      /// null.
      /// </summary>
      static Dictionary<string, object> _properyTypesToIgnore;

      /// <summary>
      /// Both flags survive between requests. Paths that return early may set only one of them or
      /// neither, so the other keeps the previous request's value.
      /// </summary>
      bool _isLocalizable;
      bool _isTextual;

      static CecilLocalizabilityResolver()
      {
         _properyTypesToIgnore = new Dictionary<string, object>();
         _properyTypesToIgnore.Add("System.Windows.DependencyProperty", null);
         _properyTypesToIgnore.Add("System.Windows.DependencyObject", null);
         _properyTypesToIgnore.Add("System.Windows.RoutedEvent", null);
         _properyTypesToIgnore.Add("System.Type", null);
      }

      public CecilLocalizabilityResolver(string filename)
      {
      }

      /// <summary>
      /// Message of the last attribute-reading failure, so the same error repeated back to back is
      /// reported only once.
      /// </summary>
      string LastError = "";

      public void InitializeRequest(IBamlElement parent, IBamlProperty property)
      {
         IAssemblyNameReference assembly = parent.GetTypeDeclaration.Assembly;
         if (assembly == null)
         {
            DotNetLog.Error("CecilLocalizabilityResolver.InitializeRequest null asm", true);
            return;
         }
         AssemblyNameReference assemblyName = AssemblyNameReference.Parse(assembly.FullName);
         string type = parent.CreateFullQualifiedName();

         // Content is always localizable. The listed primitive types decide textuality directly,
         // while other types need a ContentProperty lookup.
         if (property.PropertyType == PropertyType.Content)
         {
            _isLocalizable = true;
            if (ProcessPrimitiveType(type))
            {
               return;
            }

            _isTextual = HasTextualContentProperty(assemblyName, type);
            return;
         }

         string propertyName = property.PropertyDeclarationName;
         // An event assignment names a handler, not text, so it is neither localizable nor
         // textual.
         if (null != propertyName && IsEvent(assemblyName, type, propertyName))
         {
            _isLocalizable = _isTextual = false;
            return;
         }

         // From here on, the lookup uses the declaring type of the property returned here, which
         // may sit in another assembly than the parent element.
         property = parent.RedirectToDependendProperty(property);
         ITypeDeclaration declaration = property.GetPropertyDeclaration.GetTypeDeclaration;
         if (declaration == null)
         {
            _isLocalizable = _isTextual = false;
            return;
         }

         assembly = declaration.Assembly;
         type = declaration.Namespace + "." + declaration.Name;
         propertyName = property.GetPropertyDeclaration.Name;

         bool isAttached = false;
         string attachedPropertyType = null;
         string assemblyFullName = assembly.FullName;

         // GetBaseProperty may move type and assemblyFullName to the base class that declares the
         // property. For an attached property it instead renames propertyName to its field name.
         // The assembly can change, so its name is parsed again.
         GetBaseProperty(ref assemblyFullName, ref type, ref propertyName, ref isAttached, ref attachedPropertyType);
         assemblyName = AssemblyNameReference.Parse(assemblyFullName);

         property.SetAttachedProperty(isAttached);

         LocalizabilityAttribute locAttribute = GetLocAttribute(assemblyName, type);
         if (null != locAttribute && locAttribute.Category == LocalizationCategory.NeverLocalize)
         {
            _isLocalizable = false;
            return;
         }

         // An attached property has no CLR property to read, so its type is the return type of the
         // Get accessor found by GetBaseProperty.
         string propertyType = isAttached ? attachedPropertyType : GetPropertyType(assemblyName, type, propertyName);
         if (null != propertyType && _properyTypesToIgnore.ContainsKey(propertyType))
         {
            _isLocalizable = false;
            return;
         }

         // First determine if its Loc relevant
         {
            // A missing attribute counts as localizable; only an explicit NeverLocalize on the
            // property turns it off. For an attached property, propertyName now ends in
            // "Property", so this only matches a CLR property of that exact name.
            locAttribute = GetLocAttribute(assemblyName, type, propertyName);
            if (null != locAttribute && locAttribute.Category == LocalizationCategory.NeverLocalize)
            {
               _isLocalizable = false;
            }
            else
            {
               _isLocalizable = true;
            }
         }

         // Second determine if its relevant for comment (textual)
         if (null == propertyType)
         {
            // Without a known type, textuality is judged from the name: "HeaderText" or
            // "TitleCaption" counts, "Width" doesn't.
            _isTextual = (propertyName.EndsWith("Label") || propertyName.EndsWith("Text") || propertyName.EndsWith("Caption"));
         }
         else
         {
            _isTextual = (propertyType == "System.String" || propertyType == "System.Object");
            // Only NavigateUri, and only when the hyperlink-extraction project setting is on, ends
            // up both localizable and textual. Every other Uri property is neither.
            if (propertyType == "System.Uri")
            {
               bool isTextual = (propertyName == "NavigateUri" && DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ProjectSettings.IsExtractBAMLHyperlinks);
               _isLocalizable = _isTextual = isTextual;
            }
         }
      }

      /// <summary>
      /// Only events declared on this type itself are searched, not inherited ones.
      /// </summary>
      bool IsEvent(AssemblyNameReference assembly, string type, string property)
      {
         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assembly);
         if (null == asmDef)
         {
            return false;
         }
         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return false;
         }

         foreach (EventDefinition eventDef in typeDef.Events)
         {
            if (eventDef.Name == property)
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Climbs the hierarchy to the nearest type carrying a ContentPropertyAttribute, then checks
      /// that this same type declares the named property. Example: a type marked
      /// [ContentProperty("Text")] that declares Text gives true; if Text is declared only on its
      /// base, the result is false. The climb stops with false at System.Object, System.ValueType
      /// or an unresolvable type.
      /// </summary>
      bool HasTextualContentProperty(AssemblyNameReference assembly, string type)
      {
         if (type == "System.Object" || type == "System.ValueType")
         {
            return false;
         }

         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assembly);
         if (null == asmDef)
         {
            return false;
         }

         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return false;
         }

         string contentPropertyName = null;
         foreach (CustomAttribute attribute in typeDef.CustomAttributes)
         {
            MethodReference attributeTypeRef = attribute.Constructor;
            if (attributeTypeRef.DeclaringType.FullName == "System.Windows.Markup.ContentPropertyAttribute")
            {
               // The first constructor argument is the content property's name.
               contentPropertyName = DotNetHelper.GetCustomAttributeConstructorArgumentsValue(attribute, 0).ToString();
               break;
            }
         }

         if (contentPropertyName == null)
         {
            TypeDefinition baseTypeDef = CecilHelper.GetBaseType(typeDef);
            if (null == baseTypeDef)
            {
               return false;
            }
            return HasTextualContentProperty(baseTypeDef.Module.Assembly.Name, baseTypeDef.FullName);
         }
         else
         {
            foreach (PropertyDefinition propDef in typeDef.Properties)
            {
               if (propDef.Name == contentPropertyName)
               {
                  return true;
               }
            }
         }

         return false;
      }

      /// <summary>
      /// Returns whether the type is one of the listed built-in types, setting _isTextual only in
      /// that case. Strings and objects are textual; the numeric, boolean, character, Color and
      /// Thickness types aren't.
      /// </summary>
      bool ProcessPrimitiveType(string type)
      {
         switch (type)
         {
            case "System.String" :
            case "System.Object" :
               {
                  _isTextual = true;
                  return true;
               }
            case "System.Double" :
            case "System.UInt32" :
            case "System.Float" :
            case "System.Int32" :
            case "System.Int64" :
            case "System.Boolean" :
            case "System.Byte" :
            case "System.Char" :
            case "System.Windows.Media.Color" :
            case "System.Windows.Thickness" :
               {
                  _isTextual = false;
                  return true;
               }

            default :
               {
                  return false;
               }
         }
      }

      /// <summary>
      /// Returns null when the assembly, the type or a property declared directly on it is missing.
      /// A null result makes InitializeRequest fall back to the name-based rule.
      /// </summary>
      string GetPropertyType(AssemblyNameReference assembly, string type, string propertyName)
      {
         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assembly);
         if (null == asmDef)
         {
            return null;
         }
         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return null;
         }

         foreach (PropertyDefinition def in typeDef.Properties)
         {
            if (def.Name == propertyName)
            {
               return def.PropertyType.FullName;
            }
         }

         return null;
      }

      /// <summary>
      /// Walks up from the given type to the first level that declares the CLR property, leaving
      /// the ref arguments on that type and assembly. A level without it, but with a public static
      /// "&lt;name&gt;Property" field and a public "Get&lt;name&gt;" method, marks the property
      /// attached. Example: "Row" on Grid has RowProperty and GetRow, so isAttached becomes true,
      /// propertyName becomes "RowProperty" and attachedType becomes "System.Int32".
      /// </summary>
      void GetBaseProperty(ref string assemblyName, ref string type, ref string propertyName, ref bool isAttached, ref string attachedType)
      {
         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assemblyName);
         if (null == asmDef)
         {
            return;
         }
         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return;
         }

         foreach (PropertyDefinition prop in typeDef.Properties)
         {
            if (prop.Name == propertyName)
            {
               return;
            }
         }

         // property nothing
         string attachedPropertyName = propertyName + "Property";
         string getterMethodName = "Get" + propertyName;
         foreach (FieldDefinition field in typeDef.Fields)
         {
            if (field.IsStatic && field.IsPublic && field.Name == attachedPropertyName)
            {
               // Without a matching public Get method the field doesn't count, and the search
               // carries on to the base class.
               isAttached = false;

               // Attached props use Getter, setter, field
               foreach (MethodDefinition method in typeDef.Methods)
               {
                  if (method.IsPublic && method.Name == getterMethodName)
                  {
                     isAttached = true;
                     attachedType = method.ReturnType.FullName;
                     break;
                  }
               }
               if (isAttached)
               {
                  propertyName = attachedPropertyName;
                  return;
               }
            }
         }
         // Recursing moves the ref arguments to the base class, so when nothing matches they end
         // on the last type that could be resolved.
         if (null != typeDef.BaseType && typeDef.BaseType.Name != "System.Object")
         {
            TypeDefinition baseTypeDef = CecilHelper.GetBaseType(typeDef);
            if (null == baseTypeDef)
            {
               return;
            }
            assemblyName = baseTypeDef.Module.Assembly.Name.FullName;
            type = baseTypeDef.FullName;
            GetBaseProperty(ref assemblyName, ref type, ref propertyName, ref isAttached, ref attachedType);
         }
      }

      /// <summary>
      /// Looks only at a property declared directly on the type. It returns null if the assembly,
      /// type, property or attribute is missing.
      /// </summary>
      LocalizabilityAttribute GetLocAttribute(AssemblyNameReference assembly, string type, string propertyName)
      {
         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assembly);
         if (null == asmDef)
         {
            return null;
         }
         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return null;
         }

         PropertyDefinition prop = null;
         for (int i = 0; i < typeDef.Properties.Count; i++)
         {
            if (typeDef.Properties[i].Name == propertyName)
            {
               prop = typeDef.Properties[i];
               break;
            }
         }

         if (null != prop)
         {
            return GetLocAttributeFromProvider(prop);
         }

         return null;
      }

      LocalizabilityAttribute GetLocAttribute(AssemblyNameReference assembly, string type)
      {
         AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assembly);
         if (null == asmDef)
         {
            return null;
         }
         TypeDefinition typeDef = asmDef.MainModule.GetType(type);
         if (null == typeDef)
         {
            return null;
         }

         return GetLocAttributeFromProvider(typeDef);
      }

      /// <summary>
      /// Only the first LocalizabilityAttribute is read. Its first constructor argument is
      /// converted through int to the category, and other arguments are ignored.
      /// </summary>
      LocalizabilityAttribute GetLocAttributeFromProvider(ICustomAttributeProvider customAttributes)
      {
         try
         {
            if (customAttributes.CustomAttributes.Count > 0)
            {
               foreach (CustomAttribute customAttribute in customAttributes.CustomAttributes)
               {
                  MethodReference ctorInfo = customAttribute.Constructor;
                  if (ctorInfo.DeclaringType.FullName != "System.Windows.LocalizabilityAttribute")
                  {
                     continue;
                  }

                  LocalizationCategory arg = (LocalizationCategory)(int)DotNetHelper.GetCustomAttributeConstructorArgumentsValue(customAttribute, 0);
                  LocalizabilityAttribute attr = new LocalizabilityAttribute(arg);
                  return attr;
               }
            }
         }
         catch (System.Exception e)
         {
            // A failure is logged and reported as a warning only when its message differs from the
            // previous one. The method then returns null as if no attribute existed.
            if (!LastError.Equals(e.Message))
            {
               DotNetLog.Check("TODO### DotNetHelper.GetCustomAttributeConstructorArgumentsValue() fix for 6.0: " + e.Message);
               DotNetHelper.AppToolsWriteWarning(e.Message);
               LastError = e.Message;
            }
         }

         return null;
      }

      public bool IsLocalizable
      {
         get
         {
            return _isLocalizable;
         }
      }

      public bool IsTextual
      {
         get
         {
            return _isTextual;
         }
      }
   }
}
