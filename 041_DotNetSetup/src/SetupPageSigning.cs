/*
 * Lets the user pick either a signing key file or a directory through two radio buttons, each of
 * which enables its own text box and browse button. SetData loads both paths and the mode from
 * Settings. GetData saves both paths and leaves exactly one of Isusefilepath and Isusedirpath
 * true. The browse buttons only fill the text boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Summary description for SetupPageSigning.
    /// </summary>
    public partial class SetupPageSigning : DotNetSetup.SetupPageProject
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupPageSigning"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public SetupPageSigning(ProjectSettings settings)
            : base(settings)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        public override void SetData()
        {
            if (Settings == null)
                return;

            // Both paths are loaded whatever the mode, so each box still shows its path after the
            // user switches modes.
            txtfilepath.Text = Settings.Signingfilepath;
            txtdirpath.Text = Settings.Signingdirpath;
            rbtnfilepath.Checked = Settings.Isusefilepath;
            if (rbtnfilepath.Checked)
            {
                rbtnfilepath.Checked = true;
                Settings.Isusefilepath = true;
            }
            else
            {
                // When Isusefilepath is false, the page falls back to directory mode and also
                // writes Isusedirpath into Settings while loading. A project with neither flag set
                // therefore ends up in directory mode.
                rbtndirpath.Checked = true;
                Settings.Isusedirpath = true;
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public override bool GetData()
        {
            if (Settings == null)
                return true;

            if (rbtnfilepath.Checked)
            {
                var filepath = txtfilepath.Text;
                Settings.Signingfilepath = filepath;
                Settings.Signingdirpath = txtdirpath.Text;
                Settings.Isusefilepath = true;
                Settings.Isusedirpath = false;
            }
            else
            {
                var dirpath = txtdirpath.Text;
                Settings.Isusefilepath = false;
                Settings.Isusedirpath = true;
                Settings.Signingfilepath = txtfilepath.Text;
                Settings.Signingdirpath = dirpath;
            }
            return true;
        }

        /// <summary>
        /// Offers only *.snk files and copies the chosen full path into txtfilepath. Cancel leaves
        /// the text unchanged.
        /// </summary>
        private void btnsigning_Click(object sender, EventArgs e)
        {
            var filedialog = new OpenFileDialog();
            filedialog.Title = "File path for keyfile";
            filedialog.Filter = "SNK key Files (*.snk)|*.snk";
            if (filedialog.ShowDialog() == DialogResult.OK)
            {
                txtfilepath.Text = filedialog.FileName.ToString();
            }
        }

        /// <summary>
        /// Replaces txtdirpath with the chosen folder only on OK.
        /// </summary>
        private void btndirpath_Click(object sender, EventArgs e)
        {
            var dirdialog = new FolderBrowserDialog();
            if (dirdialog.ShowDialog() == DialogResult.OK)
            {
                txtdirpath.Text = dirdialog.SelectedPath.ToString();
            }
        }

        /// <summary>
        /// Enables the key-file box and button and greys out the directory controls. It ignores
        /// Checked, so it also runs when this button is cleared, and the last of the two handlers
        /// to run sets the final state.
        /// </summary>
        private void rbtnfilepath_CheckedChanged(object sender, EventArgs e)
        {
            txtfilepath.Enabled = true;
            txtfilepath.ForeColor = System.Drawing.Color.Black;
            btndirpath.Enabled = false;
            btnSigning.Enabled = true;
            txtdirpath.Enabled = false;
            txtdirpath.ForeColor = System.Drawing.Color.Gray;
        }

        /// <summary>
        /// Mirror of rbtnfilepath_CheckedChanged, with the directory controls turned on.
        /// </summary>
        private void rbtndirpath_CheckedChanged(object sender, EventArgs e)
        {
            txtfilepath.Enabled = false;
            txtfilepath.ForeColor = System.Drawing.Color.Gray;
            btnSigning.Enabled = false;
            btndirpath.Enabled = true;
            txtdirpath.Enabled = true;
            txtdirpath.ForeColor = System.Drawing.Color.Black;
        }
    }
}
