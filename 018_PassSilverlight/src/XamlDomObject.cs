/*
 * Data types for the parsed XAML tree: objects with their x: attributes and properties, property
 * records tied to Cecil types and XML nodes, literal text nodes, named resource streams, and the
 * callback signature used for localization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


using Mono.Cecil;

namespace Pass.Silverlight
{
	/// <summary>
	/// Returns the replacement text for a string, or null to keep it.
	/// </summary>
	public delegate string ParseStringHandler(string uid, ParseStringInfo info);

	internal enum XamlPropertyType
	{
		Unknown,
		Content,
		Value,
		Complex,
	}

	internal class XamlObject
	{
		public string Uid { get; set; }
		public string Key { get; set; }
		public string Name { get; set; }
		public TypeDefinition ClrType { get; set; }
		public XmlElement XmlElement { get; set; }
		public List<XamlProperty> Properties { get; set; }

		public XamlObject()
		{
			Properties = new List<XamlProperty>();
		}
	}

	internal class XamlProperty
	{
		public TypeDefinition DeclaringType { get; set; }
		public TypeDefinition PropertyType { get; set; }
		public string Name { get; set; }
		public object Value { get; set; }
		public XmlNode XmlNode { get; set; }
		public XamlPropertyType Kind { get; set; }
		public bool IsListOrDictinary { get; set; }
		public bool IsAttachedProperty { get; set; }

		/// <summary>
		/// True only when the resolved property type is System.Object or System.String; an
		/// unresolved type gives false.
		/// </summary>
		public bool IsText
		{
			get
			{
				return (PropertyType != null &&
					(PropertyType.FullName == "System.Object" || PropertyType.FullName == "System.String"));
			}
		}

		/// <summary>
		/// Gives e.g. "System.Windows.Controls.TextBlock.Text", or just the bare name when the
		/// declaring type is unknown.
		/// </summary>
		public string MakeName()
		{
			if (DeclaringType == null)
				return Name;

			return String.Format("{0}.{1}", DeclaringType.FullName, Name);
		}
	}

	internal class XamlResource
	{
		public string ResourceName { get; private set; }
		public Stream Data { get; private set; }

		public XamlResource(string resourceName, Stream data)
		{
			this.ResourceName = resourceName;
			this.Data = data;
		}
	}

	internal class XamlLiteralNode
	{
		public XmlNode XmlNode { get; private set; }
		/// <summary>
		/// May be a trimmed copy of XmlNode.Value; writes go to XmlNode.
		/// </summary>
		public string Value { get; private set; }

		public XamlLiteralNode(XmlNode node, string value)
		{
			XmlNode = node;
			Value = value;
		}
	}
}
