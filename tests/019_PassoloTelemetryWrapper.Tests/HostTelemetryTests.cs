using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// PassHost records telemetry from start-up to exit when its EnableTelemetrics setting is on (App.config of
// this test assembly), with the edition the licensing bridge reports.
public class HostTelemetryTests
{
    [Fact]
    public void Host_SendsStartEventAtExit_WithTheBridgeEdition()
    {
        using (var listener = new IngestionListener())
        {
            string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin");
            Assert.Equal(0, PassHost.Program.Main(new[] { "--addins", bin, "list" }));

            var started = listener.Items.Single();
            Assert.Equal("Passolo Started", IngestionListener.Name(started));
            Assert.Equal("user-2", IngestionListener.Tags(started)["ai.user.id"]);
            Assert.False(IngestionListener.Properties(started).ContainsKey("License"));
            Assert.Equal("Cmd", IngestionListener.Properties(started)["StartupCaller"]);
        }
    }

    // A crash of PassHost (export to a missing folder) still sends the exception before the process ends.
    [Fact]
    public void Host_SendsTheUnhandledExceptionThatEndsIt()
    {
        using (var listener = new IngestionListener())
        {
            string here = AppDomain.CurrentDomain.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "app.xlf"), "<xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\"><file source-language=\"en-US\" tool-id=\"MAT\">"
                + "<header><tool tool-id=\"MAT\" tool-company=\"Microsoft\"/></header><body><trans-unit id=\"A\"><source>Open</source></trans-unit></body></file></xliff>");
            File.WriteAllText(Path.Combine(dir, "fr.tsv"), "");
            string config = Path.Combine(here, "PassHost.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"EnableTelemetrics\" value=\"false\"", "\"EnableTelemetrics\" value=\"true\""));
            var start = new ProcessStartInfo("mono", $"PassHost.exe --addins {Path.Combine(here, "..", "..", "..", "bin")} export DnGloExport {dir}/missing/app.glo DnMetroXliffParser {dir}/app.xlf fr-FR {dir}/fr.tsv")
                { WorkingDirectory = here, UseShellExecute = false, RedirectStandardError = true };
            using (var host = Process.Start(start))
            {
                Assert.Contains("DirectoryNotFoundException", host.StandardError.ReadToEnd());
                host.WaitForExit();
            }
            Directory.Delete(dir, true);

            var data = (Dictionary<string, object>)((Dictionary<string, object>)listener.Items.Single(i => (string)i["name"] == "AppExceptions")["data"])["baseData"];
            Assert.Equal("System.IO.DirectoryNotFoundException", ((Dictionary<string, object>)((IList)data["exceptions"])[0])["typeName"]);
            Assert.Equal(1, Convert.ToInt32(((Dictionary<string, object>)data["measurements"])["Unhandled exception"]));
        }
    }
}
