// Stand-in for the Box SDK's models (Box.V2.Models): only the members the connector libraries and the export target use.
using System;
using System.Collections.Generic;

namespace Box.V2.Models
{
    public enum BoxType { file, folder, user }

    public class BoxEntity
    {
        public string Id { get; set; }
        public string Type { get; set; }
    }

    public class BoxCollection<T>
    {
        public int TotalCount { get; set; }
        public List<T> Entries { get; set; }
    }

    public class BoxItem : BoxEntity
    {
        public string Name { get; set; }
        public long? Size { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public BoxFolder Parent { get; set; }
        public BoxCollection<BoxFolder> PathCollection { get; set; }
    }

    public class BoxFile : BoxItem { }

    public class BoxFolder : BoxItem
    {
        public BoxCollection<BoxItem> ItemCollection { get; set; }
    }

    public class BoxUser : BoxEntity
    {
        public string Name { get; set; }
        public string Login { get; set; }
    }

    public class BoxCollaboration : BoxEntity
    {
        public BoxItem Item { get; set; }
        public BoxUser CreatedBy { get; set; }
        public BoxEntity AccessibleBy { get; set; }
        public string Role { get; set; }
        public string Status { get; set; }
        public DateTime? CreatedAt { get; set; }
    }

    public class BoxPreflightCheck
    {
        public bool Success { get; set; }
    }

    public class BoxRequestEntity
    {
        public string Id { get; set; }
        public BoxType Type { get; set; }
    }

    public class BoxCollaborationUserRequest : BoxRequestEntity
    {
        public string Login { get; set; }
    }

    public class BoxCollaborationRequest
    {
        public string Id { get; set; }
        public BoxRequestEntity Item { get; set; }
        public BoxCollaborationUserRequest AccessibleBy { get; set; }
        public string Role { get; set; }
        public string Status { get; set; }
    }

    public class BoxItemRequest
    {
        public string Name { get; set; }
        public BoxRequestEntity Parent { get; set; }
    }

    public class BoxFileRequest : BoxItemRequest { }

    public class BoxFolderRequest : BoxItemRequest { }

    public class BoxPreflightCheckRequest : BoxItemRequest { }
}
