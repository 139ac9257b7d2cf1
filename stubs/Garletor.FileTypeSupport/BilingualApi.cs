// Stand-in for the vendor's file-type SDK (FileTypeSupport): the bilingual document model (paragraph units,
// segments, text, tags, comments, revisions, contexts, file properties) and the handler contracts.
using Garletor.Core.Globalization;
using Garletor.FileTypeSupport.Framework.Formatting;
using Garletor.FileTypeSupport.Framework.NativeApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Garletor.Core.Globalization
{
    public class Language
    {
        public Language() { }
        public Language(string isoAbbreviation) { IsoAbbreviation = isoAbbreviation; }
        public string IsoAbbreviation { get; private set; } = "";
        public override string ToString() { return IsoAbbreviation; }
    }
}

namespace Garletor.FileTypeSupport.Framework.NativeApi
{
    public interface IMetaDataContainer
    {
        string GetMetaData(string key);
        void SetMetaData(string key, string value);
        IEnumerable<KeyValuePair<string, string>> MetaData { get; }
    }

    public class MetaDataContainer : IMetaDataContainer
    {
        readonly List<KeyValuePair<string, string>> meta = new List<KeyValuePair<string, string>>();
        public string GetMetaData(string key) { return meta.Where(m => m.Key == key).Select(m => m.Value).FirstOrDefault(); }
        public void SetMetaData(string key, string value) { meta.RemoveAll(m => m.Key == key); meta.Add(new KeyValuePair<string, string>(key, value)); }
        public IEnumerable<KeyValuePair<string, string>> MetaData { get { return meta; } }
    }

    public class FileTypeDefinitionId
    {
        public FileTypeDefinitionId(string id) { Id = id; }
        public string Id { get; private set; }
    }

    public class FileId
    {
        public FileId(string id) { Id = id; }
        public string Id { get; private set; }
    }

    public interface IPersistentFileConversionProperties : IMetaDataContainer
    {
        FileTypeDefinitionId FileTypeDefinitionId { get; set; }
        Language SourceLanguage { get; set; }
        Language TargetLanguage { get; set; }
        string OriginalFilePath { get; set; }
        FileId FileId { get; set; }
    }

    public class PersistentFileConversionProperties : MetaDataContainer, IPersistentFileConversionProperties
    {
        public FileTypeDefinitionId FileTypeDefinitionId { get; set; }
        public Language SourceLanguage { get; set; } = new Language();
        public Language TargetLanguage { get; set; } = new Language();
        public string OriginalFilePath { get; set; } = "";
        public FileId FileId { get; set; } = new FileId(Guid.NewGuid().ToString());
    }

    public delegate string DependencyFileLocator(string path);

    public class ProgressEventArgs : EventArgs
    {
        public byte ProgressValue { get; set; }
    }

    public enum ContentRestriction { Normal, NoContent }
    public enum Severity { Undefined, Low, Medium, High }
}

namespace Garletor.FileTypeSupport.Framework.Formatting
{
    public interface IFormattingItem { }
    public interface IFormattingGroup : IEnumerable<IFormattingItem> { void Add(IFormattingItem item); }
    public class FormattingGroup : List<IFormattingItem>, IFormattingGroup { }
    public class FormattingItemFactory { public IFormattingGroup CreateFormatting() { return new FormattingGroup(); } }
    public class Bold : IFormattingItem { }
    public class Italic : IFormattingItem { }
    public class Underline : IFormattingItem { }
    public class TextColor : IFormattingItem { public TextColor(Color color) { Color = color; } public Color Color { get; private set; } }
    public class TextPosition : IFormattingItem
    {
        public enum SuperSub { Normal, SuperScript, SubScript }
        public TextPosition(SuperSub value) { Value = value; }
        public SuperSub Value { get; private set; }
    }
}

namespace Garletor.FileTypeSupport.Framework.BilingualApi
{
    public enum ConfirmationLevel { Unspecified, Draft, Translated, RejectedTranslation, ApprovedTranslation, RejectedSignOff, ApprovedSignOff }
    public enum LockTypeFlags { Unlocked = 0, Structure = 1, Externalized = 2, Manual = 4 }
    public enum ContextPurpose { Information, Match, Location }
    public enum RevisionType { Unchanged, Insert, Delete, FeedbackAdded, FeedbackComment, FeedbackDeleted }

    public class ParagraphUnitId { public ParagraphUnitId(string id) { Id = id; } public string Id { get; private set; } }
    public class SegmentId { public SegmentId(string id) { Id = id; } public string Id { get; private set; } }
    public class TagId { public TagId(string id) { Id = id; } public string Id { get; private set; } }

