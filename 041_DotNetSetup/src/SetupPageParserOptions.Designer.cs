namespace DotNetSetup
{
    partial class SetupPageParserOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupPageParserOptions));
            this.chkBitmaps = new System.Windows.Forms.CheckBox();
            this.chkIconsCursors = new System.Windows.Forms.CheckBox();
            this.chkWriteChanged = new System.Windows.Forms.CheckBox();
            this.chkEmbed = new System.Windows.Forms.CheckBox();
            this.chkBinaries = new System.Windows.Forms.CheckBox();
            this.chkCacheAssemblies = new System.Windows.Forms.CheckBox();
            this.chkAutoSize = new System.Windows.Forms.CheckBox();
            this.chkHideResource = new System.Windows.Forms.CheckBox();
            this.chkProcessFailedForms = new System.Windows.Forms.CheckBox();
            this.chkResourcesAssemblyHandledAsMain = new System.Windows.Forms.CheckBox();
            this.chkWriteResxComments = new System.Windows.Forms.CheckBox();
            this.chkDisableMissingUidWarn = new System.Windows.Forms.CheckBox();
            this.chkExcludeHiddenBAML = new System.Windows.Forms.CheckBox();
            this.chkExtractBAMLHyperlinks = new System.Windows.Forms.CheckBox();
            this.chkDoSegmentation = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkBitmaps
            // 
            resources.ApplyResources(this.chkBitmaps, "chkBitmaps");
            this.chkBitmaps.Name = "chkBitmaps";
            this.chkBitmaps.UseVisualStyleBackColor = true;
            // 
            // chkIconsCursors
            // 
            resources.ApplyResources(this.chkIconsCursors, "chkIconsCursors");
            this.chkIconsCursors.Name = "chkIconsCursors";
            this.chkIconsCursors.UseVisualStyleBackColor = true;
            // 
            // chkWriteChanged
            // 
            resources.ApplyResources(this.chkWriteChanged, "chkWriteChanged");
            this.chkWriteChanged.Name = "chkWriteChanged";
            this.chkWriteChanged.UseVisualStyleBackColor = true;
            // 
            // chkEmbed
            // 
            resources.ApplyResources(this.chkEmbed, "chkEmbed");
            this.chkEmbed.Name = "chkEmbed";
            this.chkEmbed.UseVisualStyleBackColor = true;
            // 
            // chkBinaries
            // 
            resources.ApplyResources(this.chkBinaries, "chkBinaries");
            this.chkBinaries.Name = "chkBinaries";
            this.chkBinaries.UseVisualStyleBackColor = true;
            // 
            // chkCacheAssemblies
            // 
            resources.ApplyResources(this.chkCacheAssemblies, "chkCacheAssemblies");
            this.chkCacheAssemblies.Name = "chkCacheAssemblies";
            this.chkCacheAssemblies.UseVisualStyleBackColor = true;
            // 
            // chkAutoSize
            // 
            resources.ApplyResources(this.chkAutoSize, "chkAutoSize");
            this.chkAutoSize.Name = "chkAutoSize";
            this.chkAutoSize.UseVisualStyleBackColor = true;
            // 
            // chkHideResource
            // 
            resources.ApplyResources(this.chkHideResource, "chkHideResource");
            this.chkHideResource.Name = "chkHideResource";
            this.chkHideResource.UseVisualStyleBackColor = true;
            // 
            // chkProcessFailedForms
            // 
            resources.ApplyResources(this.chkProcessFailedForms, "chkProcessFailedForms");
            this.chkProcessFailedForms.Name = "chkProcessFailedForms";
            this.chkProcessFailedForms.UseVisualStyleBackColor = true;
            // 
            // chkResourcesAssemblyHandledAsMain
            // 
            resources.ApplyResources(this.chkResourcesAssemblyHandledAsMain, "chkResourcesAssemblyHandledAsMain");
            this.chkResourcesAssemblyHandledAsMain.Name = "chkResourcesAssemblyHandledAsMain";
            this.chkResourcesAssemblyHandledAsMain.UseVisualStyleBackColor = true;
            // 
            // chkWriteResxComments
            // 
            resources.ApplyResources(this.chkWriteResxComments, "chkWriteResxComments");
            this.chkWriteResxComments.Name = "chkWriteResxComments";
            this.chkWriteResxComments.UseVisualStyleBackColor = true;
            // 
            // chkDisableMissingUidWarn
            // 
            resources.ApplyResources(this.chkDisableMissingUidWarn, "chkDisableMissingUidWarn");
            this.chkDisableMissingUidWarn.Name = "chkDisableMissingUidWarn";
            this.chkDisableMissingUidWarn.UseVisualStyleBackColor = true;
            // 
            // chkExcludeHiddenBAML
            // 
            resources.ApplyResources(this.chkExcludeHiddenBAML, "chkExcludeHiddenBAML");
            this.chkExcludeHiddenBAML.Name = "chkExcludeHiddenBAML";
            this.chkExcludeHiddenBAML.UseVisualStyleBackColor = true;
            // 
            // chkExtractBAMLHyperlinks
            // 
            resources.ApplyResources(this.chkExtractBAMLHyperlinks, "chkExtractBAMLHyperlinks");
            this.chkExtractBAMLHyperlinks.Name = "chkExtractBAMLHyperlinks";
            this.chkExtractBAMLHyperlinks.UseVisualStyleBackColor = true;
            // 
            // chkDoSegmentation
            // 
            resources.ApplyResources(this.chkDoSegmentation, "chkDoSegmentation");
            this.chkDoSegmentation.Name = "chkDoSegmentation";
            this.chkDoSegmentation.UseVisualStyleBackColor = true;
            // 
            // SetupPageParserOptions
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.chkDoSegmentation);
            this.Controls.Add(this.chkExtractBAMLHyperlinks);
            this.Controls.Add(this.chkExcludeHiddenBAML);
            this.Controls.Add(this.chkDisableMissingUidWarn);
            this.Controls.Add(this.chkWriteResxComments);
            this.Controls.Add(this.chkResourcesAssemblyHandledAsMain);
            this.Controls.Add(this.chkProcessFailedForms);
            this.Controls.Add(this.chkHideResource);
            this.Controls.Add(this.chkAutoSize);
            this.Controls.Add(this.chkCacheAssemblies);
            this.Controls.Add(this.chkBinaries);
            this.Controls.Add(this.chkEmbed);
            this.Controls.Add(this.chkWriteChanged);
            this.Controls.Add(this.chkIconsCursors);
            this.Controls.Add(this.chkBitmaps);
            this.Name = "SetupPageParserOptions";
            this.Controls.SetChildIndex(this.chkBitmaps, 0);
            this.Controls.SetChildIndex(this.chkIconsCursors, 0);
            this.Controls.SetChildIndex(this.chkWriteChanged, 0);
            this.Controls.SetChildIndex(this.chkEmbed, 0);
            this.Controls.SetChildIndex(this.chkBinaries, 0);
            this.Controls.SetChildIndex(this.chkCacheAssemblies, 0);
            this.Controls.SetChildIndex(this.chkAutoSize, 0);
            this.Controls.SetChildIndex(this.chkHideResource, 0);
            this.Controls.SetChildIndex(this.chkProcessFailedForms, 0);
            this.Controls.SetChildIndex(this.chkResourcesAssemblyHandledAsMain, 0);
            this.Controls.SetChildIndex(this.chkWriteResxComments, 0);
            this.Controls.SetChildIndex(this.chkDisableMissingUidWarn, 0);
            this.Controls.SetChildIndex(this.chkExcludeHiddenBAML, 0);
            this.Controls.SetChildIndex(this.chkExtractBAMLHyperlinks, 0);
            this.Controls.SetChildIndex(this.chkDoSegmentation, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkBitmaps;
        private System.Windows.Forms.CheckBox chkIconsCursors;
        private System.Windows.Forms.CheckBox chkWriteChanged;
        private System.Windows.Forms.CheckBox chkEmbed;
        private System.Windows.Forms.CheckBox chkBinaries;
        private System.Windows.Forms.CheckBox chkCacheAssemblies;
        private System.Windows.Forms.CheckBox chkAutoSize;
        private System.Windows.Forms.CheckBox chkHideResource;
        private System.Windows.Forms.CheckBox chkProcessFailedForms;
        private System.Windows.Forms.CheckBox chkResourcesAssemblyHandledAsMain;
        private System.Windows.Forms.CheckBox chkWriteResxComments;
        private System.Windows.Forms.CheckBox chkDisableMissingUidWarn;
        private System.Windows.Forms.CheckBox chkExcludeHiddenBAML;
        private System.Windows.Forms.CheckBox chkExtractBAMLHyperlinks;
        private System.Windows.Forms.CheckBox chkDoSegmentation;
    }
}
