/*
 * Message window whose code-behind only loads its layout and closes itself when the OK button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for RegInternalError.xaml
    /// </summary>
    public partial class RegInternalError : Window
    {
        public RegInternalError()
        {
            InitializeComponent();
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
