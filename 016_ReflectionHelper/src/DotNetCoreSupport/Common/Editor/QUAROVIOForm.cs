/*
 * Root designer form that scales by font, switches font scaling off after disposal, and accepts
 * sizes beyond the system's maximum window tracking size.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace DotNetCoreSupport.Common.Editor
{
    public class QUAROVIOForm : Form
    {
        // Nothing to do here, it's a workaround for missing calls:
        //   this.autoScaleBaseSize = 5; 
        //   this.AutoScaleBaseSize = new Size(5, 13);

        private System.ComponentModel.IContainer components;

        public QUAROVIOForm()
        {
            InitializeComponent();

            Disposed += new EventHandler(OnDisposed);
        }

        /// <summary>
        /// Runs on the Disposed event. It acts only if the form is still in Font mode, and
        /// ResumeLayout(false) skips an immediate layout pass.
        /// </summary>
        private void OnDisposed(object sender, EventArgs e)
        {
            if (AutoScaleMode == AutoScaleMode.Font)
            {
                SuspendLayout();
                AutoScaleMode = AutoScaleMode.None;
                Font = new Font("Arial", 10f);
                ResumeLayout(false);
            }
        }

        [System.Runtime.InteropServices.DllImport("User32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true)]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int w, int h, bool Repaint);

        /// <summary>
        /// If either dimension exceeds SystemInformation.MaxWindowTrackSize, the base method is
        /// bypassed. MaximumSize is raised to the requested size and the window is placed with
        /// Win32 MoveWindow, and specified is ignored on that path.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
        {
            // Size too big?
            Size maxSize = System.Windows.Forms.SystemInformation.MaxWindowTrackSize;
            if (width <= maxSize.Width && height <= maxSize.Height)
            {
                base.SetBoundsCore(x, y, width, height, specified);
                return;
            }

            // Trick to set form with big sizes
            this.MaximumSize = new Size(width, height);
            // Reading Handle creates the window handle if it does not exist yet.
            MoveWindow(this.Handle, x, y, width, height, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form-Designer Code

        /// <summary>
        /// Required method for Win Forms Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Text = "PForm";
        }

        #endregion Windows Form-Designer Code
    }
}
