// Stand-in for the host automation library's dialog base (PassLib.PlForm): a plain Windows Forms form.
using System.Windows.Forms;

namespace PassLib
{
    public class PlForm : Form
    {
    }
}
