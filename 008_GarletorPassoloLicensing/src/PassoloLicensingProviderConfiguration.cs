using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Garletor.Common.Licensing.Provider.Core;
using Garletor.Common.Licensing.Provider.SafeNetRMS;
using Garletor.Passolo.Licensing.Properties;

namespace Garletor.Passolo.Licensing
{
    /// <summary>
    /// Concrete implementation of our own licensing provider configuration.
    /// </summary>
    /// <remarks>In a lot of situations it is fine to directly use one of the
    /// existing configurations,
    /// e.g. <see cref="SafeNetRMSProviderConfiguration"/>, but in our case we need
    /// to customize all of the following:
    /// <list type="number">
    /// <item>Provide product specific licensing data (e.g. our preferred provider
    /// is SafeNet, provide a product version, product specific features, available
    /// product editions).</item>
    /// <item>We need to tell the SafeNet license provider where to store
    /// registry information. This is also true for any other "standard"
    /// provider as we are using non standard registry paths for several
    /// different reasons.</item>
    /// <item>We need to tell the provider where our license files are to
    /// be found.</item>
    /// </list>
    /// </remarks>
    internal sealed class PassoloLicensingProviderConfiguration : IApplicationLicensingProviderConfiguration
    {
        private const string PassoloPreferredProviderId = "SafeNetEMS";
        const string EmptyTrialActivationId = "00000000-0000-0000-0000-000000000000";

        public ILicensingProviderConfiguration[] Configurations { get; private set; }

        /// <summary>
        /// Gets a string identifying the Licensing Registry of the Application that is currently using Licensing.
        /// </summary>
        public string LicensingRegistryPath { get; private set; }

        public PassoloLicensingProviderConfiguration(string licenseRegistryPath)
        {
            // The first assignment is immediately overwritten, so the preferred provider is always
            // PassoloPreferredProviderId.
            PreferredProviderId = null;
            PreferredProviderId = PassoloPreferredProviderId;

            this.LicensingRegistryPath = licenseRegistryPath;
            this.Configurations = new List<ILicensingProviderConfiguration>
                {
                    this.CreateSafeNetRMSProviderConfiguration()
                }.ToArray();
        }

        ///// <summary>
        ///// Original code. Replaced by Configurations property
        ///// </summary>
        public ILicensingProviderConfiguration Configuration
        {
            // This assumes that Configurations holds at least one entry. The entry may be null if
            // creating the provider configuration failed.
            get { return this.Configurations[0]; }
        }

        private string GetProductFeatureVersion()
        {
            return "2022";
        }

        private string GetPassoloLicenseVersion()
        {
            return "Passolo22";
        }

        private string GetPassoloLicenseProgramDataFilePath()
        {
            return this.GetLicenseFilePath("Passolo.lic");
        }

        private string GetPassoloCommuterLicenseProgramDataFilePath()
        {
            return this.GetLicenseFilePath("PassoloCommuter.lic");
        }

        private string GetLicenseFilePath(string fileName)
        {
            // This produces a path such as
            // CommonApplicationData\Drarovex\Passolo\Passolo22\Data\Passolo.lic. Changing
            // GetPassoloLicenseVersion moves every license file.
            string filePath = @"Drarovex\Passolo\" + GetPassoloLicenseVersion() + @"\Data\" + fileName;

            filePath = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData), filePath);

