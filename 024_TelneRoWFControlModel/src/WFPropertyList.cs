using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DnDotNet.WFControlModel
{
    /// <summary>
    /// a list of wf properties, a central part of 
    /// information managed in WFControlModel
    /// each control can have a list of properties managed
    /// in this class
    /// </summary>
    /// <remarks>
    /// Am making this serializable for now till we get binary serialization
    /// </remarks>
    [Serializable]
    public class WFPropertyList : IEnumerable<IWFProperty>
    {
        /// <summary>
        /// Keys use OrdinalIgnoreCase in every constructor, so "Text" and "text" refer to the same
        /// property.
        /// </summary>
        private SerializableDictionary<string, IWFProperty> _Properties;
        /// <summary>
        /// List construcor
        /// </summary>
        public WFPropertyList()
        {
            _Properties = new SerializableDictionary<string, IWFProperty>(StringComparer.OrdinalIgnoreCase);
        }    
        /// <summary>
        /// List constructor, initializes the list with the specific count
        /// </summary>
        /// <param name="count">initial capacity of the list</param>
        public WFPropertyList(int count)
        {
            _Properties = new SerializableDictionary<string, IWFProperty>(count, StringComparer.OrdinalIgnoreCase);
        }             
        /// <summary>
        /// List constructor, initializes the list with the specific WFPropertyList
        /// </summary>
        /// <param name="copy">WFPropertyList to initialize with</param>
        /// <param name="deepCopy">Should a deep copy be made</param>
        public WFPropertyList(WFPropertyList copy, bool deepCopy) : this(copy.Properties, deepCopy)
        { 
        }
        /// <summary>
        /// List constructor, initializes the list with the specific properties
        /// </summary>
        /// <param name="properties">values to add to the list</param>
        /// <param name="deepCopy">Should a deep copy be made</param>
        public WFPropertyList(ICollection<IWFProperty> properties, bool deepCopy)
        {
            // Add throws on duplicate IDs here, unlike Add(IWFProperty), so a source collection
            // whose IDs differ only by case fails.
            _Properties = new SerializableDictionary<string, IWFProperty>(StringComparer.OrdinalIgnoreCase);
            if(properties != null)
            {
                foreach (IWFProperty p in properties)
                {
                    // The exact runtime type is matched, so a subclass of one of these three types
                    // falls into the unknown-type exception.
                    Type t = p.GetType();

                    if (t == typeof(WFSimpleProperty))
                    {
                        this._Properties.Add(p.ID, new WFSimpleProperty((WFSimpleProperty)p, deepCopy));
                    }
                    else if (t == typeof(WFComplexProperty))
                    {
                        this._Properties.Add(p.ID, new WFComplexProperty((WFComplexProperty)p, deepCopy));
                    }
					else if( t == typeof(WFBinaryProperty) )
					{
						this._Properties.Add(p.ID, new WFBinaryProperty((WFBinaryProperty)p, deepCopy));
					}
                    else
                    {
                        throw new Exception("WFPropertyList : Unknown property type");
                    }
                }
            }            
        }        
              
        #region Properties
        /// <summary>
        /// Gets a collection containing properties
        /// </summary>
        public ICollection<IWFProperty> Properties
        {
            get
            {
                return _Properties.Values;
            }
        }
        /// <summary>
        /// Gets the number of elements contained in this list
        /// </summary>
        public int Count
        {
            get
            {
                if (_Properties != null)
                    return _Properties.Count;

                return 0;
            }
        }        
        /// <summary>
        /// gets the property with the specific name
        /// </summary>
        /// <param name="name">required property name</param>
        /// <returns>
        /// required property if found,
        /// otherwise null;
        /// </returns>
        public IWFProperty this[string name]
        {
            get
            {
                return Lookup(name);
            }
        }

        #endregion

		#region IEnumerable<IWFProperty> Members

		/// <summary>
		/// Gets an enumerator that iterates the properties
		/// </summary>
		/// <returns>An enumerator that iterates the properties</returns>
		public IEnumerator<IWFProperty> GetEnumerator()
		{
			return _Properties.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _Properties.Values.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Gets the property with the specific name,
		/// works the same as this[string name] accessor
		/// </summary>
		/// <param name="name">required property name</param>
		/// <returns>
		/// required property if found,
		/// otherwise null;
		/// </returns>
		public IWFProperty Lookup(string name)
        {
            // Null is returned for a missing name; a null name makes TryGetValue throw.
            IWFProperty name_;
            if (_Properties.TryGetValue(name, out name_))
                return name_;

            return null;
        }
        /// <summary>
        /// gets the properties as list
        /// </summary>
        /// <returns>properties as list</returns>
        public IList<IWFProperty> GetPropertiesAsList()
        {
            // Returns a snapshot, so later Add or Remove calls do not change the returned list.
            return new List<IWFProperty>(_Properties.Values);
        }
        /// <summary>
        /// determines if the list contains the given propertyName
        /// </summary>
        /// <param name="propertyName">property name to test</param>
        /// <returns>true if propertyName is a member of the control name list</returns>
        public bool ContainsKey(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
                throw new ArgumentNullException("WFPropertyList.ContainsKey :Property name is null/empty");

            return _Properties != null && _Properties.ContainsKey(propertyName);
        }
        /// <summary>
        /// adds a property to the property list
        /// </summary>
        /// <param name="property">property to add to the property list </param>
        public void Add(IWFProperty property)
        {
            //when changing to another scheme, where every property may also exist in designer file, 
            //we most probably get into identifier collision 
            //(identifier names may collide in later versions of vs).            

            // Am overwriting existing properties
            if (_Properties.ContainsKey(property.ID))
            {
                // An existing property with the same ID, ignoring case, is replaced, and the
                // stored key keeps the casing of the first ID added.
                _Properties[property.ID] = property;
                return;
            }

            this._Properties.Add(property.ID, property);
        }
        /// <summary>
        /// removes a property with the specific name, if exists
        /// </summary>
        /// <param name="propertyName">property name to remove</param>
        /// <returns>true if property existed in the list</returns>
        public bool Remove(string propertyName)
        {
            return _Properties.Remove(propertyName);
        }       
        /// <summary>
        /// removes properties with the specific names, if exists
        /// </summary>
        /// <param name="propertyNames">property names to remove</param>
        public void Remove(List<string> propertyNames)
        {
            // Names that are not present are skipped quietly.
            foreach(string p in propertyNames)
            {
                _Properties.Remove(p);
            }
        }
        /// <summary>
        /// removes all elements from this
        /// </summary>
        public void Clear()
        {
            if (_Properties != null)
            {
                _Properties.Clear();
            }
        }
    }
}
