/*
 * Collects a snapshot of the machine and process environment as strings, for use as telemetry
 * session context. GatherData fills every privately set property in one pass and creates a fresh
 * session key each time. ApplicationVersion and License stay settable so the caller can supply
 * them beforehand. Hardware details come from WMI queries, the Visual Basic ComputerInfo class and
 * Windows Forms screen data, each either falling back or being formatted into a plain string.
 */
namespace Garletor.Passolo.Telemetry
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Management;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.Devices;

    public class TelemetrySessionData
    {
        /// <summary>
        /// Fallback text when the WMI query returns no processor row.
        /// </summary>
        private const string UnavailableItem = "Unavailable";
        /// <summary>
        /// Selector values passed to GetPhysicalMemory; any value other than Total yields available
        /// memory.
        /// </summary>
        private const string Total = "Total";
        private const string Available = "Available";
        private const string ProcessorSearcher = "SELECT * FROM Win32_Processor";
        private const string OperatingSystemSearcher = "SELECT Caption FROM Win32_OperatingSystem";

        private readonly TelemetrySettings _settings;
        private readonly IAssemblyLoader _assemblyLoader;

        public TelemetrySessionData(TelemetrySettings settings, IAssemblyLoader assemblyLoader)
        {
            this._settings = settings;
            this._assemblyLoader = assemblyLoader;
        }

        public string ClientUid { get; private set; }

        public string SessionKey { get; private set; }

        public string OperatingSystem { get; private set; }

        public string OperatingSystemLanguage { get; private set; }

        public string UserInterfaceLanguage { get; private set; }

        public string Application { get; private set; }

        public string ApplicationVersion { get; set; }

        public string ScreenResolution { get; private set; }

        public string ClrVersion { get; private set; }

        public string ProcessorType { get; private set; }

        public string TotalPhysicalMemory { get; private set; }

        public string AvailablePhysicalMemory { get; private set; }

        public string License { get; set; }

        public void GatherData(string clientUid)
        {
            this.ClientUid = clientUid;
            // A new GUID on each call, so every gathering starts a distinct session id.
            this.SessionKey = Guid.NewGuid().ToString();
            this.OperatingSystem = this.GetWindowsFriendlyName();
            this.Application = TelemetryResources.ApplicationName;
            this.OperatingSystemLanguage = CultureInfo.CurrentCulture.Name;
            this.UserInterfaceLanguage = CultureInfo.CurrentUICulture.Name;
            this.ScreenResolution = this.GetScreenResolutionData();
            this.ClrVersion = Environment.Version.ToString();
            this.ProcessorType = this.GetProcessorType();
            this.TotalPhysicalMemory = this.GetPhysicalMemory(Total);
            this.AvailablePhysicalMemory = this.GetPhysicalMemory(Available);
        }

        private string GetProcessorType()
        {
            // Takes the Name of the first Win32_Processor row only; any further rows are ignored.
            object processorModel = new ManagementObjectSearcher(ProcessorSearcher)
                .Get()
                .OfType<ManagementObject>()
                .Select(x => x.GetPropertyValue("Name"))
                .FirstOrDefault();

            return processorModel?.ToString() ?? UnavailableItem;
        }

        private string GetPhysicalMemory(string memory)
        {
            ComputerInfo ci = new ComputerInfo();
            var physicalMemory = memory == Total ? ci.TotalPhysicalMemory : ci.AvailablePhysicalMemory;
            // 1048576 is 1024*1024, so this converts bytes to whole megabytes with integer
            // division: 8589934592 bytes gives 8192, sent as "8192 MB".
            return (physicalMemory / 1048576) + " MB";
        }

        private string GetWindowsFriendlyName()
        {
            object osName = new ManagementObjectSearcher(OperatingSystemSearcher)
                .Get()
                .OfType<ManagementObject>()
                .Select(x => x.GetPropertyValue("Caption"))
                .FirstOrDefault();

            // Falls back to the Environment.OSVersion text when the WMI query yields no caption.
            return osName?.ToString() ?? System.Environment.OSVersion.ToString();
        }

        private string GetScreenResolutionData()
        {
            int screenCount = Screen.AllScreens.Length;
            // With zero or one screen only the primary screen is reported, for example
            // "1920x1080".
            if (screenCount <= 1)
            {
                return Screen.PrimaryScreen.Bounds.Width + "x" + Screen.PrimaryScreen.Bounds.Height;
            }

            var screenSb = new StringBuilder();
            var allScreens = Screen.AllScreens;
            // Several screens give one indexed line each, such as "[0] 1920x1080" then "[1]
            // 1280x1024", and every line, the last included, ends with a newline.
            for (int idx = 0; idx < allScreens.Length; idx++)
            {
                var screen = allScreens[idx];
                screenSb.AppendLine(string.Format("[{0}] {1}x{2}", idx, screen.Bounds.Width, screen.Bounds.Height));
            }

            return screenSb.ToString();
        }
    }
}
