using System.Linq;
using System.Windows.Forms;
using Xunit;

// The layout check of the test projects that open dialogs.
static class Layout
{
    /// <summary>Below root, at every level, each visible control lies inside its parent's client area and
    /// overlaps none of its visible siblings.</summary>
    public static void AssertNoOverlapInside(Control root)
    {
        Control[] children = root.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
        for (int i = 0; i < children.Length; i++)
        {
            Control c = children[i];
            Assert.True(root.ClientRectangle.Contains(c.Bounds), c.Name + " " + c.Bounds + " is not inside " + root.Name + " " + root.ClientRectangle);
            for (int j = i + 1; j < children.Length; j++)
                Assert.False(c.Bounds.IntersectsWith(children[j].Bounds), c.Name + " " + c.Bounds + " overlaps " + children[j].Name + " " + children[j].Bounds);
            AssertNoOverlapInside(c);
        }
    }
}
