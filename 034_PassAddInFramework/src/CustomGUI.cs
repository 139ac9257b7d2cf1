/*
 * Acts as the factory component for custom resource editor GUIs; both factory methods return null
 * by default, and a subclass overrides them to return its own control or editor objects.
 */
using Pass.AddIn.Core;
using System.Windows.Forms;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Provider interface for cusom resource editors.
    /// </summary>
    public abstract class CustomGUI : AddInComponentWithInstance, IPAINetCustomGUI
    {
        /// <summary>
        /// form is passed by ref so an override can hand a different form back; the default leaves
        /// it as given.
        /// </summary>
        public virtual IPAINetCustomControls CreateCustomControls(CPAIResourceEditor editor, CPAIResource resource, ref Form form)
        {
            return null;
        }

        public virtual IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor editor, CPAIResource resource)
        {
            return null;
        }
    }
}
