using System;
using System.Linq;
using Garletor.Passolo.Telemetry;
using Xunit;

public class TelemetryStartupTests
{
    [Fact]
    public void RegisterBeforeStartUpData_FailsWithNoService()
    {
        var startup = new TelemetryStartup();
        startup.InitializeTelemetry(true);

        Assert.Throws<NullReferenceException>(() => startup.RegisterAppStarted("Base", 1));
    }

    [Fact]
    public void ParserAction_SendsOnlyTrackedActionsWithHexResult()
    {
        using (var listener = new IngestionListener())
        {
            var startup = new TelemetryStartup();
            startup.InitializeTelemetry(true);
            startup.RegisterStartUpData("9.1.0", "Professional", "user-1");
            startup.RegisterParserAction("Resx", "P1", 1, "DnDotNet.dll", 0);
            startup.RegisterParserAction("Resx", "P1", 3, "DnDotNet.dll", -1);
            startup.StopRecording();

            var item = Assert.Single(listener.Items);
            Assert.Equal("Parser Action", IngestionListener.Name(item));
            var properties = IngestionListener.Properties(item);
            Assert.Equal("Generate Target", properties["Action"]);
            Assert.Equal("FFFFFFFF", properties["ErrorCode"]);
            Assert.Equal("DnDotNet.dll", properties["AddinFileName"]);
        }
    }
}
