/*
 * Lets the user edit the Excel parsing options of several source files at once, and converts those
 * options to and from the per-file property store. SourceOptionsList builds one SourceOptions for
 * each CPAIFileOptions entry. The dialog binds each control to the matching property on every
 * entry through a PlDataExchange, checks the edited values when OK is clicked, and copies them
 * back into the entries. ToFileOptions then writes entry i into file options i, with booleans
 * stored as the ints 1 and 0.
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
    public class SourceListOptionsDialog : PlForm
    {
        private IContainer components;
        private TextBox SheetName;
        private Label label1;
        private Label label2;
        private TextBox StartAt;
        private Label label3;
        private TextBox IDCol;
        private Label label4;
        private TextBox SrcCol;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private TextBox CommentCol;
        private TextBox MaxLenCol;
        private TextBox MaxHeightCol;
        private TextBox MaxWidthCol;
        private TextBox FontCol;
        private Button ID_OK;
        private Button ID_CANCEL;
        private Label label11;
        private TextBox PropCol;
        private Label label12;
        private TextBox GroupCol;
        private Label label13;
        private TextBox MaxLineCol;
        private Label label14;
        private CheckBox DoSegment;
        private CheckBox DontConvertEscape;
        private CheckBox DoWriteEmpty;
        /// <summary>
        /// Links every control to the matching property of all edited SourceOptions objects;
        /// ID_OK_Click skips the checks for any control this reports as indeterminate.
        /// </summary>
        private readonly PlDataExchange _Dx = new PlDataExchange();

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="sourceOptionsList"></param>
        public SourceListOptionsDialog(SourceOptionsList sourceOptionsList)
        {
            InitializeComponent();
            // Each control is registered once per options object, so one control edits that
            // property on every file; the strings are SourceOptions property names, and FontCol
            // maps to FontAliasCol.
            foreach (SourceOptions so in sourceOptionsList)
            {
                _Dx.AddMultiItem(SheetName, so, "SheetName");
                _Dx.AddMultiItem(StartAt, so, "StartAtRow");
                _Dx.AddMultiItem(IDCol, so, "IdCol");
                _Dx.AddMultiItem(GroupCol, so, "GroupCol");
                _Dx.AddMultiItem(SrcCol, so, "SrcCol");
                _Dx.AddMultiItem(CommentCol, so, "CommentCol");
                _Dx.AddMultiItem(MaxLenCol, so, "MaxLenCol");
                _Dx.AddMultiItem(MaxLineCol, so, "MaxLineCol");
                _Dx.AddMultiItem(MaxHeightCol, so, "MaxHeightCol");
                _Dx.AddMultiItem(MaxWidthCol, so, "MaxWidthCol");
                _Dx.AddMultiItem(FontCol, so, "FontAliasCol");
                _Dx.AddMultiItem(PropCol, so, "PropCol");
                _Dx.AddMultiItem(DoSegment, so, "DoSegment");
                _Dx.AddMultiItem(DontConvertEscape, so, "DontConvertEscape");
                _Dx.AddMultiItem(DoWriteEmpty, so, "DoWriteEmpty");
            }

            // SetData runs only after every object is registered, so the controls are filled from
            // the complete set.
            _Dx.SetData();


        }

        private void ID_CANCEL_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ID_OK_Click(object sender, EventArgs e)
        {
            // Checks run in control order and stop at the first failure, which focuses that
            // control and leaves the dialog open.
            if (!_Dx.CheckData())
            {
                return;
            }

            // An empty sheet name is refused unless the field is indeterminate.
            if (!_Dx.IsIndeterminate(SheetName) && SheetName.Text.Length == 0)
            {
                MessageBox.Show(Resources.NoSheetDefined, Resources.ErrorTitle);
                SheetName.Focus();
                return;
            }

            // Check whether start at number is valid
            if (!_Dx.IsIndeterminate(StartAt))
            {
                int startAt = 0;
                // The start row must parse as an integer of at least 1, so "0", "-3" or "abc" are
                // rejected while "1" or "12" pass.
                if (!int.TryParse(StartAt.Text, out startAt) || startAt < 1)
                {
                    MessageBox.Show(Resources.InvalidStartRow, Resources.ErrorTitle);
                    StartAt.Focus();
                    return;
                }
            }

            // Tools.IsValidExcelColumn shows its own error message, so only focus is set here; ID
            // and group columns may be empty or a semicolon-separated list such as "A;C".
            if (!_Dx.IsIndeterminate(IDCol) && !Tools.IsValidExcelColumn(IDCol.Text, true, true))
            {
                IDCol.Focus();
                return;
            }

            if (!_Dx.IsIndeterminate(GroupCol) && !Tools.IsValidExcelColumn(GroupCol.Text, true, true))
            {
                GroupCol.Focus();
                return;
            }

            // The source column must be a single non-empty name of up to three letters: "B"
            // passes, while an empty box or "A;C" fails.
            if (!_Dx.IsIndeterminate(SrcCol) && !Tools.IsValidExcelColumn(SrcCol.Text, false, false))
            {
                SrcCol.Focus();
                return;
            }
            // The remaining column boxes are optional single columns, so an empty box passes and
            // "A;B" fails; PropCol and the check boxes are not checked at all.
            if (!_Dx.IsIndeterminate(CommentCol) && !Tools.IsValidExcelColumn(CommentCol.Text, true, false))
            {
                CommentCol.Focus();
                return;
            }
            if (!_Dx.IsIndeterminate(MaxLenCol) && !Tools.IsValidExcelColumn(MaxLenCol.Text, true, false))
            {
                MaxLenCol.Focus();
                return;
            }
            if (!_Dx.IsIndeterminate(MaxLineCol) && !Tools.IsValidExcelColumn(MaxLineCol.Text, true, false))
            {
                MaxLineCol.Focus();
                return;
            }
            if (!_Dx.IsIndeterminate(MaxHeightCol) && !Tools.IsValidExcelColumn(MaxHeightCol.Text, true, false))
            {
                MaxHeightCol.Focus();
                return;
            }
            if (!_Dx.IsIndeterminate(MaxWidthCol) && !Tools.IsValidExcelColumn(MaxWidthCol.Text, true, false))
            {
                MaxWidthCol.Focus();
                return;
            }
            if (!_Dx.IsIndeterminate(FontCol) && !Tools.IsValidExcelColumn(FontCol.Text, true, false))
            {
                FontCol.Focus();
                return;
            }

            // Values are copied back into the options objects only once every check has passed.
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

        /// <summary>
        /// Builds the controls, taking text, position and size from the form's resources; column
        /// boxes turn input to upper case as it is typed, Enter runs ID_OK_Click through
        /// AcceptButton, and Escape cancels through CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SourceListOptionsDialog));
            SheetName = new TextBox();
            label1 = new Label();
            label2 = new Label();
            StartAt = new TextBox();
            label3 = new Label();
            IDCol = new TextBox();
            label4 = new Label();
            SrcCol = new TextBox();
            label5 = new Label();
            label6 = new Label();
            label7 = new Label();
            label8 = new Label();
            label9 = new Label();
            label10 = new Label();
            CommentCol = new TextBox();
            MaxLenCol = new TextBox();
            MaxHeightCol = new TextBox();
            MaxWidthCol = new TextBox();
            FontCol = new TextBox();
            ID_OK = new Button();
            ID_CANCEL = new Button();
            label11 = new Label();
            PropCol = new TextBox();
            label12 = new Label();
            GroupCol = new TextBox();
            label13 = new Label();
            MaxLineCol = new TextBox();
            label14 = new Label();
            DoSegment = new CheckBox();
            DontConvertEscape = new CheckBox();
            DoWriteEmpty = new CheckBox();
            SuspendLayout();
            // 
            // SheetName
            // 
            resources.ApplyResources(SheetName, "SheetName");
            SheetName.Name = "SheetName";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // StartAt
            // 
            resources.ApplyResources(StartAt, "StartAt");
            StartAt.Name = "StartAt";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // IDCol
            // 
            IDCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(IDCol, "IDCol");
            IDCol.Name = "IDCol";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // SrcCol
            // 
            SrcCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(SrcCol, "SrcCol");
            SrcCol.Name = "SrcCol";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // CommentCol
            // 
            CommentCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(CommentCol, "CommentCol");
            CommentCol.Name = "CommentCol";
            // 
            // MaxLenCol
            // 
            MaxLenCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(MaxLenCol, "MaxLenCol");
            MaxLenCol.Name = "MaxLenCol";
            // 
            // MaxHeightCol
            // 
            MaxHeightCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(MaxHeightCol, "MaxHeightCol");
            MaxHeightCol.Name = "MaxHeightCol";
            // 
            // MaxWidthCol
            // 
            MaxWidthCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(MaxWidthCol, "MaxWidthCol");
            MaxWidthCol.Name = "MaxWidthCol";
            // 
            // FontCol
            // 
            FontCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(FontCol, "FontCol");
            FontCol.Name = "FontCol";
            // 
            // ID_OK
            // 
            resources.ApplyResources(ID_OK, "ID_OK");
            ID_OK.Name = "ID_OK";
            ID_OK.UseVisualStyleBackColor = true;
            ID_OK.Click += new EventHandler(ID_OK_Click);
            // 
            // ID_CANCEL
            // 
            ID_CANCEL.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(ID_CANCEL, "ID_CANCEL");
            ID_CANCEL.Name = "ID_CANCEL";
            ID_CANCEL.UseVisualStyleBackColor = true;
            ID_CANCEL.Click += new EventHandler(ID_CANCEL_Click);
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // PropCol
            // 
            resources.ApplyResources(PropCol, "PropCol");
            PropCol.Name = "PropCol";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // GroupCol
            // 
            GroupCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(GroupCol, "GroupCol");
            GroupCol.Name = "GroupCol";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // MaxLineCol
            // 
            MaxLineCol.CharacterCasing = CharacterCasing.Upper;
            resources.ApplyResources(MaxLineCol, "MaxLineCol");
            MaxLineCol.Name = "MaxLineCol";
            // 
            // label14
            // 
            resources.ApplyResources(label14, "label14");
            label14.Name = "label14";
            // 
            // DoSegment
            // 
            resources.ApplyResources(DoSegment, "DoSegment");
            DoSegment.Name = "DoSegment";
            DoSegment.UseVisualStyleBackColor = true;
            // 
            // DontConvertEscape
            // 
            resources.ApplyResources(DontConvertEscape, "DontConvertEscape");
            DontConvertEscape.Name = "DontConvertEscape";
            DontConvertEscape.UseVisualStyleBackColor = true;
            // 
            // DoWriteEmpty
            // 
            resources.ApplyResources(DoWriteEmpty, "DoWriteEmpty");
            DoWriteEmpty.Name = "DoWriteEmpty";
            DoWriteEmpty.UseVisualStyleBackColor = true;
            // 
            // SourceListOptionsDialog
            // 
            AcceptButton = ID_OK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = ID_CANCEL;
            Controls.Add(DoWriteEmpty);
            Controls.Add(DontConvertEscape);
            Controls.Add(DoSegment);
            Controls.Add(MaxLineCol);
            Controls.Add(label14);
            Controls.Add(GroupCol);
            Controls.Add(label13);
            Controls.Add(PropCol);
            Controls.Add(label12);
            Controls.Add(label11);
            Controls.Add(ID_CANCEL);
            Controls.Add(ID_OK);
            Controls.Add(FontCol);
            Controls.Add(MaxWidthCol);
            Controls.Add(MaxHeightCol);
            Controls.Add(MaxLenCol);
            Controls.Add(CommentCol);
            Controls.Add(label10);
            Controls.Add(label9);
            Controls.Add(label8);
            Controls.Add(label7);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(SrcCol);
            Controls.Add(label4);
            Controls.Add(IDCol);
            Controls.Add(label3);
            Controls.Add(StartAt);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(SheetName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SourceListOptionsDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }

    /// <summary>
    /// All the options from multiple source files, in a list
    /// </summary>
    public class SourceOptionsList : List<SourceOptions>
    {
        /// <summary>
        /// Rebuilds the list so that entry i corresponds to fileOptionsArray[i], the same pairing
        /// ToFileOptions relies on.
        /// </summary>
        public void FromFileOptions(CPAIFileOptions[] fileOptionsArray)
        {
            Clear();
            foreach (CPAIFileOptions c in fileOptionsArray)
            {
                SourceOptions so = new SourceOptions();
                so.FromFileOptions(c);
                Add(so);
            }
        }


        public void ToFileOptions(CPAIFileOptions[] fileOptionsArray)
        {
            // Entries are paired with file options by index, so a count mismatch throws before
            // anything is written.
            if (Count != fileOptionsArray.Length)
            {
                throw new Exception("Different array sizes when storing options.");
            }

            foreach (CPAIFileOptions c in fileOptionsArray)
            {
                for (int i = 0; i < fileOptionsArray.Length; i++)
                {
                    // Entry i is written into array element i.
                    this[i].ToFileOptions(fileOptionsArray[i]);
                }
            }
        }
    }

    /// <summary>
    /// Class for storing options 
    /// </summary>
    [Serializable]
    public class SourceOptions
    {
        public string SheetName { get; set; }
        public int StartAtRow { get; set; }
        public string IdCol { get; set; }
        public string GroupCol { get; set; }
        public string SrcCol { get; set; }
        public string CommentCol { get; set; }
        public string MaxLenCol { get; set; }
        public string MaxLineCol { get; set; }
        public string MaxWidthCol { get; set; }
        public string MaxHeightCol { get; set; }
        public string FontAliasCol { get; set; }
        public string PropCol { get; set; }
        public bool DoSegment { get; set; }
        public bool DontConvertEscape { get; set; }
        public bool DoWriteEmpty { get; set; }

        /// <summary>
        /// A missing SheetName marks options that were never saved, and every property then keeps
        /// its default: null strings, row 0 and false.
        /// </summary>
        public void FromFileOptions(CPAIFileOptions fileOptions)
        {
            // If the file options are new, then just leave the varaibles at their initial values (i.e. empty).
            if (fileOptions.GetProperty("SheetName") == null)
            { return; }

            
            SheetName = fileOptions.GetProperty("SheetName").ToString();
            // StartAtRow must be stored as a boxed int, or the cast throws; once SheetName exists,
            // these other keys must exist too, because ToString on a null result throws.
            StartAtRow = (int)fileOptions.GetProperty("StartAtRow");
            IdCol = fileOptions.GetProperty("IdCol").ToString();
            GroupCol = fileOptions.GetProperty("GroupCol").ToString();
            SrcCol = fileOptions.GetProperty("SrcCol").ToString();
            CommentCol = fileOptions.GetProperty("CommentCol").ToString();
            MaxLenCol = fileOptions.GetProperty("MaxLenCol").ToString();
            MaxHeightCol = fileOptions.GetProperty("MaxHeightCol").ToString();
            MaxWidthCol = fileOptions.GetProperty("MaxWidthCol").ToString();
            FontAliasCol = fileOptions.GetProperty("FontAliasCol").ToString();
            PropCol = fileOptions.GetProperty("PropCol").ToString();
            // MaxLineCol and the three flags may be absent from saved options, so a missing key
            // falls back to empty or false instead of throwing.
            if (fileOptions.GetProperty("MaxLineCol") == null)
            {
                MaxLineCol = ""; // Deliberately set to empty.
            }
            else
            {
                MaxLineCol = fileOptions.GetProperty("MaxLineCol").ToString();
            }
            
            if (fileOptions.GetProperty("DoSegment") == null)
            {
                DoSegment = false;
            }
            else
            {
                // ToFileOptions stores flags as ints, and any non-zero value reads back as true.
                DoSegment = (int) fileOptions.GetProperty("DoSegment") != 0;
            }
            

            if (fileOptions.GetProperty("DontConvertEscape") == null)
            {
                DontConvertEscape = false;
            }
            else
            {
                DontConvertEscape = (int)fileOptions.GetProperty("DontConvertEscape") != 0;
            }
            if (fileOptions.GetProperty("DoWriteEmpty") == null)
            {
                DoWriteEmpty = false;

            }
            else
            {
                DoWriteEmpty = (int)fileOptions.GetProperty("DoWriteEmpty") != 0;
            }
        }

        /// <summary>
        /// Writes every property, including nulls for fields never set; booleans become 1 or 0 so
        /// that FromFileOptions can read them back with an int cast.
        /// </summary>
        public void ToFileOptions(CPAIFileOptions fileOptions)
        {
            fileOptions.SetProperty("SheetName", SheetName);
            fileOptions.SetProperty("StartAtRow", StartAtRow);
            fileOptions.SetProperty("IdCol", IdCol);
            fileOptions.SetProperty("GroupCol", GroupCol);
            fileOptions.SetProperty("SrcCol", SrcCol);
            fileOptions.SetProperty("CommentCol", CommentCol);
            fileOptions.SetProperty("MaxLenCol", MaxLenCol);
            fileOptions.SetProperty("MaxLineCol", MaxLineCol);
            fileOptions.SetProperty("MaxHeightCol", MaxHeightCol);
            fileOptions.SetProperty("MaxWidthCol", MaxWidthCol);
            fileOptions.SetProperty("FontAliasCol", FontAliasCol);
            fileOptions.SetProperty("PropCol", PropCol);
            fileOptions.SetProperty("DoSegment", DoSegment ? 1 : 0);
            fileOptions.SetProperty("DontConvertEscape", DontConvertEscape ? 1 : 0);
            fileOptions.SetProperty("DoWriteEmpty", DoWriteEmpty ? 1 : 0);
        }        
    }
}
