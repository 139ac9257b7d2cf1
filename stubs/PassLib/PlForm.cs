// Stand-in for the host automation library's PlForm: the base of the add-ins' dialogs.
using System.Windows.Forms;

namespace PassLib
{
    public class PlForm : Form
    {
    }
}
