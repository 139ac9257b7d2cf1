// Stand-in for the TM server (its REST API) on this machine: serves the file TMs of a folder (the TM
// stand-in's format, one TM a file; its path on the server is "/" + file name without extension) under the
// health, sign-in, TM, field template, search and translation unit endpoints the TM client calls. The sign-in
// checks the user against users.txt ("user TAB password" a line; basic credentials) and hands out a token;
// the TM endpoints take the tokens it handed out and those of tokens.txt (one bearer token a line; single
// sign-on); without users.txt any caller is let in (Windows sign-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Garletor.Core.Bcm.BcmModel;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.LanguagePlatform.TranslationMemoryApi;
using Garletor.TmService.Sdk;
using Garletor.TmService.Sdk.Model;
using Garletor.TmService.Sdk.Model.Search;
using Garletor.TmService.Sdk.Model.Search.Settings;
using Newtonsoft.Json;

namespace TmServer
{
    public class Server : IDisposable
    {
        readonly string _folder;
        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();
        readonly HashSet<string> _signedIn = new HashSet<string>();

        /// <summary>Serves the folder at http://127.0.0.1:&lt;port&gt;/ (and http://localhost:&lt;port&gt;/).</summary>
        public Server(string folder, int port)
        {
            _folder = folder;
            Address = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Address);
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Address { get; private set; }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("TmServer <folder> <port>");
                return 2;
            }
            using (Server server = new Server(args[0], int.Parse(args[1])))
            {
                Console.WriteLine("TM server on " + server.Address + " serving " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        static Guid IdOf(string name)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant())));
        }

        IEnumerable<string> Files
        {
            get { return Directory.GetFiles(_folder, "*.tm").OrderBy(f => f); }
        }

        string FileOf(Guid id)
        {
            string file = Files.FirstOrDefault(f => IdOf(Path.GetFileNameWithoutExtension(f)) == id);
            if (file == null)
                throw new KeyNotFoundException("No translation memory " + id);
            return file;
        }

        static TranslationMemory Describe(string file, FileBasedTranslationMemory tm)
        {
            Guid id = IdOf(Path.GetFileNameWithoutExtension(file));
            return new TranslationMemory
            {
                TranslationMemoryId = id,
                Name = tm.Name,
                Description = tm.Description,
                Copyright = tm.Copyright,
                CreatedOn = tm.CreationDate,
                Recognizers = tm.Recognizers.ToString(),
                ContainerId = id,
                FieldTemplateId = id,
                Location = "/",
                LanguageDirections = new List<RestLanguageDirection>
                {
                    new RestLanguageDirection
                    {
                        LanguageDirectionId = id,
                        Source = tm.LanguageDirection.SourceLanguage.Name,
                        Target = tm.LanguageDirection.TargetLanguage.Name,
                        TuCount = tm.LanguageDirection.GetTranslationUnitCount()
                    }
                }
            };
        }

        static RestFieldValueType RestType(FieldValueType type)
        {
            switch (type)
            {
                case FieldValueType.SingleString: return RestFieldValueType.SignleValueText;
                case FieldValueType.MultipleString: return RestFieldValueType.MultiValueText;
                case FieldValueType.DateTime: return RestFieldValueType.DateTime;
                case FieldValueType.SinglePicklist: return RestFieldValueType.SingleValuePickList;
                case FieldValueType.MultiplePicklist: return RestFieldValueType.MultiValuePickList;
                case FieldValueType.Integer: return RestFieldValueType.Integer;
                default: return RestFieldValueType.Unknown;
            }
        }

        static List<RestField> Fields(FileBasedTranslationMemory tm)
        {
            return tm.FieldDefinitions.Select(f => new RestField
            {
                FieldId = IdOf(f.Name),
                Name = f.Name,
                Type = RestType(f.ValueType),
                Values = f.PicklistItems.Select(i => new RestFieldValueItem { Id = IdOf(i.Name), Name = i.Name }).ToList()
            }).ToList();
        }

        static SearchSettings Settings(SearchMode mode, int minScore, int maxResults, IEnumerable<RestPenalty> penalties)
        {
            SearchSettings settings = new SearchSettings { Mode = mode, MinScore = minScore, MaxResults = maxResults };
            foreach (RestPenalty p in penalties ?? new RestPenalty[0])
            {
                PenaltyType type;
                if (Enum.TryParse(p.PenaltyType, out type))
                    settings.AddPenalty(type, p.Malus);
            }
            return settings;
        }

        static Document DocumentOf(TranslationUnit tu)
        {
            Document document = new Document { SourceLanguageCode = tu.SourceSegment?.CultureName, TargetLanguageCode = tu.TargetSegment?.CultureName };
            document.TranslationUnits.Add(tu);
            return document;
        }

        static RestSearchResults RestResults(SearchResults results)
        {
            return new RestSearchResults
            {
                MultipleTranslations = results.MultipleTranslations,
                Results = results.Select(r => new RestSearchResult
                {
                    MemoryTranslationUnit = DocumentOf(r.MemoryTranslationUnit),
                    ScoringResult = new RestScoringResult
                    {
                        BaseScore = r.ScoringResult.BaseScore,
                        AppliedPenalties = r.ScoringResult.AppliedPenalties.Select(p => new RestAppliedPenalty { FilterName = p.FilterName, Malus = p.Malus, Type = p.Type.ToString() }).ToList()
                    }
                }).ToList()
            };
        }

        static RestImportResult RestResult(ImportResult result)
        {
            return new RestImportResult { Action = result.Action.ToString(), ErrorCode = result.ErrorCode.ToString(), TranslationUnitId = result.TuId == null ? Guid.Empty : result.TuId.Guid };
        }

        /// <summary>The import settings a client sends: update mode and the field values set on each unit (typed by the TM's fields).</summary>
        static ImportSettings ImportSettingsOf(RestImportSettings rest, FileBasedTranslationMemory tm)
        {
            ImportSettings settings = new ImportSettings
            {
                CheckMatchingSublanguages = rest.CheckMatchingSublanguages,
                ExistingTUsUpdateMode = (ImportSettings.TUUpdateMode)Enum.Parse(typeof(ImportSettings.TUUpdateMode), rest.ExistingTUsUpdateMode.ToString())
            };
            if (rest.FieldValues != null && rest.FieldValues.Count > 0)
            {
                settings.ProjectSettings = new FieldValues();
                foreach (RestFieldValue value in rest.FieldValues)
                {
                    FieldDefinition definition = tm.FieldDefinitions.FirstOrDefault(f => string.Equals(f.Name, value.FieldName, StringComparison.OrdinalIgnoreCase));
                    FieldValue field = FieldValues.Create(value.FieldName, definition != null ? definition.ValueType : FieldValueType.MultipleString);
                    foreach (string v in value.Values ?? new List<string>())
                        field.Add(v);
                    settings.ProjectSettings.Add(field);
                }
            }
            return settings;
        }

        /// <summary>A token for the user and password of the basic credentials, null when users.txt has no such pair.</summary>
        string SignIn(HttpListenerRequest request)
        {
            string users = Path.Combine(_folder, "users.txt"), header = request.Headers["Authorization"] ?? string.Empty;
            if (File.Exists(users))
            {
                string pair = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : null;
                if (!File.ReadAllLines(users).Any(l => l.Replace('\t', ':') == pair))
                    return null;
            }
            string token = Guid.NewGuid().ToString("N");
            lock (_signedIn)
                _signedIn.Add(token);
            return token;
        }

        bool SignedIn(HttpListenerRequest request)
        {
            if (!File.Exists(Path.Combine(_folder, "users.txt")))
                return true;
            string header = request.Headers["Authorization"] ?? string.Empty, tokens = Path.Combine(_folder, "tokens.txt");
            if (!header.StartsWith("Bearer "))
                return false;
            lock (_signedIn)
                if (_signedIn.Contains(header.Substring(7)))
                    return true;
            return File.Exists(tokens) && File.ReadAllLines(tokens).Contains(header.Substring(7));
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            object answer;
            try
            {
                string path = request.Url.AbsolutePath.Trim('/');
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path == "api/resource-management/v1/health")
                    answer = new { Status = "OK", VersionInfo = new { TmService = "3.0.0.0" } };
                else if (path == "authentication/api/signin" && request.HttpMethod == "POST")
                {
                    answer = SignIn(request);
                    if (answer == null)
                    {
                        status = 401;
                        answer = "Wrong user name or password";
                    }
                }
                else if (!path.StartsWith("api/tmservice/"))
                {
                    status = 404;
                    answer = "Not found";
                }
                else if (!SignedIn(request))
                {
                    status = 401;
                    answer = "Not signed in";
                }
                else
                {
                    lock (_lock)
                        answer = TmService(request.HttpMethod, path.Substring("api/tmservice/".Length).Split('/').Select(Uri.UnescapeDataString).ToArray(), request, body);
                }
            }
            catch (KeyNotFoundException e)
            {
                status = 404;
                answer = e.Message;
            }
            catch (Exception e)
            {
                status = 400;
                answer = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer, TmServiceRestClient.JsonSettings));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        T Read<T>(string body)
        {
            return JsonConvert.DeserializeObject<T>(body, TmServiceRestClient.JsonSettings);
        }

        object TmService(string method, string[] p, HttpListenerRequest request, string body)
        {
            switch (p[0])
            {
                case "resources":
                    {
                        string name = request.QueryString["path"].Trim('/').Split('/').Last();
                        if (!Files.Any(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)))
                            throw new KeyNotFoundException("No translation memory " + request.QueryString["path"]);
                        return IdOf(name).ToString();
                    }
                case "fieldtemplates":
                    {
                        FileBasedTranslationMemory tm = new FileBasedTranslationMemory(FileOf(Guid.Parse(p[1])));
                        if (p.Length > 2)
                            return Fields(tm);
                        return new FieldTemplate { FieldTemplateId = Guid.Parse(p[1]), Name = tm.Name, Location = "/", Fields = Fields(tm), IsTmSpecific = true };
                    }
                case "containers":
                    return new RestContainer { ContainerId = Guid.Parse(p[1]), DisplayName = "Container", DatabaseName = "Files", Location = "/" };
            }
            if (p[1] == "query")
            {
                TranslationMemoryQuery query = Read<TranslationMemoryQuery>(body);
                List<TranslationMemory> all = Files.Select(f => Describe(f, new FileBasedTranslationMemory(f))).ToList();
                return new RestPagedResponse<TranslationMemory> { Count = all.Count, Items = all.Skip(query.Skip).Take(query.Top > 0 ? query.Top : int.MaxValue).ToList() };
            }
            string file = FileOf(Guid.Parse(p[1]));
            FileBasedTranslationMemory memory = new FileBasedTranslationMemory(file);
            FileBasedTranslationMemoryLanguageDirection direction = memory.LanguageDirection;
            if (p.Length == 2)
                return Describe(file, memory);
            if (p[2] == "tus")
            {
                if (method == "PUT")
                    return Read<RestUpdateBcmTranslationUnitUsingId>(body).Document.TranslationUnits.Select(tu => RestResult(direction.UpdateTranslationUnit(tu))).ToList();
                RestBcmTranslationUnit add = Read<RestBcmTranslationUnit>(body);
                ImportSettings settings = ImportSettingsOf(add.Settings, memory);
                return add.Document.TranslationUnits.Select(tu => RestResult(direction.AddTranslationUnit(tu, settings))).ToList();
            }
            if (p.Length == 5 && p[4] == "count")
                return direction.GetTranslationUnitCount();
            switch (p[5])
            {
                case "text":
                    {
                        RestTextSearch search = Read<RestTextSearch>(body);
                        return RestResults(direction.SearchText(Settings(search.Settings.Mode, search.Settings.MinScore, search.Settings.MaxResults, search.Settings.Penalties), search.SearchText));
                    }
                case "concordance":
                    {
                        RestConcordanceSearch search = Read<RestConcordanceSearch>(body);
                        SearchMode mode = search.IsTargetConcordanceSearch ? SearchMode.TargetConcordanceSearch : SearchMode.ConcordanceSearch;
                        return RestResults(direction.SearchText(Settings(mode, search.Settings.MinScore, search.Settings.MaxResults, search.Settings.Penalties), search.SearchText));
                    }
                default:
                    {
                        RestDocumentSearch search = Read<RestDocumentSearch>(body);
                        SearchSettings settings = Settings(search.Settings.Mode, search.Settings.MinScore, search.Settings.MaxResults, search.Settings.Penalties);
                        return search.SearchDocument.TranslationUnits.Select(tu => RestResults(direction.SearchSegment(settings, tu.SourceSegment))).ToList();
                    }
            }
        }
    }
}
