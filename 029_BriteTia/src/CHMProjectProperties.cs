namespace BriteTia
{
    /// <summary>Flags for project compilation.</summary>
    public enum CHMProjectFileMode
    {
        /// <summary>Use the HHP of the project.</summary>
        UseProjectFile = 0,

        /// <summary>Automatically create an HHP.</summary>
        AutoCreate
    }

    /// <summary>Flags for target handling.</summary>
    public enum CHMTargetFileMode
    {
        /// <summary>Don't store anything, just compile and done.</summary>
        DontStore = 0,

        /// <summary>Store the CHM file in the target folder of the root HTML project.</summary>
        StoreToTarget,

        /// <summary>Store the CHM file in a special folder.</summary>
        StoreToFolder
    }
}
