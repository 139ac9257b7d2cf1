/*
 * Static helpers that turn BAML type and property declarations into runtime types, PropertyInfo
 * and DependencyProperty objects, and that inspect WPF elements. Type lookup goes through
 * BamlHelper.ResolveType using the assembly full name and the type full name, and the property and
 * dependency property lookups build on it. The static constructor compiles one delegate around
 * DependencyProperty's non-public static FromName, and every dependency property lookup uses it.
 * Other helpers find a type's content property, add an element to a parent through it, test for
 * attached properties, copy render transforms up the visual tree and map ElementRootType to WPF
 * types.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Markup;
using System.Windows.Media;
using Pass.BamlParser;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    // RuntimeHelper - reflection helpers to resolve types, dependency properties
    // and content properties from BAML declarations
    internal class RuntimeHelper
    {
        private delegate DependencyProperty GetDpHandler(string name, Type type);
        private static GetDpHandler _getDp;

        static RuntimeHelper()
        {
            // FromName is not public, so it is found with NonPublic binding; if it is absent, info
            // is null, building the method throws, and the type initializer fails for every later
            // use of this class.
            var info = typeof(DependencyProperty).GetMethod("FromName", BindingFlags.NonPublic | BindingFlags.Static);

            // The trailing true skips JIT visibility checks, which lets the emitted code call the
            // non-public method.
            var dm = new DynamicMethod("GetDpDM", typeof(DependencyProperty), new Type[] { typeof(string), typeof(Type) }, true);
            var il = dm.GetILGenerator();

            il.Emit(OpCodes.Ldarg_0); //Load the first argument, which is the string
            il.Emit(OpCodes.Ldarg_1); //Load the second argument, which is the specified Type
            //Call the method
            il.EmitCall(OpCodes.Call, info, null);
            il.Emit(OpCodes.Ret); //return whatever the method call returned (a DependencyProperty)

            _getDp = (GetDpHandler)dm.CreateDelegate(typeof(GetDpHandler));
        }

        /// <summary>
        /// Dynamically invokes a method to get the dependency property for a specific type.
        /// </summary>
        private static DependencyProperty GetDp(Type type, string name)
        {
            try
            {
                // The delegate takes the name first and the type second, in the order FromName
                // expects, while this method takes the type first; any exception is swallowed and
                // null is returned instead.
                return _getDp(name, type);
            }
            catch { }
            return null;
        }

        public static DependencyProperty GetDp(PropertyDeclaration declaration)
        {
            // A null declaration, a missing declaring type or a type that cannot be resolved each
            // give null rather than an exception.
            if (declaration == null || declaration.DeclaringType == null)
                return null;

            Type t = GetTypeFromTypeDeclaration(declaration.DeclaringType);
            if (t == null)
                return null;

            return GetDp(t, declaration.Name);
        }

        public static Type GetTypeFromTypeDeclaration(TypeDeclaration declaration)
        {
            if (declaration == null || declaration.Assembly == null)
                return null;

            // A declaration without an assembly has already returned null, so the assembly full
            // name used with the type's full name is always present here.
            string assemblyName = declaration.Assembly.FullName;
            string TypeName = declaration.GetFullName();
            Type valueType = BamlHelper.ResolveType(assemblyName, TypeName).Type;
            return valueType;
        }

        public static PropertyInfo GetPropertyByDeclaration(PropertyDeclaration pd)
        {
            Type t = GetTypeFromTypeDeclaration(pd.DeclaringType);
            if (t == null)
                return null;

            PropertyInfo pInfo = t.GetProperty(pd.Name);

            // A missing property is logged with its name, type and assembly, and null is still
            // returned, so callers must handle null.
            if (pInfo == null)
            {
                string fn = pd.DeclaringType.GetFullName();
                DotNetCoreSupport.Common.DotNetLog.Info(string.Format("Could not get the property: {0} {1} Assembly Name: {2}", pd.Name, fn, pd.DeclaringType.Assembly.FullName),"");
            }

            return pInfo;
        }
  
        public static PropertyInfo GetContentProperty(object instance)
        {
            return GetContentProperty(instance.GetType());
        }

        public static PropertyInfo GetContentProperty(Type t)
        {
            // Dealing with types from .NET can make get messed up with reflectionOnly assemblies.
            if (t.Assembly.ReflectionOnly)
                t = Type.GetType(t.FullName + ", " + t.Assembly.FullName);

            // Inherited attributes count, so a subclass without its own ContentProperty uses its
            // base class's; only the first attribute found is used.
            object[] attributes = t.GetCustomAttributes(typeof(ContentPropertyAttribute), true);
            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }

            ContentPropertyAttribute attrib = attributes[0] as ContentPropertyAttribute;
            if (attrib.Name == null)
                return null;

            PropertyInfo info = t.GetProperty(attrib.Name);
            return info;
        }

        public static void AddToParentContent(object parent, object element)
        {
            // A parent with no content property is skipped silently, and the element is then not
            // added anywhere.
            PropertyInfo info = GetContentProperty(parent);
            if (info == null)
                return;

            RuntimeProperty prop = new RuntimeProperty(info, parent);
            prop.SetValue(element, -1);
        }

        public static bool IsAttachedProperty(DependencyProperty dp)
        {
            // Known common attached properties return true at once, before the naming check below.
            if(WpfElements.IsCommonAttachedProperty(dp))
            {
                return true;
            }

            //filthy hack to determine whether property could be an attached property
            string name = dp.Name;
            // Example: a property named Row whose owner has public static GetRow and SetRow counts
            // as attached; a property lacking either method returns false.
            if (dp.OwnerType.GetMethod("Get" + name, BindingFlags.Static | BindingFlags.Public) != null &&
                   dp.OwnerType.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public) != null)
            {
                return true;
            }
            return false;
        }
        public static void CloneTransformations(UIElement transformed, UIElement toTransform)
        {
            // The group starts with a clone of the element's own RenderTransform, then adds each
            // UIElement ancestor's, innermost first. An ancestor's TransformGroup is flattened
            // into its children, and every transform is cloned, so toTransform shares no transform
            // objects with the source tree.
            TransformGroup matrix = new TransformGroup();

            if (transformed.RenderTransform != null)
                matrix.Children.Add(transformed.RenderTransform.Clone());

            DependencyObject parent = transformed;

            // The loop ends at the visual root, where GetParent returns null; ancestors that are
            // not UIElements add nothing.
            while ((parent = VisualTreeHelper.GetParent(parent)) != null)
            {
                if (parent is UIElement)
                {
                    UIElement elm = parent as UIElement;
                    if (elm.RenderTransform != null)
                    {
                        if (elm.RenderTransform is TransformGroup)
                        {
                            foreach (Transform t in (elm.RenderTransform as TransformGroup).Children)
                            {
                                matrix.Children.Add(t.Clone());
                            }
                        }
                        else
                        {
                            matrix.Children.Add(elm.RenderTransform.Clone());
                        }
                    }
                }
            }
            toTransform.RenderTransform = matrix;
        }
        public static Type GetElementRootTypeClrType(ElementRootType rootType)
        {
            // Any ElementRootType value not listed here gives null.
            switch (rootType)
            {
                case ElementRootType.StackPanel:
                    return typeof(System.Windows.Controls.StackPanel);
                case ElementRootType.UserControl:
                    return typeof(System.Windows.Controls.UserControl);
                case ElementRootType.Window:
                    return typeof(System.Windows.Window);
                case ElementRootType.Page:
                    return typeof(System.Windows.Controls.Page);
                case ElementRootType.Visual:
                    return typeof(System.Windows.Media.Visual);
            }
            return null;
        }
    }
};
