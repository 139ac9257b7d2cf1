/*
 * A WinForms control for HTML target encoding, offering a list of encodings and a check box to
 * keep the source encoding instead. It works in one of two modes. Given one HTMLTargetOptions, it
 * binds both controls through PlDataExchange, loads values with SetData on construction and writes
 * them back when GetData is called. Given a TargetOptionsList, the event handlers write each
 * change straight into every entry. UpdateControls fills the list once with the system encodings
 * and selects the stored one.
 */
using System;
using System.Text;
using System.Windows.Forms;
using BriteTia;

namespace BriteTia.Options
{
	public class HTMLTargetOptionsControl : System.Windows.Forms.UserControl
	{
		#region Fields (4) 
		private HTMLTargetOptions options;

		private TargetOptionsList targetOption;

		/// <summary>
		/// In list mode, true means the entries have no common encoding: an "undefined" entry is
		/// added first, the check box is checked, and picking that entry writes nothing.
		/// </summary>
		private bool UnknownEncoding;

		private string undefiend   = Strings.UndefinedEncoding;

		private PassLib.PlDataExchange _Dx = new PassLib.PlDataExchange();

		#endregion Fields 

		#region Components (2) 

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.ComboBox encodingComboBox;

		private System.Windows.Forms.Label encodingLabel;

		private System.Windows.Forms.CheckBox sourceEncodingCheckbox;

		#endregion Components 

		#region Constructors (2) 

		public HTMLTargetOptionsControl(HTMLTargetOptions options)
		{
			this.options = options;

			InitializeComponent();

			AddData(options);
			SetData();


			encodingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public HTMLTargetOptionsControl(TargetOptionsList options, bool undkownEncoding = false)
		{
			this.targetOption = options;
			this.UnknownEncoding = undkownEncoding;

			InitializeComponent();

			UpdateControls();


			encodingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		#endregion Constructors 

		#region Methods (6) 

		// Private Methods (6) 

		private void AddData(HTMLTargetOptions options)
		{
			this._Dx.AddItem(this.encodingComboBox, options, "htmlEncoding");
			this._Dx.AddItem(this.sourceEncodingCheckbox, options, "UseSourceEncoding");
		}

		public void GetData()
		{
			_Dx.GetData();
		}

		private void SetData()
		{
			_Dx.SetData();

			UpdateControls();
		}

		private void UpdateControls()
		{
			if(encodingComboBox.Items.Count == 0)
			{
				if((targetOption != null) && (UnknownEncoding == true))
				{
					sourceEncodingCheckbox.Checked = true;
					encodingComboBox.Items.Add(undefiend);
				}
				else if(targetOption != null)
				{
					// In list mode only the first entry's settings seed the controls.
					sourceEncodingCheckbox.Checked = targetOption[0].HTMLOptions.UseSourceEncoding;
				}
                foreach (System.Text.EncodingInfo encoding in System.Text.Encoding.GetEncodings())
                {
                    encodingComboBox.Items.Add(encoding.Name);
                }
            }

			if((options != null) && (options.htmlEncoding != null))
			{
				// FindString matches the first item whose text starts with the stored name,
				// ignoring case; with no match the current selection is left unchanged.
				int pos = encodingComboBox.FindString(options.htmlEncoding);
				if(pos >= 0)
				{
					encodingComboBox.SelectedItem = encodingComboBox.Items[pos];
				}
			}
			else if((targetOption != null) && (targetOption[0].HTMLOptions.htmlEncoding != null) && 
				(UnknownEncoding == false))
			{
				int pos = encodingComboBox.FindString(targetOption[0].HTMLOptions.htmlEncoding);
				if(pos >= 0)
				{
					encodingComboBox.SelectedItem = encodingComboBox.Items[pos];
				}
			}
			else
			{
				// The fallback is the first item, which is the undefined entry when
				// UnknownEncoding is set.
				encodingComboBox.SelectedItem = encodingComboBox.Items[0];
			}
		}
		#endregion Methods 

		#region Eventhandlers (2) 

		private void encodingComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selecting the undefined entry leaves every target's encoding as it was.
			if(!encodingComboBox.SelectedItem.ToString().Equals(undefiend) && (targetOption != null))
			{
				foreach(TargetOptions options in targetOption)
				{
					options.HTMLOptions.htmlEncoding = encodingComboBox.SelectedItem.ToString();
				}
			}
		}

		private void sourceEncodingCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(options != null)
			{
				options.UseSourceEncoding = this.sourceEncodingCheckbox.Checked;
			}
			if(targetOption != null)
			{
				foreach(TargetOptions options in targetOption)
				{
					options.HTMLOptions.UseSourceEncoding = this.sourceEncodingCheckbox.Checked;
				}
			}
			// While the source encoding is used, the encoding list cannot be changed.
			if(this.sourceEncodingCheckbox.Checked == true)
			{
				encodingComboBox.Enabled = false;
			}
			else
			{
				encodingComboBox.Enabled = true;
			}
		}

		#endregion Eventhandlers 

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HTMLTargetOptionsControl));
			this.encodingComboBox = new System.Windows.Forms.ComboBox();
			this.encodingLabel = new System.Windows.Forms.Label();
			this.sourceEncodingCheckbox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// encodingComboBox
			// 
			this.encodingComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.encodingComboBox, "encodingComboBox");
			this.encodingComboBox.Name = "encodingComboBox";
			this.encodingComboBox.SelectedIndexChanged += new System.EventHandler(this.encodingComboBox_SelectedIndexChanged);
			// 
			// encodingLabel
			// 
			resources.ApplyResources(this.encodingLabel, "encodingLabel");
			this.encodingLabel.Name = "encodingLabel";
			// 
			// sourceEncodingCheckbox
			// 
			resources.ApplyResources(this.sourceEncodingCheckbox, "sourceEncodingCheckbox");
			this.sourceEncodingCheckbox.Name = "sourceEncodingCheckbox";
			this.sourceEncodingCheckbox.UseVisualStyleBackColor = true;
			this.sourceEncodingCheckbox.CheckedChanged += new System.EventHandler(this.sourceEncodingCheckbox_CheckedChanged);
			// 
			// HTMLTargetOptionsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.sourceEncodingCheckbox);
			this.Controls.Add(this.encodingLabel);
			this.Controls.Add(this.encodingComboBox);
			this.Name = "HTMLTargetOptionsControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
