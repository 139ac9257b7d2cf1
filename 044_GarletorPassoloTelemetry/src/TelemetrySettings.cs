/*
 * Holds the telemetry enable flag and a client identifier as plain public fields.
 */
namespace Garletor.Passolo.Telemetry
{
    public class TelemetrySettings
    {
        private const string ClientUidKey = "ClientUID";
        private const string EnableTelemetricsKey = "EnableTelemetrics";

        public bool EnableTelemetrics;
        public string ClientUid;
    }
}
