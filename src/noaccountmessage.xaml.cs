/*
 * Message window that MainWindow's Reset handler opens when the subscription is not valid;
 * clicking OK closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for NoAccountMessage.xaml
    /// </summary>
    public partial class NoAccountMessage : Window
    {
        public NoAccountMessage()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
