using BelviVel.AndroidDesigner;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Windows.Forms;

namespace BelviVel.Components
{
    public class CustomGuiComponent : CustomGUI
    {
        /// <summary>
        /// Needs to create its own custom editor for any resize editor with supported kind of resources.
        /// </summary>
        /// <param name="editor">Passolo editor instance</param>
        /// <param name="resource">Resource associated to this editor</param>
        /// <returns>The PAINet viewer currently used</returns>
        public override IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor editor, CPAIResource resource)
        {
            // each time user opens a resource in resource editor (view or translation)
            return new ViewComponent(editor, resource, ((Pass.AddIn.Framework.AddInComponent)this.AddInInstance).PAIAddIn);
        }
    }   
}
