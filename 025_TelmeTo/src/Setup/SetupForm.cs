/*
 * Shows the translation memory settings editor in a dialog and decides how the dialog closes. The
 * constructor puts a TranslationMemoriesControl, built on the shared settings object, into
 * panelData and listens to its DataChanged event. OK copies the lists back through GetData, and
 * Cancel asks whether to save once a change was reported.
 */
using System;
using System.Windows.Forms;
using Pass.AddIn.Core;
using PassLib;
using WSWebServices;
using TelmeTo.Data;

namespace TelmeTo.Setup
{
	public partial class SetupForm : PlForm
	{
		private CPAIApplicationTools _ApplicationTools;
		private WorldServerSettings _Settings;
		/// <summary>
		/// Set by the first reported change and never cleared here, so Cancel prompts even if the
		/// user undid the edit.
		/// </summary>
		private bool _HasChangedSettings;
		private PlStorePosition _StorePosition = new PlStorePosition();

		public SetupForm(CPAIApplicationTools apptools, WorldServerSettings settings)
		{
			InitializeComponent();
			_StorePosition.Initialize(this);

			_ApplicationTools = apptools;
			_Settings = settings;

			TranslationMemoriesControl ctrl = new TranslationMemoriesControl(_ApplicationTools, _Settings);
			panelData.Controls.Add(ctrl);
			ctrl.Dock = DockStyle.Fill;
			ctrl.DataChanged += new TranslationMemoriesControl.DataChangedHandler(OnDataChanged);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The editor is the only control the constructor adds to panelData, so index 0 finds
			// it; a false GetData keeps the dialog open.
			TranslationMemoriesControl ctrl = panelData.Controls[0] as TranslationMemoriesControl;
			if ((ctrl != null ) && !ctrl.GetData())
				return;

			DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Prompt if settings have changed aven if user clicked 'Cancel'.
			if (_HasChangedSettings)
			{
				string text = Properties.Resources.strSetupSaveSettingsPrompt;
				string caption = Properties.Resources.strWorldServerSettings;

				DialogResult res = MessageBox.Show(text, caption, MessageBoxButtons.YesNoCancel);
				if (res == DialogResult.Yes)
				{
					// The form's DialogResult already holds the Cancel button's value when this
					// handler runs, so it is reset first; btnOK_Click then sets OK only if saving
					// succeeds.
					DialogResult = DialogResult.None;
					btnOK_Click(sender, e);
					return;
				}
				if (res != DialogResult.No)
				{
					// Keep the dialog open.
					DialogResult = DialogResult.None;
					return;
				}
			}

			// Close dialog without saving.
			DialogResult = DialogResult.Cancel;
		}

		private void OnDataChanged(object sender, EventArgs e)
		{
			_HasChangedSettings = true;
		}
	}
}
