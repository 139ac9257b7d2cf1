/*
 * Holds the identifiers, name, link and server address of one project published to a GroupShare
 * server.
 */
using Garletor.Community.GroupShareKit.Models.Response;

namespace DnGroupShareExportTool
{
    public class ExportedProjectInfo
    {
        public string ProjectId;
        public string ProjectName;
        public string ProjectUrl;
        public string ServerAddr;
    }
}
