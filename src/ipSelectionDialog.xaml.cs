/*
 * Code-behind for a window where the user picks a device address from two lists, LAN devices and
 * local devices, or types one by hand. Both lists are filled at construction and replaced later
 * through UpdateList and UpdateList2; while a list is empty its status line cycles a
 * "Searching..." text from a one-second timer, and once it has entries the timer stops and a found
 * message is shown. The status strings raise PropertyChanged for bindings, with the window itself
 * as DataContext. Selection is kept to one list at a time, and the chosen address is left in
 * SelectedIpAddress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using DeviceAPP;
using System.Windows.Media.Imaging;

namespace DeviceAPP
{
    public partial class IpSelectionDialog : Window, INotifyPropertyChanged
    {
        private DispatcherTimer localDotAnimationTimer;
        private DispatcherTimer lanDotAnimationTimer;
        private string statusText;
        private string statusText2;
        /// <summary>
        /// Shared by both tick handlers; starting either animation resets it for both.
        /// </summary>
        private int dotCount;
        private static bool debugPresent = false;

        public string SelectedIpAddress { get; private set; }
        /// <summary>
        /// Each key maps to a list whose element 0 is the address used on selection and whose
        /// element 1, when present and non-empty, names the image chosen by ListToImageConverter.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, List<string>>> DetectedIpAddresses { get; private set; }
        /// <summary>
        /// Values become SelectedIpAddress as they stand, with no scheme or port added.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> LocalDetectedIpAddresses { get; private set; }

        private void AnimateLocalDots()
        {
            // A fresh timer is made on every call; the old one is stopped first, so only one ticks.
            dotCount = 0;
            localDotAnimationTimer?.Stop();
            localDotAnimationTimer = new DispatcherTimer();
            localDotAnimationTimer.Interval = TimeSpan.FromSeconds(1);
            localDotAnimationTimer.Tick += LocalDotAnimationTimer_Tick;
            localDotAnimationTimer.Start();
        }

        /// <summary>
        /// Stops any earlier LAN timer before replacing it, so only the newest one updates
        /// StatusText.
        /// </summary>
        private void AnimateLanDots()
        {
            dotCount = 0;
            lanDotAnimationTimer?.Stop();
            lanDotAnimationTimer = new DispatcherTimer();
            lanDotAnimationTimer.Interval = TimeSpan.FromSeconds(1);
            lanDotAnimationTimer.Tick += LanDotAnimationTimer_Tick;
            lanDotAnimationTimer.Start();
        }

        private void StopLocalAnimation()
        {
            localDotAnimationTimer?.Stop();
            StatusText2 = "Local device found";
        }
        private void StopLanAnimation()
        {
            lanDotAnimationTimer?.Stop();
            // Counts dictionary entries, not the addresses inside their lists.
            StatusText = "LAN devices found: " + DetectedIpAddresses.Count;
        }

        /// <summary>
        /// Cycles one to three dots: dotCount 0 gives ".", 1 gives "..", 2 gives "...", and at 3 it
        /// resets to 0, giving "." again.
        /// </summary>
        private void LocalDotAnimationTimer_Tick(object sender, EventArgs e)
        {
            if (dotCount >= 3)
            {
                dotCount = 0;
            }
            string dots = new string('.', dotCount + 1);
            StatusText2 = "Searching for local device" + dots;
            dotCount++;
        }
        private void LanDotAnimationTimer_Tick(object sender, EventArgs e)
        {
            if (dotCount >= 3)
            {
                dotCount = 0;
            }
            string dots = new string('.', dotCount + 1);
            StatusText = "Searching for devices on LAN" + dots;
            dotCount++;
        }
        public string StatusText
        {
            get { return statusText; }
            set
            {
                // Equal assignments raise no PropertyChanged, so bindings are only refreshed on
                // real changes.
                if (statusText != value)
                {
                    statusText = value;
                    OnPropertyChanged(nameof(StatusText));
                }
            }
        }

        public string StatusText2
        {
            get { return statusText2; }
            set
            {
                if (statusText2 != value)
                {
                    statusText2 = value;
                    OnPropertyChanged(nameof(StatusText2));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The dictionaries are copied into observable collections, so later changes must go
        /// through UpdateList and UpdateList2. Both animations start even when entries already
        /// exist and run until an update call stops them. DataContext is set last so the status
        /// bindings resolve to this window.
        /// </summary>
        public IpSelectionDialog(Dictionary<string, List<string>> detectedIpAddresses, Dictionary<string,string> localDetectedIpAddresses)
        {
            InitializeComponent();
            DetectedIpAddresses = new ObservableCollection<KeyValuePair<string, List<string>>>(detectedIpAddresses);
            LocalDetectedIpAddresses = new ObservableCollection<KeyValuePair<string, string>>(localDetectedIpAddresses);
            AnimateLocalDots();
            AnimateLanDots();
            ipListBox.ItemsSource = DetectedIpAddresses;
            ipListBox2.ItemsSource = LocalDetectedIpAddresses;
            DataContext = this;
        }

        /// <summary>
        /// Exactly one list must hold a selection. Both selected opens a doubleSelection window and
        /// none opens noSelectionClick; both are shown non-modally and leave this dialog open.
        /// Setting DialogResult ends the modal dialog.
        /// </summary>
        private void OnSelectButtonClicked(object sender, RoutedEventArgs e)
        {
            if(ipListBox.SelectedItem != null && ipListBox2.SelectedItem == null)
            {
                if (ipListBox.SelectedItem is KeyValuePair<string, List<string>> selectedPair)
                {
                    string selectedIpAddress = selectedPair.Value[0];
                    SelectedIpAddress = "http://" + selectedIpAddress + ":3000";
                    DialogResult = true;
                }
            }
            else if(ipListBox2.SelectedItem != null && ipListBox.SelectedItem == null)
            {
                if (ipListBox2.SelectedItem is KeyValuePair<string, string> selectedPairs)
                {
                    SelectedIpAddress = selectedPairs.Value;
                    DialogResult = true;
                }
            }
            else
            {
                if(ipListBox.SelectedItem != null && ipListBox2.SelectedItem != null)
                {
                    doubleSelection ds = new doubleSelection();
                    ds.Show();
                }
                else
                {
                    noSelectionClick rv = new noSelectionClick();
                    rv.Show();
                }

            }
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// No awaits inside, so it completes synchronously. An empty dictionary restarts the
        /// searching animation and resets dotCount; otherwise the animation stops and the count is
        /// shown.
        /// </summary>
        public async Task UpdateList(Dictionary<string, List<string>> LANDictionary)
        {
            DetectedIpAddresses.Clear();
            foreach (var ip in LANDictionary)
            {
                DetectedIpAddresses.Add(ip);
            }
            if (DetectedIpAddresses.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(() => AnimateLanDots());
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => StopLanAnimation());
            }
        }
        public async Task UpdateList2(Dictionary<string, string> ipAddresses)
        {
            LocalDetectedIpAddresses.Clear();
            foreach (var ip in ipAddresses)
            {
                LocalDetectedIpAddresses.Add(ip);
            }
            if (LocalDetectedIpAddresses.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(() => AnimateLocalDots());
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => StopLocalAnimation());
            }
        }

        /// <summary>
        /// ContainerFromElement finds the ListBoxItem under the click; a click on an already
        /// selected item clears the selection and is marked handled, so it toggles off. Clicks
        /// outside any item give null and pass through.
        /// </summary>
        private void OnListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            var item = ItemsControl.ContainerFromElement(listBox, e.OriginalSource as DependencyObject) as ListBoxItem;

            if (item != null && item.IsSelected)
            {
                listBox.SelectedItem = null;
                e.Handled = true;
            }
        }

        /// <summary>
        /// On a true result the typed address replaces any selection and the window closes with
        /// Close; no DialogResult is set here.
        /// </summary>
        private void OnManualInputClicked(object sender, RoutedEventArgs e)
        {
            manualIPInput manip = new manualIPInput();
            var result = manip.ShowDialog();
            if (result == true)
            {
                SelectedIpAddress = manip.getManualIP();
                Close();
            }
        }

        /// <summary>
        /// Pressing the left button on the window's surface drags the whole window.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Check if the left mouse button is pressed
            if (e.ChangedButton == MouseButton.Left)
            {
                // Initiate window dragging
                DragMove();
            }
        }

        /// <summary>
        /// Applies the Select button's LAN rule on double-click, but does nothing when no list or
        /// both lists hold a selection.
        /// </summary>
        private void ipListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ipListBox.SelectedItem != null && ipListBox2.SelectedItem == null)
            {
                if (ipListBox.SelectedItem is KeyValuePair<string, List<string>> selectedPair)
                {
                    string selectedIpAddress = selectedPair.Value[0];
                    SelectedIpAddress = "http://" + selectedIpAddress + ":3000";
                    DialogResult = true;
                }
            }
        }

        private void ipListBox2_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ipListBox2.SelectedItem != null && ipListBox.SelectedItem == null)
            {
                if (ipListBox2.SelectedItem is KeyValuePair<string, string> selectedPairs)
                {
                    SelectedIpAddress = selectedPairs.Value;
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// With ipListBox_SelectionChanged, keeps at most one list selected; clearing the other
        /// list raises its SelectionChanged with a null SelectedItem, which does nothing, so the
        /// handlers don't loop.
        /// </summary>
        private void ipListBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ipListBox2.SelectedItem != null)
            {
                ipListBox.SelectedIndex = -1; // Deselect the item from the first list box
            }
        }

        private void ipListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ipListBox.SelectedItem != null)
            {
                ipListBox2.SelectedIndex = -1; // Deselect the item from the second list box
            }
        }
    }

    public class ListToImageConverter : IValueConverter
    {

        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is List<string> listValue && listValue.Count > 1)
            {
                if(listValue[1]!= "")
                {
                    string extractedString = listValue[1];

                    string imagePath = @"icuDeviceImages/" + extractedString + ".png";

                    return new BitmapImage(new Uri(imagePath, UriKind.Relative));
                }
                else
                {
                    return null;
                }
            }

            return null;
        }
        /// <summary>
        /// Only one-way bindings are supported; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
