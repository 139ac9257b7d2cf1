/*
 * Describes a type by assembly and type name, as resolved through DotNetHelper, plus a flag
 * marking it as a control type.
 */
using ReflectionHelper;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class TypeMetadata
    {
        public TypeMetadata(string assemblyfullname, string declaringtype)
        {
            // The stored names come from the returned DotNetTypeInfo, not directly from the
            // arguments.
            DotNetTypeInfo tmptypeinfo = DotNetHelper.GetTypeInfo(assemblyfullname, declaringtype);
            AssemblyFullName = tmptypeinfo.FullAssemblyName;
            DeclaringType = tmptypeinfo.FullTypeName;
            IsControlType = false;
        }

        /// <summary>
        /// The flag starts false and only ever goes to true; nothing here clears it.
        /// </summary>
        public void SetIsControlType()
        {
            IsControlType = true;
        }

        public string AssemblyFullName { get; private set; }
        public string DeclaringType { get; private set; }
        public bool IsControlType { get; private set; }
    }
}
