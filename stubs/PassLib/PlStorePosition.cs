// Stand-in for the host automation library's window-position keeper (PassLib.PlStorePosition): holds the form and
// the controls (split containers) whose position and size the host would restore and store.
using System.Collections.Generic;
using System.Windows.Forms;

namespace PassLib
{
    public class PlStorePosition
    {
        public Form Form { get; private set; }
        public List<Control> Controls { get; } = new List<Control>();

        public void Initialize(Form form)
        {
            Form = form;
        }

        public void Add(Control control)
        {
            Controls.Add(control);
        }
    }
}
