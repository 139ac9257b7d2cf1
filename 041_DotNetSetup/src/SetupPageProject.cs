using System.Windows.Forms;

namespace DotNetSetup
{
	/// <summary>
	/// Summary description for SetupPageProject.
	/// </summary>
	public partial class SetupPageProject : DotNetSetup.SetupPageBase
	{
		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <value>The settings.</value>
		public ProjectSettings Settings { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SetupPageProject"/> class.
		/// </summary>
		public SetupPageProject()
		{
			InitializeComponent();

            // With no settings, derived pages skip loading and saving because they check Settings
            // for null first.
            Settings = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SetupPageProject"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public SetupPageProject(ProjectSettings settings)
		{
			InitializeComponent();

			Settings = settings;
		}

		/// <summary>
		/// Sets the modified.
		/// </summary>
		public override void SetModified()
		{
			// Settings must be non-null here, because this method does not check it.
			Settings.Modified = true;
		}
	}
}
