/*
 * Shows a short text in a read-only box. Appear centers the window, shows it, blocks the calling
 * thread for two seconds, then closes it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace AlvoTec
{
	public partial class AutoCloseForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBox1;

		public AutoCloseForm()
		{
			InitializeComponent();
		}

		public AutoCloseForm(string text)
		{
			InitializeComponent();
			// The text is set after InitializeComponent, because textBox1 exists only once that
			// has run.
			textBox1.Text = text;
		}

		public void Appear()
		{
			this.CenterToScreen();
			Show();
			Thread.Sleep(1000 * 2);
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(60, 33);
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(100, 20);
			this.textBox1.TabIndex = 0;
			// 
			// AutoCloseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(234, 88);
			this.Controls.Add(this.textBox1);
			this.Name = "AutoCloseForm";
			this.Text = "AutoCloseForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
