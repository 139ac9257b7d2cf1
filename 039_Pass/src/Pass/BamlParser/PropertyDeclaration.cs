/*
 * Holds a property's name and optional declaring type, and prints XML namespace declarations in
 * xmlns form.
 */
using DotNetCoreSupport.Common;


namespace Pass.BamlParser
{
	public class PropertyDeclaration : IPropertyDeclaration
	{
		public string Name { get; }
		public TypeDeclaration DeclaringType { get; }

		public PropertyDeclaration(string name, TypeDeclaration declaringType = null)
		{
			Name = name;
			DeclaringType = declaringType;
		}

		public override string ToString()
		{
			// A declaring type named XmlNamespace with no namespace and no assembly marks an xmlns
			// entry: an empty name gives "xmlns", and name "x" gives "xmlns:x".
			if (DeclaringType != null && DeclaringType.Name == "XmlNamespace" && DeclaringType.Namespace == null && DeclaringType.Assembly == null)
			{
				if (Name == null || Name.Length == 0)
					return "xmlns";
				else
					return "xmlns:" + Name;
			}
			else
				return Name;
		}
		// PropertyDeclaration.GetTypeDeclaration
		public ITypeDeclaration GetTypeDeclaration
		{
			get
			{
				return DeclaringType;
			}
		}
	}

}
