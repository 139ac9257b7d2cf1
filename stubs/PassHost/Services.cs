// Stand-in for the host application: its calls to the licensing bridge (031) and the telemetry wrapper (019),
// made where the host makes them (licence at start-up and exit, telemetry recording from start-up to exit).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Garletor.Passolo.Licensing;
using PassoloTelemetryWrapper;

namespace PassHost
{
    public static class Services
    {
        static unsafe void Put(char* field, string text)
        {
            for (int i = 0; i < text.Length; i++) field[i] = text[i];
            field[text.Length] = '\0';
        }

        /// <summary>Connects the licensing bridge once per process, as the host does at start-up.</summary>
        internal static unsafe QuarovioLicenseService License
        {
            get
            {
                if (QuarovioLicenseService.ConnectedLicense == null)
                {
                    PSLLICENSE_CONNECT_DATA data = new PSLLICENSE_CONNECT_DATA();
                    data.ConnectType = PSLLICENSE_CONNECT_TYPE.PSLLICENSE_CONNECT_ACTIVATE_LICENSE;
                    Put(data.ApplicationName, "PassHost");
                    Put(data.ProductList, @"Software\PassHost\License");
                    Put(data.HelpFile, "PassHost.chm");
                    QuarovioLicenseService license = new QuarovioLicenseService();
                    QuarovioLicenseService.ConnectedLicense = license;
                    license.Start(&data);
                }
                return QuarovioLicenseService.ConnectedLicense;
            }
        }

        /// <summary>The licensed edition's name, or empty.</summary>
        public static string Edition()
        {
            if (!License.IsLicensed())
                return string.Empty;
            return Enum.GetValues(typeof(ELicenseEdition)).Cast<ELicenseEdition>()
                .Where(e => License.IsEdition((int)e)).Select(e => e.ToString()).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>The `license` command: each bridge query the host makes, and the answer.</summary>
        public static unsafe void PrintLicense(TextWriter o)
        {
            QuarovioLicenseService license = License;
            o.WriteLine("licensed\t{0}", license.IsLicensed());
            foreach (int module in new[] { Module1.PSLLICENSE_MODULE_DELPHI, Module1.PSLLICENSE_MODULE_DOTNET, Module1.PSLLICENSE_MODULE_JAVA,
                Module1.PSLLICENSE_MODULE_DATABASE, Module1.PSLLICENSE_MODULE_GROUPSHARE, Module1.PSLLICENSE_MODULE_CLOUD })
                o.WriteLine("module 0x{0:X2}\t{1}", module, license.IsModuleActive(module));
            foreach (ELicenseEdition edition in Enum.GetValues(typeof(ELicenseEdition)))
                o.WriteLine("edition {0}\t{1}", edition, license.IsEdition((int)edition));
            o.WriteLine("essential\t{0}", license.IsEssential());
            o.WriteLine("status\t{0}", license.GetStatus());
            o.WriteLine("mode\t{0}", license.GetMode());
            o.WriteLine("expires\t{0:yyyy-MM-dd}", license.GetExpirationDate());
            PSLLICENSE_INFO info = new PSLLICENSE_INFO();
            o.WriteLine("command-line licence\t{0}", license.CheckCmdLicense(&info) ? new string((char*)&info) : "(none)");
            o.WriteLine("returned\t{0}", license.ReturnLicense(true));
        }

        /// <summary>Starts telemetry recording when the EnableTelemetrics setting is on; null otherwise.</summary>
        public static CPassoloTelemetry StartTelemetry()
        {
            if (ConfigurationManager.AppSettings["EnableTelemetrics"] != "true")
                return null;
            CPassoloTelemetry telemetry = new CPassoloTelemetry(true);
            telemetry.StartRecording(typeof(Services).Assembly.GetName().Version.ToString(), Edition(),
                ConfigurationManager.AppSettings["ClientUID"] ?? Environment.UserName, string.Empty, 2);
            return telemetry;
        }
    }
}
