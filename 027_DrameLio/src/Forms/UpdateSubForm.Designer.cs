namespace DrameLio.Forms
{
    partial class UpdateSubForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateSubForm));
            this.groupBoxFieldValues = new System.Windows.Forms.GroupBox();
            this.comboBoxUpdateUser = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxIntValue = new System.Windows.Forms.TextBox();
            this.dateTimePickerValue = new System.Windows.Forms.DateTimePicker();
            this.comboBoxMValue = new DrameLio.Tools.CheckedComboBox();
            this.textBoxStrValue = new System.Windows.Forms.TextBox();
            this.comboBoxValue = new System.Windows.Forms.ComboBox();
            this.listViewUpdate = new System.Windows.Forms.ListView();
            this.columnHeaderField = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.imageListUpdate = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBoxFieldValues.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxFieldValues
            // 
            resources.ApplyResources(this.groupBoxFieldValues, "groupBoxFieldValues");
            this.groupBoxFieldValues.Controls.Add(this.comboBoxUpdateUser);
            this.groupBoxFieldValues.Controls.Add(this.label2);
            this.groupBoxFieldValues.Controls.Add(this.textBoxIntValue);
            this.groupBoxFieldValues.Controls.Add(this.dateTimePickerValue);
            this.groupBoxFieldValues.Controls.Add(this.comboBoxMValue);
            this.groupBoxFieldValues.Controls.Add(this.textBoxStrValue);
            this.groupBoxFieldValues.Controls.Add(this.comboBoxValue);
            this.groupBoxFieldValues.Controls.Add(this.listViewUpdate);
            this.groupBoxFieldValues.Controls.Add(this.label1);
            this.groupBoxFieldValues.Controls.Add(this.pictureBox1);
            this.groupBoxFieldValues.Name = "groupBoxFieldValues";
            this.groupBoxFieldValues.TabStop = false;
            // 
            // comboBoxUpdateUser
            // 
            resources.ApplyResources(this.comboBoxUpdateUser, "comboBoxUpdateUser");
            this.comboBoxUpdateUser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUpdateUser.FormattingEnabled = true;
            this.comboBoxUpdateUser.Name = "comboBoxUpdateUser";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxIntValue
            // 
            this.textBoxIntValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxIntValue, "textBoxIntValue");
            this.textBoxIntValue.Name = "textBoxIntValue";
            this.textBoxIntValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxIntValue_KeyPress);
            this.textBoxIntValue.Leave += new System.EventHandler(this.textBoxIntValue_Leave);
            // 
            // dateTimePickerValue
            // 
            resources.ApplyResources(this.dateTimePickerValue, "dateTimePickerValue");
            this.dateTimePickerValue.Name = "dateTimePickerValue";
            this.dateTimePickerValue.Leave += new System.EventHandler(this.dateTimePickerValue_Leave);
            // 
            // comboBoxMValue
            // 
            this.comboBoxMValue.CheckOnClick = true;
            this.comboBoxMValue.DisplayMember = "Name";
            this.comboBoxMValue.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.comboBoxMValue.DropDownHeight = 1;
            this.comboBoxMValue.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMValue, "comboBoxMValue");
            this.comboBoxMValue.Name = "comboBoxMValue";
            this.comboBoxMValue.ValueSeparator = ", ";
            this.comboBoxMValue.DropDownClosed += new System.EventHandler(this.comboBoxMValue_DropDownClosed);
            // 
            // textBoxStrValue
            // 
            this.textBoxStrValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxStrValue, "textBoxStrValue");
            this.textBoxStrValue.Name = "textBoxStrValue";
            this.textBoxStrValue.Leave += new System.EventHandler(this.textBoxStrValue_Leave);
            // 
            // comboBoxValue
            // 
            this.comboBoxValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValue.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxValue, "comboBoxValue");
            this.comboBoxValue.Name = "comboBoxValue";
            this.comboBoxValue.SelectedValueChanged += new System.EventHandler(this.comboBoxValue_SelectedValueChanged);
            // 
            // listViewUpdate
            // 
            resources.ApplyResources(this.listViewUpdate, "listViewUpdate");
            this.listViewUpdate.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderField,
            this.columnHeaderValue});
            this.listViewUpdate.FullRowSelect = true;
            this.listViewUpdate.GridLines = true;
            this.listViewUpdate.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewUpdate.MultiSelect = false;
            this.listViewUpdate.Name = "listViewUpdate";
            this.listViewUpdate.SmallImageList = this.imageListUpdate;
            this.listViewUpdate.UseCompatibleStateImageBehavior = false;
            this.listViewUpdate.View = System.Windows.Forms.View.Details;
            this.listViewUpdate.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewUpdate_MouseUp);
            // 
            // columnHeaderField
            // 
            resources.ApplyResources(this.columnHeaderField, "columnHeaderField");
            // 
            // columnHeaderValue
            // 
            resources.ApplyResources(this.columnHeaderValue, "columnHeaderValue");
            // 
            // imageListUpdate
            // 
            this.imageListUpdate.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageListUpdate, "imageListUpdate");
            this.imageListUpdate.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DrameLio.Properties.Resources.CommitChanges;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // UpdateSubForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxFieldValues);
            this.Name = "UpdateSubForm";
            this.groupBoxFieldValues.ResumeLayout(false);
            this.groupBoxFieldValues.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxFieldValues;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ListView listViewUpdate;
        private System.Windows.Forms.ColumnHeader columnHeaderField;
        private System.Windows.Forms.ColumnHeader columnHeaderValue;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageListUpdate;
        private System.Windows.Forms.TextBox textBoxStrValue;
        private System.Windows.Forms.ComboBox comboBoxValue;
        private DrameLio.Tools.CheckedComboBox comboBoxMValue;
        private System.Windows.Forms.DateTimePicker dateTimePickerValue;
        private System.Windows.Forms.TextBox textBoxIntValue;
        private System.Windows.Forms.ComboBox comboBoxUpdateUser;
        private System.Windows.Forms.Label label2;
    }
}
