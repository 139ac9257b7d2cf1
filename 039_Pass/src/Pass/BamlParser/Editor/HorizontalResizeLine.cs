using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Pass.BamlParser.Editor
{

	/// <summary>
	/// This class is derived from ResizeLine and provides horizontal dragging support
	/// for our ResizeLines.
	/// </summary>
	public class HorizontalResizeLine : ResizeLine
	{

		/// <summary>
		/// Initializes new instance of HorizontalResizeLine.
		/// </summary>
		public HorizontalResizeLine()
		{
			// A read-only adorner keeps the default cursor, so no resize is offered.
			if (!IsAdornerReadOnly)
			{
				Cursor = Cursors.SizeNS;
			}
			// The height matches the pen thickness of the drawn line, and the line is drawn in the
			// Background brush.
			Height = 2.0;
		}
		#region protected mathod

		/// <summary>
		/// Override OnRender to draw the line.
		/// </summary>
		/// <param name="dc"></param>
		protected override void OnRender(DrawingContext dc)
		{
			dc.DrawLine(new Pen(Background, 2.0), new Point(0, 0), new Point(ActualWidth, 0));
		}
		#endregion

	}
}
