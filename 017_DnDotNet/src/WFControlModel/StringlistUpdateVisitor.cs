/*
 * Walks a Windows Forms control model and exchanges property values with the tokens of a resource.
 * Tokens are looked up by a dotted path that grows by "ID." per nesting level. Control "form1"
 * looks up token "form1", and its translatable string "Title" looks up "form1.Title". In reading
 * mode token values go into the model; otherwise model values are written to the tokens. The
 * constructor sets reading mode, and _Token is the current token shared by the visit methods.
 */
using System;
using System.Runtime.CompilerServices;
using DnDotNet.Editor.WFEditor;
using DotNetCoreSupport.Common;
using ExtensionMethods;
using Pass.AddIn.Core;
using ReflectionHelper;


namespace DnDotNet.WFControlModel
{
	public class StringlistUpdateVisitor : ICMVisitor
	{
		private bool _Reading;

		private PAIResourceE _Resource;

		private CPAIToken2 _Token;

		private QuarovioEditorControler _Controler;

		/// <summary>
		/// Counts how deeply complex properties are nested around the current visit.
		/// </summary>
		private int _ComplexityDepth;

		private string _prefix;

		public  StringlistUpdateVisitor(PAIResourceE resource, QuarovioEditorControler controler)
		{
			this._prefix = "";
			this._Reading = true;
			this._Resource = resource;
			this._Controler = controler;
		}

		private void VisitorProperty(WFComplexProperty wfc)
		{
			// The current element's token must exist; a missing token aborts the walk with an
			// exception.
			this._Token = this._Resource[string.Concat(this._prefix, ((WFSimpleProperty)wfc).ID)];
			if (this._Token == null)
			{
				throw new Exception("VisitorProperty: The token is null");
			}
			// The "Text" entry is read or written on the element's own token, not on a sub-token.
			if (wfc.TranslatableStrings.ContainsKey("Text"))
			{
				WFSimpleProperty item = wfc.TranslatableStrings["Text"] as WFSimpleProperty;
				DotNetLog.Check("TODO# LinkArea");
				if (this._Reading)
				{
					item.SetData(this._Token.GetPropertyObject(item.ID, item.Type, PropSelectionType.ptEdit));
				}
				else
				{
					this._Token.SetProperty(item.ID, item.Obj, item.Type, true);
				}
			}
			// The prefix is extended for the children and restored at the end, so siblings see the
			// parent's path.
			string savedPrefix = this._prefix;
			this._prefix = string.Concat(this._prefix, ((WFSimpleProperty)wfc).ID, ".");
			// Simple properties are visited while _Token is still the element's token.
			foreach (IWFProperty simpleProperty in wfc.SimpleProperties)
			{
				((WFSimpleProperty)simpleProperty).Accept(this);
			}
			var tSProperties = wfc.TranslatableStrings;
			foreach (WFSimpleProperty wFSimpleProperty in tSProperties)
			{
				// The entry is skipped when it is "Text", when it is not a known parse property of
				// the element's type, or when no token exists. The assignment inside the condition
				// runs only after the first two checks pass.
				if (wFSimpleProperty.ID == "Text" || !DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ParseProps.Contains(wFSimpleProperty.ID, ((WFSimpleProperty)wfc).Type) || (this._Token = this._Resource[string.Concat(this._prefix, wFSimpleProperty.ID)]) == null)
				{
					continue;
				}
				if (this._Reading)
				{
					string tokenText = this._Token.GetProperty(enmTokenProperties.PAI_TP_TextData, PropSelectionType.ptEdit) as string;
					// Text is converted between the two newline encodings in each direction.
					wFSimpleProperty.SetData(tokenText.NewlineEncodingPassoloToDotNet());
				}
				else
				{
					string obj = wFSimpleProperty.Obj as string;
					this._Token.SetProperty(enmTokenProperties.PAI_TP_TextData, obj.NewlineEncodingDotNetToPassolo());
				}
			}
			var complexProperties = wfc.ComplexProperties;
			foreach (IWFProperty complexProperty in complexProperties)
			{
				complexProperty.Accept(this);
			}
			// Restores the prefix saved above so that later siblings resolve against the parent's
			// path.
			this._prefix = savedPrefix;
		}

		public void VisitUnlinkedStringsList(WFPropertyList wpl)
		{
		}

		public void VisitWFBinaryProperty(WFBinaryProperty wfb)
		{
		}

		public void VisitWFComplexProperty(WFComplexProperty wfc)
		{
			this._ComplexityDepth++;
			this.VisitorProperty(wfc);
			this._ComplexityDepth--;
		}

		public void VisitWFControl(WFControl wfc)
		{
			this.VisitorProperty(wfc);
		}

		public void VisitWFSimpleProperty(WFSimpleProperty wfs)
		{
			// Without a current token the property is left untouched.
			if (this._Token == null)
			{
				return;
			}
			if (this._Reading)
			{
				DotNetObjectValue? propertyValue = this._Token.GetPropertyValue(wfs.ID, wfs.Type, PropSelectionType.ptEdit);
				if (propertyValue.HasValue)
				{
					IDotNetObject dotNetObject = DotNetHelper.CreateObjectFromValue(propertyValue.Value);
					// The resolved object replaces the created one only when it is non-null and a
					// different instance. When the token has no value, the property keeps its
					// data.
					IDotNetObject resolvedObject = this._Controler.AutoResolveProperty(dotNetObject);
					if (resolvedObject != null && resolvedObject != dotNetObject)
					{
						dotNetObject = resolvedObject;
					}
					wfs.SetData(dotNetObject);
					return;
				}
			}
			else
			{
				this._Token.SetProperty(wfs.ID, wfs.Obj, wfs.Type, true);
				return;
			}
		}

        public void PostParseStep()
        {
        }
    }
}
