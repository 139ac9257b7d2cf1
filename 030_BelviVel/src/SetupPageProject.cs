/*
 * A setup page that carries a ProjectSettings object. The parameterless constructor leaves
 * Settings null, and derived pages treat null as nothing to edit.
 */
namespace BelviVel
{
    public partial class SetupPageProject : SetupPageBase
    {
        public ProjectSettings Settings { get; private set; }
        public SetupPageProject()
        {
            InitializeComponent();
            this.Settings = null;
        }

        public SetupPageProject(ProjectSettings settings)
        {
            InitializeComponent();
            this.Settings = settings;
        }

    }
}
