/*
 * Owner-drawn combo box items: a separator drawn as a thin gray line, and a command item that
 * carries a URL and shows its text in italics.
 */
namespace DnCloudExportTool.UI
{
    class CustomComboSeparator
    {
        public const int Height = 5;

        internal void Draw(System.Windows.Forms.DrawItemEventArgs e)
        {
            // The line sits 2 pixels below the item's top, near the middle of the 5-pixel Height.
            int y = e.Bounds.Y + 2;
            e.Graphics.DrawLine(System.Drawing.SystemPens.GrayText, e.Bounds.X, y, e.Bounds.Right, y);
        }
    }

    class CustomComboCommand {
        public string URL;
        public string Text;

        public CustomComboCommand(string url, string text)
        {
            URL = url;
            Text = text;
        }

		internal void Draw(System.Windows.Forms.DrawItemEventArgs e)
		{
            System.Drawing.Color foreColor = System.Drawing.Color.DarkBlue;
            
            // The text is dark blue by default and takes the highlight text color when the item
            // has focus, so it stays readable on the selection background.
            if ((e.State  & System.Windows.Forms.DrawItemState.Focus) != 0)
            {
                foreColor = System.Drawing.SystemColors.HighlightText;
            }

            using (System.Drawing.Font underlineFont = new System.Drawing.Font(e.Font, System.Drawing.FontStyle.Italic))
            using(System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(foreColor))
            {
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                e.Graphics.DrawString(Text, underlineFont, brush, e.Bounds);
            }
		}
	}
}
