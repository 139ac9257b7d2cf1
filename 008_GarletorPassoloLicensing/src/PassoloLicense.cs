using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;
using Microsoft.Extensions.Logging;
using Garletor.Common.Licensing.Provider.Core;
using Garletor.Common.Licensing.Provider.Core.UI;
using Garletor.Passolo.Licensing.Properties;
using System.Net;

namespace Garletor.Passolo.Licensing
{
    /// <summary>
    /// Set of static methods and properties to handle licensing
    /// </summary>
    public static class PassoloLicense
    {
        private static string _licenseRegistryPath = "";
        private static ApplicationLicenseManager _appLicenseManager = null;

        /// <summary>
        /// The manager is created lazily, on first use, with whatever registry path was set at that
        /// point. Because it is never rebuilt, calling SetAppLicenseManager afterwards has no
        /// effect. There is no locking.
        /// </summary>
        static ApplicationLicenseManager AppLicenseManager
        {
            get
            {
                if (_appLicenseManager == null)
                {
                    _appLicenseManager = CreateAppLicenseManager();
                }

                return _appLicenseManager;
            }
        }

        /// <summary>
        /// Return the result from ApplicationLicenseManager.GetCurrentProductLicense().
        /// </summary>
        public static IProductLicense CurrentProductLicense
        {
            // Each access asks the manager again. Properties that read it twice, such as
            // ExpirationDate, may therefore see two different license objects.
            get { return AppLicenseManager.GetCurrentProductLicense(); }
        }

        /// <summary>
        /// Helper for Global call to get rid of Connection to SQLite database and Service Operation Error
        /// </summary>
        public static void Reset()
        {
            LicenseLogger.Log("DisposeLicesingProviders");
            AppLicenseManager.DisposeLicesingProviders();
        }

        /// <summary>
        /// Returns the LicenseStatus of the current product license. This method will call 
        /// <see cref="ApplicationLicenseManager.GetCurrentProductLicense"/>.
        /// </summary>
        public static LicenseStatus Status
        {
            get { return CurrentProductLicense.Status; }
        }

        /// <summary>
        /// Returns <see cref="LicenseMode"/> of the current product license. This method will call 
        /// <see cref="ApplicationLicenseManager.GetCurrentProductLicense"/>.
        /// </summary>
        public static LicenseMode Mode
        {
            get { return CurrentProductLicense.Mode; }
        }

        /// <summary>
        /// Gets the details of the current licensing mode.
        /// </summary>
        public static LicenseModeDetails ModeDetail
        {
            get { return CurrentProductLicense.ModeDetail; }
        }

        /// <summary>
        /// Return the expiration date of the trial or DateTime.MaxValue when no date is available.
        /// </summary>
        public static DateTime ExpirationDate
        {
            get
            {
                // A license with no expiry date reports DateTime.MaxValue, so callers can compare
                // dates without a null check.
                if (!CurrentProductLicense.ExpirationDate.HasValue)
                    return DateTime.MaxValue;

                return CurrentProductLicense.ExpirationDate.Value;
            }
        }

        /// <summary>
        /// Returns an indication if we have a valid license or not.
        /// </summary>
        public static bool IsLicensed
        {
            get { return LicenseHelper.IsLicensed(CurrentProductLicense); }
        }


        /// <summary>
        /// Returns an indication if we have a non network license.
        /// </summary>
        public static bool IsLocal
        {
            get { return CurrentProductLicense.IsLocal; }
        }

        static ApplicationLicenseManager CreateAppLicenseManager()
        {
            LicenseLogger.Log($"CreateAppLicenseManager {_licenseRegistryPath}");
            // Application Licensing is abstracted into the 
            // IApplicationLicensingProviderConfiguration.
            return new ApplicationLicenseManager(
                new PassoloLicensingProviderConfiguration(_licenseRegistryPath),
                new LoggerFactory());
        }

        /// <summary>
        /// This must be called before the first license access, because the path is captured only
        /// once. It also enables TLS 1.2 process-wide for the provider's network calls, keeping any
        /// protocols that are already enabled.
        /// </summary>
        public static void SetAppLicenseManager(string licenseRegistryPath)
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            _licenseRegistryPath = licenseRegistryPath;
        }

        /// <summary>
        /// Shows the Licensing Dialog (separate window) 
        /// </summary>
        /// <param name="formConfiguration">format configuration.</param>
        /// <returns>Result of showing the dialog, true/false</returns>
        public static bool ShowLicensingDialog(LicensingFormConfiguration formConfiguration, IList<CustomStatusPage> customPages = null)
        {
            LicenseWindow licenseWindow = new LicenseWindow();
            try
            {
                // This is assigned before the dialog is built, so the dialog's close action
                // targets this window.
                formConfiguration.CloseCommand = new CloseCommand(licenseWindow);
                // If the result is not a UserControl, the "as" cast gives null and the window
                // opens with empty content.
                UserControl dialog = AppLicenseManager.GetLicensingDialog(
                    formConfiguration, customPages) as UserControl;

                licenseWindow.RunLicenseDialog(dialog);
                return true;
            }
            catch (Exception exception)
            {
                licenseWindow.Close();
                MessageBox.Show(exception.Message);
                // The method returns true on both paths, so the result does not tell success apart
                // from failure.
                return true;
            }
        }

        /// <summary>
        /// Helper Method, to test if the current license has the default PASSOLO profile and on top a special Module customer license
        /// </summary>
        /// <param name="feature">Customer License Module Number</param>
        /// <returns>true, false</returns>
        public static bool IsModuleActive(int feature)
        {
            // The int is cast without validation. Values outside LicenseFeature are still looked
            // up by their number, and 0 gives false.
            return LicenseHelper.IsModuleActive(CurrentProductLicense, (LicenseFeature)feature);
        }

        /// <summary>
        /// Helper Method, to test if the current license has the default PASSOLO profile and on top a special Module customer license 
        /// </summary>
        /// <param name="feature">Customer License Module Number</param>
        /// <returns>true, false</returns>
        public static bool IsModuleActive(IProductLicense productLicense, LicenseFeature feature)
        {
            return LicenseHelper.IsModuleActive(productLicense, feature);
        }

        /// <summary>
        /// Helper Method, to get the license Version (PASSOLO profile).
        /// </summary>
        /// <returns>License edition flags</returns>
        public static ELicenseEdition GetLicenseVersion()
        {
            // The raw LicenseType is cast to the flags enum, so combined bits and undefined bits
            // both pass through.
            return (ELicenseEdition)LicenseHelper.GetLicenseVersion(CurrentProductLicense);
        }

        /// <summary>
        /// Helper Method, to test the license Version (PASSOLO profile)
        /// </summary>
        /// <param name="version">Version</param>
        /// <returns>true, false</returns>
        public static bool IsLicenseVersion(ELicenseEdition version)
        {
            return LicenseHelper.IsLicenseVersion(CurrentProductLicense, version);
        }



        class CloseCommand : ICommand
        {
            Window LicenseWindow;
            public CloseCommand(Window window)
            {
                LicenseWindow = window;
            }


            /// <summary>
            /// This event is never raised, because CanExecute is constant.
            /// </summary>
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                LicenseWindow.Close();
            }
        }

    }
}
