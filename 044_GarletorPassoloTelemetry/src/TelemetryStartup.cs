/*
 * Serves as the entry point the host calls to switch telemetry on or off, start a session and
 * report named usage events. InitializeTelemetry must run first to set the flag.
 * RegisterStartUpData then builds the client, the session data and the TelemetryService, and hooks
 * process-wide exception events. Each Register* event method afterwards builds a TrackingEvent of
 * string properties and hands it to that service. StopRecording flushes buffered items at
 * shutdown.
 */
namespace Garletor.Passolo.Telemetry
{
	using System;

	using System.Windows.Forms;

	using Microsoft.ApplicationInsights;
	using Microsoft.ApplicationInsights.Extensibility;

	public class TelemetryStartup
    {
		/// <summary>
		/// Set only by RegisterStartUpData; the event methods dereference it without a null check,
		/// so calling them before it is set throws NullReferenceException.
		/// </summary>
		private TelemetryService telemetryService;
        /// <summary>
        /// Stays false until InitializeTelemetry sets it, so skipping that call yields a service
        /// that gathers data but sends nothing.
        /// </summary>
        private bool isTelemetryEnabled;

        /// <summary>
        /// Sets the boolean isTelemetryEnabled in TelemetryStartup.cs class in Passolo telemetry.dll for sending data regarding (User Usage Details, Exception Data, Passolo's usage etc.) to Microsoft Application Insights.
        /// The value of the boolean is provided from Passolo.
        /// </summary>
        public void InitializeTelemetry(bool telementryEnabled)
        {
            isTelemetryEnabled = telementryEnabled;
        }

        public void RegisterStartUpData(string version, string edition, string userUid)
        {
            // The flag is read at this point; changing it later through InitializeTelemetry does
            // not affect the service built here.
            var userSettingsProvider = new TelemetrySettingsProvider(this.isTelemetryEnabled);
            var userSettings = userSettingsProvider.GetSettings();
            // May be null if both configuration attempts fail; TelemetryService then behaves as if
            // telemetry were disabled.
            var client = this.CreateTelemetryClient();
            var sessionData = new TelemetrySessionData(userSettings, new AssemblyLoader());
            // Version and edition must be set before construction, because the TelemetryService
            // constructor copies the session data onto the client context immediately.
            sessionData.ApplicationVersion = version;
            sessionData.License = edition;
            telemetryService = new TelemetryService(client, userUid, sessionData, this.isTelemetryEnabled);
            telemetryService.FlushData();

            // Both handlers report through telemetryService, which is assigned above, so
            // subscribing after construction keeps them from reaching a null field.
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
            // Attaching a ThreadException handler replaces the default Windows Forms error dialog
            // for exceptions on UI threads.
            Application.ThreadException += this.Application_ThreadException;
        }