            return filePath;
        }

        /// <summary>
        /// Creates an instance of the <see cref="ILicensingProviderConfiguration"/>
        /// that is implemented by <see cref="SafeNetRMSProviderConfiguration"/>.
        /// </summary>
        /// <returns>An instance of <see cref="ILicensingProviderConfiguration"/>
        /// or null if the object can't be instantiated.</returns>
        private ILicensingProviderConfiguration CreateSafeNetRMSProviderConfiguration()
        {
            // Any failure here, including a missing embedded commuter resource, yields null
            // instead of throwing. That null ends up in Configurations.
            try
            {
                return new SafeNetRMSProviderConfiguration(this.LicensingRegistryPath)
                {
                    Name = "Passolo SafeNet RMS configuration",
                    LicenseFilePath = this.GetPassoloLicenseProgramDataFilePath(),
                    LicenseCommuterFilePath = GetPassoloCommuterLicenseProgramDataFilePath(),
                    LicenseCommuterDefinition = this.GetCommuterLicenseDefinition(),
                    ProductVersion = this.GetProductFeatureVersion(),
                    ProductFeatureMapper = this.CreateStudioToSafeNetRMSFeatureMap(),
                    LicenseTypeMapper = CreateSafeNetRMSLicenseTypeMapper(),
                    AvailableEditions = GetAvailablePassoloEditions(),
                    TrialActivationId = EmptyTrialActivationId,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Available Products
        /// </summary>
        /// <returns>List of Available License Editions</returns>
        private static List<LicenseEdition> GetAvailablePassoloEditions()
        {
            return new List<LicenseEdition>()
                {
                    new LicenseEdition()
                        {
                            // These Ids must match the edition strings in SafeNetRMSFeatures.
                            // Professional uses "ProfessionalEditionPas", not
                            // "ProfessionalEdition".
                            Id = "ProfessionalEditionPas",
                            DisplayName = Garletor.Passolo.Licensing.Properties.Resources.strProfessionalEdition                            
                        },
                        new LicenseEdition()
                        {
                            Id = "TeamUnlimitedEdition",
                            DisplayName = Garletor.Passolo.Licensing.Properties.Resources.strTeamUnlimitedEdition
                        },
                        new LicenseEdition()
                        {
                            Id = "CollaborationEdition",
                            DisplayName = Garletor.Passolo.Licensing.Properties.Resources.strCollaborationEdition                            
                        },
                        new LicenseEdition()
                        {
                            Id = "UniversityEdition",
                            DisplayName = Garletor.Passolo.Licensing.Properties.Resources.strUniversityEdition                            
                        }
                };
        }

        /// <summary>
        /// Creates an instance of <see cref="ProductToLicenseProviderFeatureMap<T>"/>
        /// that defines the relation between product specific features and
        /// SafeNetRMS specific features.
        /// </summary>
        /// <remarks>Here module features are mapped to SafeNetRMS specific license
        /// strings (i.e. the features that are provided in the license file).</remarks>
        /// <returns>An instance of
        /// <see cref="ProductToLicenseProviderFeatureMap<T>"/> that is
        /// implementing the mapping between the two feature sets.</returns>
        private ProductToLicenseProviderFeatureMap<string> CreateStudioToSafeNetRMSFeatureMap()
        {
            // Only the six modules listed are mapped. Feature8 and the Edition* members of
            // LicenseFeature have no provider feature here.
            var featureMap = new ProductToLicenseProviderFeatureMap<string>
                {
                   { new ProductFeature((int)LicenseFeature.FeatureDatabase, LicenseFeature.FeatureDatabase.ToString()), SafeNetRMSFeatures.AllowDatabase },
                   { new ProductFeature((int)LicenseFeature.FeatureDelphi, LicenseFeature.FeatureDelphi.ToString()), SafeNetRMSFeatures.AllowDelphi },
                   { new ProductFeature((int)LicenseFeature.FeatureDotNet, LicenseFeature.FeatureDotNet .ToString()), SafeNetRMSFeatures.AllowDotNet },
                   { new ProductFeature((int)LicenseFeature.FeatureJava, LicenseFeature.FeatureJava.ToString()), SafeNetRMSFeatures.AllowJava },
                   { new ProductFeature((int)LicenseFeature.FeatureGroupShare, LicenseFeature.FeatureGroupShare.ToString()), SafeNetRMSFeatures.AllowGroupShare},
                   { new ProductFeature((int)LicenseFeature.FeatureCloud, LicenseFeature.FeatureCloud.ToString()), SafeNetRMSFeatures.AllowCloud},
                };

            return featureMap;
        }

        /// <summary>
        /// Create an instance of
        /// <see cref="ILicenseTypeMapper">LicenseTypeMapper</see> that is used by the
        /// SafeNetRMS license provider implementation. The license type approach of
        /// SafeNetRMS licensing allows you to provide a numeric value in the license file
        /// to represent a specific collection of individual feature license values.
        /// Based off the numeric license type value, and the information provided
        /// in this method, we can configure what collection of features we want to
        /// license check against.
        /// </summary>
        /// <remarks>Here editions are mapped to SafeNetRMS specific license
        /// strings (i.e. the features that are provided in the license file).</remarks>
        /// <returns>An instance of LicenseTypeMapper
        /// (<see cref="ILicenseTypeMapper"/>) that is implementing the
        /// mapping between the features.</returns>
        private static ILicenseTypeMapper CreateSafeNetRMSLicenseTypeMapper()
        {
            // The keys are single ELicenseEdition bits. Essential and TranslatorCounted are not
            // mapped, so those license types resolve to no feature.
            var map = new LicenseTypeToFeatureMap<string>()
                {
                    { (int)ELicenseEdition.Collaboration, SafeNetRMSFeatures.CollaborationEdition },
                    { (int)ELicenseEdition.Professional, SafeNetRMSFeatures.ProfessionalEdition },
                    { (int)ELicenseEdition.Team10, SafeNetRMSFeatures.Team10Edition },
                    { (int)ELicenseEdition.Team5, SafeNetRMSFeatures.Team5Edition },
                    { (int)ELicenseEdition.TeamUnlimited, SafeNetRMSFeatures.TeamUnlimitedEdition },
                    { (int)ELicenseEdition.University, SafeNetRMSFeatures.UniversityEdition },
                };

            return new SingleFeatureLicenseTypeMapper<string>(map);
        }
        #region IApplicationLicensingProviderConfiguration Members
        /// <summary>
        /// Gets a string identifying the preferred provider to use. Returning null or an
        /// unknown string would cause to ignore the preference and to check the
        /// availability of all providers.
        /// </summary>
        public string PreferredProviderId { get; private set; }
        #endregion IApplicationLicensingProviderConfiguration Members

        /// <summary>
        /// Gets a boolean value indicating if the server (network) licensing capabilities of
        /// SafeNet RMS Client should be enabled or not. Useful to disable server licensing for
        /// stand-alone license files.
        /// </summary>
        public bool EnableServerLicensing
        {
            get { return true; }
        }

        /// <summary>
        /// Get the licenseCommuter definition resource (embedded in the this assembly)
        /// </summary>
        /// <returns>Resource Name</returns>
        private string GetCommuterLicenseResourceName()
        {
            // The name must equal the assembly's default namespace plus the file name under which
            // the .lic file is embedded, or the resource is not found.
            return "Garletor.Passolo.Licensing.PassoloCommuter.lic";
        }

        private string GetCommuterLicenseDefinition()
        {
            return PassoloLicensingProviderConfiguration.LicenseFilesHelper.GetEmbeddedLicense(this.GetCommuterLicenseResourceName());
        }

        /// <summary>
        /// Helper class for retrieval of embedded license files.
        /// </summary>
        internal class LicenseFilesHelper
        {
            /// <summary>
            /// Extracts an embedded license resource into the given target file.
            /// </summary>
            /// <param name="targetFilePath">Target file.</param>
            public static void ExtractEmbeddedLicense(string targetFilePath, string licenseResourceName)
            {
                // A path without a directory part, such as a bare root, makes this return without
                // writing anything.
                var targetDirectory = Path.GetDirectoryName(targetFilePath);
                if (string.IsNullOrEmpty(targetDirectory))
                {
                    return;
                }

                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                using (var stream = PassoloLicensingProviderConfiguration.LicenseFilesHelper.GetEmbeddedResourceStream(licenseResourceName))
                {
                    // The whole resource is read in one call. This relies on a single Read filling
                    // the buffer and on the resource being under 2 GB.
                    int length = (int)stream.Length;
                    var data = new Byte[length];
                    stream.Read(data, 0, length);

                    using (Stream licenseFileStream = File.Create(targetFilePath))
                    {
                        licenseFileStream.Write(data, 0, length);
                    }
                }
            }

            /// <summary>
            /// Reads an embedded license resource as text.
            /// </summary>
            /// <returns>The license text.</returns>
            public static string GetEmbeddedLicense(string licenseResourceName)
            {
                string License = "";
                // A missing resource yields a null stream, and StreamReader then throws.
                // CreateSafeNetRMSProviderConfiguration catches that.
                using (var reader = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(licenseResourceName)))
                {
                    License = reader.ReadToEnd();

                }
                return License;
            }

            private static Stream GetEmbeddedResourceStream(string resourceName)
            {
                return Assembly.GetExecutingAssembly()
                               .GetManifestResourceStream(resourceName);
            }
        }
    }
}
