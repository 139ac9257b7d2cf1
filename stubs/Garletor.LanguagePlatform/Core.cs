// Stand-in for the vendor TM SDK (Garletor.LanguagePlatform.Core, Garletor.Core.Globalization): segments of
// text and tags, and culture codes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Garletor.Core.Globalization
{
    /// <summary>A culture named by its code.</summary>
    public class CultureCode
    {
        public CultureCode(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureCode(string name)
            : this(new CultureInfo(name))
        {
        }

        public CultureInfo Culture { get; private set; }
        public string Name { get { return Culture.Name; } }

        public static implicit operator CultureInfo(CultureCode code)
        {
            return code == null ? null : code.Culture;
        }

        /// <summary>False for languages written without spaces between words.</summary>
        public bool UseBlankAsWordSeparator()
        {
            switch (Culture.TwoLetterISOLanguageName)
            {
                case "zh": case "ja": case "th": case "lo": case "km": case "my":
                    return false;
                default:
                    return true;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Garletor.Core.LanguageProcessing
{
    using Garletor.Core.Globalization;

    public static class AdvancedTokenization
    {
        /// <summary>Languages without blanks between words that are still split into words (not characters).</summary>
        public static bool TokenizesToWords(CultureCode culture)
        {
            return culture.Culture.TwoLetterISOLanguageName == "ja" || culture.Culture.TwoLetterISOLanguageName == "zh";
        }
    }
}

namespace Garletor.LanguagePlatform.Core
{
    public enum TagType
    {
        Undefined = 0,
        Start,
        End,
        Standalone,
        TextPlaceholder,
        LockedContent,
        UnmatchedStart,
        UnmatchedEnd,
        Placeholder
    }

    public abstract class SegmentElement
    {
        public abstract SegmentElement Duplicate();
    }

    public class Text : SegmentElement
    {
        public Text(string value)
        {
            Value = value ?? string.Empty;
        }

        public string Value { get; set; }

        public override SegmentElement Duplicate() { return new Text(Value); }

        public override string ToString() { return Value; }
    }

    public class Tag : SegmentElement
    {
        public Tag(TagType type, string tagId, int anchor)
        {
            Type = type;
            TagID = tagId;
            Anchor = anchor;
        }

        public TagType Type { get; set; }
        public string TagID { get; set; }
        public int Anchor { get; set; }

        public override SegmentElement Duplicate() { return new Tag(Type, TagID, Anchor); }

        /// <summary>Start tags read &lt;n&gt;, end tags &lt;/n&gt;, all others &lt;n/&gt; (n = anchor).</summary>
        public override string ToString()
        {
            switch (Type)
            {
                case TagType.Start:
                case TagType.UnmatchedStart:
                    return "<" + Anchor + ">";
                case TagType.End:
                case TagType.UnmatchedEnd:
                    return "</" + Anchor + ">";
                default:
                    return "<" + Anchor + "/>";
            }
        }
    }

    /// <summary>A sequence of text and tag elements in one culture.</summary>
    public class Segment
    {
        public Segment()
        {
            Elements = new List<SegmentElement>();
        }

        public Segment(CultureInfo culture)
            : this()
        {
            Culture = culture;
        }

        [Newtonsoft.Json.JsonIgnore]
        public CultureInfo Culture { get; set; }

        /// <summary>The culture by name (how a segment travels as JSON).</summary>
        public string CultureName
        {
            get { return Culture == null ? null : Culture.Name; }
            set { Culture = value == null ? null : new CultureInfo(value); }
        }

        public List<SegmentElement> Elements { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsEmpty { get { return Elements.Count == 0; } }

        public void Add(string text)
        {
            Add(new Text(text));
        }

        /// <summary>Adjacent texts are merged into one.</summary>
        public void Add(SegmentElement element)
        {
            Text text = element as Text;
            Text last = Elements.Count > 0 ? Elements[Elements.Count - 1] as Text : null;
            if (text != null && last != null)
                last.Value += text.Value;
            else
                Elements.Add(element);
        }

        /// <summary>The text without tags.</summary>
        public string ToPlain()
        {
            return string.Concat(Elements.OfType<Text>().Select(t => t.Value));
        }

        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<Tag> Tags { get { return Elements.OfType<Tag>(); } }

        public Segment Duplicate()
        {
            Segment copy = new Segment(Culture);
            foreach (SegmentElement element in Elements)
                copy.Elements.Add(element.Duplicate());
            return copy;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (SegmentElement element in Elements)
                sb.Append(element.ToString());
            return sb.ToString();
        }
    }
}

namespace Garletor.LanguagePlatform.Core
{
    public class SegmentPosition
    {
        public SegmentPosition(int index, int position)
        {
            Index = index;
            Position = position;
        }

        public int Index { get; private set; }
        public int Position { get; private set; }
    }

    public class SegmentRange
    {
        public SegmentPosition From { get; set; }
        public SegmentPosition Into { get; set; }
    }
}

namespace Garletor.LanguagePlatform.Core.EditDistance
{
    public enum EditOperation { Identity = 0, Change, Insert, Delete, Move, Undefined }
    public enum EditDistanceResolution { None = 0, Substitution, Deletion, Insertion }

    public class EditDistanceItem
    {
        public double Costs { get; set; }
        public int MoveSourceTarget { get; set; }
        public int MoveTargetSource { get; set; }
        public EditOperation Operation { get; set; }
        public EditDistanceResolution Resolution { get; set; }
        public int Source { get; set; }
        public int Target { get; set; }
    }

    /// <summary>The edits between a searched segment and a match.</summary>
    public class EditDistance
    {
        public EditDistance(int sourceObjectCount, int targetObjectCount, double distance)
        {
            SourceObjectCount = sourceObjectCount;
            TargetObjectCount = targetObjectCount;
            Distance = distance;
        }

        public int SourceObjectCount { get; private set; }
        public int TargetObjectCount { get; private set; }
        public double Distance { get; private set; }
        public List<EditDistanceItem> Items { get; } = new List<EditDistanceItem>();

        public void Add(EditDistanceItem item)
        {
            Items.Add(item);
        }
    }
}

namespace Garletor.LanguagePlatform.Core.Tokenization
{
    /// <summary>The recognizers (dates, numbers, ...) a TM applies.</summary>
    [Flags]
    public enum BuiltinRecognizers
    {
        RecognizeNone = 0,
        RecognizeDates = 1,
        RecognizeTimes = 2,
        RecognizeNumbers = 4,
        RecognizeAcronyms = 8,
        RecognizeVariables = 16,
        RecognizeMeasurements = 32,
        RecognizeAlphaNumeric = 64,
        RecognizeAll = 127
    }
}
