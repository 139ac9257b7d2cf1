using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Designer loader that hands load and flush to the Virt callbacks, wrapping the serialization
    /// manager for them.
    /// </summary>
    public class DotNetBasicDesignerLoader : BasicDesignerLoader , IDotNetBasicDesignerLoader
    {
        private IDotNetBasicDesignerLoaderVirt Virt;
        private IDotNetDesignerLoaderHost DotNetLoaderHost;

        public DotNetBasicDesignerLoader(IDotNetBasicDesignerLoaderVirt virt) : base()
        {
            Virt = virt;
        }

        /// <summary>
        /// Created lazily because LoaderHost is only available after the base loader has begun
        /// loading.
        /// </summary>
        public IDotNetDesignerLoaderHost GetLoaderHost()
        {
            if (DotNetLoaderHost == null)
            {
                DotNetLoaderHost = new DotNetDesignerLoaderHost(LoaderHost);
            }

            return DotNetLoaderHost;
        }

        public void SetModified(bool mod)
        {
            // Modified is a protected property that can only be modified here
            Modified = mod;
        }

        /// <summary>
        /// Returns an empty string when no issue is found. Otherwise it returns "control" or
        /// "container control" for the first matching __QUAROVIOPanel.
        /// </summary>
        public string CheckControls(IDotNetComponent root, bool issueMissingControl, bool issueMissingContainerControl)
        {
            string message = string.Empty;
            Control? ctl = (root as DotNetComponent)!.GetComponent() as Control;

            RecursiveControlCheck(ctl, ref message, issueMissingControl, issueMissingContainerControl);

            return message;
        }

        /// <summary>
        /// Only __QUAROVIOPanel children are examined and descended into; other controls and their
        /// subtrees are skipped. Returns true as soon as a message has been set.
        /// </summary>
        private bool RecursiveControlCheck(Control ctl, ref string message, bool issueMissingControl, bool issueMissingContainerControl)
        {
            foreach (Control child in ctl.Controls)
            {
                if (child is __QUAROVIOPanel)
                {
                    if (issueMissingControl)
                    {
                        message = "control";
                        return true;
                    }
                    else if (child.Controls.Count > 0 && issueMissingContainerControl)
                    {
                        message = "container control";
                        return true;
                    }
                    else if (RecursiveControlCheck(child, ref message, issueMissingControl, issueMissingContainerControl))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void PerformLoad(IDesignerSerializationManager serializationManager)
        {
            Virt.OnPerformLoad(new DotNetDesignerSerializationManager(serializationManager));
        }

        protected override void PerformFlush(IDesignerSerializationManager serializationManager)
        {
            Virt.OnPerformFlush(new DotNetDesignerSerializationManager(serializationManager));
        }
    }
}
