// Stand-in for the machine-translation web services the providers of 037 call, which can't be had here: a small
// HttpListener server on this machine answering
//   <base>/google/.../v2            Google Translate v2 (q, target, source, key): {"data":{"translations":[...]}}
//   <base>/azure/sts/v1.0/issueToken  Azure token for the subscription key (Ocp-Apim-Subscription-Key)
//   <base>/azure/languages, /azure/translate  Azure Translator v3 (Bearer token from issueToken)
//   <base>/mt/v2/engines            the cloud MT proxy's engines of the account (Bearer token)
//   <base>/mt/v2/translations       the cloud MT proxy's translation of a json-bcm document (Bearer token)
// Translations are computed from the request: "[<target language>] <source text>". Data folder (shared with
// stubs/CloudApiServer), one entry a line: tokens.txt (the MT proxy's Bearer tokens), google-keys.txt (Google
// API keys), azure-keys.txt (Azure subscription keys), azure-languages.txt (Azure language codes); and
// mt-engines.json (JSON array of engines: id, type, label, features, languagePair {source, target}). Azure
// takes only the tokens its issueToken handed out. It may listen on the same port as CloudApiServer.
// Start: MTServer.exe <data folder> [port]  (listens on http://127.0.0.1:<port>/mt/, /google/, /azure/, default 5080,
// and starts stubs/CloudApiServer on the same port for the sign-in)
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace MTServer
{
    public class MTServer
    {
        readonly string Root;
        readonly HttpListener Listener = new HttpListener();
        readonly System.Collections.Generic.HashSet<string> AzureTokens = new System.Collections.Generic.HashSet<string>();

        /// <summary>Requests received, "METHOD path?query", for the tests.</summary>
        public System.Collections.Generic.List<string> Requests { get; } = new System.Collections.Generic.List<string>();

        public MTServer(string dataFolder, string baseUrl)
        {
            Root = Path.GetFullPath(dataFolder);
            Listener.Prefixes.Add(baseUrl.TrimEnd('/') + "/mt/");
            Listener.Prefixes.Add(baseUrl.TrimEnd('/') + "/google/");
            Listener.Prefixes.Add(baseUrl.TrimEnd('/') + "/azure/");
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MTServer <data folder> [port]");
                return 1;
            }
            string baseUrl = $"http://127.0.0.1:{(args.Length > 1 ? args[1] : "5080")}/";
            // the cloud API beside the MT proxy, on the same port: sign-in and accounts come from it
            new CloudApiServer.CloudApiServer(args[0], baseUrl).Start();
            new MTServer(args[0], baseUrl).Start();
            Console.WriteLine($"serving {args[0]} on {baseUrl} (cloud API), {baseUrl}mt/, {baseUrl}google/, {baseUrl}azure/");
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
            Listener.Close();
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            lock (Requests)
                Requests.Add(req.HttpMethod + " " + req.Url.PathAndQuery);
            try
            {
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                if (path.Contains("/google/"))
                    Google(ctx, body);
                else if (path.Contains("/azure/"))
                    Azure(ctx, body);
                else if (!Authorized(req))
                    Reply(ctx, 401, new JObject { ["message"] = "invalid token" });
                else if (path.EndsWith("/mt/v2/engines") && req.HttpMethod == "GET")
                    Reply(ctx, 200, new JObject { ["items"] = Engines() });
                else if (path.EndsWith("/mt/v2/translations") && req.HttpMethod == "POST")
                    Translate(ctx, JObject.Parse(body));
                else
                    Reply(ctx, 404, new JObject { ["message"] = "not found" });
            }
            catch (Exception e)
            {
                Reply(ctx, 400, new JObject { ["message"] = e.Message });
            }
        }

        /// <summary>The trimmed lines of a file of the data folder (none if it is missing).</summary>
        string[] Lines(string name)
        {
            string file = Path.Combine(Root, name);
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray() : new string[0];
        }

        bool Authorized(HttpListenerRequest req)
        {
            string auth = req.Headers["Authorization"] ?? "";
            return auth.StartsWith("Bearer ") && Lines("tokens.txt").Contains(auth.Substring(7).Trim());
        }

        JArray Engines()
        {
            string file = Path.Combine(Root, "mt-engines.json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
        }

        static string Translation(string target, string text)
        {
            return "[" + target + "] " + text;
        }

        // Google v2: parameters in the query (GET) or form body (POST); every q gets its translation.
        void Google(HttpListenerContext ctx, string body)
        {
            var query = System.Web.HttpUtility.ParseQueryString(ctx.Request.Url.Query);
            if (ctx.Request.HttpMethod == "POST" && body.Length > 0 && !body.TrimStart().StartsWith("{"))
                query.Add(System.Web.HttpUtility.ParseQueryString(body));
            if (string.IsNullOrEmpty(query["key"]))
            {
                Reply(ctx, 403, new JObject { ["error"] = new JObject { ["code"] = 403, ["message"] = "The request is missing a valid API key." } });
                return;
            }
            if (!Lines("google-keys.txt").Contains(query["key"]))
            {
                const string invalid = "API key not valid. Please pass a valid API key.";
                Reply(ctx, 400, new JObject { ["error"] = new JObject { ["code"] = 400, ["message"] = invalid,
                    ["errors"] = new JArray(new JObject { ["message"] = invalid, ["domain"] = "global", ["reason"] = "badRequest" }), ["status"] = "INVALID_ARGUMENT" } });
                return;
            }
            string target = query["target"];
            if (string.IsNullOrEmpty(target))
            {
                Reply(ctx, 400, new JObject { ["error"] = new JObject { ["code"] = 400, ["message"] = "Missing target language." } });
                return;
            }
            var translations = new JArray((query.GetValues("q") ?? new string[0])
                .Select(q => new JObject { ["translatedText"] = Translation(target, q) }));
            Reply(ctx, 200, new JObject { ["data"] = new JObject { ["translations"] = translations } });
        }

        // Azure Translator v3: issueToken hands out a token for a known subscription key; languages and
        // translations need one it handed out.
        void Azure(HttpListenerContext ctx, string body)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            if (path.EndsWith("/sts/v1.0/issueToken"))
            {
                string key = req.Headers["Ocp-Apim-Subscription-Key"];
                if (string.IsNullOrEmpty(key) || !Lines("azure-keys.txt").Contains(key))
                    Reply(ctx, 401, new JObject { ["error"] = new JObject { ["code"] = "401", ["message"] = "Access denied due to invalid subscription key." } });
                else
                {
                    string token = Guid.NewGuid().ToString("N");
                    lock (AzureTokens)
                        AzureTokens.Add(token);
                    ReplyText(ctx, 200, token);
                }
                return;
            }
            string auth = req.Headers["Authorization"] ?? "";
            bool issued;
            lock (AzureTokens)
                issued = auth.StartsWith("Bearer ") && AzureTokens.Contains(auth.Substring(7));
            if (!issued)
            {
                Reply(ctx, 401, new JObject { ["error"] = new JObject { ["code"] = "401000", ["message"] = "invalid token" } });
                return;
            }
            string[] codes = Lines("azure-languages.txt");
            if (path.EndsWith("/languages"))
                Reply(ctx, 200, new JObject { ["translation"] = new JObject(codes.Select(c => new JProperty(c, new JObject { ["name"] = c, ["nativeName"] = c, ["dir"] = "ltr" }))) });
            else if (path.EndsWith("/translate") && req.HttpMethod == "POST")
            {
                string to = req.QueryString["to"];
                if (!codes.Contains(to) || !codes.Contains(req.QueryString["from"]))
                {
                    Reply(ctx, 400, new JObject { ["error"] = new JObject { ["code"] = "400036", ["message"] = "The target language is not valid." } });
                    return;
                }
                Reply(ctx, 200, new JArray(JArray.Parse(body).Select(t => new JObject
                {
                    ["translations"] = new JArray(new JObject { ["text"] = Translation(to, (string)t["Text"]), ["to"] = to })
                })));
            }
            else
                Reply(ctx, 404, new JObject { ["message"] = "not found" });
        }

        static void ReplyText(HttpListenerContext ctx, int status, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.OutputStream.Close();
        }

        // MT proxy: the engine must be one of the account's, for the request's language pair; each json-bcm
        // document comes back with a target holding the translated text of its source.
        void Translate(HttpListenerContext ctx, JObject request)
        {
            string engineId = (string)request.SelectToken("Definition.Resources[0].ResourceId");
            string source = (string)request.SelectToken("LanguagePair.Source");
            string target = (string)request.SelectToken("LanguagePair.Target");
            JToken engine = Engines().FirstOrDefault(e => (string)e["id"] == engineId);
            if (engine == null || !string.Equals((string)engine.SelectToken("languagePair.source"), source, StringComparison.OrdinalIgnoreCase)
                || !string.Equals((string)engine.SelectToken("languagePair.target"), target, StringComparison.OrdinalIgnoreCase))
            {
                Reply(ctx, 400, new JObject { ["message"] = "engine " + engineId + " does not translate " + source + " to " + target });
                return;
            }
            var results = new JArray();
            foreach (string text in request.SelectToken("Content.Text").Values<string>())
            {
                JObject bcm = JObject.Parse(text);
                foreach (JObject unit in bcm.SelectTokens("files[*].paragraphUnits[*]"))
                {
                    JToken targetTree = unit["source"].DeepClone();
                    foreach (JObject node in targetTree.SelectTokens("..children[*]").OfType<JObject>().Where(n => (string)n["type"] == "text").ToList())
                        node["text"] = Translation(target, (string)node["text"]);
                    unit["target"] = targetTree;
                }
                results.Add(new JObject
                {
                    ["Translations"] = new JArray(new JObject { ["TranslationProposal"] = new JObject { ["Text"] = bcm.ToString(Formatting.None) } })
                });
            }
            Reply(ctx, 200, new JObject { ["LanguagePair"] = request["LanguagePair"], ["Results"] = results });
        }

        static void Reply(HttpListenerContext ctx, int status, JToken json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.OutputStream.Close();
        }
    }
}
