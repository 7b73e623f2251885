/*
 * Progress window built like ResetComplete. A BackgroundWorker reports 0 to 100 from a background
 * thread with 150 ms between steps, about fifteen seconds in all, and the ProgressChanged handler
 * on the UI thread moves SubscriptionProgressBar. When the value reaches 100, the window closes
 * and App.RestartApplication is called.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for SubscriptionComplete.xaml
    /// </summary>
    public partial class SubscriptionComplete : Window
    {
        public SubscriptionComplete()
        {
            InitializeComponent();
            var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            for (int i = 0; i <= 100; i++)
            {
                (sender as System.ComponentModel.BackgroundWorker).ReportProgress(i);
                System.Threading.Thread.Sleep(150);
            }
        }


        async void worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            SubscriptionProgressBar.Value = e.ProgressPercentage;

            // Only the final report equals 100, so the restart is requested once.
            if (SubscriptionProgressBar.Value == 100)
            {
                this.Close();
                App.RestartApplication();

            }
        }
    }
}
