/*
 * Static checks over an IProductLicense: whether it is licensed, whether a feature module is
 * present and checked out, whether its license type carries an edition bit, and whether it is a
 * trial. IsLicensed, IsModuleActive and IsLicenseVersion throw ArgumentNullException on a null
 * license; the module and edition checks report false unless Status is Licensed.
 */
using System;
using Garletor.Common.Licensing.Provider.Core;

namespace Garletor.Passolo.Licensing
{
    public static class LicenseHelper
    {
        public static bool IsLicensed(IProductLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            return license.Status == LicenseStatus.Licensed;
        }

        public static bool IsModuleActive(IProductLicense license, LicenseFeature feature)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            // LicenseFeature has no zero member, so a zero value is refused before any lookup.
            if (feature == 0)
            {
                return false;
            }

            if (license.Status != LicenseStatus.Licensed)
            {
                return false;
            }

            // The feature is looked up by its number as text, e.g. FeatureJava becomes "11"; a
            // feature that is present but not checked out still yields false.
            if (license.HasFeature(((int)feature).ToString()))
            {
                return license.IsFeatureCheckedOut(((int)feature).ToString());
            }
            return false;
        }

        public static bool IsLicenseVersion(IProductLicense license, ELicenseEdition version)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            // Zero sets no bit, so the AND below could never match.
            if (version == 0)
            {
                return false;
            }

            if (license.Status != LicenseStatus.Licensed)
            {
                return false;
            }

            try
            {
                // True if any bit of version is also set in LicenseType: LicenseType 6 with
                // Professional (2) gives 6 & 2 = 2, true; with Team10 (8) it gives 0, false.
                return ((license.LicenseType & (int)version) != 0);
            }
            catch
            {
                // An exception while reading LicenseType counts as no match.
                return false;
            }
        }

        public static bool IsNotLicensed(IProductLicense license)
        {
            return license.Status != LicenseStatus.Licensed;
        }

        /// <summary>
        /// The raw LicenseType is returned, and callers cast it to ELicenseEdition flags.
        /// </summary>
        public static int GetLicenseVersion(IProductLicense license)
        {
            return license.LicenseType;
        }

        public static bool IsTrial(IProductLicense license)
        {
            // A trial counts only while the license is also Licensed.
            return (license.Status == LicenseStatus.Licensed && license.Mode == LicenseMode.Trial);
        }
    }
}
