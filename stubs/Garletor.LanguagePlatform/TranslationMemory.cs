// Stand-in for the vendor TM SDK (Garletor.LanguagePlatform.TranslationMemory): translation units, field
// values, filters, search and import settings, search and import results.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Garletor.LanguagePlatform.Core;

namespace Garletor.LanguagePlatform.TranslationMemory
{
    public enum FieldValueType
    {
        Unknown = 0,
        SingleString,
        MultipleString,
        DateTime,
        SinglePicklist,
        MultiplePicklist,
        Integer,
        Int = Integer
    }

    public class PicklistItem
    {
        public PicklistItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public override string ToString() { return Name; }
    }

    /// <summary>A named field value; multi-valued types hold several strings.</summary>
    public abstract class FieldValue
    {
        protected FieldValue(string name, FieldValueType valueType)
        {
            Name = name;
            ValueType = valueType;
        }

        public string Name { get; set; }
        public FieldValueType ValueType { get; private set; }

        /// <summary>The values as strings (one for single-valued types).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public abstract IList<string> Strings { get; }

        public abstract void Clear();

        /// <summary>Adds (multi-valued) or sets (single-valued) a value given as text.</summary>
        public abstract bool Add(string value);

        public override string ToString()
        {
            return string.Join(", ", Strings);
        }
    }

    public class SingleStringFieldValue : FieldValue
    {
        public SingleStringFieldValue(string name, string value) : base(name, FieldValueType.SingleString) { Value = value; }
        public string Value { get; set; }
        public override IList<string> Strings { get { return Value == null ? new string[0] : new[] { Value }; } }
        public override void Clear() { Value = null; }
        public override bool Add(string value) { Value = value; return true; }
    }

    public class MultipleStringFieldValue : FieldValue
    {
        public MultipleStringFieldValue(string name) : this(name, new string[0]) { }
        [Newtonsoft.Json.JsonConstructor]
        public MultipleStringFieldValue(string name, IEnumerable<string> values) : base(name, FieldValueType.MultipleString) { Values = new List<string>(values); }
        public List<string> Values { get; private set; }
        public override IList<string> Strings { get { return Values; } }
        public override void Clear() { Values.Clear(); }
        public override bool Add(string value) { if (Values.Contains(value)) return false; Values.Add(value); return true; }
    }

    public class IntFieldValue : FieldValue
    {
        public IntFieldValue(string name, int value) : base(name, FieldValueType.Integer) { Value = value; }
        public int Value { get; set; }
        public override IList<string> Strings { get { return new[] { Value.ToString(CultureInfo.InvariantCulture) }; } }
        public override void Clear() { Value = 0; }
        public override bool Add(string value) { int v; if (!int.TryParse(value, out v)) return false; Value = v; return true; }
    }

