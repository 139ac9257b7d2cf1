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

namespace DnBoxExportTarget.Tests
{
    /// <summary>
    /// The add-in is loaded from bin/ through the AddInManager as PassHost does. Each test has its own Box store
    /// (BOX_STORE_DIR) and a data folder per user; a user signs in through the sign-in page's code after the
    /// browser (the authorization code names the user for the sign-in stand-in).
    /// </summary>
    public class BoxExportTargetTests : IDisposable
    {
        static readonly Host Host = LoadHost();
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "box-" + Guid.NewGuid().ToString("N"))).FullName;

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        public BoxExportTargetTests()
        {
            Environment.SetEnvironmentVariable("BOX_STORE_DIR", Path.Combine(dir, "store"));
            Host.AppTools.Edition = "Professional";
            Host.AppTools.Log.Clear();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BOX_STORE_DIR", null);
            Directory.Delete(dir, true);
        }

        static LoadedAddIn AddIn => Host.Find("DnBoxExportTarget");
        static Assembly Asm => AddIn.Component.GetType().Assembly;
        static Tools Tool => Host.Component<Tools>(AddIn);
        static dynamic Settings => Asm.GetType("DnBoxExportTarget.AddInComponent").GetProperty("BoxAddinSettings").GetValue(null);

        string Folder(string login) => Directory.CreateDirectory(Path.Combine(dir, login)).FullName;

        /// <summary>The host starts the add-in with the user's data folder, then the user signs in.</summary>
        void SignIn(string login)
        {
            Assert.Equal(0, AddIn.Component.Initialize(new CPAIInit(), Host.AppTools, new CPAIAddIn { Name = "DnBoxExportTarget", DataFolder = Folder(login) }));
            object page = Activator.CreateInstance(Asm.GetType("DnBoxExportTarget.BoxUI.LoginControl"));
            page.GetType().GetMethod("authenticateBoxService", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { login });
            Assert.True((bool)Settings.BoxAccount.LoggedIn, string.Join("\n", Host.AppTools.Log.Select(l => l.Value)));
        }

        string Write(string login, string name, string text)
        {
            string path = Path.Combine(Folder(login), name);
            File.WriteAllText(path, text);
            return Win(path);
        }

        /// <summary>Paths as the host hands them (the add-in splits them at backslashes; MONO_IOMAP maps them).</summary>
        static string Win(string path) => path.Replace('/', '\\');

        static int Sync(string path, SyncBundleMode mode)
        {
            return Tool.ToolSynchronizeBundle(new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = path, Mode = mode } }, true);
        }

        /// <summary>Shows the account page in a form (bundles download to the test's folder) and pumps messages
        /// until the condition holds.</summary>
        Control ShowAccountPage(Func<bool> done)
        {
            object defaults = Asm.GetType("DnBoxExportTarget.Properties.Settings").GetProperty("Default").GetValue(null);
            defaults.GetType().GetProperty("DefaultBundleLocation").SetValue(defaults, Folder("downloads"));
            Control page = (Control)Activator.CreateInstance(Asm.GetType("DnBoxExportTarget.BoxUI.AccountPage"));
            Form form = new Form();
            form.Controls.Add(page);
            form.Show();
            page.GetType().GetMethod("loadData").Invoke(page, null);
            DateTime end = DateTime.Now.AddSeconds(20);
            while ((!done() || Field<bool>(page, "loading")) && DateTime.Now < end)
            {
                Application.DoEvents();
            }
            Application.DoEvents();
            return page;
        }

        static T Field<T>(Control page, string name)
        {
            return (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        static ToolStripItem Item(Control page, string name) => Field<ToolStripItem>(page, name);

        [Fact]
        public void BundleIsSharedReceivedTranslatedAndTranslationsComeBack()
        {
            SignIn("ann@example.com");
            dynamic bob = Activator.CreateInstance(Asm.GetType("DnBoxExportTarget.User"));
            bob.Name = "Bob";
            bob.Email = "bob@example.com";
            Settings.Users.Add(bob);
            string bundle = Write("ann@example.com", "Proj.tbu", "bundle");
            Assert.True(Tool.ToolGetExportTargetData("Translation bundle", new CPAIExportTargetData()));

            uint rc = Tool.ToolHandleExport("Translation bundle", new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = bundle, ExportInfo = "Bob", LangID = 1031 } });
            Assert.Equal(0u, rc);
            Assert.Equal("bob@example.com", (string)Settings.Projects[0].ExportedToUser);

            // The translator's account page accepts the invitation and downloads the bundle.
            Host.AppTools.Edition = "Translator Edition 2022";
            SignIn("bob@example.com");
            string received = Path.Combine(Folder("downloads"), "Proj.tbu");
            Control page = ShowAccountPage(() => Settings.Projects.Count == 1 && File.Exists(received));
            Assert.Equal("bundle", File.ReadAllText(received));
            Assert.Equal("ann@example.com", (string)Settings.Projects[0].CreatedBy);
            Assert.False(Item(page, "UsersToolstripButton").Available);

            Assert.Equal(0, Sync(Write("bob@example.com", "Proj.tbtrans", "translated"), SyncBundleMode.UploadTranslations));

            SignIn("ann@example.com");
            string back = Win(Path.Combine(Folder("ann@example.com"), "Proj.tbtrans"));
            Assert.Equal(0, Sync(back, SyncBundleMode.DownloadTranslations));
            Assert.Equal("translated", File.ReadAllText(back));
            Assert.DoesNotContain(Host.AppTools.Log, l => l.Key == ATLogType.Error);
        }

        [Fact]
        public void PassHostToolExport_SharesWithTheRecipientGiven_AndSynchronizesTheBundle()
        {
            SignIn("ann@example.com");
            string source = Write("ann@example.com", "App.xlf", "<?xml version=\"1.0\" encoding=\"utf-8\"?><xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\">"
                + "<file datatype=\"xml\" source-language=\"en-US\" target-language=\"de-DE\" original=\"App.resw\" tool-id=\"MAT\"><header><tool tool-id=\"MAT\" tool-name=\"Toolkit\" /></header><body>"
                + "<trans-unit id=\"Hello\" translate=\"yes\"><source>Hello</source></trans-unit></body></file></xliff>");
            string prj = Path.Combine(dir, "prj"), tsv = Write("ann@example.com", "de.tsv", "Hello\tHallo\n");
            string[] export = { "tool-export", "DnBoxExportTarget", "Translation bundle", prj, "DnMetroXliffParser", source, "de-DE", tsv, "bob@example.com" };

            Assert.Equal(0, PassHost.Program.Run(Host, export));
            Assert.Equal(0, PassHost.Program.Run(Host, export));
            Assert.Equal("bob@example.com", (string)Settings.Projects[0].ExportedToUser);
            Assert.Equal(0, PassHost.Program.Run(Host, new[] { "tool-sync", "DnBoxExportTarget", "DownloadTranslations", "silent", prj, "DnMetroXliffParser", source, "de-DE", tsv }));
            Assert.Empty(Host.AppTools.Log.Where(l => l.Key == ATLogType.Error || l.Key == ATLogType.Warning));
        }

        [Fact]
        public void UpdatesReachTheTranslator()
        {
            SignIn("ann@example.com");
            Tool.ToolHandleExport("Translation bundle", new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = Write("ann@example.com", "App.tbu", "v1"), ExportInfo = "bob@example.com" } });
            Assert.Equal(0, Sync(Write("ann@example.com", "App.tbupd", "v2"), SyncBundleMode.UploadUpdates));
            Assert.False(string.IsNullOrEmpty((string)Settings.Projects[0].Update.BoxCollaborationId));

            SignIn("bob@example.com");
            Control page = ShowAccountPage(() => Settings.Projects.Count == 1);
            Assert.True(Item(page, "UsersToolstripButton").Available);
            string update = Win(Path.Combine(Folder("bob@example.com"), "App.tbupd"));
            Assert.Equal(0, Sync(update, SyncBundleMode.DownloadUpdates));
            Assert.Equal("v2", File.ReadAllText(update));
        }

        [Fact]
        public void TranslationsFindTheBundleOfTheirOwnNameNotOneItPrefixes()
        {
            SignIn("ann@example.com");
            foreach (string name in new[] { "Project2.tbu", "Proj.tbu" })
                Tool.ToolHandleExport("Translation bundle", new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = Write("ann@example.com", name, "v1"), ExportInfo = "bob@example.com" } });
            Assert.Equal("Proj.tbu", (string)Settings.getProjectForTranslationBundle(Win(Path.Combine(Folder("ann@example.com"), "Proj.tbtrans"))).ExportedBundle.Name);
        }

        [Fact]
        public void OwnerRemovesASharedBundle()
        {
            SignIn("ann@example.com");
            Tool.ToolHandleExport("Translation bundle", new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = Write("ann@example.com", "Doc.tbu", "v1"), ExportInfo = "bob@example.com" } });
            Control page = ShowAccountPage(() => true);
            DataGridView grid = Field<DataGridView>(page, "ProjectsGridView");
            Assert.Equal("Doc", grid.Rows[0].Cells[0].Value);
            grid.Rows[0].Selected = true;
            page.GetType().GetMethod("RemoveToolStripButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });

            Assert.Equal(0, (int)Settings.Projects.Count);
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "store", "content")));
            SignIn("bob@example.com");
            ShowAccountPage(() => true);
            Assert.Equal(0, (int)Settings.Projects.Count);
        }

        /// <summary>The setup dialog after sign-in, and the users dialog its toolbar opens, each checked once open.</summary>
        [Fact]
        public void SetupAndUsersDialogsOpenWithEveryControlInsideItsWindowAndNoneOnAnother()
        {
            SignIn("ann@example.com");
            var checkedForms = new List<string>();
            Exception error = null;
            DateTime end = DateTime.Now.AddSeconds(20);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Name == "SetupForm" || f.Name == "UsersForm");
                Control[] page = form?.Controls.Find("AccountPage", true);
                if (DateTime.Now > end)
                    form?.Close();
                if (form == null || checkedForms.Contains(form.Name) || page.Length == 0 && form.Name == "SetupForm")
                    return;
                checkedForms.Add(form.Name);
                error = error ?? Record.Exception(() => Layout.Check(form));
                if (form.Name == "SetupForm")
                    form.BeginInvoke(new Action(() => Item(page[0], "UsersToolstripButton").PerformClick()));
                else
                {
                    form.Close();
                    Application.OpenForms["SetupForm"].Close();
                }
            };
            timer.Start();
            Assert.Equal(0, AddIn.Component.Setup());
            timer.Stop();
            Assert.Equal(new[] { "SetupForm", "UsersForm" }, checkedForms);
            Assert.Null(error);
        }

        [Fact]
        public void NothingMovesWithoutSignIn()
        {
            Assert.Equal(0, AddIn.Component.Initialize(new CPAIInit(), Host.AppTools, new CPAIAddIn { Name = "DnBoxExportTarget", DataFolder = Folder("nobody") }));
            Settings.BoxAccount.LoggedIn = false;
            string bundle = Write("nobody", "P.tbu", "x");
            Assert.Equal(1u, Tool.ToolHandleExport("Translation bundle", new CPAIProject(), new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = bundle, ExportInfo = "bob@example.com" } }));
            Assert.False(Tool.ToolGetExportTargetData("XLIFF", new CPAIExportTargetData()));
            Assert.Contains(Host.AppTools.Log, l => l.Key == ATLogType.Error && l.Value.StartsWith("Not signed in"));
            Assert.False(Directory.Exists(Path.Combine(dir, "store", "content")));
        }
    }
}
