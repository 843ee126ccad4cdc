/*
 * Fakes for the browser-core and CefSharp interfaces that the adapter handlers call, each keeping
 * a record of what was called so tests can assert on exact sequences. Calls and arguments are
 * stored as formatted strings, or as raw values in lists and dictionaries. Query methods answer
 * with settable properties or fixed values. FakeBrowser is its own host, and RecordingCallback
 * implements several callback interfaces, so one instance can go wherever a handler expects a
 * request, download or menu callback. Tests build these, pass them to handler methods, then
 * compare what was recorded.
 */
using System;
using System.Collections.Generic;
using BrowserCore.Interfaces;
using CefSharp;

namespace CefAdapter.Tests
{
    /// <summary>
    /// The browser control's side of the handlers: records each callback as "name(arguments)".
    /// </summary>
    class RecordingEventHandler : ICefBrowserEventHandler
    {
        /// <summary>
        /// Entries are appended in call order; interpolated booleans render as "True" or "False",
        /// which is the form tests must expect.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();
        /// <summary>
        /// Returned as-is by areQBResourcesAllowedForPage; false unless a test sets it.
        /// </summary>
        public bool ResourcesAllowed { get; set; }
        /// <summary>
        /// Handed back unchanged by getPostCallData, so it is null unless set.
        /// </summary>
        public string PostData { get; set; }

        public void onPageLoading() => Calls.Add("onPageLoading()");
        public void onPageLoaded() => Calls.Add("onPageLoaded()");
        public void onPageLoadError(string error, string url) => Calls.Add($"onPageLoadError({error}, {url})");
        /// <summary>
        /// Neither recorded nor touching redirected: navigation is never cancelled or redirected by
        /// this fake.
        /// </summary>
        public bool onBeforeNavigate(string url, ref string redirected) => false;
        public void updateSSLCertVal(bool isHttps, bool isValid) => Calls.Add($"updateSSLCertVal({isHttps}, {isValid})");
        /// <summary>
        /// Fixed answer that is not recorded, so tests cannot see whether it was asked.
        /// </summary>
        public bool isModalWindow() => false;

        public bool areQBResourcesAllowedForPage(bool activeXCheck = false)
        {
            // The activeXCheck flag is part of the entry, so tests can tell which kind of check
            // the handler requested.
            Calls.Add($"areQBResourcesAllowedForPage({activeXCheck})");
            return ResourcesAllowed;
        }

