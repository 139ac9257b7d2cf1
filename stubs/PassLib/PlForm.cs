// Stand-in for the host automation library's dialog base class (PassLib.PlForm): a plain form.
namespace PassLib
{
    public partial class PlForm : System.Windows.Forms.Form
    {
    }
}
