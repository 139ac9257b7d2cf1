/*
 * Holds, as constants, the string names under which the add-in's settings are stored and looked
 * up; some names differ from their values, such as DeleteCommentsKey holding "IgnoreComments".
 */
using Pass.AddIn.Core;

namespace BriteTia
{
    class ResourceKeys
    {
        public const string HHPFileKey = "HHPFile";
        public const string DeleteCommentsKey = "IgnoreComments";
        public const string ResourceIgnoringCommentsKey = "ResIgnoreComments";
        public const string ExtractMetaDataKey = "ExtractMetaData";
        public const string FileHandling = "FileHandling";
        public const string AdditionalFiles = "AdditionalFiles";
        public const string CHMOptions = "CHMOptions";
        public const string HTMLOptions = "HTMLOptions";
    }
}
