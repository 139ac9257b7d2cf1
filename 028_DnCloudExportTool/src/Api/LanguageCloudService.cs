/*
 * Builds the cloud REST requests on top of LanguageCloudSupport. List endpoints go through
 * ReadItems with paging and location parameters from Options, single items through ReadItem, and
 * file bodies through ReadByteArray. Project creation and source-file upload build their own HTTP
 * requests with PrepareRequest and SendRequest. Each call returns an LCResponse whose IsError,
 * Error and Data the caller inspects. GetFolders also links every folder to its parent object, so
 * the location tree can be walked by reference.
 */
using CloudAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DnCloudExportTool.Api
{
    public class LanguageCloudService : LanguageCloudSupport
    {
        /// <summary>
        /// Query options for list requests: a page of 100 items and an optional location filter.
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
                // Uses '&' when the URL already has a query string. For example, "/workflows" on
                // page 2 with location L becomes "/workflows?top=100&skip=100&location=L". A page
                // of 0 or less adds no paging parameters.
                string prevChar = url.Contains("?") ? "&" : "?";
                if (Page > 0)
                {
                    url = string.Format("{0}{1}top={2}&skip={3}",
                        url, prevChar, 100, (Page - 1) * 100);
                    prevChar = "&";
                }
                if (Location != null)
                {
                    url = url + prevChar + "location=" + Location.id;
                }
                return url;
            }
        }

        /// <summary>
        /// No Options object is passed, so this class adds no paging or location parameters to the
        /// folder request.
        /// </summary>
        public async Task<LCResponse<System.Collections.Generic.List<LCLocation>>> GetFolders()
        {
            var value = await ReadItems<LCLocation>("/folders?fields=name,location,location.name", null);
            if (!value.IsError)
            {
                var folders = value.Data;
                foreach (var folder in folders)
                {
                    // The parentless folder is renamed Root at level 0; FindLocation expects that
                    // name as the first path segment.
                    if (folder.location == null)
                    {
                        folder.name = "Root";
                        folder.level = 0;
                        continue;
                    }
                    // -1 marks a level not yet computed; LanguageCloudMain.GetLocations fills it
                    // in, or sorts the list when parents come later.
                    folder.level = -1;
                    // The parent from the response is replaced by the folder object with the same
                    // id from this list, so parent checks can compare references. A parent missing
                    // from the list keeps its object from the response.
                    var parent = folders.FirstOrDefault(x => x.id == folder.location.id);
                    if (parent != null)
                    {
                        folder.location = parent;
                    }
                }
            }
            return value;
        }

        public async Task<LCResponse<System.Collections.Generic.List<LCProjectTemplate>>>
            GetProjectTemplates(LCLocation location, int page = 1)
        {
            return await ReadItems<LCProjectTemplate>(
                "/project-templates?fields=name,description,languageDirections,location,translationEngine,fileProcessingConfiguration,pricingModel,workflow",
                new Options(location, page)
             );
        }

        public async Task<LCResponse<
            System.Collections.Generic.List<LCFileProcessingConfiguration>>>
            GetFileProcessingConfigurations(LCLocation location, int page = 1)
        {
            return await ReadItems<LCFileProcessingConfiguration>(
                "/file-processing-configurations",
                new Options(location, page));
        }

        public async Task<LCResponse<
            System.Collections.Generic.List<LCTranslationEngine>>>
            GetTranslationEngines(LCLocation location, int page = 1)
        {
            return await ReadItems<LCTranslationEngine>(
                "/translation-engines",
                new Options(location, page));
        }

        public async Task<LCResponse<
            System.Collections.Generic.List<LCPricingModel>>>
            GetPricingModels(LCLocation location, int page = 1)
        {
            return await ReadItems<LCPricingModel>(
                "/pricing-models",
                new Options(location, page));
        }

        public async Task<LCResponse<
            System.Collections.Generic.List<LCWorkflow>>>
            GetWorkflows(LCLocation location, int page = 1)
        {
            return await ReadItems<LCWorkflow>(
                "/workflows",
                new Options(location, page));
        }

        public async Task<LCResponse<LCProject>> GetProject(string projectId)
        {
            // status is among the requested fields because the download path checks whether the
            // project is completed.
            return await ReadItem<LCProject>(
                "/projects/" + projectId + "?fields=name,description,dueBy,status,location",
                "GET");
        }
        public async Task<LCResponse<
            System.Collections.Generic.List<LCProject>>>
            GetProjects(int page = 1)
        {
            return await ReadItems<LCProject>(
                "/projects?fields=name,description,dueBy,status,location",
                new Options(null, page));
        }

        public async Task<LCResponse<
            System.Collections.Generic.List<LCTargetFile>>>
            GetProjectTargetFiles(string projectId, int page = 1)
        {
            return await ReadItems<LCTargetFile>(
                "/projects/" + projectId + "/target-files?fields=languageDirection,sourceFile,latestVersion.type",
                new Options(null, page));
        }

        public async Task<LCResponse<LCProject>>
            CreateProject(LCProjectCreate project)
        {
            // PrepareRequest returns the response object that also carries the request URL; if
            // preparing it fails, that error response is returned unchanged.
            var clientRes = PrepareRequest<LCProject>("/projects");
            if (clientRes.IsError)
            {
                return clientRes;
            }

            // Null members are left out, and dates are written in UTC as date, 'T', time with
            // seconds, then a literal ".000Z".
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateFormatString = "yyyy-MM-ddTHH:mm:ss.000Z",
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };

            var json = JsonConvert.SerializeObject(project, settings).ToString();
            var req = new HttpRequestMessage(
                new HttpMethod("POST"), clientRes.request)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            // A new GUID is sent in the TR_ID header with each creation request.
            var transactionId = Guid.NewGuid().ToString();
            req.Headers.Add("TR_ID", transactionId);
            await SendRequest(clientRes, req);
            return clientRes;
        }

        public async Task<LCResponse<LCSourceFile>>
            UploadProjectFile(LCUploadFile file, byte[] data)
        {
            var clientRes = PrepareRequest<LCSourceFile>("/projects/" + file.projectId + "/source-files");
            if (clientRes.IsError)
            {
                return clientRes;
            }

            // The JSON "properties" part sent next to the file holds its name, role, type and
            // source language.
            var filePrefs = new JObject();
            filePrefs.Add("name", file.name);
            filePrefs.Add("role", file.role);
            filePrefs.Add("type", file.type);
            filePrefs.Add("language", file.sourceLanguageCode);

            var fileContent = new ByteArrayContent(data);
            // The file part is always labelled application/zip, whatever the file's actual
            // content.
            fileContent.Headers.Add("Content-Type", "application/zip");
            var formContent = new MultipartFormDataContent
            {
                { fileContent, "file", file.name },
                {
                    new StringContent(filePrefs.ToString(), Encoding.UTF8, "application/json"),
                    "properties"
                }
            };
            var req = new HttpRequestMessage(new HttpMethod("POST"), clientRes.request)
            {
                Content = formContent
            };

            await SendRequest(clientRes, req);
            return clientRes;
        }

        public async Task<LCResponse<LCNothing>>
            StartProject(string projectId)
        {
            // The start is a PUT whose response body is not needed, hence LCNothing as the data
            // type.
            return await ReadItem<LCNothing>("/projects/" + projectId + "/start", "PUT");
        }

        public async Task<LCResponse<LCFileExportResult>>
            ExportTargetFile(
            string projectId, string targetFileId, string fileVersionId)
        {
            // Requests an sdlxliff export of one target-file version; the returned export id is
            // used for polling and for the download.
            return await ReadItem<LCFileExportResult>("/projects/" + projectId
               + "/target-files/" + targetFileId
               + "/versions/" + fileVersionId
               + "/exports?format=sdlxliff", "POST");
        }

        public async Task<LCResponse<LCFileExportResult>>
            ExportTargetFilePoll(
            string projectId, string targetFileId, string fileVersionId, string exportId)
        {
            return await ReadItem<LCFileExportResult>("/projects/" + projectId
               + "/target-files/" + targetFileId
               + "/versions/" + fileVersionId
               + "/exports/" + exportId, "GET");
        }

        public async Task<LCResponse<byte[]>> DownloadTargetFile(
            string projectId, string fileId, string versionId, string exportId)
        {
            return await ReadByteArray("/projects/" + projectId
               + "/target-files/" + fileId
               + "/versions/" + versionId
               + "/exports/" + exportId + "/download");
        }

        public async Task<LCResponse<byte[]>> DownloadFileVersion(
            string projectId, string fileId, string versionId)
        {
            return await ReadByteArray("/projects/" + projectId
               + "/target-files/" + fileId
               + "/versions/" + versionId + "/download");
        }
    }

    /// <summary>
    /// Empty type used as the data of responses that carry nothing the caller reads.
    /// </summary>
    public class LCNothing
    {
        public LCNothing() { }
    }
}
