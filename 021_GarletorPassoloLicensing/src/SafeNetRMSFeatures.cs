/*
 * Holds the feature names used on the SafeNet RMS side, which the configuration class pairs with
 * LicenseFeature and LicenseEdition values. GetEditionDescription compares against the same text
 * as literals, so a changed value must be changed there too.
 */
namespace Garletor.Passolo.Licensing
{
    using Garletor.Common.Licensing.Provider.Core;

    internal static class SafeNetRMSFeatures
    {
        #region Constants

        // This contains all the feature configurations supported by the license provider
        public const string UniversityEdition = "UniversityEdition";

        /// <summary>
        /// Unlike the other edition names, this value carries a "Pas" suffix, and the
        /// edition-description literal matches it.
        /// </summary>
        public const string ProfessionalEdition       = "ProfessionalEditionPas";
        public const string Team5Edition              = "Team5Edition";
        public const string Team10Edition             = "Team10Edition";
        public const string TeamUnlimitedEdition      = "TeamUnlimitedEdition";
        public const string CollaborationEdition      = "CollaborationEdition";

        public const string AllowDelphi               = "AllowDelphi";
        public const string AllowDotNet               = "AllowDotNet";
        public const string AllowJava                 = "AllowJava";
        public const string AllowDatabase             = "AllowDatabase";

        #endregion
    }
}
