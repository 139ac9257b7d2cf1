/*
 * Holds three on/off file options, read either from a file-options object or from a custom file,
 * where each is stored as an int property under a fixed name, and writes them back to file options
 * as 1 or 0.
 */
using Pass.AddIn.Core;

namespace PeldeZo.Setup.SourceFileOptions
{
    internal class SourceOptions
    {
        internal bool IsDiscardMetadata { get; set; }

        internal bool WriteOnlyTranslated { get; set; }

        internal bool ActivateSegmentation { get; set; }

        public SourceOptions(CPAIFileOptions fileOptions)
        {
            IsDiscardMetadata = GetOption(fileOptions, "DoNotWriteMetadataToTarget");
            WriteOnlyTranslated = GetOption(fileOptions, "WriteOnlyTranslated");
            ActivateSegmentation = GetOption(fileOptions, "ActivateSegmentation");
        }

        public SourceOptions(CPAICustomFile customFile)
        {
            IsDiscardMetadata = GetOption(customFile, "DoNotWriteMetadataToTarget");
            WriteOnlyTranslated = GetOption(customFile, "WriteOnlyTranslated");
            ActivateSegmentation = GetOption(customFile, "ActivateSegmentation");
        }

        private bool GetOption(CPAIFileOptions fileOptions, string name)
        {
            // A missing property counts as false and any non-zero int counts as true, so a stored
            // 2 reads as true and is written back by ToFileOptions as 1.
            if (fileOptions.GetProperty(name) == null) return false;
            // The unboxing cast throws if the stored value is not a boxed int.
            return ((int)fileOptions.GetProperty(name) != 0);
        }

        private bool GetOption(CPAICustomFile fileOptions, string name)
        {
            if (fileOptions.GetProperty(name, PropSelectionType.SEL_VALUE) == null) return false;
            return ((int)fileOptions.GetProperty(name, PropSelectionType.SEL_VALUE) != 0);
        }

        public void ToFileOptions(CPAIFileOptions fileOptions)
        {
            fileOptions.SetProperty("DoNotWriteMetadataToTarget", IsDiscardMetadata ? 1 : 0);
            fileOptions.SetProperty("WriteOnlyTranslated", WriteOnlyTranslated ? 1 : 0);
            fileOptions.SetProperty("ActivateSegmentation", ActivateSegmentation ? 1 : 0);
        }
    }
}
