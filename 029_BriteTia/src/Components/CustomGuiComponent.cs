using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BriteTia.Components
{
    /// <summary>
    /// This class implements the framework custom gui extention object.
    /// </summary>
    public class CustomGuiComponent : CustomGUI
    {
        /// <summary>
        /// Creates an editor object.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method must be implemented by derived classes. It is called
        /// whenever a new resource editor is created. The new editor component
        /// is containend in the IPAINetCustomEditor to return.
        /// </para>
        /// </remarks>
        public override IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor editor,
        CPAIResource resource)
        {
            // The flag is passed to the editor only when the stored property is exactly 1; a
            // missing property counts as false.
            var resIgnoreCommentsProperty = resource.GetProperty("ResIgnoreComments");
            return new HtmlView(editor, resource, ((Pass.AddIn.Framework.AddInComponent) AddInInstance).PAIAddIn, resIgnoreCommentsProperty != null && (int) resIgnoreCommentsProperty == 1);
        }
    }
}
