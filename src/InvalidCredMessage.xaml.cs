/*
 * Message window whose button only closes the window.
 */
using System.Windows;

namespace DeviceAPP
{
    public partial class InvalidCredMessage : Window
    {
        public InvalidCredMessage()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
