/*
 * Error window with an OK button that only closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for InternalError.xaml
    /// </summary>
    public partial class InternalError : Window
    {
        public InternalError()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
