using Mono.Cecil;
using System;

namespace ExtensionMethods
{
    public static class MyExtensions
    {
        // Example:
        //   ReflectionHelper.GetScopeFullName(customAttribute.AttributeType)
        // returns:
        //   mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
        public static string GetScopeFullName(this TypeReference r)
        {
            string scopeFullName = null;
            if (r.Scope is AssemblyNameReference)
            {
                scopeFullName = (r.Scope as AssemblyNameReference).FullName;
            }
            else if (r.Scope is ModuleDefinition)
            {
                scopeFullName = (r.Scope as ModuleDefinition).Assembly.Name.FullName;
            }
            return scopeFullName;
        }

        /// <summary>
        /// Only \r\n pairs are collapsed, and a lone \r is kept.
        /// </summary>
        public static string NewlineEncodingDotNetToPassolo(this string s)
        {
            if (s == null)
                return null;

            // C# windows Environment.NewLine: "\r\n"
            // Passolo            Environment.NewLine: "\n"
            return s.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Every \n gets a \r, including one already preceded by \r, so "a\r\nb" becomes
        /// "a\r\r\nb". Input is expected in \n form; "a\nb" round-trips through both methods
        /// unchanged.
        /// </summary>
        public static string NewlineEncodingPassoloToDotNet(this string s)
        {
            if (s == null)
                return null;

            // C# windows Environment.NewLine: "\r\n"
            // Passolo            Environment.NewLine: "\n"
            return s.Replace("\n", "\r\n");
        }
    }
}

#if REFLECTIONHELPER_OWN_EXTENSIONATTRIBUTE // would hide the framework's ExtensionAttribute
namespace System.Runtime.CompilerServices
{
    // Note:
    // System.Runtime.CompilerServices.ExtensionAttribute is added by default to all projects of this dll,
    // this makes all static methods with first parameter of the owner type an extension method (this-Pointer).
    // On the other hand if you specify you own class with this attribute it overwrites this default behavior.
    // Therefore you can easily make all methods (except this class of course) non extension methods.
    public class ExtensionAttribute : Attribute
    {
    }
}
#endif
