/*
 * Turns loose XAML text into the same BamlElement tree that BAML parsing produces, so later code
 * can treat both alike. The constructor reads the whole stream and walks XmlReader nodes. It keeps
 * a stack of open elements paired with their CLR types, which XamlTypeMapper.DefaultMapper
 * resolves in the WPF presentation namespace. A child element becomes either the value of a
 * pending property element (ComplexMode) or an entry in its parent's content property list.
 * Attributes become BamlProperty objects, and StaticResource and DynamicResource markup extensions
 * become complex properties whose value is a BamlElement. The root is never popped during parsing,
 * so the constructor pops it at the end as the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using DotNetCoreSupport.Common;
using Pass.BamlParser.App;

namespace Pass.BamlParser
{
    public class XamlParser : IWpfParser
    {
        #region Xaml parsing helpers

        /// <summary>
        /// Two stacks pushed and popped together, so every element is paired with its CLR type.
        /// ComplexMode is set when a property element tag such as Button.Content opens, so the next
        /// child element becomes that property's value instead of content.
        /// </summary>
        internal class Stack
        {
            Stack<BamlElement> _elementStack = new Stack<BamlElement>();
            Stack<Type> _elementTypeStack = new Stack<Type>();
            bool _complexMode = false;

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

        internal class ExtensionParser
        {
            /// <summary>
            /// Examples: "{StaticResource Key}" gives true; "{}text" gives false because of the
            /// escape; "{" alone gives false because it does not end with "}"; plain text gives
            /// false.
            /// </summary>
            public static bool IsExtensionString(string value)
            {
                // We need to make sure that an empty set ({}) is not recognized
                // as an MarkupExtension, which would crash later on.
                if (value.StartsWith("{"))
                {
                    if (value.Length > 1 && value[1] == '}')
                    {
                        return false;
                    }
                    else
                    {
                        if (value.EndsWith("}"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            public void ParseExtensionString(BamlProperty property, string value)
            {
                value = value.Trim();
                // Every leading and trailing brace is stripped, leaving e.g. "StaticResource
                // Brush1".
                value = value.Trim(new char[2] { '{', '}' });

                Type returnType = null;

                string extensionName = null;
                string arguments = null; ;

                // Read the extension name up to the first whitespace.
                int i = 0;
                while (i < value.Length && !Char.IsWhiteSpace(value[i]))
                {
                    extensionName += value[i];
                    i++;
                }

                // Rest is the argument
                arguments = value.Substring(i, value.Length - i);

                switch (extensionName)
                {
                    case "StaticResource":
                        returnType = typeof(StaticResourceExtension);
                        break;
                    case "DynamicResource":
                        returnType = typeof(DynamicResourceExtension);
                        break;
                    default:
                        // Any other extension, such as a Binding, returns here and the property
                        // keeps its raw string value.
                        return;
                }

                property.PropertyType = PropertyType.Complex;
                // The string argument is stored as is; ResourceTree later uses it to form the
                // linked resource name.
                property.Value = CreateResourceExtension(returnType, arguments);
            }

            private BamlElement CreateResourceExtension(Type extensionType, object arg)
            {
                BamlElement element = new BamlElement
                {
                    Arguments = { arg }
                };

                // The element's type declaration is built from the extension's CLR type, so it
                // looks like a StaticResourceExtension or DynamicResourceExtension node from BAML.
                IAssemblyNameReference assemblyName = BamlHelper.ParseAssemblyNameReference(extensionType.Assembly.FullName);
                TypeDeclaration newType = new TypeDeclaration(extensionType.Name, extensionType.Namespace, assemblyName);
                element.TypeDeclaration = newType;
                return element;
            }
        }
        #endregion

        /// <summary>
        /// Every element and attached-type name is looked up in this one namespace; the namespace
        /// the XML itself declares is not consulted.
        /// </summary>
        private const string DefaultNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private Stack _stack = new Stack();
        private XamlTypeMapper _typeMapper = XamlTypeMapper.DefaultMapper;

        private BamlElement _rootElement;

        /// <summary>
        /// The stream is parsed from its start; the root is then taken by popping the element stack.
        /// </summary>
        public XamlParser(IDotNetStream xamlStream)
        {
            DotNetLog.Check("XamlParser");
            byte[] xaml = new byte[xamlStream.Length];
            // The stream is rewound first, so the whole resource is read whatever its position was
            // before.
            xamlStream.SetPosition(0);
            xamlStream.Read(ref xaml, 0, xaml.Length);
            Parse(XmlReader.Create(new MemoryStream(xaml)));
            Type rootType = null;
            // ElementEnd never pops the last element, so once parsing ends the root is the only
            // entry left.
            _stack.Pop(out _rootElement, out rootType);
        }

        void Parse(XmlReader reader)
        {
            while (reader.Read())
            {
                // Computed before the node is handled: on an end tag, the closing tag's name tells
                // whether a property element (Button.Content) or an element is closing.
                bool hasDot = reader.Name.Contains(".");
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        ReadElement(reader);
                        break;
                    case XmlNodeType.Text:
                        // Whitespace-only runs arrive as Whitespace nodes, not Text, and fall into
                        // the default branch.
                        Content(reader.Value.Trim());
                        break;
                    default:
                        break;
                }

                // A self-closing tag produces no EndElement node, so IsEmptyElement closes it
                // right after it is read: <Button/> is pushed and popped in the same pass.
                if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                {
                    if (hasDot)
                    {
                        ComplexTagEnd();
                    }
                    else
                    {
                        ElementEnd();
                    }
                }
            }
        }

        private void IterrateAttributes(XmlReader reader)
        {
            // Only called when HasAttributes is true, so the first move succeeds.
            reader.MoveToFirstAttribute();
            do
            {
                ReadAttribute(reader);
            } while (reader.MoveToNextAttribute());

            // Moving back to the element lets Parse check IsEmptyElement on the element node
            // afterwards.
            reader.MoveToElement();
        }

        private bool DisregardAttribute(string name)
        {
            // Comparison is case-insensitive: xmlns and xmlns:prefix declarations and x:Class are
            // dropped, while other x: attributes are kept.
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
            {
                return;
            }
            if (name.Contains("."))
            {
                string[] split = name.Split(new char[] { '.' });
                // "Grid.Row" splits into type "Grid" and name "Row"; parts after a second dot are
                // ignored.
                AttachedAttribute(split[0], split[1], value);

            }
            else
            {
                Attribute(name, value);
            }
        }

        private void PushProperty(BamlProperty property)
        {
            BamlElement element = null;
            Type elementType = null;
            _stack.Peek(out element, out elementType);
            // The property always goes to the element on top of the stack, which is the element
            // whose tag or content is being read.
            element.Properties.Add(property);
        }

        private void ReadAttachedProperty(string name, string value, Type parentType)
        {
            string[] split = name.Split(new char[] { '.' });
            string dependencyPropertyType = split[0];
            name = split[1];
            BamlProperty newProperty = CreateAttachedProperty(dependencyPropertyType, name);
            newProperty.Value = value; 
            PushProperty(newProperty);
        }

        private void ReadComplexElement(XmlReader reader)
        {
            // "Button.Content" becomes type "Button" and property "Content"; no element is pushed
            // for a property tag.
            string[] split = reader.Name.Split(new char[] { '.' });

            string type = split[0];
            string name = split[1];
            ComplexTagStart(type, name);
        }

        private void ReadElement(XmlReader reader)
        {
            string elementName = reader.Name;
            if (elementName.Contains("."))
            {
                ReadComplexElement(reader);
                return;
            }

            ElementStart(elementName);

            if (reader.HasAttributes)
            {
                IterrateAttributes(reader);
            }
        }

        /// <summary>
        /// Reuses the element's first content-typed property. A new property is returned without
        /// being added, and exists tells the caller to add it, so an element gets one content
        /// property however many children it has.
        /// </summary>
        private BamlProperty GetOrCreateContentProperty(BamlElement element, PropertyInfo contentProp, out bool exists)
        {
            exists = false;
            for (int i = 0; i < element.Properties.Count; i++)
            {
                if (element.Properties[i].PropertyType == PropertyType.Content)
                {
                    exists = true;
                    return element.Properties[i];
                }
            }

            BamlProperty newProperty = CreateProperty(contentProp);
            newProperty.PropertyType = PropertyType.Content;
            return newProperty;
        }

        private BamlProperty CreateAttachedProperty(string type, string name)
        {
            Type attachedType = _typeMapper.GetType(DefaultNamespace, type);

            return CreateProperty(attachedType, name);
        }

        /// <summary>
        /// Builds a declaration under the given type whether or not that type has such a CLR
        /// property; Attribute uses it as the fallback for unknown names such as events.
        /// </summary>
        private BamlProperty CreateProperty(Type attachedType, string name)
        {
            IAssemblyNameReference reference = BamlHelper.ParseAssemblyNameReference(attachedType.Assembly.FullName);
            TypeDeclaration attachedTypeDeclaration = new TypeDeclaration(attachedType.Name, attachedType.Namespace, reference);
            BamlProperty newProperty = new BamlProperty(PropertyType.Value);
            PropertyDeclaration pDecalaration = new PropertyDeclaration(name, attachedTypeDeclaration);
            newProperty.PropertyDeclaration = pDecalaration;

            return newProperty;
        }

        private BamlProperty CreateProperty(PropertyInfo pi)
        {
            // The declaration names the type that declares the property, which can be a base
            // class: Button's Content is declared on ContentControl.
            Type type = pi.DeclaringType;
            IAssemblyNameReference reference = BamlHelper.ParseAssemblyNameReference(type.Assembly.FullName);
            TypeDeclaration attachedTypeDeclaration = new TypeDeclaration(type.Name, type.Namespace, reference);
            BamlProperty newProperty = new BamlProperty(PropertyType.Value);
            PropertyDeclaration pDecalaration = new PropertyDeclaration(pi.Name, attachedTypeDeclaration);
            newProperty.PropertyDeclaration = pDecalaration;

            return newProperty;
        }


        private void AddToContentProperty(object content, BamlElement parent)
        {
            Type type = null;
            BamlElement element = null;

            _stack.Peek(out element, out type);
            // The content property is looked up on the type at the top of the stack; both callers
            // pass that same element as parent.
            PropertyInfo contentProp = RuntimeHelper.GetContentProperty(type);
            bool contentPropertyExists;
            BamlProperty property = GetOrCreateContentProperty(parent, contentProp, out contentPropertyExists);
            IList containerList;

            if (property.Value is IList)
            {
                containerList = property.Value as IList;
            }
            else
            {
                containerList = new ArrayList();
            }
            // Content accumulates: two child elements inside a StackPanel give one content
            // property whose Value is an ArrayList of both.
            containerList.Add(content);
            property.Value = containerList;

            if (!contentPropertyExists)
            {
                parent.Properties.Add(property);
            }
        }

        #region File reading

        #region IWpfParser Members

        public BamlElement RootElement
        {
            get { return _rootElement; }
        }

        #endregion IWpfParser Members

        #region Element methods

        private void ElementStart(string elementStr)
        {
            BamlElement element = new BamlElement();
            // The tag name is resolved to a CLR type, whose name, namespace and assembly form the
            // element's declaration.
            Type elementType = _typeMapper.GetType(DefaultNamespace, elementStr);

            IAssemblyNameReference reference = BamlHelper.ParseAssemblyNameReference(elementType.Assembly.FullName);
            TypeDeclaration elementDeclaration = new TypeDeclaration(elementType.Name, elementType.Namespace, reference);
            element.TypeDeclaration = elementDeclaration;

            if (_stack.Count > 0)
            {
                BamlElement parentElement = null;
                Type parenType = null;

                _stack.Peek(out parentElement, out parenType);

                if (_stack.ComplexMode)
                {
                    // The last property of the parent is the one ComplexTagStart just added,
                    // because a property tag adds its property and sets ComplexMode before its
                    // child is read.
                    BamlProperty property = parentElement.Properties[parentElement.Properties.Count - 1];
                    SetPropertyValue(property, element);

                    _stack.ComplexMode = false;
                }
                else
                {
                    AddToContentProperty(element, parentElement);
                }
            }
            // Pushed after being linked to its parent, so its own attributes and children attach
            // to it.
            _stack.Push(element, elementType);
        }

        private void SetPropertyValue(BamlProperty property, object value)
        {
            // Value and Complex properties take the element directly. List, Dictionary and other
            // kinds gather values in an ArrayList, created on first use.
            if (property.PropertyType == PropertyType.Value || property.PropertyType == PropertyType.Complex)
            {
                property.Value = value;
                return;
            }

            ArrayList collection = property.Value as ArrayList;
            if (collection == null)
            {
                collection = new ArrayList();
            }

            collection.Add(value);

            property.Value = collection;
        }


        private void ElementEnd()
        {
            // Count > 1 keeps the root on the stack for the constructor to pop.
            if (_stack.Count > 1)
            {
                _stack.Pop();
            }
        }

        #endregion Element methods

        #region Attribute methods

        private void Attribute(string name, string value)
        {
            BamlElement element = null;
            Type elementType = null;

            _stack.Peek(out element, out elementType);

            BamlProperty newProperty = null;
            if (name.ToLower().StartsWith("x:"))
            {
                // "x:Name", "x:Key" and similar become Declaration properties named as written,
                // prefix included, with no declaring type.
                newProperty = new BamlProperty(PropertyType.Declaration);
                PropertyDeclaration pDcl = new PropertyDeclaration(name, null);
                newProperty.PropertyDeclaration = pDcl;
            }
            else
            {
                // A public CLR property of the element type is used if one has this name;
                // otherwise the declaration is built under the element type itself.
                PropertyInfo TestProperty = elementType.GetProperty(name);
                newProperty = TestProperty != null ? CreateProperty(TestProperty) : CreateProperty(elementType, name);

            }

            // The raw string is set first, so extensions other than the two resource kinds keep it
            // unchanged.
            newProperty.Value = value;
            if (ExtensionParser.IsExtensionString(value))
            {
                new ExtensionParser().ParseExtensionString(newProperty, value);
            }

            PushProperty(newProperty);
        }

        #endregion Attribute methods

        #region Complex property methods

        private void ComplexTagStart(string type, string name)
        {
            _stack.ComplexMode = true;

            Type parentType = null;
            BamlElement element = null;

            _stack.Peek(out element, out parentType);
            // The property is looked up on the type named in the tag, e.g. Grid for
            // Grid.RowDefinitions.
            PropertyInfo complexProp = _typeMapper.GetType(DefaultNamespace, type).GetProperty(name);

            BamlProperty newProperty = CreateProperty(complexProp);
            PropertyType propType = PropertyType.Complex;
            // The property's CLR type picks the kind: a list type gives List, a dictionary gives
            // Dictionary, anything else Complex.
            if (typeof(IList).IsAssignableFrom(complexProp.PropertyType))
            {
                propType = PropertyType.List;
            }
            else if (typeof(IDictionary).IsAssignableFrom(complexProp.PropertyType))
            {
                propType = PropertyType.Dictionary;
            }
            newProperty.PropertyType = propType;
            PushProperty(newProperty);
        }

        private void ComplexTagEnd()
        {
            // Property tags push nothing, so closing one only clears the mode and leaves the
            // element stack as it was.
            _stack.ComplexMode = false;
        }

        #endregion Complex property methods

        #region Content methods

        private void Content(string content)
        {
            BamlElement element = null;
            Type elementType = null;

            _stack.Peek(out element, out elementType);
            // <TextBlock>Hello</TextBlock> gives TextBlock a content property holding a list with
            // "Hello".
            AddToContentProperty(content, element);
        }

        #endregion Content methods

        #region Special methods

        /// <summary>
        /// "Grid.Row" with "1" becomes a Value property named Row declared on Grid, holding the
        /// string "1"; markup extensions are not parsed here.
        /// </summary>
        private void AttachedAttribute(string type, string name, string value)
        {
            Type attachedType = _typeMapper.GetType(DefaultNamespace, type);
            BamlProperty property = new BamlProperty(PropertyType.Value);

            IAssemblyNameReference reference = BamlHelper.ParseAssemblyNameReference(attachedType.Assembly.FullName);
            TypeDeclaration attachedTypeDeclaration = new TypeDeclaration(attachedType.Name, attachedType.Namespace, reference);
            property.PropertyDeclaration = new PropertyDeclaration(name, attachedTypeDeclaration);
            property.Value = value;

            PushProperty(property);
        }

        #endregion
        #endregion File reading

        #region IWpfParser Members


        public List<string> ReferencedAssemblies
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion
    }
}
