using System.Collections;

using DotNetCoreSupport.Common;

using ReflectionHelper.Assembly;

namespace DnDotNet.Parser.WPFParser.Localizibility
{
    /// <summary>
    /// This is the canonical localizability resolver class that is actually exposed
    /// to the outside world.  It gets initialized with an assembly based resolver.
    /// First, properties and types that can never be localized are filtered out.
    /// Second, the custom include and exclude lists are checked; if they hold an
    /// entry for the property, it decides.  Otherwise the assembly based resolver
    /// decides whether the property is localizable.
    /// </summary>
    internal class LocalizabilityResolver : ILocalizabilityResolverEx
    {
        #region Data

        DotNetCoreSupport.Common.ILocalizabilityResolver _cecilResolver;
        DotNetCoreSupport.Common.ILocalizabilityResolver _ignoreDefaultResolver;
        CustomListLocalizabilityResolver _customListResolver;
        private CecilDerivationTester DerivationTester;

        #endregion   // Data

        #region Constructor and Destructor

        public LocalizabilityResolver( DotNetCoreSupport.Common.ILocalizabilityResolver cecilResolver, Hashtable includeList, Hashtable excludeList )
        {
            _ignoreDefaultResolver = new FlatIgnorePropertyResolver();

            _cecilResolver = cecilResolver;

            _customListResolver = new CustomListLocalizabilityResolver( includeList, excludeList );

            DerivationTester = new CecilDerivationTester();


        }

        #endregion   // Constructor and Destructor

        #region ILocalizabilityResolver Implementation

        /// <summary>
        /// The ignore list always wins. When it rejects a property, IsTextual keeps its value from
        /// the previous request.
        /// </summary>
        public void InitializeRequest( IBamlElement parent, IBamlProperty property )
        {
            _ignoreDefaultResolver.InitializeRequest( parent, property );
            if ( ! _ignoreDefaultResolver.IsLocalizable )
            {
                IsLocalizable = false;
                return;
            }

            _customListResolver.InitializeRequest( parent, property );
            // The assembly resolver is always initialized, because IsTextual comes from it even
            // when the custom list decides.
            _cecilResolver.InitializeRequest( parent, property );

            if ( _customListResolver.HasEntry )
                IsLocalizable = _customListResolver.IsLocalizable;
            else
                IsLocalizable = _cecilResolver.IsLocalizable;

            IsTextual = _cecilResolver.IsTextual;

        }

        #endregion   // ILocalizabilityResolver Implementation
        #region ILocalizabilityResolverEx Implementation

        public bool IsLocalizable { get; private set; }

        public bool IsTextual { get; private set; }

        public bool DerivesFrom(IAssemblyNameReference assembly, string type, string baseType)
        {
            return DerivationTester.DerivesFrom(assembly, type, baseType);
        }

        public ElementRootType GetElementRootType(IBamlElement rootElement)
        {
            return DerivationTester.GetElementRootType(rootElement);
        }

        #endregion ILocalizabilityResolverEx Implementation
    }
}
