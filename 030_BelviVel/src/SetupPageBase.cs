/*
 * Base control for setup pages. SetData fills the controls and GetData reads them back, returning
 * success. The base versions do nothing and return true.
 */
using System.Windows.Forms;

namespace BelviVel
{
    public partial class SetupPageBase : UserControl
    {
        public SetupPageBase()
        {
            InitializeComponent();
        }

        public virtual void SetData()
        {
        }

        public virtual bool GetData()
        {
            return true;
        }
    }
}
