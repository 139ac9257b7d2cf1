/*
 * Names four control kinds, each pinned to an explicit integer value.
 */
using System.Windows.Forms;

namespace TelmeTo.Setup
{
    internal enum ControlListViewType
    {
        Normal = 0,
        CheckBox = 1,
        RadioButton = 2,
        NumericUpDown = 3,
    }
}
