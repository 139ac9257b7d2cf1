/*
 * Combines three resolvers into one decision. The built-in ignore list runs first and can veto a
 * property outright. Otherwise the custom include and exclude lists decide localizability when
 * they list the property, and the Cecil metadata resolver decides when they do not; textuality
 * comes from the Cecil resolver.
 */
using System.Collections;

namespace Pass.BamlParser.Localizibility
{
    class LocalizabilityResolver : ILocalizabilityResolver
    {
        private bool _isLocalizable = false;
        private bool _isTextual = false;
        private ILocalizabilityResolver _cecilResolver;
        private ILocalizabilityResolver _ignoreDefaultResolver;
        private CustomListLocalizabilityResolver _customListResolver;

        public LocalizabilityResolver(string filename, CecilAssemblyResolver cecilAssemblyResolver, Hashtable includeList, Hashtable excludeList)
        {
            _ignoreDefaultResolver = new FlatIgnorePropertyResolver();
            _cecilResolver = new CecilLocalizabilityResolver(filename, cecilAssemblyResolver);
            _customListResolver = new CustomListLocalizabilityResolver(includeList, excludeList);
        }

        public void InitializeRequest(Element parent, Property property)
        {
            _ignoreDefaultResolver.InitializeRequest(parent, property);
            if (!_ignoreDefaultResolver.IsLocalizable)
            {
                // On a veto the other two resolvers are not called and only _isLocalizable is
                // assigned.
                _isLocalizable = false;
                return;
            }

            _customListResolver.InitializeRequest(parent, property);
            // Both run even when the list has an entry, because IsTextual is still taken from the
            // Cecil result.
            _cecilResolver.InitializeRequest(parent, property);

            if (_customListResolver.HasEntry)
            {
                _isLocalizable = _customListResolver.IsLocalizable;
            }
            else
            {
                _isLocalizable = _cecilResolver.IsLocalizable;
            }
            _isTextual = _cecilResolver.IsTextual;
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
