using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Implements IInheritanceService and remembers the first attribute handed out for each
    /// component.
    /// </summary>
    internal class DotNetInheritanceServiceImpl : IInheritanceService, IDotNetInheritanceService
    {
        private Dictionary<IComponent, InheritanceAttribute> _inheritanceInfos;

        /// <summary>
        /// Starts with BaseClassHandling, so components count as Inherited until SetModifiableFlag
        /// changes it.
        /// </summary>
        private ModifiableFlags _modifiableFlags = ModifiableFlags.BaseClassHandling;

        public DotNetInheritanceServiceImpl()
        {
            _inheritanceInfos = new Dictionary<IComponent, InheritanceAttribute>();
        }

        public void SetModifiableFlag(int modifiable)
        {
            // The int is cast straight to the flags, so unknown bits are kept.
            _modifiableFlags = (ModifiableFlags)modifiable;
        }

        /// <summary>
        /// Returns the cached attribute once GetInheritanceAttribute has run for the component.
        /// Otherwise exact QUAROVIOForm and UserControl count as Default and everything else as
        /// InheritedReadOnly, and nothing is cached.
        /// </summary>
        public InheritanceAttribute PGetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute attr = null;

            if (_inheritanceInfos.TryGetValue(component, out attr))
            {
                return attr;
            }

            var type = component.GetType();

            if (type == typeof(QUAROVIOForm) || type == typeof(UserControl))
            {
                return InheritanceAttribute.Default;
            }
            else
            {
                return InheritanceAttribute.InheritedReadOnly;
            }
        }

        /// <summary>
        /// Adds inherited components of the specified component to the container.
        /// </summary>
        /// <param name="component">The component that has inherited components. </param>
        /// <param name="container">The container to which the inherited components are to be added. </param>
        public void AddInheritedComponents(IComponent component, IContainer container)
        {
        }

        /// <summary>
        /// Gets the inheritance attribute of the specified component.
        /// </summary>
        /// <param name="component">The component with the inheritance attribute. </param>
        /// <returns>An <see cref="T:System.ComponentModel.InheritanceAttribute"></see> describing the inheritance attribute of the specified component.</returns>
        public InheritanceAttribute GetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute attr = null;

            // BaseClassHandling with PrivateDeclaration gives InheritedReadOnly, BaseClassHandling
            // alone gives Inherited, and without it the result is NotInherited.
            if ((_modifiableFlags & ModifiableFlags.BaseClassHandling) != 0)
            {
                if ((_modifiableFlags & ModifiableFlags.PrivateDeclaration) != 0)
                {
                    attr = InheritanceAttribute.InheritedReadOnly;
                }
                else
                {
                    attr = InheritanceAttribute.Inherited;
                }
            }
            else
            {
                attr = InheritanceAttribute.NotInherited;
            }

            // Only the first attribute per component is stored. Later calls with other flags
            // return the new value but leave the cache unchanged.
            if (!_inheritanceInfos.ContainsKey(component))
            {
                _inheritanceInfos.Add(component, attr);
            }

            return attr;
        }
    }
}
