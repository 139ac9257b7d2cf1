// Stand-in for the vendor's file-type SDK (FileTypeSupport): writer and reader of the bilingual XLIFF 1.2 file
// (one <file> per file properties, a trans-unit per paragraph unit, contexts, comments, tag definitions and
// segment states in the sdl namespace).
using Garletor.Core.Globalization;
using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.NativeApi;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace Garletor.FileTypeSupport.Bilingual.GarletorXliff
{
    public class GarletorXliffFilterComponentBuilder
    {
    }

    static class Ns
    {
        public static readonly XNamespace X = "urn:oasis:names:tc:xliff:document:1.2";
        public static readonly XNamespace S = "http://sdl.com/FileTypes/SdlXliff/1.0";

        public static IEnumerable<XElement> Values(IMetaDataContainer meta)
        {
            return meta.MetaData.Select(m => new XElement(S + "value", new XAttribute("key", m.Key), m.Value));
        }

        public static void ReadValues(XElement element, IMetaDataContainer meta)
        {
            foreach (XElement value in element.Elements(S + "value"))
                meta.SetMetaData((string)value.Attribute("key"), value.Value);
        }
    }

    public class XliffFileWriter : IBilingualContentHandler
    {
        XDocument document;
        XElement body;
        XElement tagDefs;

        public XliffFileWriter(string outputFilePath) { OutputFilePath = outputFilePath; }

        public string OutputFilePath { get; set; }

        public void Initialize(IDocumentProperties documentInfo)
        {
            if (document == null)
                document = new XDocument(new XElement(Ns.X + "xliff", new XAttribute("version", "1.2"),
                    new XAttribute(XNamespace.Xmlns + "sdl", Ns.S), new XAttribute(Ns.S + "version", "1.0")));
        }

        public void SetFileProperties(IFileProperties fileInfo)
        {
            IPersistentFileConversionProperties p = fileInfo.FileConversionProperties;
            XElement info = new XElement(Ns.S + "file-info", new XAttribute("xmlns", Ns.S),
                new XElement(Ns.S + "value", new XAttribute("key", "SDL:FileId"), p.FileId.Id),
                new XElement(Ns.S + "value", new XAttribute("key", "SDL:FileTypeDefinitionId"), p.FileTypeDefinitionId?.Id ?? ""),
                Ns.Values(p));
            body = new XElement(Ns.X + "body");
            document.Root.Add(new XElement(Ns.X + "file", new XAttribute("original", p.OriginalFilePath ?? ""),
                new XAttribute("datatype", "x-sdlfilterframework2"),
                new XAttribute("source-language", p.SourceLanguage.ToString()), new XAttribute("target-language", p.TargetLanguage.ToString()),
                new XElement(Ns.X + "header", info), body));
        }

        public void ProcessParagraphUnit(IParagraphUnit unit)
        {
            IParagraphUnitProperties p = unit.Properties;
            XElement tu = new XElement(Ns.X + "trans-unit", new XAttribute("id", p.ParagraphUnitId.Id),
                new XAttribute(Ns.S + "locktype", p.LockType.ToString()));
            if (p.Contexts != null)
                tu.Add(new XElement(Ns.S + "cxts", p.Contexts.Contexts.Select(c => new XElement(Ns.S + "cxt",
                    new XAttribute("type", c.ContextType ?? ""), new XAttribute("name", c.DisplayName ?? ""), new XAttribute("code", c.DisplayCode ?? ""),
                    new XAttribute("purpose", c.Purpose.ToString()), new XAttribute("color", c.DisplayColor.ToArgb().ToString()), Ns.Values(c)))));
            if (p.Comments != null)
                tu.Add(new XElement(Ns.S + "cmts", p.Comments.Comments.Select(Comment)));
            tagDefs = new XElement(Ns.S + "tag-defs");
            tu.Add(tagDefs);
            tu.Add(new XElement(Ns.X + "seg-source", unit.Source.OfType<ISegment>().Select(Segment)));
            tu.Add(new XElement(Ns.X + "target", unit.Target.OfType<ISegment>().Select(Segment)));
            tu.Add(new XElement(Ns.S + "seg-defs", unit.SegmentPairs.Select(pair => SegmentDef(pair.Properties))));
            body.Add(tu);
        }

        static XElement Comment(IComment c)
        {
            return new XElement(Ns.S + "cmt", new XAttribute("text", c.Text ?? ""), new XAttribute("author", c.Author ?? ""),
                new XAttribute("severity", c.Severity.ToString()), Ns.Values(c));
        }

        static XElement SegmentDef(ISegmentPairProperties p)
        {
            XElement seg = new XElement(Ns.S + "seg", new XAttribute("id", p.Id.Id), new XAttribute("conf", p.ConfirmationLevel.ToString()),
                new XAttribute("locked", p.IsLocked ? "true" : "false"));
            if (p.TranslationOrigin != null)
                seg.Add(new XAttribute("percent", p.TranslationOrigin.MatchPercent), new XAttribute("origin", p.TranslationOrigin.OriginType ?? ""),
                    new XAttribute("origin-system", p.TranslationOrigin.OriginSystem ?? ""));
            return seg;
        }

        XElement Segment(ISegment segment)
        {
            return new XElement(Ns.X + "mrk", new XAttribute("mtype", "seg"), new XAttribute("mid", segment.Properties.Id.Id), segment.Select(Markup));
        }

        static XElement Tag(string name, IAbstractBasicTagProperties p)
        {
            return new XElement(Ns.S + name, new XAttribute("display", p.DisplayText ?? ""), new XAttribute("content", p.TagContent ?? ""),
                new XAttribute("canhide", p.CanHide ? "true" : "false"), Ns.Values(p));
        }

        void Define(string id, params XElement[] parts)
        {
            if (!tagDefs.Elements().Any(t => (string)t.Attribute("id") == id))
                tagDefs.Add(new XElement(Ns.S + "tag", new XAttribute("id", id), parts));
        }

        XObject Markup(IAbstractMarkupData item)
        {
            if (item is IText)
                return new XText(((IText)item).Properties.Text ?? "");
            if (item is ITagPair)
            {
                ITagPair pair = (ITagPair)item;
                Define(pair.StartTagProperties.TagId.Id, Tag("bpt", pair.StartTagProperties), Tag("ept", pair.EndTagProperties));
                return new XElement(Ns.X + "g", new XAttribute("id", pair.StartTagProperties.TagId.Id), pair.Select(Markup));
            }
            if (item is IPlaceholderTag)
            {
                IPlaceholderTag ph = (IPlaceholderTag)item;
                Define(ph.TagProperties.TagId.Id, Tag("ph", ph.Properties));
                return new XElement(Ns.X + "x", new XAttribute("id", ph.TagProperties.TagId.Id));
            }
            if (item is CommentMarker)
                return new XElement(Ns.X + "mrk", new XAttribute("mtype", "x-sdl-comment"),
                    new XElement(Ns.S + "cmts", ((CommentMarker)item).Comments.Comments.Select(Comment)), ((CommentMarker)item).Select(Markup));
            if (item is RevisionMarker)
                return new XElement(Ns.X + "mrk", new XAttribute("mtype", "x-sdl-revision"),
                    new XAttribute(Ns.S + "type", ((RevisionMarker)item).Properties.RevisionType.ToString()), ((RevisionMarker)item).Select(Markup));
            if (item is FeedbackMarker)
                return new XElement(Ns.X + "mrk", new XAttribute("mtype", "x-sdl-feedback"),
                    new XAttribute(Ns.S + "type", ((FeedbackMarker)item).Properties.RevisionType.ToString()), ((FeedbackMarker)item).Select(Markup));
            throw new NotSupportedException(item.GetType().Name);
        }

        public void FileComplete()
        {
        }

        /// <summary>Saves the document; file-info values are written without whitespace between them.</summary>
        public void Complete()
        {
            document.Save(OutputFilePath, SaveOptions.DisableFormatting);
        }
    }

    public class XliffFileReader : IBilingualParser
    {
        readonly string path;

        public XliffFileReader(string path) { this.path = path; }

        public IBilingualContentHandler Output { get; set; }
        public IDocumentProperties DocumentProperties { get; set; } = new DocumentProperties();
        public event EventHandler<ProgressEventArgs> Progress;

        public bool ParseNext()
        {
            XDocument document = XDocument.Load(path, LoadOptions.PreserveWhitespace);
            Output.Initialize(DocumentProperties);
            foreach (XElement file in document.Root.Elements(Ns.X + "file"))
            {
                FileProperties properties = new FileProperties();
                IPersistentFileConversionProperties p = properties.FileConversionProperties;
                p.OriginalFilePath = (string)file.Attribute("original");
                p.SourceLanguage = new Language((string)file.Attribute("source-language"));
                p.TargetLanguage = new Language((string)file.Attribute("target-language"));
                XElement info = file.Element(Ns.X + "header")?.Element(Ns.S + "file-info");
                if (info != null)
                {
                    Ns.ReadValues(info, p);
                    p.FileId = new FileId(p.GetMetaData("SDL:FileId") ?? p.FileId.Id);
                    p.FileTypeDefinitionId = new FileTypeDefinitionId(p.GetMetaData("SDL:FileTypeDefinitionId") ?? "");
                }
                Output.SetFileProperties(properties);
                foreach (XElement tu in file.Element(Ns.X + "body").Elements(Ns.X + "trans-unit"))
                    Output.ProcessParagraphUnit(Unit(tu));
                Output.FileComplete();
            }
            Output.Complete();
            return false;
        }

        static Comment Comment(XElement c)
        {
            Comment comment = new Comment { Text = (string)c.Attribute("text"), Author = (string)c.Attribute("author"),
                Severity = (Severity)Enum.Parse(typeof(Severity), (string)c.Attribute("severity") ?? "Low") };
            Ns.ReadValues(c, comment);
            return comment;
        }

        ParagraphUnit Unit(XElement tu)
        {
            ParagraphUnit unit = new ParagraphUnit((LockTypeFlags)Enum.Parse(typeof(LockTypeFlags), (string)tu.Attribute(Ns.S + "locktype") ?? "Unlocked"));
            unit.Properties.ParagraphUnitId = new ParagraphUnitId((string)tu.Attribute("id"));
            XElement cxts = tu.Element(Ns.S + "cxts");
            if (cxts != null)
            {
                ContextProperties contexts = new ContextProperties();
                foreach (XElement c in cxts.Elements(Ns.S + "cxt"))
                {
                    ContextInfo context = new ContextInfo { ContextType = (string)c.Attribute("type"), DisplayName = (string)c.Attribute("name"),
                        DisplayCode = (string)c.Attribute("code"), DisplayColor = Color.FromArgb((int?)c.Attribute("color") ?? 0),
                        Purpose = (ContextPurpose)Enum.Parse(typeof(ContextPurpose), (string)c.Attribute("purpose") ?? "Information") };
                    Ns.ReadValues(c, context);
                    contexts.Contexts.Add(context);
                }
                unit.Properties.Contexts = contexts;
            }
            XElement cmts = tu.Element(Ns.S + "cmts");
            if (cmts != null)
            {
                unit.Properties.Comments = new CommentProperties();
                foreach (XElement c in cmts.Elements(Ns.S + "cmt"))
                    unit.Properties.Comments.Add(Comment(c));
            }
            Dictionary<string, XElement> tags = (tu.Element(Ns.S + "tag-defs")?.Elements(Ns.S + "tag") ?? Enumerable.Empty<XElement>())
                .ToDictionary(t => (string)t.Attribute("id"));
            Dictionary<string, SegmentPairProperties> segs = new Dictionary<string, SegmentPairProperties>();
            foreach (XElement s in tu.Element(Ns.S + "seg-defs")?.Elements(Ns.S + "seg") ?? Enumerable.Empty<XElement>())
            {
                SegmentPairProperties p = new SegmentPairProperties { Id = new SegmentId((string)s.Attribute("id")), IsLocked = (string)s.Attribute("locked") == "true",
                    ConfirmationLevel = (ConfirmationLevel)Enum.Parse(typeof(ConfirmationLevel), (string)s.Attribute("conf") ?? "Unspecified") };
                if (s.Attribute("percent") != null)
                    p.TranslationOrigin = new TranslationOrigin { MatchPercent = (byte)(int)s.Attribute("percent"),
                        OriginType = (string)s.Attribute("origin"), OriginSystem = (string)s.Attribute("origin-system") };
                segs[p.Id.Id] = p;
            }
            Read(tu.Element(Ns.X + "seg-source"), unit.Source, tags, segs);
            Read(tu.Element(Ns.X + "target"), unit.Target, tags, segs);
            return unit;
        }

        static void Read(XElement paragraph, IParagraph into, Dictionary<string, XElement> tags, Dictionary<string, SegmentPairProperties> segs)
        {
            if (paragraph == null)
                return;
            foreach (XElement mrk in paragraph.Elements(Ns.X + "mrk").Where(m => (string)m.Attribute("mtype") == "seg"))
            {
                string id = (string)mrk.Attribute("mid");
                SegmentPairProperties p;
                if (!segs.TryGetValue(id, out p))
                    segs[id] = p = new SegmentPairProperties { Id = new SegmentId(id) };
                Segment segment = new Segment(p);
                Markup(mrk, segment, tags);
                into.Add(segment);
            }
        }

        static TagProperties TagProps(XElement def)
        {
            TagProperties p = new TagProperties { DisplayText = (string)def.Attribute("display"), TagContent = (string)def.Attribute("content"),
                CanHide = (string)def.Attribute("canhide") == "true" };
            Ns.ReadValues(def, p);
            return p;
        }

        static void Markup(XElement parent, IAbstractMarkupDataContainer into, Dictionary<string, XElement> tags)
        {
            foreach (XNode node in parent.Nodes())
            {
                if (node is XText)
                {
                    into.Add(new Text(new TextProperties { Text = ((XText)node).Value }));
                    continue;
                }
                XElement e = (XElement)node;
                if (e.Name == Ns.X + "g")
                {
                    XElement def = tags[(string)e.Attribute("id")];
                    TagProperties start = TagProps(def.Element(Ns.S + "bpt"));
                    start.TagId = new TagId((string)e.Attribute("id"));
                    TagPair pair = new TagPair(start, TagProps(def.Element(Ns.S + "ept")));
                    Markup(e, pair, tags);
                    into.Add(pair);
                }
                else if (e.Name == Ns.X + "x")
                {
                    TagProperties p = TagProps(tags[(string)e.Attribute("id")].Element(Ns.S + "ph"));
                    p.TagId = new TagId((string)e.Attribute("id"));
                    into.Add(new PlaceholderTag(p));
                }
                else if (e.Name == Ns.X + "mrk" && (string)e.Attribute("mtype") == "x-sdl-comment")
                {
                    CommentMarker marker = new CommentMarker();
                    foreach (XElement c in e.Element(Ns.S + "cmts")?.Elements(Ns.S + "cmt") ?? Enumerable.Empty<XElement>())
                        marker.Comments.Add(Comment(c));
                    Markup(e, marker, tags);
                    into.Add(marker);
                }
                else if (e.Name == Ns.X + "mrk")
                {
                    RevisionType type = (RevisionType)Enum.Parse(typeof(RevisionType), (string)e.Attribute(Ns.S + "type") ?? "Unchanged");
                    if ((string)e.Attribute("mtype") == "x-sdl-feedback")
                    {
                        FeedbackMarker marker = new FeedbackMarker();
                        marker.Properties.RevisionType = type;
                        Markup(e, marker, tags);
                        into.Add(marker);
                    }
                    else
                    {
                        RevisionMarker marker = new RevisionMarker();
                        marker.Properties.RevisionType = type;
                        Markup(e, marker, tags);
                        into.Add(marker);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
