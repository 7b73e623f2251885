using CefSharp;

namespace DeviceAPP
{
    /// <summary>
    /// Lets the device's pages download files: each download goes on under its suggested file
    /// name, with the save dialog shown.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
        }
    }
}
