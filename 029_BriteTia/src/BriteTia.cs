using BriteTia.Properties;

namespace BriteTia
{
    /// <summary>
    /// Handling for every file.
    /// </summary>
    public enum FileHandlingMode
    {
        /// <summary>Embed the file in the target document.</summary>
        Embed = 0,

        /// <summary>Copy this file and do not overwrite existing files.</summary>
        Copy,

        /// <summary>Copy this file as '+'.</summary>
        CopyNew,

        /// <summary>Simply do not copy this file.</summary>
        Skip
    }

    /// <summary>
    /// Known error codes from this add-in.
    /// </summary>
    internal enum ParserErrorCode : long
    {
        /// <summary>The specified source file was not found.</summary>
        SourceFileNotFound = -2147221203L,

        /// <summary>Source and destination are the same.</summary>
        NotSameTargetFile = -2147221202L,
        /// <summary>
        /// Values follow on from NotSameTargetFile; GetErrorText maps each of them to its own
        /// message.
        /// </summary>
        NotSameTargetFolder = -2147221201L,
        MissingCHMProjectFile = -2147221200L
    }
}
