using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace DrameLio.Tests
{
    public class DrameLioTests
    {
        const int German = 1031, French = 1036;
        static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        static readonly string TMPath = MakeTM("Software.tm",
            Unit(1, "Open the file", "Datei öffnen", "Project", "Alpha"),
            Unit(2, "Save the file", "Datei speichern", "Project", "Beta"),
            Unit(3, "Print the page", "Seite drucken", "Project", "Alpha"));
        static readonly TmServer.Server Server = StartServer();
        static readonly Host Host = LoadHost();
        static readonly Lazy<int> SetupResult = new Lazy<int>(RunSetup);
        static readonly object Lock = new object();
        static Exception LayoutError;

        static string Unit(int id, string source, string target, string field, string value)
        {
            const string date = "2026-01-01T00:00:00.0000000Z";
            return "<tu id=\"" + id + "\" guid=\"" + Guid.NewGuid() + "\"><source><text>" + source + "</text></source><target><text>" + target + "</text></target>"
                + "<sys cru=\"a\" crd=\"" + date + "\" chu=\"a\" chd=\"" + date + "\" usu=\"a\" usd=\"" + date + "\" usc=\"0\" />"
                + "<value name=\"" + field + "\" type=\"SingleString\"><v>" + value + "</v></value></tu>";
        }

        /// <summary>A file TM (en-US to de-DE) in the TM stand-in's format, with a user field Project.</summary>
        static string MakeTM(string name, params string[] units)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, "<tm name=\"" + Path.GetFileNameWithoutExtension(name) + "\" description=\"\" copyright=\"\" creationUser=\"a\" creationDate=\"2026-01-01T00:00:00.0000000Z\" "
                + "recognizers=\"RecognizeAll\" source=\"en-US\" target=\"de-DE\"><field name=\"Project\" type=\"SingleString\" />" + string.Concat(units) + "</tm>");
            return path;
        }

        /// <summary>The TM server stand-in with one user and one TM, "/Server" (en-US to de-DE).</summary>
        static TmServer.Server StartServer()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Dir, "server")).FullName;
            File.WriteAllText(Path.Combine(folder, "users.txt"), "translator\tsecret\n");
            File.Move(MakeTM("Server.tm", Unit(1, "Close the door", "Tür schließen", "Project", "Gamma")), Path.Combine(folder, "Server.tm"));
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new TmServer.Server(folder, port);
        }

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = Path.Combine(Dir, "data") };
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        static LoadedAddIn AddIn => Host.Find("DrameLio");
        static string DataFolder => AddIn.PAIAddIn.GetDataFolder();
        static Assembly DrameLio => AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "DrameLio");

        static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>The setup job as a user does it: a language pair added, the file TM added to it and marked for
        /// update, a TM server added with its credentials, then OK.</summary>
        static int RunSetup()
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.GetType().Name == "TMSetupForm");
                if (form == null)
                    return;
                Application.Idle -= idle;
                ComboBox source = Find<ComboBox>(form, "comboBoxSource"), target = Find<ComboBox>(form, "comboBoxTarget");
                source.SelectedItem = source.Items.Cast<System.Globalization.CultureInfo>().First(c => c.Name == "en-US");
                target.SelectedItem = target.Items.Cast<System.Globalization.CultureInfo>().First(c => c.Name == "de-DE");
                Click(form, "buttonAddLanguagePair");
                Find<TextBox>(form, "textBoxTMPath").Text = TMPath;
                Click(form, "buttonAddFileTM");
                Find<CheckBox>(form, "checkBoxUpdate").Checked = true;
                TabPage servers = Find<TabPage>(form, "tabPageServers");
                ((TabControl)servers.Parent).SelectedTab = servers;
                Find<TextBox>(form, "textBoxServerAddress").Text = Server.Address;
                Find<TextBox>(form, "textBoxUser").Text = "translator";
                Find<TextBox>(form, "textBoxPassword").Text = "secret";
                Click(form, "buttonAddServer");
                TabPage pairs = Find<TabPage>(form, "tabPageLanguagePairs");
                ((TabControl)pairs.Parent).SelectedTab = pairs;
                Find<TextBox>(form, "textBoxServerTM").Text = "/Server";
                Click(form, "buttonAddServerTM");
                LayoutError = Record.Exception(() => Layout.Check(form));
                Click(form, "buttonOK");
            };
            Application.Idle += idle;
            return Host.Setup(AddIn);
        }

        [Fact]
        public void Setup_OpensWithEveryControlInsideItsWindowAndNoneOnAnother()
        {
            Assert.Equal(0, SetupResult.Value);
            Assert.Null(LayoutError);
        }

        static List<CPAITranslation> Lookup(TranslationType type, string text, int language = German, int minMatch = 50)
        {
            Assert.Equal(0, SetupResult.Value);
            lock (Lock)
                return Host.TmLookup(AddIn, type, language, new[] { text }, minMatch).Single();
        }

        [Fact]
        public void Setup_SavesLanguagePairTMAndServer_PasswordEncryptedAndReadBack()
        {
            Assert.Equal(0, SetupResult.Value);

            XDocument settings = XDocument.Load(Path.Combine(DataFolder, "DrarovexStudioConfig.xfg"));
            XElement pair = settings.Descendants("LanguagePair").Single();
            Assert.Equal("en-US", (string)pair.Attribute("SourceLanguage"));
            XElement tm = pair.Descendants("TranslationMemory").First();
            Assert.Equal(TMPath, (string)tm.Element("TMUri"));
            Assert.Equal("1", (string)tm.Element("TMUpdateOption"));
            Assert.Equal("Project", (string)tm.Descendants("FieldValue").Single().Attribute("name"));

            string serversFile = Path.Combine(DataFolder, "SDLTMServerConfig.xfg");
            string stored = (string)XDocument.Load(serversFile).Descendants("Password").Single();
            Assert.False(string.IsNullOrEmpty(stored));
            Assert.DoesNotContain("secret", File.ReadAllText(serversFile));
            Type listType = DrameLio.GetType("DrameLio.Data.GARLETORServerInfoList");
            object list = Activator.CreateInstance(listType);
            listType.GetMethod("LoadServers").Invoke(list, new object[] { serversFile });
            object server = ((System.Collections.IEnumerable)list).Cast<object>().Single();
            Assert.Equal("secret", server.GetType().GetProperty("Password").GetValue(server));
            Assert.Equal("translator", server.GetType().GetProperty("User").GetValue(server));

            List<CPAITransConnection> connections = Host.TransConnections(AddIn);
            Assert.Equal(new[] { TMPath, "/Server" }.Select(id => id + "?English (United States)->German (Germany)"), connections.Select(c => c.ID));
            Assert.Equal("Software (en-US->de-DE)", connections[0].Name);
            Assert.Equal(TranslationType.AutoTranslate | TranslationType.FuzzyMatch | TranslationType.Concordance, connections[0].ActiveTypes);
        }

        [Fact]
        public void Translate_Fuzzy_AnswersThroughHostWithMatchValues()
        {
            List<CPAITranslation> results = Lookup(TranslationType.FuzzyMatch, "Open the files");

            CPAITranslation best = results.First();
            Assert.Equal("Datei öffnen", best.Translation);
            Assert.Equal("Open the file", best.Source);
            Assert.InRange(best.Match, 90, 99);
            Assert.Equal("Drarovex Studio: Software", best.Origin);
            Assert.True(results.Select(r => r.Match).SequenceEqual(results.Select(r => r.Match).OrderByDescending(m => m)));
            Assert.DoesNotContain(results, r => r.Source == "Print the page");
        }

        [Fact]
        public void Translate_ServerTM_SignsInAndSearchesThroughTheRestApi()
        {
            CPAITranslation match = Lookup(TranslationType.FuzzyMatch, "Close the doors").Single(r => r.Origin == "Drarovex Studio: Server");

            Assert.Equal("Tür schließen", match.Translation);
            Assert.Equal("Close the door", match.Source);
            Assert.InRange(match.Match, 90, 99);
            Assert.Equal("Tür schließen", Lookup(TranslationType.Concordance, "door").Single().Translation);
        }

        [Fact]
        public void ActivateTransConnection_FuzzyOff_TMNoLongerAnswersFuzzy()
        {
            Assert.Equal(0, SetupResult.Value);
            string id = TMPath + "?English (United States)->German (Germany)";
            List<CPAITranslation> off;
            lock (Lock)
            {
                Host.ActivateTransConnection(AddIn, id, TranslationType.FuzzyMatch, false);
                try
                {
                    off = Host.TmLookup(AddIn, TranslationType.FuzzyMatch, German, new[] { "Open the files" }, 50).Single();
                    Assert.Equal(TranslationType.AutoTranslate | TranslationType.Concordance, Host.TransConnections(AddIn)[0].ActiveTypes);
                }
                finally
                {
                    Host.ActivateTransConnection(AddIn, id, TranslationType.FuzzyMatch, true);
                }
            }

            Assert.DoesNotContain(off, r => r.Origin == "Drarovex Studio: Software");
            Assert.Contains(Lookup(TranslationType.FuzzyMatch, "Open the files"), r => r.Origin == "Drarovex Studio: Software");
        }

        [Fact]
        public void TranslateCommand_WaitsForTheServerTMAnsweringAfterTheFileTM()
        {
            Assert.Equal(0, SetupResult.Value);
            // The server is kept busy for a second: its answers come well after the file TM's.
            object busy = typeof(TmServer.Server).GetField("_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
            var held = new System.Threading.ManualResetEvent(false);
            new System.Threading.Thread(() => { lock (busy) { held.Set(); System.Threading.Thread.Sleep(1000); } }).Start();
            held.WaitOne();
            List<CPAITranslation> results;
            lock (Lock)
                results = Host.Translate(AddIn, "concordance", German, "the");

            Assert.Equal(new[] { "Drarovex Studio: Server", "Drarovex Studio: Software" }, results.Select(r => r.Origin).Distinct().OrderBy(o => o));
        }

        [Fact]
        public void Translate_MinimumMatchAboveAllCandidates_AnswersNothing()
        {
            Assert.Empty(Lookup(TranslationType.FuzzyMatch, "Open the files", minMatch: 95));
        }

        [Fact]
        public void Pretranslate_ProjectStrings_TakesExactMatchesOnly()
        {
            Assert.Equal(0, SetupResult.Value);
            List<List<CPAITranslation>> results;
            lock (Lock)
                results = Host.TmLookup(AddIn, TranslationType.AutoTranslate, German, new[] { "Save the file", "Open the files", "Print the page" }, 100);

            Assert.Equal("Datei speichern", results[0].Single().Translation);
            Assert.Equal(100, results[0].Single().Match);
            Assert.Empty(results[1]);
            Assert.Equal("Seite drucken", results[2].Single().Translation);
        }

        [Fact]
        public void Concordance_FindsUnitsHoldingTheWords()
        {
            List<CPAITranslation> results = Lookup(TranslationType.Concordance, "file");

            Assert.Equal(new[] { "Datei öffnen", "Datei speichern" }, results.Select(r => r.Translation).OrderBy(t => t));
            Assert.All(results, r => Assert.Equal(100, r.Match));
        }

        [Fact]
        public void Translate_LanguagePairNotSetUp_AnswersNothing()
        {
            Assert.Empty(Lookup(TranslationType.FuzzyMatch, "Open the file", French));
        }

        [Fact]
        public void StoreTranslation_AddsUnitToTheUpdateTM_ThenFound()
        {
            Assert.Equal(0, SetupResult.Value);
            lock (Lock)
                Assert.Equal(0u, Host.TmStore(AddIn, German, "Close the window", "Fenster schließen", new KeyValuePair<string, string>[0]));

            XDocument tm = XDocument.Load(TMPath);
            XElement unit = tm.Root.Elements("tu").Single(u => u.Element("source").Value == "Close the window");
            Assert.Equal("Fenster schließen", unit.Element("target").Value);
            Assert.Equal(Environment.UserName, (string)unit.Element("sys").Attribute("cru"));
            Assert.Equal("Fenster schließen", Lookup(TranslationType.AutoTranslate, "Close the window", minMatch: 100).Single().Translation);
        }

        [Fact]
        public void StoreTranslation_TagWhoseEditablePartsAreTranslated_StaysInTheTarget()
        {
            Assert.Equal(0, SetupResult.Value);
            const string tag = "\u0002s0101img\u0004ealt={0}\u0004etitle={1}\u0003";
            lock (Lock)
                Host.TmStore(AddIn, German, "Show " + string.Format(tag, "Help", "Tip") + " icon", "Symbol " + string.Format(tag, "Hilfe", "Tipp") + " zeigen", new KeyValuePair<string, string>[0]);

            XElement unit = XDocument.Load(TMPath).Root.Elements("tu").Single(u => u.Element("source").Value == "Show  icon");
            Assert.Equal("Symbol  zeigen", unit.Element("target").Value);
            Assert.Equal(unit.Element("source").Elements("tag").Select(t => t.ToString()), unit.Element("target").Elements("tag").Select(t => t.ToString()));
            Assert.Single(unit.Element("target").Elements("tag"));
        }

        [Fact]
        public void StoreTranslation_UpdateExistingTranslations_OverwritesTheUnitOfTheSameSource()
        {
            Assert.Equal(0, SetupResult.Value);
            lock (Lock)
            {
                Host.TmStore(AddIn, German, "Open the window", "Fenster aufmachen", new KeyValuePair<string, string>[0]);
                Host.TmStore(AddIn, German, "Open the window", "Fenster auf", new KeyValuePair<string, string>[0]);
                Host.TmStore(AddIn, German, "Open the window", "Fenster öffnen", new KeyValuePair<string, string>[0], 1);
            }

            List<string> targets = XDocument.Load(TMPath).Root.Elements("tu").Where(u => u.Element("source").Value == "Open the window")
                .Select(u => u.Element("target").Value).ToList();
            Assert.Equal(2, targets.Count);
            Assert.Contains("Fenster öffnen", targets);
            Assert.Contains("Fenster auf", targets);
        }

        [Fact]
        public void ServerTM_WrongPassword_IsRefusedBySignIn()
        {
            Type setupType = DrameLio.GetType("DrameLio.Data.SetupTranslationMemory"), infoType = DrameLio.GetType("DrameLio.Data.GARLETORServerInfo");
            // The server by another name than in the setup: sign-ins are kept per server address.
            string address = Server.Address.Replace("127.0.0.1", "localhost");
            // looked up by its path, as the setup names it: the refused sign-in, not a TM that is not found
            object tm = Activator.CreateInstance(setupType, "/Server");
            setupType.GetProperty("Uri").SetValue(tm, address + "Server");
            object info = Activator.CreateInstance(infoType);
            infoType.GetProperty("Address").SetValue(info, address);
            infoType.GetProperty("User").SetValue(info, "translator");
            infoType.GetProperty("Password").SetValue(info, "wrong");
            Type serverTMType = DrameLio.GetType("DrameLio.TMInternals.GARLETORDrarovexServerTM");
            object serverTM = Activator.CreateInstance(serverTMType, tm, info);

            var e = Assert.Throws<TargetInvocationException>(() => serverTMType.GetMethod("OpenTranslationMemory").Invoke(serverTM, null));
            Assert.Contains("401", e.InnerException.Message);
            Assert.Equal("Error", serverTMType.GetProperty("ConnectionState").GetValue(serverTM).ToString());
        }

        [Fact]
        public void StoreTranslation_WithoutStrings_AnswersWhetherATMTakesUpdates()
        {
            Assert.Equal(0, SetupResult.Value);
            Assert.Equal(0u, Host.TmStore(AddIn, German, "", "", new KeyValuePair<string, string>[0]));
            Assert.Equal(1u, Host.TmStore(AddIn, French, "", "", new KeyValuePair<string, string>[0]));
        }

        [Fact]
        public void BatchOfRequests_RunsAsBigJob_EachAnswered()
        {
            Assert.Equal(0, SetupResult.Value);
            string[] texts = Enumerable.Range(0, 14).Select(i => i % 2 == 0 ? "Open the file" : "Save the file").ToArray();
            int from = Host.AppTools.Log.Count;
            List<List<CPAITranslation>> results;
            lock (Lock)
                results = Host.TmLookup(AddIn, TranslationType.FuzzyMatch, German, texts, 100);

            Assert.Equal(14, results.Count);
            Assert.All(results, r => Assert.Contains(r, t => t.Match == 100));
            List<KeyValuePair<ATLogType, string>> log = Host.AppTools.Log.Skip(from).ToList();
            Assert.Contains(log, l => l.Key == ATLogType.WarnLevelOneLog && l.Value.Contains("MSGBOX_BIG_JOB_START"));
        }
    }
}
