/*
 * Paints a design-time dashed outline for a Panel. OnPaintAdornments draws it only when
 * BorderStyle is None, using a color that contrasts with the back color, and then paints the base
 * adornments.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace DotNetCoreSupport;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

internal class PanelDesigner : ScrollableControlDesigner
{
    public PanelDesigner()
    {
        AutoResizeHandles = true;
    }

    protected virtual void DrawBorder(Graphics graphics)
    {
        var panel = (Panel)Component;
        if (panel is null || !panel.Visible)
        {
            return;
        }
            
        var pen = BorderPen;
        var clientRectangle = Control.ClientRectangle;
        // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the right and
        // bottom edges inside the client area.
        clientRectangle.Width--;
        clientRectangle.Height--;
        graphics.DrawRectangle(pen, clientRectangle);
        // BorderPen builds a new Pen on every read, so each caller disposes its own.
        pen.Dispose();
    }
        
    protected override void OnPaintAdornments(PaintEventArgs pe)
    {
        if (((Panel)Component).BorderStyle == BorderStyle.None)
        {
            DrawBorder(pe.Graphics);
        }
            
        base.OnPaintAdornments(pe);
    }

    protected Pen BorderPen => new(Control.BackColor.GetBrightness() < 0.5 ? ControlPaint.Light(Control.BackColor) : ControlPaint.Dark(Control.BackColor))
    {
        DashStyle = DashStyle.Dash
    };
}
