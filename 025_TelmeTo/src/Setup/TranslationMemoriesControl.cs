/*
 * Edits the lists of translation memories and term databases held in a WorldServerSettings object,
 * with one tab and one owner-drawn list view for each. SetData fills each list with one row per
 * settings object and keeps that object in the row's Tag. The cell handlers read and write the
 * object's flags through that Tag. Toolbar actions add, reorder and remove rows, and GetData
 * rebuilds the settings lists from the rows in their current order. DataChanged is raised when an
 * add dialog adds an entry or changes the accounts.
 */
using System;
using System.Windows.Forms;
using Pass.AddIn.Core;
using WSWebServices;
using TelmeTo.Data;

namespace TelmeTo.Setup
{
	public partial class TranslationMemoriesControl : UserControl
	{
		private CPAIApplicationTools _ApplicationTools;
		public WorldServerSettings _Settings;

		public TranslationMemoriesControl(CPAIApplicationTools apptools, WorldServerSettings settings)
		{
			InitializeComponent();

			listTD.InitializeComponent();

			_ApplicationTools = apptools;
			_Settings = settings;

			// Set icons
			imageList.Images.Add(Properties.Resources.book_blue);
			// Icons are added in pairs, single then group, with the TM pair before the TD pair;
			// AddItemToList depends on this order when it picks ImageIndex.
			imageList.Images.Add(Properties.Resources.books);
			imageList.Images.Add(Properties.Resources.cube_green);
			imageList.Images.Add(Properties.Resources.cubes_green);

			// Setup list view columns for TMs.
			listTM.SetColumnDefinition(tmcolEnabled, ControlListViewDefinition.GetCheckBox());
			listTM.SetColumnDefinition(tmcolPreTrans, ControlListViewDefinition.GetCheckBox());
			listTM.SetColumnDefinition(tmcolFuzzy, ControlListViewDefinition.GetCheckBox());
			// Penalty is edited with a numeric spinner limited to 0 through 100; every other
			// option column is a checkbox.
			listTM.SetColumnDefinition(tmcolPenalty, ControlListViewDefinition.GetNumericUpDown(0, 100));
            listTM.SetColumnDefinition(tmcolConcordance, ControlListViewDefinition.GetCheckBox());
            listTM.SetColumnDefinition(tmcolUpdate, ControlListViewDefinition.GetCheckBox());
            // Setup list view columns for TDs.
            listTD.SetColumnDefinition(tdcolEnabled, ControlListViewDefinition.GetCheckBox());
            listTD.SetColumnDefinition(tdcolTerminology, ControlListViewDefinition.GetCheckBox());
            listTD.SetColumnDefinition(tdcolUpdate, ControlListViewDefinition.GetCheckBox());

			SetData();
			UpdateControls();
		}

		/// <summary>
		/// Returns the list on the selected tab, or null if neither tab is selected.
		/// </summary>
		private ControlListView GetActiveListView()
		{
			// Find currently selected list view.
			if (tabControl.SelectedTab == tabTM)
				return listTM;
            if (tabControl.SelectedTab == tabTD)
                return listTD;
            return null;
		}

		/// <summary>
		/// Sets the toolbar buttons from the active list's selection. Settings needs exactly one
		/// row on the TM tab. A move button needs exactly one row that is not already at the end it
		/// moves toward. When selcount is 1 the list is non-null and has a selection, so the
		/// short-circuit keeps SelectedIndices[0] from being read otherwise.
		/// </summary>
		private void UpdateControls()
		{
			ControlListView list = GetActiveListView();

			int count = (list != null) ? list.Items.Count : 0;
			int selcount = (list != null) ? list.SelectedIndices.Count : 0;

			btnSettings.Enabled = (selcount == 1) && (list == listTM);
			btnMoveDown.Enabled = (selcount == 1) && (list.SelectedIndices[0] != (count - 1));
			btnMoveUp.Enabled = (selcount == 1) && (list.SelectedIndices[0] != 0);
			btnRemove.Enabled = (selcount > 0);
			btnExport.Enabled = (count > 0);
		}

