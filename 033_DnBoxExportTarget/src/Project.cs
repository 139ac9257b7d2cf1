/*
 * Records one exported bundle and the names of the translation and update files that go with it on
 * Box. Each constructor creates the bundle, translation and update objects, then derives the
 * .tbtrans and .tbupd names from the text before the first dot in the bundle name, so that name
 * must be set before those helpers run. Instances are serializable and kept in the Settings
 * project list, where Synchronizer later fills in local paths and a mode.
 */
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using System;
using System.Linq;
using System.Windows.Forms;
using Pass.AddIn.Core;


namespace DnBoxExportTarget
{
    [Serializable()]
    public class Project
    {
        private string projectName; 

        /// <summary>
        /// Read-only; falls back to BoxResources.NoValue when no name was derived, as with the
        /// id-only constructor.
        /// </summary>
        public string ProjectName
        {
            get { return this.projectName != null ? this.projectName : BoxResources.NoValue;  }
        }
        
		 
		 
		 
		public Bundle ExportedBundle { get; set; }
		 
		 
		 
		public BundleUpdate Update { get; set; }
		 
		 
		 
		public TranslationBundle TransBundle { get; set; }
		 
        private string exportedToUser;
        /// <summary>
        /// Returns BoxResources.NoValue instead of null, so callers always get text; CreatedBy
        /// below follows the same rule.
        /// </summary>
        public string ExportedToUser
        {
            get { return this.exportedToUser != null ? this.exportedToUser : BoxResources.NoValue; }
            set { this.exportedToUser = value; }
        }

        private string createdBy;

        public string CreatedBy
        {
            get { return this.createdBy != null ? this.createdBy : BoxResources.NoValue; }
            set { this.createdBy = value; }
        }

        public string ExportInfo { get; set; }

        public int LangID { get; set; }

        public string SplitID { get; set; }

        public string BoxFileId { get; set; }
		 
		 
		 
		/// <summary>
		/// Set by Synchronizer for each file and used there to choose the download or upload
		/// action.
		/// </summary>
		public SyncBundleMode Mode { get; set; }
		
		
        /// <summary>
        /// For example, the path "C:\Exports\Alpha.tbu" gives Name "Alpha.tbu", ProjectName
        /// "Alpha", translation "Alpha.tbtrans" and update "Alpha.tbupd". LocalPath and Name must
        /// be assigned before the helpers run, since they read them.
        /// </summary>
        public Project(int bundleId, string bundlePath)
        {
            if (ExportedBundle == null)
            {
                ExportedBundle = new Bundle();
            }
            ExportedBundle.Id = bundleId;
            this.ExportedBundle.LocalPath = bundlePath;
            this.ExportedBundle.Name = this.getBundleNameFromPath();
            // A file name without a dot is kept whole as the project name, while the derived file
            // names below become empty.
            projectName = ExportedBundle.Name.Split('.').First();            

            if (TransBundle == null)
            {
                TransBundle = new TranslationBundle();
            }
            this.TransBundle.Name = this.getTranslationName();

            if (Update == null)
            {
                Update = new BundleUpdate();
            }
            this.Update.Name = this.getUpdateFileName();

        }

        /// <summary>
        /// Returns an empty string when the bundle name is null or has no dot; "Alpha.v2.tbu" gives
        /// "Alpha.tbupd" because only the part before the first dot is kept.
        /// </summary>
        private string getUpdateFileName()
        {
            if (this.ExportedBundle.Name != null && this.ExportedBundle.Name.Contains('.'))
            {
                return this.ExportedBundle.Name.Split('.').First() + ".tbupd";
            }
            return string.Empty;
        }

        /// <summary>
        /// Same rule as the update name, with the .tbtrans extension.
        /// </summary>
        private string getTranslationName()
        {
            if (this.ExportedBundle.Name != null && this.ExportedBundle.Name.Contains('.'))
            {
                return this.ExportedBundle.Name.Split('.').First() + ".tbtrans";
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the text after the last backslash; a path with no backslash comes back whole, and
        /// forward slashes are not treated as separators.
        /// </summary>
        private string getBundleNameFromPath()
        {
            string bundleName = string.Empty;
            string[] pathParts = this.ExportedBundle.LocalPath.Split('\\');
            if (pathParts.Count() > 0)
            {
                bundleName = pathParts[pathParts.Count() - 1];
            }

            return bundleName;
        }

        /// <summary>
        /// Bundle name and local path stay as Bundle sets them, so ProjectName reads NoValue, and
        /// the derived names stay empty unless that name already contains a dot.
        /// </summary>
        public Project(int bundleId)
        {
            if (ExportedBundle == null)
            {
                ExportedBundle = new Bundle();
            }
            ExportedBundle.Id = bundleId;
            
            if (TransBundle == null)
            {
                TransBundle = new TranslationBundle();
            }
            this.TransBundle.Name = this.getTranslationName();

            if (Update == null)
            {
                Update = new BundleUpdate();
            }
            this.Update.Name = this.getUpdateFileName();

        }

        /// <summary>
        /// For a bundle known from Box: fileName must be non-null, and its part before the first
        /// dot becomes the project name.
        /// </summary>
        public Project(string collaborationId, string fileName)
        {
            projectName = fileName.Split('.').First();

            ExportedBundle = new Bundle();
            ExportedBundle.BoxCollaborationId = collaborationId;
            ExportedBundle.Name = fileName;            

            if (TransBundle == null)
            {
                TransBundle = new TranslationBundle();
            }
            this.TransBundle.Name = this.getTranslationName();

            if (Update == null)
            {
                Update = new BundleUpdate();
            }
            this.Update.Name = this.getUpdateFileName();

        }

    }
}
