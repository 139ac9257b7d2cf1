using System.Collections.Generic;

namespace PeldeZo
{
    static partial class Constants
    {
        /// <summary>
        /// Appended directly to the data folder path, so it starts with a separator.
        /// </summary>
        internal const string MachineSettingsFile = "\\settings.dat";

        internal const long NoGetSourceFileError = 2147745962L;
        internal const long CheckFailedError = 2147746102L;
        internal const long NoParserFoundForFileError = 2147745964L;

        internal const string JsonFileExt = "json";
        internal const string ResjsonFileExt = "resjson";
        internal const string ArbFileExt = "arb";
        internal const string FileExtSeparator = ";";

        internal const char ResJsonKeySeparator = '.';

        internal const string ResJsonCommentTag = ".comment";

        /// <summary>
        /// The capacity of 2 is only an initial size, and the table grows to hold all the
        /// entries. Several alternative keys map onto "many".
        /// </summary>
        internal static readonly Dictionary<string, string> AcceptedPluralForms = new Dictionary<string, string>(2)
        {
            { "0", "zero" },
            { "1", "one" },
            { "2", "two" },
            { "= 0", "zero" },
            { "= 1", "one" },
            { "= 2", "two" },
            { "= 3", "few" },
            { "many", "many" },
            { "= 4", "many" },
            { "[6]", "many" },
            { "other", "other" }
        };
    }

}
