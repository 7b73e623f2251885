// Stand-in for CefSharp (the embedded Chromium browser), which is not served here. It holds only
// what DeviceAPP calls, renders nothing and loads no page; it lets the program build and start.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp
{
    public enum LogSeverity
    {
        Verbose
    }

    public enum CefMenuCommand
    {
    }

    public enum CefEventFlags
    {
    }

    public class CefSettings
    {
        public LogSeverity LogSeverity { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// A cookie as the browser stores it.
    /// </summary>
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Path { get; set; }
        public string Domain { get; set; }
    }

    public interface ICookieVisitor
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    /// <summary>
    /// The browser's cookie store. The stand-in browser loads no page, so it holds no cookie to
    /// visit.
    /// </summary>
    public class CookieManager : IDisposable
    {
        /// <summary>
        /// Returns true without ever calling visitor.Visit, so a CookieVisitor given to it stays
        /// empty. CefSharp's VisitAllCookies calls Visit once for each stored cookie, later, on its
        /// own thread.
        /// </summary>
        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            return true;
        }

        public void Dispose()
        {
        }
    }

    public static class Cef
    {
        /// <summary>
        /// Always gives true and starts nothing. CefSharp's Cef.Initialize starts the Chromium
        /// processes and gives false when that fails.
        /// </summary>
        public static bool Initialize(CefSettings settings)
        {
            return true;
        }

        public static void Shutdown()
        {
        }

        public static CookieManager GetGlobalCookieManager()
        {
            return new CookieManager();
        }
    }

    public interface IWebBrowser
    {
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public int HttpStatusCode { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public bool IsLoading { get; set; }
    }
}

namespace CefSharp.Wpf
{
    /// <summary>
    /// The browser control. It keeps its address and zoom level but shows no page, so its load
    /// events never fire.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ChromiumWebBrowser()
        {
            ZoomInCommand = new ZoomCommand(this, 1);
            ZoomOutCommand = new ZoomCommand(this, -1);
        }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public string Address { get; set; }
        public double ZoomLevel { get; set; }
        public double ZoomLevelIncrement { get; set; }
        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public void SetZoomLevel(double zoomLevel)
        {
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Reload and Back do nothing here. In CefSharp they reload the page and go back in the
        /// browser's history.
        /// </summary>
        public void Reload(bool ignoreCache)
        {
        }

        public void Back()
        {
        }

        /// <summary>
        /// Steps the browser's ZoomLevel by its ZoomLevelIncrement, up or down.
        /// </summary>
        private class ZoomCommand : ICommand
        {
            private readonly ChromiumWebBrowser browser;
            private readonly int direction;

            public ZoomCommand(ChromiumWebBrowser browser, int direction)
            {
                this.browser = browser;
                this.direction = direction;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                browser.ZoomLevel += direction * browser.ZoomLevelIncrement;
            }
        }
    }
}
