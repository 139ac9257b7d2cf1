/*
 * Builds a BamlElement tree from XAML bytes by walking XmlReader nodes in order. A paired stack
 * holds each open element with its CLR type, which is resolved through XamlTypeMapper against the
 * WPF presentation namespace. Attributes become properties through reflection on the element's
 * type. Dotted tags open property elements: they set the stack's ComplexMode so that the next
 * child element becomes the property's value. Other children and text go into the parent's content
 * property. ElementEnd never pops the last stack entry, so the root stays there for the
 * constructor to take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Markup;
using System.Reflection;
using System.Windows;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	public class XamlParser : IWpfParser
	{
		/// <summary>
		/// Top of this stack is the element currently receiving attributes, children and text.
		/// </summary>
		private Stack _stack = new Stack();

		private XamlTypeMapper _typeMapper = XamlTypeMapper.DefaultMapper;

		private BamlElement _rootElement;

		/// <summary>
		/// Every tag and attached-owner name is resolved in this namespace only.
		/// </summary>
		private const String DefaultNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		public XamlParser(IDotNetStream xamlStream)
		{
			DotNetLog.Check("XamlParser");
			// The whole stream is read from position 0, whatever its current position is.
			byte[] xaml = new byte[xamlStream.Length];
			xamlStream.SetPosition(0);
			xamlStream.Read(ref xaml, 0, xaml.Length);
			Parse(XmlReader.Create(new System.IO.MemoryStream(xaml)));
			var type = default(Type);
			// After parsing, only the root remains on the stack, so this pop yields RootElement.
			_stack.Pop(out _rootElement, out type);
		}
		private void Parse(XmlReader reader)
		{
			while (reader.Read())
			{
				// Taken from the current node before dispatch, so a dotted end tag such as
				// "</Grid.RowDefinitions>" is recognised as the end of a property element.
				bool isComplex = reader.Name.Contains(".");
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						ReadElement(reader);
						break;

					case XmlNodeType.Text:
						Content(reader.Value.Trim());
						break;
				}

				// A self-closing tag such as "<Button/>" produces no EndElement node, so it is
				// closed in the same iteration that opened it. The continue keeps a closing
				// property tag from popping its owner element.
				if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
				{
					if (isComplex)
					{
						ComplexTagEnd();
						continue;
					}
					ElementEnd();
				}
			}
		}
		/// <summary>
		/// The do-while reads the first attribute unconditionally, so callers must check
		/// HasAttributes first. MoveToElement returns the reader to the element so that
		/// IsEmptyElement in Parse refers to the tag.
		/// </summary>
		private void IterrateAttributes(XmlReader reader)
		{
			reader.MoveToFirstAttribute();
			do
			{
				ReadAttribute(reader);
			} while (reader.MoveToNextAttribute());
			reader.MoveToElement();
		}

		/// <summary>
		/// The check is case-insensitive and drops every namespace declaration and x:Class.
		/// </summary>
		private bool DisregardAttribute(string name)
		{
			name = name.ToLower().Trim();
			if (name.StartsWith("xmlns"))
			{
				return true;
			}
			if (name == "x:class")
			{
				return true;
			}
			return false;
		}

		private void ReadAttribute(XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.Value;

			if (DisregardAttribute(name))
				return;

			// "Grid.Row" splits into owner "Grid" and name "Row". Any further dotted parts are
			// ignored.
			if (name.Contains("."))
			{
				var split = name.Split(new char[] { '.' });
				AttachedAttribute(split[0], split[1], value);
				return;
			}
			Attribute(name, value);
		}

		private void PushProperty(BamlProperty property)
		{
			BamlElement current = null;
			Type currentType = null;
			_stack.Peek(out current, out currentType);
			current.Properties.Add(property);
		}

		private void ReadAttachedProperty(string name, string value, Type parentType)
		{
			var parts = name.Split(new char[] { '.' });
			var type = parts[0];
			name = parts[1];

			var result = CreateAttachedProperty(type, name);
			result.Value = value;

			PushProperty(result);
		}

		private void ReadComplexElement(XmlReader reader)
		{
			var parts = reader.Name.Split(new char[] { '.' });
			var type = parts[0];
			var name = parts[1];

			ComplexTagStart(type, name);
		}

		private void ReadElement(XmlReader reader)
		{
			var tag = reader.Name;

			if (tag.Contains("."))
			{
				ReadComplexElement(reader);
				return;
			}

			ElementStart(tag);

			if (reader.HasAttributes)
			{
				IterrateAttributes(reader);
			}
		}

		/// <summary>
		/// Returns the first Single-typed property whatever its name. A newly created property is
		/// not added here: exists tells the caller to add it.
		/// </summary>
		private BamlProperty GetOrCreateContentProperty(BamlElement element, PropertyInfo contentProp, out bool exists)
		{
			exists = false;
			for (int i = 0; i < element.Properties.Count; i++)
			{
				if (element.Properties[i].PropertyType == PropertyType.Single)
				{
					exists = true;
					return element.Properties[i];
				}
			}

			BamlProperty result = CreateProperty(contentProp);
			result.PropertyType = PropertyType.Single;
			return result;
		}

		private BamlProperty CreateAttachedProperty(string type, string name)
		{
			var propType = _typeMapper.GetType(DefaultNamespace, type);
			return CreateProperty(propType, name);
		}

		private BamlProperty CreateProperty(Type attachedType, string name)
		{
			var aName = BamlHelper.ParseAssemblyNameReference(attachedType.Assembly.FullName);
			var typeDecl = new TypeDeclaration(attachedType.Name, attachedType.Namespace, aName);

			var result = new BamlProperty(PropertyType.Normal);
			var propDecl = new PropertyDeclaration(name, typeDecl);
			result.PropertyDeclaration = propDecl;
			return result;
		}

		private BamlProperty CreateProperty(PropertyInfo pi)
		{
			var declType = pi.DeclaringType;
			var aname = BamlHelper.ParseAssemblyNameReference(declType.Assembly.FullName);
			var typeDecl = new TypeDeclaration(declType.Name, declType.Namespace, aname);

			var property = new BamlProperty(PropertyType.Normal);
			var propDecl = new PropertyDeclaration(pi.Name, typeDecl);
			property.PropertyDeclaration = propDecl;
			return property;
		}

		/// <summary>
		/// parentType comes from the top of the stack, and both callers pass that same top element
		/// as parent. Content accumulates in one list, so two Buttons inside a StackPanel end up as
		/// one Single property holding a list of two.
		/// </summary>
		private void AddToContentProperty(object content, BamlElement parent)
		{
			var parentType = default(Type);
			var currentElement = default(BamlElement);
			_stack.Peek(out currentElement, out parentType);

			var contentProp = null as PropertyInfo;
			contentProp = RuntimeHelper.GetContentProperty(parentType);

			bool exists = false;
			var property = GetOrCreateContentProperty(parent, contentProp, out exists);

			IList list = null;
			if (property.Value is IList)
				list = property.Value as IList;
			else
				list = new ArrayList();

			list.Add(content);
			property.Value = list;

			if (!exists)
			{
				parent.Properties.Add(property);
			}
		}

		public BamlElement RootElement
		{
			get { return _rootElement; }
		}

		internal class ExtensionParser
		{
			/// <summary>
			/// "{}" is the escape prefix, so "{}{text}" is literal while "{StaticResource Key}"
			/// counts as an extension.
			/// </summary>
			public static bool IsExtensionString(string value)
			{
				if (value.StartsWith("{"))
				{
					//Escape pair of curly brackets
					if (value.Length > 1 && value[1] == '}')
						return false;

					if (value.EndsWith("}"))
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// After the outer braces are trimmed, the first whitespace-delimited word is the
			/// command and the rest is the argument: "{StaticResource Brush1}" gives
			/// "StaticResource" and " Brush1". Any other command, such as Binding, returns early
			/// and leaves the raw string as the value.
			/// </summary>
			public void ParseExtensionString(BamlProperty property, string value)
			{
				value = value.Trim();
				value = value.Trim(new char[] { '{', '}' });

				Type type = null;
				string command = null;
				string content = null;
				int i = 0;
				char c;
				while (i < value.Length && !char.IsWhiteSpace(c = value[i]))
				{
					command += c.ToString();
					++i;
				}

				content = value.Substring(i, value.Length - i);
				switch (command)
				{
					case "StaticResource":
						type = typeof(StaticResourceExtension);
						break;

					case "DynamicResource":
						type = typeof(DynamicResourceExtension);
						break;

					default:
						return;
				}
				property.PropertyType = PropertyType.Extension;
				property.Value = CreateResourceExtension(type, content);
			}

			private BamlElement CreateResourceExtension(Type extensionType, object arg)
			{
				// The argument is stored as given, including its leading space.
				var result = new BamlElement() { Arguments = { arg } };
				var aName = BamlHelper.ParseAssemblyNameReference(extensionType.Assembly.FullName);
				var typeDecl = new TypeDeclaration(extensionType.Name, extensionType.Namespace, aName);

				result.TypeDeclaration = typeDecl;
				return result;
			}
		}
		private void ElementStart(string elementStr)
		{
			var current = new BamlElement();

			Type elementType = _typeMapper.GetType(DefaultNamespace, elementStr);

			var aName = BamlHelper.ParseAssemblyNameReference(elementType.Assembly.FullName);
			var typeDecl = new TypeDeclaration(elementType.Name, elementType.Namespace, aName);
			current.TypeDeclaration = typeDecl;

			// The root has no parent, so it is only pushed.
			if (_stack.Count > 0)
			{
				var parent = null as BamlElement;
				var parentType = null as Type;
				_stack.Peek(out parent, out parentType);

				//This element is a value property
				if (_stack.ComplexMode)
				{
					// ComplexTagStart pushed the property last, after all of the parent's
					// attributes. Clearing the mode means only the first element after the
					// property tag is taken as its value.
					var property = parent.Properties[parent.Properties.Count - 1];
					SetPropertyValue(property, current);
					_stack.ComplexMode = false;
				}
				//A child element not a property, need to add to complexcontainer
				else
				{
					AddToContentProperty(current, parent);
				}
			}
			_stack.Push(current, elementType);
		}

		/// <summary>
		/// Normal and Extension properties are replaced, while List, Dict and Single values
		/// accumulate in an ArrayList.
		/// </summary>
		private void SetPropertyValue(BamlProperty property, object value)
		{
			if (property.PropertyType == PropertyType.Normal || property.PropertyType == PropertyType.Extension)
			{
				property.Value = value;
				return;
			}
			var values = property.Value as ArrayList;
			if (values == null)
			{
				values = new ArrayList();
			}
			values.Add(value);
			property.Value = values;
		}

		/// <summary>
		/// The count check keeps the root on the stack for the constructor.
		/// </summary>
		private void ElementEnd()
		{
			if (_stack.Count > 1)
				_stack.Pop();
		}

		private void Attribute(string name, string value)
		{
			var parent = null as BamlElement;
			var parentType = null as Type;
			_stack.Peek(out parent, out parentType);

			var property = null as BamlProperty;
			// x: attributes such as x:Name or x:Key get no type declaration. Any other name must
			// be a public CLR property of the element's type, or the attribute is silently
			// dropped.
			if (name.ToLower().StartsWith("x:"))
			{
				property = new BamlProperty(PropertyType.XamlAttrib);
				var decl = new PropertyDeclaration(name, null);
				property.PropertyDeclaration = decl;
			}
			else
			{
				var pi = parentType.GetProperty(name);
				if (pi == null)
					return;
				property = CreateProperty(pi);
			}
			property.Value = value;
			if (ExtensionParser.IsExtensionString(value))
			{
				new ExtensionParser().ParseExtensionString(property, value);
			}
			PushProperty(property);
		}

		/// <summary>
		/// The owner type and property come from the tag, for example "ItemsControl.Items".
		/// IList-typed properties become List, IDictionary-typed ones become Dict, and any other
		/// type becomes Extension. A property name that does not resolve makes CreateProperty
		/// throw.
		/// </summary>
		private void ComplexTagStart(string type, string name)
		{
			_stack.ComplexMode = true;

			var parent = null as BamlElement;
			var parentType = null as Type;
			_stack.Peek(out parent, out parentType);

			var pi = _typeMapper.GetType(DefaultNamespace, type).GetProperty(name);

			var property = CreateProperty(pi);
			var propType = PropertyType.Extension;
			if (typeof(IList).IsAssignableFrom(pi.PropertyType))
			{
				propType = PropertyType.List;
			}
			else if (typeof(IDictionary).IsAssignableFrom(pi.PropertyType))
			{
				propType = PropertyType.Dict;
			}
			property.PropertyType = propType;
			PushProperty(property);
		}

		private void ComplexTagEnd()
		{
			_stack.ComplexMode = false;
		}

		/// <summary>
		/// Trimmed text is added as a string to the content property of the top element.
		/// </summary>
		private void Content(string content)
		{
			var elem = null as BamlElement;
			var elemType = null as Type;

			_stack.Peek(out elem, out elemType);
			AddToContentProperty(content, elem);
		}

		private void AttachedAttribute(string type, string name, string value)
		{
			// The value is kept as a raw string with no extension parsing. The declaration records
			// the owner type, for example Grid for "Grid.Row".
			var attachedType = _typeMapper.GetType(DefaultNamespace, type);
			var property = new BamlProperty(PropertyType.Normal);

			var aName = BamlHelper.ParseAssemblyNameReference(attachedType.Assembly.FullName);
			var typeDecl = new TypeDeclaration(attachedType.Name, attachedType.Namespace, aName);
			property.PropertyDeclaration = new PropertyDeclaration(name, typeDecl);
			property.Value = value;
			PushProperty(property);
		}

		public List<string> ReferencedAssemblies
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		/// <summary>
		/// Elements and types are always pushed and popped together, so each Peek returns a
		/// matching pair.
		/// </summary>
		internal class Stack
		{
			private Stack<BamlElement> _elementStack = new Stack<BamlElement>();
			private Stack<Type> _elementTypeStack = new Stack<Type>();
			/// <summary>
			/// True between a property element's start tag and either its first child element or
			/// its end tag.
			/// </summary>
			private bool _complexMode = false;

			public bool ComplexMode
			{
				get { return _complexMode; }
				set { _complexMode = value; }
			}

			public void Pop(out BamlElement element, out Type type)
			{
				element = _elementStack.Pop();
				type = _elementTypeStack.Pop();
			}

			public void Pop(out BamlElement element)
			{
				element = _elementStack.Pop();
				_elementTypeStack.Pop();
			}

			public void Pop()
			{
				_elementStack.Pop();
				_elementTypeStack.Pop();
			}

			public void Peek(out BamlElement element, out Type type)
			{
				element = _elementStack.Peek();
				type = _elementTypeStack.Peek();
			}

			public void Peek(out BamlElement element)
			{
				element = _elementStack.Peek();
				_elementTypeStack.Peek();
			}

			public void Push(BamlElement element, Type type)
			{
				_elementStack.Push(element);
				_elementTypeStack.Push(type);
			}

			public void Clear()
			{
				_elementStack.Clear();
				_elementTypeStack.Clear();
			}

			public int Count
			{
				get { return _elementStack.Count; }
			}
		}
	}

}
