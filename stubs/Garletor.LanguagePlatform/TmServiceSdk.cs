// Stand-in for the TM server's REST client SDK (Garletor.TmService.Sdk): the REST models and a client that
// sends them as JSON to the server address the add-in's settings give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Garletor.Core.Bcm.BcmModel;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.TmService.Sdk.Model;
using Garletor.TmService.Sdk.Model.Search;
using Garletor.TmService.Sdk.Model.Search.Settings;
using Newtonsoft.Json;

namespace Garletor.TmService.Sdk.Model
{
    public class RestMetadata
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }

    public class RestLanguageDirection
    {
        public Guid LanguageDirectionId { get; set; }
        public string Source { get; set; }
        public string Target { get; set; }
        public int? TuCount { get; set; }
    }

    public class TranslationMemory
    {
        public Guid TranslationMemoryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Copyright { get; set; }
        public string Recognizers { get; set; }
        public Guid ContainerId { get; set; }
        public Guid FieldTemplateId { get; set; }
        public string Location { get; set; }
        public List<RestLanguageDirection> LanguageDirections { get; set; } = new List<RestLanguageDirection>();
        public List<RestMetadata> Metadata { get; set; }
    }

    /// <summary>One page of TMs: at most Top, after Skip.</summary>
    public class TranslationMemoryQuery
    {
        public int Top { get; set; }
        public int Skip { get; set; }
        public bool IncludeProjectTms { get; set; }
        public bool IncludeSubLocations { get; set; }
        public string Location { get; set; }
        public string OwnerId { get; set; }
        public string[] SourceLanguageCodes { get; set; }
        public string[] TargetLanguageCodes { get; set; }
    }

    public class RestPagedResponse<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int Count { get; set; }
    }

    public enum RestFieldValueType { Unknown = 0, SignleValueText, MultiValueText, DateTime, SingleValuePickList, MultiValuePickList, Integer }

    public class RestFieldValueItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class RestField
    {
        public Guid FieldId { get; set; }
        public string Name { get; set; }
        public RestFieldValueType Type { get; set; }
        public List<RestFieldValueItem> Values { get; set; } = new List<RestFieldValueItem>();
    }

    public class RestFieldTemplate
    {
        public Guid FieldTemplateId { get; set; }
        public string Location { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<RestField> Fields { get; set; } = new List<RestField>();
        public bool? IsTmSpecific { get; set; }
    }

    public class FieldTemplate : RestFieldTemplate
    {
    }

    public class RestContainer
    {
        public Guid ContainerId { get; set; }
        public string DisplayName { get; set; }
        public string DatabaseName { get; set; }
        public string Location { get; set; }
    }

    public class RestFieldValue
    {
        public string FieldName { get; set; }
        public List<string> Values { get; set; }
    }

    public class RestImportResult
    {
        public string Action { get; set; }
        public string ErrorCode { get; set; }
        public Guid TranslationUnitId { get; set; }
    }

    public enum RestConfirmationLevel { Unknown = 0, Draft, Translated, RejectedTranslation, ApprovedTranslation, RejectedSignOff, ApprovedSignOff }
    public enum RestFieldUpdateMode { Merge = 0, Overwrite, LeaveUnchanged }
    public enum RestTUUpdateMode { AddNew = 0, Overwrite, LeaveUnchanged, KeepMostRecent, OverwriteCurrent }
    public enum RestNewFieldsOption { AddToSetup = 0, Ignore, SkipTranslationUnit, Error }
    public enum RestImportTUProcessingMode { ProcessCleanedTUOnly = 0, ProcessRawTUOnly, ProcessBothTUs }

    public class RestImportSettings
    {
        public bool CheckMatchingSublanguages { get; set; }
        public RestConfirmationLevel[] ConfirmationLevels { get; set; }
        public RestFieldUpdateMode ExistingFieldsUpdateMode { get; set; }
        public RestTUUpdateMode ExistingTUsUpdateMode { get; set; }
        public List<RestFieldValue> FieldValues { get; set; }
        public int MinimumAlignmentQuality { get; set; }
        public RestNewFieldsOption? NewFieldsBehaviour { get; set; }
        public RestImportTUProcessingMode? TuProcessingMode { get; set; }
        public RestFilterExpression Filter { get; set; }
        public bool ImportAsPlainText { get; set; }
    }

    public class RestBcmTranslationUnit
    {
        public Document Document { get; set; }
        public RestImportSettings Settings { get; set; }
    }

    public class RestUpdateBcmTranslationUnitUsingId
    {
        public Document Document { get; set; }
    }
}

namespace Garletor.TmService.Sdk.Model.Search.Settings
{
    public class RequestField
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <summary>A filter expression in its text form with the fields it names.</summary>
    public class RestFilterExpression
    {
        public string Expression { get; set; }
        public List<RequestField> Fields { get; set; }
    }

