/*
 * Message window that manualIPInput opens when the entered address fails the PingHost check; OK
 * closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for noDeviceManual.xaml
    /// </summary>
    public partial class noDeviceManual : Window
    {
        public noDeviceManual()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
