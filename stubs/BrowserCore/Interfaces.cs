// Stand-in for the host application's contracts (BrowserCore.Interfaces), written from their callers in
// CefAdapter. The host hands in IBrowserCoreHost, IBrowserLogger and IBrowserCallback; CefBrowserControl
// implements IBrowserControl and ICefBrowserEventHandler.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;

namespace BrowserCore.Interfaces
{
    /// <summary>
    /// What the host calls on the browser control.
    /// </summary>
    public interface IBrowserControl
    {
        void createCefBrowser();
        void createCefBrowser(string browserInstanceId, string previousBrowserInstanceId);
        void SetBrowserOptions(object options);
        void SetOptions(string options);
        void Navigate(string address, IBrowserCallback browserCallback, string initialJSScript, string postLoadingJsScript);
        void RegisterJSNameType(Dictionary<string, Type> jsNameType, bool isEarlyBindReq);
        void ExecuteJavaScript(string script);
        string EvaluateJavaScript(string jsScript);
        Task EvaluateJavaScriptAsync(string jsScript);
        string getCookies(string cookieKey);
        void Reload(bool ignoreCache = false);
        void Refresh();
        bool CanCloseBrowser();
        void DisposeBrowser();
    }

    /// <summary>
    /// The control's callbacks that its CEF handlers call.
    /// </summary>
    public interface ICefBrowserEventHandler
    {
        void onPageLoading();
        void onPageLoaded();
        void onPageLoadError(string error, string url);
        bool onBeforeNavigate(string url, ref string redirected);
        void updateSSLCertVal(bool isHttps, bool isValid);
        bool isModalWindow();
        bool areQBResourcesAllowedForPage(bool activeXCheck = false);
        string getPostCallData();
        void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow);
        void LoadUrl(string url);
        void onPagePopUp(string url, bool isModalWindow);
        void beforeDownloading(DownloadItem downloadItem);
        void onDownloadProgress(DownloadItem downloadItem);
        void onDownloadCompleted(DownloadItem downloadItem);
        void onDownloadCancelled(DownloadItem downloadItem);
        void showStopCurrentDownload();
        void setDownloadInProgress(bool isInProgress);
    }

    /// <summary>
    /// The host's browser window, which closes when a browser asks to close.
    /// </summary>
    public interface IBrowserCoreHost
    {
        void DoClose(IntPtr windowHandle);
    }

    /// <summary>
    /// The host's log.
    /// </summary>
    public interface IBrowserLogger
    {
        void Error(string message);
        void Warning(string message);
        void Info(string message);
        void Track(string message);
    }

    /// <summary>
    /// The host's callbacks for page events.
    /// </summary>
    public interface IBrowserCallback
    {
        bool onBeforeNavigate(string url, ref string redirected);
        void onBrowserTitleChanged(ref string title);
        void onPageLoading();
        void onPageLoaded();
        void onPageLoadError(string error, string url);
        void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow);
        void onPagePopUp(string url, bool isModalWindow);
    }
}
