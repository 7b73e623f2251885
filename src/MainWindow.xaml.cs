/*
 * Hosts the device's web interface in an embedded Chromium browser and overlays native buttons
 * whose visibility follows the page and the device's subscription state. The constructor
 * initialises CefSharp, stores the static baseURL and wires the browser events. Once a non-login
 * page finishes loading without a valid cookie, the cookie visitor is filled and a five-second
 * timer starts polling the device API through ButtonVisi, which toggles Register and ResetButton.
 * The click handlers reuse the same cookie and baseURL to open the matching dialog, and closing
 * the window clears cookies, stops the timer and shuts the application down.
 */
using CefSharp;
using CefSharp.Wpf;
using DeviceAPP;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using File = System.IO.File;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "Variables Declared" 
        /// <summary>
        /// Created by ButtonTimer on every qualifying page load; the one before is stopped first, so
        /// only the last instance runs and buttonTimerStop stops it.
        /// </summary>
        private System.Timers.Timer buttonTimer;
        private static bool debugPresent = Debugger.IsAttached;

        /// <summary>
        /// Static and set in the constructor; every API call in this window passes it together with
        /// the cookie stored for it.
        /// </summary>
        public static string baseURL { get; set; }

        /// <summary>
        /// Shared state: the load handler fills it from the global cookie store, while ButtonVisi
        /// and the click handlers read the cookie for baseURL from it.
        /// </summary>
        private CookieVisitor _cookieVisitor = new CookieVisitor();

        #endregion

        #region "Others"
        /// <summary>
        /// Clearing the model before the menu is built leaves it with no items, so right-clicking
        /// the page shows no context menu.
        /// </summary>
        private class CustomMenuHandler : IContextMenuHandler
        {
            public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                model.Clear();
            }

            public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                return false; // Optionally handle context menu actions here
            }

            public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
                // Handle context menu dismissal if needed
            }

            public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false; // Return false to accept the default menu
            }
        }

        // Constructor
        public MainWindow(string baseurl)
        {
            // Must come before InitializeComponent, because the XAML creates WebBrowser1 and
            // CefSharp needs Cef.Initialize to have run before any browser is created.
            initSettings();
            InitializeComponent();
            baseURL = baseurl;
            Refresh.Visibility = Visibility.Hidden;
            // The Collapsed value is the one that stays, so each of these buttons starts invisible
            // and takes no layout space until a handler shows it.
            Refresh.Visibility = Visibility.Collapsed;
            Register.Visibility = Visibility.Hidden;
            Register.Visibility = Visibility.Collapsed;
            ResetButton.Visibility = Visibility.Hidden;
            ResetButton.Visibility = Visibility.Collapsed;
            Back.Visibility = Visibility.Hidden;
            Back.Visibility = Visibility.Collapsed;
            WebBrowser1.FrameLoadEnd += WebBrowser1OnFrameLoadEnd;
            WebBrowser1.LoadingStateChanged += WebBrowser_LoadingChanged;
            WebBrowser1.PreviewMouseWheel += WebBrowser1_PreviewMouseWheel;
            WebBrowser1.KeyUp += WebBrowser1_KeyUp;
            // Step used by ZoomInCommand and ZoomOutCommand, which the Ctrl+wheel and Ctrl+numpad
            // handlers invoke.
            WebBrowser1.ZoomLevelIncrement = 0.5;
            WebBrowser1.DownloadHandler = new DownloadHandler();
            WebBrowser1.MenuHandler = new CustomMenuHandler();

            this.Closing += MainWindow_Closing;


        }

        #endregion

        #region Initial Setup Functions

        // This functions initialises the initial bootstrap settings needed to start cefsharp
        public void initSettings()
        {
            // Verbose CEF logging, with the GPU and WebGL switches passed to Chromium as
            // command-line arguments.
            var settings = new CefSettings
            {
                LogSeverity = LogSeverity.Verbose
            };
            settings.CefCommandLineArgs.Add("enable-gpu", "1");
            settings.CefCommandLineArgs.Add("enable-webgl", "1");
            Cef.Initialize(settings);
        }

        // Main Window closing
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any exception during cleanup is swallowed, so the window still closes.
            try
            {
                // Clearing all cookies
                _cookieVisitor.ClearCookies();

                // Stopping the buttonTimer from Loading
                buttonTimerStop();

                // Close this application completely
                System.Windows.Application.Current.Shutdown(); // Cleanly shut down the application

            }
            catch (Exception)
            {
                // Nothing
            }
        }

        #endregion

        #region UI Components Interaction

        public void ButtonTimer()
        {
            buttonTimerStop();
            // A 5000 ms interval with AutoReset makes DoWork repeat every five seconds until
            // buttonTimerStop runs. Elapsed is raised on a thread-pool thread, which is why
            // ButtonVisi routes every UI change through the Dispatcher.
            buttonTimer = new System.Timers.Timer((1000 * 5));
            buttonTimer.AutoReset = true;
            buttonTimer.Elapsed += DoWork;
            buttonTimer.Start();
        }

        private void DoWork(Object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                System.Threading.Tasks.Task.Delay(10);
                // Each tick re-queries the device, so button visibility follows subscription
                // changes without a page reload.
                ButtonVisi();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Does nothing while no timer has been created, so both ButtonTimer and the closing
        /// handler can call it at any point.
        /// </summary>
        public void buttonTimerStop()
        {
            if (buttonTimer != null)
            {
                // Stop the timer and dispose of it
                buttonTimer.Stop();
                buttonTimer.Dispose();
            }
        }

        private async void WebBrowser1OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {

            var browser = (ChromiumWebBrowser)sender;
            this.Dispatcher.Invoke(() =>
            {
                // Maps Tag onto CEF's zoom level: a Tag of 175 gives (175 - 100) / 75 = 1.0, and
                // 100 gives 0, the default size; a null Tag converts to 0 and gives about -1.33.
                // Dispatcher.Invoke is needed because FrameLoadEnd is raised off the UI thread.
                browser.SetZoomLevel((Convert.ToDouble(browser.Tag) - 100) / 75);// convert
                                                                                 // zoom value
            });
            //only do something is request main URL
            if (e.Frame.IsMain && e.HttpStatusCode == 0)
            {
                // A main-frame load that ends with status 0 got no HTTP response, so the whole
                // application is restarted; any failure of the restart is ignored.
                try
                {
                    App.RestartApplication();
                }
                catch (Exception)
                {
                    // Pass
                }
            }


        }

        private async void WebBrowser_LoadingChanged(object sender, LoadingStateChangedEventArgs e)
        {
            var browser = (ChromiumWebBrowser)sender;

            // IsLoading false marks the end of a navigation, so the checks below run once per
            // finished load.
            if (!e.IsLoading)
            {
                // Check for cookies after the page has finished loading
                if (!e.Browser.MainFrame.Url.ToString().Contains("login") && (!_cookieVisitor.validCookie))
                {
                    // Reached only for finished pages whose URL lacks "login" while the visitor
                    // has not marked a cookie as valid, so it repeats on each such load until
                    // validCookie turns true. The using block disposes the cookie manager once the
                    // visit has been requested.
                    var cookieManager = Cef.GetGlobalCookieManager();
                    using (cookieManager)
                    {
                        cookieManager.VisitAllCookies(_cookieVisitor);
                    }
                    // A new timer replaces the last one each time this branch runs.
                    ButtonTimer();

                    // Once shown, Refresh stays visible, because no later code in this window
                    // hides it.
                    this.Dispatcher.Invoke(() =>
                    {
                        Refresh.Visibility = Visibility.Visible;
                    });
                }

                // Back is shown only when the URL contains both "device_type=ICU-U-1" and
                // "updatedata". Otherwise it becomes Hidden, which, unlike the constructor's
                // Collapsed, keeps its layout space.
                if (e.Browser.MainFrame.Url.ToString().Contains("device_type=ICU-U-1") && e.Browser.MainFrame.Url.ToString().Contains("updatedata"))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Back.Visibility = Visibility.Visible;
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Back.Visibility = Visibility.Hidden;
                    });
                }
            }


        }

        private void WebBrowser1_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // This is an exact match, so holding Shift or Alt together with Ctrl does not zoom.
            // Marking the event handled stops the page from also scrolling.
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            { // ctrl
                if (e.Delta > 0) // up
                    WebBrowser1.ZoomInCommand.Execute(null);
                else
                    WebBrowser1.ZoomOutCommand.Execute(null);

                e.Handled = true;
            }
        }

        private void WebBrowser1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Key.Add and Key.Subtract are the numeric keypad keys, so the main-row plus and
                // minus do not zoom here. Ctrl+NumPad0 resets the zoom to level 0.
                if (e.Key == System.Windows.Input.Key.Add) // Ctrl+Plus
                    WebBrowser1.ZoomInCommand.Execute(null);

                if (e.Key == System.Windows.Input.Key.Subtract) // Ctrl+Minus
                    WebBrowser1.ZoomOutCommand.Execute(null);

                if (e.Key == System.Windows.Input.Key.NumPad0) // Ctrl+NumPad0
                    WebBrowser1.ZoomLevel = 0.0;
            }
        }

        private async void ButtonVisi()
        {
            // Runs on the timer's thread-pool thread, hence every visibility change goes through
            // Dispatcher.Invoke. A null api result leaves the buttons as they are.
            var api = await LocalAPIServices.GetApiMode(baseURL, _cookieVisitor.GetCookie(baseURL));
            if (api != null)
            {
                // With api_mode "0", a subscription_valid of "1" shows ResetButton and collapses
                // Register, any other value shows Register and collapses ResetButton, and a null
                // device result changes nothing. Any other api_mode collapses both buttons.
                if (api.api_mode == "0")
                {
                    ICUDeviceData deviceInfo = await LocalAPIServices.GetSystemAsync(baseURL, _cookieVisitor.GetCookie(baseURL));
                    if (deviceInfo == null)
                        return;
                    if (!string.Equals(deviceInfo.subscription_valid, "1"))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetButton.Visibility = Visibility.Hidden;
                            ResetButton.Visibility = Visibility.Collapsed;
                            Register.Visibility = Visibility.Visible;
                        });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            Register.Visibility = Visibility.Hidden;
                            Register.Visibility = Visibility.Collapsed;
                            ResetButton.Visibility = Visibility.Visible;
                        });
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ResetButton.Visibility = Visibility.Collapsed;
                        Register.Visibility = Visibility.Collapsed;
                    });
                }
            }
        }



        /// <summary>
        /// Opens SubscriptionInput only when the device reports a subscription_valid other than
        /// "1"; with a valid subscription the click shows nothing.
        /// </summary>
        private async void RegisterIMS_Click(object sender, RoutedEventArgs e)
        {
            // Instantiate the dialog box
            if (_cookieVisitor.GetCookie(baseURL) == null)
            {
                // Without a cookie for baseURL no API call is made.
                var dialogcookie = new UnauthorisedAccess();
                dialogcookie.ShowDialog();
                return;
            }

            ICUDeviceData deviceInfo = await LocalAPIServices.GetSystemAsync(baseURL, _cookieVisitor.GetCookie(baseURL));

            // A failed lookup shows the InternalError window, then restarts the app.
            if (deviceInfo == null)
            {
                var dialogerror = new InternalError();
                dialogerror.ShowDialog();
                App.RestartApplication();
            }
            else
            {
                if (!string.Equals(deviceInfo.subscription_valid, "1"))
                {
                    var dialognosub = new SubscriptionInput();
                    dialognosub.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Uses the same cookie check as RegisterIMS_Click, but a failed lookup shows CookieError
        /// without restarting. Only a subscription_valid of "1" leads to the YesOrNo dialog; any
        /// other value shows NoAccountMessage.
        /// </summary>
        private async void Reset(object sender, RoutedEventArgs e)
        {
            // Instantiate the dialog box
            if (_cookieVisitor.GetCookie(baseURL) == null)
            {
                var dialogcookie = new UnauthorisedAccess();
                dialogcookie.ShowDialog();
                return;
            }
            ICUDeviceData deviceInfo = await LocalAPIServices.GetSystemAsync(baseURL, _cookieVisitor.GetCookie(baseURL));

            if (deviceInfo == null)
            {
                var dialogcookie = new CookieError();
                dialogcookie.ShowDialog();
            }
            else
            {
                if (string.Equals(deviceInfo.subscription_valid, "1"))
                {
                    var yesReset = new YesOrNo();
                    yesReset.ShowDialog();
                }
                else
                {
                    var dialogReset = new NoAccountMessage();
                    dialogReset.ShowDialog();
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Reload(true) ignores the cache, so the page is fetched again.
            WebBrowser1.Reload(true);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            WebBrowser1.Back();
        }



        #endregion
    }
}
