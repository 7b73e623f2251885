/*
 * Shows an access-denied window whose only button shuts down the whole application rather than
 * just closing this window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for UnauthorisedAccess.xaml
    /// </summary>
    public partial class UnauthorisedAccess : Window
    {
        public UnauthorisedAccess()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