    public class RestFilter
    {
        public string Name { get; set; }
        public int Penalty { get; set; }
        public RestFilterExpression Expression { get; set; }
    }

    public class RestPenalty
    {
        public int Malus { get; set; }
        public string PenaltyType { get; set; }
    }

    public class RestSortCriterium
    {
        public string Direction { get; set; }
        public string FieldName { get; set; }
    }

    public class RestSortSpecification
    {
        public List<RestSortCriterium> Criteria { get; set; } = new List<RestSortCriterium>();
    }

    public enum RestCurrencySymbolPosition { NextToSymbol = 0, BeforeNumber }
    public enum RestLocalizationParametersSource { FromDocument = 0, UseAutoLocalizationSettings }
    public enum RestUnitSeparationMode { None = 0, Space, Tag, Character }

    [Flags]
    public enum RestBuiltinRecognizers
    {
        RecognizeNone = 0, RecognizeDates = 1, RecognizeTimes = 2, RecognizeNumbers = 4, RecognizeAcronyms = 8,
        RecognizeVariables = 16, RecognizeMeasurements = 32, RecognizeAlphaNumeric = 64
    }

    public class RestAutoLocalizationSettings
    {
        public string LongDatePattern { get; set; }
        public string ShortDatePattern { get; set; }
        public string LongTimePattern { get; set; }
        public string ShortTimePattern { get; set; }
        public RestUnitSeparationMode UnitSeparationMode { get; set; }
        public string UnitSeparator { get; set; }
        public RestLocalizationParametersSource LocalizationParametersSource { get; set; }
        public RestBuiltinRecognizers DisabledRecognizers { get; set; }
        public string NumberGroupSeparator { get; set; }
        public string NumberDecimalSeparator { get; set; }
        public string CurrencyGroupSeparator { get; set; }
        public string CurrencyDecimalSeparator { get; set; }
        public RestCurrencySymbolPosition? CurrencySymbolPosition { get; set; }
        public bool FormatCurrencyPositionUniformly { get; set; }
        public bool FormatCurrencySeparatorsUniformly { get; set; }
        public bool FormatDateTimeUniformly { get; set; }
        public bool FormatNumberSeparatorsUniformly { get; set; }
    }

    public class RestSearchSettings
    {
        public List<RestPenalty> Penalties { get; set; }
        public int MinScore { get; set; }
        public int MaxResults { get; set; }
        public bool IncludeTokens { get; set; }
        public bool IncludeAlignmentData { get; set; }
        public bool AdvancedTokenizationLegacyScoring { get; set; }
        public SearchMode Mode { get; set; }
        public RestSortSpecification SortSpecification { get; set; }
        public List<RestFilter> Filters { get; set; }
        public RestFilterExpression HardFilter { get; set; }
        public RestAutoLocalizationSettings AutoLocalizationSettings { get; set; }
    }

    public class RestConcordanceSearchSettings
    {
        public List<RestPenalty> Penalties { get; set; }
        public int MinScore { get; set; }
        public int MaxResults { get; set; }
        public List<RestFilter> Filters { get; set; }
        public RestFilterExpression HardFilter { get; set; }
    }
}

namespace Garletor.TmService.Sdk.Model.Search
{
    public class RestTextSearch
    {
        public string SearchText { get; set; }
        public RestSearchSettings Settings { get; set; }
    }

    public class RestConcordanceSearch
    {
        public string SearchText { get; set; }
        public bool IsTargetConcordanceSearch { get; set; }
        public RestConcordanceSearchSettings Settings { get; set; }
    }

    public class RestDocumentSearch
    {
        public Document SearchDocument { get; set; }
        public RestSearchSettings Settings { get; set; }
        public bool[] Mask { get; set; }
    }

    public class RestWordCounts
    {
        public int Characters { get; set; }
        public int Segments { get; set; }
        public int Words { get; set; }
        public int Tags { get; set; }
        public int Placeables { get; set; }
    }

    public class RestPlaceable
    {
        public int SourceTokenIndex { get; set; }
        public int TargetTokenIndex { get; set; }
        public string Type { get; set; }
    }

    public class RestPlaceableAssociation
    {
        public RestPlaceable Document { get; set; }
        public RestPlaceable Memory { get; set; }
    }

    public class RestContextData
    {
        public long LeftSource { get; set; }
        public long LeftTarget { get; set; }
    }

    public class RestAppliedPenalty
    {
        public string FilterName { get; set; }
        public int Malus { get; set; }
        public string Type { get; set; }
    }

    public class RestEditDistanceItem
    {
        public double Costs { get; set; }
        public int MoveSourceTarget { get; set; }
        public int MoveTargetSource { get; set; }
        public string Operation { get; set; }
        public string Resolution { get; set; }
        public int Source { get; set; }
        public int Target { get; set; }
    }

