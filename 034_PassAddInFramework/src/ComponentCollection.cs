/*
 * Maps each component base type to the loader holding its implementing type and cached instance.
 */
using System;
using System.Collections.Generic;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Add-In component collection
    /// </summary>
    internal class ComponentCollection : Dictionary<Type, ComponentLoader>
    {
        public ComponentCollection() : base()
        {
        }
    }
}
