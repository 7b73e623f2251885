/*
 * Warning window with an OK button that only closes the window.
 */
using System.Windows;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for enterIPAddressWarning.xaml
    /// </summary>
    public partial class enterIPAddressWarning : Window
    {
        public enterIPAddressWarning()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
