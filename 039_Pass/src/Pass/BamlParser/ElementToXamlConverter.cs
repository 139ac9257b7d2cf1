using System;
using System.Collections.Generic;
using System.IO;
using DotNetCoreSupport.Common;
using System.Windows;

namespace Pass.BamlParser
{
    static class ElementToXamlConverter
    {
        private const string Space = " ";

        /// <summary>
        /// Any exception during writing returns null instead of partial markup.
        /// </summary>
        public static string ElementToXaml(BamlElement element)
        {
            try
            {
                StringWriter xamlString = new StringWriter();
                WriteElement(element, xamlString);
                return xamlString.ToString();
            }
            catch
            {
                return null;
            }
        }

        static void WriteElement(BamlElement element, TextWriter writer)
        {
            writer.Write("<");
            WriteTypeName(element.TypeDeclaration, writer);

            var contents = new List<BamlProperty>();            

            // Value properties are written inline after the type name. Content, list, dictionary
            // and complex properties are collected separately.
            foreach (var p in element.Properties)
            {
                switch (p.PropertyType)
                {
                    case PropertyType.Value:
                        WritePropertyValue(p.Value, writer);
                        break;
                    case PropertyType.Content:
                    case PropertyType.List:
                    case PropertyType.Dictionary:
                    case PropertyType.Complex:
                        contents.Add(p);
                        break;
                }
            }
        }

        static void WriteTypeName(TypeDeclaration decl, TextWriter writer)
        {
            writer.Write(decl.Name);
        }

        static void WritePropertyName(PropertyDeclaration decl, TextWriter writer)
        {
            string propName = decl.ToString();
            // Namespace declarations skip the dependency property lookup. Attached properties get
            // their owner's name, e.g. "Row" owned by Grid becomes "Grid.Row".
            if (!propName.StartsWith("xmlns:"))
            {
                DependencyProperty dp = RuntimeHelper.GetDp(decl);
                if ((dp != null) && RuntimeHelper.IsAttachedProperty(dp))
                    propName = dp.OwnerType.Name + "." + propName;
            }
            writer.Write(propName);
        }

        static void WritePropertyValue(Object value, TextWriter writer)
        {
            if (value is BamlElement)
            {
                WriteElement(value as BamlElement, writer);
            }
            else
            {
                // A null value throws here, which ElementToXaml turns into a null result.
                writer.Write(value.ToString());
            }
        }
    }
}
