using System.Linq;
using System.Windows.Forms;
using Xunit;

// Checks a shown window as a user sees it: every visible control lies inside its parent, no two visible
// siblings overlap, and each caption is as high as its text (Mono draws nothing in a lower label). Each tab
// page is brought to the front in turn. Shared by the test projects that open dialogs.
static class Layout
{
    public static void Check(Control parent)
    {
        if (parent is TabControl tabs)
        {
            foreach (TabPage page in tabs.TabPages)
            {
                tabs.SelectedTab = page;
                Check(page);
            }
            return;
        }
        var shown = parent.Controls.Cast<Control>().Where(c => c.Visible).ToList();
        foreach (Control c in shown)
        {
            string name = parent.Name + "/" + (c.Name != "" ? c.Name : c.Text);
            Assert.True(parent.ClientRectangle.Contains(c.Bounds), name + " " + c.Bounds + " lies outside " + parent.ClientRectangle);
            Control other = shown.FirstOrDefault(o => o != c && o.Bounds.IntersectsWith(c.Bounds));
            Assert.True(other == null, name + " " + c.Bounds + " overlaps " + other?.Name + " " + other?.Bounds);
            if (c is Label && c.Text != "")
                Assert.True(c.Height >= c.PreferredSize.Height, name + " is lower than its text");
            if (c is ContainerControl || c is Panel || c is GroupBox || c is TabControl)
                Check(c);
        }
    }
}
