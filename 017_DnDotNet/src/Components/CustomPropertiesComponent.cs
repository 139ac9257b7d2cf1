/*
 * Sets up how each custom property of a resource is shown, writing a prompt, editor type and flags
 * into the propdefs slot that matches each entry of names. The description string stored in custom
 * property 1 drives the rest; without it nothing is set. Numeric names are hidden, except "1",
 * which shows that description read-only as "Type". Other names are looked up in the global parsed
 * property list and hidden unless found and localizable. The remaining names get a combo box,
 * check box, string-table or plain string editor according to their attribute type, or stay
 * read-only when that type is unsupported.
 */
using System;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using DnDotNet.Editor.WFEditor;
using DotNetCoreSupport.Common;
using DnDotNet.Parser.WFParser;
using System.Reflection;
using DotNetSetup;

namespace DnDotNet.Components
{
	public class CustomPropertiesComponent : CustomProperties
	{
		public override int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
		{
			// The "as" cast turns a non-string value into null, which then takes the early return.
			string myDescription = propdefs.GetCustomProperties().GetProperty(1) as string;

			if (string.IsNullOrEmpty(myDescription))
			{
				return 0;
			}
			ControlPropertyDefinitions controlPropList = new ControlPropertyDefinitions(myDescription);
			// When this list is null, every non-numeric name ends up hidden by the final else
			// branch.
			global::ReflectionHelper.ParserPropertyList parsedPropertyList = ReflectionHelper.GlobalParseData.Singleton().ParseProps;

			// Slot i of propdefs pairs with names[i], so every setter below is called with i.
			for (int i = 0; i < names.Length; i++)
			{
				string myName = names[i].ToString();
				// Empty names are skipped, which leaves their slots unchanged.
				if(!String.IsNullOrEmpty(myName))
				{
					if(int.TryParse(myName, out int inx))
					{
						if (myName.Equals("1"))
						{
							propdefs.SetPrompt(i, "Type");
							propdefs.SetType(i, PropertyTypeDefinitions.STRINGBOX);
							propdefs.SetFlags(i, (int)PropertyFlagsDefinitions.READONLY);
						}
						else
						{
							HideCustomProperty(propdefs, i);
						}
					}
					else
					{
						if (parsedPropertyList != null)
						{
							CustomProperty customProperty = parsedPropertyList.GetCustomProperty(myName, myDescription);

							if (customProperty == null || !customProperty.Localizable)
							{
								HideCustomProperty(propdefs, i);
							}
							else
							{
								global::DotNetCoreSupport.Common.PropertyAttrType propType = controlPropList.GetPropertyType(myName);
								if (propType != global::DotNetCoreSupport.Common.PropertyAttrType.UNSUPPORTED)
								{
									propdefs.SetPrompt(i, myName);
									if (propType == global::DotNetCoreSupport.Common.PropertyAttrType.ENUM || propType == global::DotNetCoreSupport.Common.PropertyAttrType.FLAGS || propType == global::DotNetCoreSupport.Common.PropertyAttrType.BOOLEAN)
									{
										// ENUM gets a combo box, while FLAGS and BOOLEAN both get
										// a check box.
										propdefs.SetType(i, ((propType == global::DotNetCoreSupport.Common.PropertyAttrType.ENUM) ? PropertyTypeDefinitions.COMBOBOX : PropertyTypeDefinitions.CHECKBOX));
										IDotNetType swappedFromType = null;
										// For RightToLeftLayout on a ToolStrip-derived type, the
										// list is switched to the Label type before its value
										// strings are filled in, so those strings come from Label.
										if (myName.Equals("RightToLeftLayout"))
										{
											IDotNetType currentType = controlPropList.GetType();
											if (global::ReflectionHelper.DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.TOOLSTRIP).IsAssignableFrom(currentType))
											{
												swappedFromType = currentType;
												controlPropList.OverwriteType(global::ReflectionHelper.DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.LABEL));
											}
										}
										controlPropList.EnumStringsToPassolo(myName, i, propType, propdefs);
										// Switches back to the original type so that later names
										// in the loop resolve against it.
										if (swappedFromType != null)
										{
											controlPropList.OverwriteType(swappedFromType);
										}
									}
									else if (propType == global::DotNetCoreSupport.Common.PropertyAttrType.STRING)
									{
										propdefs.SetType(i, PropertyTypeDefinitions.STRINGSTRINGTABLE);
									}
									else
									{
										propdefs.SetType(i, PropertyTypeDefinitions.STRING);
									}
								}
								else
								{
									ReadOnlyCustomProperty(propdefs, i, myName);
								}
							}
						}
						else
						{
							HideCustomProperty(propdefs, i);
						}
					}	
				}
			}
			return 0;
		}
		/// <summary>
		/// An empty prompt combined with the HIDDEN flag keeps the slot out of view.
		/// </summary>
		private void HideCustomProperty(CPAIPropertyDefinitions propdefs, int inx)
		{
			propdefs.SetPrompt(inx, string.Empty);
			propdefs.SetType(inx, PropertyTypeDefinitions.STRINGBOX);
			propdefs.SetFlags(inx, (int)PropertyFlagsDefinitions.HIDDEN);
		}
		private void ReadOnlyCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
		{
			propdefs.SetPrompt(inx, propertyName);
			propdefs.SetType(inx, PropertyTypeDefinitions.STRINGBOX);
			propdefs.SetFlags(inx, (int)PropertyFlagsDefinitions.READONLY);
		}
	}
}
