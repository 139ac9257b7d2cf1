/*
 * Supplies service settings from two sources: name lookups in the tracking and auth0 collections
 * of BestMatchServiceSettingsSection, and a per-user instance ID kept in the current user's
 * registry. The constructor rejects a missing or mistyped section at once, so the getters can
 * assume it exists. The instance ID is read on first use, generated and stored when absent, then
 * cached in a field.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace WelroVex.Configuration
{
    public class BestMatchServiceSettings : IBestMatchServiceSettings
    {
        public const string ApplicationKeyConfigurationName = "applicationKey";
        public const string ClientIdConfigurationName = "clientId";
        public const string AudienceConfigurationName = "audience";

        private const string RegKeyString_CurrentUser = @"SOFTWARE\Drarovex\Passolo 2022\AutoTranslation\LanguageCloudMachineTranslation";
        private const string RegValueString_ApplicationInstanceId = "ApplicationInstanceID";

        private readonly BestMatchServiceSettingsSection _configurationSection;
        private string _applicationInstanceId;

        public BestMatchServiceSettings(IBestMatchConfigurationSections configSections)
        {
            // The as-cast turns a null section and a section of another type alike into null,
            // which is rejected below.
            _configurationSection = configSections.ServiceSettingConfig as BestMatchServiceSettingsSection;
            if (_configurationSection == null)
            {
                throw new InvalidOperationException(@"Invalid LanguageCloud configuration - BestMatchServiceSettings");
            }
        }

        public string ApplicationKey { get { return GetValue(_configurationSection.Tracking, ApplicationKeyConfigurationName); } }
        public string ClientId { get { return GetValue(_configurationSection.Auth0, ClientIdConfigurationName); } }
        public string Audience { get { return GetValue(_configurationSection.Auth0, AudienceConfigurationName); } }

        /// <summary>
        /// A name with no entry yields an empty string, never null.
        /// </summary>
        private string GetValue(BestMatchServiceSettingsElementCollection sourceList, string key)
        {
            return sourceList[key] != null ? sourceList[key].Value : string.Empty;
        }

        public string ApplicationInstanceID
        {
            get
            {
                // Once the field is filled the registry is no longer read.
                if (string.IsNullOrEmpty(_applicationInstanceId))
                {
                    var key = Registry.CurrentUser.OpenSubKey(RegKeyString_CurrentUser);
                    if (key != null)
                    {
                        _applicationInstanceId = key.GetValue(RegValueString_ApplicationInstanceId) as string;
                        key.Close();
                    }

                    // Reached when the key or value is missing, empty or not a string; storing the
                    // new ID lets later runs reuse it.
                    if (string.IsNullOrEmpty(_applicationInstanceId))
                    {
                        _applicationInstanceId = GenerateApplicationInstanceId();
                        key = Registry.CurrentUser.CreateSubKey(RegKeyString_CurrentUser);
                        if (key != null)
                        {
                            key.SetValue(RegValueString_ApplicationInstanceId, _applicationInstanceId);
                            key.Close();
                        }
                    }
                }
                return _applicationInstanceId;
            }
        }

        private string GenerateApplicationInstanceId()
        {
            var fvi = GetAssemblyFileVersion();
            // Builds "guid.major.minor", so file version 22.1 gives "<guid>.22.1"; without version
            // info the result is "<guid>.." with two empty parts.
            return fvi == null ? string.Format("{0}.{1}.{2}", Guid.NewGuid(), string.Empty, string.Empty) : string.Format("{0}.{1}.{2}", Guid.NewGuid(),fvi.FileMajorPart, fvi.FileMinorPart);
        }

        /// <summary>
        /// Any failure, such as GetEntryAssembly returning null when there is no managed entry
        /// assembly, gives null instead of an exception.
        /// </summary>
        private static FileVersionInfo GetAssemblyFileVersion()
        {
#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            }
            catch
            {
            }
#pragma warning restore CA1031 // Do not catch general exception types
            return null;
        }
    }
}
