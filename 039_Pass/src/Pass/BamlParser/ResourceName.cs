using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	/// <summary>
	/// A class which represents a resource name in a BAMLStreamReader.ReadNamedResource
	/// </summary>
	public class ResourceName
	{
		private String _name;
		private PropertyDeclaration _propertyDeclaration;
		private int _id;

		/// <summary>
		/// Initializes the ResourceName.
		/// </summary>
		/// <param name="name">The name (ie KeyTipTextStyle)</param>
		public ResourceName(String name)
		{
			_name = name;
		}

		/// <summary>
		/// For resource names which are x:Key strings.
		/// </summary>
		public ResourceName(String name, int id)
		{
			_name = name;
			_id = id;
		}

		/// <summary>
		/// Initializes the ResourceName.
		/// </summary>
		/// <param name="propertyDeclaration">The property declaration, which includes the
		/// name (ie KeyTipTextStyle) and the declaring type, which includes name, assembly name, and namespace </param>
		public ResourceName(PropertyDeclaration propertyDeclaration)
		{
			_propertyDeclaration = propertyDeclaration;
			// Throws when propertyDeclaration is null.
			_name = propertyDeclaration.Name;
		}

		/// <summary>
		/// Override to return Name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Gets Name.
		/// </summary>
		public String Name
		{
			get { return _name; }
		}

		/// <summary>
		/// For resource strings that are x:Key strings, ID is the first Int32 of the key value.
		/// </summary>
		public int Id
        {
			get { return _id; }
        }

		/// <summary>
		/// Gets the PropertyDeclaration.
		/// </summary>
		public PropertyDeclaration PropertyDeclaration
		{
			get { return _propertyDeclaration; }
		}

		/// <summary>
		/// Gets the full name (ie System.Windows.Documents.TextElement.KeyTipTextStyle)
		/// </summary>
		public String FullName
		{
			get
			{
				if (_propertyDeclaration == null)
					return _name;

				// For example, namespace System.Windows.Documents, type TextElement and name
				// KeyTipTextStyle give "System.Windows.Documents.TextElement.KeyTipTextStyle".
				return new StringBuilder()
					.Append(_propertyDeclaration.DeclaringType.Namespace)
					.Append(".")
					.Append(_propertyDeclaration.DeclaringType.Name)
					.Append(".")
					.Append(_name)
					.ToString();
			}
		}

		#region Serialization

		/// <summary>
		/// gets a byte array for the ResourceName (x:static/x:key)
		/// </summary>
		/// <returns></returns>
		public byte[] ToBinary()
        {
			var memoryStream = new MemoryStream();
			var writer = new BinaryWriter(memoryStream);
			// Layout: the string "null" or four strings (assembly full name, type name, type
			// namespace, property name), then Int32 id. The id is written in both cases.
			// After a "null" marker and the id, the name string follows.
			if (_propertyDeclaration == null)
				writer.Write("null");
			else
			{
				writer.Write(this._propertyDeclaration.DeclaringType.Assembly.FullName);
				writer.Write(this._propertyDeclaration.DeclaringType.Name);
				writer.Write(this._propertyDeclaration.DeclaringType.Namespace);
				writer.Write(this._propertyDeclaration.Name);
			}
			writer.Write(_id);
			if (_propertyDeclaration == null)
				writer.Write(_name ?? String.Empty);
            writer.Flush();
            return memoryStream.ToArray();
        }

		/// <summary>
		/// creates a ResourceName from a byte[].
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static ResourceName FromBinary(byte[] data)
        {
            ResourceName retVal = null;
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            String propDecl = reader.ReadString();                                                        // 1. assembly name or "null"
            // For the "null" marker, the id and the name follow; data without a name gives null.
            if( propDecl != "null" )
            { 
                string declDeclName = reader.ReadString();                                              // 2. declDeclName
                string declDeclNamespace = reader.ReadString();                                         // 3. declDeclNamespace
                string realPropDecl = reader.ReadString();                                              // 4. realPropDecl
                IAssemblyNameReference assmRef = BamlHelper.ParseAssemblyNameReference(propDecl);
                TypeDeclaration declDeclType = new TypeDeclaration(declDeclName, declDeclNamespace, assmRef);
                retVal = new ResourceName(new PropertyDeclaration(realPropDecl, declDeclType));
            }                
            else if (reader.BaseStream.Length - reader.BaseStream.Position > 4)
            {
                int id = reader.ReadInt32();
                retVal = new ResourceName(reader.ReadString(), id);
            }
            if (retVal != null && retVal._propertyDeclaration != null)
                retVal._id = reader.ReadInt32();                                                      // 5. Id
            return retVal;
        }

        #endregion // Serialization
    }
}
