/*
 * Progress window that fills its bar over about fifteen seconds, then closes and restarts the
 * application. A BackgroundWorker counts from 0 to 100 off the UI thread, sleeping 150 ms per
 * step, which is 101 steps of about 15.15 seconds in all. Each ReportProgress reaches
 * worker_ProgressChanged on the UI thread, where the bar is set.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for ResetComplete.xaml
    /// </summary>
    public partial class ResetComplete : Window
    {
        public ResetComplete()
        {
            InitializeComponent();
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i <= 100; i++)
            {
                (sender as BackgroundWorker).ReportProgress(i);
                Thread.Sleep(150);
            }
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Update progress bar value based on the window's Dispatcher
            ResetProgressBar.Value = e.ProgressPercentage;

            // The value 100 is the last report, so the close and restart happen once.
            if (ResetProgressBar.Value == 100)
            {
                this.Close();
                App.RestartApplication();
            }
        }
    }

}
