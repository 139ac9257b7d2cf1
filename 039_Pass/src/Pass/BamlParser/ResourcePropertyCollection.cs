using System.Collections.Generic;
using System.Collections;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    /// <summary>
    /// A plain wrapper over a list of properties; indexes outside the list throw.
    /// </summary>
    public class ResourcePropertyCollection : IEnumerable<BamlProperty>
    {
        List<BamlProperty> _list = new List<BamlProperty>();

        #region Methods
        /// <summary>
        /// Adds the specified property to this collection.
        /// </summary>
        public void Add(BamlProperty property)
        {
            _list.Add(property);
        }
        #endregion Methods

        #region Properties
        /// <summary>
        /// Gets or sets the property at the specified index in this collection.
        /// </summary>
        public BamlProperty this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                _list[index] = value;
            }
        }

        /// <summary>
        /// Gets the numbers of properties in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        #endregion Properties

        #region IEnumerable<BamlProperty> Members

        public IEnumerator<BamlProperty> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion
    }
}
