/*
 * Supplies designer inheritance attributes driven by one mode flag that SetModifiableFlag changes.
 * GetInheritanceAttribute works out an attribute from the current flags and caches it for each
 * component on that component's first query. PGetInheritanceAttribute reads only that cache and
 * falls back to a type check. Call order matters: the flags in force when a component is first
 * queried decide the cached value that PGetInheritanceAttribute later returns.
 */
using DnDotNet.WFControlModel;
using DotNetCoreSupport.Common.Editor;
using ModifiableFlags = DnDotNet.WFControlModel.ModifiableFlags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace TelneRo.Editor.WFEditor
{
	class InheritanceServiceImpl : IInheritanceService
    {
        /// <summary>
        /// Written only by GetInheritanceAttribute and read by PGetInheritanceAttribute, keyed by
        /// component instance.
        /// </summary>
        Dictionary<IComponent, InheritanceAttribute> _inheritanceInfos;
        /// <summary>
        /// Starts as Inherited without ReadOnlyForm, so GetInheritanceAttribute yields Inherited
        /// until SetModifiableFlag changes the flags.
        /// </summary>
        ModifiableFlags _modifiableFlags = ModifiableFlags.Inherited;

        public InheritanceServiceImpl()
        {
            _inheritanceInfos = new Dictionary<IComponent, InheritanceAttribute>();
        }

        public void SetModifiableFlag(ModifiableFlags modifiableFlags)
        {
            _modifiableFlags = modifiableFlags;
        }

        /// <summary>
        /// Unlike GetInheritanceAttribute, this never records anything; a component not yet cached
        /// counts as editable only if its exact type is QUAROVIOForm or UserControl, and any other type,
        /// subclasses included, comes back InheritedReadOnly.
        /// </summary>
        public InheritanceAttribute PGetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute pInheritanceAttribute = null;
            if (_inheritanceInfos.TryGetValue(component, out pInheritanceAttribute))
            {
                return pInheritanceAttribute;
            }

            Type componentType = component.GetType();
            if (componentType == typeof(QUAROVIOForm) || componentType == typeof(System.Windows.Forms.UserControl))
            {
                return InheritanceAttribute.Default;
            }

            return InheritanceAttribute.InheritedReadOnly;
        }

        public void AddInheritedComponents(IComponent component, IContainer container)
        {
        }

        public InheritanceAttribute GetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute inheritanceAttribute = null;
            // Inherited|ReadOnlyForm gives InheritedReadOnly and Inherited alone gives Inherited.
            // Without Inherited, ReadOnlyForm is ignored and the result is NotInherited.
            if ((_modifiableFlags & ModifiableFlags.Inherited) != 0)
            {
                if ((_modifiableFlags & ModifiableFlags.ReadOnlyForm) != 0)
                {
                    inheritanceAttribute = InheritanceAttribute.InheritedReadOnly;
                }
                else
                {
                    inheritanceAttribute = InheritanceAttribute.Inherited;
                }
            }
            else
            {
                inheritanceAttribute = InheritanceAttribute.NotInherited;
            }

            // The first result stays cached. A later call under different flags returns the new
            // attribute but leaves the stored one unchanged.
            if (!_inheritanceInfos.ContainsKey(component))
            {
                _inheritanceInfos.Add(component, inheritanceAttribute);
            }
            return inheritanceAttribute;
        }
    }
}
