/*
 * Read-only record pairing a type's full name with its assembly's full name and a ResolvingFlags
 * value, all set once by the constructor.
 */
using System;
using DnDotNet.ReflectionHelper;

namespace ReflectionHelper
{
    public sealed class DotNetTypeInfo
    {
        public String FullTypeName { get; private set; }
        public String FullAssemblyName { get; private set; }
        public ResolvingFlags ResolvingFlags { get; private set; }

        public DotNetTypeInfo (string fullassemblyname, string fulltypename, ResolvingFlags flags)
        {
            FullTypeName = fulltypename;
            FullAssemblyName = fullassemblyname;
            ResolvingFlags = flags;
        }

    }

}
