/*
 * Builds the licensing setup that ApplicationLicenseManager receives: one SafeNet RMS provider
 * configuration marked as default, together with the preferred provider id, the registry path
 * supplied by the caller, and licence file paths under the common application data folder. Two
 * static factories map product features and edition bits onto provider feature names.
 * GetEditionDescription is handed to the provider as a delegate that turns a list of provider
 * feature names into display text. Nested helpers read the commuter licence definition from a
 * resource embedded in this assembly, and can also write that resource out to a file.
 */
namespace Garletor.Passolo.Licensing
{
    using Garletor.Common.Licensing.Manager;
    using Garletor.Common.Licensing.Provider.Core;
    using Garletor.Common.Licensing.Provider.SafeNetRMS;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Properties;

    internal sealed class PassoloLicensingProviderConfiguration : IApplicationLicensingProviderConfiguration
    {
        #region Fields

        private const string PassoloPreferredProviderId = "SafeNetEMS";
        private const string PassoloLicenseVersion = "Passolo16";
        /// <summary>
        /// Relative paths that GetLicenseFilePath joins onto the common application data folder.
        /// </summary>
        private const string PassoloLicenseProgramDataFilePath = @"GARLETOR\GARLETOR Passolo\Passolo16\Data\Passolo.lic";
        private const string PassoloCommuterLicenseProgramDataFilePath = @"GARLETOR\GARLETOR Passolo\Passolo16\Data\PassoloCommuter.lic";

        #endregion

        #region Properties

        public ILicensingProviderConfiguration[] Configurations { get; private set; }
        public string LicensingRegistryPath { get; private set; }

        #endregion

        #region Constructors

        public PassoloLicensingProviderConfiguration(String licenseRegistryPath)
        {
            PreferredProviderId = null;
            // The constant replaces the null assigned just above, so the property ends up as
            // "SafeNetEMS" once construction finishes.
            PreferredProviderId = PassoloPreferredProviderId;
            LicensingRegistryPath = licenseRegistryPath;
            // Holds exactly one entry. If building that entry fails, the entry is null rather than
            // the array being empty.
            Configurations = new List<ILicensingProviderConfiguration> { CreateSafeNetRMSProviderConfiguration() }.ToArray();
        }

        #endregion

        #region Private Methods

        private string GetLicenseFilePath(string filePath)
        {
            // On a typical Windows machine CommonApplicationData is C:\ProgramData, so the licence
            // file resolves beneath that folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), filePath);
        }

        private static string GetEditionDescription(List<string> features)
        {
            var editiondescription = "";
            // Editions are tested in this order and only the first match is used, so a list
            // holding both UniversityEdition and CollaborationEdition is described as University.
            // These literals are the same text as the SafeNetRMSFeatures constants.
            if (features.Contains("UniversityEdition"))
                editiondescription = Properties.Resources.strUniversityEdition;
            else if (features.Contains("ProfessionalEditionPas"))
                editiondescription = Properties.Resources.strProfessionalEdition;
            else if (features.Contains("TeamUnlimitedEdition"))
                editiondescription = Properties.Resources.strTeamUnlimitedEdition;
            else if (features.Contains("CollaborationEdition"))
                editiondescription = Properties.Resources.strCollaborationEdition;
            var moduledescription = "";
            // Modules are appended in the order DotNet, Java, Delphi, Database, each followed by
            // ", ".
            if (features.Contains("AllowDotNet"))
                moduledescription = moduledescription + Properties.Resources.strDotNet + ", ";
            if (features.Contains("AllowJava"))
                moduledescription = moduledescription + Properties.Resources.strJava + ", ";
            if (features.Contains("AllowDelphi"))
                moduledescription = moduledescription + Properties.Resources.strDelphi + ", ";
            if (features.Contains("AllowDatabase"))
                moduledescription = moduledescription + Properties.Resources.strDatabase + ", ";

            if (moduledescription != "")
            {
                // Removing the last two characters drops the trailing ", ". For
                // ProfessionalEditionPas, AllowJava and AllowDatabase, the result is the
                // Professional text, then " (", the Java text, ", ", the Database text and ")". If
                // no edition matches, the result starts with the space and parenthesis.
                editiondescription = editiondescription + " (" + moduledescription.Remove(moduledescription.Length - 2) + ")";
            }
            return editiondescription;
        }

        private ILicensingProviderConfiguration CreateSafeNetRMSProviderConfiguration()
        {
            try
            {
                // AvailableEditions offers four editions, so Team5 and Team10 are mapped by the
                // licence type mapper but not listed here. LicenseDescription takes the method
                // group, which lets the provider call GetEditionDescription with its own feature
                // list.
                return new SafeNetRMSProviderConfiguration(LicensingRegistryPath)
                {
                    IsDefault = true,
                    Name = "Passolo SafeNet RMS configuration",
                    LicenseFilePath = GetLicenseFilePath(PassoloLicenseProgramDataFilePath),
                    LicenseCommuterFilePath = GetLicenseFilePath(PassoloCommuterLicenseProgramDataFilePath),
                    LicenseCommuterDefinition = PassoloCommuterLicenseUtil.GetCommuterLicenseDefinition(),
                    ProductFeatureVersion = "2016",
                    ProductFeatureMapper = CreateStudioToSafeNetRMSFeatureMap(),
                    LicenseTypeMapper = CreateSafeNetRMSLicenseTypeMapper(),
                    AvailableEditions = new List<string> { SafeNetRMSFeatures.ProfessionalEdition, SafeNetRMSFeatures.TeamUnlimitedEdition, SafeNetRMSFeatures.CollaborationEdition, SafeNetRMSFeatures.UniversityEdition },
                    LicenseDescription = GetEditionDescription
                };
            }
            catch (Exception)
            {
                // Any exception during construction, including one raised while reading the
                // embedded commuter resource, is swallowed and yields null.
                return null;
            }
        }

