/*
 * Builds a tree of XamlObject nodes from a loaded XAML XmlDocument and ties each element and
 * property to Mono.Cecil type definitions. The constructor first reads the xmlns declarations on
 * the root element and turns each prefix into an AssemblyMapping of assemblies and CLR namespaces.
 * It then walks the elements recursively from the root. Each element's type is looked up through
 * its prefix; attributes become value properties, dotted child tags become complex properties, and
 * other child elements and text become a content property. Property types come from CLR properties
 * found up the base-type chain or, failing that, from a static Get method on the owner type, and
 * resolved element types are cached in _typeCache.
 */
using System;
using System.Collections.Generic;
using System.Xml;


using Mono.Cecil;

using Pass.AddIn.Core;

namespace Pass.Silverlight
{
	/// <summary>
	/// Holds the parsed tree in RootObject; the XmlNode references it keeps point into the same
	/// XmlDocument, so edits made through them change that document.
	/// </summary>
	internal class XamlDom
	{
		private XmlDocument _dom;
		private AssemblyDefinition _mainAssembly;
		private IAssemblyResolver _resolver;
		/// <summary>
		/// Maps prefix to namespace URI, taken from the root element's xmlns attributes only; the
		/// default namespace uses the empty prefix and the x prefix is left out.
		/// </summary>
		private Dictionary<string, string> _nsMapping;
		/// <summary>
		/// Reverse of _nsMapping, from URI to prefix; when two prefixes share a URI, the later one
		/// wins.
		/// </summary>
		private Dictionary<string, string> _uriPrefixMapping;
		/// <summary>
		/// Maps each prefix to the assemblies and CLR namespaces searched for element names with
		/// that prefix; a prefix whose assemblies fail to resolve has no entry.
		/// </summary>
		private Dictionary<string, AssemblyMapping> _assemblyMapping;
		/// <summary>
		/// The key is the prefix, a colon, then the full element name as written, so "sdk:DataGrid"
		/// is stored under "sdk:sdk:DataGrid"; failed lookups are not cached.
		/// </summary>
		private Dictionary<string, TypeDefinition> _typeCache = new Dictionary<string, TypeDefinition>();

		public XamlDom(XmlDocument dom, AssemblyDefinition mainAssembly,
			IAssemblyResolver resolver)
		{
			_dom = dom;
			_mainAssembly = mainAssembly;
			_resolver = resolver;

			try
			{
				// Initialize must run first, because element type lookups read _assemblyMapping.
				Initialize();
				RootObject = CreateXamlObjectFromElement(_dom.DocumentElement);
			}
			catch
			{
				throw;
			}
		}
		public XamlObject RootObject { get; private set; }

