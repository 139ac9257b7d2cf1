/*
 * Windows Forms control that stands in for the WPF view when view creation fails. It shows the
 * collected error text in a read-only rich text box below a caption panel with an icon.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DnDotNet.Properties;

namespace DnDotNet.Editor.WPFEditor
{
    public class WPFErrorHostControl : UserControl
    {
        #region fields

        private IContainer components;
        private RichTextBox richTextBoxError;
        private Panel panelErrorCaption;
        private PictureBox pictureBoxError;
        private Label labelErrorCaption;
        private GroupBox groupBox1;

        #endregion

        #region constructor/destructor

        public WPFErrorHostControl(string exceptionMessage)
        {
            InitializeComponent();
            // Fills the host editor window with a white background.
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            // The message is set after InitializeComponent, which first clears the text.
            richTextBoxError.Text = exceptionMessage;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        private void InitializeComponent()
        {
            this.richTextBoxError = new System.Windows.Forms.RichTextBox();
            this.panelErrorCaption = new System.Windows.Forms.Panel();
            this.labelErrorCaption = new System.Windows.Forms.Label();
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelErrorCaption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBoxError
            // 
            this.richTextBoxError.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                        | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.richTextBoxError.Location = new System.Drawing.Point(1, 72);
            this.richTextBoxError.Name = "richTextBoxError";
            this.richTextBoxError.ReadOnly = true;
            this.richTextBoxError.Size = new System.Drawing.Size(497, 227);
            this.richTextBoxError.TabIndex = 0;
            this.richTextBoxError.Text = "";
            // 
            // panelErrorCaption
            // 
            this.panelErrorCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.panelErrorCaption.BackColor = System.Drawing.Color.LightSkyBlue;
            this.panelErrorCaption.Controls.Add(this.labelErrorCaption);
            this.panelErrorCaption.Controls.Add(this.pictureBoxError);
            this.panelErrorCaption.Location = new System.Drawing.Point(1, 0);
            this.panelErrorCaption.Name = "panelErrorCaption";
            this.panelErrorCaption.Size = new System.Drawing.Size(498, 62);
            this.panelErrorCaption.TabIndex = 1;
            // 
            // labelErrorCaption
            // 
            this.labelErrorCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.labelErrorCaption.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelErrorCaption.Location = new System.Drawing.Point(61, 17);
            this.labelErrorCaption.Name = "labelErrorCaption";
            this.labelErrorCaption.Size = new System.Drawing.Size(434, 35);
            this.labelErrorCaption.TabIndex = 1;
            this.labelErrorCaption.Text = "Following exceptions occured during window creation. It might have an impact on " +
                "rendering.";
            // 
            // pictureBoxError
            // 
            this.pictureBoxError.Image = global::DnDotNet.Properties.Resources.ErrorLarge;
            this.pictureBoxError.Location = new System.Drawing.Point(7, 9);
            this.pictureBoxError.Name = "pictureBoxError";
            this.pictureBoxError.Size = new System.Drawing.Size(47, 47);
            this.pictureBoxError.TabIndex = 0;
            this.pictureBoxError.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox1.Location = new System.Drawing.Point(0, 62);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(499, 8);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // WPFErrorHostControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panelErrorCaption);
            this.Controls.Add(this.richTextBoxError);
            this.Name = "WPFErrorHostControl";
            this.Size = new System.Drawing.Size(500, 300);
            this.panelErrorCaption.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
