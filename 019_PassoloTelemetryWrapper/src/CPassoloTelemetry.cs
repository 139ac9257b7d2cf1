/*
 * Wraps one TelemetryStartup so callers, including native code passing one-byte booleans and C
 * strings, can drive telemetry. Construct it, call StartRecording, then report exports, and
 * Dispose to stop recording.
 */
using Garletor.Passolo.Telemetry;
using System;
using System.Runtime.InteropServices;
namespace PassoloTelemetryWrapper
{
	public class CPassoloTelemetry : IDisposable
	{
		private TelemetryStartup serviceStartUp;

		public CPassoloTelemetry([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			TelemetryStartup startUp = new TelemetryStartup();
			this.serviceStartUp = startUp;
			// The flag is marshalled as a single byte and passed straight to telemetry
			// initialization.
			startUp.InitializeTelemetry(enabled);
		}		

		public void StartRecording(string version, string edition, string userUid, string licensing, int callingMethod)
		{			
			this.serviceStartUp.RegisterStartUpData(version, edition, userUid);
			this.serviceStartUp.RegisterAppStarted(licensing, callingMethod);
			return;
		}

		/// <summary>
		/// Each pointer must reference a null-terminated byte string, which is copied into a
		/// managed string.
		/// </summary>
		public unsafe void RegisterExportEvent(sbyte* exportFormat, sbyte* exportTarget, sbyte* languagePairs, int numberOfExportedFiles)
		{
			string languagePairsText;
			string targetText;
			string formatText = new string(exportFormat);
			targetText = new string(exportTarget);
			languagePairsText = new string(languagePairs);
			// The underlying call takes the file count before the language pairs.
			this.serviceStartUp.RegisterExportEvent(formatText, targetText, numberOfExportedFiles, languagePairsText);
			return;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Recording stops only on an explicit Dispose call.
			if (disposing) this.serviceStartUp.StopRecording();
		}

		// Dispose		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
