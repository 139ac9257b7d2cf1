// Stand-in for the group server's client library (GroupShareKit): request and response models.
using System;

namespace Garletor.Community.GroupShareKit.Models
{
    /// <summary>How far the server is with a project created from an uploaded package.</summary>
    public class ProjectCreationStatus
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }
}

namespace Garletor.Community.GroupShareKit.Models.Response
{
    /// <summary>A location (organization) on the server.</summary>
    public class Organization
    {
        public Guid UniqueId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }

        public override string ToString()
        {
            return Path;
        }
    }

    public class ProjectTemplates
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OrganizationId { get; set; }
    }

    public class ProjectDetails
    {
        public string ProjectId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string OrganizationId { get; set; }
        public string SourceLanguage { get; set; }
        public string TargetLanguages { get; set; }
        /// <summary>1 pending, 2 in progress, 4 completed.</summary>
        public int Status { get; set; }
    }
}

namespace Garletor.Community.GroupShareKit.Models.Request
{
    public class CreateProjectRequest
    {
        public CreateProjectRequest(string name, string organizationId, string description, DateTime? dueDate, string templateId, byte[] rawData)
        {
            Name = name;
            OrganizationId = organizationId;
            Description = description;
            DueDate = dueDate;
            ProjectTemplateId = templateId;
            RawData = rawData;
        }

        public string Name { get; set; }
        public string OrganizationId { get; set; }
        public string Description { get; set; }
        public DateTime? DueDate { get; set; }
        public string ProjectTemplateId { get; set; }
        /// <summary>The zipped project files.</summary>
        public byte[] RawData { get; set; }
    }
}
