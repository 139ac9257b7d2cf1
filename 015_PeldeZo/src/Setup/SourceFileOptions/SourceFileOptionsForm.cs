/*
 * Shows a fixed dialog with three checkboxes that mirror a SourceOptions instance: the constructor
 * copies the options into the boxes, and OK copies them back into that same object, while Cancel
 * leaves it unchanged.
 */
using System;
using System.Windows.Forms;

namespace PeldeZo.Setup.SourceFileOptions
{
    public class SourceFileOptionsForm : PassLib.PlForm
    {
        private SourceOptions _sourceOptions;
        private System.ComponentModel.IContainer components;

        internal SourceFileOptionsForm(SourceOptions sourceOptions)
        {
            _sourceOptions = sourceOptions;
            // The checkboxes exist only after InitializeComponent, so it must run before they are
            // set.
            InitializeComponent();
            cbDiscardMetadata.Checked = _sourceOptions.IsDiscardMetadata;
            cbWriteOnlyTranslated.Checked = _sourceOptions.WriteOnlyTranslated;
            cbActivateSegmentation.Checked = _sourceOptions.ActivateSegmentation;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Writes straight into the SourceOptions object passed to the constructor, so the
            // caller sees the new values through its own reference.
            _sourceOptions.IsDiscardMetadata = cbDiscardMetadata.Checked;
            _sourceOptions.WriteOnlyTranslated = cbWriteOnlyTranslated.Checked;
            _sourceOptions.ActivateSegmentation = cbActivateSegmentation.Checked;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceFileOptionsForm));
            cbDiscardMetadata = new System.Windows.Forms.CheckBox();
            btnCancel = new System.Windows.Forms.Button();
            btnOk = new System.Windows.Forms.Button();
            cbWriteOnlyTranslated = new System.Windows.Forms.CheckBox();
            cbActivateSegmentation = new System.Windows.Forms.CheckBox();
            SuspendLayout();

            // cbDiscardMetadata
            resources.ApplyResources(cbDiscardMetadata, "cbDiscardMetadata");
            cbDiscardMetadata.Name = "cbDiscardMetadata";
            cbDiscardMetadata.UseVisualStyleBackColor = true;

            // btnCancel
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;

            // btnOk
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new System.EventHandler(btnOk_Click);

            // cbWriteOnlyTranslated
            resources.ApplyResources(cbWriteOnlyTranslated, "cbWriteOnlyTranslated");
            cbWriteOnlyTranslated.Name = "cbWriteOnlyTranslated";
            cbWriteOnlyTranslated.UseVisualStyleBackColor = true;

            // cbActivateSegmentation
            resources.ApplyResources(cbActivateSegmentation, "cbActivateSegmentation");
            cbActivateSegmentation.Name = "cbActivateSegmentation";
            cbActivateSegmentation.UseVisualStyleBackColor = true;

            // SourceFileOptionsForm
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(cbActivateSegmentation);
            Controls.Add(cbWriteOnlyTranslated);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(cbDiscardMetadata);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SourceFileOptionsForm";
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.CheckBox cbDiscardMetadata;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox cbWriteOnlyTranslated;
        private System.Windows.Forms.CheckBox cbActivateSegmentation;
    }
}
