/*
 * Shows a progress window whose bar fills from 0 to 100 over about five seconds, then closes
 * itself. A BackgroundWorker reports each step and sleeps 50 ms between steps. The progress
 * handler, running on the UI thread, sets the bar and closes the window at 100.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for Initalising.xaml
    /// </summary>
    public partial class Initalising : Window
    {
        public Initalising()
        {
            InitializeComponent();
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            // Starts in the constructor, so progress begins as soon as the window is created.
            worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // i runs from 0 to 100 inclusive: 101 reports 50 ms apart, about 5.05 s in total.
            for (int i = 0; i <= 100; i++)
            {
                (sender as BackgroundWorker).ReportProgress(i);
                System.Threading.Thread.Sleep(50);
            }
        }

        private async void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This is called on the UI thread
            this.SubscriptionProgressBar.Value = e.ProgressPercentage;
            if (this.SubscriptionProgressBar.Value == 100)
            {
                this.Close();
            }
        }
    }
}
