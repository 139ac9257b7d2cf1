/*
 * Wraps the inherited request helpers with one method per cloud endpoint, so callers get typed
 * responses for folders, project templates and their resources, projects, target files, uploads
 * and exports. List calls pass an Options instance that adds page and folder query parameters.
 * GetFolders also walks the returned list to mark the root folder and link each other folder to
 * its first path entry. The two POST methods build their own request bodies and hand them to
 * SendRequest. The export id from ExportTargetFile is the id that ExportTargetFilePoll and
 * DownloadTargetFile take.
 */
using CloudAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    public class LanguageCloudService : LanguageCloudSupport
    {
        public LanguageCloudService(string configPath) : base(configPath)
        {
        }

        /// <summary>
        /// Any folder with an empty path is the root: it is renamed "Root" and given level 0. Every
        /// other folder gets level -1 and is linked to the folder in the same list whose id matches
        /// its first path entry. Folders are only adjusted when the read did not report an error.
        /// </summary>
        public async Task<LCResponse<List<LCLocation>>> GetFolders()
        {
            var res = await base.ReadItems<LCLocation>(
                "/folders?fields=name,path.location,path.name");

            if (!res.IsError)
            {
                var folders = res.Data;
                foreach (var folder in folders)
                {
                    if (folder.path.Length == 0)
                    {
                        folder.name = "Root";
                        folder.level = 0; // root folder
                    }
                    else
                    {
                        folder.level = -1;
                        // If the first path entry's folder is not in the returned page, location
                        // stays unset.
                        LCLocation loc = folders.FirstOrDefault(x => folder.path.Length != 0 && x.id == folder.path[0].id);
                        if (loc != null)
                        {
                            folder.location = loc;
                        }
                    }
                }
            }

            return res;
        }

        public async Task<LCResponse<List<LCProjectTemplate>>> GetProjectTemplates(LCLocation location, int page = 1)
        {
            return await base.ReadItems<LCProjectTemplate>(
                "/project-templates?fields=name,description,languageDirections,location,translationEngine,fileProcessingConfiguration,pricingModel,workflow", new Options(location, page));
        }
        
        public async Task<LCResponse<List<LCFileProcessingConfiguration>>> GetFileProcessingConfigurations(LCLocation location, int page = 1)
        {
            return await base.ReadItems<LCFileProcessingConfiguration>(
                "/file-processing-configurations", new Options(location, page));
        }

        public async Task<LCResponse<List<LCTranslationEngine>>> GetTranslationEngines(LCLocation location, int page = 1)
        {
            return await base.ReadItems<LCTranslationEngine>(
                "/translation-engines", new Options(location, page));
        }

        public async Task<LCResponse<List<LCPricingModel>>> GetPricingModels(LCLocation location, int page = 1)
        {
            return await base.ReadItems<LCPricingModel>(
                "/pricing-models", new Options(location, page));
        }

        public async Task<LCResponse<List<LCWorkflow>>> GetWorkflows(LCLocation location, int page = 1)
        {
            return await base.ReadItems<LCWorkflow>(
                "/workflows", new Options(location, page));
        }

        public async Task<LCResponse<LCProject>> GetProject(string projectId)
        {
            return await base.ReadItem<LCProject>(
                $"/projects/{projectId}?fields=name,description,dueBy,status,location", "GET");
        }

        /// <summary>
        /// A null location means only paging parameters are added to the query.
        /// </summary>
        public async Task<LCResponse<List<LCProject>>> GetProjects(int page = 1)
        {
            return await base.ReadItems<LCProject>(
                $"/projects?fields=name,description,dueBy,status,location",
                new Options(null,page));
        }
        
        public async Task<LCResponse<List<LCTargetFile>>> GetProjectTargetFiles(
            string projectId, int page = 1)
        {
            return await base.ReadItems<LCTargetFile>(
                $"/projects/{projectId}/target-files?fields=languageDirection,sourceFile,latestVersion.type",
                new Options(null,page));
        }

        /// <summary>
        /// If PrepareRequest reports an error, nothing is sent and that error response is returned.
        /// Otherwise the same response object goes to SendRequest and is then returned.
        /// </summary>
        public async Task<LCResponse<LCProject>> CreateProject(LCProjectCreate project)
        {
            var clientRes = base.PrepareRequest<LCProject>(
                "/projects");

            if (!clientRes.IsError)
            {
                // POST request with PM Data
                JsonSerializerSettings jsSetting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateFormatString = "yyyy-MM-ddTHH:mm:ss.000Z",
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                string json = JsonConvert.SerializeObject(project, jsSetting).ToString();

                var requestTest = new HttpRequestMessage(new HttpMethod("POST"), clientRes.request)
                {
                    Content = new StringContent(json , System.Text.Encoding.UTF8, "application/json")
                };

                // Each call sends a fresh GUID in the TR_ID header, so no two create requests
                // share a value.
                var trid = Guid.NewGuid().ToString();
                requestTest.Headers.Add("TR_ID", trid);

                await base.SendRequest<LCProject>(clientRes,requestTest);
            }
            return clientRes;
        }

        /// <summary>
        /// The upload is sent as multipart form data with two parts: "file" carries the raw bytes,
        /// tagged application/zip and named after file.name, and "properties" carries the name,
        /// role, type and source language as JSON.
        /// </summary>
        public async Task<LCResponse<LCSourceFile>> UploadProjectFile(LCUploadFile file, byte[] data)
        {
            var clientRes = base.PrepareRequest<LCSourceFile>(
                             $"/projects/{file.projectId}/source-files");
            if (!clientRes.IsError)
            {
                JObject obj = new JObject();
                obj.Add("name", file.name);
                obj.Add("role", file.role);
                obj.Add("type", file.type);
                obj.Add("language", file.sourceLanguageCode);

                var fileContent = new ByteArrayContent(data);
                fileContent.Headers.Add("Content-Type", "application/zip");

                var requestContent = new MultipartFormDataContent
                {
                    { fileContent, "file", file.name },
                    { new StringContent(obj.ToString(), System.Text.Encoding.UTF8, "application/json"), "properties" },
                };

                var request = new HttpRequestMessage(new HttpMethod("POST"), clientRes.request)
                {
                    Content = requestContent
                };

                await base.SendRequest<LCSourceFile>(clientRes, request);
            }

            return clientRes;
        }

        /// <summary>
        /// LCNothing is used as the result type because no response fields are read.
        /// </summary>
        public async Task<LCResponse<LCNothing>> StartProject(string projectId)
        {
            return await base.ReadItem<LCNothing>(
                 $"/projects/{projectId}/start", "PUT");
        }

        /// <summary>
        /// Asks for the given target file version to be exported in sdlxliff format. The result's
        /// id is the exportId that the poll and download calls take.
        /// </summary>
        public async Task<LCResponse<LCFileExportResult>> ExportTargetFile(string projectId, string targetFileId, string fileVersionId)
        {
            return await base.ReadItem<LCFileExportResult>(
                 $"/projects/{projectId}/target-files/{targetFileId}/versions/{fileVersionId}/exports?format=sdlxliff", "POST");
        }

        public async Task<LCResponse<LCFileExportResult>> ExportTargetFilePoll(string projectId, string targetFileId, string fileVersionId, string exportId)
        {
            return await base.ReadItem<LCFileExportResult>(
                 $"/projects/{projectId}/target-files/{targetFileId}/versions/{fileVersionId}/exports/{exportId}", "GET");
        }

        public async Task<LCResponse<byte[]>> DownloadTargetFile(string projectId, string fileId, string versionId, string exportId)
        {
            return await base.ReadByteArray(
                 $"/projects/{projectId}/target-files/{fileId}/versions/{versionId}/exports/{exportId}/download");
        }

        /// <summary>
        /// Downloads the version itself, with no export step in between.
        /// </summary>
        public async Task<LCResponse<byte[]>> DownloadFileVersion(string projectId, string fileId, string versionId)
        {
            return await base.ReadByteArray(
                 $"/projects/{projectId}/target-files/{fileId}/versions/{versionId}/download");
        }

        /// <summary>
        /// Builds the query string for list calls: pages of 100 items, plus an optional folder
        /// filter.
        /// </summary>
        class Options : LCRequestOptions
        {
            LCLocation Location;
            int Page;

            public Options(LCLocation location, int page = 1)
            {
                Location = location;
                Page = page;
            }

            public override string appendParams(string url)
            {
                // The separator depends on whether the URL already has a query. For example,
                // "/workflows" with page 1 and a location whose id is L becomes
                // "/workflows?top=100&skip=0&location=L".
                string sep = (url.Contains("?")) ? "&" : "?";

                // Page 3 produces top=100&skip=200. A page of zero or less adds no paging
                // parameters.
                if (Page > 0)
                {
                    url = $"{url}{sep}top={100}&skip={(Page - 1) * 100}";
                    sep = "&";
                }

                if (Location != null)
                {
                    url = $"{url}{sep}location={Location.id}";
                }

                return url;
            }
        }
    }
}