        public void RegisterAppStarted(string licensing, int startUpMethod)
        {
            var trackingEvent = new TrackingEvent("Passolo Started");
            // Codes 1 to 3 name the caller; any other value still sends the event, only without a
            // StartupCaller property.
            switch (startUpMethod)
            {
                case 1:
                    trackingEvent.Properties.Add("StartupCaller", "UI");
                    break;
                case 2:
                    trackingEvent.Properties.Add("StartupCaller", "Cmd");
                    break;
                case 3:
                    trackingEvent.Properties.Add("StartupCaller", "COM");
                    break;
                default:
                    break;
            }
            trackingEvent.Properties.Add("Features", (licensing));
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void StopRecording()
        {
            if (this.telemetryService != null)
            {
                this.telemetryService.FlushData();
            }
        }

        public void RegisterParserAction(string parserName, string parserId, int action, string parserFileName, int res)
        {
            var trackingEvent = new TrackingEvent("Parser Action");
            trackingEvent.Properties.Add("ParserName", parserName);
            trackingEvent.Properties.Add("ParserId", parserId);
            trackingEvent.Properties.Add("AddinFileName", parserFileName);
            // Formats the result code as uppercase hex without a prefix: 255 becomes "FF", and -1
            // becomes "FFFFFFFF", because a negative int prints as its 32-bit two's-complement
            // form.
            var resconvertedToHexa = string.Format("{0:X}", res);
            trackingEvent.Properties.Add("ErrorCode", resconvertedToHexa);
            // Unlike RegisterAppStarted, an unrecognised action code returns early and the event
            // is never sent.
            switch (action)
            {
                case 2:
                    trackingEvent.Properties.Add("Action", "Scan Source");
                    break;
                case 3:
                    trackingEvent.Properties.Add("Action", "Generate Target");
                    break;
                case 4:
                    trackingEvent.Properties.Add("Action", "Align");
                    break;
                default:
                    return;
            }
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterExportEvent(string exportFormat, string exportTarget, int numberOfExportedFiles, string languagePairs)
        {
            var trackingEvent = new TrackingEvent("Export Event");
            trackingEvent.Properties.Add("ExportFormat", exportFormat);
            trackingEvent.Properties.Add("ExportTarget", exportTarget);
            trackingEvent.Properties.Add("NumberOfExportedFiles", numberOfExportedFiles.ToString());
            trackingEvent.Properties.Add("TargetLanguages", languagePairs);
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterOpenProject(string projectType, int nsrc, int nvirt, int nlang, int size, string parsers)
        {
            var trackingEvent = new TrackingEvent("Open Project");
            trackingEvent.Properties.Add("ProjectType", projectType);
            // Counts go into Properties as strings rather than into Metrics, so they arrive as
            // text dimensions.
            trackingEvent.Properties.Add("NumberOfSourceFiles", nsrc.ToString());
            trackingEvent.Properties.Add("SourceFileParsers", parsers);
            trackingEvent.Properties.Add("NumberOfVirtualFolders", nvirt.ToString());
            trackingEvent.Properties.Add("NumberOfTargetLanguages", nlang.ToString());
            trackingEvent.Properties.Add("TotalProjectSizeKBytes", size.ToString());
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterCreateProject(int nsrc, int nlang, int size, string parsers)
        {
            var trackingEvent = new TrackingEvent("Create Project");
            trackingEvent.Properties.Add("NumberOfSourceFiles", nsrc.ToString());
            trackingEvent.Properties.Add("SourceFileParsers", parsers);
            trackingEvent.Properties.Add("NumberOfTargetLanguages", nlang.ToString());
            trackingEvent.Properties.Add("TotalProjectSizeKBytes", size.ToString());
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterProjectAddSources(int nsrcNew, string parsersNew, int nsrc, int nvirt, int nlang, int size, string parsers)
        {
            var trackingEvent = new TrackingEvent("Add Files to Project");
            trackingEvent.Properties.Add("NumberOfNewSourceFiles", nsrcNew.ToString());
            trackingEvent.Properties.Add("NewSourceFileParsers", parsersNew);
            trackingEvent.Properties.Add("TotalNumberOfSourceFiles", nsrc.ToString());
            trackingEvent.Properties.Add("AllSourceFileParsers", parsers);
            trackingEvent.Properties.Add("NumberOfVirtualFolders", nvirt.ToString());
            trackingEvent.Properties.Add("NumberOfTargetLanguages", nlang.ToString());
            trackingEvent.Properties.Add("TotalProjectSizeKBytes", size.ToString());
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterLoadAddin(string fileName, string ident, string error, int res)
        {
            var trackingEvent = new TrackingEvent("Addin Load");
            trackingEvent.Properties.Add("AddinFileName", fileName);
            trackingEvent.Properties.Add("AddinID", ident);
            trackingEvent.Properties.Add("ErrorMessage", error);
            // Here the code is sent in decimal, so 255 is sent as "255", whereas
            // RegisterParserAction sends it in hex.
            trackingEvent.Properties.Add("ErrorCode", System.Convert.ToString(res));
            this.telemetryService.TrackEvent(trackingEvent);
        }

        public void RegisterSynchronize(string addinID, int nsrc, int nlang, int size, int res)
        {
            var trackingEvent = new TrackingEvent("Synchronize");
            trackingEvent.Properties.Add("AddinID", addinID);
            trackingEvent.Properties.Add("NumberOfSourceFiles", nsrc.ToString());
            trackingEvent.Properties.Add("NumberOfTargetLanguages", nlang.ToString());
            trackingEvent.Properties.Add("TotalProjectSizeKBytes", size.ToString());
            trackingEvent.Properties.Add("ErrorCode", System.Convert.ToString(res));
            this.telemetryService.TrackEvent(trackingEvent);
        }

        private void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            this.telemetryService.TrackException(e.Exception);
        }

        /// <summary>
        /// Exceptions caught on Windows Forms UI threads are reported as handled exceptions,
        /// carrying TrackException's metric.
        /// </summary>
        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            this.telemetryService.TrackException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            // Flushing straight after tracking pushes the item out before the runtime may end the
            // process.
            this.telemetryService.TrackUnhandledException(e);
            this.telemetryService.FlushData();
        }

        /// <summary>
        /// Returns null until RegisterStartUpData has run.
        /// </summary>
        public TelemetryService GetTelemetryService()
        {
            return this.telemetryService;
        }

        //create telemetry client
        private TelemetryClient CreateTelemetryClient()
        {
            // The first attempt uses the default configuration, and any exception is swallowed so
            // that the file-based attempt can still run.
            try
            {
                return new TelemetryClient(TelemetryConfiguration.CreateDefault());
            }
            catch (Exception)
            {
            }

            try
            {
                // The second attempt reads ApplicationInsights.config from the application's
                // startup folder and builds the configuration from its text.
                var appInsightsConfig = System.IO.File.ReadAllText(Application.StartupPath + @"\ApplicationInsights.config");
                return new TelemetryClient(TelemetryConfiguration.CreateFromConfiguration(appInsightsConfig));
            }
            catch (Exception)
            {
            }

            // Reached only when both attempts threw; callers receive null and telemetry stays
            // silent.
            return null;
        }
    }
}
