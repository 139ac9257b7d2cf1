/*
 * Builds the list of localizable elements of one resource, keyed by Uid. Two dictionaries track
 * each uid: _rootElements holds elements that received text or a linked resource, and
 * _emptyElements holds elements seen only with properties or localization data. A text call moves
 * the element from the empty map to the root map as the same object, so properties and comments
 * added earlier are kept. Elements lists every element once, in the order it was first added.
 * Clone copies the elements and shares their property objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    public class ResourceTree : ICloneable, IResourceTree
    {
        #region Public members
        public ResourceElementCollection Elements { get; } = new ResourceElementCollection();

        public bool IsApplicationDefinition { get; internal set; }
        #endregion

        #region Internal methods
        internal void AddText(string uid, BamlProperty property, int? listIndex)
        {
            // Get element, if it does not exist it is created.
            ResourceElement element = GetElement(uid, true);

            // Add text
            element.Text = property.Value.ToString();

            // Set resource key
            string propName = property.PropertyDeclaration != null ? property.PropertyDeclaration.Name : null;
            // With no property declaration, only a content property gets a name, "_Content";
            // otherwise the name stays null and DisplayId is just the uid.
            if (propName == null)
            {
                if (property.PropertyType == PropertyType.Content)
                {
                    propName = "_Content";
                }
            }
            else
            {
                if (property.PropertyDeclaration.DeclaringType.Name.Equals(nameof(System.Windows.Automation.AutomationProperties)))
                {
                    // AutomationProperties attached properties are qualified with the declaring
                    // type's string form and a dot, so they stay distinct from a plain property
                    // with the same name.
                    propName = property.PropertyDeclaration.DeclaringType?.ToString() + "." + property.PropertyDeclaration.Name;
                }
            }
            element.ElementPropertyName = propName;
            element.ElementDefinition = property;

            // A null listIndex leaves any ListIndex already set on a reused element untouched.
            if (listIndex != null)
            {
                element.ListIndex = listIndex.Value;
            }
            AddToCollection(element, uid);

            _rootElements[uid] = element;
        }

        /// <summary>
        /// Value must be an IList; an entry at listIndex that is not a string gives null Text.
        /// </summary>
        internal void AddTextFromList(string uid, BamlProperty property, int listIndex)
        {
            // Get element, if it does not exist it is created.
            ResourceElement element = GetElement(uid, true);

            // Add text
            element.Text = (property.Value as IList)[listIndex] as string;

            string propName = property.PropertyDeclaration != null ? property.PropertyDeclaration.Name : null;
            if (propName == null && property.PropertyType == PropertyType.Content)
            {
                // The index is part of the name, so list entry 2 of a content property becomes
                // "_Content(2)" and each entry has its own key.
                propName = "_Content(" + listIndex.ToString() + ")";
            }
            element.ElementPropertyName = propName;
            element.ElementDefinition = property;

            element.ListIndex = listIndex;
            AddToCollection(element, uid);

            _rootElements[uid] = element;
        }

        /// <summary>
        /// Value must be a BamlElement, a StaticResource or DynamicResource extension whose first
        /// argument names the linked resource.
        /// </summary>
        internal void AddTextFromStaticResource(string uid, BamlProperty property, int listIndex, bool staticResourceExtension)
        {
            // Get element, if it does not exist it is created.
            ResourceElement element = GetElement(uid, true);

            // Static resource
            ResourceName staticResource = null;
            
            if((property.Value as BamlElement).Arguments != null &&
                (property.Value as BamlElement).Arguments.Count > 0)
            {
                // A first argument that is a ResourceName is used as is.
                staticResource = (property.Value as BamlElement).Arguments[0] as ResourceName;
                if (staticResource == null & staticResourceExtension)
                {
                    // When the first argument is not a ResourceName and staticResourceExtension is
                    // true, its string is put after a fixed marker and a dot to form the name;
                    // with the flag false, LinkedResourceName ends up null.
                    staticResource = new ResourceName("<<L1nkedR3sourc3>>." + ((property.Value as BamlElement).Arguments[0] as string));
                }
            }
            else
            {
                // With no arguments nothing is set, but GetElement has already registered the
                // element under uid in the root map.
                return;
            }

            element.LinkedResourceName = staticResource;

            string propName = property.PropertyDeclaration != null ? property.PropertyDeclaration.Name : null;
            if (propName == null && property.PropertyType == PropertyType.Content)
            {
                propName = "_Content(" + listIndex.ToString() + ")";
            }
            element.ElementPropertyName = propName;
            element.ElementDefinition = property;

            element.ListIndex = listIndex;
            AddToCollection(element, uid);

            _rootElements[uid] = element;
        }

        /// <summary>
        /// Properties may arrive before the text for a uid; GetElement then parks the element in
        /// the empty map, where a later text call finds it.
        /// </summary>
        internal void AddProperty(string uid, BamlProperty property)
        {
            // Get element if it exists, otherwise create a new one and store in "EmptyElememnts".
            GetElement(uid, false).Properties.Add(property);
        }

        /// <summary>
        /// The empty map is checked first; a uid found in neither map is ignored.
        /// </summary>
        internal void SetLocalizationCommentAndAttributes(string uid, string comment, string attributes)
        {
            // If uid is found in empty elements
            if (_emptyElements.ContainsKey(uid))
            {
                _emptyElements[uid].LocalizationComment = comment;
                _emptyElements[uid].LocalizationAttributes = attributes;
                return;
            }

            // If uid is found in root elements
            if (_rootElements.ContainsKey(uid))
            {
                _rootElements[uid].LocalizationComment = comment;
                _rootElements[uid].LocalizationAttributes = attributes;
                return;
            }
        }

        #endregion Internal methods

        #region Private methods

        #region Element helpers

        /// <summary>
        /// For text, the element is moved from the empty map or created, and is put in the root
        /// map; it is not added to Elements here, so the text methods call AddToCollection
        /// themselves. For properties, an existing element is returned from either map; a new one
        /// goes to the empty map and is appended to Elements at once.
        /// </summary>
        private ResourceElement GetElement(string uid, bool isText)
        {
            // If this tree is used for text... 
            if (isText)
            {
                ResourceElement element = null;

                // Look in empty elements (there, the element has localization attributes set but no text.
                if (_emptyElements.ContainsKey(uid))
                {
                    element = _emptyElements[uid];
                    _emptyElements.Remove(uid);
                    // The same object moves, so properties and localization comment set while it
                    // was empty travel with it.
                    _rootElements[uid] = element;
                }
                else
                {
                    // Otherwise, create new empty element.
                    element = new ResourceElement(uid);
                    // If uid already has a root element, a new one replaces it in the map, and the
                    // earlier one stays in Elements as a separate entry.
                    _rootElements[uid] = element;
                }

                return element;
            }


            // Look in elements with both uids and properties.
            if (_rootElements.ContainsKey(uid))
            {
                return _rootElements[uid];
            }
            // Look in elements with uids only.
            if (_emptyElements.ContainsKey(uid))
            {
                return _emptyElements[uid];
            }

            // Otherwise create a new element under "EmptyElements"
            ResourceElement newElement = new ResourceElement(uid);
            _emptyElements[uid] = newElement;

            AddToCollection(newElement, uid);

            return newElement;
        }

        private void AddToCollection(ResourceElement element, string uid)
        {
            // Add to list of elements.
            if (!this.Elements.Contains(element))
            {
                this.Elements.Add(element);
            }
        }
        #endregion Element helpers

        #endregion Private methods

        #region Helper members
        private Dictionary<string, ResourceElement> _rootElements = new Dictionary<string, ResourceElement>();
        private Dictionary<string, ResourceElement> _emptyElements = new Dictionary<string, ResourceElement>();
        #endregion Helper members

        #region ICloneable Members

        /// <summary>
        /// The clone gets copies of the elements, holding only the fields ResourceElement.Clone
        /// sets, and shares the same BamlProperty objects. The uid maps and IsApplicationDefinition
        /// are not copied, so text calls on the clone start from empty lookups.
        /// </summary>
        public object Clone()
        {
            ResourceTree resourceClone = new ResourceTree();
            int index = 0;
            foreach (ResourceElement e in Elements)
            {
                resourceClone.Elements.Add(e.Clone() as ResourceElement);
                foreach (BamlProperty p in e.Properties)
                {
                    // index follows the clone just appended, so each clone receives the properties
                    // of its own source.
                    resourceClone.Elements[index].Properties.Add(p);
                }
                index++;
            }

            return resourceClone;
        }

        #endregion ICloneable Members

        #region IResourceTree Members

        public IResourceElement GetElement(int index)
        {
            if (index >= Elements.Count)
            {
                // An index past the end gives null instead of throwing.
                return null;
            }
            else
            {
                return Elements[index];
            }
        }

        #endregion

    }
}
