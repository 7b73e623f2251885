/*
 * Asks to confirm a device reset: Cancel only closes the window, while OK asks the local device
 * service at MainWindow.baseURL to reset with a fixed subscription ID and then shows an error or
 * completion dialog.
 */
using System;
using System.Windows;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for YesOrNo.xaml
    /// </summary>
    public partial class YesOrNo : Window
    {
        public YesOrNo()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {            
            var setsuccess = await LocalAPIServices.ResetDevice(MainWindow.baseURL, new IMSSubscriptionData { subscription_id = "1" });

            // On failure this window stays open behind the error dialog, so the user can try again
            // or cancel.
            if (!setsuccess)
            {
                InternalError Error = new InternalError();
                Error.ShowDialog();
            }
            else
            {
                
                ResetComplete Next = new ResetComplete();
                this.Close();
                Next.ShowDialog();  
                  
            }   
        }
    }
}
