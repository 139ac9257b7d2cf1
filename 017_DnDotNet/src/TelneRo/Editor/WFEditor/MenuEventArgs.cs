/*
 * Event data carrying the control a menu belongs to, fixed at construction and read-only
 * afterwards.
 */
using System;
using System.Windows.Forms;

namespace TelneRo.Editor.WFEditor
{
    public class MenuEventArgs : EventArgs
    {
        public Control Parent
        {
            get;

            private set;
        }

        public MenuEventArgs(Control parent)
        {
            this.Parent = parent;
        }

    }
}
