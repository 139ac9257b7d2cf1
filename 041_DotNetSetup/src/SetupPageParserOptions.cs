/*
 * Shows fifteen parser options as check boxes and moves them between the page's ProjectSettings
 * and the controls. SetData copies each setting into its box, and GetData copies each box back,
 * one line per option in the same order. Both return at once when the page was built without
 * settings, and GetData always returns true.
 */
using System.Windows.Forms;

namespace DotNetSetup
{
	/// <summary>
	/// Summary description for SetupPageParserOptions.
	/// </summary>
	public partial class SetupPageParserOptions : DotNetSetup.SetupPageProject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SetupPageParserOptions"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public SetupPageParserOptions(ProjectSettings settings)
			: base(settings)
		{
			// Builds the check boxes after the base constructor has stored the settings.
			InitializeComponent();
		}

		/// <summary>
		/// Sets the data.
		/// </summary>
		public override void SetData()
		{
			// Without settings the boxes keep whatever state the designer resources gave them.
			if(Settings == null)
				return;

			// 1. General properties

			chkBitmaps.Checked = Settings.IsExtractBitmaps;
			chkIconsCursors.Checked = Settings.IsExtractIconsCursors;
			chkBinaries.Checked = Settings.IsExtractBinaries;
			chkEmbed.Checked = Settings.IsEmbedRefAssemblies;
			// Control and setting names differ in places: chkWriteChanged holds IsWriteOnlyChanged
			// and chkEmbed holds IsEmbedRefAssemblies. Pair them by this code, and keep GetData
			// mirrored when adding an option.
			chkWriteChanged.Checked = Settings.IsWriteOnlyChanged;
			chkCacheAssemblies.Checked = Settings.IsCacheAssemblies;

			// 2. Advanced properties

			chkAutoSize.Checked = Settings.IsEnabledAutoSize;
			chkHideResource.Checked = Settings.IsEnabledHideResource;
			chkProcessFailedForms.Checked = Settings.IsProcessFailedForms;
			chkResourcesAssemblyHandledAsMain.Checked = Settings.IsResourcesAssemblyHandledAsMain;
			chkWriteResxComments.Checked = Settings.IsWriteResxComments;
			chkDisableMissingUidWarn.Checked = Settings.IsDisabledMissingUidWarn;
			chkExcludeHiddenBAML.Checked = Settings.IsHiddenBAMLExcluded;
			chkExtractBAMLHyperlinks.Checked = Settings.IsExtractBAMLHyperlinks;
			chkDoSegmentation.Checked = Settings.IsEnabledSegmentation;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		public override bool GetData()
		{
			// Having nothing to save counts as success.
			if(Settings == null)
				return true;

			// 1. General properties

			Settings.IsExtractBitmaps = chkBitmaps.Checked;
			Settings.IsExtractIconsCursors = chkIconsCursors.Checked;
			Settings.IsExtractBinaries = chkBinaries.Checked;
			Settings.IsEmbedRefAssemblies = chkEmbed.Checked;
			Settings.IsWriteOnlyChanged = chkWriteChanged.Checked;
			Settings.IsCacheAssemblies = chkCacheAssemblies.Checked;

			// 2. Advanced properties

			Settings.IsEnabledAutoSize = chkAutoSize.Checked;
			Settings.IsEnabledHideResource = chkHideResource.Checked;
			Settings.IsProcessFailedForms = chkProcessFailedForms.Checked;
			Settings.IsResourcesAssemblyHandledAsMain = chkResourcesAssemblyHandledAsMain.Checked;
			Settings.IsWriteResxComments = chkWriteResxComments.Checked;
			Settings.IsDisabledMissingUidWarn = chkDisableMissingUidWarn.Checked;
			Settings.IsHiddenBAMLExcluded = chkExcludeHiddenBAML.Checked;
			Settings.IsExtractBAMLHyperlinks = chkExtractBAMLHyperlinks.Checked;
			Settings.IsEnabledSegmentation = chkDoSegmentation.Checked;

			// No combination of options is rejected.
			return true;
		}
	}
}
