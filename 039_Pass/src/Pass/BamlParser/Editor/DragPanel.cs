/*
 * A DockPanel subclass that adds nothing beyond a parameterless constructor.
 */
using System.Windows.Controls;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// DragPanel
	/// </summary>
	public class DragPanel : DockPanel
	{
		public DragPanel() : base()
		{
		}
	}
}
