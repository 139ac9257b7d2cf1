// Stand-in for the cloud platform's public REST API (/public-api/v1), which can't be had here: a small
// HttpListener server on this machine keeping the platform's data in a local folder. Layout of the folder:
//   tokens.txt                      accepted Bearer tokens, one a line
//   accounts.json                   {"items":[{"id","name","languageCloudUIBaseUrl","denied":{"<collection>":"<errorCode>"}}]}
//   <account>/<collection>.json     folders, project-templates, file-processing-configurations,
//                                   translation-engines, pricing-models, workflows: JSON arrays
//   <account>/projects/<id>/        project.json, source-files.json, target-files.json, exports.json,
//                                   source/<fileId> (uploaded bytes), target/<targetFileId> (current version,
//                                   written by the translators), export/<exportId> (finished exports)
// Start: CloudApiServer.exe <data folder> [port]  (listens on http://127.0.0.1:<port>/, default 5080)
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace CloudApiServer
{
    public class CloudApiServer
    {
        const string ApiPath = "/public-api/v1";
        readonly string Root;
        readonly HttpListener Listener = new HttpListener();
        readonly object Lock = new object();

        public CloudApiServer(string dataFolder, string prefix)
        {
            Root = Path.GetFullPath(dataFolder);
            Listener.Prefixes.Add(prefix);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CloudApiServer <data folder> [port]");
                return 1;
            }
            string prefix = $"http://127.0.0.1:{(args.Length > 1 ? args[1] : "5080")}/";
            var server = new CloudApiServer(args[0], prefix);
            server.Start();
            Console.WriteLine($"serving {server.Root} on {prefix}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start()
        {
            Listener.Start();
            new Thread(() =>
            {
                while (Listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = Listener.GetContext(); }
                    catch { break; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Listener.Stop();
            Listener.Close();
        }

        class ApiError : Exception
        {
            public int Status; public string Code; public JArray Details;
            public ApiError(int status, string code, string message, JArray details = null) : base(message)
            {
                Status = status; Code = code; Details = details ?? new JArray();
            }
        }

        class Reply
        {
            public int Status = 200; public JToken Json; public byte[] Bytes;
        }

        void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                lock (Lock)
                    reply = Route(ctx.Request);
            }
            catch (ApiError e)
            {
                reply = new Reply { Status = e.Status, Json = new JObject { ["message"] = e.Message, ["errorCode"] = e.Code, ["details"] = e.Details } };
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, Json = new JObject { ["message"] = e.Message, ["errorCode"] = "internalError", ["details"] = new JArray() } };
            }
            try
            {
                var res = ctx.Response;
                res.StatusCode = reply.Status;
                byte[] body = reply.Bytes;
                if (body == null)
                {
                    res.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(reply.Json?.ToString(Formatting.None) ?? "");
                }
                else
                    res.ContentType = "application/octet-stream";
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
                res.Close();
            }
            catch { }
        }

        Reply Route(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath;
            if (!path.StartsWith(ApiPath + "/"))
                throw new ApiError(404, "notFound", "Unknown path " + path);
            string[] seg = path.Substring(ApiPath.Length + 1).TrimEnd('/').Split('/');
            string method = req.HttpMethod;

            string token = req.Headers["Authorization"];
            var tokens = ReadLines("tokens.txt");
            if (token == null || !token.StartsWith("Bearer ") || !tokens.Contains(token.Substring(7)))
                throw new ApiError(401, "unauthorized", "Invalid credentials.");

            JArray accounts = (JArray)ReadJson("accounts.json", new JObject { ["items"] = new JArray() })["items"];
            if (seg[0] == "accounts" && seg.Length == 1 && method == "GET")
                return List(req, new JArray(accounts.Select(a => { var c = (JObject)a.DeepClone(); c.Remove("denied"); return c; })));

            string tenant = req.Headers["X-LC-Tenant"];
            JObject account = accounts.OfType<JObject>().FirstOrDefault(a => (string)a["id"] == tenant);
            if (account == null)
                throw new ApiError(401, "unauthorized", "Unknown tenant " + tenant);
            string denied = (string)account["denied"]?[seg[0]];
            if (denied != null)
                throw new ApiError(403, denied, $"Access to {seg[0]} is not allowed for this account.");
            string acc = Path.Combine(Root, tenant);

            if (seg[0] != "projects")
            {
                if (seg.Length == 1 && method == "GET" && File.Exists(Path.Combine(acc, seg[0] + ".json")))
                    return List(req, Filter(req, (JArray)ReadJson(Path.Combine(tenant, seg[0] + ".json"), new JArray())));
                throw new ApiError(404, "notFound", "Unknown resource " + seg[0]);
            }

            string projects = Path.Combine(acc, "projects");
            if (seg.Length == 1 && method == "GET")
                return List(req, new JArray(Directory.Exists(projects)
                    ? Directory.GetDirectories(projects).Select(d => JToken.Parse(File.ReadAllText(Path.Combine(d, "project.json")))) : new JToken[0]));
            if (seg.Length == 1 && method == "POST")
                return CreateProject(tenant, JObject.Parse(ReadBody(req)));

            string dir = Path.Combine(projects, seg[1]);
            if (!Directory.Exists(dir))
                throw new ApiError(404, "notFound", "Project not found.", Detail("projectId", "notFound", seg[1]));
            JObject project = JObject.Parse(File.ReadAllText(Path.Combine(dir, "project.json")));

            if (seg.Length == 2 && method == "GET")
                return new Reply { Json = project };
            if (seg.Length == 3 && seg[2] == "source-files" && method == "POST")
                return AddSourceFile(dir, project, req);
            if (seg.Length == 3 && seg[2] == "start" && method == "PUT")
                return StartProject(dir, project);
            if (seg[2] != "target-files")
                throw new ApiError(404, "notFound", "Unknown path " + path);
            JArray targets = (JArray)ReadJson(Path.Combine(dir, "target-files.json"), new JArray());
            if (seg.Length == 3 && method == "GET")
                return List(req, targets);

            // target-files/<id>/versions/<version>/(download | exports[/<export>[/download]])
            JObject target = targets.OfType<JObject>().FirstOrDefault(t => (string)t["id"] == seg[3]);
            if (target == null || seg.Length < 6 || seg[4] != "versions" || (string)target["latestVersion"]["id"] != seg[5])
                throw new ApiError(404, "notFound", "Target file version not found.", Detail("targetFileId", "notFound", seg[3]));
            string content = Path.Combine(dir, "target", seg[3]);
            if (seg.Length == 7 && seg[6] == "download" && method == "GET")
                return new Reply { Bytes = File.ReadAllBytes(content) };
            if (seg.Length < 7 || seg[6] != "exports")
                throw new ApiError(404, "notFound", "Unknown path " + path);

            string exportsFile = Path.Combine(dir, "exports.json");
            JArray exports = (JArray)ReadJson(exportsFile, new JArray());
            if (seg.Length == 7 && method == "POST")
            {
                string format = req.QueryString["format"];
                if (format != "sdlxliff" && format != "native")
                    throw new ApiError(400, "invalid", "Unsupported export format.", Detail("format", "invalid", format));
                var export = new JObject { ["id"] = NewId(), ["status"] = "inProgress", ["targetFileId"] = seg[3] };
                exports.Add(export);
                WriteJson(exportsFile, exports);
                return new Reply { Status = 202, Json = Public(export) };
            }
            JObject exp = exports.OfType<JObject>().FirstOrDefault(e => (string)e["id"] == seg[7] && (string)e["targetFileId"] == seg[3]);
            if (exp == null)
                throw new ApiError(404, "notFound", "Export not found.", Detail("exportId", "notFound", seg[7]));
            string exported = Path.Combine(dir, "export", seg[7]);
            if (seg.Length == 8 && method == "GET")
            {
                // The export job runs on the first poll: the current version is copied out.
                if ((string)exp["status"] == "inProgress")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(exported));
                    File.Copy(content, exported, true);
                    exp["status"] = "completed";
                    WriteJson(exportsFile, exports);
                }
                return new Reply { Json = Public(exp) };
            }
            if (seg.Length == 9 && seg[8] == "download" && method == "GET")
            {
                if ((string)exp["status"] != "completed")
                    throw new ApiError(409, "conflict", "Export is not completed.");
                return new Reply { Bytes = File.ReadAllBytes(exported) };
            }
            throw new ApiError(404, "notFound", "Unknown path " + path);
        }

        Reply CreateProject(string tenant, JObject body)
        {
            string name = (string)body["name"];
            if (string.IsNullOrEmpty(name))
                throw new ApiError(400, "invalid", "Invalid request.", Detail("name", "required", ""));
            var directions = body["languageDirections"] as JArray;
            if (directions == null || directions.Count == 0)
                throw new ApiError(400, "invalid", "Invalid request.", Detail("languageDirections", "required", ""));
            JToken location = null;
            if (body["location"] != null)
            {
                location = ((JArray)ReadJson(Path.Combine(tenant, "folders.json"), new JArray())).FirstOrDefault(f => (string)f["id"] == (string)body["location"]);
                if (location == null)
                    throw new ApiError(400, "invalid", "Invalid request.", Detail("location", "notFound", (string)body["location"]));
            }
            string templateId = (string)body["projectTemplate"]?["id"];
            if (templateId != null && !((JArray)ReadJson(Path.Combine(tenant, "project-templates.json"), new JArray())).Any(t => (string)t["id"] == templateId))
                throw new ApiError(400, "invalid", "Invalid request.", Detail("projectTemplate", "notFound", templateId));

            var project = new JObject
            {
                ["id"] = NewId(),
                ["name"] = name,
                ["description"] = body["description"],
                ["dueBy"] = body["dueBy"],
                ["status"] = "created",
                ["location"] = location == null ? null : new JObject { ["id"] = location["id"], ["name"] = location["name"] },
                ["projectTemplate"] = body["projectTemplate"],
                ["fileProcessingConfiguration"] = body["fileProcessingConfiguration"],
                ["translationEngine"] = body["translationEngine"],
                ["pricingModel"] = body["pricingModel"],
                ["workflow"] = body["workflow"],
                ["languageDirections"] = new JArray(directions.Select(d => new JObject
                {
                    ["id"] = NewId(),
                    ["sourceLanguage"] = new JObject { ["languageCode"] = d["sourceLanguage"]?["languageCode"] },
                    ["targetLanguage"] = new JObject { ["languageCode"] = d["targetLanguage"]?["languageCode"] }
                }))
            };
            string dir = Path.Combine(Root, tenant, "projects", (string)project["id"]);
            Directory.CreateDirectory(dir);
            WriteJson(Path.Combine(dir, "project.json"), project);
            return new Reply { Status = 201, Json = project };
        }

        Reply AddSourceFile(string dir, JObject project, HttpListenerRequest req)
        {
            if ((string)project["status"] != "created")
                throw new ApiError(409, "conflict", "Files can only be added before the project starts.");
            var parts = ReadMultipart(req);
            if (!parts.ContainsKey("file") || !parts.ContainsKey("properties"))
                throw new ApiError(400, "invalid", "Invalid request.", Detail(parts.ContainsKey("file") ? "properties" : "file", "required", ""));
            JObject props = JObject.Parse(Encoding.UTF8.GetString(parts["properties"].Item2));
            string role = (string)props["role"] ?? "translatable";
            var file = new JObject
            {
                ["id"] = NewId(),
                ["name"] = (string)props["name"] ?? parts["file"].Item1,
                ["role"] = role,
                ["type"] = props["type"],
                ["language"] = new JObject { ["languageCode"] = props["language"] }
            };
            Directory.CreateDirectory(Path.Combine(dir, "source"));
            File.WriteAllBytes(Path.Combine(dir, "source", (string)file["id"]), parts["file"].Item2);
            string listFile = Path.Combine(dir, "source-files.json");
            JArray files = (JArray)ReadJson(listFile, new JArray());
            files.Add(file);
            WriteJson(listFile, files);
            return new Reply { Status = 201, Json = file };
        }

        // Starting makes one target file per translatable source file and language direction of its
        // source language; its first version is the source file itself, for the translators to replace.
        Reply StartProject(string dir, JObject project)
        {
            if ((string)project["status"] != "created")
                throw new ApiError(409, "conflict", "The project has already been started.");
            JArray files = (JArray)ReadJson(Path.Combine(dir, "source-files.json"), new JArray());
            var targets = new JArray();
            Directory.CreateDirectory(Path.Combine(dir, "target"));
            foreach (JObject file in files.Where(f => (string)f["role"] == "translatable"))
                foreach (JObject direction in project["languageDirections"])
                {
                    if ((string)direction["sourceLanguage"]["languageCode"] != (string)file["language"]["languageCode"])
                        continue;
                    var target = new JObject
                    {
                        ["id"] = NewId(),
                        ["languageDirection"] = direction,
                        ["sourceFile"] = file,
                        ["latestVersion"] = new JObject { ["id"] = NewId(), ["type"] = "sdlxliff" }
                    };
                    File.Copy(Path.Combine(dir, "source", (string)file["id"]), Path.Combine(dir, "target", (string)target["id"]));
                    targets.Add(target);
                }
            WriteJson(Path.Combine(dir, "target-files.json"), targets);
            project["status"] = "inProgress";
            WriteJson(Path.Combine(dir, "project.json"), project);
            return new Reply { Status = 202, Json = new JObject() };
        }

        // Items whose location differs from the "location" query value are left out.
        static JArray Filter(HttpListenerRequest req, JArray items)
        {
            string location = req.QueryString["location"];
            if (location == null)
                return items;
            return new JArray(items.Where(i => i["location"] == null || (string)i["location"]["id"] == location));
        }

        // One page of a list: "skip" items are passed over and at most "top" returned; itemCount is the total.
        static Reply List(HttpListenerRequest req, JArray items)
        {
            int skip = int.TryParse(req.QueryString["skip"], out int s) ? s : 0;
            int top = int.TryParse(req.QueryString["top"], out int t) ? t : 100;
            if (skip < 0 || top < 0 || top > 100)
                throw new ApiError(400, "invalid", "Invalid paging.", Detail(top > 100 || top < 0 ? "top" : "skip", "invalid", (top > 100 || top < 0 ? top : skip).ToString()));
            return new Reply { Json = new JObject { ["items"] = new JArray(items.Skip(skip).Take(top)), ["itemCount"] = items.Count } };
        }

        static JObject Public(JObject export)
        {
            var copy = (JObject)export.DeepClone();
            copy.Remove("targetFileId");
            return copy;
        }

        static JArray Detail(string name, string code, string value)
        {
            return new JArray(new JObject { ["name"] = name, ["code"] = code, ["value"] = value });
        }

        static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

        static string ReadBody(HttpListenerRequest req)
        {
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
                return r.ReadToEnd();
        }

        JToken ReadJson(string file, JToken empty)
        {
            file = Path.Combine(Root, file);
            return File.Exists(file) ? JToken.Parse(File.ReadAllText(file)) : empty;
        }

        static void WriteJson(string file, JToken data) => File.WriteAllText(file, data.ToString(Formatting.Indented));

        HashSet<string> ReadLines(string file)
        {
            file = Path.Combine(Root, file);
            return new HashSet<string>(File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0) : new string[0]);
        }

        // multipart/form-data: part name -> (file name, content)
        static Dictionary<string, Tuple<string, byte[]>> ReadMultipart(HttpListenerRequest req)
        {
            var result = new Dictionary<string, Tuple<string, byte[]>>();
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
                throw new ApiError(400, "invalid", "Expected multipart/form-data.");
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2;   // after CRLF
                int next = IndexOf(body, boundary, start);
                if (next < 0)
                    break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                var content = new byte[next - 2 - (headerEnd + 4)];
                Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                result[HeaderValue(headers, "name")] = Tuple.Create(HeaderValue(headers, "filename"), content);
                pos = next;
            }
            return result;
        }

        static string HeaderValue(string headers, string key)
        {
            foreach (string piece in headers.Split(';', '\r', '\n'))
            {
                string p = piece.Trim();
                if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(key.Length + 1).Trim('"');
            }
            return null;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
