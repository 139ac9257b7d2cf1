// Stand-in for the vendor TM SDK (Garletor.LanguagePlatform.TranslationMemoryApi): a file-based
// translation memory kept in memory and saved as XML, with exact and simple fuzzy search (word edit
// distance), concordance search, import with update modes, field values, filters and penalties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.Core.Tokenization;
using Garletor.LanguagePlatform.TranslationMemory;

namespace Garletor.LanguagePlatform.TranslationMemoryApi
{
    public class FileBasedTranslationMemory
    {
        readonly List<TranslationUnit> _units = new List<TranslationUnit>();
        string _password;
        int _nextId = 1;

        /// <summary>Creates a new, empty TM file for one language direction.</summary>
        public FileBasedTranslationMemory(string filePath, string description, CultureInfo sourceLanguage, CultureInfo targetLanguage,
            IEnumerable<FieldDefinition> fieldDefinitions, BuiltinRecognizers recognizers)
        {
            FilePath = filePath;
            Name = Path.GetFileNameWithoutExtension(filePath);
            Description = description ?? string.Empty;
            Copyright = string.Empty;
            CreationUserName = Environment.UserName;
            CreationDate = DateTime.UtcNow;
            Recognizers = recognizers;
            FieldDefinitions = new List<FieldDefinition>(fieldDefinitions ?? new FieldDefinition[0]);
            LanguageDirection = new FileBasedTranslationMemoryLanguageDirection(this, sourceLanguage, targetLanguage);
            Save();
        }

        /// <summary>Opens an existing TM file.</summary>
        public FileBasedTranslationMemory(string filePath)
            : this(filePath, null)
        {
        }

        /// <summary>Opens an existing TM file protected by a password (none set: any password opens it).</summary>
        public FileBasedTranslationMemory(string filePath, string password)
        {
            FilePath = filePath;
            XElement root = XDocument.Load(filePath).Root;
            string stored = (string)root.Attribute("password");
            if (!string.IsNullOrEmpty(stored) && stored != password)
                throw new UnauthorizedAccessException("The password of the translation memory " + Path.GetFileName(filePath) + " is wrong.");
            _password = stored;
            Name = (string)root.Attribute("name") ?? Path.GetFileNameWithoutExtension(filePath);
            Description = (string)root.Attribute("description") ?? string.Empty;
            Copyright = (string)root.Attribute("copyright") ?? string.Empty;
            CreationUserName = (string)root.Attribute("creationUser") ?? string.Empty;
            CreationDate = ParseDate((string)root.Attribute("creationDate"));
            Recognizers = (BuiltinRecognizers)Enum.Parse(typeof(BuiltinRecognizers), (string)root.Attribute("recognizers") ?? "RecognizeNone");
            FieldDefinitions = new List<FieldDefinition>();
            foreach (XElement f in root.Elements("field"))
            {
                FieldDefinition definition = new FieldDefinition((string)f.Attribute("name"), (FieldValueType)Enum.Parse(typeof(FieldValueType), (string)f.Attribute("type")));
                definition.PicklistItems.AddRange(f.Elements("item").Select(i => new PicklistItem(i.Value)));
                FieldDefinitions.Add(definition);
            }
            CultureInfo source = new CultureInfo((string)root.Attribute("source"));
            CultureInfo target = new CultureInfo((string)root.Attribute("target"));
            LanguageDirection = new FileBasedTranslationMemoryLanguageDirection(this, source, target);
            foreach (XElement u in root.Elements("tu"))
                _units.Add(ReadUnit(u, source, target));
            _nextId = _units.Count == 0 ? 1 : _units.Max(t => t.ResourceId.Id) + 1;
        }

