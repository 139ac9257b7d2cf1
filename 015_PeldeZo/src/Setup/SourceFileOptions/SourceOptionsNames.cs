/*
 * Names of per-file source options; DiscardMetadata equals the property name that
 * ResjsonFileParser reads directly.
 */
namespace PeldeZo.Setup.SourceFileOptions
{
    static class SourceOptionsNames
    {
        internal const string DiscardMetadata = "DoNotWriteMetadataToTarget";
        internal const string WriteOnlyTranslated = "WriteOnlyTranslated";
        internal const string ActivateSegmentation = "ActivateSegmentation";
    }
}
