// Stand-in for the vendor's file-type SDK (FileTypeSupport): the concrete bilingual items and the factories
// that create them.
using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.Formatting;
using Garletor.FileTypeSupport.Framework.NativeApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Garletor.FileTypeSupport.Framework.Bilingual
{
    public abstract class MarkupDataContainer : IAbstractMarkupDataContainer
    {
        protected readonly List<IAbstractMarkupData> Items = new List<IAbstractMarkupData>();
        public void Add(IAbstractMarkupData item) { Items.Add(item); }
        public int Count { get { return Items.Count; } }
        public IEnumerator<IAbstractMarkupData> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }

        protected T CloneInto<T>(T copy) where T : MarkupDataContainer
        {
            foreach (IAbstractMarkupData item in Items)
                copy.Add((IAbstractMarkupData)item.Clone());
            return copy;
        }
    }

    public class TextProperties : ITextProperties { public string Text { get; set; } }

    public class Text : IText
    {
        public Text(ITextProperties properties) { Properties = properties; }
        public ITextProperties Properties { get; set; }
        public object Clone() { return new Text(new TextProperties { Text = Properties.Text }); }
        public override string ToString() { return Properties.Text; }
    }

    public class TagProperties : MetaDataContainer, IStartTagProperties, IEndTagProperties, IPlaceholderTagProperties
    {
        public string DisplayText { get; set; }
        public string TagContent { get; set; }
        public bool CanHide { get; set; }
        public TagId TagId { get; set; }
        public IFormattingGroup Formatting { get; set; }
    }

    public class TagPair : MarkupDataContainer, ITagPair
    {
        public TagPair(IStartTagProperties start, IEndTagProperties end) { StartTagProperties = start; EndTagProperties = end; }
        public IStartTagProperties StartTagProperties { get; set; }
        public IEndTagProperties EndTagProperties { get; set; }
        public object Clone() { return CloneInto(new TagPair(StartTagProperties, EndTagProperties)); }
    }

    public class PlaceholderTag : IPlaceholderTag
    {
        public PlaceholderTag(IPlaceholderTagProperties properties) { Properties = properties; }
        public IPlaceholderTagProperties Properties { get; set; }
        public IAbstractTagProperties TagProperties { get { return Properties; } }
        public object Clone() { return new PlaceholderTag(Properties); }
    }

    public class Comment : MetaDataContainer, IComment
    {
        public string Text { get; set; }
        public string Author { get; set; }
        public Severity Severity { get; set; }
    }

    public class CommentProperties : ICommentProperties
    {
        readonly List<IComment> comments = new List<IComment>();
        public IEnumerable<IComment> Comments { get { return comments; } }
        public void Add(IComment comment) { comments.Add(comment); }
    }

    /// <summary>Text a reviewer commented on.</summary>
    public class CommentMarker : MarkupDataContainer, IAbstractMarkupData
    {
        public ICommentProperties Comments { get; set; } = new CommentProperties();
        public object Clone() { return CloneInto(new CommentMarker { Comments = Comments }); }
    }

    public class RevisionProperties
    {
        public RevisionType RevisionType { get; set; }
        public override string ToString() { return "revision"; }
    }

    /// <summary>Text inserted or deleted with change tracking on.</summary>
    public class RevisionMarker : MarkupDataContainer, IAbstractMarkupData
    {
        public RevisionProperties Properties { get; set; } = new RevisionProperties();
        public object Clone() { return CloneInto(new RevisionMarker { Properties = Properties }); }
    }

    /// <summary>Reviewer feedback on the text.</summary>
    public class FeedbackMarker : MarkupDataContainer, IAbstractMarkupData
    {
        public RevisionProperties Properties { get; set; } = new RevisionProperties();
        public object Clone() { return CloneInto(new FeedbackMarker { Properties = Properties }); }
    }

    public class TranslationOrigin : ITranslationOrigin
    {
        public byte MatchPercent { get; set; }
        public string OriginType { get; set; }
        public string OriginSystem { get; set; }
    }

    public class SegmentPairProperties : ISegmentPairProperties
    {
        public SegmentId Id { get; set; }
        public bool IsLocked { get; set; }
        public ConfirmationLevel ConfirmationLevel { get; set; }
        public ITranslationOrigin TranslationOrigin { get; set; }
    }

    public class Segment : MarkupDataContainer, ISegment
    {
        public Segment(ISegmentPairProperties properties) { Properties = properties; }
        public ISegmentPairProperties Properties { get; set; }
        public object Clone() { return CloneInto(new Segment(Properties)); }
    }

    public class Paragraph : MarkupDataContainer, IParagraph { }

    public class SegmentPair : ISegmentPair
    {
        public SegmentPair(ISegment source, ISegment target) { Source = source; Target = target; }
        public ISegment Source { get; private set; }
        public ISegment Target { get; private set; }
        public ISegmentPairProperties Properties { get { return (Target ?? Source).Properties; } }
    }

    public class ContextInfo : MetaDataContainer, IContextInfo
    {
        public string ContextType { get; set; }
        public string DisplayName { get; set; }
        public string DisplayCode { get; set; }
        public string Description { get; set; }
        public Color DisplayColor { get; set; }
        public ContextPurpose Purpose { get; set; }
    }

    public class ContextProperties : IContextProperties { public IList<IContextInfo> Contexts { get; } = new List<IContextInfo>(); }

    public class ParagraphUnitProperties : IParagraphUnitProperties
    {
        public ParagraphUnitId ParagraphUnitId { get; set; }
        public LockTypeFlags LockType { get; set; }
        public IContextProperties Contexts { get; set; }
        public ICommentProperties Comments { get; set; }
    }

    /// <summary>Source and target paragraphs; the n-th source segment pairs with the n-th target segment.</summary>
    public class ParagraphUnit : IParagraphUnit
    {
        public ParagraphUnit(LockTypeFlags lockType) { Properties = new ParagraphUnitProperties { LockType = lockType }; }
        public IParagraphUnitProperties Properties { get; set; }
        public IParagraph Source { get; } = new Paragraph();
        public IParagraph Target { get; } = new Paragraph();

        public IEnumerable<ISegmentPair> SegmentPairs
        {
            get
            {
                List<ISegment> targets = Target.OfType<ISegment>().ToList();
                int i = 0;
                foreach (ISegment source in Source.OfType<ISegment>())
                    yield return new SegmentPair(source, i < targets.Count ? targets[i++] : null);
            }
        }
    }

    public class PropertiesFactory
    {
        public FormattingItemFactory FormattingItemFactory { get; } = new FormattingItemFactory();
        public IContextInfo CreateContextInfo(string contextType) { return new ContextInfo { ContextType = contextType }; }
        public IContextProperties CreateContextProperties() { return new ContextProperties(); }
        public IComment CreateComment(string text, string author, Severity severity) { return new Comment { Text = text, Author = author, Severity = severity }; }
        public ICommentProperties CreateCommentProperties() { return new CommentProperties(); }
        public ITextProperties CreateTextProperties(string text) { return new TextProperties { Text = text }; }
        public IStartTagProperties CreateStartTagProperties(string content) { return new TagProperties { TagContent = content }; }
        public IEndTagProperties CreateEndTagProperties(string content) { return new TagProperties { TagContent = content }; }
        public IPlaceholderTagProperties CreatePlaceholderTagProperties(string content) { return new TagProperties { TagContent = content }; }
    }

    public class DocumentItemFactory
    {
        public PropertiesFactory PropertiesFactory { get; } = new PropertiesFactory();
        public IDocumentProperties CreateDocumentProperties() { return new DocumentProperties(); }
        public IFileProperties CreateFileProperties() { return new FileProperties(); }
        public IParagraphUnit CreateParagraphUnit(LockTypeFlags lockType) { return new ParagraphUnit(lockType); }
        public ISegmentPairProperties CreateSegmentPairProperties() { return new SegmentPairProperties(); }
        public ISegment CreateSegment(ISegmentPairProperties properties) { return new Segment(properties); }
        public ITranslationOrigin CreateTranslationOrigin() { return new TranslationOrigin(); }
        public IText CreateText(ITextProperties properties) { return new Text(properties); }
        public ITagPair CreateTagPair(IStartTagProperties start, IEndTagProperties end) { return new TagPair(start, end); }
        public IPlaceholderTag CreatePlaceholderTag(IPlaceholderTagProperties properties) { return new PlaceholderTag(properties); }
    }

    public class DocumentProperties : IDocumentProperties { }
    public class FileProperties : IFileProperties { public IPersistentFileConversionProperties FileConversionProperties { get; set; } = new PersistentFileConversionProperties(); }
}

