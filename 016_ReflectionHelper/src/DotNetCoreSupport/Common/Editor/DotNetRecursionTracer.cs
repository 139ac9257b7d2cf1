/*
 * Records visited objects by reference and turns an object's public instance properties into
 * entries for a property grid, skipping objects already seen. The expander unwraps a DotNetObject,
 * caches its property list, and lets callers iterate with GetCount, GetPropName and GetProp(i, j).
 * GetPropName reports each list-typed property's element count. A tracer shared between expanders
 * makes any object appear only once across nested expansions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace DotNetCoreSupport.Common.Editor
{
    [Serializable]
    internal class DotNetRecursionTracer : List<object>, IDotNetRecursionTracer
    {
        internal bool ContainsObject(object obj)
        {
            foreach (object o in this)
            {
                // This uses reference equality, so equal but distinct objects, such as two boxed
                // ints with the same value, count as different. Each check scans the whole list.
                if (o == obj)
                    return true;
            }
            return false;
        }

        internal void AddObject(object obj)
        {
            if (!ContainsObject(obj))
                Add(obj);
        }

        public DotNetRecursionTracer()
        {
        }
    }

    /// <summary>
    /// Prepares a complex Type to show its sub-properties in Grid
    /// </summary>
    public class DotNetObjectComplexPropertyExpander : IDotNetObjectComplexPropertyExpander
    {
        /// <summary>
        /// This is null when the given tracer is not a DotNetRecursionTracer, and then no object is
        /// ever treated as already handled.
        /// </summary>
        private DotNetRecursionTracer RecursionTracer;
        private object _Obj;
        private PropertyInfo[] props;

        public DotNetObjectComplexPropertyExpander(IDotNetRecursionTracer tracer, object obj)
        {
            RecursionTracer = tracer as DotNetRecursionTracer;

            DotNetObject dotNetObj = obj as DotNetObject;
            if (dotNetObj != null)
            {
                obj = dotNetObj.GetObject();
            }

            _Obj = obj;
            Type type = obj.GetType();
            if (type == null)
                return;

            // Get all public, non static properties
            props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        #region IDotNetObjectComplexPropertyExpander Members

        public int GetCount()
        {
            return props.Length;
        }

        /// <summary>
        /// For an IList-typed property this returns an empty name and sets listCount to the element
        /// count, or to 0 if reading the property fails or yields null. For any other property it
        /// returns the name with listCount set to -1.
        /// </summary>
        public string GetPropName(int i, ref int listCount)
        {
            PropertyInfo propInfo = props[i];

            listCount = -1;
            if (typeof(IList).IsAssignableFrom(propInfo.PropertyType))
            {
                // ist is property list
                try
                {
                    object value = propInfo.GetValue(_Obj, null);
                    listCount = ((IList)value).Count;
                }
                catch
                {
                    listCount = 0;
                }

                return ""; // get rid of old name
            }

            return propInfo.Name;
        }

        public bool GetProp(int i, int j, ref DotNetObjectComplexPropertyExpanderInfo info)
        {
            PropertyInfo propInfo = props[i];

            // Multiple properties?
            if (typeof(IList).IsAssignableFrom(propInfo.PropertyType))
            {
                try
                {
                    // Get value from property list
                    object value = propInfo.GetValue(_Obj, null);
                    object[] args = new object[1];
                    args[0] = j;
                    object obj = ((IList)value)[j];
                    if (obj == null)
                    {
                        return false;
                    }

                    // The first check records the object, so a second GetProp call with the same i
                    // and j returns false.
                    if (ObjectAlreadyHandled(obj))
                    {
                        return false;
                    }

                    // Name of Property in list
                    string name = propInfo.Name;
                    // For example, a list property "Items" names its entries "Items", "Items1",
                    // "Items2" and so on.
                    if (j > 0)
                        name += j;

                    info = new DotNetObjectComplexPropertyExpanderInfo(name, obj.GetType().AssemblyQualifiedName, obj);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Single property
            object value2;
            try
            {
                value2 = propInfo.GetValue(_Obj, null);
            }
            catch
            {
                return false;
            }

            if (value2 == null)
            {
                return false;
            }

            if (ObjectAlreadyHandled(value2))
            {
                return false;
            }

            // A property whose declared type is the owner's own runtime type is not expanded.
            if (_Obj.GetType().AssemblyQualifiedName.Equals(propInfo.PropertyType.AssemblyQualifiedName))
            {
                return false;
            }

            info = new DotNetObjectComplexPropertyExpanderInfo(propInfo.Name, propInfo.PropertyType.AssemblyQualifiedName, value2);
            return true;
        }

        /// <summary>
        /// The check has a side effect: an object not seen before is added to the tracer before
        /// false is returned.
        /// </summary>
        private bool ObjectAlreadyHandled(object obj)
        {
            if (RecursionTracer == null)
                return false;

            if (RecursionTracer.ContainsObject(obj))
                return true;

            RecursionTracer.AddObject(obj);

            return false;
        }

        #endregion
    }
}
