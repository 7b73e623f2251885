/*
 * Notice window with an OK button that only closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for doubleSelection.xaml
    /// </summary>
    public partial class doubleSelection : Window
    {
        public doubleSelection()
        {
            InitializeComponent();
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