		private void Initialize()
		{
			//
			// build namespace mapping
			//
			_uriPrefixMapping = new Dictionary<string, string>();
			// _uriPrefixMapping must exist before this call, which fills it alongside the returned
			// map.
			_nsMapping = ParseXamlNamespaceMappings(_dom.DocumentElement);

			//
			// build assembly mpping
			// TypeName -> [AssemblyName, TypeDefinition]
			//
			_assemblyMapping = new Dictionary<string, AssemblyMapping>();
			foreach (KeyValuePair<string, string> pair in _nsMapping)
			{
				string prefix = pair.Key;
				string nsUri = pair.Value;

				// Checked before the general Microsoft URI branch, since the SDK URI also starts
				// with that text.
				if (nsUri.Equals("http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk"))
				{
					//
					// SDK mapping..
					//
					SilverlightAssemblyResolver resolver = _resolver as SilverlightAssemblyResolver;
					resolver.InitSdkCache();

					NamespaceMapping nsMapping = null;
					// Collects every SDK assembly that resolves; each one that does not resolve is
					// skipped without error.
					AssemblyMapping map = new AssemblyMapping();
					AssemblyDefinition asmDef = null;

					// System.Windows
					asmDef = Resolve("System.Windows.Controls, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Controls");
						nsMapping.AddClrNS("System.Windows");

						map.Add("System.Windows.Controls, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}

					// System.Windows.Controls.Data
					asmDef = Resolve("System.Windows.Controls.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Controls");
						nsMapping.AddClrNS("System.Windows.Controls.Primitives");

						map.Add("System.Windows.Controls.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}

					// System.Windows.Controls.Data.Input
					asmDef = Resolve("System.Windows.Controls.Data.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Controls");

						map.Add("System.Windows.Controls.Data.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}


					// System.Windows.Controls.Input
					asmDef = Resolve("System.Windows.Controls.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Controls");

						map.Add("System.Windows.Controls.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}

					// System.Windows.Controls.Navigation
					asmDef = Resolve("System.Windows.Controls.Navigation, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Controls");
						nsMapping.AddClrNS("System.Windows.Navigation");

						map.Add("System.Windows.Controls.Navigation, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}

					// System.Windows.Data
					asmDef = Resolve("System.Windows.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					if (asmDef != null)
					{
						nsMapping = new NamespaceMapping(asmDef);
						nsMapping.AddClrNS("System.Windows.Data");

						map.Add("System.Windows.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", nsMapping);
					}

					// The prefix gets an entry only if at least one SDK assembly resolved.
					if (map.Count > 0)
					{
						_assemblyMapping.Add(prefix, map);
					}
				}
				else if (nsUri.StartsWith("http://schemas.microsoft.com/"))
				{
					//
					// Wpf Mapping
					//
					AssemblyDefinition asmDef = Resolve("System.Windows, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e");

					// Without System.Windows the prefix gets no mapping, so its elements later
					// resolve to null types.
					if (asmDef == null)
						continue;

					NamespaceMapping nsMapping = new NamespaceMapping(asmDef);
					nsMapping.AddClrNS("System.Windows");
					nsMapping.AddClrNS("System.Windows.Controls");
					nsMapping.AddClrNS("System.Windows.Controls.Primitives");
					nsMapping.AddClrNS("System.Windows.Data");
					nsMapping.AddClrNS("System.Windows.Documents");
					nsMapping.AddClrNS("System.Windows.Ink");
					nsMapping.AddClrNS("System.Windows.Input");
					nsMapping.AddClrNS("System.Windows.Markup");
					nsMapping.AddClrNS("System.Windows.Media");
					nsMapping.AddClrNS("System.Windows.Media.Animation");
					nsMapping.AddClrNS("System.Windows.Media.Imaging");
					nsMapping.AddClrNS("System.Windows.Shapes");
					nsMapping.AddClrNS("System.Windows.Automation");

					AssemblyMapping assemblies = new AssemblyMapping();
					assemblies.Add("System.Windows, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e", nsMapping);

					_assemblyMapping.Add(prefix, assemblies);
				}
				else if (nsUri.StartsWith("clr-namespace"))
				{
					// For "clr-namespace:My.Controls;assembly=MyLib" this gives clrns
					// "My.Controls" and asmName "MyLib"; with no assembly part, asmName is null
					// and the main assembly is searched.
					ParseCustomNamesapceMapping(nsUri, out string clrns, out string asmName);
					AssemblyDefinition asmDef = _mainAssembly;
					if (asmName != null)
					{
						asmDef = Resolve(asmName);
						if (asmDef == null)
							continue;
					}

					NamespaceMapping nameMapping = new NamespaceMapping(asmDef);
					nameMapping.AddClrNS(clrns);

					AssemblyMapping assemblies = new AssemblyMapping();
					// Keyed by the resolved assembly's full name, not by the name written in the
					// XAML.
					assemblies.Add(asmDef.FullName, nameMapping);
					_assemblyMapping.Add(prefix, assemblies);
				}
			}
		}

		/// <summary>
		/// Parses a display name such as "Name, Version=..., Culture=..., PublicKeyToken=..." and
		/// passes it to the shared resolver, whose result may be null.
		/// </summary>
		private AssemblyDefinition Resolve(string name)
		{
			AssemblyNameReference reference = AssemblyNameReference.Parse(name);
			return _resolver.Resolve(reference);
		}

		/// <summary>
		/// Builds one XamlObject and recurses into child object elements, so the returned node
		/// carries the whole subtree.
		/// </summary>
		private XamlObject CreateXamlObjectFromElement(XmlElement element)
		{
			XamlObject ret = new XamlObject();
			ret.XmlElement = element;
			// Null when the prefix has no mapping or no mapped namespace holds the type.
			ret.ClrType = GetTypeDefinitionFromElement(element.Name);

			foreach (XmlAttribute attr in element.Attributes)
			{
				// Only x:Uid, x:Key and x:Name are kept; any other x: attribute is dropped.
				if (attr.Name.StartsWith("x:"))
				{
					if (attr.Name == "x:Uid")
					{
						ret.Uid = attr.Value;
					}
					else if (attr.Name == "x:Key")
					{
						ret.Key = attr.Value;
					}
					else if (attr.Name == "x:Name")
					{
						ret.Name = attr.Value;
					}

				}
				else if (attr.Name.StartsWith("xmlns"))
				{
					// Nested xmlns declarations add nothing to the prefix maps, which are built
					// from the root only.
					continue; // namepsace mapping. ignore now.
				}
				else
				{
					//
					// Ignore Markup Extension
					//
					if (IsMarkupExtensionValue(attr.Value))
						continue;

					// Values such as "{Binding Name}" were skipped above and never become
					// properties; GetPropertyFromAttribute itself never returns null.
					XamlProperty prop = GetPropertyFromAttribute(attr, ret);
					if (prop != null)
					{
						ret.Properties.Add(prop);
					}
				}
			}

			// Gathers child objects and text in document order; attached to the object only if
			// non-empty.
			XamlProperty contents = new XamlProperty();
			List<object> content = new List<object>();
			contents.Value = content;
			contents.Kind = XamlPropertyType.Content;

			foreach (XmlNode node in element.ChildNodes)
			{
				switch (node.NodeType)
				{
					case XmlNodeType.Element:
						XmlElement childElement = node as XmlElement;
						// A dotted tag such as Grid.RowDefinitions is a property element, not a
						// child object.
						if (childElement.Name.Contains("."))
						{
							XamlProperty prop = GetComplexPropertyFromTag(childElement);
							if (prop != null)
							{
								ret.Properties.Add(prop);
							}
						}
						else
						{
							content.Add(CreateXamlObjectFromElement(childElement));
						}
						break;
					// Whitespace-only nodes kept by PreserveWhitespace have their own node types
					// and fall through, as do comments and CDATA.
					case XmlNodeType.Text:
						// Stores the trimmed text but keeps the original node, so a replacement
						// written later replaces the untrimmed text.
						content.Add(new XamlLiteralNode(node, ClearWhitespaces(node.Value)));
						break;
				}
			}

			if (content.Count > 0)
				ret.Properties.Add(contents);

			return ret;
		}

		/// <summary>
		/// True for values wrapped in braces after trimming, e.g. " {StaticResource Key} ".
		/// </summary>
		private bool IsMarkupExtensionValue(string value)
		{
			value = value.Trim();
			return value.StartsWith("{") && value.EndsWith("}");
		}

		/// <summary>
		/// Produces a value property whose Value is the raw attribute text; the name is resolved
		/// against the parent's type, or against the owner type for dotted names.
		/// </summary>
		private XamlProperty GetPropertyFromAttribute(XmlAttribute attribute, XamlObject parent)
		{
			XamlProperty ret = new XamlProperty();
			ret.Kind = XamlPropertyType.Value;
			ret.XmlNode = attribute;

			ret.Value = attribute.Value;
			ret.Name = attribute.Name;

			TypeDefinition type = parent.ClrType;
			if (ret.Name.Contains("."))
			{
				//
				// Attached Property?
				//
				string[] parts = ret.Name.Split('.');
				// For "Grid.Row", typeReference is "Grid" and the name becomes "Row"; a prefix on
				// the type, as in "local:Foo.Bar", stays in typeReference and is split off by
				// GetTypeDefinitionFromElement.
				string typeReference = parts[0];
				string[] parts2 = parts[1].Split(new string[]
				{
					":"
				}, StringSplitOptions.None);
				string typePrefix = (parts2.Length > 1) ? parts2[0] : string.Empty;

				ret.Name = (parts2.Length > 1) ? parts2[1] : parts2[0];

				// Requires typePrefix (empty for "Grid.Row") to be declared on the root; otherwise
				// the indexer throws KeyNotFoundException.
				string uri = _nsMapping[typePrefix];
				type = GetTypeDefinitionFromElement(typeReference);
			}
			// When the owner type is unknown, type is null and the property keeps null types.
			FindProperty(type, ret.Name, ret);


			return ret;
		}

		/// <summary>
		/// Finds the first static method named Get plus the property name, e.g. GetRow for Row, and
		/// resolves its return type; null if none exists or it cannot be resolved. Only the given
		/// type is searched, not its bases.
		/// </summary>
		private TypeDefinition FindAttachedPropertyType(TypeDefinition attachingType, string propertyName)
		{
			//
			// Property Type is stored as a return value of Get[PropertyName] method.
			//
			foreach (MethodDefinition method in attachingType.Methods)
			{
				if (!method.IsStatic)
					continue;

				if (method.Name == string.Format("Get{0}", propertyName))
				{
					return GetTypeDefinitionFromTypeReference(method.ReturnType);
				}
			}
			return null;
		}

		/// <summary>
		/// For a tag like "Grid.RowDefinitions", the part before the first dot names the owner type
		/// and the rest names the property. Returns null for a tag with no children or an owner
		/// type that cannot be found.
		/// </summary>
		private XamlProperty GetComplexPropertyFromTag(XmlElement tag)
		{
			if (tag.ChildNodes.Count == 0)
				return null;

			XamlProperty ret = new XamlProperty();
			ret.Kind = XamlPropertyType.Complex;

			int index = tag.Name.IndexOf(".");
			string typeName = tag.Name.Substring(0, index);
			TypeDefinition type = GetTypeDefinitionFromElement(typeName);
			if (type == null)
			{
				return null;
			}
			ret.Name = tag.Name.Substring(index + 1, tag.Name.Length - index - 1);

			FindProperty(type, ret.Name, ret);

			List<object> content = new List<object>();
			ret.Value = content;

			// Unlike element content, every child element here becomes an object, even a dotted
			// one.
			foreach (XmlNode node in tag.ChildNodes)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					content.Add(CreateXamlObjectFromElement(node as XmlElement));
				}
				else if (node.NodeType == XmlNodeType.Text)
				{
					XamlLiteralNode literal = new XamlLiteralNode(node, ClearWhitespaces(node.Value));
					content.Add(literal);
				}
			}

			return ret;
		}

		/// <summary>
		/// Walks up the base chain via GetBaseType, checking the interfaces each type lists
		/// directly; generic IList and IDictionary match by name prefix, such as
		/// "System.Collections.Generic.IList`1&lt;...&gt;". Returns false at System.Object or an
		/// unresolvable base.
		/// </summary>
		private bool ImplementsIListOrIDictionary(TypeDefinition type)
		{
			if (type == null || (type.FullName == "System.Object"))
				return false;

			foreach (InterfaceImplementation ifs in type.Interfaces)
			{
				TypeReference ifType = (ifs as InterfaceImplementation).InterfaceType;
				if (ifType.FullName == "System.Collections.IList" ||
					ifType.FullName == "System.Collections.IDictionary" ||
					ifType.FullName.StartsWith("System.Collections.Generic.IDictionary") ||
					ifType.FullName.StartsWith("System.Collections.Generic.IList"))
					return true;
			}

			TypeDefinition baseType = GetBaseType(type);
			return ImplementsIListOrIDictionary(baseType);
		}

		/// <summary>
		/// The reference's scope decides where to look: a ModuleDefinition gives its own assembly,
		/// an AssemblyNameReference is resolved by full name, and other scopes by their bare name.
		/// Both outputs stay null when resolution fails.
		/// </summary>
		private void GetTypeDefinitionFromTyeReference(TypeReference reference, out TypeDefinition typeDef,
			out AssemblyDefinition asmDef)
		{
			typeDef = null;
			asmDef = null;
			IMetadataScope scope = reference.Scope;
			string asmName = scope.Name;
			if (scope is AssemblyNameReference)
			{
				asmName = (scope as AssemblyNameReference).FullName;
			}
			else if (scope is ModuleDefinition)
			{
				asmDef = (scope as ModuleDefinition).Assembly;
			}

			if (asmDef == null)
			{
				asmDef = Resolve(asmName);
				if (asmDef == null)
				{
					return;
				}
			}

			// Searches the main module only, by the reference's full name.
			typeDef = asmDef.MainModule.GetType(reference.FullName);
		}

		private TypeDefinition GetTypeDefinitionFromTypeReference(TypeReference reference)
		{
			GetTypeDefinitionFromTyeReference(reference, out TypeDefinition typedef,
				out AssemblyDefinition asmdef);
			return typedef;
		}

		/// <summary>
		/// Fills DeclaringType and PropertyType from the property with this name, then continues
		/// into the base type, stopping before System.Object; if a base also declares the name, its
		/// values are the ones left.
		/// </summary>
		private void FindClrProperty(TypeDefinition type, string propertyName, XamlProperty xamlProperty)
		{
			if (type == null)
				return;

			foreach (PropertyDefinition prop in type.Properties)
			{
				if (prop.Name == propertyName)
				{
					xamlProperty.DeclaringType = GetTypeDefinitionFromTypeReference(prop.DeclaringType);
					xamlProperty.PropertyType = GetTypeDefinitionFromTypeReference(prop.PropertyType);
					break;
				}
			}

			TypeDefinition baseType = GetBaseType(type);
			if (baseType != null && (baseType.FullName != "System.Object"))
			{
				FindClrProperty(baseType, propertyName, xamlProperty);
			}
		}
		private void FindProperty(TypeDefinition type, string propertyName, XamlProperty xamlProperty)
		{
			if (type == null)
				return;

			//
			// Find Clr Property First
			// 
			FindClrProperty(type, propertyName, xamlProperty);

			//
			// if could not found. try to find attached property
			//
			if (xamlProperty.DeclaringType == null)
			{
				// Reached when no CLR property matched; the type is marked as owner of an attached
				// property even if no Get method exists, in which case PropertyType is null.
				xamlProperty.PropertyType = FindAttachedPropertyType(type, propertyName);
				xamlProperty.DeclaringType = type;
				xamlProperty.IsAttachedProperty = true;
			}
		}

		/// <summary>
		/// Returns the TypeDefinition for a possibly prefixed name by searching that prefix's
		/// AssemblyMapping; unmapped prefixes and unknown names give null.
		/// </summary>
		private TypeDefinition GetTypeDefinitionFromElement(string elementName)
		{
			string prefix, name;
			SplitPrefix(elementName, out prefix, out name);
			string key = String.Format("{0}:{1}", prefix, elementName);
			if (_typeCache.ContainsKey(key))
			{
				return _typeCache[key];
			}

			TypeDefinition type = null;
			if (_assemblyMapping.ContainsKey(prefix))
			{
				type = _assemblyMapping[prefix].GetType(name);
				if (type != null)
				{
					_typeCache[key] = type;
					return type;
				}
			}

			return null;
		}

		/// <summary>
		/// "sdk:DataGrid" gives prefix "sdk" and name "DataGrid"; "Button" gives an empty prefix,
		/// matching the default xmlns key.
		/// </summary>
		private void SplitPrefix(string elementName, out string prefix, out string name)
		{
			string[] parts = elementName.Split(':');
			if (parts.Length > 1)
			{
				prefix = parts[0];
				name = parts[1];
			}
			else
			{
				name = parts[0];
				prefix = String.Empty;
			}
		}

		private void ParseCustomNamesapceMapping(string mapping, out string ns, out string assembly)
		{
			ns = assembly = null;
			int idx = mapping.IndexOf(":");
			int idx2 = mapping.IndexOf(";");
			if (idx2 == -1)
			{
				idx2 = mapping.Length;
			}
			else
			{
				// Skips the ten characters of ";assembly=" that follow the namespace.
				assembly = mapping.Substring(idx2 + 10, mapping.Length - idx2 - 10);
			}
			// Takes the text between the first colon and the semicolon, or the end, i.e. what
			// follows "clr-namespace:".
			ns = mapping.Substring(idx + 1, idx2 - idx - 1);
		}

		/// <summary>
		/// "xmlns" maps the empty prefix and "xmlns:sdk" maps "sdk"; only the given element's own
		/// attributes are read.
		/// </summary>
		private Dictionary<string, string> ParseXamlNamespaceMappings(XmlElement root)
		{
			Dictionary<string, string> mappings = new Dictionary<string, string>();
			foreach (XmlAttribute attr in root.Attributes)
			{
				if (attr.Name.StartsWith("xmlns"))
				{
					string nsUri = attr.Value;
					string prefix = String.Empty;
					int idx = attr.Name.IndexOf(":");
					if (idx > 0)
					{
						prefix = attr.Name.Substring(idx + 1, attr.Name.Length - idx - 1);
						if (prefix == "x")
						{
							// xaml namespace is ignored.
							continue;
						}

					}
					mappings.Add(prefix, nsUri);
					_uriPrefixMapping[nsUri] = prefix;
				}
			}
			return mappings;
		}

		/// <summary>
		/// Looks in another assembly when the base's scope name differs from the type's own; null
		/// when that assembly cannot be resolved or the type is not in its main module.
		/// GetElementType drops generic arguments, so Base`1&lt;System.String&gt; is looked up as
		/// Base`1.
		/// </summary>
		private TypeDefinition GetBaseType(TypeDefinition type)
		{
			//base-type of the type is in external assembly.
			ModuleDefinition module = type.Module;
			if (type.BaseType.Scope.Name != type.Scope.Name)
			{
				//try to resolve..
				AssemblyNameReference reference = type.BaseType.Scope as AssemblyNameReference;
				AssemblyDefinition asmdef = _resolver.Resolve(reference);
				if (asmdef == null)
					return null;

				module = asmdef.MainModule;
			}

			return module.GetType(type.BaseType.GetElementType().FullName);
		}

		/// <summary>
		/// Trims leading and trailing whitespace; null stays null.
		/// </summary>
		private string ClearWhitespaces(string str)
		{
			if (str == null)
				return null;

			return str.Trim();
		}
	}

}
