/*
 * Exposes the application's current product licence through static members backed by one lazily
 * created ApplicationLicenseManager. The manager is built on the first read of its Value, from the
 * registry path stored by SetAppLicenseManager. That call therefore has to come before any other
 * member is used, because later calls only change the stored string. Property getters ask the
 * manager for the current licence on each access. The module and edition checks pass that licence
 * to LicenseHelper.
 */
namespace Garletor.Passolo.Licensing
{
    using System;
    using System.Threading;
    using Garletor.Common.Licensing.Manager;
    using Garletor.Common.Licensing.Provider.Core;
    using Garletor.Common.Licensing.Provider.Core.UI;
    using System.Collections.Generic;
    public static class PassoloLicense
    {

        #region Static Fields

        /// <summary>
        /// ExecutionAndPublication makes concurrent first callers wait for a single manager
        /// instance, which is created once.
        /// </summary>
        private static readonly Lazy<ApplicationLicenseManager> _appLicenseManager = new Lazy<ApplicationLicenseManager>(CreateAppLicenseManager, LazyThreadSafetyMode.ExecutionAndPublication);
        private static string _licenseRegistryPath;

        #endregion

        #region Public Properties

        public static IProductLicense CurrentProductLicense
        {
            get
            {
                // Fetched anew on every access, so each property below queries the manager again
                // rather than caching the licence.
                return _appLicenseManager.Value.GetCurrentProductLicense();
            }
        }

        public static void Reset()
        {
            _appLicenseManager.Value.ResetCurrentProductLicense();
        }

        public static LicenseStatus Status
        {
            get
            {
                return CurrentProductLicense.Status;
            }
        }

        public static LicenseMode Mode
        {
            get
            {
                return CurrentProductLicense.Mode;
            }
        }

        public static LicenseModeDetails ModeDetail
        {
            get
            {
                return CurrentProductLicense.ModeDetail;
            }
        }

        public static DateTime ExpirationDate
        {
            get
            {
                // A licence without an expiration date is reported as DateTime.MaxValue, so
                // callers can compare dates without a null check.
                if (!CurrentProductLicense.ExpirationDate.HasValue)
                {
                    return DateTime.MaxValue;
                }
                return CurrentProductLicense.ExpirationDate.Value;
            }
        }

        public static bool IsLicensed
        {
            get
            {
                return LicenseHelper.IsLicensed(CurrentProductLicense);
            }
        }

        public static bool IsLocal
        {
            get
            {
                return CurrentProductLicense.IsLocal;
            }
        }

        #endregion

        #region Methods

        private static ApplicationLicenseManager CreateAppLicenseManager()
        {
            // Reads _licenseRegistryPath at the moment of first use, and a null path is passed on
            // as is.
            return new ApplicationLicenseManager(new PassoloLicensingProviderConfiguration(_licenseRegistryPath));
        }

        public static void SetAppLicenseManager(string licenseRegistryPath)
        {
            // Only takes effect if called before the Lazy value is first created.
            _licenseRegistryPath = licenseRegistryPath;
        }

        #endregion

        #region Public Methods and Operators

        public static bool ShowLicensingDialog(LicensingFormConfiguration formConfiguration, IList<CustomStatusPage> customPages = null)
        {
            return _appLicenseManager.Value.ShowLicensingDialog(formConfiguration, customPages);
        }

        public static bool IsModuleActive(int feature)
        {
            // The int is cast to LicenseFeature without a range check, and 0 returns false inside
            // LicenseHelper.
            return LicenseHelper.IsModuleActive(CurrentProductLicense, (LicenseFeature) feature);
        }
        
        public static bool IsModuleActive(IProductLicense productLicense, LicenseFeature feature)
        {
            return LicenseHelper.IsModuleActive(productLicense, feature);
        }

        public static LicenseEdition GetLicenseVersion()
        {
            // Returns the raw LicenseType mask as flags, which may combine several editions.
            return (LicenseEdition) LicenseHelper.GetLicenseVersion(CurrentProductLicense);
        }

        public static bool IsLicenseVersion(LicenseEdition version)
        {
            return LicenseHelper.IsLicenseVersion(CurrentProductLicense, version);
        }

        #endregion
    }
}
