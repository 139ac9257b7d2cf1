// Stand-in for the vendor cloud MT client library (the Garletor.BestMatchService client, contract and domain
// parts that are not in 037, and Garletor.Core's language registry): only the members 037 calls. The clients
// talk to the MT proxy of the cloud platform at the API address 013's sign-in keeps (ILCClient), under "/mt/";
// stubs/MTServer answers there on this machine. Compiled into 037 (WelroVex), because these client types take
// 037's contracts and domain types and 037's code takes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Garletor.BestMatchService.Common;
using Garletor.BestMatchService.Common.Domain;
using Garletor.BestMatchService.Contracts.Translation;
using Garletor.BestMatchService.Contracts.Translation.V2;
using Garletor.BestMatchService.Contracts.MTProxy.To;
using Garletor.BestMatchService.Contracts.MTProxy.To.V2;

namespace CloudPlatform.Common
{
    /// <summary>The signed-in cloud connection a client works through: API address and Bearer token.</summary>
    public interface ILCClient
    {
        string GetApiUrl();
        string GetAccessToken();
    }
}

namespace Garletor.BestMatchService.Common
{
    public partial class ApiContext
    {
        public static ApiContext Current { get; } = new ApiContext();
        public TranslationResourcesCache TranslationResourcesCache { get; set; } = new TranslationResourcesCache();
    }

    /// <summary>Engines read once per API address.</summary>
    public class TranslationResourcesCache
    {
        public Dictionary<string, List<TranslationEngine>> Engines { get; } = new Dictionary<string, List<TranslationEngine>>();
    }

    public enum TaskType
    {
        Translation,
        General
    }

    public enum ProviderType
    {
        MT,
        TM,
        Termbase
    }

    /// <summary>Sends JSON requests with the connection's Bearer token; a 401 reply throws AuthenticationException.</summary>
    public abstract class MTProxyClient
    {
        protected readonly CloudPlatform.Common.ILCClient Client;

        protected MTProxyClient(CloudPlatform.Common.ILCClient client)
        {
            Client = client;
        }

        protected T Send<T>(string path, string method, object body)
        {
            var request = (HttpWebRequest)WebRequest.Create(Client.GetApiUrl().TrimEnd('/') + "/mt/" + path);
            request.Method = method;
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + Client.GetAccessToken();
            request.Accept = "application/json";
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.ContentType = "application/json";
                using (var s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new System.Security.Authentication.AuthenticationException(e.Message, e);
            }
        }
    }
}

namespace Garletor.BestMatchService.Client.Account
{
    public class TranslationResourcesServiceClient : MTProxyClient
    {
        readonly TranslationResourcesCache Cache;

        public TranslationResourcesServiceClient(TranslationResourcesCache cache, CloudPlatform.Common.ILCClient client) : base(client)
        {
            Cache = cache ?? new TranslationResourcesCache();
        }

        public List<TranslationEngine> GetTranslationEngines()
        {
            string key = Client.GetApiUrl();
            List<TranslationEngine> engines;
            if (Cache.Engines.TryGetValue(key, out engines))
                return engines;
            var response = Send<TranslationEnginesResponse>("v2/engines", "GET", null);
            engines = new List<TranslationEngine>();
            foreach (TranslationEngineContract contract in response.Items)
                engines.Add(new TranslationEngine(contract));
            Cache.Engines[key] = engines;
            return engines;
        }
    }
}

namespace Garletor.BestMatchService.Client.MTProxy.V2
{
    public class RemoteTodServiceClient : MTProxyClient
    {
        public RemoteTodServiceClient(CloudPlatform.Common.ILCClient client) : base(client) { }

        public TranslationResponse Translate(TranslationRequest request)
        {
            return Send<TranslationResponse>("v2/translations", "POST", request);
        }
    }

    public static class ResourceTemplate
    {
        /// <summary>One paragraph holding one text; "{{text}}" is replaced by the JSON-escaped source.</summary>
        public const string TextTranslationBCMTemplate =
            "{\"files\":[{\"paragraphUnits\":[{\"source\":{\"children\":[{\"type\":\"paragraph\",\"children\":[{\"type\":\"text\",\"text\":\"{{text}}\"}]}]}}]}]}";
    }
}

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class TranslationContentContract
    {
        public string InputFormat { get; set; }
        public string[] Text { get; set; }
    }

    public class TranslationDefinitionContract
    {
        public List<ResourceDefinitionContract> Resources { get; set; }
        public TranslationSettingsContract Settings { get; set; }
    }

    public class TranslationResultContract
    {
        public List<TranslationProposalContract> Translations { get; set; }
    }

    public class TranslationProposalContract
    {
        public TranslationContentTextContract TranslationProposal { get; set; }
    }

    public class TranslationContentTextContract
    {
        public string Text { get; set; }
    }

    public enum LookupType
    {
        Default,
        Fuzzy,
        Exact
    }
}

namespace Garletor.BestMatchService.Contracts.TranslationService
{
    public class TranslationServiceInfo
    {
    }
}

namespace Garletor.BestMatchService.Common.Caches
{
    /// <summary>Culture names of the service's language codes, e.g. "en" → "en-US".</summary>
    public class LanguageCodesMappingCache
    {
        public Dictionary<string, string> CultureNames { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}

namespace Garletor.BestMatchService.Common.Domain
{
    public enum EngineType
    {
        Unknown,
        Baseline,
        Custom,
        Vertical,
        Adaptive,
        Neural
    }

    public class LanguagePair
    {
        public Language Source { get; set; }
        public Language Target { get; set; }

        public LanguagePair() { }

        public LanguagePair(LanguagePairContract contract) : this(contract, null) { }

        public LanguagePair(LanguagePairContract contract, Caches.LanguageCodesMappingCache cache)
        {
            Source = ToLanguage(contract.Source, cache);
            Target = ToLanguage(contract.Target, cache);
        }

        static Language ToLanguage(string code, Caches.LanguageCodesMappingCache cache)
        {
            string name;
            if (cache == null || !cache.CultureNames.TryGetValue(code, out name))
                name = code;
            return new Language(new Garletor.Core.Globalization.Language(CultureInfo.GetCultureInfo(name)));
        }
    }
}

namespace Garletor.Core.Globalization
{
    public class Language
    {
        public Language(CultureInfo culture)
        {
            CultureInfo = culture;
        }

        public CultureInfo CultureInfo { get; }
        public string EnglishName => CultureInfo.EnglishName;
        public string DisplayName => CultureInfo.DisplayName;
    }
}
