/*
 * Models one property of a parsed BAML element: its declaration, value, record offset, id, kind,
 * optional converter type and localizability. It builds a dotted full name from the declaring
 * type. ToBinary and FromBinary turn it into a byte array and back, and they must keep the same
 * field order. Translation checks go to PropertyValidator.
 */
using System;
using System.Text;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	public class BamlProperty : IBamlProperty
    {
		public Int16 PropertyId { get; set; }
		public Object Value { get; set; }
		/// <summary>
		/// Stays -1 unless a constructor taking an offset sets it or FromBinary restores the stored
		/// one.
		/// </summary>
		public Int64 Offset { get; set; } = -1;

		// if LocalizabilityInfo is null here, it hasn't been defined in the XAML and is left to parent elements.
		public LocalizabilityInfo LocalizabilityInfo { get; internal set; }

		#region Properties
		public PropertyDeclaration PropertyDeclaration
		{
			get;
			set;
		}

		public DotNetCoreSupport.Common.PropertyType PropertyType { get; set; }

		public TypeDeclaration ConverterType { get; set; }

		public bool IsAttachedProperty { get; internal set; }
		#endregion

		// Getter.ToString

		public override string ToString()
		{
			// With no declaration the name is empty, e.g. "Name= , Value=5", so res is never null
			// and the test below only depends on Value.
			string res = "Name= " + (PropertyDeclaration?.Name ?? String.Empty);
			if( res != null && Value != null )
            {
				res = res + ", Value=" + Value.ToString();
            }
			return res;
		}

		/// <summary>
		/// Only FromBinary uses this constructor; it sets PropertyType last, from the stream.
		/// </summary>
		private BamlProperty()
        {

        }
		public BamlProperty(DotNetCoreSupport.Common.PropertyType propertyType)
		{
			this.PropertyType = propertyType;
		}		
		public BamlProperty(DotNetCoreSupport.Common.PropertyType propertyType, Int64 offset)
		{
			this.PropertyType = propertyType;
			this.Offset = offset;
		}
		public BamlProperty(DotNetCoreSupport.Common.PropertyType propertyType, Int64 offset, TypeDeclaration converterType)
		{
			this.PropertyType = propertyType;
			this.Offset = offset;
			this.ConverterType = converterType;
		}

		// BamlProperty.CreateFullQualifiedName
		public string CreateFullQualifiedName()
		{
			// Null unless both declaration and declaring type exist; e.g. namespace
			// System.Windows.Controls, type TextBlock, property Text gives
			// System.Windows.Controls.TextBlock.Text.
			if (this.PropertyDeclaration == null)
				return null;
			if (this.PropertyDeclaration.DeclaringType == null)
				return null;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(this.PropertyDeclaration.DeclaringType.Namespace);
			builder.Append(".");
			builder.Append(this.PropertyDeclaration.DeclaringType.Name);
			builder.Append(".");
			builder.Append(this.PropertyDeclaration.Name);

			return builder.ToString();
		}

		public DotNetCoreSupport.Common.IPropertyDeclaration GetPropertyDeclaration
		{
			get
			{
				return PropertyDeclaration;
			}
		}

		public void SetAttachedProperty(bool isAttachedProperty)
		{
			IsAttachedProperty = isAttachedProperty;
		}

		public void SetValue(string val)
		{
			Value = val;
		}

		public string ValueToString()
        {
			return this.Value.ToString();
        }

		public bool IsPropertyTranslationValid(string val)
		{
			return PropertyValidator.IsPropertyTranslationValid(this, val);
		}

		public byte[] ToBinary()
		{
			MemoryStream memoryStream = new System.IO.MemoryStream();
			BinaryWriter writer = new BinaryWriter(memoryStream);
			writer.Write(this.Offset);		// for backuwards compatibility reasons, this has to stay first
			// The literal string "null" replaces all four declaration strings; FromBinary tests
			// the first string for it to know whether three more strings follow.
			if( this.PropertyDeclaration == null )
            {
				writer.Write("null");       // propertydeclaration doesn't exist - write empty id
            } else
            { 
				// Needs a declaring type with an assembly. The namespace falls back to empty
				// because BinaryWriter.Write(string) rejects null. The order is assembly, type
				// name, namespace, property name, and FromBinary reads them in that order.
				writer.Write(this.PropertyDeclaration.DeclaringType.Assembly.FullName);
				writer.Write(this.PropertyDeclaration.DeclaringType.Name);
				writer.Write(this.PropertyDeclaration.DeclaringType.Namespace ?? String.Empty);
				writer.Write(this.PropertyDeclaration.Name);
			}
			// Without a declaration the layout is Int64 offset, "null", Int16 id, one type byte.
			writer.Write(this.PropertyId);
			writer.Write((byte)this.PropertyType);
			writer.Flush();
			return memoryStream.ToArray();
		}

		/// <summary>
		/// ConverterType, Value, LocalizabilityInfo and IsAttachedProperty are not stored, so the
		/// rebuilt property leaves them at their defaults.
		/// </summary>
		public static BamlProperty FromBinary(Byte[] data)
		{
			BamlProperty newProp = new BamlProperty();
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			Int64 offset = reader.ReadInt64();                                                              // 1. offset
			String propDecl = reader.ReadString();                                                          // 2. assembly name or "null"

			if( propDecl != "null" )
            {
                string propDeclName = reader.ReadString();											// 3. propDeclName = propDecl.Name
                string propDeclNamespace = reader.ReadString();                                     // 4. propDeclNamespace
                string propDeclPropName = reader.ReadString();                                      // 5. propDeclPropName
                // The assembly full name string is parsed back into a reference for the rebuilt
                // declaring type.
                IAssemblyNameReference assmRef = BamlHelper.ParseAssemblyNameReference(propDecl);
				TypeDeclaration propDeclDeclType = new TypeDeclaration(propDeclName, propDeclNamespace, assmRef);
				newProp.PropertyDeclaration = new PropertyDeclaration(propDeclPropName, propDeclDeclType);
            }
			newProp.PropertyId = reader.ReadInt16();												// 6. prop id
			newProp.Offset = offset;
			newProp.PropertyType = (DotNetCoreSupport.Common.PropertyType)reader.ReadByte();   // 7. type
			return newProp;
		}

		public string PropertyDeclarationName
        {
			get {
				if (this.PropertyDeclaration == null)
					return null;
				return this.PropertyDeclaration.Name;
			}
		}
	}
}
