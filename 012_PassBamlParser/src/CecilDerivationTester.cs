/*
 * Classifies a parsed BAML element by the WPF base class its type inherits from, reading type
 * metadata through Mono.Cecil instead of loading the assemblies. DerivesFrom climbs the
 * inheritance chain one level per recursive call, resolving each base type's assembly with the
 * injected resolver. GetElementRootType asks it about a fixed list of base classes in turn and
 * returns the first match.
 */
using Mono.Cecil;

namespace Pass.BamlParser
{
    /// <summary>
    /// ElementRoot type
    /// </summary>
    public enum ElementRootType
    {
        Unknown,
        Window,
        StackPanel,
        Page,
        UserControl,
        Visual
    }
}

namespace Pass.BamlParser.Localizibility
{
    class CecilDerivationTester
    {
        private IAssemblyResolver _resolver;

        public CecilDerivationTester(IAssemblyResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// DerivesFrom
        /// </summary>
        public bool DerivesFrom(string assembly, string type, string baseType)
        {
            // Ends the climb at the root of the hierarchy; a null type name also counts as not
            // derived.
            if(type == null || type == "System.Object")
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

            // Only the direct base is compared here, by exact full name such as
            // System.Windows.Window; on a miss the base is resolved and the same test repeats one
            // level up.
            if (td.BaseType.FullName == baseType)
            {
                return true;
            }

            TypeDefinition derive = CecilHelper.GetBaseType(td, _resolver);
            if (derive == null)
            {
                return false;
            }

            // Recurses with the base type's own assembly name, because a base class can live in a
            // different assembly than the derived type.
            return DerivesFrom(derive.Module.Assembly.Name.FullName, derive.FullName, baseType);
        }

        /// <summary>
        /// Get element Root Type
        /// </summary>
        public ElementRootType GetElementRootType(Element element)
        {
            try
            {
                string assembly = element.TypeDeclaration.Assembly;
                string type = AstTools.CreateFullQualifiedName(element);

                // The order settles overlapping cases: Window, UserControl, StackPanel and Page
                // all derive from Visual in WPF, so Visual is tested last as the catch-all.
                if (DerivesFrom(assembly, type, "System.Windows.Window"))
                {
                    return ElementRootType.Window;
                }
                if (DerivesFrom(assembly, type, "System.Windows.Controls.UserControl"))
                {
                    return ElementRootType.UserControl;
                }
                if (DerivesFrom(assembly, type, "System.Windows.Controls.StackPanel"))
                {
                    return ElementRootType.StackPanel;
                }
                if (DerivesFrom(assembly, type, "System.Windows.Controls.Page"))
                {
                    return ElementRootType.Page;
                }
                if (DerivesFrom(assembly, type, "System.Windows.Media.Visual"))
                {
                    return ElementRootType.Visual;
                }
            }
            catch { }
            // Reached on no match and also when any exception is thrown while resolving or reading
            // metadata.
            return ElementRootType.Unknown;
        }
    }
}
