/*
 * Keeps a fixed enable flag and returns a new TelemetrySettings carrying it on each GetSettings
 * call, leaving ClientUid unset.
 */
namespace Garletor.Passolo.Telemetry
{
    public class TelemetrySettingsProvider
    {
        private bool telemetryEnabled;

        public TelemetrySettingsProvider(bool telemetryEnabled)
        {
            this.telemetryEnabled = telemetryEnabled;
        }

        public TelemetrySettings GetSettings()
        {
            return new TelemetrySettings { EnableTelemetrics = this.telemetryEnabled };
        }
    }
}
