using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace TelmeTo.Tests
{
    public class TelmeToTests
    {
        const int German = 1031, French = 1036;
        static readonly string Store = MakeStore();
        static readonly Host Host = LoadHost();
        static readonly Lazy<int> SetupResult = new Lazy<int>(RunSetup);

        /// <summary>A local server store: one user, a TM (en-US to de-DE and fr-FR) and a term database.</summary>
        static string MakeStore()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "tm"));
            Directory.CreateDirectory(Path.Combine(dir, "td"));
            File.WriteAllText(Path.Combine(dir, "users.txt"), "translator\tsecret\n");
            File.WriteAllText(Path.Combine(dir, "tm", "Software.txt"), "Software strings\n1033>1031 1033>1036\n"
                + "1033\t1031\tOpen the file\tDatei öffnen\n1033\t1031\tSave the file\tDatei speichern\n1033\t1036\tOpen the file\tOuvrir le fichier\n"
                + "1033\t1031\tPress {1}{Enter}{2} to go on\t{1}{Enter}{2} drücken\n1033\t1031\tUse { to open\tMit { öffnen\n");
            File.WriteAllText(Path.Combine(dir, "td", "Glossary.txt"), "Product terms\n1033=file\t1031=Datei\t1036=fichier\n1033=folder\t1031=Ordner\n");
            return dir;
        }

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        static LoadedAddIn AddIn => Host.Find("TelmeTo");
        static string Settings => Path.Combine(AddIn.PAIAddIn.GetDataFolder(), "connections.xml");

        /// <summary>Steps for the modal dialogs, in the order they show: each acts on its dialog once it is ready.</summary>
        static void OnDialogs(params Tuple<string, Func<Form, bool>, Action<Form>>[] steps)
        {
            Queue<Tuple<string, Func<Form, bool>, Action<Form>>> queue = new Queue<Tuple<string, Func<Form, bool>, Action<Form>>>(steps);
            DateTime end = DateTime.Now.AddSeconds(60);
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form != null && DateTime.Now > end)
                {
                    // A dialog that never gets ready: every dialog is closed so the job returns and the test fails.
                    form.DialogResult = DialogResult.Abort;
                    return;
                }
                if (form == null || queue.Count == 0 || form.GetType().Name != queue.Peek().Item1 || !queue.Peek().Item2(form))
                    return;
                queue.Dequeue().Item3(form);
            };
            Application.Idle += idle;
        }

        static Tuple<string, Func<Form, bool>, Action<Form>> Step(string form, Action<Form> act, Func<Form, bool> ready = null)
        {
            return Tuple.Create(form, ready ?? (f => true), act);
        }

        static T Field<T>(object o, string name) where T : class
        {
            for (Type type = o.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field.GetValue(o) as T;
            }
        }

        static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        /// <summary>The setup job as a user does it: an account added, then the TM and the term database chosen on it,
        /// each marked for update, then OK.</summary>
        static int RunSetup()
        {
            Func<Form, bool> listed = f => Field<ListView>(f, "listTranslationMemories").Items.Cast<ListViewItem>().Any(i => i.Tag != null);
            Action<Form> choose = f =>
            {
                Field<ListView>(f, "listTranslationMemories").Items[0].Selected = true;
                Click(f, "btnOK");
            };
            OnDialogs(
                Step("SetupForm", f =>
                {
                    Control control = Field<Panel>(f, "panelData").Controls[0];
                    Field<ToolStripButton>(control, "btnServers").PerformClick();
                    Field<ToolStripMenuItem>(control, "btnAddTM").PerformClick();
                    Field<ToolStripMenuItem>(control, "btnAddTD").PerformClick();
                    foreach (string list in new[] { "listTM", "listTD" })
                    {
                        ListView view = Field<ListView>(control, list);
                        int update = view.Columns.Cast<ColumnHeader>().First(c => c.Text == "Update").Index;
                        view.GetType().GetMethod("DoSetCellData").Invoke(view, new object[] { 0, update, true });
                    }
                    Click(f, "btnOK");
                }),
                Step("AccountsForm", f => { Click(f, "btnAdd"); Click(f, "btnOK"); }),
                Step("AccountForm", f =>
                {
                    f.Controls.Find("txtServer", true)[0].Text = new Uri(Store + Path.DirectorySeparatorChar).AbsoluteUri;
                    f.Controls.Find("txtLogin", true)[0].Text = "translator";
                    f.Controls.Find("txtPassword", true)[0].Text = "secret";
                    Click(f, "btnOK");
                }),
                Step("AddTMForm", f => ((ComboBox)f.Controls.Find("cmbAccounts", true)[0]).SelectedIndex = 0),
                Step("AddTMForm", choose, listed),
                Step("AddTDForm", f => ((ComboBox)f.Controls.Find("cmbAccounts", true)[0]).SelectedIndex = 0),
                Step("AddTDForm", choose, listed));
            return Host.Setup(AddIn);
        }

        static List<CPAITranslation> Translate(string mode, int language, string text)
        {
            Assert.Equal(0, SetupResult.Value);
            return Host.Translate(AddIn, mode, language, text);
        }

        [Fact]
        public void Registration_FillsTheIdentityOnly()
        {
            CPAIInit init = new CPAIInit { IsRegistration = true };
            Assert.Equal(0, AddIn.Component.Initialize(init, Host.AppTools, AddIn.PAIAddIn));
            Assert.NotEmpty(init.Ident);
            Assert.Equal(AddIn.Init.Ident, init.Ident);
            Assert.Equal(AddIn.Init.Name, init.Name);
            Assert.Equal(AddinType.AddIn | AddinType.TranslationSource, init.Type);
            Assert.Contains("Translations", Host.ComponentNames(AddIn));
        }

        [Fact]
        public void Setup_AccountTmAndTermDatabaseChosen_SavedAndReadBack()
        {
            Assert.Equal(0, SetupResult.Value);

            string xml = File.ReadAllText(Settings);
            Assert.Contains("user=\"translator\"", xml);
            Assert.Contains("name=\"Software\"", xml);
            Assert.Contains("name=\"Glossary\"", xml);
            Assert.DoesNotContain("secret", xml);
            List<CPAITransConnection> connections = Host.TransConnections(AddIn);
            Assert.Equal(new[] { "Software", "Glossary" }, connections.Select(c => c.ID));
            Assert.Equal(TranslationType.PreTranslation | TranslationType.Fuzzymatch | TranslationType.Concordance, connections[0].ActiveTypes);
            Assert.Equal(TranslationType.Terminology, connections[1].ActiveTypes);
        }

        [Fact]
        public void Setup_TermDatabaseAddedThenCancelAnsweredYes_IsSavedAsWithOK()
        {
            Assert.Equal(0, SetupResult.Value);
            File.WriteAllText(Path.Combine(Store, "td", "Names.txt"), "Product names\n1033=Viewer\t1031=Betrachter\n");
            Func<Form, ListView> terms = f => Field<ListView>(Field<Panel>(f, "panelData").Controls[0], "listTD");
            OnDialogs(
                Step("SetupForm", f =>
                {
                    Field<ToolStripMenuItem>(Field<Panel>(f, "panelData").Controls[0], "btnAddTD").PerformClick();
                    Click(f, "btnCancel");
                }),
                Step("AddTDForm", f => ((ComboBox)f.Controls.Find("cmbAccounts", true)[0]).SelectedIndex = 0),
                Step("AddTDForm", f =>
                {
                    Field<ListView>(f, "listTranslationMemories").Items.Cast<ListViewItem>().First(i => i.Text == "Names").Selected = true;
                    Click(f, "btnOK");
                }, f => Field<ListView>(f, "listTranslationMemories").Items.Cast<ListViewItem>().Any(i => i.Text == "Names")),
                Step("MessageBoxForm", f => f.DialogResult = DialogResult.Yes));
            Host.Setup(AddIn);
            List<string> saved = Host.TransConnections(AddIn).Select(c => c.ID).ToList();

            // back to the settings the other tests use
            OnDialogs(Step("SetupForm", f =>
            {
                terms(f).Items.Cast<ListViewItem>().Where(i => i.Text == "Names").ToList().ForEach(i => i.Remove());
                Click(f, "btnOK");
            }));
            Host.Setup(AddIn);
            Assert.Equal(new[] { "Software", "Glossary", "Names" }, saved);
            Assert.Equal(new[] { "Software", "Glossary" }, Host.TransConnections(AddIn).Select(c => c.ID));
        }

        [Fact]
        public void Setup_AccountEditedFromTheAddDialogThenCancel_AsksToSave()
        {
            Assert.Equal(0, SetupResult.Value);
            bool asked = false;
            OnDialogs(
                Step("SetupForm", f =>
                {
                    Field<ToolStripMenuItem>(Field<Panel>(f, "panelData").Controls[0], "btnAddTM").PerformClick();
                    Click(f, "btnCancel");
                }),
                Step("AddTMForm", f => Click(f, "btnAccounts")),
                Step("AccountsForm", f =>
                {
                    ((ListView)f.Controls.Find("listAccounts", true)[0]).Items[0].Selected = true;
                    Click(f, "btnEdit");
                    Click(f, "btnOK");
                }),
                Step("AccountForm", f =>
                {
                    f.Controls.Find("txtLogin", true)[0].Text = "reviewer";
                    Click(f, "btnOK");
                }),
                Step("AddTMForm", f => Click(f, "btnCancel")),
                Step("MessageBoxForm", f => { asked = true; f.DialogResult = DialogResult.No; }));
            Host.Setup(AddIn);
            Assert.True(asked);
            Assert.Contains("user=\"translator\"", File.ReadAllText(Settings));
        }

        [Fact]
        public void Translate_ExactMatchPreTranslatesFuzzyAndConcordanceComeThroughTheHost()
        {
            CPAITranslation exact = Assert.Single(Translate("pretranslate", German, "Open the file"));
            Assert.Equal("Datei öffnen", exact.Translation);
            Assert.Equal(100, exact.Match);
            Assert.Empty(Translate("pretranslate", German, "Open the files"));

            CPAITranslation fuzzy = Translate("fuzzy", German, "Open the files").First();
            Assert.Equal("Open the file", fuzzy.Source);
            Assert.InRange(fuzzy.Match, 50, 99);

            List<string> concordance = Translate("concordance", German, "the file").Select(t => t.Translation).ToList();
            Assert.Contains("Datei öffnen", concordance);
            Assert.Contains("Datei speichern", concordance);
        }

        [Fact]
        public void Translate_HostTagsMappedBackAndOtherBracesKept()
        {
            CPAITranslation tagged = Assert.Single(Translate("pretranslate", German, "Press \x02<b>\x03{Enter}\x02</b>\x03 to go on"));
            Assert.Equal("\x02<b>\x03{Enter}\x02</b>\x03 drücken", tagged.Translation);
            Assert.Equal("Mit { öffnen", Assert.Single(Translate("pretranslate", German, "Use { to open")).Translation);
        }

        [Fact]
        public void Terminology_TermsOfTheTextWithTheirPosition()
        {
            CPAITranslation term = Assert.Single(Translate("terms", German, "Open the File menu"));
            Assert.Equal(new object[] { "file", "Datei", 9, 4 }, new object[] { term.Source, term.Translation, term.From, term.Length });
            Assert.Equal("Datei", Assert.Single(Translate("terms-async", German, "Open the file")).Translation);
            Assert.Equal("Ordner", Assert.Single(Translate("search", German, "fold")).Translation);
        }

        [Fact]
        public void Store_TranslationAndTerm_FoundByLaterLookups()
        {
            Assert.Equal(0, SetupResult.Value);
            Assert.Equal(0u, Host.Store(AddIn, false, German, "Close the file", "Datei schließen"));
            Assert.Equal(0u, Host.Store(AddIn, true, German, "window", "Fenster"));

            Assert.Equal("Datei schließen", Assert.Single(Translate("pretranslate", German, "Close the file")).Translation);
            Assert.Contains(Translate("terms", German, "Close the window"), t => t.Translation == "Fenster" && t.From == 10);
        }

        [Fact]
        public void ConnectionError_SignInRefused_LoggedAndNoResults()
        {
            Assert.Equal(0, SetupResult.Value);
            string users = Path.Combine(Store, "users.txt");
            File.WriteAllText(users, "translator\tchanged\n");
            try
            {
                Host.AppTools.Log.Clear();
                Assert.Empty(Translate("pretranslate", French, "Open the file"));
                Assert.Contains(Host.AppTools.Log, l => l.Key == ATLogType.Error && l.Value == "Could not connect to a translation memory.");
                Assert.Contains(Host.AppTools.Log, l => l.Value == "Message: Login failed for user translator.");
            }
            finally
            {
                File.WriteAllText(users, "translator\tsecret\n");
            }
        }
    }
}
