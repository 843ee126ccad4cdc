using CefSharp;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    /// <summary>
    /// Runs file downloads, one at a time, and tells the browser control of their progress.
    /// </summary>
    class CefDownloadHandler : IDownloadHandler
    {
        private ICefBrowserEventHandler _browserEventHandler;
        private IBrowserLogger _browserLogger;
        private bool _defaultAllowQBResourceAccess;
        private bool _downloadAnimationSupported;
        private bool _isBrowserCloseAfterDownloadDisabled;
        /// <summary>
        /// Null while no download runs. It is set in OnBeforeDownload and cleared when that
        /// download completes or is cancelled.
        /// </summary>
        private int? _currentDownloadId;
        /// <summary>
        /// Set only by in-progress updates, so it stays null until the first one arrives.
        /// </summary>
        private IDownloadItemCallback _currentDownloadCallback;
        #region Constructor

        public CefDownloadHandler(ICefBrowserEventHandler browserEventHandler, IBrowserCallback browserCallback, IBrowserLogger browserLogger, bool defaultAllowQBResourceAccess, bool downloadAnimationSupported, bool isBrowserCloseAfterDownloadDisabled)
        {
            _browserEventHandler = browserEventHandler;
            _browserLogger = browserLogger;
            _defaultAllowQBResourceAccess = defaultAllowQBResourceAccess;
            _downloadAnimationSupported = downloadAnimationSupported;
            _isBrowserCloseAfterDownloadDisabled = isBrowserCloseAfterDownloadDisabled;
        }

        #endregion Constructor

        /// <summary>
        /// Called before a download begins to ask whether it may.
        /// </summary>
        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            // Every download passes here, and the one-at-a-time rule is kept in OnBeforeDownload.
            return true;
        }

        /// <summary>
        /// Called before a download begins. A download that starts while another runs is not started.
        /// The save dialog is shown unless the default QB resource access is allowed.
        /// </summary>
        public bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if (_currentDownloadId.HasValue)
            {
                _browserLogger.Warning("CefDownloadHandler::OnBeforeDownload another download is in progress, url=" + downloadItem.OriginalUrl);
                _browserEventHandler.showStopCurrentDownload();
                // callback.Continue is never called for the refused download.
                return false;
            }
            _currentDownloadId = downloadItem.Id;
            if (_downloadAnimationSupported)
            {
                _browserEventHandler.beforeDownloading(downloadItem);
            }
            else
            {
                _browserEventHandler.setDownloadInProgress(true);
            }
            _browserLogger.Info("CefDownloadHandler::OnBeforeDownload download started, url=" + downloadItem.OriginalUrl);
            // The save dialog shows only when default QB resource access is off. Otherwise the
            // download goes to the suggested file name without asking.
            callback.Continue(downloadItem.SuggestedFileName, !_defaultAllowQBResourceAccess);
            return true;
        }

        /// <summary>
        /// Called when a download's status or progress changes.
        /// </summary>
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // An int compared with a null int? is always unequal, so with no current download
            // every update is ignored.
            if (downloadItem.Id != _currentDownloadId)
            {
                return;
            }
            if (downloadItem.IsComplete || downloadItem.IsCancelled)
            {
                // Cleared before the notifications below, so a new download can be accepted from
                // here on.
                _currentDownloadId = null;
                _currentDownloadCallback = null;
                if (!_downloadAnimationSupported)
                {
                    _browserEventHandler.setDownloadInProgress(false);
                }
                else if (downloadItem.IsComplete)
                {
                    _browserEventHandler.onDownloadCompleted(downloadItem);
                }
                else
                {
                    _browserEventHandler.onDownloadCancelled(downloadItem);
                }
                // A cancelled download never closes the browser.
                if (downloadItem.IsCancelled)
                {
                    _browserLogger.Info("CefDownloadHandler::OnDownloadUpdated download cancelled, url=" + downloadItem.OriginalUrl);
                    return;
                }
                _browserLogger.Info("CefDownloadHandler::OnDownloadUpdated download completed, path=" + downloadItem.FullPath);
                if (!_isBrowserCloseAfterDownloadDisabled)
                {
                    // Force-closes the browser once the download has completed.
                    browser.CloseBrowser(true);
                }
            }
            else if (downloadItem.IsInProgress)
            {
                _currentDownloadCallback = callback;
                if (_downloadAnimationSupported)
                {
                    _browserEventHandler.onDownloadProgress(downloadItem);
                }
            }
        }

        /// <summary>
        /// Cancels the download with this Id; an Id not downloading does nothing.
        /// </summary>
        public void cancelCurrentDownload(int id)
        {
            if (id == _currentDownloadId)
            {
                // Before the first in-progress update there is no callback, and cancelling does
                // nothing.
                _currentDownloadCallback?.Cancel();
            }
        }
    }
}
