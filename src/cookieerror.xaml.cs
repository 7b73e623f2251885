/*
 * Error window whose button ends the whole application through Application.Current.Shutdown rather
 * than only closing itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    public partial class CookieError : Window
    {
        public CookieError()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