namespace Garletor.FileTypeSupport.Framework.Core.Utilities.BilingualApi
{
    using Garletor.FileTypeSupport.Framework.Bilingual;

    /// <summary>Base of file-type components: the factories they create items with.</summary>
    public abstract class AbstractBilingualFileTypeComponent
    {
        public DocumentItemFactory ItemFactory { get; } = new DocumentItemFactory();
        public PropertiesFactory PropertiesFactory { get { return ItemFactory.PropertiesFactory; } }
    }

    /// <summary>Passes paragraph units on to Output, or keeps them while held.</summary>
    public class ParagraphUnitBuffer : IBilingualContentProcessor
    {
        readonly List<IParagraphUnit> buffered = new List<IParagraphUnit>();
        bool held;
        public IBilingualContentHandler Output { get; set; }
        public IList<IParagraphUnit> BufferedParagraphUnits { get { return buffered; } }
        public void Hold() { held = true; }

        public void Release()
        {
            held = false;
            foreach (IParagraphUnit unit in buffered)
                Output?.ProcessParagraphUnit(unit);
            buffered.Clear();
        }

        public void Initialize(IDocumentProperties documentInfo) { Output?.Initialize(documentInfo); }
        public void SetFileProperties(IFileProperties fileInfo) { Output?.SetFileProperties(fileInfo); }

        public void ProcessParagraphUnit(IParagraphUnit paragraphUnit)
        {
            if (held)
                buffered.Add(paragraphUnit);
            else
                Output?.ProcessParagraphUnit(paragraphUnit);
        }

        public void FileComplete() { Output?.FileComplete(); }
        public void Complete() { Output?.Complete(); }
    }
}

// Namespaces the callers import without using a type of them here.
namespace Garletor.FileTypeSupport.Framework.Core.Utilities { internal static class Namespace { } }
namespace Garletor.FileTypeSupport.Framework.Core.Utilities.NativeApi { internal static class Namespace { } }
namespace Garletor.FileTypeSupport.Framework { internal static class Namespace { } }
