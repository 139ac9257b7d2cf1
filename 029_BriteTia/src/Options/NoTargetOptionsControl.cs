// Written from its caller (TargetOptionsForm): the tab shown when the selected files have no target options.
using System.Windows.Forms;

namespace BriteTia.Options
{
	public class NoTargetOptionsControl : UserControl
	{
		public NoTargetOptionsControl()
		{
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			label.Text = "No target options available for the selected files.";
			Controls.Add(label);
			Name = "NoTargetOptionsControl";
		}
	}
}
