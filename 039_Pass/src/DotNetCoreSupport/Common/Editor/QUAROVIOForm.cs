/*
 * A Form that can take sizes beyond the system's window tracking limit and resets font scaling
 * when disposed. The constructor sets font-based auto scaling. The Disposed handler turns scaling
 * off and sets Arial 10 if Font mode is still active. Sizes within the limit go through the base
 * class, and larger ones raise MaximumSize and move the window natively.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common.Editor
{
    public class QUAROVIOForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        public QUAROVIOForm()
        {
            InitializeComponent();
            this.Disposed += new System.EventHandler(OnDisposed);
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            if (AutoScaleMode == AutoScaleMode.Font)
            {
                this.SuspendLayout();
                // Scaling is switched off before Font changes so the new font does not rescale the
                // controls, and ResumeLayout(false) skips an immediate layout.
                this.AutoScaleMode = AutoScaleMode.None;

                Font = new Font("Arial", 10.0f);

                this.ResumeLayout(false);
            }
        }

        [DllImport("User32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int w, int h, bool Repaint);

        protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
        {
            // A size over the limit in either dimension takes the native path. With a limit of
            // 1936x1096, a request of 2000x800 takes it.
            Size screenSize = SystemInformation.MaxWindowTrackSize;
            if (width <= screenSize.Width && height <= screenSize.Height)
            {
                base.SetBoundsCore(x, y, width, height, specified);
            }
            else
            {
                // Reading Handle creates the window handle if it does not exist yet.
                MaximumSize = new Size(width, height);
                MoveWindow(Handle, x, y, width, height, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "PForm";
        }
    }
}
