/*
 * Carries an event name with string properties and numeric metrics. Both dictionaries are created
 * empty in the constructor, so callers can add entries right away.
 */
namespace Garletor.Passolo.Telemetry
{
    using System.Collections.Generic;

    public class TrackingEvent
    {
        public TrackingEvent(string eventName)
        {
            this.Properties = new Dictionary<string, string>();
            this.Metrics = new Dictionary<string, double>();
            this.EventName = eventName;
        }

        public Dictionary<string, string> Properties { get; private set; }

        public Dictionary<string, double> Metrics { get; private set; }

        public string EventName { get; set; }
    }
}
