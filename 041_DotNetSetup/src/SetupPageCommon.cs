using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Base of the pages that edit the settings shared by all projects.
    /// </summary>
    public class SetupPageCommon : SetupPageBase
    {
        public CommonSettings Settings { get; private set; }

        public SetupPageCommon(CommonSettings settings)
        {
            Settings = settings;
        }

        public override void SetModified()
        {
            Settings.Modified = true;
        }
    }
}
