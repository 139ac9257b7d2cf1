/*
 * Serializes a parsed BamlElement tree back into XAML text by writing straight into a
 * StringWriter. WriteElement emits each element's tag, and WritePropertyValue recurses into
 * WriteElement for values that are themselves elements. Normal properties become inline
 * attributes. Single, List, Dict and Extension properties become nested "Type.Property" child
 * tags. Properties of any other type, such as XamlAttrib, are not written at all.
 */
using DotNetCoreSupport.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Pass.BamlParser
{
	internal static class ElementToXamlConverter
	{
		private const String Space = " ";
		public static String ElementToXaml(BamlElement element)
		{
			// Any exception raised while writing makes the whole conversion return null, not
			// partial text.
			try
			{
				var writer = new StringWriter();
				WriteElement(element, writer);
				return writer.ToString();
			}
			catch
			{
				return null;
			}
		}

		private static void WriteElement(BamlElement element, TextWriter writer)
		{
			writer.Write("<");
			WriteTypeName(element.TypeDeclaration, writer);
			// Non-attribute properties are collected here and written only after the start tag is
			// closed, because XML allows attributes only inside the start tag.
			List<BamlProperty> attribs = new List<BamlProperty>();

			foreach (var prop in element.Properties)
			{
				switch (prop.PropertyType)
				{
					case PropertyType.Normal:
						writer.Write(Space);
						WritePropertyName(prop.PropertyDeclaration, writer);
						writer.Write("=\"");
						WritePropertyValue(prop.Value, writer);
						writer.Write("\"");
						break;

					case PropertyType.Single:
					case PropertyType.List:
					case PropertyType.Dict:
					case PropertyType.Extension:
						attribs.Add(prop);
						break;
				}
			}

			// An element with no property-element children is self-closed, for example "<Button
			// Width="10"/>".
			if (attribs.Count == 0)
			{
				writer.Write("/>");
				return;
			}
			writer.Write(">");
			foreach (var prop in attribs)
			{
				// The property element is qualified with the owning element's type name, for
				// example "<Grid.RowDefinitions>".
				writer.Write("<");
				WriteTypeName(element.TypeDeclaration, writer);
				writer.Write(".");
				WritePropertyName(prop.PropertyDeclaration, writer);
				writer.Write(">");
				WritePropertyValue(prop.Value, writer);
				writer.Write("</");
				WriteTypeName(element.TypeDeclaration, writer);
				writer.Write(".");
				WritePropertyName(prop.PropertyDeclaration, writer);
				writer.Write(">");
			}
			writer.Write("</");
			WriteTypeName(element.TypeDeclaration, writer);
			writer.Write(">");
		}


		private static void WriteTypeName(TypeDeclaration decl, TextWriter writer)
		{
			writer.Write(decl.Name);
		}

		/// <summary>
		/// Attached properties are prefixed with the dependency property's owner type, so a
		/// declaration "Row" whose property is attached and owned by Grid is written "Grid.Row".
		/// Names starting with "xmlns:" skip the lookup and are written unchanged.
		/// </summary>
		private static void WritePropertyName(PropertyDeclaration decl, TextWriter writer)
		{
			String name = decl.ToString();
			if (!name.StartsWith("xmlns:"))
			{
				DependencyProperty dp = RuntimeHelper.GetDp(decl);
				if (dp != null && RuntimeHelper.IsAttachedProperty(dp))
				{
					name = dp.OwnerType.Name + "." + name;
				}
			}
			writer.Write(name);
		}

		private static void WritePropertyValue(Object value, TextWriter writer)
		{
			// Element values recurse, so nested property elements can hold whole subtrees. Every
			// other value is written through its ToString.
			if (value is BamlElement)
			{
				WriteElement(value as BamlElement, writer);
				return;
			}
			writer.Write(value.ToString());
		}
	}
}
