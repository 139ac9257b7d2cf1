/*
 * Models one XAML element as its type declaration, constructor arguments, observed property list,
 * and localization comment and attributes, with ToXaml delegating to ElementToXamlConverter.
 * Localization info can arrive before the property it belongs to. SetPropertyLocInfo either
 * applies it to an existing property or parks it by name, and the ItemAdded handler hands parked
 * info to the matching property when that property is added later.
 */
using System;
using System.Collections.Generic;

namespace Pass.BamlParser
{
    /// <summary>
    /// 元素 —— For C# code
    /// 代表一个 XAML 元素
    /// </summary>
    public class Element
    {
        private TypeDeclaration typeDeclaration; // 代表此元素的 .NET 类型

        private System.Collections.IList _parameters = new System.Collections.ArrayList();
        private ObservableList<Property> properties = new ObservableList<Property>();

        private Dictionary<string, LocalizabilityInfo> _propertyLocInfoStore = new Dictionary<string, LocalizabilityInfo>(); //记录临时属性的本地化信息
        private string _locComment;
        private string _locAttributes;

        /// <summary>
        /// Observation starts off and is switched on only once parked info exists to hand out.
        /// </summary>
        public Element()
        {
            properties.ItemAdded += new EventHandler<ItemAddedArgs<Property>>(OnPropertyAdded);
            properties.IsObservationEnabled = false;
        }

        /// <summary>
        /// TypeDeclaration must be set before this is called.
        /// </summary>
        public override string ToString()
        {
            return "<" + this.TypeDeclaration.Name + ">";
        }        

        public System.Collections.IList Arguments
        {
            get
            {
                return _parameters;
            }
        }

        public ObservableList<Property> Properties   //存储元素的已知属性的信息（包含了数值类型的属性（如24））
        {
            get
            {
                return properties;
            }
        }

        public TypeDeclaration TypeDeclaration
        {
            get
            {
                return typeDeclaration;
            }
            set
            {
                typeDeclaration = value;
            }
        }

        public string LocalizationComment
        {
            get
            {
                return _locComment;
            }
            internal set
            {
                _locComment = value;
            }
        }

        public string LocalizationAttributes
        {
            get
            {
                return _locAttributes;
            }
            internal set
            {
                _locAttributes = value;
            }
        }

        public string ToXaml()
        {
            return ElementToXamlConverter.ElementToXaml(this);
        }

        /// <summary>
        /// 为附加属性或动态属性设置本地化信息
        /// </summary>
        internal void SetPropertyLocInfo(String name, LocalizabilityInfo info)
        {
            // Content properties are matched by the reserved name $Content and all others by
            // declared name; only the first match receives the info.
            foreach (var p in properties)
            {
                if ((p.PropertyDeclaration != null && p.PropertyDeclaration.Name == name) || (p.PropertyType == PropertyType.Content && name == "$Content"))
                {
                    p.LocalizabilityInfo = info;
                    return;
                }
            }

            // Parking by name overwrites any info parked earlier for the same name.
            _propertyLocInfoStore[name] = info;
            properties.IsObservationEnabled = true;
        }

        /// <summary>
        /// Each parked entry is applied once, to the first added property with that name, and then
        /// removed. Properties with neither a declaration nor the Content type are ignored.
        /// </summary>
        private void OnPropertyAdded(object sender, ItemAddedArgs<Property> e)
        {
            if (_propertyLocInfoStore.Count > 0)
            {
                var name = e.Item.PropertyDeclaration != null ? e.Item.PropertyDeclaration.Name : null;
                if (e.Item.PropertyType == PropertyType.Content)
                {
                    name = "$Content";
                }
                if (name == null)
                {
                    return;
                }
                if (_propertyLocInfoStore.ContainsKey(name))
                {
                    e.Item.LocalizabilityInfo = _propertyLocInfoStore[name];
                    _propertyLocInfoStore.Remove(name);
                }
            }
        }
    }
}
