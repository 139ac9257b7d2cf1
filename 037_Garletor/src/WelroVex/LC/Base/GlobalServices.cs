using System;
using System.IO;
using System.Windows.Forms;
using Garletor.Desktop.Platform.Services;

namespace WelroVex.LC.Base
{
    /// <summary>
    /// Services the cloud sign-in views share: the credential file in the add-in's data folder, one event
    /// aggregator, and messages to the user.
    /// </summary>
    internal static class GlobalServices
    {
        private static readonly IEventAggregator _eventAggregator = new EventAggregator();

        public static string GetCredentialsFilePath()
        {
            string folder = AddInComponent.StaticAddIn != null ? AddInComponent.StaticAddIn.GetDataFolder() : Path.GetTempPath();
            return Path.Combine(folder, "credentials.dat");
        }

        public static IEventAggregator GetEventAggregator()
        {
            return _eventAggregator;
        }

        public static void ShowInformation(string message)
        {
            MessageBox.Show(message, Strings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(Exception exception)
        {
            MessageBox.Show(exception.Message, Strings.AddInName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
