using System;

namespace DnBoxExportTarget
{
    /// <summary>
    /// An exported bundle: its local path and file name, and the Box collaboration it is shared through.
    /// </summary>
    [Serializable()]
    public class Bundle
    {
        public enum BundleType
        {
            Normal,
            LIC,
            Other
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string LocalPath { get; set; }
        public string BoxCollaborationId { get; set; }

        /// <summary>
        /// Taken from the file name: ".tbulic22" is a LIC bundle, ".tbu" a normal one.
        /// </summary>
        public BundleType Type
        {
            get
            {
                if (Name != null && Name.EndsWith(".tbulic22"))
                {
                    return BundleType.LIC;
                }
                return Name != null && Name.EndsWith(".tbu") ? BundleType.Normal : BundleType.Other;
            }
        }

        /// <summary>
        /// Shown in the Location column of the account page.
        /// </summary>
        public override string ToString()
        {
            return LocalPath != null ? LocalPath : BoxResources.NoValue;
        }
    }
}
