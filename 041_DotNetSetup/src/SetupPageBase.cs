using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Base of every page of the setup dialog: a caption bar (icon and title) above the page's
    /// own controls. SetData fills the controls, GetData reads them back (false rejects the
    /// input), SetModified marks the settings the page edits.
    /// </summary>
    public class SetupPageBase : UserControl
    {
        private Panel panelCaption;
        private Label labelCaption;
        private PictureBox picCaption;

        public SetupPageBase()
        {
            panelCaption = new Panel();
            picCaption = new PictureBox();
            labelCaption = new Label();
            panelCaption.SuspendLayout();
            SuspendLayout();
            panelCaption.BackColor = Color.White;
            panelCaption.Dock = DockStyle.Top;
            panelCaption.Height = 40;
            panelCaption.Name = "panelCaption";
            picCaption.Location = new Point(4, 4);
            picCaption.Size = new Size(32, 32);
            picCaption.Name = "picCaption";
            picCaption.TabStop = false;
            labelCaption.AutoSize = true;
            labelCaption.Font = new Font(Font, FontStyle.Bold);
            labelCaption.Location = new Point(42, 13);
            labelCaption.Name = "labelCaption";
            panelCaption.Controls.Add(picCaption);
            panelCaption.Controls.Add(labelCaption);
            Controls.Add(panelCaption);
            Name = "SetupPageBase";
            panelCaption.ResumeLayout(false);
            panelCaption.PerformLayout();
            ResumeLayout(false);
        }

        public string Caption
        {
            set { labelCaption.Text = value; }
        }

        public Image Image
        {
            set { picCaption.Image = value; }
        }

        public virtual void SetData()
        {
        }

        public virtual bool GetData()
        {
            return true;
        }

        public virtual void SetModified()
        {
        }
    }
}