    public class RestEditDistance
    {
        public int SourceObjectCount { get; set; }
        public int TargetObjectCount { get; set; }
        public double Distance { get; set; }
        public List<RestEditDistanceItem> Items { get; set; } = new List<RestEditDistanceItem>();
    }

    public class RestSegmentPosition
    {
        public int Index { get; set; }
        public int Position { get; set; }
    }

    public class RestSegmentRange
    {
        public RestSegmentPosition From { get; set; }
        public RestSegmentPosition Into { get; set; }
    }

    public class RestScoringResult
    {
        public List<RestAppliedPenalty> AppliedPenalties { get; set; }
        public int BaseScore { get; set; }
        public bool IsStructureContextMatch { get; set; }
        public bool MemoryTagsDeleted { get; set; }
        public int ResolvedPlaceables { get; set; }
        public bool TagMismatch { get; set; }
        public bool TargetSegmentDiffers { get; set; }
        public int TextReplacements { get; set; }
        public int PlaceableFormatChanges { get; set; }
        public RestEditDistance EditDistance { get; set; }
        public List<RestSegmentRange> MatchingConcordanceRanges { get; set; }
        public string TextContextMatch { get; set; }
    }

    public class RestSearchResult
    {
        public Document MemoryTranslationUnit { get; set; }
        public Document TranslationProposal { get; set; }
        public int CascadeEntryIndex { get; set; }
        public RestContextData ContextData { get; set; } = new RestContextData();
        public List<RestPlaceable> MemoryPlaceables { get; set; }
        public List<RestPlaceableAssociation> PlaceableAssociations { get; set; }
        public RestScoringResult ScoringResult { get; set; } = new RestScoringResult();
    }

    public class RestSearchResults
    {
        public bool MultipleTranslations { get; set; }
        public RestWordCounts SourceWordCounts { get; set; }
        public List<RestPlaceable> DocumentPlaceables { get; set; }
        public RestSortSpecification SortOrder { get; set; } = new RestSortSpecification();
        public long SourceHash { get; set; }
        public Document SourceDocument { get; set; }
        public List<RestSearchResult> Results { get; set; } = new List<RestSearchResult>();
    }
}

namespace Garletor.TmService.Sdk.Interfaces
{
    /// <summary>Imported by the add-in; none of its types is called.</summary>
    class Namespace { }
}

namespace Garletor.TmService.Sdk
{
    public enum ServiceLocation { BeforeAuthorization = 0, AfterAuthorization }

    public class ClientSettings
    {
        public ServiceLocation Location { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        /// <summary>Seconds.</summary>
        public int GeneralTimeout { get; set; } = 100;
        public int ImportUploadTimeOut { get; set; } = 300;
        public int TranslationUnitFilterTimeOut { get; set; } = 300;
    }

    /// <summary>The TM service calls the add-in makes.</summary>
    public interface ITmServiceRestClient
    {
        RestPagedResponse<TranslationMemory> GetTranslationMemories(TranslationMemoryQuery query);
        TranslationMemory GetTranslationMemory(Guid translationMemoryId);
        FieldTemplate GetFieldTemplate(Guid fieldTemplateId);
        RestContainer GetContainer(Guid containerId);
        int GetTuCount(Guid translationMemoryId, string source, string target);
        RestSearchResults TextSearch(Guid translationMemoryId, string source, string target, RestTextSearch search);
        RestSearchResults ConcordanceSearch(Guid translationMemoryId, string source, string target, RestConcordanceSearch search);
        List<RestSearchResults> DocumentSearch(Guid translationMemoryId, string source, string target, RestDocumentSearch search);
        List<RestImportResult> AddTranslationUnits(Guid translationMemoryId, RestBcmTranslationUnit tu);
        List<RestImportResult> UpdateTranslationUnits(Guid translationMemoryId, RestUpdateBcmTranslationUnitUsingId tu);
        string GetResourceIdFromPath(string path, string resourceType);
        List<RestField> GetFields(Guid fieldTemplateId);
    }

    /// <summary>
    /// Sends each call as JSON over HTTP to the TM service under the server address
    /// (&lt;address&gt;/api/tmservice/...) with the token of a sign-in or of single sign-on (Windows sign-in: none).
    /// </summary>
    public class TmServiceRestClient : ITmServiceRestClient
    {
        readonly HttpClient _http;

        /// <summary>Integrated Windows sign-in.</summary>
        public TmServiceRestClient(Uri baseAddress, ClientSettings settings)
            : this(new HttpClientHandler { UseDefaultCredentials = true }, baseAddress, settings)
        {
        }

