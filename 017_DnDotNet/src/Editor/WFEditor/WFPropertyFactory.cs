using System;
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;
using Pass.AddIn.Core;

namespace DnDotNet.Editor.WFEditor
{
	/// <summary>
	/// Builds the control model back from the strings WFStringlistCreationVisitor wrote: a control
	/// token (IsControlToken) gives a WFControl with its parent and the properties held in the token,
	/// a complex init token (IsComplexInitData) a WFComplexProperty from its "$InitBlob", any other
	/// token a simple property of the control before it.
	/// </summary>
	internal class WFPropertyFactory
	{
		private readonly PAIResourceE _resource;

		public WFPropertyFactory(PAIResourceE resource)
		{
			_resource = resource;
		}

		public IWFProperty CreateOrAssignControl(int index, WFControl parent, bool withProperties, QuarovioEditorControler controler)
		{
			CPAIToken2 token = _resource[index];
			if (token == null)
			{
				return null;
			}
			string id = token.GetProperty(enmTokenProperties.PAIToken_ID)?.ToString();
			string type = token.GetProperty(enmDotNetTokenProperties.TYPE) as string;
			if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(type))
			{
				return null;
			}
			string parentName = token.GetProperty(enmDotNetTokenProperties.PARENT) as string ?? parent?.ID;
			TokenFlags flags = (TokenFlags)Convert.ToInt32(token.GetProperty(enmTokenProperties.PAIToken_Flags) ?? 0);
			// The values of the display the controller shows (source or translation).
			PropSelectionType display = controler != null ? controler.SelType : PropSelectionType.PST_Default;

			if ((flags & TokenFlags.IsControlToken) != 0)
			{
				WFControl control = new WFControl(id, type) { Parent = parentName };
				if (withProperties)
				{
					foreach (string name in token.GetPropertyNames())
					{
						IDotNetObject value = token.GetPropertyObject(name, null, display);
						if (value != null)
						{
							control.AddResourceProperty(name, value.GetObjectType().GetAssemblyQualifiedName(), value);
						}
					}
				}
				return control;
			}
			if ((flags & TokenFlags.IsComplexInitData) != 0)
			{
				IDotNetObject blob = token.GetPropertyObject("$InitBlob", type, display);
				return new WFComplexProperty(id, type, blob, (flags & TokenFlags.AddedByAddRange) != 0) { Parent = parentName };
			}
			string property = id.Substring(id.LastIndexOf('.') + 1);
			return new WFSimpleProperty(id, type, token.GetPropertyObject(property, type, display));
		}
	}
}
