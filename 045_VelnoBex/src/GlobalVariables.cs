namespace VelnoBex
{
    /// <summary>
    /// Names of the index folders.
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// Appended to the project name for the project's index folder (beside the project file).
        /// </summary>
        public const string IndexFilePathExt = ".qindex";

        /// <summary>
        /// Appended to a glossary's file name for its index folder.
        /// </summary>
        public const string GlossaryIndexFolderName = ".qindex";

        /// <summary>
        /// Folder of the project translations' index inside the project's index folder.
        /// </summary>
        public const string ProjectIndexFolderName = "Project";
    }
}