        /// <summary>User name and password: signs in at the server (a refused sign-in throws); the token it hands
        /// out goes with each request.</summary>
        public TmServiceRestClient(Uri baseAddress, string userName, string password, ClientSettings settings)
            : this(new HttpClientHandler(), baseAddress, settings)
        {
            var signIn = new HttpRequestMessage(HttpMethod.Post, "authentication/api/signin");
            signIn.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Send<string>(signIn));
        }

        /// <summary>A token (single sign-on); the handler renews it before it runs out.</summary>
        public TmServiceRestClient(DelegatingHandler loginHandler, Uri baseAddress, string userName, string authToken, int expiresInSeconds, ClientSettings settings)
            : this(Inner(loginHandler), baseAddress, settings)
        {
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
        }

        TmServiceRestClient(HttpMessageHandler handler, Uri baseAddress, ClientSettings settings)
        {
            _http = new HttpClient(handler) { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(settings.GeneralTimeout) };
            if (!string.IsNullOrEmpty(settings.ProductName))
                _http.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(settings.ProductName.Replace(' ', '_'), settings.ProductVersion));
        }

        static HttpMessageHandler Inner(DelegatingHandler handler)
        {
            if (handler.InnerHandler == null)
                handler.InnerHandler = new HttpClientHandler();
            return handler;
        }

        static string Tm(Guid id, string source, string target)
        {
            return "api/tmservice/tms/" + id + "/" + Uri.EscapeDataString(source ?? string.Empty) + "/" + Uri.EscapeDataString(target ?? string.Empty);
        }

        /// <summary>Segment elements and field values travel with their type names.</summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        T Send<T>(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            return Send<T>(request);
        }

        T Send<T>(HttpRequestMessage request)
        {
            HttpResponseMessage response = _http.SendAsync(request).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase + ": " + text);
            return JsonConvert.DeserializeObject<T>(text, JsonSettings);
        }

        public RestPagedResponse<TranslationMemory> GetTranslationMemories(TranslationMemoryQuery query)
        {
            return Send<RestPagedResponse<TranslationMemory>>(HttpMethod.Post, "api/tmservice/tms/query", query);
        }

        public TranslationMemory GetTranslationMemory(Guid translationMemoryId)
        {
            return Send<TranslationMemory>(HttpMethod.Get, "api/tmservice/tms/" + translationMemoryId, null);
        }

        public FieldTemplate GetFieldTemplate(Guid fieldTemplateId)
        {
            return Send<FieldTemplate>(HttpMethod.Get, "api/tmservice/fieldtemplates/" + fieldTemplateId, null);
        }

        public RestContainer GetContainer(Guid containerId)
        {
            return Send<RestContainer>(HttpMethod.Get, "api/tmservice/containers/" + containerId, null);
        }

        public int GetTuCount(Guid translationMemoryId, string source, string target)
        {
            return Send<int>(HttpMethod.Get, Tm(translationMemoryId, source, target) + "/count", null);
        }

        public RestSearchResults TextSearch(Guid translationMemoryId, string source, string target, RestTextSearch search)
        {
            return Send<RestSearchResults>(HttpMethod.Post, Tm(translationMemoryId, source, target) + "/search/text", search);
        }

        public RestSearchResults ConcordanceSearch(Guid translationMemoryId, string source, string target, RestConcordanceSearch search)
        {
            return Send<RestSearchResults>(HttpMethod.Post, Tm(translationMemoryId, source, target) + "/search/concordance", search);
        }

        public List<RestSearchResults> DocumentSearch(Guid translationMemoryId, string source, string target, RestDocumentSearch search)
        {
            return Send<List<RestSearchResults>>(HttpMethod.Post, Tm(translationMemoryId, source, target) + "/search/document", search);
        }

        public List<RestImportResult> AddTranslationUnits(Guid translationMemoryId, RestBcmTranslationUnit tu)
        {
            return Send<List<RestImportResult>>(HttpMethod.Post, "api/tmservice/tms/" + translationMemoryId + "/tus", tu);
        }

        public List<RestImportResult> UpdateTranslationUnits(Guid translationMemoryId, RestUpdateBcmTranslationUnitUsingId tu)
        {
            return Send<List<RestImportResult>>(HttpMethod.Put, "api/tmservice/tms/" + translationMemoryId + "/tus", tu);
        }

        public string GetResourceIdFromPath(string path, string resourceType)
        {
            return Send<string>(HttpMethod.Get, "api/tmservice/resources?path=" + Uri.EscapeDataString(path) + "&type=" + Uri.EscapeDataString(resourceType), null);
        }

        public List<RestField> GetFields(Guid fieldTemplateId)
        {
            return Send<List<RestField>>(HttpMethod.Get, "api/tmservice/fieldtemplates/" + fieldTemplateId + "/fields", null);
        }
    }
}
