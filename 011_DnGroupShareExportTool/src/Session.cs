using Garletor.Community.GroupShareKit;
using Garletor.Community.GroupShareKit.Http;
using Garletor.Community.GroupShareKit.Models.Request;
using Garletor.Community.GroupShareKit.Models.Response;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DnGroupShareExportTool
{
    /// <summary>
    /// One connection to a GroupShare server: signs in (reusing a stored token while it is valid), lists
    /// locations and templates, creates a project from the exported files and downloads its translated files.
    /// </summary>
    public class Session
    {
        private Server server;
        private GroupShareClient client;
        private string serverAddress;

        /// <summary>Set when a download fails; empty otherwise.</summary>
        public string ErrorMessage = "";

        public Session()
        {
        }

        public Session(Server server)
        {
            this.server = server;
        }

        /// <summary>Connects with the server's stored user and password; throws when that fails.</summary>
        public async Task connect()
        {
            client = await authenticate(server.Address, server.User.Name, server.Password);
            serverAddress = server.Address;
        }

        /// <summary>Connects with the automation data's server, user and password.</summary>
        public async Task<bool> connect(GroupShareExportAutomation data)
        {
            try
            {
                client = await authenticate(data.ServerUrl, data.User, data.Password);
                serverAddress = data.ServerUrl;
                return true;
            }
            catch (Exception ex)
            {
                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.ServerStatusError + " " + ex.Message, ATLogType.atltError);
                return false;
            }
        }

        private static async Task<GroupShareClient> authenticate(string address, string login, string password)
        {
            Uri uri = new Uri(address);
            FileBaseCredentialStore store = new FileBaseCredentialStore(AddInComponent.AddIn.GetDataFolder());
            string expiry;
            Credentials credentials = store.GetCredentials(login, uri, out expiry);
            if (credentials != null && credentials.Password == password && DateTimeOffset.Parse(expiry) > DateTimeOffset.Now)
            {
                try
                {
                    return await GroupShareClient.AuthenticateClient(credentials, uri);
                }
                catch (Exception)
                {
                }
            }
            if (credentials != null)
            {
                store.RemoveCredential(login, uri);
            }
            string token = await GroupShareClient.GetRequestToken(login, password, uri);
            credentials = new Credentials(token, login, password, "");
            GroupShareClient result = await GroupShareClient.AuthenticateClient(credentials, uri);
            store.AddCredential(credentials, DateTimeOffset.Now.AddDays(1), uri);
            return result;
        }

        public async Task<IReadOnlyList<Organization>> getOrganizations()
        {
            return await client.Organization.GetAll();
        }

        public async Task<IReadOnlyList<ProjectTemplates>> getTemplates(Organization organization)
        {
            return (await client.Project.GetAllTemplates()).Where(t => t.OrganizationId == organization.UniqueId.ToString()).ToList();
        }

        /// <summary>
        /// Creates a server project from the exported files: finds the location and template, packs the files
        /// (and reference files), uploads them and waits until the server has created the project.
        /// </summary>
        public async Task<AutomationExportResult> Export(GroupShareExportAutomation data)
        {
            AutomationExportResult result = new AutomationExportResult();
            if (string.IsNullOrEmpty(data.ProjectName))
            {
                return result.SetError(AutomationExportError.EmptyProjectName, GroupShareExportToolResources.ErrorEmptyProjectName);
            }
            if (client == null)
            {
                if (server != null)
                {
                    try
                    {
                        await connect();
                    }
                    catch (Exception ex)
                    {
                        return result.SetError(AutomationExportError.CannotConnectToServer, GroupShareExportToolResources.ServerStatusError + " " + ex.Message);
                    }
                }
                else if (!await connect(data))
                {
                    return result.SetError(AutomationExportError.CannotConnectToServer, GroupShareExportToolResources.ServerStatusError);
                }
            }

            Organization organization = (await client.Organization.GetAll()).FirstOrDefault(o =>
                o.UniqueId.ToString() == data.OrganizationId || o.Name == data.Organization || o.Path == data.Organization);
            if (organization == null)
            {
                return result.SetError(AutomationExportError.OrganizationNotFound, GroupShareExportToolResources.NoLocationError);
            }
            ProjectTemplates template = (await getTemplates(organization)).FirstOrDefault(t => t.Id == data.TemplateId || t.Name == data.Template);
            if (template == null)
            {
                return result.SetError(AutomationExportError.TemplateNotFound, GroupShareExportToolResources.GetTemplateError);
            }

            AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoUploading, ATLogType.atltInfo);
            GroupShareProjectPacker packer = new GroupShareProjectPacker(data.ProjectName, data.ReferenceFiles);
            if (!string.IsNullOrEmpty(data.TempFolder))
            {
                packer.setTempFolder(data.TempFolder);
            }
            foreach (CPAIExportTargetFile file in data.FileList)
            {
                packer.addFile(file.Path);
            }
            byte[] package = packer.createZipPackage();
            if (package == null)
            {
                return result.SetError(AutomationExportError.PackageError, GroupShareExportToolResources.CreateZipPackageError);
            }

            string projectId;
            try
            {
                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoPublishing, ATLogType.atltInfo);
                projectId = await client.Project.CreateProject(new CreateProjectRequest(data.ProjectName, organization.UniqueId.ToString(),
                    data.Description, data.DueDate, template.Id, package));
            }
            catch (Exception ex)
            {
                return result.SetError(AutomationExportError.CreateProjectError, GroupShareExportToolResources.CreateProjectError + ": " + ex.Message);
            }

            AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.InfoVerify, ATLogType.atltInfo);
            DateTime until = DateTime.Now.AddSeconds(data.VerifyTimeout > 0 ? data.VerifyTimeout : 300);
            while (true)
            {
                var status = await client.Project.GetProjectCreationStatus(projectId);
                if (status.Status == "Done")
                {
                    break;
                }
                if (status.Status == "Error")
                {
                    return result.SetError(AutomationExportError.VerifyFailed, GroupShareExportToolResources.ErrorVerifyFailed + " " + status.Message);
                }
                if (DateTime.Now > until)
                {
                    return result.SetError(AutomationExportError.VerifyTimeout, GroupShareExportToolResources.ErrorVerifyTimeout);
                }
                await Task.Delay(1000);
            }

            Server known = server ?? AddInComponent.GroupShareSettings.ServerList?.FirstOrDefault(s => s.Address == serverAddress && s.User?.Name == data.User);
            if (known != null)
            {
                known.ExportedProjects.Add(projectId);
            }
            result.Exported = new ExportedProjectInfo
            {
                ProjectId = projectId,
                ProjectName = data.ProjectName,
                ProjectUrl = serverAddress.TrimEnd('/') + "/#/projects/all/" + projectId,
                ServerAddr = serverAddress
            };
            return result.SetError(AutomationExportError.ExportOk, "");
        }

        /// <summary>Downloads the project's files and unpacks them into folder\projectId; returns that folder.</summary>
        public async Task<string> downloadProjectFiles(string projectId, string folder)
        {
            ErrorMessage = "";
            try
            {
                byte[] data = await client.Project.DownloadFiles(projectId);
                string destination = folder + "\\" + projectId;
                if (Directory.Exists(destination))
                {
                    Directory.Delete(destination, true);
                }
                string zip = destination + ".zip";
                File.WriteAllBytes(zip, data);
                GroupShareProjectPacker.extractPackage(zip, destination);
                File.Delete(zip);
                return destination;
            }
            catch (Exception ex)
            {
                ErrorMessage = GroupShareExportToolResources.DownloadError + " " + ex.Message;
                return null;
            }
        }

        public async Task<ProjectDetails> getProjectDetails(string projectId)
        {
            try
            {
                return await client.Project.Get(projectId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
