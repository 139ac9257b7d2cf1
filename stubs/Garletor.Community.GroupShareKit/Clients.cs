// Stand-in for the group server's client library (GroupShareKit): the location and project calls, done on
// the server's data folder.
using Garletor.Community.GroupShareKit.Models;
using Garletor.Community.GroupShareKit.Models.Request;
using Garletor.Community.GroupShareKit.Models.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Garletor.Community.GroupShareKit.Clients
{
    public class OrganizationClient
    {
        readonly ServerStore store;

        internal OrganizationClient(ServerStore store)
        {
            this.store = store;
        }

        public Task<IReadOnlyList<Organization>> GetAll()
        {
            return Task.Run(() =>
            {
                store.CheckToken();
                return (IReadOnlyList<Organization>)store.Table("organizations.txt")
                    .Select(o => new Organization { UniqueId = Guid.Parse(o[0]), Name = o[1], Path = o[2] }).ToList();
            });
        }
    }

    public class ProjectClient
    {
        readonly ServerStore store;

        internal ProjectClient(ServerStore store)
        {
            this.store = store;
        }

        string ProjectFolder(string projectId)
        {
            string folder = Path.Combine(store.Root, "projects", projectId);
            if (projectId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !Directory.Exists(folder))
                throw new GroupShareKitException("404 Project not found: " + projectId);
            return folder;
        }

        static Dictionary<string, string> ReadInfo(string folder)
        {
            return File.ReadAllLines(Path.Combine(folder, "project.txt")).Where(l => l.Contains('='))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        public Task<IReadOnlyList<ProjectTemplates>> GetAllTemplates()
        {
            return Task.Run(() =>
            {
                store.CheckToken();
                return (IReadOnlyList<ProjectTemplates>)store.Table("templates.txt")
                    .Select(t => new ProjectTemplates { Id = t[0], Name = t[1], OrganizationId = t[2] }).ToList();
            });
        }

        /// <summary>Creates the project from the zipped package (SourceFiles/, ReferenceFiles/); each bilingual file
        /// is put into the folder of its target language. Returns the new project's id.</summary>
        public Task<string> CreateProject(CreateProjectRequest request)
        {
            return Task.Run(() =>
            {
                string user = store.CheckToken();
                if (!store.Table("organizations.txt").Any(o => o[0] == request.OrganizationId))
                    throw new GroupShareKitException("400 Unknown organization " + request.OrganizationId);
                if (!store.Table("templates.txt").Any(t => t[0] == request.ProjectTemplateId))
                    throw new GroupShareKitException("400 Unknown project template " + request.ProjectTemplateId);
                string projects = Directory.CreateDirectory(Path.Combine(store.Root, "projects")).FullName;
                foreach (string existing in Directory.GetDirectories(projects))
                {
                    Dictionary<string, string> other = ReadInfo(existing);
                    if (other["Name"] == request.Name && other["OrganizationId"] == request.OrganizationId)
                        throw new GroupShareKitException("409 Project name already exists");
                }
                string id = Guid.NewGuid().ToString();
                string folder = Path.Combine(projects, id);
                using (ZipArchive zip = new ZipArchive(new MemoryStream(request.RawData)))
                    zip.ExtractToDirectory(folder);
                string source = "";
                List<string> targets = new List<string>();
                string sourceFiles = Path.Combine(folder, "SourceFiles");
                foreach (string file in Directory.Exists(sourceFiles) ? Directory.GetFiles(sourceFiles) : new string[0])
                {
                    XElement xliffFile = XDocument.Load(file).Root.Elements().First(e => e.Name.LocalName == "file");
                    source = (string)xliffFile.Attribute("source-language");
                    string target = (string)xliffFile.Attribute("target-language");
                    if (!targets.Contains(target))
                        targets.Add(target);
                    File.Copy(file, Path.Combine(Directory.CreateDirectory(Path.Combine(folder, target)).FullName, Path.GetFileName(file)));
                }
                File.WriteAllLines(Path.Combine(folder, "project.txt"), new[]
                {
                    "Name=" + request.Name, "OrganizationId=" + request.OrganizationId, "Description=" + request.Description,
                    "DueDate=" + request.DueDate, "ProjectTemplateId=" + request.ProjectTemplateId, "CreatedBy=" + user,
                    "SourceLanguage=" + source, "TargetLanguages=" + string.Join(",", targets), "Status=1"
                });
                return id;
            });
        }

        public Task<ProjectCreationStatus> GetProjectCreationStatus(string projectId)
        {
            return Task.Run(() =>
            {
                store.CheckToken();
                ProjectFolder(projectId);
                return new ProjectCreationStatus { Status = "Done", Message = "" };
            });
        }

        public Task<ProjectDetails> Get(string projectId)
        {
            return Task.Run(() =>
            {
                store.CheckToken();
                Dictionary<string, string> info = ReadInfo(ProjectFolder(projectId));
                return new ProjectDetails
                {
                    ProjectId = projectId, Name = info["Name"], Description = info["Description"], OrganizationId = info["OrganizationId"],
                    SourceLanguage = info["SourceLanguage"], TargetLanguages = info["TargetLanguages"], Status = int.Parse(info["Status"])
                };
            });
        }

        /// <summary>The project's target-language folders, zipped.</summary>
        public Task<byte[]> DownloadFiles(string projectId)
        {
            return Task.Run(() =>
            {
                store.CheckToken();
                string folder = ProjectFolder(projectId);
                MemoryStream data = new MemoryStream();
                using (ZipArchive zip = new ZipArchive(data, ZipArchiveMode.Create, true))
                {
                    foreach (string language in ReadInfo(folder)["TargetLanguages"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        foreach (string file in Directory.GetFiles(Path.Combine(folder, language)))
                            zip.CreateEntryFromFile(file, language + "/" + Path.GetFileName(file));
                }
                return data.ToArray();
            });
        }
    }
}
