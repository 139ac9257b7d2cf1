/*
 * Answers licence questions about a given IProductLicense: whether its status is Valid, whether a
 * numbered feature is both present and checked out, whether its LicenseType bit mask includes an
 * edition, and whether it is a valid trial. Every check other than the raw LicenseType read needs
 * Status to be Valid first. LicenseEdition holds single-bit flags that are matched against
 * LicenseType, while LicenseFeature holds sequential numbers that are passed to the licence as
 * decimal strings.
 */
namespace Garletor.Passolo.Licensing
{
    using System;
    using Garletor.Common.Licensing.Provider.Core;
    public static class LicenseHelper
    {
        #region Public Methods and Operators

        public static bool IsLicensed(IProductLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            return license.Status == LicenseStatus.Valid;
        }

        public static bool IsModuleActive(IProductLicense license, LicenseFeature feature)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            // Zero is not a defined LicenseFeature, so it is treated as no feature and never
            // reaches the licence.
            if (feature == 0)
            {
                return false;
            }

            if (license.Status != LicenseStatus.Valid)
            {
                return false;
            }

            // The feature is looked up by its number as text, so FeatureJava becomes "11". A
            // feature that is present but not checked out still yields false.
            if (license.HasFeature(((int)feature).ToString()))
            {
                return license.IsFeatureCheckedOut(((int)feature).ToString());
            }

            return false;
        }

        public static bool IsLicenseVersion(IProductLicense license, LicenseEdition version)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            if (version == 0)
            {
                return false;
            }

            if (license.Status != LicenseStatus.Valid)
            {
                return false;
            }

            try
            {
                // Bitwise test: a LicenseType of 0x0A (Professional plus Team10) masked with
                // Team10 (0x08) gives 0x08, so true, while masking with Team5 (0x04) gives 0, so
                // false. Any exception thrown while reading LicenseType falls through to false.
                return (license.LicenseType & (int) version) != 0;
            }
            catch
            {
            }

            return false;
        }

        public static bool IsNotLicensed(IProductLicense license)
        {
            return license.Status != LicenseStatus.Valid;
        }

        public static int GetLicenseVersion(IProductLicense license)
        {
            return license.LicenseType;
        }

        #endregion
        public static bool IsTrial(IProductLicense license)
        {
            // A trial only counts while its status is Valid.
            return license.Status == LicenseStatus.Valid && license.Mode==LicenseMode.Trial;
        }
    }

    #region Enumerations

    /// <summary>
    /// Each value is a distinct bit, so several editions can be combined in one LicenseType mask.
    /// </summary>
    [Flags]
    public enum LicenseEdition
    {
        University                            = 0x00000001,
        Professional                          = 0x00000002,
        Team5                                 = 0x00000004,
        Team10                                = 0x00000008,
        TeamUnlimited                         = 0x00000010,
        Collaboration                         = 0x00000020,
        Essential                             = 0x00000040,
        TranslatorCounted                     = 0x00000080,
    }

    /// <summary>
    /// Values 1 to 8 mirror the editions and 9 to 13 name add-on modules. These are sequential
    /// numbers, not bit flags, so they must not be combined.
    /// </summary>
    public enum LicenseFeature
    {
        // Editions
        EditionUniversity           = 1,
        EditionProfessional         = 2,
        EditionTeam5                = 3,
        EditionTeam10               = 4,
        EditionTeamUnlimited        = 5,
        EditionCollaboration        = 6,
        EditionEssential            = 7,
        EditionTranslatorCounted    = 8,

        // Features
        FeatureDelphi    = 9,         // Delphi add-on
        FeatureDotNet    = 10,         // .NET add-on
        FeatureJava      = 11,         // Java add-on
        FeatureDatabase  = 12,        // Database
        Feature8   = 13,
    }

    #endregion
}
