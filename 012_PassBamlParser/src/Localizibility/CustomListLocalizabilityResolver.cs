/*
 * Lets user-supplied include and exclude lists override localizability for specific properties.
 * InitializeRequest looks up the property's fully qualified name, then the wildcard form *.Name.
 * HasEntry tells the caller whether either form was listed, and IsLocalizable gives the list's
 * verdict. IsTextual is always false, so textuality has to come from another resolver.
 */
using System.Collections;
using System.Text;

namespace Pass.BamlParser.Localizibility
{
    class CustomListLocalizabilityResolver : ILocalizabilityResolver
    {
        private bool _isLocalizable = false;
        private bool _hasEntry = false;
        private Hashtable _includeList;
        private Hashtable _excludeList;

        #region Constructors
        public CustomListLocalizabilityResolver(Hashtable includeList, Hashtable excludeList)
        {
            // Only the keys of the two tables are used.
            _includeList = includeList;
            _excludeList = excludeList;
        }
        #endregion

        #region ILocalizabilityResolver Members
        public void InitializeRequest(Element parent, Property property)
        {
            // Without a declaration _hasEntry stays false.
            _hasEntry = false;
            _isLocalizable = false;
            if (property.PropertyDeclaration == null)
            {
                return;
            }

            string property_name = property.PropertyDeclaration.Name;
            // If the name cannot be qualified, no list is consulted, not even the wildcard form.
            string full_name = AstTools.CreateFullQualifiedName(property);
            if (full_name == null)
            {
                return;
            }

            // 1. we check the unmodified full name
            _hasEntry = CheckIsInList(full_name);
            if (_hasEntry)
            {
                return;
            }

            // 2. we check the unmodified property name
            StringBuilder sb = new StringBuilder();
            // E.g. a Text property not listed under its full name is looked up as *.Text, which
            // matches that property name on any type.
            sb.Append("*.");
            sb.Append(property_name);
            property_name = sb.ToString();

            _hasEntry = CheckIsInList(property_name);
        }

        /// <summary>
        /// Check the class is localizable.
        /// </summary>
        /// <param name="name">Target class long name</param>
        /// <returns>True if the class is target.</returns>
        private bool CheckIsInList(string name)
        {
            // The include list wins when a name is in both lists.
            if (_includeList.ContainsKey(name))
            {
                _isLocalizable = true;
                return true;
            }

            if (_excludeList.ContainsKey(name))
            {
                _isLocalizable = false;
                return true;
            }

            return false;
        }
       

        public bool IsLocalizable
        {
            get { return _isLocalizable; }
        }

        public bool IsTextual
        {
            get { return false; }
        }

        public bool HasEntry
        {
            get {  return _hasEntry;  }
        }

        #endregion
    }
}
