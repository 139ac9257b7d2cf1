using System.Linq;
using System.Text;
using PassoloTelemetryWrapper;
using Xunit;

// The native host's calls: construct with the telemetry setting, StartRecording at start-up,
// RegisterExportEvent with native strings, Dispose at exit.
public unsafe class CPassoloTelemetryTests
{
    private static void Export(CPassoloTelemetry telemetry)
    {
        fixed (byte* format = Encoding.ASCII.GetBytes("XLIFF\0"), target = Encoding.ASCII.GetBytes("Folder\0"), pairs = Encoding.ASCII.GetBytes("en-de,en-fr\0"))
        {
            telemetry.RegisterExportEvent((sbyte*)format, (sbyte*)target, (sbyte*)pairs, 3);
        }
    }

    [Fact]
    public void Session_SendsStartAndExportEventsWithGatheredDataAtExit()
    {
        using (var listener = new IngestionListener())
        {
            using (var telemetry = new CPassoloTelemetry(true))
            {
                telemetry.StartRecording("9.1.0", "Professional", "user-1", "Base,Export", 1);
                Export(telemetry);
            }

            var items = listener.Items;
            Assert.Equal(new[] { "Passolo Started", "Export Event" }, items.Select(IngestionListener.Name));

            var tags = IngestionListener.Tags(items[0]);
            Assert.Equal("user-1", tags["ai.user.id"]);
            Assert.Equal("9.1.0", tags["ai.application.ver"]);
            Assert.False(string.IsNullOrEmpty((string)tags["ai.session.id"]));
            Assert.Equal(tags["ai.session.id"], IngestionListener.Tags(items[1])["ai.session.id"]);

            var started = IngestionListener.Properties(items[0]);
            Assert.Equal("Professional", started["License"]);
            Assert.Equal("Passolo", started["Application"]);
            Assert.Equal("UI", started["StartupCaller"]);
            Assert.Equal("Base,Export", started["Features"]);
            Assert.Matches(@"^\d+ MB$", (string)started["Physical Memory(Total)"]);
            Assert.Matches(@"^\d+x\d+$", (string)started["Screen Resolution"]);
            Assert.False(string.IsNullOrEmpty((string)started["Processor Type"]));

            var export = IngestionListener.Properties(items[1]);
            Assert.Equal("XLIFF", export["ExportFormat"]);
            Assert.Equal("Folder", export["ExportTarget"]);
            Assert.Equal("3", export["NumberOfExportedFiles"]);
            Assert.Equal("en-de,en-fr", export["TargetLanguages"]);
        }
    }

    [Fact]
    public void TelemetrySwitchedOff_SendsNothing()
    {
        using (var listener = new IngestionListener())
        {
            using (var telemetry = new CPassoloTelemetry(false))
            {
                telemetry.StartRecording("9.1.0", "Professional", "user-1", "Base", 1);
                Export(telemetry);
            }

            Assert.Empty(listener.Items);
        }
    }
}
