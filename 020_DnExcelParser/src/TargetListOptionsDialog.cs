/*
 * Lets the user edit the translation and property column options of several target files at once,
 * following the same flow as the source options dialog. TargetOptionsList creates one
 * TargetOptions for each CPAIFileOptions entry. The dialog binds TransCol and PropCol on every
 * entry through a PlDataExchange and copies edited values back after OK. ToFileOptions then writes
 * entry i into file options i.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Pass.AddIn.Core;
using static DnExcelParser.AddInComponent;
using PassLib;
using DnExcelParser.Properties;

namespace DnExcelParser
{
    /// <summary>
    /// onfiguration of multi parsing options
    /// </summary>
    public class TargetListOptionsDialog : PlForm
    {
        private IContainer components;
        private Label label1;
        private TextBox TransCol;
        private Button IDOK;
        private Button IDCANCEL;
        private TextBox PropCol;
        private Label label2;
        private readonly PlDataExchange _Dx = new PlDataExchange();

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="targetOptionsList"></param>
        public TargetListOptionsDialog(TargetOptionsList targetOptionsList)
        {
            InitializeComponent();
            // Both controls are registered once per target, so one edit applies to all targets;
            // SetData then fills the controls from the full set.
            foreach (TargetOptions so in targetOptionsList)
            {
                _Dx.AddMultiItem(TransCol, so, "TransCol");
                _Dx.AddMultiItem(PropCol, so, "PropCol");
            }

            _Dx.SetData();


        }

        private void IDCANCEL_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void IDOK_Click(object sender, EventArgs e)
        {
            if (!_Dx.CheckData())
            {
                return;
            }

          
            // TransCol must be a single non-empty column of up to three letters, for example "C",
            // unless it is indeterminate; PropCol is not checked, and Tools.IsValidExcelColumn
            // shows the error message itself.
            if (!_Dx.IsIndeterminate(TransCol) && !Tools.IsValidExcelColumn(TransCol.Text, false, false))
            {
                TransCol.Focus();
                return;
            }

            _Dx.GetData();
            DialogResult = DialogResult.OK;
            Close();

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TargetListOptionsDialog));
            label1 = new Label();
            TransCol = new TextBox();
            IDOK = new Button();
            IDCANCEL = new Button();
            PropCol = new TextBox();
            label2 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // TransCol
            // 
            TransCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(TransCol, "TransCol");
            TransCol.Name = "TransCol";
            // 
            // IDOK
            // 
            resources.ApplyResources(IDOK, "IDOK");
            IDOK.Name = "IDOK";
            IDOK.UseVisualStyleBackColor = true;
            IDOK.Click += new EventHandler(IDOK_Click);
            // 
            // IDCANCEL
            // 
            resources.ApplyResources(IDCANCEL, "IDCANCEL");
            IDCANCEL.Name = "IDCANCEL";
            IDCANCEL.UseVisualStyleBackColor = true;
            IDCANCEL.Click += new EventHandler(IDCANCEL_Click);
            // 
            // PropCol
            // 
            resources.ApplyResources(PropCol, "PropCol");
            PropCol.Name = "PropCol";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // TargetListOptionsDialog
            // 
            AcceptButton = IDOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(PropCol);
            Controls.Add(label2);
            Controls.Add(IDCANCEL);
            Controls.Add(IDOK);
            Controls.Add(TransCol);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TargetListOptionsDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }

    /// <summary>
    /// All the options from multiple target files, in a list
    /// </summary>
    public class TargetOptionsList : List<TargetOptions>
    {
        public void FromFileOptions(CPAIFileOptions[] fileOptionsArray)
        {
            Clear();
            foreach (CPAIFileOptions c in fileOptionsArray)
            {
                TargetOptions so = new TargetOptions();
                so.FromFileOptions(c);
                Add(so);
            }
        }


        public void ToFileOptions(CPAIFileOptions[] fileOptionsArray)
        {
            // Entries are paired with file options by index, so the counts must match or the
            // method throws before writing anything.
            if (Count != fileOptionsArray.Length)
            {
                throw new Exception("Different array sizes when storing options.");
            }

            foreach (CPAIFileOptions c in fileOptionsArray)
            {
                for (int i = 0; i < fileOptionsArray.Length; i++)
                {
                    this[i].ToFileOptions(fileOptionsArray[i]);
                }
            }
        }
    }

    /// <summary>
    /// Class for storing options 
    /// </summary>
    [Serializable]
    public class TargetOptions
    {
        public string TransCol { get; set; }
        public string PropCol { get; set; }

        /// <summary>
        /// Each key is read only if present, so a missing key leaves the property unchanged, which
        /// is null for a new object.
        /// </summary>
        public void FromFileOptions(CPAIFileOptions fileOptions)
        {
            if (fileOptions.GetProperty("TransCol") != null)
            {
                TransCol = fileOptions.GetProperty("TransCol").ToString();
            }
            if (fileOptions.GetProperty("PropCol") != null)
            {
                PropCol = fileOptions.GetProperty("PropCol").ToString();
            }
        }

        public void ToFileOptions(CPAIFileOptions fileOptions)
        {
            // Both values are written even when they are null.
            fileOptions.SetProperty("TransCol", TransCol);
            fileOptions.SetProperty("PropCol", PropCol);
        }

    }
}
