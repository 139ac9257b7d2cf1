// Stand-in for the vendor licensing SDK's SafeNet RMS provider configuration
// (Garletor.Common.Licensing.Provider.SafeNetRMS): holds what 008 sets; no provider runs behind it.
using System.Collections.Generic;
using Garletor.Common.Licensing.Provider.Core;

namespace Garletor.Common.Licensing.Provider.SafeNetRMS
{
    public class SafeNetRMSProviderConfiguration : ILicensingProviderConfiguration
    {
        public SafeNetRMSProviderConfiguration(string licensingRegistryPath)
        {
            LicensingRegistryPath = licensingRegistryPath;
        }

        public string LicensingRegistryPath { get; private set; }
        public string Name { get; set; }
        public string LicenseFilePath { get; set; }
        public string LicenseCommuterFilePath { get; set; }
        public string LicenseCommuterDefinition { get; set; }
        public string ProductVersion { get; set; }
        public ProductToLicenseProviderFeatureMap<string> ProductFeatureMapper { get; set; }
        public ILicenseTypeMapper LicenseTypeMapper { get; set; }
        public List<LicenseEdition> AvailableEditions { get; set; }
        public string TrialActivationId { get; set; }
    }
}
