/*
 * Holds one Box account, its user list and its exported projects, persisted as JSON with
 * DataContractJsonSerializer to the file given to the path constructor. loadSettings copies the
 * stored values into this instance and saveSettings writes it back; both return null on success
 * and the exception message on failure. The lookup methods scan Projects in list order and return
 * the first match. createBoxSettingsFromAccountData turns the account held by the add-in's shared
 * settings object into the key/value dictionary that the Box service calls take.
 */
using DnGroupShareExportTool;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Windows.Forms;

namespace DnBoxExportTarget
{
    [Serializable()]
    public class Settings
    {
        /// <summary>
        /// Null when the object is built with the parameterless constructor; in that case the
        /// FileStream constructor throws, and loading and saving return its message.
        /// </summary>
        string settingsPath = null;
        /// <summary>
        /// Leaves Users and Projects null; the lookups below need Projects to be set.
        /// </summary>
        public Settings() 
        {
          
            this.BoxAccount = new Account();
        }

        public Settings(string path)
        {
            this.settingsPath = path;
            this.BoxAccount = new Account();
            this.Projects = new SortableBindingList<Project>();
        }

        public Account BoxAccount { get; set; }
        public SortableBindingList<User> Users { get; set; }
        public SortableBindingList<Project> Projects { get; set; }

        /// <summary>
        /// FileMode.Create truncates any existing file, so the whole object graph is rewritten each
        /// time.
        /// </summary>
        public string saveSettings()
        {
            string error = null;
            DataContractJsonSerializer settingsSerializer = new DataContractJsonSerializer(typeof(Settings));
            try
            {
                FileStream fileStream = new FileStream(this.settingsPath, FileMode.Create);
                settingsSerializer.WriteObject(fileStream, this);
                fileStream.Flush();
                fileStream.Close();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return error;
        }

        public string loadSettings()
        {
            string error = null;
            DataContractJsonSerializer settingsSerializer = new DataContractJsonSerializer(typeof(Settings));
            try
            {
                // OpenOrCreate creates an empty file when none exists; reading that empty stream
                // fails, and the catch branch supplies defaults.
                using (FileStream fileStream = new FileStream(this.settingsPath, FileMode.OpenOrCreate))
                {
                    Settings settings = settingsSerializer.ReadObject(fileStream) as Settings;
                    // Only BoxAccount is replaced with a new instance when the stored one is
                    // absent; Users and Projects take whatever the file holds, null included.
                    this.BoxAccount = settings.BoxAccount;
                    this.Users = settings.Users;
                    this.Projects = settings.Projects;
                    if (this.BoxAccount == null)
                    {
                        this.BoxAccount = new Account();
                    }
                    fileStream.Close();
                }
            }
            catch (Exception e)
            {
                // Defaults fill only the members that are still null, so values already copied
                // from the file are kept.
                error = e.Message;
                if (this.BoxAccount == null)
                {
                    this.BoxAccount = new Account();
                }
                if (this.Users == null)
                {
                    this.Users = new SortableBindingList<User>();
                }
                if (this.Projects == null)
                {
                    this.Projects = new SortableBindingList<Project>();
                }
            }
            return error;
        }

        /// <summary>
        /// Assumes Projects is set; returns the first project whose bundle id matches, or null.
        /// </summary>
        public Project getProject(int bundleId)
        {
            if (this.Projects.Count > 0)
            {
                foreach (Project project in this.Projects)
                {
                    if (bundleId == project.ExportedBundle.Id)
                    {
                        return project;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// bundleCollaborationId must be non-null, because Equals is called on it.
        /// </summary>
        public Project getProject(string bundleCollaborationId)
        {
            if (this.Projects.Count > 0)
            {
                foreach (Project project in this.Projects)
                {
                    if (bundleCollaborationId.Equals(project.ExportedBundle.BoxCollaborationId))
                    {
                        return project;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the file name from each project's bundle type: "Alpha" becomes "Alpha.tbulic22"
        /// for LIC and "Alpha.tbu" for Normal. Any other type compares against an empty string.
        /// </summary>
        public Project getProjectByName(string projectName)
        {
            foreach (Project project in this.Projects)
            {

                string fileName = "";
                if (project.ExportedBundle.Type == Bundle.BundleType.LIC)
                {
                    fileName = projectName + ".tbulic22";
                }
                else if (project.ExportedBundle.Type == Bundle.BundleType.Normal)
                {
                    fileName = projectName + ".tbu";
                }

                if (project.ExportedBundle.Name.Equals(fileName))
                {
                    return project;
                }
            }
            return null;
        }

        /// <summary>
        /// Matching is by name before the first dot: "C:\x\Proj.tbtrans" gives "Proj", which
        /// matches "Proj.tbu" but not "Project2.tbu". The first project in list order wins.
        /// </summary>
        public Project getProjectForTranslationBundle(string transBundlePath)
        {
            string projectName = transBundlePath.Split('\\').Last().Split('.').First();
            foreach (Project project in Projects)
            {
                if (project.ExportedBundle.Name.Split('.').First().Equals(projectName))
                {
                    return project;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses == on strings, so a null id matches a project whose bundle has no collaboration id.
        /// </summary>
        public Boolean containsProject(string collaborationId)
        {
            foreach (Project project in this.Projects)
            {
                if(project.ExportedBundle.BoxCollaborationId == collaborationId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the account from AddInComponent.BoxAddinSettings rather than from this instance;
        /// the keys match those LoginForm builds for the Box service.
        /// </summary>
        public IDictionary<string, string> createBoxSettingsFromAccountData()
        {

            Dictionary<string, string> settings = new Dictionary<string, string>();

            try
            {
                settings.Add("access_token", AddInComponent.BoxAddinSettings.BoxAccount.AuthToken);
                settings.Add("refresh_token", AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken);
                settings.Add("client_id", AddInComponent.BoxAddinSettings.BoxAccount.ClientId);
                settings.Add("client_secret", AddInComponent.BoxAddinSettings.BoxAccount.ClientSecret);
                settings.Add("redirect_uri", AddInComponent.BoxAddinSettings.BoxAccount.RedirectUri);
                settings.Add("expiry_date", AddInComponent.BoxAddinSettings.BoxAccount.ExpiryDate);
                settings.Add("expires_in", AddInComponent.BoxAddinSettings.BoxAccount.Expires);
                settings.Add("token_type", AddInComponent.BoxAddinSettings.BoxAccount.TokenType);

            }
            catch (Exception)
            {
            }


            // If the shared settings or account is missing, the first Add throws and the
            // dictionary comes back empty; null token values are added as they are.
            return settings;
        }





    }
}
