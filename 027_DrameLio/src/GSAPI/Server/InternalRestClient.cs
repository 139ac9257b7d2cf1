using System;
using System.Collections.Generic;
using System.Linq;

using Garletor.Core.Bcm.BcmModel;
using Garletor.Core.Bcm.BcmConverters;
using Garletor.Core.Globalization;
using Garletor.Core.LanguageProcessing;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.TmService.Sdk;
using Garletor.TmService.Sdk.Interfaces;
using Garletor.TmService.Sdk.Model;
using Garletor.TmService.Sdk.Model.Search;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server
{
	/// <summary>
	/// An implementation of <c>ITranslationMemoryAdministrationClient</c> and all harbouring interfaces, that wraps <c>ITmServiceRestClient</c>.
	/// </summary>
	internal class InternalRestClient : ITranslationMemoryAdministrationClient
	{
		/// <summary>
		/// The minimum version number of RESTful TM Service needed to be able to get check for the possibility of
		/// getting TUs penalties.The check has to be made in order to avoid breaking applications written with previous
		/// versions of the Automatic Localization API when using new versions of RESTful TM Service that might not provide 
		/// TU penalties.
		/// </summary>
		internal const int MinTMServiceMajorVerionNeededForPenalties = 2;
		internal const int MinTMServiceMinorVerionNeededForPenalties = 11;
		internal const int MinTMServiceBuildVerionNeededForPenalties = 6;
		/// <summary>
		/// The minimum version number of RESTful TM Service needed to be able call translate and analyse. For older versions
		/// these commands will be routed to multi-calls to TM searches.
		/// </summary>
		internal const int MinTMServiceMajorVersionNeededForTranslateAndAnalyse = 2;
		internal const int MinTMServiceMinorVersionNeededForTranslateAndAnalyse = 13;

		/// <summary>
		/// The version of the RESTful TM Service client.
		/// </summary>
		private Version TmServiceVersion;
		/// <summary>
		/// The client used to call the RESTful TM Service.
		/// </summary>
		protected ITmServiceRestClient _client;

		/// <summary>
		/// The interface used to convert between TUs and BCM documents.
		/// </summary>
		protected IBcmToTransUnitConverter _bcmToTransUnitConverter;

		/// <summary>
		/// Initializes the client with a <c>ITmServiceRestClient</c> TmServiceClient.
		/// </summary>
		internal InternalRestClient(Version tmVer, ITmServiceRestClient client, IBcmToTransUnitConverter bcmToTransUnitConverter)
		{
			// The version is dereferenced by the support checks, so it must not be null.
			this.TmServiceVersion = tmVer;
			this._client = client;
			this._bcmToTransUnitConverter = bcmToTransUnitConverter;
		}

		/// <summary>
		/// Returns a value indicating whether RESTful TM Service supports TM location
		/// </summary>
		public bool SupportsTranslationMemoryLocation
		{
			// && binds tighter than ||, so this reads as Major >= 3 or (Major >= 2 and Minor >=
			// 6). For example, 2.5 gives false, while 2.6 and 3.0 give true.
			get { return TmServiceVersion.Major >= 3 || TmServiceVersion.Major >= 2 && TmServiceVersion.Minor >= 6; }
		}

		/// <summary>
		/// Get all TMs registered at a RESTful TM Service located on the Application Server.
		/// </summary>
		public PagedTranslationMemoryEntities GetTranslationMemoriesByQuery(TranslationMemoryEntityQuery query)
		{
			List<TranslationMemoryEntity> entityList = new List<TranslationMemoryEntity>();


			TranslationMemoryQuery tmQuery = new TranslationMemoryQuery
			{
				Top = query.Size,
				Skip = query.Index,
				IncludeProjectTms = query.IsProject
			};

			// Newer services filter by resource group location. Older ones get only the owner id,
			// and the child-group flag and path are not sent.
			if (SupportsTranslationMemoryLocation)
			{
				tmQuery.IncludeSubLocations = query.IncludeChildResourceGroups;
				tmQuery.Location = query.ResourceGroupPath;
			}
			else
			{
				// for older versions of RESTful TM Service, the first term from the ResourceGroup path is the 
				// pseudo ownerid
				tmQuery.OwnerId = query.OwnerId;
			}

			// Null or empty code lists leave the language filter unset. Otherwise every code is
			// lowercased before it is sent.
			if (query.SourceLanguageCodes != null && query.SourceLanguageCodes.Any())
			{
				List<string> sourceCodes = new List<string>();
				foreach (var sourceLanguageCode in query.SourceLanguageCodes)
				{
					sourceCodes.Add(sourceLanguageCode.ToLower());
				}
				tmQuery.SourceLanguageCodes = sourceCodes.ToArray();
			}

			if (query.TargetLanguageCodes != null && query.TargetLanguageCodes.Any())
			{
				List<string> targetCodes = new List<string>();
				foreach (var targetLanguageCode in query.TargetLanguageCodes)
				{
					targetCodes.Add(targetLanguageCode.ToLower());
				}
				tmQuery.TargetLanguageCodes = targetCodes.ToArray();
			}

			RestPagedResponse<TranslationMemory> results = _client.GetTranslationMemories(tmQuery);

			foreach (TranslationMemory tm in results.Items)
			{
				entityList.Add(EntityConverters.CreateTranslationMemoryEntity(
					tm,
					new ItemReference<FieldGroupTemplateEntity>(tm.FieldTemplateId)));
			}

			TranslationMemoryEntity[] entityArray = entityList.ToArray();
			// Index is always reported as 0 and Size as the number of items in this page.
			// TotalEntities carries the server's total count.
			return new PagedTranslationMemoryEntities
			{
				Index = 0,
				Size = entityArray.Length,
				TotalEntities = results.Count,
				TranslationMemoryEntities = entityArray
			};
		}

		public TranslationMemoryEntity GetTranslationMemoryById(ItemIdentity id, string[] relationships)
		{
			// The id must hold a boxed Guid. Any other type throws InvalidCastException, and a
			// null value throws NullReferenceException.
			Guid guidId = (Guid)id.Value;
			return this.GetTranslationMemoryByUniqueId(guidId, relationships);
		}

		/// <summary>
		/// Gets a TM by it's unique id
		/// </summary>
		/// <param name="uniqueId">The id of the TM</param>
		/// <param name="relationships">The relationships</param>
		/// <returns>The TM if it exists, otherwise NULL</returns>
		public TranslationMemoryEntity GetTranslationMemoryByUniqueId(Guid uniqueId, string[] relationships)
		{
			TranslationMemory pseudoTm = _client.GetTranslationMemory(uniqueId);
			ItemReference<FieldGroupTemplateEntity> fieldTemplateRef;
			// Exact, case-sensitive match. A null relationships array throws
			// ArgumentNullException. Asking for "FieldGroupTemplate" costs a second server call to
			// load the template; otherwise the reference carries only its id.
			if (relationships.Contains("FieldGroupTemplate"))
			{
				var t = GetFieldGroupTemplateByUniqueId(pseudoTm.FieldTemplateId);
				fieldTemplateRef = new ItemReference<FieldGroupTemplateEntity>(t);
			}
			else
			{
				fieldTemplateRef = new ItemReference<FieldGroupTemplateEntity>(pseudoTm.FieldTemplateId);
			}
			return EntityConverters.CreateTranslationMemoryEntity(pseudoTm, fieldTemplateRef);
		}

		public FieldGroupTemplateEntity GetFieldGroupTemplateByUniqueId(Guid uniqueId)
		{
			FieldTemplate pseudoTemplate = _client.GetFieldTemplate(uniqueId);
			return EntityConverters.CreateFieldGroupTemplateEntity(pseudoTemplate);
		}

		public ContainerEntity GetContainerById(ItemIdentity containerId)
		{
			var guidId = (Guid)containerId.Value;
			return GetContainerByUniqueId(guidId);
		}

		public ContainerEntity GetContainerByUniqueId(Guid containerId)
		{
			var container = _client.GetContainer(containerId);
			return EntityConverters.BuildContainerEntity(container);
		}

		public LanguageDirectionEntity[] GetLanguageDirectionsByTranslationMemoryId(ItemIdentity id, string[] relationships)
		{
			var tm = GetTranslationMemoryById(id, relationships);
			return tm.LanguageDirections.ToArray();
		}

		public int GetTuCount(LanguageDirectionIdentity languageDirectionId) =>
			_client.GetTuCount(languageDirectionId.TranslationMemoryId, languageDirectionId.Source, languageDirectionId.Target);

		public SearchResults SearchText(LanguageDirectionIdentity languageDirectionId, SearchSettings settings, string segment)
		{
			RestSearchResults restResults;

			// Concordance and plain text searches use different endpoints and settings converters.
			// Both results go through the same conversion.
			if (!settings.IsConcordanceSearch)
			{
				var search = new RestTextSearch
				{
					SearchText = segment,
					Settings = EntityConverters.ToRestSearchSettings(settings, IsAsianLanguage(languageDirectionId.Source), SupportsCharacterWidthPenalty)
				};

				restResults = _client.TextSearch(
					languageDirectionId.TranslationMemoryId,
					languageDirectionId.Source,
					languageDirectionId.Target,
					search);
			}
			else
			{
				var concordanceSearch = new RestConcordanceSearch
				{
					SearchText = segment,
					IsTargetConcordanceSearch = settings.Mode == SearchMode.SourceAndTargetConcordanceSearch,
					Settings = EntityConverters.ToRestConcordanceSearchSettings(settings, IsAsianLanguage(languageDirectionId.Source), SupportsCharacterWidthPenalty)
				};

				restResults = _client.ConcordanceSearch(
					languageDirectionId.TranslationMemoryId,
					languageDirectionId.Source,
					languageDirectionId.Target,
					concordanceSearch);
			}
			return EntityConverters.ToCoreSearchResults(restResults, _bcmToTransUnitConverter);
		}

		public SearchResults SearchSegment(LanguageDirectionIdentity languageDirectionId, SearchSettings settings, Segment segment)
		{
			// Runs as a one-item batch. Returns null if the server sends back no result.
			return SearchSegments(languageDirectionId, settings, new[] { segment })
				.FirstOrDefault();
		}

		public SearchResults[] SearchSegments(LanguageDirectionIdentity languageDirectionId, SearchSettings settings, Segment[] segments)
		{
			// A null mask is passed through unchanged.
			return SearchSegmentsMasked(languageDirectionId, settings, segments, null);
		}

		public SearchResults[] SearchSegmentsMasked(LanguageDirectionIdentity languageDirectionId, SearchSettings settings, Segment[] segments, bool[] mask)
		{
			// One TU is built per segment, in input order, so all segments go to the server in a
			// single document search.
			TranslationUnit[] tus = segments.Select(s => CreateTu(settings, s)).ToArray();

			Document searchDocument = _bcmToTransUnitConverter.TranslationUnitsToBcm(tus);

			// If the source segments are empty, the target segments for the SCDs are empty as well,
			// and conversion from TransUnits to RestBcmDocument will fail. We assign the target
			// language to the rest BCM doc if it is empty / null, so the conversion no longer fails.
			if (string.IsNullOrEmpty(searchDocument.TargetLanguageCode))
			{
				searchDocument.TargetLanguageCode = languageDirectionId.Target;
			}

			return _client.DocumentSearch(languageDirectionId.TranslationMemoryId, languageDirectionId.Source, languageDirectionId.Target,
			          new RestDocumentSearch
			          {
				          SearchDocument = searchDocument,
				          Settings = EntityConverters.ToRestSearchSettings(settings, IsAsianLanguage(searchDocument.SourceLanguageCode), SupportsCharacterWidthPenalty),
				          Mask = mask
			          })
			          .Select(r => EntityConverters.ToCoreSearchResults(r, _bcmToTransUnitConverter))
			          .ToArray();
		}

		private static TranslationUnit CreateTu(SearchSettings settings, Segment segment)
		{
			TranslationUnit tu;
			// In source-and-target concordance mode the segment goes into the target slot. In
			// every other mode it goes into the source slot.
			if (settings.Mode == SearchMode.SourceAndTargetConcordanceSearch)
			{
				tu = new TranslationUnit(null, segment);
			}
			else
			{
				tu = new TranslationUnit(segment, null);
			}
			return tu;
		}

		public ImportResult AddTranslationUnit(LanguageDirectionIdentity languageDirectionId, TranslationUnit tu, ImportSettings settings)
		{
			Document doc = _bcmToTransUnitConverter.TranslationUnitsToBcm(new[] { tu });
			var restTu = new RestBcmTranslationUnit { Document = doc, Settings = EntityConverters.ToRestImportSettings(settings) };

			// Only the first import result is kept, and null is returned when the server returns
			// none.
			return _client.AddTranslationUnits(languageDirectionId.TranslationMemoryId, restTu)
				.Select(EntityConverters.ToImportResult)
				.FirstOrDefault();
		}

		public ImportResult UpdateTranslationUnit(LanguageDirectionIdentity languageDirectionId, TranslationUnit tu)
		{
			// First throws InvalidOperationException if the server returns no result.
			return UpdateTranslationUnits(languageDirectionId, new[] { tu }).First();
		}

		public ImportResult[] UpdateTranslationUnits(LanguageDirectionIdentity languageDirectionId, TranslationUnit[] tus)
		{
			Document doc = _bcmToTransUnitConverter.TranslationUnitsToBcm(tus);
			var restTu = new RestUpdateBcmTranslationUnitUsingId { Document = doc };

			return _client.UpdateTranslationUnits(languageDirectionId.TranslationMemoryId, restTu)
				.Select(EntityConverters.ToImportResult)
				.ToArray();
		}

		public TranslationMemoryEntity GetTranslationMemoryByPath(string path, string[] relationships)
		{
			string tmId;
			try
			{
				// Any failure of the path lookup, including a missing TM, yields null. Guid.Parse
				// sits outside the try, so an id that is not a GUID still throws FormatException.
				tmId = _client.GetResourceIdFromPath(path, "TM");
			}
			catch (Exception)
			{
				return null;
			}
			return GetTranslationMemoryByUniqueId(Guid.Parse(tmId), relationships);
		}

		/// <summary>
		/// Gets a list of fields by it's unique id
		/// </summary>
		/// <param name="groupId">The id of the fields</param>
		/// <returns>The fields if they exist, otherwise null</returns>
		public FieldEntity[] GetFieldsByGroupId(Guid groupId)
		{
			List<RestField> fields = _client.GetFields(groupId);
			var reply = new List<FieldEntity>();
			foreach (RestField rf in fields)
			{
				var fe = new FieldEntity
				{
					Id = new ItemIdentity(rf.FieldId),
					UniqueId = rf.FieldId,
					Name = rf.Name,
					ValueType = EntityConverters.Convert(rf.Type),
					PickListItems = new ItemCollection<PicklistItemEntity>()
					{
						IsLoaded = true,
					},
				};

				foreach (RestFieldValueItem item in rf.Values)
				{
					var itm = new PicklistItemEntity();
					itm.Id = new ItemIdentity(item.Id);
					itm.UniqueId = item.Id;
					itm.Name = item.Name;
					fe.PickListItems.Add(itm);
				}
				reply.Add(fe);
			}
			return reply.ToArray();
		}

		private static Boolean IsAsianLanguage(String languageCode)
		{
			// A language counts as Asian when words are not blank-separated but advanced
			// tokenization can still split it into words.
			var cultureCode = new CultureCode(languageCode);
			return !cultureCode.UseBlankAsWordSeparator()
				&& AdvancedTokenization.TokenizesToWords(cultureCode);
		}

		#region Private Methods

		/// <summary>
		/// True only from version 2.11.6 up. For example, 2.10.9 and 2.11.5 give false, while
		/// 2.11.6, 2.12.0 and 3.0 give true. A version built without a build part has Build = -1,
		/// so 2.11 alone gives false.
		/// </summary>
		private bool SupportsCharacterWidthPenalty
		{
			get
			{
				if (TmServiceVersion.Major < MinTMServiceMajorVerionNeededForPenalties)
					return false;
				if (TmServiceVersion.Major == MinTMServiceMajorVerionNeededForPenalties &&
					TmServiceVersion.Minor < MinTMServiceMinorVerionNeededForPenalties)
					return false;
				if (TmServiceVersion.Major == MinTMServiceMajorVerionNeededForPenalties &&
					TmServiceVersion.Minor == MinTMServiceMinorVerionNeededForPenalties &&
					TmServiceVersion.Build < MinTMServiceBuildVerionNeededForPenalties)
					return false;
				return true;
			}
		}

		#endregion Private Methods
	}
}
