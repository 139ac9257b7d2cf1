/*
 * Publishes exported source files as a new cloud project from a dialog whose lists are filled step
 * by step from the API. Loading the form fills the file list and calls LoadAccounts. That selects
 * an account and fetches its locations, and choosing a location fetches templates, then file
 * types, translation engines, pricing models and workflows. Each result is tagged with the
 * location it was requested for and is dropped if the user has since moved on. Picking a template
 * preselects the matching items in the other four lists, and Publish builds an LCProjectCreate
 * from all choices before handing it to CreateProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudAccess;
using DnCloudExportTool.Api;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing;

namespace DnCloudExportTool.UI
{
    public partial class PublishToLanguageCloudForm : Form
    {
        /// <summary>
        /// Gives access to accounts, locations, resources, project creation and the last error
        /// text; SwitchAccount changes what its later calls return.
        /// </summary>
        LanguageCloudMain LanguageCloud;
        List<ExportedSourceFile> Files;
        SimpleProgress Progress;
        /// <summary>
        /// Location the form currently wants data for; each loader copies it before awaiting so
        /// SetDataSource can tell whether its result is still wanted.
        /// </summary>
        LCLocation CurrentLocation;
        /// <summary>
        /// Cached lists kept so the Select* methods can find the template's items again whenever
        /// the template selection changes; ResetLocation sets them to null.
        /// </summary>
        List<LCFileProcessingConfiguration> FileTypes;
        List<LCTranslationEngine> TranslationEngines;
        List<LCPricingModel> PricingModels;
        List<LCWorkflow> Workflows;
        /// <summary>
        /// Set only when publishing succeeds, just before the dialog closes with DialogResult.OK.
        /// </summary>
        public LCProject ExportedProject;
        object DataLock = new object();
        /// <summary>
        /// Starts true so cbAccount events raised while LoadAccounts binds the list are ignored; it
        /// becomes false only after the first account is fully selected.
        /// </summary>
        bool WaitForInitialAccount = true;

        public PublishToLanguageCloudForm(LanguageCloudMain languageCloud, List<ExportedSourceFile> files)
        {
            Files = files;
            LanguageCloud = languageCloud;
            InitializeComponent();

            // The tick callback drives progressBar while CreateProject reports through this
            // object; FormClosing also asks it whether work is still running.
            Progress = new SimpleProgress(Progress_Tick);
        }

        private async void PublishToLanguageCloudForm_Load(object sender, EventArgs e)
        {
            progressBar.Visible = false;
            // Publish stays disabled while the file list is being bound, then is enabled again
            // below.
            publishButton.Enabled = false;

            // The due date defaults to one week from now, and the separate time picker defaults to
            // the current time.
            DueDateDatePicker.Value = DateTime.Now.AddDays(7);
            dueDateTimePicker.Value = DateTime.Now;
            fileList.DataSource = Files;
            fileList.DisplayMember = "DisplayName";
            // Clears the selection that binding the data source would otherwise leave on the first
            // file.
            fileList.SelectedIndex = -1;
            publishButton.Enabled = true;
            fileList.DrawItem += FileList_DrawItem;

            await LoadAccounts();
        }

        private void FileList_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }
            // Owner drawing: a flag for the item's target language, then its DisplayName to the
            // right of it.
            Color color = e.ForeColor;
            Rectangle rect = e.Bounds;
            // Index is -1 when the list has no items; only the background and focus are drawn
            // then.
            if (e.Index == -1)
            {
                return;
            }
            var item = fileList.Items[e.Index] as ExportedSourceFile;
            // The flag is drawn through a raw device context, which must be released before the
            // Graphics object is used again for the text.
            IntPtr hdc = e.Graphics.GetHdc();
            LCProjectTemplate.DrawFlag(item.TrgLang, hdc, rect, 1);
            e.Graphics.ReleaseHdc(hdc);
            const int xpos = 18;
            // Moves the text 18 pixels right so it starts after the flag; for bounds at x=0 and
            // 200 wide the text gets x=18 and 182 wide.
            rect = new Rectangle(rect.Left + xpos, rect.Top, rect.Width - xpos, rect.Height);
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                e.Graphics.DrawString(item.DisplayName, e.Font, brush, rect);
            }
        }

        private async Task LoadAccounts()
        {
            // A null list has already reported the error through CheckResult; an empty one just
            // leaves the form without accounts.
            var items = CheckResult(await LanguageCloud.GetAccounts());
            if (IsNullOrEmpty(items))
            {
                return;
            }
            var currentAccount = LanguageCloud.GetCurrentAccount();
            var currentAccountId = currentAccount.LCAccountId;
            // Preselects the account that LanguageCloud reports as current, or the first one if
            // that id is not in the list.
            var sel = items.Find(item => item.id.Equals(currentAccountId));
            if (sel == null)
            {
                sel = items[0];
            }
            // Binding DataSource and setting SelectedItem can raise SelectedValueChanged; the flag
            // keeps the handler from starting a second SelectAccount next to the explicit call
            // below.
            WaitForInitialAccount = true;
            cbAccount.DisplayMember = "DisplayName";
            cbAccount.DataSource = items;
            cbAccount.SelectedItem = sel;
            await SelectAccount(sel);
            WaitForInitialAccount = false;
        }

        private async void cbAccount_SelectedValueChanged(object sender, EventArgs e)
        {
            if (WaitForInitialAccount)
            {
                return;
            }
            LCAccount acc = cbAccount.SelectedItem as LCAccount;
            await SelectAccount(acc);
        }

        /// <summary>
        /// Disabling cbLocation stops a location change while the account switch and location fetch
        /// are in progress. The dependent lists are cleared first so no data from the old account
        /// remains. Binding the new locations changes the selection, which runs
        /// cbLocation_SelectedValueChanged and loads everything for that location.
        /// </summary>
        async Task SelectAccount(LCAccount account)
        {
            cbLocation.Enabled = false;
            ResetLocation();
            this.LanguageCloud.SwitchAccount(account);
            cbLocation.DataSource = this.CheckResult(await LanguageCloud.GetLocations());
            cbLocation.Enabled = true;
        }

        /// <summary>
        /// Empties the five dependent combos and their caches under DataLock, so no stale item from
        /// a previous location can be selected or published.
        /// </summary>
        void ResetLocation()
        {
            lock (DataLock)
            {
                cbTemplate.DataSource = null;
                cbFileType.DataSource = null;
                cbTranslationEngine.DataSource = null;
                cbPricingModel.DataSource = null;
                cbWorkflow.DataSource = null;
                FileTypes = null;
                TranslationEngines = null;
                PricingModels = null;
                Workflows = null;
            }
        }

        LCLocation GetLocation()
        {
            LCLocation location;
            lock (DataLock)
            {
                location = cbLocation.SelectedItem as LCLocation;
            }
            return location;
        }

        /// <summary>
        /// Templates load first and gate the rest because SelectFileType and the other Select*
        /// methods read the selected template to choose their items. If templates fail or arrive
        /// for a location that is no longer current, the other lists stay empty.
        /// </summary>
        private async void cbLocation_SelectedValueChanged(object sender, EventArgs e)
        {
            ClearError();
            CurrentLocation = GetLocation();
            ResetLocation();
            ShowPricingModelsNotAvailable(false);
            if (await LoadTemplates())
            {
                await LoadFileProcessingConfigurations();
                await LoadTranslationEngines();
                await LoadPricingModels();
                await LoadWorkflows();
            }
        }

        /// <summary>
        /// Adds a "create new" command to the end of a dropdown, with a separator only if real
        /// items exist; 3 templates give 3 items, a separator and the command, so 5 entries, while
        /// an empty list gives just the command.
        /// </summary>
        void AppendAddOption(List<object> list, string url, string text)
        {
            if (list.Count > 0)
            {
                list.Add(new CustomComboSeparator());
            }
            list.Add(new CustomComboCommand(url, text));
        }

        /// <summary>
        /// Rejects data fetched for an earlier location: if the user switches from A to B while A's
        /// templates are loading, CurrentLocation is B when A's list arrives, so A's list is
        /// discarded and false is returned.
        /// </summary>
        bool SetDataSource(ComboBox combo, Object data, LCLocation location)
        {
            if (!CurrentLocation.id.Equals(location.id))
            {
                return false;
            }
            lock (DataLock)
            {
                combo.DataSource = data;
                combo.DisplayMember = "name";
            }
            return true;
        }

        /// <summary>
        /// A null result leaves the combo as ResetLocation left it and returns false. When an
        /// account is selected, its UI base URL plus createURL becomes the target of the appended
        /// command, and the dropdown height is sized to the final count, command included.
        /// </summary>
        bool SetDataSource<T>(CustomComboBox combo, List<T> data, LCLocation location, string createURL, string createText)
        {
            if (data == null)
            {
                return false;
            }
            List<object> list = data.Cast<object>().ToList();
            var acc = cbAccount.SelectedItem as LCAccount;
            if (acc != null)
            {
                var url = acc.languageCloudUIBaseUrl + createURL;
                this.AppendAddOption(list, url, createText);
                combo.FixDropDownHeight(list.Count);
            }
            return SetDataSource(combo, list, location);
        }


        async Task<bool> LoadTemplates()
        {
            var location = CurrentLocation;
            var items = CheckResult(await LanguageCloud.GetTemplates(location));
            if (items == null)
            {
                return false;
            }
            if (!SetDataSource(cbTemplate, items, location, "/resources/project-templates/new", Resources.NewTemplate))
            {
                return false;
            }
            return true;
        }

        async Task<bool> LoadFileProcessingConfigurations()
        {
            var location = CurrentLocation;
            var items = CheckResult(await LanguageCloud.GetFileProcessingConfigurations(location));
            if (!SetDataSource(cbFileType, items, location, "/resources/file-type-settings/new", Resources.NewFileProcessingConfiguration))
            {
                return false;
            }
            FileTypes = items;
            SelectFileType();
            return true;
        }

        async Task<bool> LoadTranslationEngines()
        {
            var location = CurrentLocation;
            List<LCTranslationEngine> items = CheckResult(await LanguageCloud.GetTranslationEngines(location));
            if (!SetDataSource(cbTranslationEngine, items, location, "/resources/translation-engines/new", Resources.NewTranslationEngine))
            {
                return false;
            }
            TranslationEngines = items;
            SelectTranslationEngine();
            return true;
        }

        async Task<bool> LoadPricingModels()
        {
            ShowPricingModelsNotAvailable(false);
            var location = CurrentLocation;
            // A null result here is shown as "pricing models not available" on the reload button
            // instead of an error message, and the combo is disabled.
            var items = await LanguageCloud.GetPricingModels(location);
            if (items == null)
            {
                ShowPricingModelsNotAvailable(true);
                return false;
            }
            var data = CheckResult(items);
            if (!SetDataSource(cbPricingModel, data, location, "/resources/pricing/new", Resources.NewPricingModel))
            {
                return false;
            }
            PricingModels = data;
            SelectPricingModel();
            return true;
        }

        /// <summary>
        /// With err true the reload button shows an orange "!" and its tooltip is turned on; with
        /// false the refresh icon, empty text and form background come back and the tooltip is
        /// turned off.
        /// </summary>
        void ShowPricingModelsNotAvailable(bool err)
        {
            cbPricingModel.Enabled = !err;
            if (err)
            {
                btReloadPricingModel.Text = "!";
                btReloadPricingModel.BackColor = Color.Orange;
                btReloadPricingModel.Image = null;
            }
            else
            {
                btReloadPricingModel.Image = Resources.refresh;
                btReloadPricingModel.Text = "";
                btReloadPricingModel.BackColor = this.BackColor;
            }
            toolTipNoPricingModel.Active = err;
        }

        async Task<bool> LoadWorkflows()
        {
            var location = CurrentLocation;
            var items = CheckResult(await LanguageCloud.GetWorkflows(location));
            if (items == null)
            {
                return false;
            }
            if (!SetDataSource(cbWorkflow, items, location, "/resources/workflows/new", Resources.NewWorkflow))
            {
                return false;
            }
            Workflows = items;
            SelectWorkflow();
            return true;
        }

        void SelectFileType()
        {
            var template = GetTemplate();
            // The template's fileProcessingConfiguration id is looked up in the cached list; with
            // no template, no cache or no match the combo selection is set to null.
            var fileTypeId = template?.fileProcessingConfiguration?.id;
            var cfg = FileTypes?.Find(item => item.id.Equals(fileTypeId));
            cbFileType.SelectedItem = cfg;
        }

        void SelectTranslationEngine()
        {
            var template = GetTemplate();
            var transId = template?.translationEngine?.id;
            var tr = TranslationEngines?.Find(item => item.id.Equals(transId));
            cbTranslationEngine.SelectedItem = tr;
        }

        void SelectPricingModel()
        {
            var template = GetTemplate();
            var pricingId = template?.pricingModel?.id;
            var pm = PricingModels?.Find(item => item.id.Equals(pricingId));
            cbPricingModel.SelectedItem = pm;
        }

        void SelectWorkflow()
        {
            var template = GetTemplate();
            var workflowId = template?.workflow?.id;
            var pm = Workflows?.Find(item => item.id.Equals(workflowId));
            cbWorkflow.SelectedItem = pm;
        }

        private LCProjectTemplate GetTemplate()
        {
            return cbTemplate.SelectedItem as LCProjectTemplate;
        }

        private void cbTemplate_SelectedValueChanged(object sender, EventArgs e)
        {
            SelectFileType();
            SelectTranslationEngine();
            SelectPricingModel();
            SelectWorkflow();
        }

        /// <summary>
        /// Only the project name and the template are required; the other four combos may be left
        /// empty.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(tbName.Text))
            {
                MessageBox.Show(Resources.ErrorEmptyProjectName, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (GetTemplate() == null)
            {
                MessageBox.Show(Resources.ErrorFillInFields, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private async void publishButton_Click(object sender, EventArgs e)
        {
            ClearError();
            if (!IsValid())
            {
                return;
            }
            // dueBy takes the day from DueDateDatePicker and the hour and minute from
            // dueDateTimePicker with seconds set to 0, so a time picker showing 14:37:52 gives
            // 14:37:00 on the chosen day.
            var info = new LCProjectCreate()
            {
                name = tbName.Text,
                description = tbDescription.Text,
                dueBy = new DateTime(DueDateDatePicker.Value.Year, DueDateDatePicker.Value.Month, DueDateDatePicker.Value.Day, dueDateTimePicker.Value.Hour, dueDateTimePicker.Value.Minute, 0),
                projectTemplate = new LCSimpleProjectTemplate(cbTemplate.SelectedItem as LCProjectTemplate),
                languageDirections = ExportHelper.GetLanguageDirections(Files),
                location = (cbLocation.SelectedItem as LCLocation)?.id,
                fileProcessingConfiguration = CreateResource(cbFileType),
                translationEngine = CreateResource(cbTranslationEngine),
                pricingModel = CreateResource(cbPricingModel),
                workflow = CreateResource(cbWorkflow),
                referenceFiles = referenceList.Items.Cast<string>().ToList(),
                startProject = ckStartProject.Checked
            };
            // Cancel and Publish are disabled during the upload, and FormClosing also refuses to
            // close until Progress reports done.
            cancelButton.Enabled = false;
            publishButton.Enabled = false;
            progressBar.Visible = true;
            ExportedProject = await LanguageCloud.CreateProject(info, Files, Progress);
            Progress.Stop();
            if (ExportedProject != null)
            {
                this.LanguageCloud.SaveConfig();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // On failure the buttons come back and the progress bar is hidden so the user can
                // change the input and publish again.
                ShowLastError();
                cancelButton.Enabled = true;
                publishButton.Enabled = true;
                progressBar.Visible = false;
            }
        }

        LCSimpleCreateResource CreateResource(ComboBox combo)
        {
            // A separator, a "create new" command or no selection gives a null id, which is passed
            // on to LCProjectCreate.CreateResource as it is.
            string id = (combo.SelectedItem as LCSimpleIdentifier)?.id;
            return LCProjectCreate.CreateResource(id);
        }

        private void Progress_Tick(object sender, EventArgs eArgs)
        {
            int percent = Progress.GetPercent();
            progressBar.Value = percent;
        }

        private void PublishToLanguageCloudForm_FormClosing(object sender, FormClosingEventArgs eArgs)
        {
            // Blocks closing, including through the title bar, while Progress is not done.
            if (!Progress.IsDone()) eArgs.Cancel = true;
        }

        /// <summary>
        /// Passes the result through unchanged and shows LanguageCloud's last error when it is
        /// null, so callers still handle null themselves.
        /// </summary>
        T CheckResult<T>(T result)
        {
            if (result == null)
            {
                ShowLastError();
            }
            return result;
        }

        bool IsNullOrEmpty<T>(List<T> item)
        {
            return item == null || item.Count == 0;
        }

        private void btAddReference_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            referenceList.Items.Add(dialog.FileName);
        }

        private void btDelReference_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so the click does nothing.
            int index = referenceList.SelectedIndex;
            if (index == -1)
            {
                return;
            }
            referenceList.Items.RemoveAt(index);
        }

        private void referenceList_SelectedValueChanged(object sender, EventArgs e)
        {
            btDelReference.Enabled = referenceList.SelectedIndex != -1;
        }

        private void btOpenAccount_Click(object sender, EventArgs e)
        {
            LCAccount acc = cbAccount.SelectedItem as LCAccount;
            if (acc != null)
            {
                System.Diagnostics.Process.Start(acc.GetURL());
            }
        }

        private async void btReloadTemplates_Click(object sender, EventArgs e)
        {
            await LoadTemplates();
        }

        private async void btReloadFileTypes_Click(object sender, EventArgs e)
        {
            await LoadFileProcessingConfigurations();
        }

        private async void btReloadTranslationEngines_Click(object sender, EventArgs e)
        {
            await LoadTranslationEngines();
        }

        private async void btReloadPricingModel_Click(object sender, EventArgs e)
        {
            await LoadPricingModels();
        }

        private async void btReloadWorkflows_Click(object sender, EventArgs e)
        {
            await LoadWorkflows();
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            AddInComponent.AppTools._InternalMessage("ShowHelp", 0, "CloudExportTool");
        }

        void ShowLastError()
        {
            // With an empty message the label is left as it was, so it stays hidden after
            // ClearError.
            string message = LanguageCloud.GetLastError();
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            errorLabel.Text = message;
            errorLabel.Visible = true;
        }

        void ClearError()
        {
            errorLabel.Visible = false;
        }
    }
}
