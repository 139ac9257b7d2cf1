/*
 * Hosts a licensing dialog control: RunLicenseDialog sets it as the window content, then blocks in
 * ShowDialog until the window closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garletor.Passolo.Licensing
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
        }

        internal void RunLicenseDialog(UserControl dialog)
        {
            this.Content = dialog;
            ShowDialog();
        }
    }

}
