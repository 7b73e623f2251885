/*
 * Message window whose code-behind only loads its layout and closes itself when OK is clicked,
 * returning control to whoever opened it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for noSelectionClick.xaml
    /// </summary>
    public partial class noSelectionClick : Window
    {
        public noSelectionClick()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
