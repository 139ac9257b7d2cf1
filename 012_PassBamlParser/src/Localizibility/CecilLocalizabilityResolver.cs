/*
 * Decides whether a BAML property value is localizable and whether it is text, by inspecting WPF
 * type metadata with Mono.Cecil through the injected assembly resolver. InitializeRequest sets the
 * two flags that IsLocalizable and IsTextual report, so it has to run for each property before
 * they are read. Content values are judged by the element's type and its ContentProperty
 * attribute. Other properties go through event detection, Setter redirection, a search for the
 * declaring or attached property up the base chain, LocalizabilityAttribute checks on class and
 * property, and a test of the property type.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Mono.Cecil;
using Pass.AddIn.Core;

using DnDotNet.ReflectionHelper;
using PassLib.PassException;

namespace Pass.BamlParser.Localizibility
{
    /// <summary>
    /// Localizability resolver using Cecil
    /// </summary>
    class CecilLocalizabilityResolver : ILocalizabilityResolver
    {
        /// <summary>
        /// Property types whose values are never localized; only the keys are used.
        /// </summary>
        private static Dictionary<string, object> _properyTypesToIgnore;
        /// <summary>
        /// Results of the last InitializeRequest call, exposed through IsLocalizable and IsTextual.
        /// </summary>
        private bool _isLocalizable = false;
        private bool _isTextual = false;
        private IAssemblyResolver _resolver;
        /// <summary>
        /// Message of the last logged attribute-reading error, so a repeated failure is logged only
        /// once in a row.
        /// </summary>
        string LastError = "";


        static CecilLocalizabilityResolver()
        {
            _properyTypesToIgnore = new Dictionary<string, object>();
            _properyTypesToIgnore.Add("System.Windows.DependencyProperty", null);
            _properyTypesToIgnore.Add("System.Windows.DependencyObject", null);
            _properyTypesToIgnore.Add("System.Windows.RoutedEvent", null);
            _properyTypesToIgnore.Add("System.Type", null);
        }

        public CecilLocalizabilityResolver(string filename, IAssemblyResolver cecilResolver)
        {
            _resolver = cecilResolver;
        }


        #region ILocalizabilityResolver Members
        public void InitializeRequest(Element parent, Property property)
        {
            // Starts from the element's own assembly and type; for non-content properties they are
            // replaced further down by the property's declaring type.
            string assembly = parent.TypeDeclaration.Assembly;
            string type = AstTools.CreateFullQualifiedName(parent);

            string propertyName = null;
            LocalizabilityAttribute la = null;

            // the proeprty is a literal content
            if (property.PropertyType == PropertyType.Content)
            {
                // Content is always localizable; ProcessPrimitiveType settles textuality for
                // String, Object and a list of numeric and WPF value types, and otherwise the
                // element's ContentProperty decides.
                _isLocalizable = true;
                if (ProcessPrimitiveType(type))
                {
                    return;
                }

                _isTextual = HasTextualContentProperty(assembly, type);
                return;
            }

            // the property is an event
            if (property.PropertyDeclaration != null && IsEvent(assembly, type, property.PropertyDeclaration.Name))
            { 
                // Event handler names are never translated.
                _isLocalizable = _isTextual = false;
                return;
            }

            // redirect to a dependend property
            property = RedirectToDependendProperty(parent, property);

            // value is a dependend property or simple CLR propety 
            if (property.PropertyDeclaration == null || property.PropertyDeclaration.DeclaringType == null)
            {
                // Unknown declaration: treated as neither localizable nor textual.
                _isLocalizable = _isTextual = false;
                return;
            }

            // From here the subject is the type that declares the property, not the element the
            // property appears on.
            assembly = property.PropertyDeclaration.DeclaringType.Assembly;
            type = property.PropertyDeclaration.DeclaringType.Namespace + "." + property.PropertyDeclaration.DeclaringType.Name;
            propertyName = property.PropertyDeclaration.Name;

            bool isAttachedProperty = false;
            string attachedType = null;

            // May move assembly and type to a base class and, for an attached property, rename the
            // property to its ...Property field name; the attached flag is stored on the Property.
            GetBaseProperty(ref assembly, ref type, ref propertyName, ref isAttachedProperty, ref attachedType);
            property.IsAttachedProperty = isAttachedProperty;

            //check class loc attribute
            la = GetLocAttribute(assembly, type);
            // A class marked NeverLocalize excludes all of its properties before any type test;
            // _isTextual is not assigned on this path.
            if (la != null && la.Category == LocalizationCategory.NeverLocalize)
            {
                _isLocalizable = false;
                return;
            }

            // An attached property has no CLR property, so its type is the return type of the
            // static Get accessor found by GetBaseProperty.
            string propertyType = isAttachedProperty ? attachedType : GetPropertyType(assembly, type, propertyName);
            if (propertyType != null)
            {
                if(_properyTypesToIgnore.ContainsKey(propertyType))
                { 
                    _isLocalizable = false;
                    return;
                }
            }

            // Without a NeverLocalize attribute on the property the value counts as localizable;
            // the Uri case below can still override this.
            la = GetLocAttribute(assembly, type, propertyName);
            if (la != null && la.Category == LocalizationCategory.NeverLocalize)
            {
                _isLocalizable = false;
            }
            else
            {
                _isLocalizable = true;
            }

            // no dependency property returned so we use a "dumb" guess
            if (propertyType == null)
            {
                // Name-based guess when the type is unknown, e.g. HeaderText counts as text while
                // Width does not.
                _isTextual = (propertyName.EndsWith("Label")
                    || propertyName.EndsWith("Text")
                    || propertyName.EndsWith("Caption"));
            }
            else
            {
                // String and Object values count as text; any other known type does not.
                _isTextual = (propertyType == "System.String" || propertyType == "System.Object");
                // Uri values are extracted only for NavigateUri and only when the project setting
                // for BAML hyperlinks is on; every other Uri property ends neither localizable nor
                // textual, overriding the attribute result above.
                if (propertyType == "System.Uri")
                {
                    bool isHandleHyperlink = propertyName == "NavigateUri" &&
                        GlobalParseData.Singleton().ProjectSettings.IsExtractBAMLHyperlinks;
                    _isLocalizable = _isTextual = isHandleHyperlink;
                }
            }
        }

        private bool IsEvent(string assembly, string type, string property)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if (ad == null)
            {
                return false;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if (td == null)
            {
                return false;
            }

            // Only events declared on this type are checked, not inherited ones.
            foreach (EventDefinition ed in td.Events)
            {
                if (ed.Name == property)
                {
                    return true;
                }
            }

            return false;
        }

        private Property RedirectToDependendProperty(Element element, Property property)
        {
            // A Setter's Value takes its meaning from the Setter's Property attribute, so a new
            // Property is built with that declaration while keeping the original value and
            // converter. If that attribute's value is not a PropertyDeclaration, the result has no
            // declaration and the caller treats it as unknown; with no Property attribute the
            // Value is returned unchanged.
            if (element.TypeDeclaration != null && element.TypeDeclaration.Name == "Setter" &&
                property.PropertyDeclaration.Name == "Value")
            {
                foreach (Property p in element.Properties)
                {
                    if (p.PropertyDeclaration != null && p.PropertyDeclaration.Name == "Property")
                    {
                        PropertyDeclaration pd = p.Value as PropertyDeclaration;
                        Property result = new Property(PropertyType.Value);
                        result.PropertyDeclaration = pd;
                        result.ConverterType = property.ConverterType;
                        result.Value = property.Value;
                        return result;
                    }
                }
            }
            return property;
        }

        private bool HasTextualContentProperty(string assembly, string type)
        {
            // Ends the recursion at the root types.
            if(type == "System.Object" || type == "System.ValueType")
            {
                return false;
            }

            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if (ad == null)
            {
                return false;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if (td == null)
            {
                return false;
            }

            string contentProperty = null;
            // Takes the first constructor argument of the first ContentPropertyAttribute as the
            // name of the content property.
            foreach (CustomAttribute custom in td.CustomAttributes)
            {
                if (custom.Constructor.DeclaringType.FullName == "System.Windows.Markup.ContentPropertyAttribute")
                {
                    contentProperty = custom.ConstructorArguments[0].Value.ToString();
                    break;
                }
            }

            // No attribute on this type, so the search repeats on the base type.
            if (contentProperty == null)
            {
                TypeDefinition derive = CecilHelper.GetBaseType(td, _resolver);
                if (derive == null)
                {
                    return false;
                }

                return HasTextualContentProperty(derive.Module.Assembly.Name.FullName, derive.FullName);
            }

            // The named property has to be declared on this same type; textual here means only
            // that it exists, its type is not checked.
            foreach (PropertyDefinition pd in td.Properties)
            {
                if (pd.Name == contentProperty)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the type was recognized and _isTextual set; false leaves _isTextual
        /// for the caller to decide.
        /// </summary>
        private bool ProcessPrimitiveType(string type)
        {
            switch(type)
            {
                case "System.String":
                case "System.Object":
                {
                    _isTextual = true;
                    return true;
                }
                case "System.Double":
                case "System.Float":
                case "System.Int32":
                case "System.Boolean":
                case "System.Int64":
                case "System.UInt32":
                case "System.Byte":
                case "System.Char":
                case "System.Windows.Media.Color":
                case "System.Windows.Thickness":
                {
                    _isTextual = false;
                    return true;
                }
            }
            return false;
        }

        private string GetPropertyType(string assembly, string type, string propertyName)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if(ad == null)
            {
                return null;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if(td == null)
            {
                return null;
            }

            // Only properties declared on the type itself are searched; null when the name is not
            // found, which sends the caller to the name-based guess.
            foreach(PropertyDefinition pd in td.Properties)
            {
                if(pd.Name == propertyName)
                {
                    return ((PropertyReference)pd).PropertyType.FullName;
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs from the declaring type to where propertyName is defined, rewriting the ref
        /// arguments as it goes. A public static field Name + Property together with a public Get +
        /// Name method marks an attached property: e.g. Row with field RowProperty and method
        /// GetRow yields propertyName RowProperty, isAttached true and attachedType from GetRow's
        /// return type.
        /// </summary>
        private void GetBaseProperty(ref string assembly, ref string type, ref string propertyName, ref bool isAttached, ref string attachedType)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if (ad == null)
            {
                return;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if (td == null)
            {
                return;
            }

            // An ordinary CLR property at this level ends the search, with assembly and type
            // pointing at this level.
            for (int i = 0; i < td.Properties.Count; i++)
            {
                if (td.Properties[i].Name == propertyName)
                {
                    return;
                }
            }

            string dpName = propertyName + "Property";
            string getMethod = "Get" + propertyName;

            foreach (FieldDefinition fd in td.Fields)
            {
                // A matching field without a public Get method does not count as attached; the
                // loop keeps looking and then moves to the base type.
                if (fd.IsStatic && fd.IsPublic && fd.Name == dpName)
                {//propert found. tag it as attached, and if property exists rename it to normalized name
                    isAttached = false;

                    foreach (MethodDefinition md in td.Methods)
                    {
                        if (md.IsPublic && md.Name == getMethod)
                        {
                            isAttached = true;
                            attachedType = md.ReturnType.FullName;
                            break;
                        }
                    }

                    if (isAttached)
                    {
                        propertyName = dpName;
                        return;
                    }
                }
            }

            // we iterate up the base types
            if (td.BaseType != null && td.BaseType.Name != "System.Object")
            {
                TypeDefinition baseTd = CecilHelper.GetBaseType(td, _resolver);
                if (baseTd == null)
                {
                    return;
                }
                // The ref arguments are overwritten before recursing, so the caller sees the last
                // level reached.
                assembly = baseTd.Module.Assembly.Name.FullName;
                type = baseTd.FullName;

                GetBaseProperty(ref assembly, ref type, ref propertyName, ref isAttached, ref attachedType);
            }
        }

        /// <summary>
        /// Looks for LocalizabilityAttribute only on a property declared directly on the type; null
        /// when the property or the attribute is absent.
        /// </summary>
        private LocalizabilityAttribute GetLocAttribute(string assembly, string type, string propertyName)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if (ad == null)
            { 
                return null;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if (td == null)
            {
                return null;
            }

            PropertyDefinition pd = null;

            for (int i = 0; i < td.Properties.Count; i++)
            {
                if (td.Properties[i].Name == propertyName)
                {
                    pd = td.Properties[i];
                    break;
                }
            }

            if (pd != null)
            {
                return GetLocAttributeFromProvider(pd);
            }

            return null;
        }

        private LocalizabilityAttribute GetLocAttribute(string assembly, string type)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if(ad == null)
            { 
                return null;
            }
            TypeDefinition td = ad.MainModule.GetType(type);
            if(td == null)
            {
                return null;
            }
            return GetLocAttributeFromProvider(td);
        }

        private LocalizabilityAttribute GetLocAttributeFromProvider(ICustomAttributeProvider customAttributes)
        {
            try
            {
                if (customAttributes.CustomAttributes.Count == 0)
                {
                    return null;
                }

                foreach (CustomAttribute custom in customAttributes.CustomAttributes)
                {
                    // Rebuilds a WPF LocalizabilityAttribute from the first constructor argument,
                    // the LocalizationCategory stored as an int; only the category is carried
                    // over.
                    if (custom.Constructor.DeclaringType.FullName == "System.Windows.LocalizabilityAttribute")
                    {
                        return new LocalizabilityAttribute((LocalizationCategory)(int)custom.ConstructorArguments[0].Value);
                    }
                }
            }
            catch (Exception e)
            {
                // Reading errors are logged once per distinct message and give null, which callers
                // treat as no attribute.
                if (!LastError.Equals(e.Message))
                {
                    GlobalParseData.Singleton().AppTools.WriteLog(e.Message, ATLogType.error);
                    LastError = e.Message;
                }
            }
            return null;
        }

        private PropertyDefinition FindProperty(string assembly, string type, string propertyName)
        {
            AssemblyDefinition ad = _resolver.Resolve(assembly);
            if(ad == null)
            {
                return null;
            }
            TypeDefinition td = ad.MainModule.GetType(type);

            for (int i = 0; i < td.Properties.Count; i++)
            {
                if (td.Properties[i].Name == propertyName)
                {
                    return td.Properties[i];
                }
            }

            return null;
        }

        public bool IsLocalizable
        {
            get { return _isLocalizable;  }
        }

        public bool IsTextual
        {
            get { return _isTextual; }
        }
        #endregion
    }
}
