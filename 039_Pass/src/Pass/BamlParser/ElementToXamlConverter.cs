/*
 * Turns a BamlElement tree into XAML markup text. WriteElement writes the start tag with value
 * properties as attributes, then writes content, list, dictionary and complex properties as
 * children. WritePropertyValue recurses back into WriteElement for nested elements. Any exception
 * during the walk makes ElementToXaml return null instead of partial text.
 */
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

            // Child-type properties are collected first, so every attribute lands inside the start
            // tag before any child is written, whatever the order in Properties.
            var contents = new List<BamlProperty>();            

            foreach (var p in element.Properties)
            {
                switch (p.PropertyType)
                {
                    case PropertyType.Value:
                        writer.Write(Space);
                        WritePropertyName(p.PropertyDeclaration, writer);
                        writer.Write("=\"");
                        WritePropertyValue(p.Value, writer);
                        writer.Write("\"");
                        break;
                    case PropertyType.Content:
                    case PropertyType.List:
                    case PropertyType.Dictionary:
                    case PropertyType.Complex:
                        contents.Add(p);
                        break;
                }
            }

            // With no child properties the tag closes itself, for example <Button Width="10"/>.
            if (contents.Count == 0)
            {
                writer.Write("/>");
                return;
            }
            writer.Write(">");

            foreach (var p in contents)
            {
                // Content properties are written directly inside the element; the others use
                // property-element syntax such as <Grid.RowDefinitions>…</Grid.RowDefinitions>.
                if (p.PropertyType == PropertyType.Content)
                {
                    WritePropertyValue(p.Value, writer);
                    continue;
                }

                writer.Write("<");
                WriteTypeName(element.TypeDeclaration, writer);
                writer.Write(".");
                WritePropertyName(p.PropertyDeclaration, writer);
                writer.Write(">");
                WriteContentValue(p.Value, writer);
                writer.Write("</");
                WriteTypeName(element.TypeDeclaration, writer);
                writer.Write(".");
                WritePropertyName(p.PropertyDeclaration, writer);
                writer.Write(">");
            }

            writer.Write("</");
            WriteTypeName(element.TypeDeclaration, writer);
            writer.Write(">");
        }

        private static void WriteContentValue(Object value, TextWriter writer)
        {
            var items = value as System.Collections.IEnumerable;
            // Strings are IEnumerable of char, so they are excluded here and written whole instead
            // of character by character; other collections have each item written in turn.
            if (items == null || value is string)
            {
                WritePropertyValue(value, writer);
                return;
            }
            foreach (var item in items)
                WritePropertyValue(item, writer);
        }

        static void WriteTypeName(TypeDeclaration decl, TextWriter writer)
        {
            writer.Write(decl.Name);
        }

        static void WritePropertyName(PropertyDeclaration decl, TextWriter writer)
        {
            string propName = decl.ToString();
            // Namespace declarations skip the dependency property lookup.
            if (!propName.StartsWith("xmlns:"))
            {
                DependencyProperty dp = RuntimeHelper.GetDp(decl);
                // Attached properties are qualified with their owner type, so Row owned by Grid
                // becomes Grid.Row.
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
