using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pass.AddIn.Core;
using TMFramework;
using TMFramework.Contracts;
using TMFramework.Data;
using TMFramework.Parser;
using Xunit;

namespace TMFramework.Tests
{
    /// <summary>An index-only TM (ID mapping, properties, fuzzy index) whose candidates are the raw index hits.</summary>
    public class IndexTM : TranslationMemory
    {
        protected override void CreateComponents()
        {
            PassIdMapping = new PassoloIdMapping();
            PropertyInfos = new TMPropertyInfos();
            Indexer = new DefaultIndexer();
        }

        static List<ITMCandidate> Hits(List<ICandidate> hits)
        {
            return hits?.Select(h => (ITMCandidate)new TMCandidate { StringIndex = h.StringIndex }).ToList();
        }

        public override List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, int targetLang, bool autoTranslateFlag)
        {
            return Hits(Indexer.GetMatchingIndexes(searchString));
        }

        public override List<ITMCandidate> GetConcordanceCandidates(string searchString, int minmatch, int maxCount, int targetLang)
        {
            return Hits(Indexer.GetConcordanceIndexes(searchString));
        }

        public override List<ITMCandidate> GetTerminologyCandidates(string segment, int targetLang)
        {
            return Hits(Indexer.GetTerminologyIndexes(segment));
        }

        public override string GetQuarovioIDByStringIndex(int index)
        {
            return PassIdMapping.GetQuarovioIDByStringIndex(index);
        }
    }

    public class TMFrameworkTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        string WriteFile(string name, string text, Encoding encoding)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text, encoding);
            return path;
        }

        static int[] Indexes(List<ITMCandidate> candidates)
        {
            return candidates == null ? new int[0] : candidates.Select(c => c.StringIndex).ToArray();
        }

        [Fact]
        public void CreateTMIndex_FromCsv_ThenOpenTMIndex_FindsStringsByIndexAndId()
        {
            string csv = WriteFile("project.csv", "ID\t1033\t1031\r\nIDS_OPEN\tOpen the file\tDatei öffnen\r\nIDS_EMPTY\t\t\r\n"
                + "IDS_PRINT\tPrint the\\tdocument\tDrucken\r\nIDS_SAVE\tSave the file\tSpeichern\r\n", Encoding.Unicode);
            string tmPath = Directory.CreateDirectory(Path.Combine(_dir, "tm")).FullName;
            TranslationMemory.CreateTMIndex<IndexTM>(tmPath, csv, new CPAIApplicationTools()).Close();

            using (IndexTM tm = TranslationMemory.OpenTMIndex<IndexTM>(tmPath))
            {
                Assert.Equal(new[] { "IDS_OPEN", "IDS_PRINT", "IDS_SAVE" }, Enumerable.Range(0, 3).Select(tm.GetQuarovioIDByStringIndex));
                Assert.Equal(new[] { 0, 2 }, Indexes(tm.GetMatchingCandidates("Open a file", 0, 10, 1031, false)));
                Assert.Equal(new[] { 1 }, Indexes(tm.GetConcordanceCandidates("the\tDOC", 0, 10, 1031)));
                Assert.Equal(new[] { 1 }, Indexes(tm.GetTerminologyCandidates("Please print it", 1031)));
            }
            Assert.Empty(Indexes(TranslationMemory.OpenTMIndex<IndexTM>(tmPath).GetMatchingCandidates("zzzz", 0, 10, 1031, false)));
        }

        [Fact]
        public void CsvParser_DecodesEscapesPadsMissingFieldsAndRefusesAnsi()
        {
            CSVSourceFileParser parser = new CSVSourceFileParser(WriteFile("a.csv", "ID\t1033\t1031\t1036\nx\ta\\tb\\n\\q\n", Encoding.UTF8));

            Assert.Equal(new[] { 1033, 1031, 1036 }, parser.Languages.Select(l => l.LCID));
            Assert.True(parser.MoveNext());
            Assert.Equal("x", parser.Current.ID);
            Assert.Equal(new[] { "a\tb\n\\q", "", "" }, parser.Current.Strings);
            Assert.False(parser.MoveNext());

            string ansi = Path.Combine(_dir, "ansi.csv");
            File.WriteAllBytes(ansi, Encoding.GetEncoding(1252).GetBytes("ID\t1033\t1031\nx\tMenu\tMenü\n"));
            Assert.Equal("Requires Unicode encoding", Assert.Throws<Exception>(() => new CSVSourceFileParser(ansi)).Message);
        }

        [Fact]
        public void GlossaryParser_ReadsCategoryColumnAndAnsiColumnsByTheirCodePage()
        {
            byte[] header = Encoding.ASCII.GetBytes("9 1\tCATEGORY\t7 1\r\n");
            // The second line has one column more than the header's languages, and a trailing tab;
            // the last line ends with a tab and no line end.
            byte[] line = Encoding.GetEncoding(1252).GetBytes("Menu\tUI\tMenü\r\nOpen\tUI\tÖffnen\tGröße\t\r\nSave\tUI\tSpeichern\t");
            string path = Path.Combine(_dir, "ansi.glo");
            File.WriteAllBytes(path, header.Concat(line).ToArray());

            GLOSourceFileParser parser = new GLOSourceFileParser(path, new CPAIApplicationTools());

            Assert.Equal(new[] { 1033, 1031 }, parser.Languages.Select(l => l.LCID));
            Assert.True(parser.MoveNext());
            Assert.Equal(new[] { "Menu", "Menü" }, parser.Current.Strings);
            Assert.Equal("UI", parser.Current.Category);
            Assert.True(parser.MoveNext());
            Assert.Equal(new[] { "Open", "Öffnen", "Größe" }, parser.Current.Strings);
            Assert.True(parser.MoveNext());
            Assert.Equal(new[] { "Save", "Speichern" }, parser.Current.Strings);
        }

        [Fact]
        public void Replication_FlagsLaterDuplicatesAndFindsTheirTwins()
        {
            DefaultReplication replication = new DefaultReplication();
            replication.Create(_dir, new List<int> { 5, 9, 5, 5 });
            DefaultReplication loaded = new DefaultReplication();
            loaded.Load(_dir);

            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(loaded.GetDuplicateFlag));
            Assert.Equal(new[] { 0, 3 }, loaded.GetDuplicateIndexes(2));
            Assert.Empty(loaded.GetDuplicateIndexes(1));
        }

        [Fact]
        public void PropertyInfos_IndexIsInvalidOnceTheSourceIsWrittenAgain()
        {
            string csv = WriteFile("p.csv", "ID\t1033\t1031\r\nA\tText\tText\r\n", Encoding.Unicode);
            TMPropertyInfos created = new TMPropertyInfos();
            created.Create(_dir, new CSVSourceFileParser(csv));
            TMPropertyInfos properties = new TMPropertyInfos();
            properties.Load(_dir);

            Assert.True(properties.CheckSourceIndexValidity(csv));
            File.SetLastWriteTime(csv, DateTime.Now.AddMinutes(1));
            Assert.False(properties.CheckSourceIndexValidity(csv));
        }
    }
}
