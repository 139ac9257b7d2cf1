using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DnCloudExportTool.Tests
{
    public class CloudExportToolTests : IDisposable
    {
        const string Format = "SDLXLIFF Export/Import";
        const string AutoData = "Passolo_CloudExport_AutoData";
        static readonly string Data = Path.Combine(Path.GetDirectoryName(new Uri(typeof(CloudExportToolTests).Assembly.CodeBase).LocalPath), "data");
        static readonly Host Host = LoadHost();

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CloudExportToolTests).Assembly.CodeBase).LocalPath), "..", "..", "..", "bin"));
            return host;
        }

        readonly string Dir = Path.Combine(Path.GetTempPath(), "cloudexport-" + Guid.NewGuid().ToString("N"));
        readonly string ServerData, AddInData, Url;
        readonly CloudApiServer.CloudApiServer Server;
        readonly LoadedAddIn AddIn = Host.Refused.Single(a => a.Name == "DnCloudExportTool");
        readonly Tools Tool;

        public CloudExportToolTests()
        {
            ServerData = Path.Combine(Dir, "server");
            AddInData = Path.Combine(Dir, "addin");
            Copy(Path.Combine(Data, "server"), ServerData);
            Directory.CreateDirectory(AddInData);
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}";
            l.Stop();
            Server = new CloudApiServer.CloudApiServer(ServerData, Url + "/");
            Server.Start();
            AddIn.PAIAddIn.DataFolder = AddInData;
            Tool = Host.Component<Tools>(AddIn);
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Dir, true);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        void SignedIn(string account, string token = "tok-valid")
        {
            var settings = new JObject
            {
                ["Version"] = 1,
                ["Auth"] = new JObject { ["Domain"] = "127.0.0.1:1", ["ClientId"] = "test" },
                ["Token"] = new JObject { ["Token"] = token, ["TokenExpiration"] = DateTime.Now.AddHours(2) },
                ["Account"] = new JObject { ["LCAccountId"] = account },
                ["Server"] = new JObject { ["ApiServer"] = Url }
            };
            File.WriteAllText(Path.Combine(AddInData, "settings.dat"), settings.ToString());
        }

        // The host calls the tool from its own thread, without a synchronization context.
        static T OnHostThread<T>(Func<T> call)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() => { try { result = call(); } catch (Exception e) { error = e; } });
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("host call failed", error);
            return result;
        }

        List<CPAIExportTargetFile> ExportedFiles()
        {
            string file = Path.Combine(Dir, "app_de.xlf");
            File.Copy(Path.Combine(Data, "app_de.xlf"), file, true);
            return new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = file, StringListIDs = "1-2" } };
        }

        CPAIProject Export(string autoData)
        {
            var project = new CPAIProject();
            project.SetProperty(AutoData, autoData);
            Assert.Equal(0u, OnHostThread(() => Tool.ToolHandleExport(Format, project, ExportedFiles())));
            return project;
        }

        string ProjectFolder() => Directory.GetDirectories(Path.Combine(ServerData, "acc1", "projects")).Single();

        [Fact]
        public void EditionCheckKeepsTheAddInFromLoading()
        {
            Assert.DoesNotContain(Host.AddIns, a => a.Name == "DnCloudExportTool");
            Assert.Equal("CloudExportTool", AddIn.Init.Ident);
            Assert.Contains(Host.AppTools.Log, e => e.Value == "Add-in DnCloudExportTool not loaded (Initialize returned 0x80040070)");
        }

        [Fact]
        public void OffersItselfAsExportTargetForItsFormatOnly()
        {
            var info = new CPAIToolInfo();
            Assert.Equal(0u, Tool.GetToolInfo(0, ref info));
            Assert.Equal(ToolTypes.enmToolTypeExport, info.Type);
            Assert.Equal(PAIErrors.PAI_ERROR_ADDIN_NO_TOOLS, Tool.GetToolInfo(1, ref info));

            var data = new CPAIExportTargetData();
            Assert.False(Tool.ToolGetExportTargetData("XLIFF", data));
            Assert.True(Tool.ToolGetExportTargetData(Format, data));
            Assert.Equal(enmMultiFileMode.enmMultiFileModeFiles, data.MultiFileMode);
            Assert.Equal(Format, data.TargetInfo);
        }

        [Fact]
        public void AutomationExportPublishesAndStartsTheProject()
        {
            SignedIn("acc1");
            string notes = Path.Combine(Dir, "notes.txt");
            File.Copy(Path.Combine(Data, "notes.txt"), notes);
            CPAIProject project = Export($"project_name=Demo\nlocation=Root/Sales\ntemplate=Standard\ndue_date=2030-01-31 17:00:00\nref_file={notes}");

            Assert.Equal("0 ok", project.GetProperty(AutoData));
            string dir = ProjectFolder();
            JObject created = JObject.Parse(File.ReadAllText(Path.Combine(dir, "project.json")));
            Assert.Equal("inProgress", (string)created["status"]);
            Assert.Equal("f-sales", (string)created["location"]["id"]);
            Assert.Equal("t-std", (string)created["projectTemplate"]["id"]);
            Assert.Equal("de-DE", (string)created["languageDirections"][0]["targetLanguage"]["languageCode"]);
            JArray sources = JArray.Parse(File.ReadAllText(Path.Combine(dir, "source-files.json")));
            Assert.Equal(new[] { "app_de.xlf/translatable/en-US", "notes.txt/reference/en-US" },
                sources.Select(s => $"{s["name"]}/{s["role"]}/{s["language"]["languageCode"]}"));
            Assert.Single(JArray.Parse(File.ReadAllText(Path.Combine(dir, "target-files.json"))));

            string id = (string)created["id"];
            Assert.Equal($"{id}\tDemo\tacc1\thttp://alpha.example/projects/{id}/dashboard\t0\t1-2\t{sources[0]["id"]}", project.GetProperty("LanguageCloudExported"));
            Assert.Contains(Host.AppTools.Log, e => e.Value == $"Manage project 'http://alpha.example/projects/{id}/dashboard' in Language Cloud.");
        }

        [Fact]
        public void AutomationErrorsAreWrittenToTheProperty()
        {
            SignedIn("acc1", token: null);
            Assert.Equal("2 Account is not logged in.", Export("project_name=Demo\nlocation=Root\ntemplate=Standard").GetProperty(AutoData));

            SignedIn("acc1");
            Assert.Equal("3 Please enter the project name.", Export("location=Root\ntemplate=Standard").GetProperty(AutoData));
            Assert.Equal("6 Export folder is not valid.", Export("project_name=Demo\nlocation=Root/Nowhere\ntemplate=Standard").GetProperty(AutoData));
            Assert.Equal("5 Selected project template is not valid.", Export("project_name=Demo\nlocation=Root\ntemplate=Other").GetProperty(AutoData));

            // An account without the publishing benefit gets the friendly message.
            SignedIn("acc2");
            CPAIProject refused = Export("project_name=Demo\nlocation=Root\ntemplate=Standard");
            Assert.Equal("3 Account cannot publish projects.", refused.GetProperty(AutoData));
            Assert.Null(refused.GetProperty("LanguageCloudExported"));
        }

        [Fact]
        public void SynchronizeImportsTheTranslatedFilesOfTheProject()
        {
            SignedIn("acc1");
            CPAIProject project = Export("project_name=Demo\nlocation=Root/Sales\ntemplate=Standard");
            // The project is open in the host, which gives its folder for temporary files.
            Host.AppTools.ProjectFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string dir = ProjectFolder();
            JObject target = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(dir, "target-files.json")))[0];
            File.WriteAllText(Path.Combine(dir, "target", (string)target["id"]), "<xliff><target>Öffnen</target></xliff>");
            JObject created = JObject.Parse(File.ReadAllText(Path.Combine(dir, "project.json")));
            created["status"] = "completed";
            File.WriteAllText(Path.Combine(dir, "project.json"), created.ToString());

            project.SetProperty(AutoData, "project_name=Other");
            Assert.Equal(0, OnHostThread(() => Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true)));
            Assert.Equal("4 No project found in this bundle.", project.GetProperty(AutoData));
            Assert.Empty(project.Imports);

            project.SetProperty(AutoData, "project_name=Demo");
            Assert.Equal(0, OnHostThread(() => Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true)));
            Assert.Equal("0 ok", project.GetProperty(AutoData));
            ProjectImport import = Assert.Single(project.Imports);
            Assert.Equal(Format, import.Format);
            Assert.Equal("<xliff><target>Öffnen</target></xliff>", import.Content);
            Assert.Equal("1", ((string)project.GetProperty("LanguageCloudExported")).Split('\t')[4]);
            Assert.Contains(Host.AppTools.Log, e => e.Value == "Project Demo is completed in Language Cloud and all translated files are downloaded.");
        }

        [Fact]
        public void SynchronizeKeepsTheTargetLanguagesOfOneSourceApart()
        {
            SignedIn("acc1");
            List<CPAIExportTargetFile> files = ExportedFiles();
            files.Add(new CPAIExportTargetFile { Path = Path.Combine(Dir, "app_fr.xlf"), StringListIDs = "3" });
            File.WriteAllText(files[1].Path, File.ReadAllText(files[0].Path).Replace("de-DE", "fr-FR"));
            var project = new CPAIProject();
            project.SetProperty(AutoData, "project_name=Demo\nlocation=Root\ntemplate=Standard");
            OnHostThread(() => Tool.ToolHandleExport(Format, project, files));
            Host.AppTools.ProjectFolder = Directory.CreateDirectory(Path.Combine(Dir, "temp")).FullName;
            // The translators deliver every target file of both sources, each in its own language.
            string dir = ProjectFolder();
            foreach (JObject target in JArray.Parse(File.ReadAllText(Path.Combine(dir, "target-files.json"))))
                File.WriteAllText(Path.Combine(dir, "target", (string)target["id"]), (string)target["languageDirection"]["targetLanguage"]["languageCode"] == "de-DE" ? "Öffnen" : "Ouvrir");

            project.SetProperty(AutoData, "project_name=Demo");
            Assert.Equal(0, OnHostThread(() => Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true)));
            Assert.Equal(new[] { "Öffnen", "Ouvrir", "Öffnen", "Ouvrir" }, project.Imports.Select(i => i.Content));
        }

        [Fact]
        public void StoredProjectsKeepTheirFieldsWhenOneIsEmpty()
        {
            Assembly tool = Tool.GetType().Assembly;
            Type helper = tool.GetType("DnCloudExportTool.ExportHelper");
            object files = helper.GetMethod("GetExportedFiles").Invoke(null, new object[] { ExportedFiles() });
            var project = new CPAIProject();
            foreach (string account in new[] { "", "acc1" })
            {
                dynamic exported = Activator.CreateInstance(tool.GetType("DnCloudExportTool.Api.LCProject"));
                exported.id = "p" + account;
                exported.name = "Demo";
                exported.LCAccountId = account;
                helper.GetMethod("AddExportedProjectToPassolo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { project, exported, files });
            }
            object storage = Activator.CreateInstance(tool.GetType("DnCloudExportTool.ProjectDataStorage"), project);
            var loaded = ((IEnumerable<dynamic>)storage.GetType().GetMethod("LoadProjectsFromPassolo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(storage, null)).ToList();
            Assert.Equal(new[] { "p/", "pacc1/acc1" }, loaded.Select(p => (string)p.ProjectID + "/" + (string)p.LCAccountID));
        }

        [Fact]
        public void SetupShowsTheSignInDialogWithTheAccounts()
        {
            SignedIn("acc2");
            int rc = -1;
            var shown = new List<string>();
            UiThread.Run(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "LanguageCloudSetupForm");
                    var accounts = (ComboBox)dialog?.GetType().GetField("cbAccounts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    if (accounts?.Items.Count > 0 || ++ticks > 100)
                    {
                        timer.Stop();
                        shown.AddRange(accounts.Items.Cast<object>().Select(a => accounts.GetItemText(a)));
                        shown.Add(accounts.Text);
                        dialog.Close();
                    }
                };
                timer.Start();
                rc = Host.Setup(AddIn);
            });

            Assert.Equal(0, rc);
            Assert.Equal(new[] { "Alpha", "Beta", "Beta" }, shown);
        }

        [Fact]
        public void PublishDialogCreatesTheProjectWithTheTemplateDefaults()
        {
            SignedIn("acc1");
            Assembly tool = Tool.GetType().Assembly;
            object lc = Activator.CreateInstance(tool.GetType("DnCloudExportTool.Api.LanguageCloudMain"), AddInData);
            ((dynamic)lc).LoadConfig();
            object files = tool.GetType("DnCloudExportTool.ExportHelper").GetMethod("GetExportedFiles").Invoke(null, new object[] { ExportedFiles() });
            object exported = null;
            DialogResult result = DialogResult.None;
            UiThread.Run(() =>
            {
                var form = (Form)Activator.CreateInstance(tool.GetType("DnCloudExportTool.UI.PublishToLanguageCloudForm"), lc, files);
                Func<string, Control> control = name => (Control)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var workflow = (ComboBox)control("cbWorkflow");
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    if (workflow.SelectedItem != null)
                    {
                        timer.Stop();
                        control("tbName").Text = "From dialog";
                        ((Button)control("publishButton")).PerformClick();
                    }
                    else if (++ticks > 100)
                    {
                        timer.Stop();
                        form.Close();
                    }
                };
                timer.Start();
                result = form.ShowDialog();
                exported = ((dynamic)form).ExportedProject;
            });

            Assert.Equal(DialogResult.OK, result);
            JObject created = JObject.Parse(File.ReadAllText(Path.Combine(ProjectFolder(), "project.json")));
            Assert.Equal("From dialog", (string)created["name"]);
            Assert.Equal("f-root", (string)created["location"]["id"]);
            Assert.Equal("t-root", (string)created["projectTemplate"]["id"]);
            Assert.Equal("wf-review", (string)created["workflow"]["id"]);
            Assert.Equal("inProgress", (string)created["status"]);
            Assert.Equal((string)created["id"], ((dynamic)exported).id);
        }

        [Fact]
        public void PricingModelsForbiddenAreNoErrorAndListsArePaged()
        {
            SignedIn("acc2");
            dynamic lc = Activator.CreateInstance(Tool.GetType().Assembly.GetType("DnCloudExportTool.Api.LanguageCloudMain"), AddInData);
            lc.LoadConfig();
            Assert.Null(OnHostThread(() => (object)lc.GetPricingModels(null).Result));
            Assert.Null(lc.GetLastError());

            SignedIn("acc1");
            File.WriteAllText(Path.Combine(ServerData, "acc1", "translation-engines.json"),
                new JArray(Enumerable.Range(1, 150).Select(i => new JObject { ["id"] = "te" + i, ["name"] = "Engine " + i })).ToString());
            lc = Activator.CreateInstance(Tool.GetType().Assembly.GetType("DnCloudExportTool.Api.LanguageCloudMain"), AddInData);
            lc.LoadConfig();
            dynamic page2 = OnHostThread(() => (object)lc.LCService.GetTranslationEngines(null, 2).Result);
            Assert.Equal(50, page2.Data.Count);
            Assert.Equal("te101", page2.Data[0].id);
        }
    }
}
