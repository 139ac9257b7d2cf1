/*
 * A settings dialog that loads values from an AddInSettings object into its controls through
 * SetFilter and writes them back through GetFilter. The caller is expected to call SetFilter
 * before showing the form and GetFilter after it closes with OK, which the OK and Cancel buttons
 * report through DialogResult. The "update locked outside" checkbox depends on the "update locked"
 * checkbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AlvoTec 
{
	public class SetupForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.ComboBox CBFilterTranslation;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox CKUpdLocked;
		private System.Windows.Forms.CheckBox CKUpdLockedOutside;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox CKExp100MatchAsConfirmed;

		public SetupForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void SetFilter(AddInSettings settings)
        {
			// FilterTranslated must be -1 to 3, matching the four combo items added in
			// InitializeComponent; other values make the ComboBox throw.
			CBFilterTranslation.SelectedIndex = settings.FilterTranslated;
			CKExp100MatchAsConfirmed.Checked = settings.Exp100MatchAsConfirmed;
            CKUpdLocked.Checked = settings.UpdateLockedStrings;
            CKUpdLockedOutside.Checked = settings.UpdateLockedOutsideStrings;
            // Called directly because assigning Checked its current value raises no CheckedChanged
            // event, which would leave the dependent checkbox's enabled state unsynced.
            OnCheckUpdateLockedChanged(null, null);
		}

		public void GetFilter(AddInSettings settings)
		{
			settings.FilterTranslated = CBFilterTranslation.SelectedIndex;
			settings.Exp100MatchAsConfirmed = CKExp100MatchAsConfirmed.Checked;
			settings.UpdateLockedStrings = CKUpdLocked.Checked;
			settings.UpdateLockedOutsideStrings = CKUpdLockedOutside.Checked;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupForm));
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.CBFilterTranslation = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CKUpdLocked = new System.Windows.Forms.CheckBox();
            this.CKUpdLockedOutside = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CKExp100MatchAsConfirmed = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // CBFilterTranslation
            // 
            this.CBFilterTranslation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBFilterTranslation.FormattingEnabled = true;
            this.CBFilterTranslation.Items.AddRange(new object[] {
            resources.GetString("CBFilterTranslation.Items"),
            resources.GetString("CBFilterTranslation.Items1"),
            resources.GetString("CBFilterTranslation.Items2"),
            resources.GetString("CBFilterTranslation.Items3")});
            resources.ApplyResources(this.CBFilterTranslation, "CBFilterTranslation");
            this.CBFilterTranslation.Name = "CBFilterTranslation";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // CKUpdLocked
            // 
            resources.ApplyResources(this.CKUpdLocked, "CKUpdLocked");
            this.CKUpdLocked.Name = "CKUpdLocked";
            this.CKUpdLocked.UseVisualStyleBackColor = true;
            this.CKUpdLocked.CheckedChanged += new System.EventHandler(this.OnCheckUpdateLockedChanged);
            // 
            // CKUpdLockedOutside
            // 
            resources.ApplyResources(this.CKUpdLockedOutside, "CKUpdLockedOutside");
            this.CKUpdLockedOutside.Name = "CKUpdLockedOutside";
            this.CKUpdLockedOutside.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // CKExp100MatchAsConfirmed
            // 
            resources.ApplyResources(this.CKExp100MatchAsConfirmed, "CKExp100MatchAsConfirmed");
            this.CKExp100MatchAsConfirmed.Name = "CKExp100MatchAsConfirmed";
            this.CKExp100MatchAsConfirmed.UseVisualStyleBackColor = true;
            // 
            // SetupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CKExp100MatchAsConfirmed);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CKUpdLockedOutside);
            this.Controls.Add(this.CKUpdLocked);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CBFilterTranslation);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.Name = "SetupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void OnCheckUpdateLockedChanged(object sender, EventArgs e)
        {
            // The dependent option is cleared whenever locked updates are off, so GetFilter never
            // stores it as true alongside a false UpdateLockedStrings.
            CKUpdLockedOutside.Enabled = CKUpdLocked.Checked;
            if (!CKUpdLocked.Checked)
            {
                CKUpdLockedOutside.Checked = false;
            }
        }
	}
}
