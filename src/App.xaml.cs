/*
 * Finds devices for the user to pick, then opens the chosen one's login page in the main window.
 * At startup, three background loops run while a modal IpSelectionDialog is shown. One listens for
 * multicast UDP announcements. One checks a fixed USB-link address and, if that fails, a matching
 * network adapter. One pings the announced devices and drops the ones that stop answering. All
 * three change the two dictionaries on the dispatcher thread and pass them to the dialog through
 * UpdateList or UpdateList2. When the dialog closes with an address, the token is cancelled and
 * ipSearch is cleared. Otherwise the application shuts down.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DeviceAPP
{
    public class ApiModeCollector
    {
        public string api_mode { get; set; }
    }

    public partial class App : Application
    {
        /// <summary>
        /// The dialog that lists found devices; the background loops change it only inside
        /// Dispatcher.Invoke calls.
        /// </summary>
        private IpSelectionDialog ipSelectionDialog;
        /// <summary>
        /// Captured at startup so the static RestartApplication can run the shutdown on the UI
        /// thread from any thread.
        /// </summary>
        private static System.Windows.Threading.Dispatcher mainDispatcher;
        /// <summary>
        /// Devices reached over the USB link, keyed by a display label and mapped to the URL to
        /// open; shown through UpdateList2.
        /// </summary>
        public Dictionary<string, String> localDetectedDevices = new Dictionary<string, String>();
        /// <summary>
        /// Devices heard by multicast, keyed by device_name and mapped to [address, type]. For text
        /// that fails to parse, the raw message is both key and address. The ping loop pings
        /// element 0.
        /// </summary>
        public Dictionary<string, List<string>> ldetectedNetworkDevices = new Dictionary<string, List<string>>();
        /// <summary>
        /// Cancelled once a device is chosen; each loop checks it only at the top of its outer
        /// loop.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Filled by FindAdapter on each RefreshList call; its earlier contents are cleared each
        /// time.
        /// </summary>
        List<ICUIFAdapter> icuAdapters = new List<ICUIFAdapter>();

        /// <summary>
        /// Keeps the inner loops of the multicast listener and the USB check running; cleared once
        /// a device is chosen.
        /// </summary>
        private static bool ipSearch = true;
        /// <summary>
        /// Makes every RestartApplication call after the first do nothing.
        /// </summary>
        private static bool isRestarting = false;
        private static bool debugPresent = false;
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            mainDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Under the default mode, closing the selection dialog, the only window, would end the
            // application before the main window exists.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Start the IP detection and device pinging tasks concurrently
            Task.Run(() => StartIpDetection(cancellationTokenSource.Token));
            Task.Run(() => startLocalIPDetection(cancellationTokenSource.Token));
            Task.Run(() => PingDevicesPeriodically(cancellationTokenSource.Token));


            // The dialog starts with empty lists, which the background loops then fill.
            ipSelectionDialog = new IpSelectionDialog(new Dictionary<string, List<string>>(), new Dictionary<string, String>());
            // ShowDialog runs a nested message loop, so the loops' Dispatcher.Invoke calls are
            // served while it blocks here.
            ipSelectionDialog.ShowDialog();

            // A null or empty selection means the dialog closed without a choice, and the
            // application ends.
            if (!String.IsNullOrEmpty(ipSelectionDialog.SelectedIpAddress))
            {
                cancellationTokenSource.Cancel();
                ipSearch = false;
                var mainWindow = new MainWindow(ipSelectionDialog.SelectedIpAddress);

                mainWindow.WebBrowser1.Address = ipSelectionDialog.SelectedIpAddress +"/login";
                mainWindow.Show();
            }
            else
            {
                // Needed explicitly because ShutdownMode is OnExplicitShutdown.
                Shutdown();
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            // Shuts CefSharp down as the WPF application exits.
            Cef.Shutdown();
            base.OnExit(e);
        }
        /// <summary>
        /// Starts a new copy of the current executable, shuts the WPF application down, then ends
        /// this process.
        /// </summary>
        public static void RestartApplication()
        {
            if (!isRestarting)
            {
                isRestarting = true;
                System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                // Invoke blocks until the dispatcher has run Shutdown, so this method can be
                // called from a non-UI thread.
                mainDispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown();
                });
                // Ends the process even while background loops are still running.
                Environment.Exit(0);
            }
        }


        private async Task StartIpDetection(CancellationToken cancellationToken)
        {

            while (!cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    IPAddress multicastGroup = IPAddress.Parse("224.1.1.1");
                    IPEndPoint ipep = new IPEndPoint(IPAddress.Any, 5007);
                    // Binding to IPAddress.Any accepts datagrams for port 5007 arriving on any
                    // local interface.
                    s.Bind(ipep);
                    // IPAddress.Any as the interface lets the system choose which interface joins
                    // the group.
                    s.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicastGroup, IPAddress.Any));
                    byte[] receiveBuffer = new byte[1024];

                    while (ipSearch)
                    {
                        // Waits until a datagram arrives; the ipSearch check runs only between
                        // datagrams.
                        var result = await s.ReceiveFromAsync(receiveBuffer, SocketFlags.None, ipep);
                        // Decodes only the bytes received this time, not the rest of the reused
                        // buffer.
                        string message = Encoding.ASCII.GetString(receiveBuffer, 0, result.ReceivedBytes);
                        try
                        {
                            // A valid announcement is stored under device_name as [ip, type]; a
                            // repeated announcement leaves the list, and its selection, as they are.
                            deviceInformationIP responseObject = JsonSerializer.Deserialize<deviceInformationIP>(message);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (!ldetectedNetworkDevices.ContainsKey(responseObject.device_name))
                                {
                                    ldetectedNetworkDevices[responseObject.device_name] = new List<string>
                                    {
                                    responseObject.ip_address,
                                    responseObject.device_type
                                    };
                                    ipSelectionDialog.UpdateList(ldetectedNetworkDevices);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        if (!ldetectedNetworkDevices.ContainsKey(message))
                                        {
                                            ldetectedNetworkDevices[message] = new List<string>
                                            {
                                            message,
                                            ""
                                            };
                                            ipSelectionDialog.UpdateList(ldetectedNetworkDevices);
                                        }
                                    }
                                    catch (Exception xe)
                                    {
                                    }
                                });
                            }
                            catch (Exception rex)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In each round it waits 10 s, pings every network device, removes those that fail, then
        /// waits 5 s. Rounds are therefore about 15 s apart, plus the time the pings take.
        /// </summary>
        private async Task PingDevicesPeriodically(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // This delay takes no token, so a cancellation is seen only after it ends.
                await Task.Delay(TimeSpan.FromSeconds(10));
                // Throws OperationCanceledException, which ends the task once a device is chosen.
                cancellationToken.ThrowIfCancellationRequested();

                if (ldetectedNetworkDevices != null)
                {

                    // The loop iterates over a snapshot, taken on the dispatcher, because entries
                    // are added and removed there while it is still running.
                    foreach (var deviceEntry in Application.Current.Dispatcher.Invoke(() => ldetectedNetworkDevices.ToList()))
                    {
                        // Element 0 is the announced address, or the raw message for entries
                        // stored after a parse failure.
                        var ip = deviceEntry.Value[0];

                        // An entry removed here returns only when the device announces itself
                        // again.
                        if (!(await LocalAPIServices.PingHost(ip)))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ldetectedNetworkDevices.Remove(deviceEntry.Key);
                                ipSelectionDialog.UpdateList(ldetectedNetworkDevices);
                            });

                        }
                    }

                    // This delay is tied to the token and throws as soon as a device is chosen.
                    await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken);
                }
            }
        }




        /// <summary>
        /// Repeatedly probes the fixed USB address. When that fails, it tries RefreshList. Either
        /// success adds the "Device Connected via USB" entry, and failure of both removes it.
        /// </summary>
        private async void startLocalIPDetection(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                while (ipSearch)
                {
                    // Probes the same address that the USB entry's URL points to.
                    var localIP = await LocalAPIServices.PingHost("192.168.137.8");
                    try
                    {
                        // The setup script runs here on the pool thread, so the dialog stays live
                        // while it runs.
                        var find = !localIP && RefreshList(icuAdapters);
                        // Traced: ping succeeds, entry added; ping fails and RefreshList returns
                        // true, entry added; both fail, entry removed. The ContainsKey checks make
                        // UpdateList2 run only when the entry actually changes.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (localIP)
                            {
                                if (!localDetectedDevices.ContainsKey("Device Connected via USB"))
                                {
                                    localDetectedDevices.Add("Device Connected via USB", "http://192.168.137.8:3000");
                                    ipSelectionDialog.UpdateList2(localDetectedDevices);
                                }
                            }
                            if (!localIP)
                            {
                                if (find == true)
                                {
                                    if (!localDetectedDevices.ContainsKey("Device Connected via USB"))
                                    {
                                        localDetectedDevices.Add("Device Connected via USB", "http://192.168.137.8:3000");
                                        ipSelectionDialog.UpdateList2(localDetectedDevices);
                                    }
                                }
                                else
                                {
                                    if (localDetectedDevices.ContainsKey("Device Connected via USB"))
                                    {
                                        localDetectedDevices.Remove("Device Connected via USB");
                                        ipSelectionDialog.UpdateList2(localDetectedDevices);
                                    }
                                }
                            }
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list with one ICUIFAdapter per IPv4 address of each Wi-Fi or Ethernet
        /// interface whose description contains name. The match is ordinal and case-sensitive.
        /// </summary>
        private void FindAdapter(string name, IList<ICUIFAdapter> icuAdapters)
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // Cleared first so adapters from an earlier round don't remain.
            icuAdapters.Clear();

            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    if (networkInterface.Description.Contains(name))
                    {
                        // An interface with two IPv4 addresses yields two entries.
                        foreach (UnicastIPAddressInformation unicastIpAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (unicastIpAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ICUIFAdapter ifAdapter = new ICUIFAdapter
                                {
                                    Description = networkInterface.Description,
                                    Name = networkInterface.Name,
                                    IPAddress = unicastIpAddressInformation.Address.ToString()
                                };
                                icuAdapters.Add(ifAdapter);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds adapters described with NDIS. If the first has no address containing 192.168.137,
        /// it runs icu-set.bat from the application folder with that adapter's name, returning true
        /// only when the script exits with 0.
        /// </summary>
        private bool RefreshList(List<ICUIFAdapter> icuAdapters)
        {
            this.FindAdapter("NDIS", icuAdapters);

            if (icuAdapters.Count != 0)
            {
                // Every branch of the loop body returns, so only the first adapter found is ever
                // examined.
                foreach (ICUIFAdapter iCUIFAdapter in icuAdapters)
                {
                    if (!iCUIFAdapter.IPAddress.Contains("192.168.137"))
                    {
                        try
                        {
                            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                            string adapterName = icuAdapters[0].Name;
                            // A quote or percent sign would change how cmd.exe parses the command
                            // line, so such names are refused.
                            if (adapterName.IndexOfAny(new[] { '"', '%' }) >= 0)
                            {
                                return false;
                            }

                            // cmd /c strips the outer quotes, leaving the quoted script path
                            // followed by the quoted adapter name, e.g. "Ethernet 2".
                            if (ExecuteCommand("\"\"" + baseDirectory + "\\icu-set.bat\" \"" + adapterName + "\"\""))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure to start or run the script counts as not configured.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            return false;

        }

        /// <summary>
        /// Runs the command through cmd.exe /c with no window, blocks until it ends, and reports
        /// whether the exit code was 0.
        /// </summary>
        private bool ExecuteCommand(string command)
        {

            int ExitCode;
            ProcessStartInfo ProcessInfo;
            Process Process;



            ProcessInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            ProcessInfo.CreateNoWindow = true;
            ProcessInfo.UseShellExecute = false;

            Process = Process.Start(ProcessInfo);
            Process.WaitForExit();

            ExitCode = Process.ExitCode;

            Process.Close();

            if (ExitCode == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
