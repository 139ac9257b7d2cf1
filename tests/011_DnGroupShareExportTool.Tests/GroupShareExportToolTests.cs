using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DnGroupShareExportTool.Tests
{
    public class GroupShareExportToolTests : IDisposable
    {
        const string Format = "SDLXLIFF Export/Import";
        const string AutoData = "GARLETOR_GroupShare_AutoData";
        static readonly string Here = Path.GetDirectoryName(new Uri(typeof(GroupShareExportToolTests).Assembly.CodeBase).LocalPath);
        static readonly string HostData = Path.Combine(Path.GetTempPath(), "groupshare-host-" + Guid.NewGuid().ToString("N"));
        static readonly Host Host = LoadHost();

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = HostData };
            host.Load(Path.Combine(Here, "..", "..", "..", "bin"));
            return host;
        }

        readonly string Dir = Path.Combine(Path.GetTempPath(), "groupshare-" + Guid.NewGuid().ToString("N"));
        readonly string ServerData, AddInData, Url;
        readonly LoadedAddIn AddIn = Host.Refused.Single(a => a.Name == "DnGroupShareExportTool");
        readonly Tools Tool;
        readonly Assembly Code;
        readonly dynamic Settings;

        public GroupShareExportToolTests()
        {
            ServerData = Path.Combine(Dir, "server");
            AddInData = Directory.CreateDirectory(Path.Combine(Dir, "addin")).FullName;
            Directory.CreateDirectory(ServerData);
            foreach (var f in Directory.GetFiles(Path.Combine(Here, "data", "server")))
                File.Copy(f, Path.Combine(ServerData, Path.GetFileName(f)));
            Url = new Uri(ServerData).AbsoluteUri;
            AddIn.PAIAddIn.DataFolder = AddInData;
            Tool = Host.Component<Tools>(AddIn);
            Code = Tool.GetType().Assembly;
            Settings = Code.GetType("DnGroupShareExportTool.AddInComponent").GetProperty("GroupShareSettings").GetValue(null);
            Settings.ServerList = null;
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        void KnownServer(string password = "secret")
        {
            object list = Activator.CreateInstance(Code.GetType("DnGroupShareExportTool.SortableBindingList`1").MakeGenericType(Code.GetType("DnGroupShareExportTool.Server")));
            ((object)Settings).GetType().GetField("ServerList").SetValue((object)Settings, list);
            Settings.ServerList.Add((dynamic)Activator.CreateInstance(Code.GetType("DnGroupShareExportTool.Server"), Url, "anna", password, ""));
        }

        // The host calls the tool from its own thread.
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
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, "export")).FullName, "app_de.sdlxliff");
            File.Copy(Path.Combine(Here, "data", "app_de.sdlxliff"), file, true);
            return new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = file, StringListIDs = "7" } };
        }

        CPAIProject NewProject(string autoData)
        {
            var project = new CPAIProject();
            project.SetProperty("ExportedTargetsIDs", "7");
            project.SetProperty(AutoData, autoData);
            return project;
        }

        string Auto(string password = "secret", string name = "Demo") =>
            $"server={Url}\nuser=anna\npassword={password}\nproject_name={name}\norganization=Clients\ntemplate=Default\ndescription=Test\nverify_timeout=10\ntemp_folder={Path.Combine(Dir, "tmp")}";

        string[] Projects() => Directory.Exists(Path.Combine(ServerData, "projects")) ? Directory.GetDirectories(Path.Combine(ServerData, "projects")) : new string[0];

        CPAIProject Export(string autoData)
        {
            var project = NewProject(autoData);
            Assert.Equal(0u, OnHostThread(() => Tool.ToolHandleExport(Format, project, ExportedFiles())));
            return project;
        }

        [Fact]
        public void LicenceCheckKeepsTheAddInFromLoading()
        {
            Assert.DoesNotContain(Host.AddIns, a => a.Name == "DnGroupShareExportTool");
            Assert.Equal("GroupShareExportTool", AddIn.Init.Ident);
            Assert.Contains(Host.AppTools.Log, e => e.Value == "Add-in DnGroupShareExportTool not loaded (Initialize returned 0x80040078)");
        }

        [Fact]
        public void OffersItselfAsExportTargetForItsFormatOnly()
        {
            var info = new CPAIToolInfo();
            Assert.Equal(0u, Tool.GetToolInfo(0, ref info));
            Assert.Equal(ToolTypes.ttExportTarget, info.Type);
            Assert.Equal(1u, Tool.GetToolInfo(1, ref info));
            var data = new CPAIExportTargetData();
            Assert.True(Tool.ToolGetExportTargetData(Format, data));
            Assert.False(Tool.ToolGetExportTargetData("XLIFF", data));
        }

        [Fact]
        public void AutomationExportPublishesTheProjectAndRecordsIt()
        {
            CPAIProject project = Export(Auto());

            Assert.Equal("0 ", project.GetProperty(AutoData));
            string folder = Projects().Single();
            string id = Path.GetFileName(folder);
            string info = File.ReadAllText(Path.Combine(folder, "project.txt"));
            Assert.Contains("Name=Demo", info);
            Assert.Contains("OrganizationId=6a3c1f0e-8a1d-4c52-9d7e-000000000002", info);
            Assert.Contains("ProjectTemplateId=tpl-1", info);
            Assert.Contains("TargetLanguages=de-DE", info);
            Assert.True(File.Exists(Path.Combine(folder, "de-DE", "app_de.sdlxliff")));
            Assert.Equal(id + ":7", project.GetProperty("GARLETOR_GroupShareProject_ID"));
            Assert.Equal("Demo", project.GetProperty("GARLETOR_GroupShareProject_NAME"));
            Assert.Equal(Url, project.GetProperty("GARLETOR_GroupShareProject_SERVER"));
            Assert.Contains(Host.AppTools.Log, e => e.Value == "To access your project, go to " + Url + "/#/projects/all/" + id);
        }

        [Fact]
        public void SynchronizeImportsTheTranslatedFilesAndTheCompletion()
        {
            CPAIProject project = Export(Auto());
            string folder = Projects().Single();
            string translated = Path.Combine(folder, "de-DE", "app_de.sdlxliff");
            File.WriteAllText(translated, File.ReadAllText(translated).Replace("<target><mrk mtype=\"seg\" mid=\"1\"></mrk>", "<target><mrk mtype=\"seg\" mid=\"1\">Öffnen</mrk>"));
            File.WriteAllText(Path.Combine(folder, "project.txt"), File.ReadAllText(Path.Combine(folder, "project.txt")).Replace("Status=1", "Status=4"));

            project.SetProperty(AutoData, $"server={Url}\nuser=anna\npassword=secret\nproject_name=Demo");
            Assert.Equal(0, OnHostThread(() => Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true)));

            Assert.Equal("0 ", project.GetProperty(AutoData));
            ProjectImport import = project.Imports.Single();
            Assert.Equal(Format, import.Format);
            Assert.Equal("", import.StringListIDs);
            Assert.Contains("Öffnen", import.Content);
        }

        [Fact]
        public void AutomationErrorsAreWrittenToTheProperty()
        {
            Assert.StartsWith("1 Cannot connect", (string)Export(Auto(password: "wrong")).GetProperty(AutoData));
            Assert.Empty(Projects());
            Assert.Equal("4 Please insert project name.", Export(Auto(name: "")).GetProperty(AutoData));
            Export(Auto());
            Assert.StartsWith("6 Failed to create project", (string)Export(Auto()).GetProperty(AutoData));

            CPAIProject project = NewProject($"server={Url}\nuser=anna\npassword=secret\nproject_name=Other");
            Assert.Equal(0, OnHostThread(() => Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true)));
            Assert.Equal("1 GroupShare project was not found.", project.GetProperty(AutoData));
        }

        [Fact]
        public void InteractiveSyncSkipsCompletedProjectsAndImportsOnlySelectedLists()
        {
            KnownServer();
            CPAIProject project = Export(Auto());
            project.SetProperty(AutoData, "");
            string folder = Projects().Single();
            File.WriteAllText(Path.Combine(folder, "project.txt"), File.ReadAllText(Path.Combine(folder, "project.txt")).Replace("Status=1", "Status=4"));

            project.SetProperty("GARLETOR_GroupShare_SelectedStrings", "3,7");
            Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true);
            Assert.Equal("7", project.Imports.Single().StringListIDs);
            Assert.Equal("1", project.GetProperty("GARLETOR_GroupShareProject_COMPLETED"));

            project.SetProperty("GARLETOR_GroupShare_SelectedStrings", "");
            Tool.ToolSynchronizeBundle(project, new List<CPAIExportTargetFile>(), true);
            Assert.Single(project.Imports);
            Assert.Contains(Host.AppTools.Log, e => e.Value == "Skip synchronization for completed project.");
        }

        [Fact]
        public void SetupStoresTheServerWithItsPasswordEncrypted()
        {
            int rc = -1;
            Exception layout = null;
            UiThread.Run(() =>
            {
                int step = 0;
                UiThread.Every(() =>
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
                    Func<string, Control> control = name => form.Controls.Find(name, false).FirstOrDefault();
                    if (step == 0 && form?.Name == "ServersForm")
                    {
                        step = 1;
                        form.BeginInvoke((Action)(() => ((Button)control("addButton")).PerformClick()));
                    }
                    else if (step == 1 && form?.Name == "ServerInformationForm")
                    {
                        step = 2;
                        layout = Record.Exception(() => Layout.Check(form));
                        control("serverAddressTextBox").Text = Url;
                        control("userNameTextBox").Text = "anna";
                        control("passwordTextBox").Text = "secret";
                        ((Button)control("okButton")).PerformClick();
                    }
                    else if (step == 2 && form?.Name == "ServersForm" && File.Exists(Path.Combine(AddInData, "Credentials.xml")))
                    {
                        form.Close();
                        return true;
                    }
                    return false;
                });
                rc = Host.Setup(AddIn);
            });

            Assert.Null(layout);
            Assert.Equal(0, rc);
            string stored = File.ReadAllText(Path.Combine(HostData, "DnGroupShareExportTool", "settings.dat"));
            Assert.Contains("anna", stored);
            Assert.DoesNotContain("secret", stored);
            dynamic read = Activator.CreateInstance(Code.GetType("DnGroupShareExportTool.Settings"), Path.Combine(HostData, "DnGroupShareExportTool"));
            read.loadSettings();
            Assert.Equal("secret", read.getServerByAddress(Url).Password);
            string credentials = File.ReadAllText(Path.Combine(AddInData, "Credentials.xml"));
            string token = File.ReadAllLines(Path.Combine(ServerData, "tokens.txt")).Single().Split('\t')[0];
            Assert.Contains("<Login>anna</Login>", credentials);
            Assert.DoesNotContain(token, credentials);
            Assert.DoesNotContain("secret", credentials);
        }

        [Fact]
        public void PublishDialogsCreateTheProjectAtTheChosenLocation()
        {
            KnownServer();
            var project = NewProject("");
            uint rc = 1;
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
                    Func<string, Control> control = name => form.Controls.Find(name, false).FirstOrDefault();
                    if (form?.Name == "SelectLocationForm")
                    {
                        var locations = (ListBox)control("locationListBox");
                        if (locations.Items.Count < 2)
                            return false;
                        locations.SelectedIndex = 1;
                        ((Button)control("okButton")).PerformClick();
                    }
                    else if (form?.Name == "PublishToGroupShareForm" && ((ComboBox)control("templateComboBox")).Items.Count == 1)
                    {
                        control("nameTextBox").Text = "From dialog";
                        ((Button)control("publishButton")).PerformClick();
                        return true;
                    }
                    return false;
                });
                rc = Tool.ToolHandleExport(Format, project, ExportedFiles());
            });

            Assert.Equal(0u, rc);
            string folder = Projects().Single();
            Assert.Contains("Name=From dialog", File.ReadAllText(Path.Combine(folder, "project.txt")));
            Assert.Equal(Path.GetFileName(folder) + ":7", project.GetProperty("GARLETOR_GroupShareProject_ID"));
            Assert.Contains(Path.GetFileName(folder), (IEnumerable<string>)Settings.ServerList[0].ExportedProjects);
        }
    }
}
