/*
 * Splash window that fills its progress bar over roughly ten seconds and then closes itself. A
 * BackgroundWorker reports 0 to 100 with a 100 ms sleep between steps. The ProgressChanged
 * handler, which runs on the UI thread, sets the bar and closes the window when the value 100
 * arrives.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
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
                System.Threading.Thread.Sleep(100);
            }
        }


        async void worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;

            // Unlike ResetComplete, reaching 100 here only closes the window; no restart follows.
            if (progressBar.Value == 100)
            {
                this.Close();
                
            }
        }
    }
}
