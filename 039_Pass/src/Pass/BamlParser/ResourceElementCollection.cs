/*
 * Wraps a List of ResourceElement with add, remove, indexing, count and membership checks, keeping
 * elements in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Pass.BamlParser
{
    public class ResourceElementCollection : IEnumerable<ResourceElement>
    {
        List<ResourceElement> _list = new List<ResourceElement>();

        #region IEnumerable<ResourceElement> Members
        /// <summary>
        /// The generic enumerator is implemented explicitly, so a foreach over this collection
        /// binds to the public non-generic GetEnumerator and casts each item to the loop variable's
        /// type.
        /// </summary>
        IEnumerator<ResourceElement> IEnumerable<ResourceElement>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void Add(ResourceElement element)
        {
            _list.Add(element);
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        public ResourceElement this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// ResourceElement does not override Equals, so this is a reference check: two elements
        /// with the same Uid are still distinct.
        /// </summary>
        public bool Contains(ResourceElement element)
        {
            return _list.Contains(element);
        }

        public void Remove(ResourceElement element)
        {
            _list.Remove(element);
        }
        #endregion
    }
}
