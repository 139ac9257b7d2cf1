// Stand-in for the host automation library's form base class, from which the add-ins' dialogs derive.
namespace PassLib
{
    public class PlForm : System.Windows.Forms.Form
    {
    }
}
