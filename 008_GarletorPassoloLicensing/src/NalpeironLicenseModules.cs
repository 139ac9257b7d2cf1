/*
 * Integer license module codes, grouped into separate ranges: product editions 1 to 8, features 20
 * to 26 and a release permission at 30.
 */
namespace Garletor.Passolo.Licensing
{
    internal class NalpeironLicenseModules
    {
        #region Product Editions
        /// <summary>
        /// Edition codes run from 1 with no gaps, ending at 8.
        /// </summary>
        public const int EditionUniversity = 1;
        public const int EditionProfessional = 2;
        public const int EditionTeam5 = 3;
        public const int EditionTeam10 = 4;
        public const int EditionTeamUnlimited = 5;
        public const int EditionCollaboration = 6;
        public const int EditionEssential = 7;
        public const int EditionTranslatorCounted = 8;
        #endregion

        #region Features
        /// <summary>
        /// Feature codes continue from 20 to 26, leaving 9 to 19 unused.
        /// </summary>
        public const int FeatureDelphi = 20;
        public const int FeatureDotNet = 21;
        public const int FeatureJava = 22;
        public const int FeatureDatabase = 23;
        public const int Feature8 = 24;
        public const int Feature9 = 25;
        public const int Feature10 = 26;
        #endregion

        #region Version Releases
        /// <summary>
        /// The single release code, 30, sits above every feature code.
        /// </summary>
        public const int AllowPassolo2015 = 30;
        #endregion
    }
}
