using System;
using System.Dynamic;
using System.Windows;
using BrowserCore.Interfaces;
using CefAdapter;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CefAdapterHost
{
    /// <summary>
    /// The host's browser window: creates CefBrowserControl, options it and navigates, and answers its callbacks.
    /// </summary>
    public class HostWindow : Window, IBrowserCoreHost, IBrowserLogger, IBrowserCallback
    {
        /// <summary>
        /// Values are JSON strings ("1", "y", "True"), not booleans, while CefOptions below carries
        /// a real JSON true.
        /// </summary>
        private const string DisplayOptions = @"{ ""ShowNavigationBar"": ""1"", ""ShowAddressBar"": ""1"", ""ShowStatusBar"": ""1"", ""ShowProgressBar"": ""1"",
            ""SSLCertSupported"": ""1"", ""TitleChangeSupported"": ""1"", ""DownloadAnimationSupported"": ""1"", ""EnableFileDownload"": ""y"", ""EnableBrowserExperience"": ""True"" }";
        private const string CefOptions = @"{ ""KeyBoardHandlerRequired"": true }";
        private CefBrowserControl _browserControl;

        public HostWindow(string url)
        {
            Width = 1024;
            Height = 768;
            _browserControl = new CefBrowserControl(this, this);
            _browserControl.createCefBrowser();
            // ExpandoObjectConverter turns the JSON into an ExpandoObject whose members keep those
            // string values.
            _browserControl.SetBrowserOptions(JsonConvert.DeserializeObject<ExpandoObject>(DisplayOptions, new ExpandoObjectConverter()));
            _browserControl.SetOptions(CefOptions);
            Content = _browserControl;
            _browserControl.Navigate(url, this, null, null);
            // Closing is cancelled for as long as CanCloseBrowser returns false, so the window
            // stays open.
            Closing += (sender, e) => e.Cancel = !_browserControl.CanCloseBrowser();
            // Disposal waits for Closed, so a cancelled close leaves the browser alive.
            Closed += (sender, e) => _browserControl.DisposeBrowser();
        }

        #region IBrowserCoreHost

        public void DoClose(IntPtr windowHandle)
        {
            // IntPtr.Zero is the main browser; a popup's own window gets the close from CEF.
            if (windowHandle == IntPtr.Zero)
            {
                // Invoke runs Close on the window's own thread and waits for it, since a WPF
                // window may only be used from that thread.
                Dispatcher.Invoke(Close);
            }
        }

        #endregion

        #region IBrowserLogger

        public void Error(string message) => Console.WriteLine("Error: " + message);
        public void Warning(string message) => Console.WriteLine("Warning: " + message);
        public void Info(string message) => Console.WriteLine("Info: " + message);
        public void Track(string message) => Console.WriteLine("Track: " + message);

        #endregion

        #region IBrowserCallback

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onBrowserTitleChanged(ref string title)
        {
            Title = title;
        }

        public void onPageLoading() => Info("HostWindow::onPageLoading");
        public void onPageLoaded() => Info("HostWindow::onPageLoaded");
        public void onPageLoadError(string error, string url) => Error("HostWindow::onPageLoadError " + error + ", url=" + url);
        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow) => Info("HostWindow::ProcessCustomQBCommand " + qbCmd + " from " + url);

        public void onPagePopUp(string url, bool isModalWindow)
        {
            // Each popup gets a new HostWindow with its own browser control, and Show opens it
            // modeless whatever isModalWindow says.
            Dispatcher.Invoke(() => new HostWindow(url).Show());
        }

        #endregion
    }
}
