/*
 * Runs a two-page dialog in which the user picks an engine vertical for each language pair and
 * chooses which termbases to enable, then writes those picks back to the provider. The constructor
 * fills three binding lists from the provider. Verticals must load before language pairs, because
 * each pair's choices are built from _availableVerticals. After binding,
 * gridLanguages_DataBindingComplete gives each row's combo cell that pair's own list and restores
 * earlier choices. Next and Back swap the visible group box; Finish saves through SaveSelections,
 * Cancel closes without saving, and the switch-account links log out and return Retry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelroVex.Models;
using System.Diagnostics;
using PassLib;

namespace WelroVex
{
    internal partial class FormConfigureLC : PlForm
    {
        /// <summary>
        /// Source of all loaded data and the owner of SelectedEngines and SelectedTermbases, which
        /// SaveSelections rewrites.
        /// </summary>
        private ATProviderGARLETOR _provider;
        public BindingList<SelectableLanguagePair> _languagePairs;
        public BindingList<SelectableTermbase> _termbases;
        public BindingList<Vertical> _availableVerticals;

        public FormConfigureLC(ATProviderGARLETOR provider)
        {
            InitializeComponent();
            _provider = provider;
            InitData();
        }

        /// <summary>
        /// Loads termbases, then verticals, then language pairs, and binds the two grids. If
        /// LoadLanguagePairs ran before LoadVerticals, every pair would offer only its Default
        /// entry.
        /// </summary>
        private void InitData()
        {
            _languagePairs = new BindingList<SelectableLanguagePair>();
            _availableVerticals = new BindingList<Vertical>();
            _termbases = new BindingList<SelectableTermbase>();

            LoadTermbases();
            LoadVerticals();
            LoadLanguagePairs();

            //Ensure first click is not wasted selecting cell on windows forms list boxes, changing it to two clicks
            gridLanguages.EditMode = DataGridViewEditMode.EditOnEnter;
            // Subscribed before DataSource is set, so the binding done below reaches the handler.
            gridLanguages.DataBindingComplete += gridLanguages_DataBindingComplete;

            // Only the designer columns are kept; they bind by DataPropertyName. colEngine has
            // none, so its cell values are set by hand in the binding handler and read back in
            // SaveSelections.
            gridLanguages.AutoGenerateColumns = false;
            gridLanguages.DataSource = _languagePairs;
            // Selection colours are set to the normal colours so selected cells do not look
            // highlighted; the dictionaries grid takes the same colours from gridLanguages.
            gridLanguages.DefaultCellStyle.SelectionBackColor = gridLanguages.DefaultCellStyle.BackColor;
            gridLanguages.DefaultCellStyle.SelectionForeColor = gridLanguages.DefaultCellStyle.ForeColor;

            gridDictionaries.AutoGenerateColumns = false;
            gridDictionaries.DataSource = _termbases;
            gridDictionaries.DefaultCellStyle.SelectionBackColor = gridLanguages.DefaultCellStyle.BackColor;
            gridDictionaries.DefaultCellStyle.SelectionForeColor = gridLanguages.DefaultCellStyle.ForeColor;
        }

        /// <summary>
        /// Points cell 1 (colEngine) of each row at that pair's own vertical list. Rows offering
        /// more than the Default entry are tinted light green. If SelectedEngines holds the pair's
        /// key, the row is checked and the stored domain code is shown. When that code is no longer
        /// offered, or the pair has no entry, index 0 is shown, which is the Default entry added
        /// first in LoadLanguagePairs.
        /// </summary>
        private void gridLanguages_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow row in gridLanguages.Rows)
            {
                var dataGridViewComboBoxCell = row.Cells[1] as DataGridViewComboBoxCell;
                var boundLanguagePair = row.DataBoundItem as SelectableLanguagePair;
                if (dataGridViewComboBoxCell != null && boundLanguagePair != null)
                {
                    dataGridViewComboBoxCell.DisplayMember = "DomainDescription";
                    dataGridViewComboBoxCell.ValueMember = "DomainCode";
                    dataGridViewComboBoxCell.DataSource = boundLanguagePair.AvailableVerticals;
                    if (boundLanguagePair.AvailableVerticals.Count > 1)
                    {
                        gridLanguages.Rows[dataGridViewComboBoxCell.RowIndex].DefaultCellStyle.BackColor = Color.LightGreen;
                    }
                    if (_provider.SelectedEngines.ContainsKey(GetLanguagePairKey(boundLanguagePair)))
                    {
                        boundLanguagePair.Selected = true;
                        boundLanguagePair.SelectedVertical = boundLanguagePair.AvailableVerticals.FirstOrDefault(x => x.DomainCode == _provider.SelectedEngines[GetLanguagePairKey(boundLanguagePair)]);
                        if (boundLanguagePair.SelectedVertical != null)
                        {
                            dataGridViewComboBoxCell.Value = boundLanguagePair.SelectedVertical.DomainCode;
                        }
                        else
                        {
                            dataGridViewComboBoxCell.Value = boundLanguagePair.AvailableVerticals[0].DomainCode;
                        }
                    }
                    else
                    {
                        dataGridViewComboBoxCell.Value = boundLanguagePair.AvailableVerticals[0].DomainCode;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the list and fills it only from entries under the "Q2" key. A null response or a
        /// missing key leaves it empty.
        /// </summary>
        private void LoadVerticals()
        {
            _availableVerticals.Clear();
            ViewLanguageExpertiseResponse response = _provider.GetVerticals();
            if (response == null)
                return;
            var verticals = response.LanguageExpertise;
            if (verticals.ContainsKey("Q2"))
            {
                foreach (var vertical in verticals["Q2"])
                {
                    _availableVerticals.Add(vertical);
                }
            }
        }

        /// <summary>
        /// Wraps each returned termbase and marks it Selected when its ID appears in the provider's
        /// stored list. A null response leaves the list empty.
        /// </summary>
        private void LoadTermbases()
        {
            _termbases.Clear();
            ViewTermbasesResponse response = _provider.GetTermbases();

            if (response==null)
                return;

            foreach (var termbase in response.Termbases)
            {
                SelectableTermbase selectedTermBase = new SelectableTermbase(termbase);
                // Once the user selects some termbases, only the selected ones are stored,
                // therefore we need to load and check the selected termbases so that the user is able to select all of them again.
                if (_provider.SelectedTermbases != null)
                {
                    selectedTermBase.Selected = (_provider.SelectedTermbases.FirstOrDefault(id => id == selectedTermBase.ID) != null);
                }
                _termbases.Add(selectedTermBase);
            }
        }

        /// <summary>
        /// Builds one row per distinct From/To pair from the "Q1" entries. Each row starts with a
        /// Default vertical using DEFAULT_VERTICAL, followed by copies of every loaded vertical
        /// whose codes match both ends. A stored empty domain code maps to the default. For
        /// example, if "en-fr" is stored as "", SelectedVertical becomes the Default entry. A pair
        /// with no stored key is unchecked.
        /// </summary>
        private void LoadLanguagePairs()
        {
            ViewLanguageExpertiseResponse response = _provider.GetLanguages();
            var languageExpertise = response?.LanguageExpertise;
            if (response == null)
                return;
            if (languageExpertise.ContainsKey("Q1"))
            {
                foreach (LanguagePair languagePair in languageExpertise["Q1"].Select(v => v.LanguagePair))
                {
                    if (!IsDuplicateLanguagePair(languagePair))
                    {
                        SelectableLanguagePair selectableLP = new SelectableLanguagePair(languagePair);
                        selectableLP.AvailableVerticals.Add(new Vertical { DomainCode = _provider.DEFAULT_VERTICAL, DomainDescription = "Default" });
                        foreach (Vertical v in _availableVerticals)
                        {
                            if (selectableLP.From.Code == v.LanguagePair.From.Code && selectableLP.To.Code == v.LanguagePair.To.Code)
                            {
                                selectableLP.AvailableVerticals.Add(new Vertical { DomainCode = v.DomainCode, DomainDescription = v.DomainDescription });
                            }
                        }
                        if (_provider.SelectedEngines != null)
                        {
                            string selectedDomainCode;
                            if (_provider.SelectedEngines.TryGetValue(GetLanguagePairKey(languagePair), out selectedDomainCode))
                            {
                                if (string.IsNullOrEmpty(selectedDomainCode))
                                    selectedDomainCode = _provider.DEFAULT_VERTICAL;
                                selectableLP.SelectedVertical = selectableLP.AvailableVerticals.FirstOrDefault(v => v.DomainCode == selectedDomainCode);
                            }
                            else
                                selectableLP.Selected = false;
                        }
                        // Covers a stored code that is no longer offered, and also a null
                        // SelectedEngines; index 0 always exists because Default is added first.
                        if (selectableLP.SelectedVertical == null)
                            selectableLP.SelectedVertical = selectableLP.AvailableVerticals[0];
                        
                        _languagePairs.Add(selectableLP);
                    }
                }
            }
        }

        /// <summary>
        /// Produces the key used to read and write SelectedEngines. For example, From.Code "en" and
        /// To.Code "de" give "en-de".
        /// </summary>
        private string GetLanguagePairKey(LanguagePair languagePair)
        {
            return languagePair.From.Code + "-" + languagePair.To.Code;
        }

        /// <summary>
        /// Scans the rows added so far, so a pair listed again under "Q1" is skipped and its first
        /// occurrence wins.
        /// </summary>
        private bool IsDuplicateLanguagePair(LanguagePair languagePair)
        {
            return (_languagePairs.FirstOrDefault(lp => lp.From.Code == languagePair.From.Code  && lp.To.Code == languagePair.To.Code) != null);
        }

        /// <summary>
        /// Clears both provider collections and rebuilds them from the current grid state, so
        /// unchecked pairs and termbases are dropped. The engine code is read from the combo cell
        /// and matched against the row's verticals. A row is stored only when it is checked and the
        /// code matches one of them. SaveSettings runs after both collections are rebuilt.
        /// </summary>
        private void SaveSelections()
        {
            _provider.SelectedEngines.Clear();
            _provider.SelectedTermbases.Clear();

            foreach (DataGridViewRow row in gridLanguages.Rows)
            {
                var boundLanguagePair = row.DataBoundItem as SelectableLanguagePair;
                if (boundLanguagePair != null)
                {
                    var selectedEngine = row.Cells[1].Value.ToString();
                    boundLanguagePair.SelectedVertical = boundLanguagePair.AvailableVerticals.FirstOrDefault(x => x.DomainCode == selectedEngine);
                    if (boundLanguagePair.Selected && boundLanguagePair.SelectedVertical != null)
                    {
                        _provider.SelectedEngines.Add(GetLanguagePairKey(boundLanguagePair),boundLanguagePair.SelectedVertical.DomainCode);
                    }
                }
            }
            foreach (SelectableTermbase termbase in _termbases)
            {
                if (termbase.Selected)
                {
                    _provider.SelectedTermbases.Add(termbase.ID);
                }
            }
            _provider.SaveSettings();
        }

        #region PageControl

        /// <summary>
        /// Shows the dictionaries page. Disabling Next and enabling Back leaves exactly one
        /// direction available.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            groupEngines.Visible = false;
            groupDictionaries.Visible = true;
            btnNext.Enabled = false;
            btnBack.Enabled = true;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            groupEngines.Visible = true;
            groupDictionaries.Visible = false;
            btnNext.Enabled = true;
            btnBack.Enabled = false;
        }
        #endregion

        #region ButtonClicks

        /// <summary>
        /// SaveSelections reads the grid before Close, while the rows are still available.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            SaveSelections();
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        #region LinkClicks

        /// <summary>
        /// Shared by both switch-account links. Retry tells the caller that the user logged out
        /// rather than cancelled.
        /// </summary>
        private void linkSwitchAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.DialogResult = DialogResult.Retry;
            _provider.LogOut();
            this.Close();
        }

        /// <summary>
        /// Shared by both account links; the page address comes from the provider and is opened
        /// through the shell.
        /// </summary>
        private void linkAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_provider.GetRedirectUrl(_provider.ActionLanguageCloudAccountPage));
        }


        private void linkManageDictionaries_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_provider.GetRedirectUrl(_provider.ActionManageTermbasesPage));
        }

        private void linkManageEngines_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_provider.GetRedirectUrl(_provider.ActionManageVerticalsPage));
        }

        /// <summary>
        /// Passes null as the action, so the address for the logo is whatever GetRedirectUrl
        /// returns for no action.
        /// </summary>
        private void pictureBoxLogo_Click(object sender, EventArgs e)
        {
            Process.Start(_provider.GetRedirectUrl(null));
        }

        #endregion
    }
}
