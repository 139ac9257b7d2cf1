/*
 * Converts between the local translation-memory object model and the REST model of the TM service,
 * in both directions. Inbound, the service's descriptions of translation memories, field templates
 * and containers become entity objects. Search and import responses become core SearchResults and
 * ImportResult objects, and translation units are rebuilt through an IBcmToTransUnitConverter that
 * the caller supplies. Outbound, core search, concordance and import settings become REST
 * settings. Filter expressions are reduced to their text plus the distinct fields they use, and
 * enum values are mapped case by case. The class keeps no state between calls, so its methods can
 * run in any order, but many mappings throw on enum values or names they do not recognise.
 */
namespace DrameLio.GSAPI.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using DrameLio.GSAPI.Entities;

    using Garletor.LanguagePlatform.Core;
    using Garletor.LanguagePlatform.Core.EditDistance;
    using Garletor.LanguagePlatform.Core.Tokenization;
    using Garletor.LanguagePlatform.TranslationMemory;
    using Garletor.TmService.Sdk.Model;
    using Garletor.TmService.Sdk.Model.Search;
    using Garletor.TmService.Sdk.Model.Search.Settings;

    /// <summary>
    /// Has no fields. The overloads named Convert differ only in parameter type, so a new enum case
    /// must be added to the overload that takes that enum.
    /// </summary>
    static class EntityConverters
    {
        /// <summary>
        /// Builds the entity from a service TranslationMemory. The service id serves as both the
        /// ItemIdentity and the UniqueId. Recognizers are parsed from their string form, and
        /// language directions are built eagerly. The field template reference is passed in rather
        /// than resolved here, so the caller decides which template entity it points to.
        /// </summary>
        internal static TranslationMemoryEntity CreateTranslationMemoryEntity(TranslationMemory t, ItemReference<FieldGroupTemplateEntity> fieldTemplate)
        {
            // IsProjectTranslationMemory starts as false and is changed only by the metadata check
            // below.
            var tm = new TranslationMemoryEntity
                         {
                             Id = new ItemIdentity(t.TranslationMemoryId),
                             UniqueId = t.TranslationMemoryId,
                             Name = t.Name,
                             Description = t.Description,
                             CreationDate = t.CreatedOn,
                             Copyright = t.Copyright,
                             Recognizers = GetRecognizers(t.Recognizers),
                             Container = new ItemReference<ContainerEntity>(t.ContainerId),
                             LanguageDirections = CreateLanguageDirectionsEntityCollection(t),
                             FieldGroupTemplate = fieldTemplate,
                             ParentResourceGroupPath = t.Location,
                             IsProjectTranslationMemory = false
                         };

            // SingleOrDefault throws InvalidOperationException if the metadata holds the key more
            // than once. A null Metadata or a missing key keeps the false set above.
            var metaDataEntry = t.Metadata?.SingleOrDefault(m => m.Key == TmConstants.IsProjectTmKey);
            if (metaDataEntry != null)
            {
                // The unboxing cast needs the stored value to be a boxed bool. Any other runtime
                // type, such as the string "true", throws InvalidCastException.
                tm.IsProjectTranslationMemory = (bool)metaDataEntry.Value;
            }

            return tm;
        }

        /// <summary>
        /// Holds the metadata key that marks a project memory. The lookup above compares it with
        /// string ==, which is ordinal and case-sensitive.
        /// </summary>
        internal class TmConstants
        {
            internal const string IsProjectTmKey = "IsProjectTm";
        }

        /// <summary>
        /// Maps a service field template to an entity whose field collection is already loaded. The
        /// template id is used for both the ItemIdentity and the UniqueId, as for translation
        /// memories.
        /// </summary>
        internal static FieldGroupTemplateEntity CreateFieldGroupTemplateEntity(RestFieldTemplate fieldTemplate)
        {
            var id = new ItemIdentity(fieldTemplate.FieldTemplateId);
            var entity = new FieldGroupTemplateEntity
                {
                    UniqueId = fieldTemplate.FieldTemplateId,
                    Id = id,
                    ParentResourceGroupPath = fieldTemplate.Location,
                    Name = fieldTemplate.Name,
                    Description = fieldTemplate.Description,
                    Fields = CreateFieldCollection(fieldTemplate.Fields),
                    IsTmSpecific = fieldTemplate.IsTmSpecific
                };
            return entity;
        }

        /// <summary>
        /// Builds a field collection marked as loaded. Every field also gets a loaded picklist
        /// collection filled from its Values, whatever the field type. A field with no values ends
        /// up with an empty but loaded picklist. Enumeration throws if either list is null.
        /// </summary>
        private static ItemCollection<FieldEntity> CreateFieldCollection(List<RestField> fields)
        {
            var items = new ItemCollection<FieldEntity> { IsLoaded = true };
            foreach (var transitField in fields)
            {
                var field = new FieldEntity
                {
                    Id = new ItemIdentity(transitField.FieldId),
                    UniqueId = transitField.FieldId,
                    Name = transitField.Name,
                    ValueType = Convert(transitField.Type),
                    PickListItems = new ItemCollection<PicklistItemEntity> { IsLoaded = true }
                };

                // Picklist items keep their service order, and each item's service id is used for
                // both its Id and its UniqueId.
                foreach (var item in transitField.Values)
                {
                    var pickListItem = new PicklistItemEntity
                    {
                        Id = new ItemIdentity(item.Id),
                        UniqueId = item.Id,
                        Name = item.Name
                    };

                    field.PickListItems.Add(pickListItem);
                }

                items.Add(field);
            }

            return items;
        }

        /// <summary>
        /// Maps each listed service field type to its core counterpart. Unknown, and any value not
        /// listed, becomes FieldValueType.Unknown, so the nullable return type never actually
        /// carries null.
        /// </summary>
        internal static FieldValueType? Convert(RestFieldValueType valueType)
        {
            switch (valueType)
            {
                case RestFieldValueType.DateTime:
                    return FieldValueType.DateTime;
                case RestFieldValueType.Integer:
                    return FieldValueType.Int;
                case RestFieldValueType.MultiValuePickList:
                    return FieldValueType.MultiplePicklist;
                case RestFieldValueType.MultiValueText:
                    return FieldValueType.MultipleString;
                case RestFieldValueType.SingleValuePickList:
                    return FieldValueType.SinglePicklist;
                case RestFieldValueType.SignleValueText:
                    return FieldValueType.SingleString;
                case RestFieldValueType.Unknown:
                    return FieldValueType.Unknown;
                default:
                    return FieldValueType.Unknown;

            }
        }

        /// <summary>
        /// Wraps a service container as an entity. The display name becomes the entity name, and
        /// the translation-memory collection starts empty with IsLoaded left unset.
        /// </summary>
        internal static ContainerEntity BuildContainerEntity(RestContainer container)
        {
            return new ContainerEntity
                       {
                           Id = new ItemIdentity(container.ContainerId),
                           UniqueId = container.ContainerId,
                           Name = container.DisplayName,
                           DatabaseName = container.DatabaseName,
                           TranslationMemories = new ItemCollection<TranslationMemoryEntity>(),
                           ParentResourceGroupPath = container.Location
                       };
        }

        /// <summary>
        /// Entry point for lookup searches. The two flags reach only the penalty scrubber, which
        /// decides which penalties are sent.
        /// </summary>
        internal static RestSearchSettings ToRestSearchSettings(SearchSettings coreSettings, bool isAsianLanguage, bool supportsCharacterWidthPenalty)
        {
            return GetSearchSettings(coreSettings, isAsianLanguage, supportsCharacterWidthPenalty);
        }

        static RestSearchSettings GetSearchSettings(SearchSettings coreSettings, bool isAsianLanguage, bool supportsCharacterWidthPenalty)
        {
            // Tokens and alignment data are requested on every search, whatever the core settings
            // say. Min score, max results, mode and the legacy-scoring flag are copied unchanged.
            var restSearchSettings = new RestSearchSettings
            {
                Penalties = TMServiceSearchSettingsScrubber.ScrubPenalties(coreSettings, isAsianLanguage, supportsCharacterWidthPenalty),
                MinScore = coreSettings.MinScore,
                MaxResults = coreSettings.MaxResults,
                IncludeTokens = true,
                IncludeAlignmentData = true,
                AdvancedTokenizationLegacyScoring = coreSettings.AdvancedTokenizationLegacyScoring,
                Mode = coreSettings.Mode,
            };

            // Without a core sort specification, SortSpecification stays unset rather than being
            // sent empty.
            if (coreSettings.SortSpecification != null)
            {
                restSearchSettings.SortSpecification = new RestSortSpecification();
                // Criteria keep their order. Each direction is sent as its enum member name, the
                // same string form that ToCoreSearchResults parses back from a response's sort
                // order.
                restSearchSettings.SortSpecification.Criteria = coreSettings.SortSpecification.Criteria.Select(c => new RestSortCriterium
                {
                    Direction = c.Direction.ToString(),
                    FieldName = c.FieldName
                }).ToList();
            }

            // An empty filter list is treated the same as null, so Filters stays unset. Each soft
            // filter keeps its name and penalty, and its expression is flattened by
            // ToRestFilterExpression.
            if (coreSettings.Filters != null && coreSettings.Filters.Any())
            {
                restSearchSettings.Filters = coreSettings.Filters.Select(f => new RestFilter
                    {
                        Name = f.Name,
                        Penalty = f.Penalty,
                        Expression = ToRestFilterExpression(f.FilterExpression)
                    }).ToList();
            }

            // The hard filter is sent only when present. ToRestFilterExpression also returns null
            // for null, so this check only keeps the property untouched.
            if (coreSettings.HardFilter != null)
            {
                restSearchSettings.HardFilter = ToRestFilterExpression(coreSettings.HardFilter);
            }

            // Auto-localization settings are optional; without them the REST property keeps its
            // default.
            if (coreSettings.AutoLocalizationSettings != null)
            {
                restSearchSettings.AutoLocalizationSettings = ToRestAutoLocalizationSettings(coreSettings.AutoLocalizationSettings);
            }

            return restSearchSettings;
        }

        /// <summary>
        /// Copies the date, time, number and currency formats field by field. The unit separation
        /// mode, the parameter source and the currency position go through Convert overloads. The
        /// DisableAutoSubstitution flags are sent as DisabledRecognizers through the
        /// recognizer-flag overload.
        /// </summary>
        static RestAutoLocalizationSettings ToRestAutoLocalizationSettings(AutoLocalizationSettings coreAutoLocalizationSettings)
        {
            var restAutoLocalizationSettings = new RestAutoLocalizationSettings
            {
                LongDatePattern = coreAutoLocalizationSettings.LongDatePattern,
                ShortDatePattern = coreAutoLocalizationSettings.ShortDatePattern,
                LongTimePattern = coreAutoLocalizationSettings.LongTimePattern,
                ShortTimePattern = coreAutoLocalizationSettings.ShortTimePattern,
                UnitSeparationMode = Convert(coreAutoLocalizationSettings.UnitSeparationMode),
                UnitSeparator = coreAutoLocalizationSettings.UnitSeparator,
                LocalizationParametersSource = Convert(coreAutoLocalizationSettings.LocalizationParametersSource),
                DisabledRecognizers = Convert(coreAutoLocalizationSettings.DisableAutoSubstitution),
                NumberGroupSeparator = coreAutoLocalizationSettings.NumberGroupSeparator,
                NumberDecimalSeparator = coreAutoLocalizationSettings.NumberDecimalSeparator,
                CurrencyGroupSeparator = coreAutoLocalizationSettings.CurrencyGroupSeparator,
                CurrencyDecimalSeparator = coreAutoLocalizationSettings.CurrencyDecimalSeparator,
                CurrencySymbolPosition = Convert(coreAutoLocalizationSettings.CurrencySymbolPosition),
                FormatCurrencyPositionUniformly = coreAutoLocalizationSettings.FormatCurrencyPositionUniformly,
                FormatCurrencySeparatorsUniformly = coreAutoLocalizationSettings.FormatCurrencySeparatorsUniformly,
                FormatDateTimeUniformly = coreAutoLocalizationSettings.FormatDateTimeUniformly,
                FormatNumberSeparatorsUniformly = coreAutoLocalizationSettings.FormatNumberSeparatorsUniformly
            };

            return restAutoLocalizationSettings;
        }

        /// <summary>
        /// Null input, or a position other than the two listed, returns null. AtTheBeginning is
        /// sent under the service's name BeforeNumber.
        /// </summary>
        static RestCurrencySymbolPosition? Convert(CurrencySymbolPosition? currencySymbolPosition)
        {
            if (currencySymbolPosition != null)
            {
                switch (currencySymbolPosition.Value)
                {
                    case CurrencySymbolPosition.NextToSymbol:
                        return RestCurrencySymbolPosition.NextToSymbol;
                    case CurrencySymbolPosition.AtTheBeginning:
                        return RestCurrencySymbolPosition.BeforeNumber;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the seven recognizer flags one at a time, so any bits outside these seven are
        /// dropped. For example, RecognizeDates | RecognizeNumbers yields the REST RecognizeDates |
        /// RecognizeNumbers, and an input with none of the seven bits yields RecognizeNone. Each
        /// flag is matched by name, so the two enums need not share numeric values.
        /// </summary>
        static RestBuiltinRecognizers Convert(BuiltinRecognizers recognizers)
        {
            var restRecognizers = RestBuiltinRecognizers.RecognizeNone;

            if ((recognizers & BuiltinRecognizers.RecognizeDates) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeDates;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeTimes) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeTimes;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeNumbers) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeNumbers;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeAcronyms) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeAcronyms;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeVariables) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeVariables;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeMeasurements) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeMeasurements;
            }

            if ((recognizers & BuiltinRecognizers.RecognizeAlphaNumeric) != 0)
            {
                restRecognizers |= RestBuiltinRecognizers.RecognizeAlphaNumeric;
            }

            return restRecognizers;
        }

        /// <summary>
        /// Unlisted sources fall back to FromDocument, the same result as the first case, so this
        /// method never throws.
        /// </summary>
        static RestLocalizationParametersSource Convert(LocalizationParametersSource localizationParametersSource)
        {
            switch (localizationParametersSource)
            {
                case LocalizationParametersSource.FromDocument:
                    {
                        return RestLocalizationParametersSource.FromDocument;
                    }

                case LocalizationParametersSource.UseAutoLocalizationSettings:
                    {
                        return RestLocalizationParametersSource.UseAutoLocalizationSettings;
                    }
            }

            return RestLocalizationParametersSource.FromDocument;
        }

        /// <summary>
        /// Unlisted modes return the zero value of RestUnitSeparationMode instead of throwing.
        /// </summary>
        static RestUnitSeparationMode Convert(UnitSeparationMode unitSeparationMode)
        {
            switch (unitSeparationMode)
            {
                case UnitSeparationMode.Space:
                    return RestUnitSeparationMode.Space;
                case UnitSeparationMode.Tag:
                    return RestUnitSeparationMode.Tag;
                case UnitSeparationMode.Character:
                    return RestUnitSeparationMode.Character;
                case UnitSeparationMode.None:
                    return RestUnitSeparationMode.None;
                default:
                    return default(RestUnitSeparationMode);
            }
        }

        /// <summary>
        /// Null maps to null, which lets optional filters such as the import filter pass straight
        /// through. Otherwise the expression is sent as its ToString text together with the
        /// distinct fields it references.
        /// </summary>
        internal static RestFilterExpression ToRestFilterExpression(FilterExpression coreExpr)
        {
            if (coreExpr == null)
                return null;

            return new RestFilterExpression
            {
                Expression = coreExpr.ToString(),
                Fields = GetFieldNames(coreExpr)
            };
        }

        /// <summary>
        /// Walks the expression tree depth first, left operand before right, and collects one field
        /// per atomic comparison with its name and value-type name. Expressions that are neither
        /// atomic nor composed add nothing. Duplicates are removed by name and the first occurrence
        /// is kept. For (a AND b) OR a, the walk yields a, b, a and the result is a, b. If one name
        /// appears with two value types, only the first type survives.
        /// </summary>
        static List<RequestField> GetFieldNames(FilterExpression expr)
        {
            var fields = new List<RequestField>();

            var atomicExpression = expr as AtomicExpression;
            if (atomicExpression != null)
            {
                fields.Add(new RequestField { Name = atomicExpression.Value.Name, Type = atomicExpression.Value.ValueType.ToString() });
            }
            else
            {
                // A composed expression with one missing operand still contributes the fields of
                // the other, and each recursive call removes duplicates again before returning.
                var composedExpression = expr as ComposedExpression;
                if (composedExpression?.LeftOperand != null)
                {
                    fields.AddRange(GetFieldNames(composedExpression.LeftOperand));
                }

                if (composedExpression?.RightOperand != null)
                {
                    fields.AddRange(GetFieldNames(composedExpression.RightOperand));
                }
            }
            // remove duplicates
            return fields.GroupBy(field => field.Name).Select(group => group.First()).ToList();
        }

        /// <summary>
        /// Rebuilds core search results from a service response, and null input gives null. Word
        /// counts, document placeables, sort order and source hash are copied. The source segment
        /// comes from the first unit built from the source document, and each result is kept only
        /// if its memory unit converts to a translation unit.
        /// </summary>
        internal static SearchResults ToCoreSearchResults(RestSearchResults restSearchResults, IBcmToTransUnitConverter bcmToTransUnitConverter)
        {
            if (restSearchResults == null)
                return null;

            var coreResults = new SearchResults { MultipleTranslations = restSearchResults.MultipleTranslations };

            if (restSearchResults.SourceWordCounts != null)
            {
                // Word counts are copied only when present; otherwise SourceWordCounts keeps
                // whatever the SearchResults constructor set.
                coreResults.SourceWordCounts = new WordCounts
                {
                    Characters = restSearchResults.SourceWordCounts.Characters,
                    Segments = restSearchResults.SourceWordCounts.Segments,
                    Words = restSearchResults.SourceWordCounts.Words,
                    Tags = restSearchResults.SourceWordCounts.Tags,
                    Placeables = restSearchResults.SourceWordCounts.Placeables
                };
            }

            if (restSearchResults.DocumentPlaceables != null)
            {
                // Placeable types arrive as strings and Enum.Parse matches them case-sensitively
                // by member name. An unrecognised name throws ArgumentException and aborts the
                // whole conversion.
                coreResults.DocumentPlaceables = restSearchResults.DocumentPlaceables.Select(p => new Placeable
                {
                    SourceTokenIndex = p.SourceTokenIndex,
                    TargetTokenIndex = p.TargetTokenIndex,
                    Type = (PlaceableType)Enum.Parse(typeof(PlaceableType), p.Type)
                }).ToList();
            }

            // SortOrder is replaced with a fresh specification on each call. The response must
            // carry a SortOrder with a Criteria list, because both are dereferenced here.
            coreResults.SortOrder = new SortSpecification();
            // Criteria are added in response order. Directions must exactly match a SortDirection
            // member name.
            restSearchResults.SortOrder.Criteria.ForEach(c => coreResults.SortOrder.Add(new SortCriterium
                {
                    FieldName = c.FieldName,
                    Direction = (SortDirection)Enum.Parse(typeof(SortDirection), c.Direction)
                }));

            coreResults.SourceHash = restSearchResults.SourceHash;

            if (restSearchResults.SourceDocument != null)
            {
                // Only the source segment of the first unit is kept. If the converter builds no
                // unit, SourceSegment keeps its default.
                var sourceTransUnit = bcmToTransUnitConverter.BcmToTranslationUnits(restSearchResults.SourceDocument).FirstOrDefault();

                if (sourceTransUnit != null)
                {
                    coreResults.SourceSegment = sourceTransUnit.SourceSegment;
                }
            }

            // Results whose memory unit converts to no translation unit are skipped. The core list
            // can therefore be shorter than the response's, but the remaining results keep their
            // response order.
            foreach (var searchResult in restSearchResults.Results)
            {
                var transUnit = bcmToTransUnitConverter.BcmToTranslationUnits(searchResult.MemoryTranslationUnit).FirstOrDefault();

                if (transUnit != null)
                {
                    // The translation unit goes into the constructor first, and the rest of the
                    // result is filled in afterwards by ToCoreSearchResult.
                    var coreSearchResult = new SearchResult(transUnit);
                    ToCoreSearchResult(coreSearchResult, searchResult, bcmToTransUnitConverter);
                    coreResults.Add(coreSearchResult);
                }
            }

            return coreResults;
        }

        /// <summary>
        /// Fills a SearchResult already built around its memory unit with origin defaults, insert
        /// dates, context, placeables and a new ScoringResult copied from the response. The
        /// translation units are changed in place.
        /// </summary>
        static void ToCoreSearchResult(SearchResult coreSearchResult, RestSearchResult restSearchResult, IBcmToTransUnitConverter bcmToTransUnitConverter)
        {
            if (coreSearchResult.MemoryTranslationUnit != null)
            {
                EnsureValidTranslationOrigin(coreSearchResult.MemoryTranslationUnit);
                // InsertDate is overwritten with the local clock time of the conversion; no date
                // from the response is used.
                coreSearchResult.MemoryTranslationUnit.InsertDate = DateTime.Now;
            }

            if (restSearchResult.TranslationProposal != null)
            {
                // The proposal is built with the converter's second argument set to true. If no
                // unit comes back, FirstOrDefault gives null and the next two lines throw
                // NullReferenceException.
                coreSearchResult.TranslationProposal = bcmToTransUnitConverter.BcmToTranslationUnits(restSearchResult.TranslationProposal, true).FirstOrDefault();
                EnsureValidTranslationOrigin(coreSearchResult.TranslationProposal);
                coreSearchResult.TranslationProposal.InsertDate = DateTime.Now;
            }

            // ContextData must be present in the response, and only its LeftSource and LeftTarget
            // values are carried into the TuContext.
            coreSearchResult.CascadeEntryIndex = restSearchResult.CascadeEntryIndex;
            coreSearchResult.ContextData = new TuContext(restSearchResult.ContextData.LeftSource, restSearchResult.ContextData.LeftTarget);
            if (restSearchResult.MemoryPlaceables != null)
            {
                coreSearchResult.MemoryPlaceables = restSearchResult.MemoryPlaceables.Select(p => new Placeable
                {
                    SourceTokenIndex = p.SourceTokenIndex,
                    TargetTokenIndex = p.TargetTokenIndex,
                    Type = (PlaceableType)Enum.Parse(typeof(PlaceableType), p.Type)
                }).ToList();
            }

            // Each association pairs a document placeable with a memory placeable. Both are parsed
            // the same way as the other placeables, so either type name can throw.
            if (restSearchResult.PlaceableAssociations != null)
            {
                coreSearchResult.PlaceableAssociations = restSearchResult.PlaceableAssociations.Select(pa => new PlaceableAssociation(
                    new Placeable
                    {
                        SourceTokenIndex = pa.Document.SourceTokenIndex,
                        TargetTokenIndex = pa.Document.TargetTokenIndex,
                        Type = (PlaceableType)Enum.Parse(typeof(PlaceableType), pa.Document.Type)
                    },
                    new Placeable
                    {
                        SourceTokenIndex = pa.Memory.SourceTokenIndex,
                        TargetTokenIndex = pa.Memory.TargetTokenIndex,
                        Type = (PlaceableType)Enum.Parse(typeof(PlaceableType), pa.Memory.Type)
                    })).ToList();
            }

            // A new ScoringResult replaces whatever the constructor set. The response's
            // ScoringResult must be present, because its members are read unconditionally below.
            coreSearchResult.ScoringResult = new ScoringResult();

            if (restSearchResult.ScoringResult.AppliedPenalties != null)
            {
                // Each penalty keeps its filter name and malus, and its type name is parsed
                // case-sensitively.
                coreSearchResult.ScoringResult.AppliedPenalties = restSearchResult.ScoringResult.AppliedPenalties.Select(ap =>
                    new AppliedPenalty(ap.FilterName, ap.Malus)
                    {
                        Type = (PenaltyType)Enum.Parse(typeof(PenaltyType), ap.Type)
                    }).ToList();
            }

            // The scalar scoring values are copied as they are, with no range checks.
            coreSearchResult.ScoringResult.BaseScore = restSearchResult.ScoringResult.BaseScore;
            coreSearchResult.ScoringResult.IsStructureContextMatch = restSearchResult.ScoringResult.IsStructureContextMatch;
            coreSearchResult.ScoringResult.MemoryTagsDeleted = restSearchResult.ScoringResult.MemoryTagsDeleted;
            coreSearchResult.ScoringResult.ResolvedPlaceables = restSearchResult.ScoringResult.ResolvedPlaceables;
            coreSearchResult.ScoringResult.TagMismatch = restSearchResult.ScoringResult.TagMismatch;
            coreSearchResult.ScoringResult.TargetSegmentDiffers = restSearchResult.ScoringResult.TargetSegmentDiffers;
            coreSearchResult.ScoringResult.TextReplacements = restSearchResult.ScoringResult.TextReplacements;
            coreSearchResult.ScoringResult.PlaceableFormatChanges = restSearchResult.ScoringResult.PlaceableFormatChanges;

            // Edit distance is optional; without it the core EditDistance keeps its default.
            if (restSearchResult.ScoringResult.EditDistance != null)
            {
                coreSearchResult.ScoringResult.EditDistance = ToEditDistance(restSearchResult.ScoringResult.EditDistance);
            }

            if (restSearchResult.ScoringResult.MatchingConcordanceRanges != null)
            {
                // Each range keeps its From and Into index and position pairs in response order.
                coreSearchResult.ScoringResult.MatchingConcordanceRanges = restSearchResult.ScoringResult.MatchingConcordanceRanges.Select(cr => new SegmentRange
                {
                    From = new SegmentPosition(cr.From.Index, cr.From.Position),
                    Into = new SegmentPosition(cr.Into.Index, cr.Into.Position)
                }).ToList();
            }

            // TextContextMatch is parsed only when non-empty, so a null or empty string leaves the
            // core default. An unknown name throws.
            if (!string.IsNullOrEmpty(restSearchResult.ScoringResult.TextContextMatch))
            {
                coreSearchResult.ScoringResult.TextContextMatch = (TextContextMatch)Enum.Parse(typeof(TextContextMatch), restSearchResult.ScoringResult.TextContextMatch);
            }
        }

        /// <summary>
        /// Used for both the memory unit and the proposal. Only Unknown is rewritten to TM; any
        /// other origin stays as received.
        /// </summary>
        static void EnsureValidTranslationOrigin(TranslationUnit translationUnit)
        {
            // set a useful default when no origin data is returned
            if (translationUnit.Origin == TranslationUnitOrigin.Unknown)
            {
                translationUnit.Origin = TranslationUnitOrigin.TM;
            }
        }

        /// <summary>
        /// Copies the object counts and the distance into a new EditDistance, then adds items in
        /// response order, so Items must be non-null. Operation and resolution names are parsed
        /// with ignoreCase set to true, unlike the placeable and penalty names, so names that
        /// differ only in letter case still match. Unknown names still throw.
        /// </summary>
        static EditDistance ToEditDistance(RestEditDistance rest)
        {
            var ed = new EditDistance(rest.SourceObjectCount, rest.TargetObjectCount, rest.Distance);

            foreach (var restItem in rest.Items)
            {
                ed.Add(new Garletor.LanguagePlatform.Core.EditDistance.EditDistanceItem
                 {
                     Costs = restItem.Costs,
                     MoveSourceTarget = restItem.MoveSourceTarget,
                     MoveTargetSource = restItem.MoveTargetSource,
                     Operation = (EditOperation)Enum.Parse(typeof(EditOperation), restItem.Operation, true),
                     Resolution = (EditDistanceResolution)Enum.Parse(typeof(EditDistanceResolution), restItem.Resolution, true),
                     Source = restItem.Source,
                     Target = restItem.Target,
                 });
            }

            return ed;
        }

        /// <summary>
        /// Concordance entry point. Its supportsPenalties flag is passed on as the scrubber's
        /// character-width-penalty flag.
        /// </summary>
        internal static RestConcordanceSearchSettings ToRestConcordanceSearchSettings(SearchSettings coreSettings, bool isAsianLanguage, bool supportsPenalties)
        {
            return GetConcordanceSearchSettings(coreSettings, isAsianLanguage, supportsPenalties);
        }

        /// <summary>
        /// Sends a subset of the lookup settings: penalties, score and result limits, soft filters
        /// and the hard filter. Sort order, mode, auto-localization and the token and alignment
        /// flags are not set on concordance settings.
        /// </summary>
        static RestConcordanceSearchSettings GetConcordanceSearchSettings(SearchSettings coreSettings, bool isAsianLanguage, bool supportsCharacterWidthPenalty)
        {
            var restSearchSettings = new RestConcordanceSearchSettings
                {
                    Penalties = TMServiceSearchSettingsScrubber.ScrubPenalties(coreSettings, isAsianLanguage, supportsCharacterWidthPenalty),
                    MinScore = coreSettings.MinScore,
                    MaxResults = coreSettings.MaxResults
                };

            if (coreSettings.Filters != null && coreSettings.Filters.Any())
            {
                restSearchSettings.Filters = coreSettings.Filters.Select(f => new RestFilter
                    {
                        Name = f.Name,
                        Penalty = f.Penalty,
                        Expression = ToRestFilterExpression(f.FilterExpression)
                    }).ToList();
            }

            if (coreSettings.HardFilter != null)
            {
                restSearchSettings.HardFilter = ToRestFilterExpression(coreSettings.HardFilter);
            }

            return restSearchSettings;
        }

        /// <summary>
        /// Maps import settings field by field. Null confirmation levels or project settings become
        /// null through ?., and a null filter becomes null through ToRestFilterExpression. Every
        /// enum Convert used here except the update-mode pair can throw ArgumentException on an
        /// unlisted value, so one unexpected value fails the whole mapping.
        /// </summary>
        internal static RestImportSettings ToRestImportSettings(ImportSettings settings)
        {
            var restImportSettings = new RestImportSettings
            {
                CheckMatchingSublanguages = settings.CheckMatchingSublanguages,
                ConfirmationLevels = settings.ConfirmationLevels?.Select(Convert).ToArray(),
                ExistingFieldsUpdateMode = Convert(settings.ExistingFieldsUpdateMode),
                ExistingTUsUpdateMode = Convert(settings.ExistingTUsUpdateMode),
                FieldValues = settings.ProjectSettings?.Select(ToRestFieldValue).ToList(),
                MinimumAlignmentQuality = settings.AlignmentQuality,
                NewFieldsBehaviour = Convert(settings.NewFields),
                TuProcessingMode = Convert(settings.TUProcessingMode),
                Filter = ToRestFilterExpression(settings.Filter),
                ImportAsPlainText = settings.PlainText
            };

            return restImportSettings;
        }

        /// <summary>
        /// Maps confirmation levels one to one, except that Unspecified becomes the service's
        /// Unknown. Any other value throws.
        /// </summary>
        static RestConfirmationLevel Convert(ConfirmationLevel level)
        {
            switch (level)
            {
                case ConfirmationLevel.Unspecified:
                    return RestConfirmationLevel.Unknown;
                case ConfirmationLevel.Draft:
                    return RestConfirmationLevel.Draft;
                case ConfirmationLevel.Translated:
                    return RestConfirmationLevel.Translated;
                case ConfirmationLevel.RejectedTranslation:
                    return RestConfirmationLevel.RejectedTranslation;
                case ConfirmationLevel.ApprovedTranslation:
                    return RestConfirmationLevel.ApprovedTranslation;
                case ConfirmationLevel.RejectedSignOff:
                    return RestConfirmationLevel.RejectedSignOff;
                case ConfirmationLevel.ApprovedSignOff:
                    return RestConfirmationLevel.ApprovedSignOff;
                default:
                    throw new ArgumentException("level");
            }
        }

        /// <summary>
        /// Three update modes map by name; any other value throws.
        /// </summary>
        static RestFieldUpdateMode Convert(ImportSettings.FieldUpdateMode mode)
        {
            switch (mode)
            {
                case ImportSettings.FieldUpdateMode.Merge:
                    return RestFieldUpdateMode.Merge;
                case ImportSettings.FieldUpdateMode.Overwrite:
                    return RestFieldUpdateMode.Overwrite;
                case ImportSettings.FieldUpdateMode.LeaveUnchanged:
                    return RestFieldUpdateMode.LeaveUnchanged;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// The five TU update modes map by name; anything else throws.
        /// </summary>
        static RestTUUpdateMode Convert(ImportSettings.TUUpdateMode existingTUsUpdateMode)
        {
            switch (existingTUsUpdateMode)
            {
                case ImportSettings.TUUpdateMode.AddNew:
                    return RestTUUpdateMode.AddNew;
                case ImportSettings.TUUpdateMode.Overwrite:
                    return RestTUUpdateMode.Overwrite;
                case ImportSettings.TUUpdateMode.LeaveUnchanged:
                    return RestTUUpdateMode.LeaveUnchanged;
                case ImportSettings.TUUpdateMode.KeepMostRecent:
                    return RestTUUpdateMode.KeepMostRecent;
                case ImportSettings.TUUpdateMode.OverwriteCurrent:
                    return RestTUUpdateMode.OverwriteCurrent;
                default:
                    throw new ArgumentException("existingTUsUpdateMode");
            }
        }

        /// <summary>
        /// Tests each value's runtime type in this order: multiple picklist (item names), multiple
        /// string (strings copied), date-time (one UTC string), and anything else as a single
        /// ToString text. Unlike ToRestFieldValue it never throws on an unlisted type, because the
        /// final branch sends each remaining value's ToString output. A null collection throws when
        /// enumerated.
        /// </summary>
        internal static List<RestFieldValue> ToRestFieldValues(FieldValues fieldValues)
        {
            var restFieldValues = new List<RestFieldValue>();

            foreach (var fieldValue in fieldValues)
            {
                RestFieldValue restFieldValue = null;
                var multiPicklistFieldValue = fieldValue as MultiplePicklistFieldValue;
                if (multiPicklistFieldValue != null)
                {
                    restFieldValue = new RestFieldValue
                    {
                        FieldName = multiPicklistFieldValue.Name,
                        Values = multiPicklistFieldValue.Values.Select(v => v.Name).ToList()
                    };
                }
                else
                {
                    var multipleStringFieldValue = fieldValue as MultipleStringFieldValue;
                    if (multipleStringFieldValue != null)
                    {
                        restFieldValue = new RestFieldValue
                        {
                            FieldName = multipleStringFieldValue.Name,
                            Values = multipleStringFieldValue.Values.Select(v => v).ToList()
                        };
                    }
                    else
                    {
                        var dateTimeFieldValue = fieldValue as DateTimeFieldValue;
                        if (dateTimeFieldValue != null)
                        {
                            restFieldValue = new RestFieldValue
                            {
                                FieldName = fieldValue.Name,
                                Values = new List<string>() { (fieldValue as DateTimeFieldValue).Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") }
                            };
                        }
                        else
                        {
                            restFieldValue = new RestFieldValue()
                            {
                                FieldName = fieldValue.Name,
                                Values = new List<string> { fieldValue.ToString() }
                            };
                        }
                    }
                }

                restFieldValues.Add(restFieldValue);
            }

            return restFieldValues;
        }

        /// <summary>
        /// Every listed option maps by name and any other value throws, so the nullable return
        /// never carries null.
        /// </summary>
        static RestNewFieldsOption? Convert(ImportSettings.NewFieldsOption newFields)
        {
            switch (newFields)
            {
                case ImportSettings.NewFieldsOption.AddToSetup:
                    return RestNewFieldsOption.AddToSetup;
                case ImportSettings.NewFieldsOption.Ignore:
                    return RestNewFieldsOption.Ignore;
                case ImportSettings.NewFieldsOption.SkipTranslationUnit:
                    return RestNewFieldsOption.SkipTranslationUnit;
                case ImportSettings.NewFieldsOption.Error:
                    return RestNewFieldsOption.Error;
                default:
                    throw new ArgumentException("newFields");
            }
        }

        /// <summary>
        /// Same pattern as the new-fields mapping: three listed modes, and an ArgumentException for
        /// anything else.
        /// </summary>
        static RestImportTUProcessingMode? Convert(ImportSettings.ImportTUProcessingMode tUProcessingMode)
        {
            switch (tUProcessingMode)
            {
                case ImportSettings.ImportTUProcessingMode.ProcessCleanedTUOnly:
                    return RestImportTUProcessingMode.ProcessCleanedTUOnly;
                case ImportSettings.ImportTUProcessingMode.ProcessRawTUOnly:
                    return RestImportTUProcessingMode.ProcessRawTUOnly;
                case ImportSettings.ImportTUProcessingMode.ProcessBothTUs:
                    return RestImportTUProcessingMode.ProcessBothTUs;
                default:
                    throw new ArgumentException("tUProcessingMode");
            }
        }

        /// <summary>
        /// Dispatches on the declared ValueType and casts to the matching subclass. A value whose
        /// ValueType disagrees with its runtime type throws InvalidCastException, and Unknown or
        /// any other type throws ArgumentException.
        /// </summary>
        static RestFieldValue ToRestFieldValue(FieldValue fieldValue)
        {
            switch (fieldValue.ValueType)
            {
                case FieldValueType.DateTime:
                    {
                        return ConvertToRestFieldValue((DateTimeFieldValue)fieldValue);
                    }

                case FieldValueType.Int:
                    {
                        return ConvertToRestFieldValue((IntFieldValue)fieldValue);
                    }

                case FieldValueType.MultiplePicklist:
                    {
                        return ConvertToRestFieldValue((MultiplePicklistFieldValue)fieldValue);
                    }

                case FieldValueType.MultipleString:
                    {
                        return ConvertToRestFieldValue((MultipleStringFieldValue)fieldValue);
                    }

                case FieldValueType.SinglePicklist:
                    {
                        return ConvertToRestFieldValue((SinglePicklistFieldValue)fieldValue);
                    }

                case FieldValueType.SingleString:
                    {
                        return ConvertToRestFieldValue((SingleStringFieldValue)fieldValue);
                    }

                default:
                    throw new ArgumentException("Invalid field value type.");
            }
        }

        static RestFieldValue ConvertToRestFieldValue(SingleStringFieldValue fieldValue)
        {
            var restFieldValue = new RestFieldValue();
            restFieldValue.FieldName = fieldValue.Name;
            // A single string becomes a one-element list; a null Value is kept as a null element.
            restFieldValue.Values = new List<string>(new[] { fieldValue.Value });
            return restFieldValue;
        }

        static RestFieldValue ConvertToRestFieldValue(MultipleStringFieldValue fieldValue)
        {
            // The string values are copied into a new list, so later changes to the field value do
            // not reach the REST object.
            return new RestFieldValue
            {
                FieldName = fieldValue.Name,
                Values = new List<string>(fieldValue.Values)
            };
        }

        static RestFieldValue ConvertToRestFieldValue(SinglePicklistFieldValue fieldValue)
        {
            var restFieldValue = new RestFieldValue();
            restFieldValue.FieldName = fieldValue.Name;
            // Only the picklist item's name is sent, not its id, and a null Value throws.
            restFieldValue.Values = new List<string>(new[] { fieldValue.Value.Name });
            return restFieldValue;
        }

        static RestFieldValue ConvertToRestFieldValue(MultiplePicklistFieldValue fieldValue)
        {
            // Each picklist item contributes its name, in the field value's own order.
            return new RestFieldValue
            {
                FieldName = fieldValue.Name,
                Values = new List<string>(fieldValue.Values.Select(x => x.Name))
            };
        }

        static RestFieldValue ConvertToRestFieldValue(DateTimeFieldValue fieldValue)
        {
            var restFieldValue = new RestFieldValue();
            restFieldValue.FieldName = fieldValue.Name;
            // A local-kind value is converted to UTC before formatting, so the "Z"-suffixed text
            // reflects the UTC clock; other kinds are formatted as-is.
            restFieldValue.Values = new List<string>(new[] { (fieldValue.Value.Kind == DateTimeKind.Local ? fieldValue.Value.ToUniversalTime() : fieldValue.Value).ToString("yyyy-MM-ddTHH:mm:ssZ") });
            return restFieldValue;
        }

        static RestFieldValue ConvertToRestFieldValue(IntFieldValue fieldValue)
        {
            var restFieldValue = new RestFieldValue();
            restFieldValue.FieldName = fieldValue.Name;
            // The invariant culture keeps the digits free of locale formatting, so -1234 is always
            // sent as "-1234".
            restFieldValue.Values = new List<string>(new[] { fieldValue.Value.ToString(CultureInfo.InvariantCulture) });
            return restFieldValue;
        }

        /// <summary>
        /// Parses the action and error-code names case-sensitively, and unknown names throw
        /// ArgumentException. The translation-unit id is wrapped in a PersistentObjectToken whose
        /// first component is 0.
        /// </summary>
        internal static ImportResult ToImportResult(RestImportResult result)
        {
            var coreResult = new ImportResult
                             {
                                 Action = (Garletor.LanguagePlatform.TranslationMemory.Action)Enum.Parse(typeof(Garletor.LanguagePlatform.TranslationMemory.Action), result.Action),
                                 ErrorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), result.ErrorCode),
                                 TuId = new PersistentObjectToken(0, result.TranslationUnitId)
                             };
            return coreResult;
        }

        /// <summary>
        /// IsLoaded is true only when the memory has at least one direction, so an empty list reads
        /// as not loaded. Each direction gets a freshly generated UniqueId, so converting the same
        /// memory twice gives different UniqueIds, while Id stays the service's direction id.
        /// </summary>
        static ItemCollection<LanguageDirectionEntity> CreateLanguageDirectionsEntityCollection(TranslationMemory t)
        {
            var items = new ItemCollection<LanguageDirectionEntity>
                            {
                                IsLoaded = t.LanguageDirections.Count > 0
                            };
            foreach (var direction in t.LanguageDirections)
            {
                var entity = new LanguageDirectionEntity
                {
                    Id = new ItemIdentity(direction.LanguageDirectionId),
                    UniqueId = Guid.NewGuid(),
                    SourceCultureName = direction.Source,
                    TargetCultureName = direction.Target,
                    TranslationMemory = new ItemReference<TranslationMemoryEntity>(t.TranslationMemoryId),
                    TuCount = direction.TuCount
                };
                items.Add(entity);
            }

            return items;
        }

        /// <summary>
        /// Parses recognizer names ignoring case. Enum.TryParse also accepts comma-separated names
        /// and numeric text. Its return value is ignored, so on failure, including null or empty
        /// input, result holds the enum's zero value.
        /// </summary>
        static BuiltinRecognizers GetRecognizers(string recognizers)
        {
            Enum.TryParse(recognizers, true, out BuiltinRecognizers result);
            return result;
        }
    }
}
