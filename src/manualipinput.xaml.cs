using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for manualIPInput.xaml
    /// </summary>
    public partial class manualIPInput : Window
    {
        private string manualIP;
        private static bool debugPresent = Debugger.IsAttached;

        public manualIPInput()
        {
            InitializeComponent();
        }

        public string getManualIP()
        {
            return manualIP;
        }

        private static bool IsIPAddress(string input)
        {
            Regex regex = new Regex(@"^(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
            return regex.IsMatch(input);
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // Condition checking if a valid IP address is entered
            if (IPAddressBox.Text.Length > 0 && IsIPAddress(IPAddressBox.Text))
            {
                try
                {
                    var check = await LocalAPIServices.PingHost(IPAddressBox.Text);
                    if (check)
                    {
                        manualIP = "http://" + IPAddressBox.Text + ":3000";
                        DialogResult = true;
                    }
                    else
                    {
                        var deviceNotFound = new noDeviceManual();
                        deviceNotFound.ShowDialog();
                    }

                }
                catch (Exception)
                {
                    // An exception from PingHost is handled like invalid input.
                    var invalidinput = new enterIPAddressWarning();
                    invalidinput.ShowDialog();
                }
            }
            else
            {
                var invalidinput = new enterIPAddressWarning();
                invalidinput.ShowDialog();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Pressing the left button anywhere on the window lets the user drag it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
