#region Using directives

using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

#endregion

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Custom control with a designator indicating type and assembly to load 
    /// custom control at runtime.
    /// </summary>
    public class __QUAROVIOPanel : Panel
    {
        /// <summary>
        /// Hold assembly and type names kept with the panel; null until SetQUAROVIOPanelInfo sets them.
        /// </summary>
        public string AssemblyFullName = null;
        public string TypeFullName = null;
    }

    /// <summary>
    /// Custom from with a designator indicating type and assembly to load 
    /// custom from at runtime.
    /// </summary>
    public class QUAROVIOForm : Form
    {
        public string AssemblyFullName = null;
        public string TypeFullName = null;
    }
}
