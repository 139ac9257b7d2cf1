using System;
using System.Collections;
using System.Collections.Generic;

using DotNetCoreSupport.Common;

namespace DnDotNet.Parser.WPFParser.Localizibility
{
    /// <summary>
    /// This class checks properties against the custom include and exclude
    /// lists to provide additional localizability information beyond what can 
    /// be found intrinsically in the assembly that is to be parsed.
    /// </summary>
    internal class CustomListLocalizabilityResolver : ILocalizabilityResolver
    {
        #region Data

        /// <summary>
        /// These fields hold the result of the last InitializeRequest, so each request overwrites
        /// the one before it.
        /// </summary>
        private bool _isLocalizable      = false;
        private bool _hasEntry           = false;
        private Hashtable _includeList;
        private Hashtable _excludeList;

        #endregion   // Data

        #region Constructor and Destructor

        public CustomListLocalizabilityResolver( Hashtable includeList, Hashtable excludeList )
        {
            _includeList = includeList;
            _excludeList = excludeList;
        }

        #endregion   // Constructor and Destructor

        #region ILocalizabilityResolver Implementation

        /// <summary>
        /// Clears HasEntry and IsLocalizable first, so a request where either name is null
        /// reports no entry.
        /// </summary>
        public void InitializeRequest( IBamlElement parent, IBamlProperty property )
        {
            _hasEntry = false;
            _isLocalizable = false;

            string propName = property.PropertyDeclarationName;
            string fullName = property.CreateFullQualifiedName();

            if ( propName == null || fullName == null )
                return;

            // First look for an entry by the expected rules.

            // 1.  ClassName.AttributeName
            //     e.g., System.Window.Title or System.Button.Content

            _hasEntry = CheckIsInList( fullName );

            // An exact class entry takes precedence over a "*." wildcard entry.
            if ( _hasEntry )
                return;

            // 2.  *.AttributeName
            //     e.g., *.Title          or *.Content

            string fieldName = "*." + propName;
            _hasEntry = CheckIsInList( fieldName );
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
                // This non-generic custom localizability resolver is not set to distinguish
                // between textual and non-textual attributes.  This condition has to be handled
                // by one of the other localizability resolvers.
                return false;
            }
        }

        public bool HasEntry
        {
            get
            {
                return _hasEntry;
            }
        }

        #endregion   // ILocalizabilityResolver Implementation

        #region Private Helpers

        /// <summary>
        /// The include list is checked first, so a name in both lists counts as localizable.
        /// </summary>
        private bool CheckIsInList( string name )
        {
            if ( _includeList.ContainsKey( name ) )
            {
                _isLocalizable = true;
                return true;
            }
            else if ( _excludeList.ContainsKey( name ) )
            {
                _isLocalizable = false;
                return true;
            }

            return false;
        }

        #endregion   // Private Helpers
    }


    /// <summary>
    /// This localizability resolver maintains a couple hashtables that can be
    /// queried for specific tag and/or attribute names that should be ignored
    /// for localization.  Nothing is completely removed from the tree structure
    /// yet the non-localizable items can be quickly identified for bypass when
    /// searching the tree for items to locate.
    /// </summary>
    internal class FlatIgnorePropertyResolver : ILocalizabilityResolver
    {
        #region Data

        bool _isLocalizable;

        #endregion   // Data

        #region Constructor and Destructor

        /// <summary>
        /// Property keys are fully qualified "Namespace.Type.Property" names, compared with
        /// Dictionary ordinal equality, so they are case sensitive.
        /// </summary>
        static FlatIgnorePropertyResolver()
        {
            // Control Types
            _typesToIgnoreLookup = new Dictionary<string, object>();
            _typesToIgnoreLookup.Add( "System.Windows.Condition",                   null );
            _typesToIgnoreLookup.Add( "System.Windows.Data.Binding",                null );
            _typesToIgnoreLookup.Add( "System.Windows.Data.MultiBinding",           null );
            _typesToIgnoreLookup.Add( "System.Windows.Data.PriorityBinding",        null );
            _typesToIgnoreLookup.Add( "System.Windows.Data.BindingBase",            null );
            _typesToIgnoreLookup.Add( "System.Windows.DataTrigger",                 null );
            _typesToIgnoreLookup.Add( "System.Windows.EventTrigger",                null );
            _typesToIgnoreLookup.Add( "System.Windows.MultiDataTrigger",            null );
            _typesToIgnoreLookup.Add( "System.Windows.MultiTrigger",                null );
            _typesToIgnoreLookup.Add( "System.Windows.Trigger",                     null );
            _typesToIgnoreLookup.Add( "System.Windows.Markup.TypeExtension",        null );

            // Property Types
            _propertiesToIgnoreLookup = new Dictionary<string, object>();
            _propertiesToIgnoreLookup.Add( "System.Windows.Setter.TargetName",                                              null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Setter.Property",                                                null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Condition.Binding",                                              null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Controls.DefinitionBase.SharedSizeGroup",                        null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Media.Animation.Storyboard.TargetName",                          null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Media.Animation.Storyboard.TargetProperty",                      null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Media.Animation.ControllableStoryboardAction.BeginStoryboardName",  null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Controls.ContentPresenter.ContentSource",                       null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Markup.XmlAttributeProperties.XmlSpace",                         null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Markup.XmlAttributeProperties.XmlnsDictionary",                  null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Markup.XmlAttributeProperties.XmlnsDefinition",                  null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Markup.XmlAttributeProperties.XmlNamespaceMaps",                 null );
            _propertiesToIgnoreLookup.Add( "System.Windows.Controls.ItemsControl.DisplayMemberPath", null);
        }

        #endregion   // Constructor and Destructor

        #region ILocalizabilityResolver Implementation

        public void InitializeRequest( IBamlElement parent, IBamlProperty property )
        {
            // A special early condition check for the text content
            // of an element.  When BamlElement tree has an embedded
            // content text-node it has a fake BamlProperty attached
            // to it so that it can be easily searched for.  That 
            // fake property has its BamlPropertyType and an Attribute
            // Id of AttributeIds.Content.  In that case, we have 
            // no concerns with the decision question on it's 
            // localization, because it can only be localized anyway.
            if ( property.PropertyType == PropertyType.Content )
            {
                _isLocalizable = true;
                return;
            }

            // If the whole type is ignored, all of its properties are ignored, and the property
            // check is not run.
            _isLocalizable = ! IgnoreWholeType( parent );
            if ( _isLocalizable )
            {
                _isLocalizable = ! IgnoreProperty( property );
            }
        }

        /// <summary>
        /// An element without a type declaration is never ignored.
        /// </summary>
        bool IgnoreWholeType( IBamlElement element )
        {
            // Verify that we can retrieve the element
            if ( element.GetTypeDeclaration == null )
                return false;

            string typeName = element.CreateFullQualifiedName();

            return _typesToIgnoreLookup.ContainsKey( typeName );
        }

        bool IgnoreProperty( IBamlProperty property )
        {
            string fullName = property.CreateFullQualifiedName();
            if ( fullName == null )
                return false;

            return _propertiesToIgnoreLookup.ContainsKey( fullName );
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
                // This localizability resolver is not set to distinguish between
                // textual and non-textual attributes.  This condition has to be 
                // handled by another localizability resolver.
                return false;
            }
        }

        // Hashtables that defines elements and attributes that can never be localized.
        static Dictionary<string, Object> _typesToIgnoreLookup;
        static Dictionary<string, Object> _propertiesToIgnoreLookup; 

        #endregion   // ILocalizabilityResolver Implementation
    }
}