        #region Events

        public delegate void DataChangedHandler(object sender, EventArgs e);
        public event DataChangedHandler DataChanged;

        /// <summary>
        /// Notifies subscribers, such as the hosting form, that the settings changed; nothing
        /// happens when no one has subscribed.
        /// </summary>
        private void RaiseDataChangedEvent()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        #endregion
		
		#region Public Methods

		/// <summary>
		/// Clears and refills both lists from the settings object. Any unsaved additions, removals
		/// and reordering are lost, but flag edits stay, because they were written straight into
		/// the shared settings objects.
		/// </summary>
		public void SetData()
		{
            // Populate the list of TMs.
			listTM.Items.Clear();
			foreach (TMSettings tm in _Settings.TMs)
				AddItemToList(tm);

            // Populate the list of TDs.
            listTD.Items.Clear();
            foreach (TDSettings td in _Settings.TDs)
                AddItemToList(td);

			UpdateControls();
		}


		/// <summary>
		/// Appends one row for a TM or a TD and ignores any other provider type; the row's Tag
		/// holds the settings object that the cell handlers and GetData read back.
		/// </summary>
		private void AddItemToList(ProviderSettings settings)
		{
			ListView list = null;
            int imageOffset = 0;

            if (settings is TMSettings)
            {
                list = listTM;
            }
            else if (settings is TDSettings)
            {
                list = listTD;
                imageOffset = 2; // term docs are two icons away.
            }
			else
				return;
			
			ListViewItem it = list.Items.Add(settings.Name);
            it.Tag = settings;
            // The index is the offset plus 0 for a single provider or plus 1 for a group, so a TD
            // group gets 1 + 2 = 3, the fourth icon added in the constructor.
            if (settings.IsGroup)
                it.ImageIndex = (1 + imageOffset); // set the 2nd item from the right list.
            else
                it.ImageIndex = imageOffset;    // set the first item from the right list.

			// Pads the row so that each column has a subitem: a TM row starts with only its name
			// and gets six empty subitems for seven columns, and a TD row gets three for four.
			while(it.SubItems.Count < list.Columns.Count)
				it.SubItems.Add("");
		}

		/// <summary>
		/// Replaces both settings lists with the row Tags in display order, so moves made in the
		/// lists decide the saved order. It always returns true, and the caller keeps its dialog
		/// open only on false.
		/// </summary>
		public bool GetData()
		{
            _Settings.TMs.Clear();
            _Settings.TDs.Clear();
			foreach (ListViewItem it in listTM.Items)
			{
				TMSettings tm = it.Tag as TMSettings;
                _Settings.TMs.Add(tm);
			}

            foreach (ListViewItem it in listTD.Items)
            {
                TDSettings td = it.Tag as TDSettings;
                _Settings.TDs.Add(td);
            }
			return true;   
		}

		#endregion

		#region GUI Events

		private void btnAddTM_Click(object sender, EventArgs e)
		{
            // The hash taken before the dialog opens is compared afterwards to catch account
            // changes made inside it, which count as a change even when no TM is added.
            int hash = _Settings.Accounts.GetHashCode();

			// Show the "Add TM" form.
			tabControl.SelectedTab = tabTM;
			using (AddTMForm f = new AddTMForm(_Settings.Accounts))
			{
				// Check for changes in accounts (even if the user clicked "Cancel").
				if (f.ShowDialog() != DialogResult.OK)
				{
					if (hash != _Settings.Accounts.GetHashCode())
						RaiseDataChangedEvent();
					return;
				}

				// Check for a selected TM (if user clicked OK).
				TMSettings tm = f.SelectedTM;
				// Pressing OK without a selection adds nothing and raises no event.
				if (tm == null)
					return;

				// Add the selected TM and mark as changed.
				AddItemToList(tm);
				RaiseDataChangedEvent();
			}
		}

