/*
 * A three-tab settings dialog that edits users, connections and e-mail options. The constructor
 * hands each object to its page, and the users page also gets the connections page. OK validates
 * the pages in tab order, and the dialog closes only after all three accept their data.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DnFTPExportTarget
{
    public class FormSetup : PassLib.PlForm
    {
        FTPUsers _Users;
        FTPConnections _Connections;
        FTPOptions _Options;

        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private PageConnections pageConnections;
        private Button btnOK;
        private Button btnCancel;
        private PageUsers pageUsers;
        private ImageList imageList;
        private TabPage tabPage3;
        private PageEMailOptions pageEMailOptions;


        public FormSetup(FTPUsers users, FTPConnections connections, FTPOptions options)
        {
            InitializeComponent();
            _Users = users;
            _Connections = connections;
            _Options = options;
            pageConnections.SetData(connections);
            pageUsers.SetData(users, pageConnections);
            pageEMailOptions.SetData(options);
        }

        /// <summary>
        /// Pages are checked in the order users, connections, e-mail options. On the first failure,
        /// that page's tab (index 0, 1 or 2) is selected and DialogResult is reset to None, so the
        /// dialog stays open. The e-mail page's GetData takes no argument and works on the options
        /// object it got in SetData.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!pageUsers.GetData(_Users))
            {
                tabControl1.SelectedIndex = 0;
                this.DialogResult = DialogResult.None;
                return;
            }

            if (!pageConnections.GetData(_Connections))
            {
                tabControl1.SelectedIndex = 1;
                this.DialogResult = DialogResult.None;
                return;
            }

            if (!pageEMailOptions.GetData())
            {
                tabControl1.SelectedIndex = 2;
                this.DialogResult = DialogResult.None;
                return;
            }

            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: tabPage1, tabPage2 and tabPage3 hold the users, connections and e-mail
        /// pages, matching the tab indices used in btnOK_Click. OK is the accept button, and Cancel
        /// closes with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormSetup));
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.tabPage3 = new TabPage();
            this.imageList = new ImageList(this.components);
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pageUsers = new PageUsers();
            this.pageConnections = new PageConnections();
            this.pageEMailOptions = new PageEMailOptions();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.ImageList = this.imageList;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pageUsers);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.pageConnections);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.pageEMailOptions);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // imageList
            // 
            this.imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "users.png");
            this.imageList.Images.SetKeyName(1, "connections.png");
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // pageUsers
            // 
            this.pageUsers.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.pageUsers, "pageUsers");
            this.pageUsers.Name = "pageUsers";
            // 
            // pageConnections
            // 
            this.pageConnections.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.pageConnections, "pageConnections");
            this.pageConnections.Name = "pageConnections";
            // 
            // pageEMailOptions
            // 
            resources.ApplyResources(this.pageEMailOptions, "pageEMailOptions");
            this.pageEMailOptions.BackColor = System.Drawing.SystemColors.Control;
            this.pageEMailOptions.Name = "pageEMailOptions";
            // 
            // FormSetup
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl1);
            this.Name = "FormSetup";
            this.ShowInTaskbar = false;
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
