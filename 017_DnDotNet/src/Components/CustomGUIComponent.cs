/*
 * Returns a new ViewComponent as the custom editor for each editor and resource pair it is asked
 * for.
 */
using DnDotNet.ReflectionHelper;
using DnDotNet.Parser.WFParser;

using Pass.AddIn.Framework;
using Pass.AddIn.Core;
using DotNetCoreSupport.Common;

namespace DnDotNet.Components
{
	public class CustomGUIComponent : CustomGUI
	{
		public override IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor editor, CPAIResource resource)
		{
			// The cast requires AddInInstance to be an AddInComponent; it supplies the PAIAddIn
			// the view works with.
			return (new ViewComponent(editor, resource, ((AddInComponent)this.AddInInstance).PAIAddIn));	 
		}
	} 
} 