        /// <summary>
        /// Follows the same flow as the TM button, using the TD tab and AddTDForm.
        /// </summary>
        private void btnAddTD_Click(object sender, EventArgs e)
        {
            int hash = _Settings.Accounts.GetHashCode();

            // Show the "Add TD" form.
            tabControl.SelectedTab = tabTD;
            using (AddTDForm f = new AddTDForm(_Settings.Accounts))
            {
                // Check for changes in accounts (even if the user clicked "Cancel").
                if (f.ShowDialog() != DialogResult.OK)
                {
                    if (hash != _Settings.Accounts.GetHashCode())
                        RaiseDataChangedEvent();
                    return;
                }

                // Check for a selected TD (if user clicked OK).
                TDSettings td = f.SelectedTD;
                if (td == null)
                    return;

                // Add the selected TD and mark as changed.
                AddItemToList(td);
                RaiseDataChangedEvent();
            }
        }



		/// <summary>
		/// Button states depend on the active tab and its selection, so a tab switch and each
		/// list's selection change refresh them.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void listTM_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

        private void listTD_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

		private void listTMs_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			btnSettings.PerformClick();
		}

		private void btnServers_Click(object sender, EventArgs e)
		{
			using (AccountsForm f = new AccountsForm(_Settings.Accounts))
				f.ShowDialog();
		}

        /// <summary>
        /// Returns the selected row's settings only while the TM tab is active and exactly one row
        /// is selected; anything else yields null.
        /// </summary>
        private ProviderSettings GetSelectedTM()
        {
            if (GetActiveListView() != listTM)
                return null;
            if (listTM.SelectedItems.Count != 1)
                return null;
            return listTM.SelectedItems[0].Tag as ProviderSettings;
        }

		private void btnSettings_Click(object sender, EventArgs e)
		{
			ProviderSettings s = GetSelectedTM();
			if (s == null)
				return;

            using (TMPropertyForm f = new TMPropertyForm(_ApplicationTools, s))
                f.ShowDialog();
		}

		/// <summary>
		/// Moves the single selected row by one position by removing it and inserting it again. The
		/// bounds checks stop at the ends, so index 0 cannot move up and index Count - 1 cannot
		/// move down.
		/// </summary>
		private void MoveSelectedItem(bool down)
		{
			ControlListView list = GetActiveListView();
			if ((list == null) || (list.SelectedIndices.Count != 1))
				return;

			int index = list.SelectedIndices[0];

			if (down && (index >= (list.Items.Count - 1)))
				return;
			if (!down && (index <= 0))
				return;

			ListViewItem it = list.Items[index];
			list.Items.RemoveAt(index);

			if (down)
				list.Items.Insert(index + 1, it);
			else
				list.Items.Insert(index - 1, it);
		}

		private void btnMoveDown_Click(object sender, EventArgs e)
		{
			MoveSelectedItem(true);
		}

		private void btnMoveUp_Click(object sender, EventArgs e)
		{
			MoveSelectedItem(false);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			// Acts on exactly one selected row and asks first, placing the settings object's text
			// into the prompt. The settings lists only change when GetData runs.
			ControlListView list = GetActiveListView();
			if ((list == null) || (list.SelectedIndices.Count != 1))
				return;

			int index = list.SelectedIndices[0];
			ProviderSettings s = list.Items[index].Tag as ProviderSettings;

			string text = Properties.Resources.strDeleteProviderPrompt;
			text = string.Format(text, s);

			string caption = Properties.Resources.strWorldServerSettings;

			DialogResult res = MessageBox.Show(text, caption, MessageBoxButtons.YesNo);
			if (res != DialogResult.Yes)
				return;

			list.Items.RemoveAt(index);
		}

