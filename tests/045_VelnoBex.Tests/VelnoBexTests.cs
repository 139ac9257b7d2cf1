using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pass.AddIn.Core;
using PassHost;
using Xunit;

namespace VelnoBex.Tests
{
    /// <summary>The host, loaded once from the repository's bin/; its add-ins are ended (Exit) at the end.</summary>
    public class HostFixture : IDisposable
    {
        public Host Host { get; } = new Host();

        public HostFixture()
        {
            Host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
        }

        public void Dispose()
        {
            Host.Exit();
        }
    }

    public class VelnoBexTests : IClassFixture<HostFixture>
    {
        const int German = 1031;
        const int Terminology = 8, BlockedWords = 16, AllUses = 31;

        readonly Host _host;
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public VelnoBexTests(HostFixture fixture)
        {
            _host = fixture.Host;
        }

        LoadedAddIn AddIn => _host.Find("VelnoBex");

        /// <summary>A glossary file as the host writes it: UTF-16, a header of language ids, one entry a line.</summary>
        string Glossary(string name, params string[] entries)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, "1033\t1031\r\n" + string.Join("\r\n", entries) + "\r\n", Encoding.Unicode);
            return path;
        }

        static readonly string[] Terms = { "File\tDatei", "Open file\tDatei öffnen", "Save the file\tDatei speichern", "printer\tDrucker" };

        static readonly List<string[]> ProjectStrings = new List<string[]>
        {
            new[] { "IDS_OPEN", "Open the file", "Datei öffnen" },
            new[] { "IDS_SAVE", "Save the file", "Datei speichern" },
            new[] { "IDS_PRINT", "Print the document", "Dokument drucken" },
        };

        List<CPAITranslation> FromGlossary(IPAINetGlossaryTranslator translator, CPAIGlossary glossary, string text, int minMatch)
        {
            CPAITranslations trans = new CPAITranslations(Host.SourceLanguage, German);
            Assert.Equal(0, translator.TranslateFromGlossary(glossary, new CPAIProject(), text, minMatch, trans));
            return trans.Translations;
        }

        /// <summary>Runs the action with a started glossary translator, ending it afterwards as the host does.</summary>
        void WithTranslator(Action<IPAINetGlossaryTranslator> action)
        {
            IPAINetGlossaryTranslator translator = _host.GlossaryTranslator(AddIn);
            try
            {
                action(translator);
            }
            finally
            {
                translator.Destroy();
            }
        }

        [Fact]
        public void GlossaryIndex_TranslatesWithExactAndFuzzyCandidates()
        {
            CPAIGlossary glossary = _host.AddGlossary(Glossary("terms.glo", Terms), AllUses);
            WithTranslator(translator =>
            {
                Assert.Equal(GlossaryState.Indexed, _host.IndexGlossary(translator, glossary, null));

                CPAITranslation exact = FromGlossary(translator, glossary, "&Open file.", 50).First();
                Assert.Equal(new object[] { 100, "Open file", "Datei öffnen" }, new object[] { exact.Match, exact.Source, exact.Translation });

                List<CPAITranslation> fuzzy = FromGlossary(translator, glossary, "Save a file", 50);
                Assert.Equal("Datei speichern", fuzzy[0].Translation);
                Assert.InRange(fuzzy[0].Match, 50, 99);
                Assert.True(fuzzy.Zip(fuzzy.Skip(1), (a, b) => a.Match >= b.Match).All(x => x));
                Assert.DoesNotContain(FromGlossary(translator, glossary, "Save a file", 80), t => t.Translation == "Datei öffnen");
            });
            Assert.True(File.Exists(Path.Combine(_dir, "terms.glo.qindex", "Translations.bin")));
        }

        [Fact]
        public void GlossaryIndex_OutdatedAfterTheGlossaryChanges_GivesNoCandidatesUntilRebuilt()
        {
            string path = Glossary("old.glo", Terms);
            CPAIGlossary glossary = _host.AddGlossary(path, AllUses);
            WithTranslator(translator => _host.IndexGlossary(translator, glossary, null));
            File.AppendAllText(path, "window\tFenster\r\n", Encoding.Unicode);
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));

            WithTranslator(translator =>
            {
                translator.GetIndexState(DateTime.Now, glossary, new CPAIProject());
                Assert.Equal(GlossaryState.Invalid, glossary.State);
                Assert.Empty(FromGlossary(translator, glossary, "window", 50));

                Assert.Equal(GlossaryState.Indexed, _host.IndexGlossary(translator, glossary, null));
                Assert.Equal("Fenster", FromGlossary(translator, glossary, "window", 50).Single().Translation);
            });
        }

        [Fact]
        public void StoreTranslation_IsFoundByLaterAutoTranslationsOfTheSession()
        {
            CPAIGlossary glossary = _host.AddGlossary(Glossary("store.glo", Terms), AllUses);
            WithTranslator(translator =>
            {
                _host.IndexGlossary(translator, glossary, null);
                Assert.Equal(0, translator.StoreTranslation(glossary, new CPAIProject(), "Close window", "Fenster schließen", Host.SourceLanguage, German, 0));

                List<CPAITranslation> found = null;
                for (int i = 0; i < 50 && (found == null || found.Count == 0); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    found = FromGlossary(translator, glossary, "Close window.", 100);
                }
                Assert.Equal(new object[] { 100, "Fenster schließen" }, new object[] { found.Single().Match, found.Single().Translation });
            });
            Assert.True(File.Exists(Path.Combine(_dir, "store.glo.qindex", "GlossaryStorage.bin")));
        }

        [Fact]
        public void ProjectIndex_FollowsTheProjectEvents()
        {
            CPAIProject project = Host.NewProject(_dir, "Demo", true);
            WithTranslator(translator =>
            {
                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_OPENPROJECT, project);
                CPAITranslations none = new CPAITranslations();
                Assert.Equal(unchecked((int)0x80040118), translator.TranslateFromProject(project, "Open the file", 50, none));

                Assert.Equal(GlossaryState.Indexed, _host.IndexProject(translator, project, German, ProjectStrings));
                CPAITranslations trans = new CPAITranslations();
                Assert.Equal(0, translator.TranslateFromProject(project, "Save a file", 50, trans));
                CPAITranslation save = trans.Translations.Single();
                Assert.Equal(new object[] { "IDS_SAVE", 1 }, new object[] { save.StringId, save.ProjectId });
                Assert.InRange(save.Match, 50, 99);

                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_CLOSEPROJECT, project);
                CPAITranslations closed = new CPAITranslations();
                translator.TranslateFromProject(project, "Open the file", 50, closed);
                Assert.Empty(closed.Translations);

                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_OPENPROJECT, project);
                CPAITranslations reopened = new CPAITranslations();
                translator.TranslateFromProject(project, "Open the file", 100, reopened);
                Assert.Equal("IDS_OPEN", reopened.Translations.Single().StringId);
                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_CLOSEPROJECT, project);
            });
            Assert.True(File.Exists(Path.Combine(_dir, "Demo.qindex", "Project", "PassoloId.bin")));
        }

        [Fact]
        public void ProjectIndex_ThatFails_IsReportedAndNotUsed()
        {
            CPAIProject project = Host.NewProject(_dir, "Broken", true);
            WithTranslator(translator =>
            {
                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_OPENPROJECT, project);
                // A string line without its source field: reading the project's strings fails.
                _host.IndexProject(translator, project, German, new List<string[]> { new[] { "IDS_NO_SOURCE" } });

                CPAIGlossary index = new CPAIGlossary { Path = string.Empty };
                translator.GetIndexState(DateTime.Now, index, project);
                Assert.False(string.IsNullOrEmpty(index.StateMessage));
                Assert.Equal(unchecked((int)0x80040118), translator.TranslateFromProject(project, "Open the file", 50, new CPAITranslations()));
                _host.ProjectEvent(AddIn, PassoloEvent.PEVT_CLOSEPROJECT, project);
            });
        }

        List<string> Check(int uses, string glossaryName, string source, string translation, params string[] entries)
        {
            CPAIGlossary glossary = _host.AddGlossary(Glossary(glossaryName, entries), uses);
            List<string> errors = null;
            WithTranslator(translator =>
            {
                _host.IndexGlossary(translator, glossary, null);
            });
            WithTranslator(translator =>
            {
                errors = _host.CheckToken(AddIn, Host.NewProject(_dir, "Check", false), German, source, translation);
            });
            _host.AppTools.Glossaries.Remove(glossary);
            return errors;
        }

        [Fact]
        public void CheckToken_ReportsMissingTerms()
        {
            Assert.Equal(new[] { "Missing term Datei öffnen in translation" },
                Check(Terminology, "check.glo", "Open file", "Datei aufmachen", Terms));
            Assert.Empty(Check(Terminology, "check2.glo", "Open file", "Datei öffnen", Terms));
        }

        [Fact]
        public void CheckCommand_IndexesTheGlossaryFirst()
        {
            string glossary = Glossary("never-indexed.glo", Terms);
            StringWriter output = new StringWriter();
            _host.Out = output;

            Assert.Equal(0, Program.Run(_host, new[] { "check", "VelnoBex", glossary, "terminology", "de-DE", "Open file", "Datei aufmachen" }));

            _host.AppTools.Glossaries.RemoveAll(g => g.Path == glossary);
            Assert.Contains("error: Missing term Datei öffnen in translation", output.ToString());
        }

        [Fact]
        public void CheckToken_ReportsBlockedWordsOnlyFromBlockedWordGlossaries()
        {
            Assert.Equal(new[] { "Blocked word blöd in target String" },
                Check(BlockedWords, "blocked.glo", "A stupid idea", "Eine blöd Idee", "stupid\tblöd"));
            Assert.Empty(Check(Terminology, "terms-only.glo", "A stupid idea", "Eine blöd Idee", "stupid\tblöd"));
        }

        [Fact]
        public void Setup_NeedsNoDialog_InitializeWritesTheDefaultConfiguration()
        {
            Assert.Equal(0, _host.Setup(AddIn));
            string config = Path.Combine(AddIn.PAIAddIn.GetDataFolder(), "DesktopTMConfig.xfg");
            File.Delete(config);

            CPAIInit init = new CPAIInit();
            Assert.Equal(0, AddIn.Component.Initialize(init, _host.AppTools, AddIn.PAIAddIn));

            Assert.Equal("Passolo Translation", init.Ident);
            Assert.Contains("<MinimumMatch>80</MinimumMatch>", File.ReadAllText(config));
        }
    }
}
