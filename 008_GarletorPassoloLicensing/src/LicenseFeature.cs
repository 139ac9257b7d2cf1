namespace Garletor.Passolo.Licensing
{
    /// <summary>
    /// PASSOLO specific features that allows to tie together PASSOLO editions and
    /// GARLETOR Product Activation features. We need to use this to insulate PASSOLO from
    /// changes in the GARLETOR Product Activation system, so that PASSOLO licenses keep
    /// working even if changes are made to the underlying licensing system.
    /// </summary>
    public enum LicenseFeature
    {
        /// <summary>
        /// These are sequential numbers, not flags. Each value's string form is the key used for
        /// feature lookups, so existing numbers must not change.
        /// </summary>
        EditionUniversity = 1,
        EditionProfessional = 2,
        EditionTeam5 = 3,
        EditionTeam10 = 4,
        EditionTeamUnlimited = 5,
        EditionCollaboration = 6, 
        EditionEssential = 7,
        EditionTranslatorCounted = 8,
        FeatureDelphi = 9,
        FeatureDotNet = 10,
        FeatureJava = 11,
        FeatureDatabase = 12,
        Feature8 = 13,
        FeatureGroupShare = 14,
        FeatureCloud = 15
    }
}
