/*
 * Lists an object's public instance properties by index so it can be expanded. GetCount gives the
 * number of properties, and GetPropName gives a property's name, or an empty name plus an element
 * count for list properties. GetProp then returns one child entry, with j as the element index for
 * lists. DotNetObject wrappers are unwrapped first. A shared recursion tracer records every value
 * it checks, so an object met again is not expanded twice, and without a tracer every value
 * passes.
 */
using System;
using System.Collections;
using System.Reflection;

using DotNetCoreSupport.Common;

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetObjectComplexPropertyExpander: IDotNetObjectComplexPropertyExpander
    {
        DotNetRecursionTracer RecursionTracer;

        private object _Obj;

        private PropertyInfo[] props;

        public DotNetObjectComplexPropertyExpander(IDotNetRecursionTracer tracer, object obj)
        {
            this.RecursionTracer = tracer as DotNetRecursionTracer;

            DotNetObject resObj = obj as DotNetObject;

            if (resObj != null)
            {
                obj = resObj.GetObject();
            }

            _Obj = obj;

            Type t = obj.GetType();

            if(t == null)
            {
                return;
            }

            // A null obj makes GetType throw before this line.
            props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        }

        public int GetCount()
        {
            return props.Length;
        }

        public string GetPropName(int i, ref int listCount)
        {
            PropertyInfo info = props[i];

            // -1 marks a property that is not a list. For a list, the caller gets an empty name
            // and asks GetProp for indices 0 to listCount-1, and the count is 0 when the getter
            // throws or returns null.
            listCount = -1;

            if (typeof(IList).IsAssignableFrom(info.PropertyType))
            {
                try
                {
                    object val = info.GetValue(_Obj, null);

                    listCount = ((IList)val).Count;
                }
                catch
                {
                    listCount = 0;
                }

                return "";
            }

            return info.Name;
        }

        /// <summary>
        /// i indexes the same array as in GetPropName, and j is used only for list properties.
        /// </summary>
        public bool GetProp(int i, int j, ref DotNetObjectComplexPropertyExpanderInfo info)
        {
            PropertyInfo prop = props[i];

            if (typeof(IList).IsAssignableFrom(prop.PropertyType))
            {
                try
                {
                    var list = prop.GetValue(_Obj, null);

                    // Reads item j through the list indexer.
                    var val = ((IList)list)[j];

                    if (val == null)
                    {
                        return false;
                    }

                    // A value already seen by any expander sharing the tracer gives false here.
                    if(ObjectAlreadyHandled(val))
                    {
                        return false;
                    }

                    string name = prop.Name;

                    if (j > 0)
                    {
                        // The first element keeps the plain name and later ones get their index
                        // added, as in Items, Items1, Items2.
                        name += j;
                    }

                    // Reports the element's runtime type, while the branch for plain properties
                    // reports the declared property type.
                    info = new DotNetObjectComplexPropertyExpanderInfo(name, val.GetType().AssemblyQualifiedName, val);
                    return true;
                }
                catch (Exception)
                {
                }

                return false;
            }
            else
            {
                object val = null;

                try
                {
                    val = prop.GetValue(_Obj, null);

                    if (val == null)
                    {
                        return false;
                    }

                    if (ObjectAlreadyHandled(val))
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }

                // Do not expand parent object!
                //
                if (_Obj.GetType().AssemblyQualifiedName.Equals(prop.PropertyType.AssemblyQualifiedName))
                {
                    return false;
                }

                info = new DotNetObjectComplexPropertyExpanderInfo(prop.Name, prop.PropertyType.AssemblyQualifiedName, val);

                return true;
            }
        }

        /// <summary>
        /// The first check of an object records it and returns false, and only later checks return
        /// true.
        /// </summary>
        private bool ObjectAlreadyHandled(object obj)
        {
            if (RecursionTracer == null)
            {
                return false;
            }

            if (RecursionTracer.ContainsObject(obj))
            {
                return true;
            }

            RecursionTracer.AddObject(obj);

            return false;
        }
    }
}
