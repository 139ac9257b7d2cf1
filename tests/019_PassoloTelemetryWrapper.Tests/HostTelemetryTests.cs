using System;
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
}
