using CefSharp;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    /// <summary>
    /// Tells the browser control of page loads: loading, the main frame's load end and its load errors.
    /// </summary>
    class CefEventHHandler : ILoadHandler
    {
        private ICefBrowserEventHandler _browserEventHandler;
        #region Constructor

        public CefEventHHandler(ICefBrowserEventHandler browserEventHandler)
        {
            _browserEventHandler = browserEventHandler;
        }

        #endregion Constructor

        /// <summary>
        /// Called when a frame finishes loading; only the main frame's end is reported.
        /// </summary>
        public void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs)
        {
            if (frameLoadEndArgs.Frame.IsMain)
            {
                _browserEventHandler.onPageLoaded();
            }
        }

        /// <summary>
        /// Called when a frame starts loading.
        /// </summary>
        public void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs)
        {
        }

        /// <summary>
        /// Called when a load fails. An aborted load is what a cancelled navigation (a qbks: command) or a download gives, so it is not reported.
        /// </summary>
        public void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs)
        {
            if (loadErrorArgs.Frame.IsMain && loadErrorArgs.ErrorCode != CefErrorCode.Aborted)
            {
                _browserEventHandler.onPageLoadError(loadErrorArgs.ErrorText, loadErrorArgs.FailedUrl);
            }
        }

        /// <summary>
        /// Called when the loading state changes; the change to loading is reported.
        /// </summary>
        public void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {
            if (loadingStateChangedArgs.IsLoading)
            {
                _browserEventHandler.onPageLoading();
            }
        }
    }
}
