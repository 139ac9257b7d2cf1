namespace DotNetCoreSupport;

using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

/// <summary>
/// Designer of a TabControl on the design surface: a click on a tab header selects that page.
/// </summary>
internal class TabControlDesigner : ParentControlDesigner
{
    protected override bool GetHitTest(Point point)
    {
        var tabControl = (TabControl)Control;
        var clientPoint = tabControl.PointToClient(point);
        for (int i = 0; i < tabControl.TabCount; i++)
        {
            if (tabControl.GetTabRect(i).Contains(clientPoint))
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Designer of a TabPage: the page fills its TabControl, so it can be neither moved nor sized.
/// </summary>
internal class TabPageDesigner : PanelDesigner
{
    public override SelectionRules SelectionRules => base.SelectionRules & ~(SelectionRules.Moveable | SelectionRules.AllSizeable);
}