        /// <summary>
        /// Only the four add-on modules are mapped, each by its LicenseFeature number and name. The
        /// edition numbers 1 to 8 and Feature8 have no entry here.
        /// </summary>
        private static ProductToLicenseProviderFeatureMap<string> CreateStudioToSafeNetRMSFeatureMap()
        {
            // This creates an association between Product features and feature configurations supported by the license provider
            return new ProductToLicenseProviderFeatureMap<string>
                                    {              
                                     
                                        { new ProductFeature((int) LicenseFeature.FeatureDatabase, LicenseFeature.FeatureDatabase.ToString()), SafeNetRMSFeatures.AllowDatabase },
                                        { new ProductFeature((int) LicenseFeature.FeatureDelphi,   LicenseFeature.FeatureDelphi.ToString()),   SafeNetRMSFeatures.AllowDelphi },
                                        { new ProductFeature((int) LicenseFeature.FeatureDotNet,   LicenseFeature.FeatureDotNet.ToString()),   SafeNetRMSFeatures.AllowDotNet },
                                        { new ProductFeature((int) LicenseFeature.FeatureJava,     LicenseFeature.FeatureJava.ToString()),     SafeNetRMSFeatures.AllowJava }

                                    };
        }

        private static ILicenseTypeMapper CreateSafeNetRMSLicenseTypeMapper()
        {
            // This creates an association between the license types defined by the license provider and the product licenses/editions
            var licenseTypeToFeatureMap = new LicenseTypeToFeatureMap<string>
                                              {                                                           
                                                  { (int) LicenseEdition.Collaboration,SafeNetRMSFeatures.CollaborationEdition },
                                                  { (int) LicenseEdition.Professional,SafeNetRMSFeatures.ProfessionalEdition },
                                                  { (int) LicenseEdition.Team10,SafeNetRMSFeatures.Team10Edition },
                                                  { (int) LicenseEdition.Team5,  SafeNetRMSFeatures.Team5Edition },
                                                  { (int) LicenseEdition.TeamUnlimited,SafeNetRMSFeatures.TeamUnlimitedEdition },
                                                  { (int) LicenseEdition.University,SafeNetRMSFeatures.UniversityEdition }
                                              };

            return LicenseTypeMapper.SingleFeatureLicenseTypeMapper(licenseTypeToFeatureMap);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Server licensing is reported as enabled unconditionally.
        /// </summary>
        public bool EnableServerLicensing { get { return true; } }

        public string PreferredProviderId { get; private set; }

        #endregion

        /// <summary>
        /// Moves licence resources embedded in this assembly out to disk, or reads them into a
        /// string.
        /// </summary>
        internal class LicenseFilesHelper
        {
            public static void ExtractEmbeddedLicense(string targetFilePath, string licenseResourceName)
            {
                var licenseDirectory = Path.GetDirectoryName(targetFilePath);
                // A path with no directory part, such as a bare file name, makes the method return
                // without writing anything.
                if (string.IsNullOrEmpty(licenseDirectory))
                {
                    return;
                }

                if (!Directory.Exists(licenseDirectory))
                {
                    Directory.CreateDirectory(licenseDirectory);
                }

                // Write to the target license file
                using (Stream stream = GetEmbeddedResourceStream(licenseResourceName))
                {
                    // The whole resource is read into one buffer sized from the stream length,
                    // then written in a single call.
                    var length = (int)stream.Length;
                    var bytes = new byte[length];
                    stream.Read(bytes, 0, length);

                    // File.Create replaces any existing file at the target path.
                    using (Stream fileStream = File.Create(targetFilePath))
                    {
                        fileStream.Write(bytes, 0, length);
                    }
                }
            }
            public static string GetEmbeddedLicense(string licenseResourceName)
            {
                // StreamReader decodes the resource as UTF-8 unless a byte order mark names
                // another encoding.
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(licenseResourceName)))
                {
                    return reader.ReadToEnd();
                }
            }
            private static Stream GetEmbeddedResourceStream(string resourceName)
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            }
        }
        internal class PassoloCommuterLicenseUtil
        {
            /// <summary>
            /// A full manifest resource name, namespace plus file name, so renaming the embedded
            /// file or its namespace must keep this value in step.
            /// </summary>
            private const string CommuterLicenseResourceName = "Garletor.Passolo.Licensing.PassoloCommuter.lic";
            public static void ExtractEmbeddedCommuterLicense(string targetFilePath)
            {
                LicenseFilesHelper.ExtractEmbeddedLicense(targetFilePath, CommuterLicenseResourceName);
            }

            /// <summary>
            /// Supplies the commuter licence text that becomes LicenseCommuterDefinition when the
            /// provider configuration is built.
            /// </summary>
            public static string GetCommuterLicenseDefinition()
            {
                return LicenseFilesHelper.GetEmbeddedLicense(CommuterLicenseResourceName);
            }
        }
    }
}