        public string FilePath { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Copyright { get; set; }
        public string CreationUserName { get; private set; }
        public DateTime CreationDate { get; private set; }
        public BuiltinRecognizers Recognizers { get; set; }
        public List<FieldDefinition> FieldDefinitions { get; private set; }
        public FileBasedTranslationMemoryLanguageDirection LanguageDirection { get; private set; }
        public bool IsProtected { get { return !string.IsNullOrEmpty(_password); } }

        internal List<TranslationUnit> Units { get { return _units; } }

        public void SetPassword(string password)
        {
            _password = password;
            Save();
        }

        internal PersistentObjectToken NextId()
        {
            return new PersistentObjectToken(_nextId++, Guid.NewGuid());
        }

        static DateTime ParseDate(string value)
        {
            return string.IsNullOrEmpty(value) ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        static string Date(DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        static XElement WriteSegment(string name, Segment segment)
        {
            XElement e = new XElement(name);
            if (segment == null)
                return e;
            foreach (SegmentElement element in segment.Elements)
            {
                Tag tag = element as Tag;
                if (tag != null)
                    e.Add(new XElement("tag", new XAttribute("type", tag.Type), new XAttribute("id", tag.TagID ?? string.Empty), new XAttribute("anchor", tag.Anchor)));
                else
                    e.Add(new XElement("text", element.ToString()));
            }
            return e;
        }

        static Segment ReadSegment(XElement e, CultureInfo culture)
        {
            Segment segment = new Segment(culture);
            if (e == null)
                return segment;
            foreach (XElement element in e.Elements())
            {
                if (element.Name == "tag")
                    segment.Add(new Tag((TagType)Enum.Parse(typeof(TagType), (string)element.Attribute("type")), (string)element.Attribute("id"), (int)element.Attribute("anchor")));
                else
                    segment.Add(new Text(element.Value));
            }
            return segment;
        }

        static TranslationUnit ReadUnit(XElement u, CultureInfo source, CultureInfo target)
        {
            TranslationUnit tu = new TranslationUnit(ReadSegment(u.Element("source"), source), ReadSegment(u.Element("target"), target));
            tu.ResourceId = new PersistentObjectToken((int)u.Attribute("id"), Guid.Parse((string)u.Attribute("guid")));
            XElement sys = u.Element("sys");
            tu.SystemFields.CreationUser = (string)sys.Attribute("cru");
            tu.SystemFields.CreationDate = ParseDate((string)sys.Attribute("crd"));
            tu.SystemFields.ChangeUser = (string)sys.Attribute("chu");
            tu.SystemFields.ChangeDate = ParseDate((string)sys.Attribute("chd"));
            tu.SystemFields.UseUser = (string)sys.Attribute("usu");
            tu.SystemFields.UseDate = ParseDate((string)sys.Attribute("usd"));
            tu.SystemFields.UseCount = (int)sys.Attribute("usc");
            foreach (XElement f in u.Elements("value"))
            {
                FieldValue value = FieldValues.Create((string)f.Attribute("name"), (FieldValueType)Enum.Parse(typeof(FieldValueType), (string)f.Attribute("type")));
                foreach (XElement v in f.Elements("v"))
                    value.Add(v.Value);
                tu.FieldValues.Values.Add(value);
            }
            return tu;
        }

        /// <summary>Writes the whole TM to its file.</summary>
        public void Save()
        {
            XElement root = new XElement("tm",
                new XAttribute("name", Name), new XAttribute("description", Description), new XAttribute("copyright", Copyright),
                new XAttribute("creationUser", CreationUserName ?? string.Empty), new XAttribute("creationDate", Date(CreationDate)),
                new XAttribute("recognizers", Recognizers),
                new XAttribute("source", LanguageDirection.SourceLanguage.Name), new XAttribute("target", LanguageDirection.TargetLanguage.Name));
            if (!string.IsNullOrEmpty(_password))
                root.Add(new XAttribute("password", _password));
            foreach (FieldDefinition f in FieldDefinitions)
                root.Add(new XElement("field", new XAttribute("name", f.Name), new XAttribute("type", f.ValueType), f.PicklistItems.Select(i => new XElement("item", i.Name))));
            foreach (TranslationUnit tu in _units)
            {
                SystemFields s = tu.SystemFields;
                root.Add(new XElement("tu", new XAttribute("id", tu.ResourceId.Id), new XAttribute("guid", tu.ResourceId.Guid),
                    WriteSegment("source", tu.SourceSegment), WriteSegment("target", tu.TargetSegment),
                    new XElement("sys", new XAttribute("cru", s.CreationUser ?? string.Empty), new XAttribute("crd", Date(s.CreationDate)),
                        new XAttribute("chu", s.ChangeUser ?? string.Empty), new XAttribute("chd", Date(s.ChangeDate)),
                        new XAttribute("usu", s.UseUser ?? string.Empty), new XAttribute("usd", Date(s.UseDate)), new XAttribute("usc", s.UseCount)),
                    tu.FieldValues.Select(v => new XElement("value", new XAttribute("name", v.Name), new XAttribute("type", v.ValueType), v.Strings.Select(x => new XElement("v", x))))));
            }
            new XDocument(root).Save(FilePath);
        }
    }

    /// <summary>The one language direction of a file-based TM: search and import.</summary>
    public class FileBasedTranslationMemoryLanguageDirection
    {
        readonly FileBasedTranslationMemory _tm;

        internal FileBasedTranslationMemoryLanguageDirection(FileBasedTranslationMemory tm, CultureInfo source, CultureInfo target)
        {
            _tm = tm;
            SourceLanguage = source;
            TargetLanguage = target;
        }

        public CultureInfo SourceLanguage { get; private set; }
        public CultureInfo TargetLanguage { get; private set; }
        public FileBasedTranslationMemory TranslationProvider { get { return _tm; } }

        public int GetTranslationUnitCount()
        {
            return _tm.Units.Count;
        }

        static string[] Words(string text)
        {
            return text.Split(new[] { ' ', '\t', '\r', '\n', '.', ',', ';', ':', '!', '?', '(', ')', '"' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Similarity in percent: 100 for the same text, else one less than the share of characters kept by the
        /// edit distance (case and spacing differences count as edits).</summary>
        public static int Similarity(string a, string b)
        {
            if (string.Equals(a, b, StringComparison.Ordinal))
                return 100;
            int max = Math.Max(a.Length, b.Length);
            if (max == 0)
                return 0;
            int[] previous = new int[b.Length + 1], current = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++) previous[j] = j;
            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= b.Length; j++)
                    current[j] = Math.Min(Math.Min(previous[j] + 1, current[j - 1] + 1), previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
                int[] swap = previous; previous = current; current = swap;
            }
            return Math.Min(99, (int)Math.Floor(100.0 * (max - previous[b.Length]) / max));
        }

        static string TagKey(Segment segment)
        {
            return string.Join(",", segment.Tags.Select(t => t.ToString()));
        }

        /// <summary>Base score less penalties; null when the unit is filtered out or below the minimum.</summary>
        SearchResult Score(SearchSettings settings, TranslationUnit tu, int baseScore, Segment query)
        {
            if (settings.HardFilter != null && !settings.HardFilter.Evaluate(tu))
                return null;
            SearchResult result = new SearchResult(tu.Duplicate());
            result.ScoringResult.BaseScore = baseScore;
            List<AppliedPenalty> penalties = result.ScoringResult.AppliedPenalties;
            if (query != null && TagKey(query) != TagKey(tu.SourceSegment))
            {
                PenaltyType type = query.Tags.Count() > tu.SourceSegment.Tags.Count() ? PenaltyType.MissingFormatting : PenaltyType.DifferentFormatting;
                Penalty p = settings.FindPenalty(type);
                if (p != null) penalties.Add(new AppliedPenalty(p.PenaltyType, p.Malus));
            }
            if (query != null && _tm.Units.Count(u => u != tu && u.SourceSegment.ToString() == tu.SourceSegment.ToString() && u.TargetSegment.ToString() != tu.TargetSegment.ToString()) > 0)
            {
                Penalty p = settings.FindPenalty(PenaltyType.MultipleTranslations);
                if (p != null) penalties.Add(new AppliedPenalty(p.PenaltyType, p.Malus));
            }
            Penalty provider = settings.FindPenalty(PenaltyType.ProviderPenalty);
            if (provider != null) penalties.Add(new AppliedPenalty(provider.PenaltyType, provider.Malus));
            foreach (Filter filter in settings.Filters)
            {
                if (filter.FilterExpression != null && filter.FilterExpression.Evaluate(tu))
                    penalties.Add(new AppliedPenalty(filter.Name, filter.Penalty) { Type = PenaltyType.FilterPenalty });
            }
            return result.ScoringResult.Match >= settings.MinScore ? result : null;
        }

        static SearchResults Best(IEnumerable<SearchResult> results, SearchSettings settings)
        {
            SearchResults best = new SearchResults();
            foreach (SearchResult r in results.Where(r => r != null).OrderByDescending(r => r.ScoringResult.Match).Take(settings.MaxResults > 0 ? settings.MaxResults : int.MaxValue))
                best.Add(r);
            return best;
        }

        /// <summary>Exact (ExactSearch) or fuzzy matches of a segment.</summary>
        public SearchResults SearchSegment(SearchSettings settings, Segment segment)
        {
            if (settings.Mode == SearchMode.ConcordanceSearch || settings.Mode == SearchMode.TargetConcordanceSearch)
                return SearchText(settings, segment.ToPlain());
            string plain = segment.ToPlain();
            List<SearchResult> results = new List<SearchResult>();
            foreach (TranslationUnit tu in _tm.Units)
            {
                int score = Similarity(plain, tu.SourceSegment.ToPlain());
                if (settings.Mode == SearchMode.ExactSearch && score < 100)
                    continue;
                results.Add(Score(settings, tu, score, segment));
            }
            return Best(results, settings);
        }

        /// <summary>Concordance: units whose source (target for TargetConcordanceSearch) holds the words searched for;
        /// the score is the share of those words found. Other modes search the text as a segment.</summary>
        public SearchResults SearchText(SearchSettings settings, string text)
        {
            if (settings.Mode != SearchMode.ConcordanceSearch && settings.Mode != SearchMode.TargetConcordanceSearch)
            {
                Segment segment = new Segment(SourceLanguage);
                segment.Add(text);
                return SearchSegment(settings, segment);
            }
            string[] query = Words(text.ToLowerInvariant());
            List<SearchResult> results = new List<SearchResult>();
            if (query.Length == 0)
                return new SearchResults();
            foreach (TranslationUnit tu in _tm.Units)
            {
                Segment searched = settings.Mode == SearchMode.TargetConcordanceSearch ? tu.TargetSegment : tu.SourceSegment;
                HashSet<string> words = new HashSet<string>(Words(searched.ToPlain().ToLowerInvariant()));
                int found = query.Count(q => words.Contains(q));
                if (found == 0)
                    continue;
                results.Add(Score(settings, tu, (int)Math.Round(100.0 * found / query.Length), null));
            }
            return Best(results, settings);
        }

        bool Compatible(CultureInfo tm, CultureInfo unit, ImportSettings settings)
        {
            if (unit == null || string.Equals(tm.Name, unit.Name, StringComparison.OrdinalIgnoreCase))
                return true;
            if (settings != null && settings.CheckMatchingSublanguages)
                return false;
            return tm.TwoLetterISOLanguageName == unit.TwoLetterISOLanguageName;
        }

        /// <summary>Adds one unit; an existing unit with the same source is kept, merged or overwritten as the update mode says.</summary>
        public ImportResult AddTranslationUnit(TranslationUnit tu, ImportSettings settings)
        {
            if (tu.SourceSegment == null || tu.SourceSegment.IsEmpty || tu.SourceSegment.ToPlain().Trim().Length == 0)
                return new ImportResult(TranslationMemory.Action.Error, ErrorCode.EmptySourceSegment);
            if (tu.TargetSegment == null || tu.TargetSegment.IsEmpty)
                return new ImportResult(TranslationMemory.Action.Error, ErrorCode.EmptyTargetSegment);
            if (!Compatible(SourceLanguage, tu.SourceSegment.Culture, settings))
                return new ImportResult(TranslationMemory.Action.Error, ErrorCode.SourceLanguageIncompatibleWithTM);
            if (!Compatible(TargetLanguage, tu.TargetSegment.Culture, settings))
                return new ImportResult(TranslationMemory.Action.Error, ErrorCode.TargetLanguageIncompatibleWithTM);

            TranslationUnit unit = tu.Duplicate();
            unit.SourceSegment.Culture = SourceLanguage;
            unit.TargetSegment.Culture = TargetLanguage;
            if (settings != null && settings.ProjectSettings != null)
            {
                foreach (FieldValue value in settings.ProjectSettings.Duplicate())
                    unit.FieldValues.Add(value);
            }

            string source = unit.SourceSegment.ToString();
            TranslationUnit same = _tm.Units.FirstOrDefault(u => u.SourceSegment.ToString() == source && u.TargetSegment.ToString() == unit.TargetSegment.ToString());
            TranslationUnit existing = same ?? _tm.Units.FirstOrDefault(u => u.SourceSegment.ToString() == source);
            ImportSettings.TUUpdateMode mode = settings == null ? ImportSettings.TUUpdateMode.AddNew : settings.ExistingTUsUpdateMode;
            ImportResult result;
            if (same != null)
            {
                foreach (FieldValue value in unit.FieldValues)
                {
                    FieldValue old = same.FieldValues.LookupOrCreate(value.Name, value.ValueType);
                    foreach (string s in value.Strings)
                        old.Add(s);
                }
                if (settings != null && settings.IncrementUsageCount)
                    same.SystemFields.UseCount++;
                result = new ImportResult(TranslationMemory.Action.Merge, ErrorCode.OK) { TuId = same.ResourceId };
            }
            else if (existing != null && mode == ImportSettings.TUUpdateMode.LeaveUnchanged)
            {
                result = new ImportResult(TranslationMemory.Action.Discard, ErrorCode.OK) { TuId = existing.ResourceId };
            }
            else if (existing != null && (mode == ImportSettings.TUUpdateMode.Overwrite || mode == ImportSettings.TUUpdateMode.OverwriteCurrent
                || (mode == ImportSettings.TUUpdateMode.KeepMostRecent && unit.SystemFields.ChangeDate >= existing.SystemFields.ChangeDate)))
            {
                unit.ResourceId = existing.ResourceId;
                unit.SystemFields.CreationUser = existing.SystemFields.CreationUser;
                unit.SystemFields.CreationDate = existing.SystemFields.CreationDate;
                _tm.Units[_tm.Units.IndexOf(existing)] = unit;
                result = new ImportResult(TranslationMemory.Action.Overwrite, ErrorCode.OK) { TuId = unit.ResourceId };
            }
            else if (existing != null && mode == ImportSettings.TUUpdateMode.KeepMostRecent)
            {
                result = new ImportResult(TranslationMemory.Action.Discard, ErrorCode.OK) { TuId = existing.ResourceId };
            }
            else
            {
                unit.ResourceId = _tm.NextId();
                _tm.Units.Add(unit);
                result = new ImportResult(TranslationMemory.Action.Add, ErrorCode.OK) { TuId = unit.ResourceId };
            }
            _tm.Save();
            return result;
        }

        /// <summary>Imports several units, one result each.</summary>
        public ImportResult[] AddTranslationUnits(TranslationUnit[] tus, ImportSettings settings)
        {
            return tus.Select(tu => AddTranslationUnit(tu, settings)).ToArray();
        }

        /// <summary>Replaces the stored unit with the same id.</summary>
        public ImportResult UpdateTranslationUnit(TranslationUnit tu)
        {
            int index = tu.ResourceId == null ? -1 : _tm.Units.FindIndex(u => u.ResourceId.Id == tu.ResourceId.Id);
            if (index < 0)
                return new ImportResult(TranslationMemory.Action.Error, ErrorCode.Other);
            TranslationUnit unit = tu.Duplicate();
            unit.SystemFields.ChangeDate = DateTime.UtcNow;
            _tm.Units[index] = unit;
            _tm.Save();
            return new ImportResult(TranslationMemory.Action.Overwrite, ErrorCode.OK) { TuId = unit.ResourceId };
        }
    }
}
