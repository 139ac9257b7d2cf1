/*
 * Walks a XamlObject tree and offers each localizable text value to a ParseStringHandler, writing
 * any replacement it returns into the underlying XML node. Traverse pushes each object on a stack
 * so that ReadValue, ReadContent and ReadComplex, chosen per property kind, attribute strings to
 * the nearest enclosing object's Uid; those methods call Traverse again for nested objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Pass.Silverlight
{
	class XamlDomLocalization
	{
		private ParseStringHandler _callback;

		/// <summary>
		/// The top is the object whose properties are being read; it is pushed and popped around
		/// each Traverse call.
		/// </summary>
		private Stack<XamlObject> _stack = new Stack<XamlObject>();

		public XamlDomLocalization(ParseStringHandler callback)
		{
			_callback = callback;
		}

		public void Traverse(XamlObject node)
		{
			_stack.Push(node);
			foreach (XamlProperty prop in node.Properties)
			{
				if (LocalizabilityManager.IsLocalizable(prop))
				{
					switch (prop.Kind)
					{
						case XamlPropertyType.Content:
							ReadContent(prop);
							break;
						case XamlPropertyType.Value:
							ReadValue(prop);
							break;
						case XamlPropertyType.Complex:
							ReadComplex(prop);
							break;
					}
				}
			}
			_stack.Pop();
		}

		/// <summary>
		/// Skips objects without a Uid and properties whose type is neither string nor object.
		/// </summary>
		public void ReadValue(XamlProperty property)
		{
			XamlObject target = _stack.Peek();
			if (String.IsNullOrEmpty(target.Uid))
				return;

			if (!property.IsText)
				return;

			ParseStringInfo info = new ParseStringInfo(property.Value.ToString(), property.Name, true);
			HandleString(target.Uid, info, property.XmlNode);
		}

		public void ReadContent(XamlProperty property)
		{
			// Only a null Uid blocks text here, whereas ReadValue also skips an empty one.
			string uid = _stack.Peek().Uid;

			List<object> content = property.Value as List<object>;
			for (int i = 0; i < content.Count; i++)
			{
				XamlObject obj = content[i] as XamlObject;
				if (obj != null)
				{
					Traverse(obj);
					continue;
				}
				if (uid != null)
				{
					XamlLiteralNode literal = content[i] as XamlLiteralNode;

					// Naming counts every item: with an object followed by text, the text is named
					// "_Content[2]".
					string name = "_Content";
					if (content.Count > 1)
					{
						name = String.Format("_Content[{0}]", i + 1);
					}
					ParseStringInfo info = new ParseStringInfo(literal.Value, name, true);
					HandleString(uid, info, literal.XmlNode);
				}
			}
		}

		/// <summary>
		/// Parse Complex Property..
		/// </summary>
		/// <param name="property"></param>
		public void ReadComplex(XamlProperty property)
		{
			string uid = _stack.Peek().Uid;

			List<object> content = property.Value as List<object>;
			for (int i = 0; i < content.Count; i++)
			{
				XamlObject obj = content[i] as XamlObject;
				if (obj != null)
				{
					Traverse(obj);
				}
				XamlLiteralNode literal = content[i] as XamlLiteralNode;
				if (literal != null)
				{
					// Text is offered only when it is the property's sole item.
					if (uid != null && content.Count == 1)
					{
						if (property.IsText)
						{
							ParseStringInfo info = new ParseStringInfo(literal.Value, property.Name, true);
							HandleString(uid, info, literal.XmlNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// A null result from the callback leaves the node unchanged.
		/// </summary>
		private void HandleString(string uid, ParseStringInfo info, XmlNode node)
		{
			string newValue = _callback(uid, info);
			if (newValue != null)
			{
				node.Value = newValue;
			}
		}
	}
}