    public class DateTimeFieldValue : FieldValue
    {
        public DateTimeFieldValue(string name, DateTime value) : base(name, FieldValueType.DateTime) { Value = value; }
        public DateTime Value { get; set; }
        public override IList<string> Strings { get { return new[] { Value.ToString("s", CultureInfo.InvariantCulture) }; } }
        public override void Clear() { Value = DateTime.MinValue; }
        public override bool Add(string value) { DateTime v; if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out v)) return false; Value = v; return true; }
    }

    public class SinglePicklistFieldValue : FieldValue
    {
        public SinglePicklistFieldValue(string name, PicklistItem value) : base(name, FieldValueType.SinglePicklist) { Value = value; }
        public PicklistItem Value { get; set; }
        public override IList<string> Strings { get { return Value == null ? new string[0] : new[] { Value.Name }; } }
        public override void Clear() { Value = null; }
        public override bool Add(string value) { Value = new PicklistItem(value); return true; }
    }

    public class MultiplePicklistFieldValue : FieldValue
    {
        public MultiplePicklistFieldValue(string name, IEnumerable<PicklistItem> values) : base(name, FieldValueType.MultiplePicklist) { Values = new List<PicklistItem>(values); }
        public List<PicklistItem> Values { get; private set; }
        public override IList<string> Strings { get { return Values.Select(v => v.Name).ToList(); } }
        public override void Clear() { Values.Clear(); }
        public override bool Add(string value) { if (Values.Any(v => v.Name == value)) return false; Values.Add(new PicklistItem(value)); return true; }
    }

    /// <summary>The field values of a unit, by name (names compare case-insensitively).</summary>
    [Newtonsoft.Json.JsonObject]
    public class FieldValues : IEnumerable<FieldValue>
    {
        public FieldValues()
        {
            Values = new List<FieldValue>();
        }

        public List<FieldValue> Values { get; private set; }
        [Newtonsoft.Json.JsonIgnore]
        public int Count { get { return Values.Count; } }

        public static FieldValue Create(string name, FieldValueType type)
        {
            switch (type)
            {
                case FieldValueType.Integer: return new IntFieldValue(name, 0);
                case FieldValueType.DateTime: return new DateTimeFieldValue(name, DateTime.MinValue);
                case FieldValueType.SinglePicklist: return new SinglePicklistFieldValue(name, null);
                case FieldValueType.MultiplePicklist: return new MultiplePicklistFieldValue(name, new PicklistItem[0]);
                case FieldValueType.MultipleString: return new MultipleStringFieldValue(name);
                default: return new SingleStringFieldValue(name, null);
            }
        }

        /// <summary>Adds the value, replacing one of the same name.</summary>
        public void Add(FieldValue value)
        {
            Remove(value.Name);
            Values.Add(value);
        }

        public bool Exists(string name)
        {
            return Lookup(name) != null;
        }

        public FieldValue Lookup(string name)
        {
            return Values.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public FieldValue Lookup(string name, FieldValueType type)
        {
            FieldValue value = Lookup(name);
            return value != null && (type == FieldValueType.Unknown || value.ValueType == type) ? value : null;
        }

        public FieldValue LookupOrCreate(string name, FieldValueType type)
        {
            FieldValue value = Lookup(name);
            if (value == null)
            {
                value = Create(name, type);
                Values.Add(value);
            }
            return value;
        }

        public bool Remove(string name)
        {
            return Values.RemoveAll(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public FieldValues Duplicate()
        {
            FieldValues copy = new FieldValues();
            foreach (FieldValue value in Values)
            {
                FieldValue clone = Create(value.Name, value.ValueType);
                foreach (string s in value.Strings)
                    clone.Add(s);
                copy.Values.Add(clone);
            }
            return copy;
        }

        public IEnumerator<FieldValue> GetEnumerator() { return Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Values.GetEnumerator(); }
    }

    public class FieldDefinition
    {
        public FieldDefinition(string name, FieldValueType valueType)
        {
            Name = name;
            ValueType = valueType;
            PicklistItems = new List<PicklistItem>();
        }

        public string Name { get; set; }
        public FieldValueType ValueType { get; set; }
        public List<PicklistItem> PicklistItems { get; private set; }
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPicklist { get { return ValueType == FieldValueType.SinglePicklist || ValueType == FieldValueType.MultiplePicklist; } }
    }

    public enum TranslationUnitOrigin
    {
        Unknown = 0,
        TM,
        MachineTranslation,
        Alignment
    }

    public class WordCounts
    {
        public int Characters { get; set; }
        public int Segments { get; set; }
        public int Words { get; set; }
        public int Tags { get; set; }
        public int Placeables { get; set; }
    }

    public enum PlaceableType
    {
        None = 0,
        Tag,
        Text,
        Variable,
        Number,
        Date,
        Time,
        Measurement
    }

    public class Placeable
    {
        public int SourceTokenIndex { get; set; }
        public int TargetTokenIndex { get; set; }
        public PlaceableType Type { get; set; }
    }

    public class PlaceableAssociation
    {
        public PlaceableAssociation(Placeable document, Placeable memory)
        {
            Document = document;
            Memory = memory;
        }

        public Placeable Document { get; private set; }
        public Placeable Memory { get; private set; }
    }

    /// <summary>The context of a unit (hashes of the preceding source and target).</summary>
    public class TuContext
    {
        public TuContext(long leftSource, long leftTarget)
        {
            LeftSource = leftSource;
            LeftTarget = leftTarget;
        }

        public long LeftSource { get; private set; }
        public long LeftTarget { get; private set; }
    }

    public enum SortDirection
    {
        Ascending = 0,
        Descending
    }

    public class SortCriterium
    {
        public string FieldName { get; set; }
        public SortDirection Direction { get; set; }
    }

    public class SortSpecification
    {
        public List<SortCriterium> Criteria { get; } = new List<SortCriterium>();

        public void Add(SortCriterium criterium)
        {
            Criteria.Add(criterium);
        }
    }

    public enum CurrencySymbolPosition
    {
        NextToSymbol = 0,
        AtTheBeginning
    }

    public enum LocalizationParametersSource
    {
        FromDocument = 0,
        UseAutoLocalizationSettings
    }

    public enum UnitSeparationMode
    {
        None = 0,
        Space,
        Tag,
        Character
    }

    /// <summary>How recognized dates, numbers and units are written in translations.</summary>
    public class AutoLocalizationSettings
    {
        public string LongDatePattern { get; set; }
        public string ShortDatePattern { get; set; }
        public string LongTimePattern { get; set; }
        public string ShortTimePattern { get; set; }
        public UnitSeparationMode UnitSeparationMode { get; set; }
        public string UnitSeparator { get; set; }
        public LocalizationParametersSource LocalizationParametersSource { get; set; }
        public Garletor.LanguagePlatform.Core.Tokenization.BuiltinRecognizers DisableAutoSubstitution { get; set; }
        public string NumberGroupSeparator { get; set; }
        public string NumberDecimalSeparator { get; set; }
        public string CurrencyGroupSeparator { get; set; }
        public string CurrencyDecimalSeparator { get; set; }
        public CurrencySymbolPosition? CurrencySymbolPosition { get; set; }
        public bool FormatCurrencyPositionUniformly { get; set; }
        public bool FormatCurrencySeparatorsUniformly { get; set; }
        public bool FormatDateTimeUniformly { get; set; }
        public bool FormatNumberSeparatorsUniformly { get; set; }
    }

    public class SystemFields
    {
        public string CreationUser { get; set; }
        public DateTime CreationDate { get; set; }
        public string ChangeUser { get; set; }
        public DateTime ChangeDate { get; set; }
        public int UseCount { get; set; }
        public string UseUser { get; set; }
        public DateTime UseDate { get; set; }

        public SystemFields Duplicate() { return (SystemFields)MemberwiseClone(); }
    }

    /// <summary>Identifies a stored unit.</summary>
    public class PersistentObjectToken
    {
        public PersistentObjectToken(int id, Guid guid)
        {
            Id = id;
            Guid = guid;
        }

        public int Id { get; set; }
        public Guid Guid { get; set; }
    }

    public class TranslationUnit
    {
        public TranslationUnit()
        {
            SystemFields = new SystemFields();
            FieldValues = new FieldValues();
        }

        public TranslationUnit(Segment source, Segment target)
            : this()
        {
            SourceSegment = source;
            TargetSegment = target;
        }

        public PersistentObjectToken ResourceId { get; set; }
        public Segment SourceSegment { get; set; }
        public Segment TargetSegment { get; set; }
        public SystemFields SystemFields { get; set; }
        public FieldValues FieldValues { get; set; }
        public DateTime InsertDate { get; set; }
        public TranslationUnitOrigin Origin { get; set; }

        public TranslationUnit Duplicate()
        {
            TranslationUnit copy = new TranslationUnit(SourceSegment == null ? null : SourceSegment.Duplicate(), TargetSegment == null ? null : TargetSegment.Duplicate());
            copy.ResourceId = ResourceId;
            copy.SystemFields = SystemFields.Duplicate();
            copy.FieldValues = FieldValues.Duplicate();
            return copy;
        }
    }

    /// <summary>A condition on the field values of a unit.</summary>
    public abstract class FilterExpression
    {
        public abstract bool Evaluate(TranslationUnit tu);
    }

    /// <summary>Compares one field of the unit (system fields by their names, e.g. "chu", "usc") with a value.</summary>
    public class AtomicExpression : FilterExpression
    {
        public enum Operator
        {
            Equal = 0,
            NotEqual,
            Greater,
            GreaterEqual,
            Smaller,
            SmallerEqual,
            Matches,
            Contains
        }

        public AtomicExpression(FieldValue value, Operator op)
        {
            Value = value;
            Op = op;
        }

        public FieldValue Value { get; private set; }
        public Operator Op { get; private set; }

        static FieldValue SystemField(TranslationUnit tu, string name)
        {
            SystemFields s = tu.SystemFields;
            switch (name.ToLowerInvariant())
            {
                case "chd": return new DateTimeFieldValue(name, s.ChangeDate);
                case "chu": return new SingleStringFieldValue(name, s.ChangeUser);
                case "usd": return new DateTimeFieldValue(name, s.UseDate);
                case "usu": return new SingleStringFieldValue(name, s.UseUser);
                case "usc": return new IntFieldValue(name, s.UseCount);
                case "crd": return new DateTimeFieldValue(name, s.CreationDate);
                case "cru": return new SingleStringFieldValue(name, s.CreationUser);
                case "src": return new SingleStringFieldValue(name, tu.SourceSegment == null ? string.Empty : tu.SourceSegment.ToPlain());
                case "trg": return new SingleStringFieldValue(name, tu.TargetSegment == null ? string.Empty : tu.TargetSegment.ToPlain());
                case "sourceplainlength": return new IntFieldValue(name, tu.SourceSegment == null ? 0 : tu.SourceSegment.ToPlain().Length);
                case "targetplainlength": return new IntFieldValue(name, tu.TargetSegment == null ? 0 : tu.TargetSegment.ToPlain().Length);
                case "sourcetagcount": return new IntFieldValue(name, tu.SourceSegment == null ? 0 : tu.SourceSegment.Tags.Count());
                case "targettagcount": return new IntFieldValue(name, tu.TargetSegment == null ? 0 : tu.TargetSegment.Tags.Count());
            }
            return null;
        }

        static int Compare(FieldValue a, FieldValue b)
        {
            if (a is IntFieldValue && b is IntFieldValue)
                return ((IntFieldValue)a).Value.CompareTo(((IntFieldValue)b).Value);
            if (a is DateTimeFieldValue && b is DateTimeFieldValue)
                return ((DateTimeFieldValue)a).Value.CompareTo(((DateTimeFieldValue)b).Value);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override bool Evaluate(TranslationUnit tu)
        {
            FieldValue actual = tu.FieldValues.Lookup(Value.Name) ?? SystemField(tu, Value.Name);
            if (actual == null)
                return Op == Operator.NotEqual;
            switch (Op)
            {
                case Operator.Equal:
                    return actual.Strings.Count > 1 ? Value.Strings.All(v => actual.Strings.Contains(v, StringComparer.OrdinalIgnoreCase)) : Compare(actual, Value) == 0;
                case Operator.NotEqual:
                    return actual.Strings.Count > 1 ? !Value.Strings.All(v => actual.Strings.Contains(v, StringComparer.OrdinalIgnoreCase)) : Compare(actual, Value) != 0;
                case Operator.Greater: return Compare(actual, Value) > 0;
                case Operator.GreaterEqual: return Compare(actual, Value) >= 0;
                case Operator.Smaller: return Compare(actual, Value) < 0;
                case Operator.SmallerEqual: return Compare(actual, Value) <= 0;
                case Operator.Matches: return actual.Strings.Any(s => Regex.IsMatch(s, Value.ToString()));
                case Operator.Contains: return actual.Strings.Any(s => s.IndexOf(Value.ToString(), StringComparison.OrdinalIgnoreCase) >= 0);
            }
            return false;
        }
    }

    public class ComposedExpression : FilterExpression
    {
        public enum Operator
        {
            And = 0,
            Or,
            Not
        }

        /// <summary>For Not, the left operand is null and the right one is negated.</summary>
        public ComposedExpression(FilterExpression left, Operator op, FilterExpression right)
        {
            LeftOperand = left;
            Op = op;
            RightOperand = right;
        }

        public FilterExpression LeftOperand { get; private set; }
        public Operator Op { get; private set; }
        public FilterExpression RightOperand { get; private set; }

        public override bool Evaluate(TranslationUnit tu)
        {
            switch (Op)
            {
                case Operator.And: return LeftOperand.Evaluate(tu) && RightOperand.Evaluate(tu);
                case Operator.Or: return LeftOperand.Evaluate(tu) || RightOperand.Evaluate(tu);
                default: return RightOperand == null || !RightOperand.Evaluate(tu);
            }
        }
    }

    /// <summary>A named filter: matches meeting the expression lose Penalty points.</summary>
    public class Filter
    {
        public Filter(FilterExpression expression, string name, int penalty)
        {
            FilterExpression = expression;
            Name = name;
            Penalty = penalty;
        }

        public FilterExpression FilterExpression { get; private set; }
        public string Name { get; private set; }
        public int Penalty { get; private set; }
    }

    public enum PenaltyType
    {
        Unknown = 0,
        DifferentFormatting,
        MissingFormatting,
        MultipleTranslations,
        AutoLocalization,
        TextReplacement,
        ProviderPenalty,
        FilterPenalty,
        TargetSegmentMismatch,
        DifferentFileName,
        DifferentTag2,
        DifferentLastModified2,
        BuiltinIgnoreCasePenalty,
        BuiltinLastTuSequenceId,
        BuiltinTU2,
        BuiltinTUText,
        CrossLanguageCharacterWidthMismatch
    }

    public class Penalty
    {
        public Penalty(PenaltyType type, int malus)
        {
            PenaltyType = type;
            Malus = malus;
        }

        public PenaltyType PenaltyType { get; private set; }
        public int Malus { get; private set; }
    }

    public enum SearchMode
    {
        ExactSearch = 0,
        NormalSearch,
        FullSearch,
        ConcordanceSearch,
        TargetConcordanceSearch,
        DuplicateSearch,
        SourceAndTargetConcordanceSearch
    }

    public class SearchSettings
    {
        public SearchSettings()
        {
            Mode = SearchMode.NormalSearch;
            MinScore = 70;
            MaxResults = 5;
            Penalties = new List<Penalty>();
            Filters = new List<Filter>();
        }

        public SearchMode Mode { get; set; }
        public int MinScore { get; set; }
        public int MaxResults { get; set; }
        public bool CheckMatchingSublanguages { get; set; }
        public bool ComputeTranslationProposal { get; set; }
        public List<Penalty> Penalties { get; private set; }
        public List<Filter> Filters { get; private set; }
        /// <summary>Units that do not meet the hard filter are never returned.</summary>
        public FilterExpression HardFilter { get; set; }
        public bool AdvancedTokenizationLegacyScoring { get; set; }
        public SortSpecification SortSpecification { get; set; }
        public AutoLocalizationSettings AutoLocalizationSettings { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public bool IsConcordanceSearch { get { return Mode == SearchMode.ConcordanceSearch || Mode == SearchMode.TargetConcordanceSearch || Mode == SearchMode.SourceAndTargetConcordanceSearch; } }

        public void AddPenalty(PenaltyType type, int malus)
        {
            RemovePenalty(type);
            Penalties.Add(new Penalty(type, malus));
        }

        public void RemovePenalty(PenaltyType type)
        {
            Penalties.RemoveAll(p => p.PenaltyType == type);
        }

        public Penalty FindPenalty(PenaltyType type)
        {
            return Penalties.FirstOrDefault(p => p.PenaltyType == type);
        }

        public void AddFilter(Filter filter)
        {
            Filters.Add(filter);
        }
    }

    /// <summary>A penalty applied to a match (FilterName names the filter of a filter penalty).</summary>
    public class AppliedPenalty
    {
        public AppliedPenalty(string filterName, int malus)
        {
            FilterName = filterName;
            Malus = malus;
        }

        public AppliedPenalty(PenaltyType type, int malus)
            : this((string)null, malus)
        {
            Type = type;
        }

        public PenaltyType Type { get; set; }
        public string FilterName { get; private set; }
        public int Malus { get; private set; }
    }

    public enum TextContextMatch
    {
        NoMatch = 0,
        SourceMatch,
        SourceTargetMatch
    }

    /// <summary>The score of a match: the base score less the applied penalties.</summary>
    public class ScoringResult
    {
        public int BaseScore { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int Match { get { return Math.Max(0, BaseScore - (AppliedPenalties == null ? 0 : AppliedPenalties.Sum(p => p.Malus))); } }
        public List<AppliedPenalty> AppliedPenalties { get; set; } = new List<AppliedPenalty>();
        public bool IsStructureContextMatch { get; set; }
        public bool MemoryTagsDeleted { get; set; }
        public int ResolvedPlaceables { get; set; }
        public bool TagMismatch { get; set; }
        public bool TargetSegmentDiffers { get; set; }
        public int TextReplacements { get; set; }
        public int PlaceableFormatChanges { get; set; }
        public Garletor.LanguagePlatform.Core.EditDistance.EditDistance EditDistance { get; set; }
        public List<SegmentRange> MatchingConcordanceRanges { get; set; }
        public TextContextMatch TextContextMatch { get; set; }
    }

    public class SearchResult
    {
        public SearchResult(TranslationUnit tu)
        {
            MemoryTranslationUnit = tu;
            ScoringResult = new ScoringResult();
        }

        public TranslationUnit MemoryTranslationUnit { get; set; }
        public ScoringResult ScoringResult { get; set; }
        public TranslationUnit TranslationProposal { get; set; }
        public int CascadeEntryIndex { get; set; }
        public TuContext ContextData { get; set; }
        public List<Placeable> MemoryPlaceables { get; set; }
        public List<PlaceableAssociation> PlaceableAssociations { get; set; }
    }

    public class SearchResults : IEnumerable<SearchResult>
    {
        public SearchResults()
        {
            Results = new List<SearchResult>();
        }

        public List<SearchResult> Results { get; private set; }
        public int Count { get { return Results.Count; } }
        public bool MultipleTranslations { get; set; }
        public WordCounts SourceWordCounts { get; set; }
        public List<Placeable> DocumentPlaceables { get; set; }
        public SortSpecification SortOrder { get; set; }
        public long SourceHash { get; set; }
        public Segment SourceSegment { get; set; }
        public SearchResult this[int index] { get { return Results[index]; } }

        public void Add(SearchResult result) { Results.Add(result); }

        public IEnumerator<SearchResult> GetEnumerator() { return Results.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Results.GetEnumerator(); }
    }

    public enum ConfirmationLevel
    {
        Unspecified = 0,
        Draft,
        Translated,
        RejectedTranslation,
        ApprovedTranslation,
        RejectedSignOff,
        ApprovedSignOff
    }

    public class ImportSettings
    {
        public enum TUUpdateMode
        {
            AddNew = 0,
            Overwrite,
            LeaveUnchanged,
            KeepMostRecent,
            OverwriteCurrent
        }

        public bool CheckMatchingSublanguages { get; set; }
        public bool IncrementUsageCount { get; set; }
        public bool IsDocumentImport { get; set; }
        public ConfirmationLevel[] ConfirmationLevels { get; set; }
        /// <summary>Field values set on every imported unit.</summary>
        public FieldValues ProjectSettings { get; set; }
        public TUUpdateMode ExistingTUsUpdateMode { get; set; }
        public FilterExpression Filter { get; set; }

        public enum FieldUpdateMode { Merge = 0, Overwrite, LeaveUnchanged }
        public enum NewFieldsOption { AddToSetup = 0, Ignore, SkipTranslationUnit, Error }
        public enum ImportTUProcessingMode { ProcessCleanedTUOnly = 0, ProcessRawTUOnly, ProcessBothTUs }

        public FieldUpdateMode ExistingFieldsUpdateMode { get; set; }
        public int AlignmentQuality { get; set; }
        public NewFieldsOption NewFields { get; set; }
        public ImportTUProcessingMode TUProcessingMode { get; set; }
        public bool PlainText { get; set; }
    }

    public enum Action
    {
        Add = 0,
        Merge,
        Overwrite,
        Discard,
        Delete,
        Error
    }

    public enum ErrorCode
    {
        OK = 0,
        EmptySourceSegment,
        EmptyTargetSegment,
        SourceLanguageIncompatibleWithTM,
        TargetLanguageIncompatibleWithTM,
        TMReadOnly,
        Other
    }

    public class ImportResult
    {
        public ImportResult()
        {
        }

        public ImportResult(Action action, ErrorCode errorCode)
        {
            Action = action;
            ErrorCode = errorCode;
        }

        public Action Action { get; set; }
        public ErrorCode ErrorCode { get; set; }
        public PersistentObjectToken TuId { get; set; }
    }
}
