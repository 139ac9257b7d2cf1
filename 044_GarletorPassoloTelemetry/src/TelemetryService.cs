/*
 * Wraps an Application Insights TelemetryClient so callers can send page views, exceptions and
 * custom events without touching the client directly. Construction gathers session data and copies
 * it onto the client's context once, before the enable flag is applied, so every later item
 * carries the same context. When telemetry is disabled or no client was supplied, the client
 * reference is null and each public method returns without doing anything.
 */
namespace Garletor.Passolo.Telemetry
{
    using System;

    using Microsoft.ApplicationInsights;
    using Microsoft.ApplicationInsights.DataContracts;

    public class TelemetryService
    {
        /// <summary>
        /// Keys under which session values are stored in the client's global properties, so every
        /// item sent carries them.
        /// </summary>
        private const string ClrVersion = "CLR Version";
        private const string ScreenResolution = "Screen Resolution";
        private const string OperatingSystemLanguage = "Operating System Language";
        private const string UserInterfaceLanguage = "User Interface Language";
        private const string AvailablePhysicalMemory = "Physical Memory(Available)";
        private const string TotalPhysicalMemory = "Physical Memory(Total)";
        private const string ProcessorType = "Processor Type";
        private const string License = "License";
        private const string Application = "Application";

        private readonly TelemetryClient _client;
        private readonly TelemetrySessionData _sessionData;

        /// <summary>
        /// Initialize runs before the enable check, so with isEnabled false the machine data is
        /// still gathered and written to the client's context; only then is the client dropped,
        /// which turns all tracking into no-ops.
        /// </summary>
        public TelemetryService(TelemetryClient client, string userUid, TelemetrySessionData sessionData, bool isEnabled = true)
        {
            this._client = client;
            this._sessionData = sessionData;
            this.Initialize(userUid);

            if (!isEnabled)
            {
                this._client = null;
            }
        }

        public void FlushData()
        {
            this._client?.Flush();
        }

        public void TrackView(string viewName)
        {
            this._client?.TrackPageView(viewName);
        }

        public void TrackException(Exception ex)
        {
            if (this._client == null)
            {
                return;
            }

            var exceptionTelemetry = new ExceptionTelemetry(ex);
            // A metric of 1 marks the item as a handled exception, which sets it apart from items
            // sent by TrackUnhandledException.
            exceptionTelemetry.Metrics.Add("Handled exception", 1);
            this._client.TrackException(exceptionTelemetry);
        }

        public void TrackUnhandledException(UnhandledExceptionEventArgs e)
        {
            if (this._client == null)
            {
                return;
            }

            ExceptionTelemetry exceptionTelemetry;
            // ExceptionObject is typed object and may hold a value that is not an Exception; only
            // a real Exception can build a full ExceptionTelemetry.
            if (e.ExceptionObject != null && e.ExceptionObject is Exception)
            {
                exceptionTelemetry = new ExceptionTelemetry((Exception)e.ExceptionObject);
                exceptionTelemetry.Metrics.Add("Unhandled exception", 1);
            }
            else
            {
                // Otherwise an empty exception item is sent, with the object's text (or an empty
                // string when it is null) kept as a property.
                exceptionTelemetry = new ExceptionTelemetry();
                exceptionTelemetry.Properties.Add("Unknown exception", (e.ExceptionObject != null ? e.ExceptionObject.ToString() : string.Empty));
                exceptionTelemetry.Metrics.Add("Unknown unhandled exception", 1);
            }

            this._client.TrackException(exceptionTelemetry);
        }

        public void TrackEvent(TrackingEvent trackingEvent)
        {
            this._client?.TrackEvent(trackingEvent.EventName, trackingEvent.Properties, trackingEvent.Metrics);
        }

        /// <summary>
        /// Uses Add rather than the indexer, so any of these keys already present in the client's
        /// GlobalProperties would throw.
        /// </summary>
        private void SetUpSessionData(TelemetrySessionData sessionData)
        {
            var context = this._client.Context;
            context.User.Id = sessionData.ClientUid;
            context.Component.Version = sessionData.ApplicationVersion;
            context.Device.OperatingSystem = sessionData.OperatingSystem;

            context.Session.Id = sessionData.SessionKey;
            context.GlobalProperties.Add(Application, sessionData.Application);
            context.GlobalProperties.Add(OperatingSystemLanguage, sessionData.OperatingSystemLanguage);
            context.GlobalProperties.Add(UserInterfaceLanguage, sessionData.UserInterfaceLanguage);
            context.GlobalProperties.Add(ScreenResolution, sessionData.ScreenResolution);
            context.GlobalProperties.Add(ClrVersion, sessionData.ClrVersion);
            context.GlobalProperties.Add(ProcessorType, sessionData.ProcessorType);
            context.GlobalProperties.Add(TotalPhysicalMemory, sessionData.TotalPhysicalMemory);
            context.GlobalProperties.Add(AvailablePhysicalMemory, sessionData.AvailablePhysicalMemory);
            context.GlobalProperties.Add(License, sessionData.License);
        }

        private void Initialize(string clientUid)
        {
            // A null client, as when client creation failed, skips both gathering and context
            // setup.
            if (this._client == null)
            {
                return;
            }

            // Gathering must come first, because SetUpSessionData reads the properties that
            // GatherData fills.
            this._sessionData.GatherData(clientUid);
            this.SetUpSessionData(this._sessionData);
        }
    }
}
