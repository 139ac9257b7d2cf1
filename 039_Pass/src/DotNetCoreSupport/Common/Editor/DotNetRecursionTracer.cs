/*
 * A list of visited objects, compared by reference, with every lookup a linear scan.
 */
using System;
using System.Collections.Generic;

using DotNetCoreSupport.Common;

namespace DotNetCoreSupport.Common.Editor
{
    [Serializable]
    internal class DotNetRecursionTracer: List<Object>, IDotNetRecursionTracer
    {
        internal bool ContainsObject(object obj)
        {
            foreach (var o in this)
            {
                // Both operands are typed object, so == compares references and not Equals.
                if (o == obj)
                {
                    return true;
                }
            }

            return false;
        }

        internal void AddObject(object obj)
        {
            if (!ContainsObject(obj))
            {
                this.Add(obj);
            }
        }
    }
}
