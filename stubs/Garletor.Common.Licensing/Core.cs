// Stand-in for the vendor licensing SDK (Garletor.Common.Licensing.Provider.Core), which is licence-server
// software that cannot be had here. Only the members 008 and 031 call. There is no licence server behind it:
// every licence it hands out is refused (not licensed, no feature, nothing checked out).
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Garletor.Common.Licensing.Provider.Core.UI;

namespace Garletor.Common.Licensing.Provider.Core
{
    public enum LicenseStatus
    {
        NotLicensed = 0,
        Licensed,
        CheckedOut,
    }

    public enum LicenseMode
    {
        None = 0,
        Trial,
    }

    public enum LicenseModeDetails
    {
        NotLicensed = 0,
        Trial,
        TrialExpired,
        Activated,
        Network,
    }

    public interface IProductLicense
    {
        LicenseStatus Status { get; }
        LicenseMode Mode { get; }
        LicenseModeDetails ModeDetail { get; }
        DateTime? ExpirationDate { get; }
        bool IsLocal { get; }
        int LicenseType { get; }
        bool HasFeature(string featureId);
        bool IsFeatureCheckedOut(string featureId);
        void CheckIn();
    }

    public interface ILicensingProviderConfiguration
    {
        string Name { get; }
    }

    public interface IApplicationLicensingProviderConfiguration
    {
        ILicensingProviderConfiguration[] Configurations { get; }
        string PreferredProviderId { get; }
        string LicensingRegistryPath { get; }
        bool EnableServerLicensing { get; }
    }

    public class LicenseEdition
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class ProductFeature
    {
        public ProductFeature(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
    }

    public class ProductToLicenseProviderFeatureMap<T> : Dictionary<ProductFeature, T>
    {
    }

    public interface ILicenseTypeMapper
    {
    }

    public class LicenseTypeToFeatureMap<T> : Dictionary<int, T>
    {
    }

    public class SingleFeatureLicenseTypeMapper<T> : ILicenseTypeMapper
    {
        public SingleFeatureLicenseTypeMapper(LicenseTypeToFeatureMap<T> map)
        {
            Map = map;
        }

        public LicenseTypeToFeatureMap<T> Map { get; private set; }
    }

    /// <summary>
    /// Holds the application's provider configuration. No provider can reach a licence here, so the
    /// current product licence is always a refused one.
    /// </summary>
    public class ApplicationLicenseManager
    {
        readonly IApplicationLicensingProviderConfiguration _configuration;
        readonly ILogger _logger;

        public ApplicationLicenseManager(IApplicationLicensingProviderConfiguration configuration, ILoggerFactory loggerFactory)
        {
            _configuration = configuration;
            _logger = loggerFactory.CreateLogger("Licensing");
        }

        public IProductLicense GetCurrentProductLicense()
        {
            _logger.LogWarning("No licence server: licence refused ({0})", _configuration.LicensingRegistryPath);
            return new RefusedLicense();
        }

        public void DisposeLicesingProviders()
        {
        }

        /// <summary>
        /// A plain page: the status text from the form configuration's provider and a close button.
        /// </summary>
        public object GetLicensingDialog(LicensingFormConfiguration formConfiguration, IList<CustomStatusPage> customPages)
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = formConfiguration.StatusPageTitle });
            if (formConfiguration.LicenseInfoProvider != null)
                panel.Children.Add(new TextBlock { Text = formConfiguration.LicenseInfoProvider(GetCurrentProductLicense()) });
            panel.Children.Add(new Button { Content = "Close", Command = formConfiguration.CloseCommand });
            return new UserControl { Content = panel };
        }

        class RefusedLicense : IProductLicense
        {
            public LicenseStatus Status { get { return LicenseStatus.NotLicensed; } }
            public LicenseMode Mode { get { return LicenseMode.None; } }
            public LicenseModeDetails ModeDetail { get { return LicenseModeDetails.NotLicensed; } }
            public DateTime? ExpirationDate { get { return null; } }
            public bool IsLocal { get { return true; } }
            public int LicenseType { get { return 0; } }
            public bool HasFeature(string featureId) { return false; }
            public bool IsFeatureCheckedOut(string featureId) { return false; }

            public void CheckIn()
            {
                throw new InvalidOperationException("No licence is checked out.");
            }
        }
    }
}