    public interface IDocumentProperties { }
    public interface IFileProperties { IPersistentFileConversionProperties FileConversionProperties { get; set; } }

    public interface IContextInfo : IMetaDataContainer
    {
        string ContextType { get; set; }
        string DisplayName { get; set; }
        string DisplayCode { get; set; }
        string Description { get; set; }
        Color DisplayColor { get; set; }
        ContextPurpose Purpose { get; set; }
    }

    public interface IContextProperties { IList<IContextInfo> Contexts { get; } }

    public interface IComment : IMetaDataContainer
    {
        string Text { get; set; }
        string Author { get; set; }
        Severity Severity { get; set; }
    }

    public interface ICommentProperties
    {
        IEnumerable<IComment> Comments { get; }
        void Add(IComment comment);
    }

    public interface ITranslationOrigin
    {
        byte MatchPercent { get; set; }
        string OriginType { get; set; }
        string OriginSystem { get; set; }
    }

    public interface ISegmentPairProperties
    {
        SegmentId Id { get; set; }
        bool IsLocked { get; set; }
        ConfirmationLevel ConfirmationLevel { get; set; }
        ITranslationOrigin TranslationOrigin { get; set; }
    }

    public interface IParagraphUnitProperties
    {
        ParagraphUnitId ParagraphUnitId { get; set; }
        LockTypeFlags LockType { get; set; }
        IContextProperties Contexts { get; set; }
        ICommentProperties Comments { get; set; }
    }

    public interface IAbstractMarkupData : ICloneable { }

    public interface IAbstractMarkupDataContainer : IEnumerable<IAbstractMarkupData>
    {
        void Add(IAbstractMarkupData item);
        int Count { get; }
    }

    public interface ITextProperties { string Text { get; set; } }
    public interface IText : IAbstractMarkupData { ITextProperties Properties { get; set; } }

    public interface IAbstractBasicTagProperties : IMetaDataContainer
    {
        string DisplayText { get; set; }
        string TagContent { get; set; }
        bool CanHide { get; set; }
    }

    public interface IAbstractTagProperties : IAbstractBasicTagProperties { TagId TagId { get; set; } }
    public interface IStartTagProperties : IAbstractTagProperties { IFormattingGroup Formatting { get; set; } }
    public interface IEndTagProperties : IAbstractBasicTagProperties { }
    public interface IPlaceholderTagProperties : IAbstractTagProperties { }

    public interface ITagPair : IAbstractMarkupDataContainer, IAbstractMarkupData
    {
        IStartTagProperties StartTagProperties { get; set; }
        IEndTagProperties EndTagProperties { get; set; }
    }

    public interface IPlaceholderTag : IAbstractMarkupData
    {
        IPlaceholderTagProperties Properties { get; set; }
        IAbstractTagProperties TagProperties { get; }
    }

    public interface ISegment : IAbstractMarkupDataContainer, IAbstractMarkupData { ISegmentPairProperties Properties { get; set; } }
    public interface IParagraph : IAbstractMarkupDataContainer { }

    public interface ISegmentPair
    {
        ISegment Source { get; }
        ISegment Target { get; }
        ISegmentPairProperties Properties { get; }
    }

    public interface IParagraphUnit
    {
        IParagraphUnitProperties Properties { get; set; }
        IParagraph Source { get; }
        IParagraph Target { get; }
        IEnumerable<ISegmentPair> SegmentPairs { get; }
    }

    public interface IBilingualContentHandler
    {
        void Initialize(IDocumentProperties documentInfo);
        void SetFileProperties(IFileProperties fileInfo);
        void ProcessParagraphUnit(IParagraphUnit paragraphUnit);
        void FileComplete();
        void Complete();
    }

    public interface IBilingualContentProcessor : IBilingualContentHandler
    {
        IBilingualContentHandler Output { get; set; }
    }

    public interface IBilingualParser : IDisposable
    {
        IBilingualContentHandler Output { get; set; }
        IDocumentProperties DocumentProperties { get; set; }
        event EventHandler<ProgressEventArgs> Progress;
        bool ParseNext();
    }

    public interface IBilingualDocumentParser : IBilingualParser
    {
        DependencyFileLocator DependencyFileLocator { get; set; }
        Predicate<IPersistentFileConversionProperties> FileRestriction { get; set; }
    }

    public class StandardContextType
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Color Color { get; set; }
    }

    public static class StandardContextTypes
    {
        public static readonly Dictionary<string, StandardContextType> StandardContextData = new Dictionary<string, StandardContextType>
        {
            { "x-tm-length-info", new StandardContextType { Name = "Length Information", Code = "LEN", Color = Color.FromArgb(0xff, 0xe0, 0xc0) } },
        };
    }
}
