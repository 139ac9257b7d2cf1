/*
 * Lists the signed-in user's Box bundle projects in a grid bound to
 * AddInComponent.BoxAddinSettings.Projects, and lets the user open, remove and refresh them,
 * change the download folder and open the users form. loadData binds the grid and starts
 * getProjects, whose continuation walks the collaborations: it accepts pending shares, adds each
 * project, downloads bundles created by others, and drops projects whose collaboration lookup
 * fails. Background work touches Projects only through BeginInvoke, so list changes happen on the
 * control's thread. The loading flag, set while a fetch runs and cleared in its finally block,
 * keeps Remove disabled in updateButtonStates until the fetch ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DnBoxExportTarget;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Box.V2.Models;
using Garletor.Lc.Connector.BoxConnectorService;
using Garletor.Lc.Connector.BoxCollaborationService;

namespace DnBoxExportTarget.BoxUI
{  
    public partial class AccountPage : UserControl
    {
        /// <summary>
        /// True from the moment getProjects starts a fetch until its continuation's finally block
        /// runs on the UI thread; while true, updateButtonStates keeps the Remove button disabled.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Raised by logoutButton_Click; the control takes no logout action itself and leaves it to
        /// subscribers.
        /// </summary>
        public event EventHandler<EventArgs> onLogout;

        /// <summary>
        /// Sets up the toolbar and a default download folder; the grid is not bound until loadData
        /// is called.
        /// </summary>
        public AccountPage()
        {
            InitializeComponent();

            // Replaces the system renderer so the toolbar is drawn without its border.
            toolStrip1.Renderer = new CustomToolStripMenuRenderer();

            // A null or empty stored folder falls back to the add-in data folder; this only
            // changes the in-memory setting, which is saved later only if the folder dialog is
            // confirmed.
            if (Properties.Settings.Default.DefaultBundleLocation == null ||
                Properties.Settings.Default.DefaultBundleLocation.Equals(string.Empty))
            {
                Properties.Settings.Default.DefaultBundleLocation = AddInComponent.AddIn.GetDataFolder();
            }
            
            // For this edition the Users and Remove buttons and the separators next to them are
            // hidden, so only refresh, open and default-location remain.
            if (AddInComponent.AppTools.GetEditionString().Equals("Translator Edition 2022"))
            {
                UsersToolstripButton.Visible = false;
                RemoveToolStripButton.Visible = false;
                toolStripSeparator3.Visible = false;
                toolStripSeparator4.Visible = false;

            }

        }

        /// <summary>
        /// Must run before the grid shows data: maps each designer column to a Project property,
        /// binds the shared Projects list, then starts the user lookup and the collaboration fetch,
        /// neither of which is awaited.
        /// </summary>
        public void loadData()
        {
            // Turning off column generation keeps only the four designer columns; each
            // DataPropertyName below links a column to one Project property.
            ProjectsGridView.AutoGenerateColumns = false;
            ProjectsGridView.Columns["BundleName"].DataPropertyName = "ProjectName";
            ProjectsGridView.Columns["ExportedTo"].DataPropertyName = "ExportedToUser";
            ProjectsGridView.Columns["Owner"].DataPropertyName = "CreatedBy";
            ProjectsGridView.Columns["Location"].DataPropertyName = "ExportedBundle";

            // The grid shows the live Projects list, so items that the fetch adds or removes show
            // up as rows.
            ProjectsGridView.DataSource = AddInComponent.BoxAddinSettings.Projects;
            showUserInformation();
            getProjects();
        }

        /// <summary>
        /// Starts the fetch without waiting; PendingCollaborationsLoaded runs as its continuation
        /// when the request completes.
        /// </summary>
        private void getProjects()
        {
            AddInComponent.BoxCollaborationService.GetCollaborations("0").
                    ContinueWith(PendingCollaborationsLoaded);

            // Set after the request starts; it stays true until the continuation's finally block
            // clears it through BeginInvoke.
            loading = true;            
        }

        /// <summary>
        /// Continuation for the collaboration fetch; reading task.Result throws if the fetch
        /// failed, and the outer catch logs that error.
        /// </summary>
        async private void PendingCollaborationsLoaded(Task<BoxCollection<BoxCollaboration>> task)
        {
            try
            {
                
                var entries = task.Result;
                
                // Entries whose item name ends with tbtrans or tbupd are skipped; every other
                // entry becomes a project or is accepted first.
                foreach (BoxCollaboration collaboration in entries.Entries)
                {
                    if (!(collaboration.Item.Name.EndsWith("tbtrans") || collaboration.Item.Name.EndsWith("tbupd")))
                    {
                        // The current user is fetched again for each entry so that the creator's
                        // login can be compared with it.
                        var currentUser = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
                        //If we created it, it is already accepted                       
                        if (collaboration.CreatedBy.Login.Equals(currentUser.Login))
                        {
                            AddProject(collaboration);                            
                        }
                        //Accept only pending collaborations
                        else if (collaboration.Status.Equals("pending"))                        
                        {
                            // Not awaited, so accepting runs alongside the rest of this loop and
                            // the cleanup below; the project appears only once the accept call
                            // returns.
                            acceptCollaboration(collaboration);
                        }

                        else
                        {
                            AddProject(collaboration);
                        }
                    }
                }

                //Clean up any projects that don't exist anymore
                var collaborationService = AddInComponent.BoxCollaborationService;

                // Iterates over a snapshot from ToList because removals are queued to the UI
                // thread while this loop is still running.
                foreach (Project project in AddInComponent.BoxAddinSettings.Projects.ToList())
                {
                    try
                    {
                        // Only the success of the lookup matters; any exception from it is taken
                        // to mean the bundle is gone, and the project is removed.
                        await collaborationService.GetCollaboration(project.ExportedBundle.BoxCollaborationId);
                    }
                    catch (Exception e)
                    {
                        //The bundle is not in our collaborations
                        this.BeginInvoke(new Action(() =>
                        {
                            AddInComponent.BoxAddinSettings.Projects.Remove(project);
                        }));
                    }
                }

            }
            catch (Exception e)
            {
                
                AddInComponent.AppTools.WriteLog(e.Message, Pass.AddIn.Core.ATLogType.Error);
                
            }
            finally
            {
                // BeginInvoke throws if the control has no window handle, for example after it has
                // been disposed; that exception is swallowed so the continuation ends quietly.
                try
                {
                    // Runs on the UI thread: clears loading, then recomputes button states so
                    // Remove can turn on again.
                    this.BeginInvoke(new Action(() =>
                    {                       
                        loading = false;
                        updateButtonStates();
                    }));
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Sets the collaboration's status to accepted and registers the returned collaboration as
        /// a project; failures are only logged.
        /// </summary>
        async private void acceptCollaboration(BoxCollaboration collaboration)
        {
            try
            {
                var result  = await AddInComponent.BoxCollaborationService.UpdateCollaboration(collaboration.Id, "accepted");
                AddProject(result);
            }
            catch (Exception e)
            {
                AddInComponent.AppTools.WriteLog(e.Message, Pass.AddIn.Core.ATLogType.Error);
            }
            
        }

        /// <summary>
        /// Adds or refreshes one project from a collaboration; Project is keyed by
        /// collaboration.Id, which later calls use to find it again.
        /// </summary>
        async private void AddProject(BoxCollaboration collaboration)
        {
            
            try
            {
                Project acceptedProject = new Project(collaboration.Id, collaboration.Item.Name);
                BoxUser currentUser = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());

                // For a known project nothing is added; its bundle is downloaded again only when
                // the local file is missing and someone else created it.
                if (AddInComponent.BoxAddinSettings.containsProject(collaboration.Id))
                {
                    var existingProject = AddInComponent.BoxAddinSettings.getProject(collaboration.Id);
                    if (!File.Exists(existingProject.ExportedBundle.LocalPath + "\\" + existingProject.ExportedBundle.Name) && !collaboration.CreatedBy.Login.Equals(currentUser.Login))
                    {
                        downLoadProject(existingProject);
                    }
                    return;
                    
                }

                // ExportedToUser is filled only when the collaborator differs from the current
                // user, so it names the person the bundle was shared with.
                if (!(collaboration.AccessibleBy as BoxUser).Login.Equals(currentUser.Login))
                {
                    acceptedProject.ExportedToUser = (collaboration.AccessibleBy as BoxUser).Login;
                }

                //Download bundle if we didn't create it
                if (!collaboration.CreatedBy.Login.Equals(currentUser.Login))
                {
                    // Bundles created by others record their creator and are saved into the
                    // current default folder, which becomes the project's LocalPath.
                    acceptedProject.CreatedBy = collaboration.CreatedBy.Login;
                    acceptedProject.ExportedBundle.LocalPath = Properties.Settings.Default.DefaultBundleLocation;

                    downLoadProject(acceptedProject);                    
                }

                // The Projects change is queued to the UI thread because the bound grid reacts to
                // it; the download above is not awaited, so it may finish after this.
                this.BeginInvoke(new Action(() =>
                {                    
                    AddInComponent.BoxAddinSettings.Projects.Add(acceptedProject);
                }));

                                
                

            }
            catch (Exception e)
            {
                AddInComponent.AppTools.WriteLog("There was an error while retrieving the item: " + collaboration.Item.Name, Pass.AddIn.Core.ATLogType.Error);                
            }   
        }

        /// <summary>
        /// Looks up the collaboration again to get the Box item id, downloads the file and writes
        /// it to LocalPath\Name, replacing any file already there; errors, including a bad name
        /// from GetBundlePath, are only logged.
        /// </summary>
        async private void downLoadProject(Project acceptedProject)
        {
            var settings = AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData();
            var contentService = AddInComponent.BoxService;
            // A new CollaborationService is built from the current account settings instead of the
            // shared AddInComponent instance.
            var collaborationService = new CollaborationService(settings);

            try
            { 
                var bundleUpdate = await collaborationService.GetCollaboration(acceptedProject.ExportedBundle.BoxCollaborationId);
                var destinationPath = GetBundlePath(acceptedProject.ExportedBundle.LocalPath, acceptedProject.ExportedBundle.Name);
                var fileStream = await contentService.Download(settings, bundleUpdate.Item.Id);
                var destinationStream = File.Create(destinationPath);
                fileStream.CopyTo(destinationStream);
                destinationStream.Flush();
                destinationStream.Close();
                fileStream.Close();

            }
            catch (Exception e)
            {
                AddInComponent.AppTools.WriteLog("Failed to download bundle: " + e.Message, Pass.AddIn.Core.ATLogType.Error);
            }
        }

        /// <summary>
        /// Joins folder and name with a backslash after rejecting names that could leave the
        /// folder; for example folder C:\Bundles with name a.zip gives C:\Bundles\a.zip, while
        /// "..", "." or a name containing an invalid character such as a backslash throws.
        /// </summary>
        private static string GetBundlePath(string folder, string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == ".." ||
                name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new InvalidOperationException("Invalid bundle file name: " + name);
            }
            return folder + "\\" + name;
        }

        /// <summary>
        /// Fills the welcome label with the resource prefix, the user's display name and "!"; if
        /// the lookup fails the label is cleared and the error is logged.
        /// </summary>
        async private void showUserInformation()
        {
            try
            {
                var user = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
                welcomeLabel.Text = BoxResources.WelcomeLabelText + user.Name + "!";
            }
            catch (Exception e)
            {
                welcomeLabel.Text = "";
                AddInComponent.AppTools.WriteLog(e.Message, Pass.AddIn.Core.ATLogType.Error);
            }
        }

        private void refreshToolButton_Click(object sender, EventArgs e)
        {
            getProjects();            
        }

        /// <summary>
        /// Opens every selected row that has both a creator and a local path; projects without a
        /// creator are skipped.
        /// </summary>
        private void OpenButton_Click(object sender, EventArgs e)
        {
            if (ProjectsGridView.SelectedRows.Count>0)
            {
                foreach (DataGridViewRow row in ProjectsGridView.SelectedRows)
                {
                    // row.Index is used as an index into Projects, so this relies on the grid rows
                    // being in the same order as the list.
                    var project = AddInComponent.BoxAddinSettings.Projects[row.Index];
                    if (project.CreatedBy != null && project.ExportedBundle.LocalPath != null)
                    {
                        AddInComponent.AppTools.OpenProject(project.ExportedBundle.LocalPath + "\\" + project.ExportedBundle.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Removes each selected project that the current user created, both from the local list
        /// and from Box; the button is disabled for the whole run so it cannot start twice.
        /// </summary>
        async private void RemoveToolStripButton_Click(object sender, EventArgs e)
        {
            RemoveToolStripButton.Enabled = false;
            var boxCollaborationService = AddInComponent.BoxCollaborationService;
            BoxUser currentUser;
            try
            {
                currentUser = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
            }
            catch (Exception exception)
            {
                AddInComponent.AppTools.WriteLog(exception.Message, Pass.AddIn.Core.ATLogType.Error);
                RemoveToolStripButton.Enabled = true;
                return;
            }
            var login = currentUser.Login;
            foreach (DataGridViewRow row in ProjectsGridView.SelectedRows)
            {
                try
                {
                    // The project is looked up by the name in the first column, which is bound to
                    // ProjectName.
                    string name = row.Cells[0].Value as string;
                    var projectToRemove = AddInComponent.BoxAddinSettings.getProjectByName(name);
                    // CreatedBy equal to NoValue marks a project the current user created;
                    // shared-in projects are left alone.
                    if (projectToRemove.CreatedBy.Equals(BoxResources.NoValue))
                    {
                        // The local entry is removed before the Box calls, so if those fail the
                        // row is already gone from the list and the error is only logged.
                        AddInComponent.BoxAddinSettings.Projects.Remove(projectToRemove);                        

                        await RemoveBundleFile(boxCollaborationService, projectToRemove);
                        await RemoveBundleUpdateFile(boxCollaborationService, projectToRemove);                                                                   
                    } 
                }
                catch (Exception exception)
                {
                    AddInComponent.AppTools.WriteLog(exception.Message, Pass.AddIn.Core.ATLogType.Error);
                }
            }
            RemoveToolStripButton.Enabled = true;
            
        }

        /// <summary>
        /// Runs only when the project has an update collaboration id: fetches that collaboration to
        /// get its item id, removes the share, then deletes the file.
        /// </summary>
        private static async Task RemoveBundleUpdateFile(CollaborationService boxCollaborationService, Project projectToRemove)
        {
            if (!string.IsNullOrEmpty(projectToRemove.Update.BoxCollaborationId))
            {
                var updateCollaboration = await boxCollaborationService.GetCollaboration(projectToRemove.Update.BoxCollaborationId);
                await boxCollaborationService.RemoveCollaboration(updateCollaboration.Id);

                await AddInComponent.BoxService.DeleteFile(updateCollaboration.Item.Id, AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
            }
        }

        /// <summary>
        /// Same three steps for the main bundle; the collaboration has to be fetched first because
        /// the file id comes from its Item.
        /// </summary>
        private static async Task RemoveBundleFile(CollaborationService boxCollaborationService, Project projectToRemove)
        {
            var collaboration = await boxCollaborationService.GetCollaboration(projectToRemove.ExportedBundle.BoxCollaborationId);
            await boxCollaborationService.RemoveCollaboration(collaboration.Id);

            await AddInComponent.BoxService.DeleteFile(collaboration.Item.Id, AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
        }

        /// <summary>
        /// Lets the user choose the download folder, starting at the current one; Cancel leaves the
        /// setting unchanged and OK saves it at once.
        /// </summary>
        private void DefaultLocationToolstripButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fileDialog = new FolderBrowserDialog();

            fileDialog.SelectedPath = Properties.Settings.Default.DefaultBundleLocation;
            
            var dialogResult = fileDialog.ShowDialog();

            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            Properties.Settings.Default.DefaultBundleLocation = fileDialog.SelectedPath;
            Properties.Settings.Default.Save();

        }

        private void UsersToolstripButton_Click(object sender, EventArgs e)
        {
            UsersForm form = new UsersForm();

            form.ShowDialog();
        }

        /// <summary>
        /// Recomputes the toolbar state whenever the grid selection changes.
        /// </summary>
        async private void ProjectsGridView_SelectionChanged(object sender, EventArgs e)
        {
            await updateButtonStates();
        }

        /// <summary>
        /// Decides whether Open and Remove are enabled from the selected rows; any exception,
        /// including a failed user lookup, is swallowed and the buttons keep their previous state.
        /// </summary>
        async private Task updateButtonStates()
        {
            try
            {
                var currentUser = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
                var login = currentUser.Login;
                // With nothing selected both buttons are disabled regardless of loading.
                if (ProjectsGridView.SelectedRows.Count == 0)
                {
                    OpenButton.Enabled = false;
                    RemoveToolStripButton.Enabled = false;
                    return;
                }

                var existingBundles = 0;

                var createdByMe = 0;

                // Example: two selected rows, one with a LocalPath and neither with CreatedBy
                // equal to NoValue, give existingBundles 1 and createdByMe 0, so Open is enabled
                // and Remove is disabled.
                foreach (DataGridViewRow row in ProjectsGridView.SelectedRows)
                {
                    if (AddInComponent.BoxAddinSettings.Projects[row.Index].ExportedBundle.LocalPath != null)
                    {
                        existingBundles++;
                    }

                    if (AddInComponent.BoxAddinSettings.Projects[row.Index].CreatedBy.Equals(BoxResources.NoValue))
                    {
                        createdByMe++;
                    }

                }

                if (existingBundles > 0)
                {
                    OpenButton.Enabled = true;
                }
                else
                {
                    OpenButton.Enabled = false;
                }

                // Remove stays off during a fetch even when the selection contains the user's own
                // projects.
                if (createdByMe > 0 && !loading)
                {
                    RemoveToolStripButton.Enabled = true;
                }
                else
                {
                    RemoveToolStripButton.Enabled = false;
                }
            }
            catch (Exception e)
            {
            }
            
        }

        /// <summary>
        /// Opens the double-clicked row's bundle unless its LocalPath equals NoValue; a header
        /// double-click gives RowIndex -1, and every exception here is swallowed.
        /// </summary>
        private void ProjectsGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var project = AddInComponent.BoxAddinSettings.Projects[e.RowIndex];
                if (!project.ExportedBundle.LocalPath.Equals(BoxResources.NoValue))
                {
                    AddInComponent.AppTools.OpenProject(project.ExportedBundle.LocalPath + "\\" + project.ExportedBundle.Name);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Forwards the click to onLogout subscribers if there are any.
        /// </summary>
        private void logoutButton_Click(object sender, EventArgs e)
        {
            if (onLogout != null)
            {
                onLogout(this, e);
            }
        }
    }

    /// <summary>
    /// Toolbar renderer that keeps the system look but paints no border, because
    /// OnRenderToolStripBorder is left empty.
    /// </summary>
    public class CustomToolStripMenuRenderer : ToolStripSystemRenderer
    {
        public CustomToolStripMenuRenderer()
        { }
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            //Do not draw the ToolStrip border
        }
    }
}
