using System;
using System.Windows;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    // - Resource element

    /// <summary>
    /// Contains information about a resource element. 
    /// A resource element is specified by a Uid tag and an optional property.
    /// </summary>
    public class ResourceElement : ICloneable, IResourceElement
    {
        #region Public members
        /// <summary>
        /// Gets or sets the text used for this element.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the name of the resource to which this element refers
        /// </summary>
        public ResourceName LinkedResourceName { get; set; }

        /// <summary>
        /// Gets the Uid value that was used to extract this element
        /// </summary>
        public string Uid { get; private set; }

        /// <summary>
        /// Gets or sets the name of the element (used when the Uid refers to a complex resource)
        /// </summary>
        public string ElementPropertyName { get; set; }


        /// <summary>
        /// Set only when the text comes from one item of a list property.
        /// </summary>
        public int? ListIndex { get; set; }
        #endregion Public members

        /// <summary>
        /// Throws when ListIndex is null; check ListIndexIsNull first.
        /// </summary>
        public int ListIndexValue
        {
            get { return ListIndex.Value; }
        }

        public bool ListIndexIsNull
        {
            get { return !ListIndex.HasValue; }
        }

        public System.ComponentModel.TypeConverter Converter { get; set; }

        public string LocalizationComment { get; internal set; }

        public string LocalizationAttributes { get; internal set; }

        public string TextValue { get { return Text ?? string.Empty; } }

        public bool LinkedResourceNameIsNull { get { return LinkedResourceName == null; } }
        /// <summary>
        /// Both accessors throw when LinkedResourceName is null; check LinkedResourceNameIsNull
        /// first.
        /// </summary>
        public string LinkedResourceNameName { get { return LinkedResourceName.Name; } }

        public string LinkedResourceNameFullName { get { return LinkedResourceName.FullName; } }

        /// <summary>
        /// Null when there is no definition or no localizability info; true only for Unmodifiable.
        /// </summary>
        public bool? IsReadOnly
        {
            get
            {
                if (ElementDefinition?.LocalizabilityInfo is not null)
                    return ElementDefinition.LocalizabilityInfo.Modifiability == Modifiability.Unmodifiable;
                return null;
            }
        }

        /// <summary>
        /// Throws when IsReadOnly is null; check IsReadOnlyIsNull first.
        /// </summary>
        public bool IsReadOnlyValue { get { return IsReadOnly.Value; } }

        public bool IsReadOnlyIsNull { get { return !IsReadOnly.HasValue; } }

        public bool IsFrameworkElement { get; set; }

        public ResourcePropertyCollection Properties { get; } = new ResourcePropertyCollection();

        // - Constructors
        /// <summary>
        /// Creates a new resource element
        /// </summary>
        public ResourceElement(string uid)
        {
            Construct(uid, null, null);
        }
        /// <summary>
        /// Creates a new resource element
        /// </summary>
        public ResourceElement(string uid, string propertyName)
        {
            Construct(uid, null, propertyName);
        }

        /// <summary>
        /// Creates a new resource element
        /// </summary>
        public ResourceElement(string uid, string text, string propertyName)
        {
            Construct(uid, text, propertyName);
        }

        /// <summary>
        /// Initializes this resource element
        /// </summary>
        public void Construct(string uid, string text, string propertyName)
        {
            Uid = uid;
            Text = text;
            ElementPropertyName = propertyName;
        }

        public BamlProperty ElementDefinition { get; set; }


        /// <summary>
        /// Returns the id of element. eg for _4 it returns _4, and for _4.Foo, it returns _4.Foo
        /// </summary>
        public string DisplayId
        {
            get
            {
                if (ElementPropertyName == null)
                {
                    return Uid;
                }
                else
                {
                    return Uid + "." + ElementPropertyName;
                }
            }
        }

        /// <summary>
        /// Creates a clone of this instance
        /// </summary>
        public object Clone()
        {
            // Shallow copy: the definition and linked name are shared; properties, comment and
            // attributes are not copied, so ResourceTree.Clone adds the properties itself.
            return new ResourceElement(Uid)
            {
                Text = Text,
                LinkedResourceName = LinkedResourceName,
                ElementPropertyName = ElementPropertyName,
                ListIndex = ListIndex,
                Converter = Converter,
                ElementDefinition = this.ElementDefinition
            };
        }

        /// <summary>
        /// Returns this element as a string.
        /// </summary>
        public override string ToString()
        {
            // Unlike DisplayId, an empty property name gives the bare Uid.
            if (!string.IsNullOrEmpty(ElementPropertyName))
            {
                return Uid + "." + ElementPropertyName;
            }
            else
            {
                return Uid;
            }
        }

        IBamlProperty IResourceElement.ElementDefinition => ElementDefinition;

        /// <summary>
        /// Returns null for an index at or past the end; a negative index still throws.
        /// </summary>
        public IBamlProperty GetProperty(int index)
        {
            if (index >= Properties.Count)
            {
                return null;
            }
            return Properties[index];
        }

        public void SetText(string text)
        {
            Text = text;
        }
    }
}