        public string getPostCallData() => PostData;
        /// <summary>
        /// bModalWindow is left out of the entry, so two calls differing only in that flag record
        /// the same string.
        /// </summary>
        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow) => Calls.Add($"ProcessCustomQBCommand({url}, {qbCmd})");
        public void LoadUrl(string url) => Calls.Add($"LoadUrl({url})");
        /// <summary>
        /// As above, the modal flag is dropped from the record.
        /// </summary>
        public void onPagePopUp(string url, bool isModalWindow) => Calls.Add($"onPagePopUp({url})");
        /// <summary>
        /// Only the item's Id is recorded, so these download callbacks need a non-null DownloadItem
        /// or they throw.
        /// </summary>
        public void beforeDownloading(DownloadItem downloadItem) => Calls.Add($"beforeDownloading({downloadItem.Id})");
        public void onDownloadProgress(DownloadItem downloadItem) => Calls.Add($"onDownloadProgress({downloadItem.Id})");
        public void onDownloadCompleted(DownloadItem downloadItem) => Calls.Add($"onDownloadCompleted({downloadItem.Id})");
        public void onDownloadCancelled(DownloadItem downloadItem) => Calls.Add($"onDownloadCancelled({downloadItem.Id})");
        public void showStopCurrentDownload() => Calls.Add("showStopCurrentDownload()");
        public void setDownloadInProgress(bool isInProgress) => Calls.Add($"setDownloadInProgress({isInProgress})");
    }

    class RecordingLogger : IBrowserLogger
    {
        /// <summary>
        /// Each line is prefixed with its level, so assertions must include the "Error: "-style
        /// prefix.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();

        public void Error(string message) => Lines.Add("Error: " + message);
        public void Warning(string message) => Lines.Add("Warning: " + message);
        public void Info(string message) => Lines.Add("Info: " + message);
        public void Track(string message) => Lines.Add("Track: " + message);
    }

    class RecordingCoreHost : IBrowserCoreHost
    {
        /// <summary>
        /// Every handle passed to DoClose is kept in order, duplicates included.
        /// </summary>
        public List<IntPtr> ClosedHandles { get; } = new List<IntPtr>();

        public void DoClose(IntPtr windowHandle) => ClosedHandles.Add(windowHandle);
    }

    /// <summary>
    /// A browser and its host in one: records each call made on them.
    /// </summary>
    class FakeBrowser : IBrowser, IBrowserHost
    {
        public List<string> Calls { get; } = new List<string>();
        public bool IsDisposed { get; set; }
        public bool IsPopup { get; set; }
        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// Returning this means host-level calls such as Reload, GoBack and Print land in the same
        /// Calls list as CloseBrowser.
        /// </summary>
        public IBrowserHost GetHost() => this;
        public void CloseBrowser(bool forceClose) => Calls.Add($"CloseBrowser({forceClose})");
        public void GoBack() => Calls.Add("GoBack()");
        public void GoForward() => Calls.Add("GoForward()");
        /// <summary>
        /// With ignoreCache false the entry is "Reload(False)", as the shortcut tests expect.
        /// </summary>
        public void Reload(bool ignoreCache = false) => Calls.Add($"Reload({ignoreCache})");
        public void StopLoad() => Calls.Add("StopLoad()");
        /// <summary>
        /// IntPtr.Zero unless WindowHandle is set.
        /// </summary>
        public IntPtr GetWindowHandle() => WindowHandle;
        /// <summary>
        /// Always null, so any code reading the entry's properties would throw.
        /// </summary>
        public NavigationEntry GetVisibleNavigationEntry() => null;
        public void Print() => Calls.Add("Print()");
    }

    class FakeFrame : IFrame
    {
        public List<string> ExecutedScripts { get; } = new List<string>();
        public bool IsDisposed { get; set; }
        public bool IsMain { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other flags here, so a frame is usable without extra setup.
        /// </summary>
        public bool IsValid { get; set; } = true;
        public string Url { get; set; }

        /// <summary>
        /// Only the script text is kept; scriptUrl and startLine are dropped.
        /// </summary>
        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1) => ExecutedScripts.Add(code);
    }

    class FakeRequest : IRequest
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public string Url { get; set; }
        public ResourceType ResourceType { get; set; }
        /// <summary>
        /// Defaults to "GET" so requests without an explicit method still have one.
        /// </summary>
        public string Method { get; set; } = "GET";
        public IPostData PostData { get; set; }

        /// <summary>
        /// Indexer assignment replaces any earlier value whatever overwrite says, and header names
        /// compare case-sensitively.
        /// </summary>
        public void SetHeaderByName(string name, string value, bool overwrite) => Headers[name] = value;
    }

    /// <summary>
    /// The callbacks that CEF hands to a handler: records how each is continued, cancelled or cleared.
    /// </summary>
    class RecordingCallback : IRequestCallback, IBeforeDownloadCallback, IDownloadItemCallback, IMenuModel
    {
        /// <summary>
        /// One list shared by all four interfaces, so a test sees every call made on the instance
        /// in order.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public void Continue(bool allow) => Calls.Add($"Continue({allow})");
        /// <summary>
        /// The two Continue overloads record different argument shapes, so entries show which one
        /// was used.
        /// </summary>
        public void Continue(string downloadPath, bool showDialog) => Calls.Add($"Continue({downloadPath}, {showDialog})");
        public void Cancel() => Calls.Add("Cancel()");

        public bool Clear()
        {
            // Always reports success.
            Calls.Add("Clear()");
            return true;
        }
    }
}
