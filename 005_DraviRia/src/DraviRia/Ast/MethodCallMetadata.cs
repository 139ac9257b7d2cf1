/*
 * Describes a method call with tokens for the declaring type, the return type and each parameter
 * type, plus the plain method name. Parameters keeps the array reference passed in.
 */
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class MethodCallMetadata
    {
        public MethodCallMetadata(uint typetoken, string methodname, uint returntypetoken, uint[] parameters)
        {
            TypeToken = typetoken;
            ReturnTypeToken = returntypetoken;
            MethodName = methodname;
            Parameters = parameters;
        }

        public uint TypeToken { get; private set; }

        public uint ReturnTypeToken { get; private set; }

        public string MethodName { get; private set; }

        public uint[] Parameters { get; private set; }
    }
}