		/// <summary>
		/// Supplies each editable cell's value from the row's TMSettings; the name column and
		/// unknown headers leave Data unset.
		/// </summary>
		private void listTM_GetCellData(object sender, CellDataEventArgs e)
		{
			TMSettings s = e.Item.Tag as TMSettings;
			if (s == null)
				return;

			if (e.Header == tmcolEnabled)
				e.Data = s.Enable;
			else
			if (e.Header == tmcolPreTrans)
				e.Data = s.UseForPreTranslation;
			else
			if (e.Header == tmcolFuzzy)
				e.Data = s.UseForFuzzy;
			else
			if (e.Header == tmcolPenalty)
				e.Data = s.Penalty;
			else
			if (e.Header == tmcolConcordance)
				e.Data = s.UseForConcordance;
			else
			if (e.Header == tmcolUpdate)
				e.Data = s.UseForUpdate;
		}

		private void listTM_SetCellData(object sender, CellDataEventArgs e)
		{
			TMSettings s = e.Item.Tag as TMSettings;
			if (s == null)
				return;

			// A value of the wrong type falls back to false or 0, and only the field that matches
			// the header is written.
			bool b = false;
			if (e.Data is bool)
				b = (bool)e.Data;

			int i = 0;
			if (e.Data is int)
				i = (int)e.Data;

			if (e.Header == tmcolEnabled)
				s.Enable = b;
			else
			if (e.Header == tmcolPreTrans)
				s.UseForPreTranslation = b;
			else
			if (e.Header == tmcolFuzzy)
				s.UseForFuzzy = b;
			else
			if (e.Header == tmcolPenalty)
				s.Penalty = i;
			else
			if (e.Header == tmcolConcordance)
				s.UseForConcordance = b;
			else
			if (e.Header == tmcolUpdate)
				s.UseForUpdate = b;
		}

		private void listTM_GetCellState(object sender, CellStateEventArgs e)
		{
			TMSettings s = e.Item.Tag as TMSettings;
			if (s == null)
				return;

			// Name and Enabled stay editable, while every other option cell follows the Enable
			// flag, so unchecking Enabled disables the rest of that row.
			if ((e.Header == tmcolName) || (e.Header == tmcolEnabled))
				e.Enabled = true;
			else
				e.Enabled = s.Enable;
		}

		/// <summary>
		/// Uses the same mapping as the TM handler, over the three TD option columns.
		/// </summary>
		private void listTD_GetCellData(object sender, CellDataEventArgs e)
		{
			TDSettings s = e.Item.Tag as TDSettings;
			if (s == null)
				return;

			if (e.Header == tdcolEnabled)
				e.Data = s.Enable;
			else
                if (e.Header == tdcolTerminology)
                    e.Data = s.UseForTerminology;
                else 
                    if (e.Header == tdcolUpdate)
                            e.Data = s.UseForUpdate;
		}

        private void listTD_SetCellData(object sender, CellDataEventArgs e)
        {
            TDSettings s = e.Item.Tag as TDSettings;
            if (s == null)
                return;

            // Any value that is not a bool is written as false.
            bool b = false;
            if (e.Data is bool)
                b = (bool)e.Data;

            if (e.Header == tdcolEnabled)
                s.Enable = b;
            else
                if (e.Header == tdcolTerminology)
                    s.UseForTerminology = b;
                else
                    if (e.Header == tdcolUpdate)
                        s.UseForUpdate = b;
        }

        private void listTD_GetCellState(object sender, CellStateEventArgs e)
        {
           TDSettings s = e.Item.Tag as TDSettings;
            if (s == null)
                return;

            // Uses the same rule as for TMs: only Name and Enabled stay editable while the TD is
            // disabled.
            if ((e.Header == tdcolName) || (e.Header == tdcolEnabled))
                e.Enabled = true;
            else
                e.Enabled = s.Enable;
        }
		
        #endregion 
	}
}
