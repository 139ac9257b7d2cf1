/*
 * Builds a dialog for the target options of one or more targets and adds a single tab, chosen from
 * the options list passed in. The tab holds CHM options for a single CHM target, HTML options for
 * one HTML target or for several targets that all have HTML options, and a placeholder page
 * otherwise. The option controls receive the option objects themselves. OK calls GetData on each
 * created control before closing with DialogResult.OK. Cancel closes through its designer-set
 * DialogResult without calling GetData.
 */
using System;
using System.Windows.Forms;
using PassLib;
using BriteTia.Options;

namespace BriteTia
{
	public class TargetOptionsForm : PlForm
	{
        /// <summary>
        /// The project is passed only to the CHM options control.
        /// </summary>
        private Pass.AddIn.Core.CPAIProject _Project = null;
        private TargetOptionsList _options = null;

        private PlDataExchange _dx = new PlDataExchange();
        private CHMTargetOptionsControl _CHMOptionsControl = null;
        private HTMLTargetOptionsControl HTMLOptionsControl = null;
        private System.ComponentModel.IContainer components;
        private TabControl tabControl;
        private Button btnOK;
        private Button btnCancel;

        public TargetOptionsForm(Pass.AddIn.Core.CPAIProject project, TargetOptionsList options)
        {
            InitializeComponent();
            _Project = project;
            _options = options; 
            // Branch order matters: CHM options win when a single target carries both CHM and HTML
            // options.
            if (_options.Count == 1 && _options[0].CHMOptions != null)
            {
                //chm options
                TabPage tp = new TabPage("CHM Options");
                tabControl.TabPages.Add(tp);
                _CHMOptionsControl = new CHMTargetOptionsControl(_Project, _options[0].CHMOptions);
                _CHMOptionsControl.Dock = DockStyle.Fill;
                tp.Controls.Add(_CHMOptionsControl);
            }
            else if (_options.Count == 1 && _options[0].HTMLOptions != null)
            {
                //HTML options
                TabPage tp = new TabPage("HTML Options");
                tabControl.TabPages.Add(tp);
                HTMLOptionsControl = new HTMLTargetOptionsControl(_options[0].HTMLOptions);
                HTMLOptionsControl.Dock = DockStyle.Fill;
                tp.Controls.Add(HTMLOptionsControl);
            }
            else if (_options.Count > 1 && _options[0].HTMLOptions != null)
            {
                // With several targets, every target must have HTML options, otherwise the
                // placeholder is shown. The bool passed to the HTML control is true when
                // compareHTMLOptions finds the encoding settings differ and false when they all
                // match.
                if (areAllHTMLOptions(_options))
                {
                    if (compareHTMLOptions(_options))
                    {
                        TabPage tp = new TabPage("HTML Options");
                        tabControl.TabPages.Add(tp);
                        HTMLOptionsControl = new HTMLTargetOptionsControl(_options, false);
                        HTMLOptionsControl.Dock = DockStyle.Fill;
                        tp.Controls.Add(HTMLOptionsControl);
                    }
                    else
                    {
                        TabPage tp = new TabPage("HTML Options");
                        tabControl.TabPages.Add(tp);
                        HTMLOptionsControl = new HTMLTargetOptionsControl(_options, true);
                        HTMLOptionsControl.Dock = DockStyle.Fill;
                        tp.Controls.Add(HTMLOptionsControl);
                    }
                }
                else
                {
                    showNoTargetOptionsAvailable();
                }
            }
            else if (tabControl.TabPages.Count == 0)
            {
                showNoTargetOptionsAvailable();
            }
        }

        private void showNoTargetOptionsAvailable()
        {
            TabPage tp = new TabPage("");
            tabControl.TabPages.Add(tp);
            NoTargetOptionsControl c = new NoTargetOptionsControl();
            c.Dock = DockStyle.Fill;
            tp.Controls.Add(c);

        }

        /// <summary>
        /// Returns false at the first target without HTML options; an empty list gives true.
        /// </summary>
        private bool areAllHTMLOptions(TargetOptionsList _optionList)
        {
            for (int i = 0; i < _optionList.Count; i++)
            {
                if (_optionList[i].HTMLOptions == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Targets match only if each has the same UseSourceEncoding flag and a non-null
        /// htmlEncoding equal to the first one's. A null encoding counts as a difference, so two
        /// targets that both have null encodings still compare as different. It is called only with
        /// at least two entries.
        /// </summary>
        private bool compareHTMLOptions(TargetOptionsList _options)
        {
            HTMLTargetOptions firstOptions = _options[0].HTMLOptions;
            for (int i = 1; i < _options.Count; i++)
            {
                HTMLTargetOptions ops = _options[i].HTMLOptions;
                if (ops.UseSourceEncoding != firstOptions.UseSourceEncoding
                    || ops.htmlEncoding == null || firstOptions.htmlEncoding == null
                    || !ops.htmlEncoding.Equals(firstOptions.htmlEncoding))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Calls GetData on whichever option control the constructor created; the placeholder page
        /// has none, so OK then only closes the dialog.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (_CHMOptionsControl != null)
            {
                _CHMOptionsControl.GetData();
            }

            if (HTMLOptionsControl != null)
            {
                HTMLOptionsControl.GetData();
            }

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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetOptionsForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TargetOptionsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl);
            this.Name = "TargetOptionsForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
