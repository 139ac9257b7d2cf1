// Stand-in for the vendor licensing SDK's dialog configuration (Garletor.Common.Licensing.Provider.Core.UI):
// only the members 008 and 031 set or call.
using System.Drawing;
using System.Windows.Input;

namespace Garletor.Common.Licensing.Provider.Core.UI
{
    public delegate string LicenseInfoProviderDelegate(IProductLicense license);

    public enum LicensingHelpIDs
    {
        None = 0,
    }

    public interface ILicensingHelpProvider
    {
        void ShowHelp(LicensingHelpIDs licensingHelpID);
    }

    public class CustomStatusPage
    {
    }

    public class LicensingFormConfiguration
    {
        public ICommand CloseCommand { get; set; }
        public LicenseInfoProviderDelegate LicenseInfoProvider { get; set; }
        public string StatusPageTitle { get; set; }
        public string StatusPageSubtitle { get; set; }
        public Icon Icon { get; set; }
        public Image TitleBarImage { get; set; }
        public string PurchaseLinkUrl { get; set; }
        public string MyAccountLinkUrl { get; set; }
        public ILicensingHelpProvider LicensingHelpProvider { get; set; }
    }
}
