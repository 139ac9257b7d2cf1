using System;

namespace DnBoxExportTarget
{
    /// <summary>
    /// Local and Box-side names of a bundle's ".tbupd" update file, and the collaboration it is shared through.
    /// </summary>
    [Serializable()]
    public class BundleUpdate
    {
        public string BoxCollaborationId { get; set; }
        public string Name { get; set; }
        public string LocalPath { get; set; }
    }
}
