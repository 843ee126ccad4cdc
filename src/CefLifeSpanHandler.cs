/*
 * Decides how CEF browser windows open and close for a WPF host. OnBeforePopup takes one of three
 * paths. In the generic flow it cancels the popup and hands its URL to the event handler. It opens
 * http and https PDF links with the shell. Otherwise it builds a hidden, owned WPF Window that
 * hosts a new ChromiumWebBrowser with its own copy of this handler, and OnAfterCreated shows that
 * window once CEF has created the browser. DoClose reports closes to the core host. All handler
 * state is fixed at construction except BrowserCoreHost, which can be swapped.
 */
using System;
using System.IO;
using System.Linq;
using CefSharp;
using System.Windows;
using System.Windows.Interop;
using CefSharp.Wpf;
using System.Diagnostics;
using System.Threading;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    /// <summary>
    /// Handles all creation and destruction of Cef Browser instances on various threads.
    /// </summary>
    /// <remarks>All methods are called on the CEF UI thread.</remarks>
    class CefLifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Host that DoClose notifies. It can be replaced through BrowserCoreHost and is passed on
        /// to the handlers of popups created here.
        /// </summary>
        private IBrowserCoreHost _coreHost;
        private IBrowserCallback _browserCallBack;
        private bool _isGenericBrowserFlow;
        private bool _isModalWindow;
        ICefBrowserEventHandler _browserEventHandler;
        #region Constructor

        public CefLifeSpanHandler(IBrowserCoreHost corehost, IBrowserCallback browserCallback, ICefBrowserEventHandler browserEventHandler, bool EnableBrowserExperience, bool isModalWindow)
        {
            _coreHost = corehost;
            _browserCallBack = browserCallback;
            // When true, OnBeforePopup never lets CEF create a popup and routes the URL to the
            // event handler instead.
            _isGenericBrowserFlow = EnableBrowserExperience;
            // Passed through unchanged to onPagePopUp and to child handlers.
            _isModalWindow = isModalWindow;
            _browserEventHandler = browserEventHandler;
        }

        #endregion Constructor


        public IBrowserCoreHost BrowserCoreHost
        {
            get { return _coreHost; }
            set { _coreHost = value; }
        }


        /// <summary>
        /// Called just before a window is closed by the browser.
        /// </summary>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // Returns false whether the host call succeeds or throws, so the close is not held up
            // here. A null or disposed browser skips the host call.
            if (browser != null && !browser.IsDisposed)
            {
                try
                {
                    bool isPopup = browser.IsPopup;
                    IntPtr windowHandle = IntPtr.Zero;
                    if (isPopup)
                    {
                        // Only popups report their own window handle; for a non-popup browser the
                        // host receives IntPtr.Zero.
                        windowHandle = browser.GetHost().GetWindowHandle();
                    }
                    _coreHost.DoClose(windowHandle);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Called after a new window is created.
        /// </summary>
        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            //Show the window once OnAfterCreated is Called.
            try
            {
                // The cast throws for a browser that is not a WPF ChromiumWebBrowser; the catch
                // below swallows that, and nothing is shown.
                ChromiumWebBrowser chromiumBrowser = (ChromiumWebBrowser)chromiumWebBrowser;
                chromiumBrowser.Dispatcher.Invoke(new Action(() =>
                {
                    Window childWindow = Window.GetWindow(chromiumBrowser);
                    if (childWindow != null)
                    {
                        // Only a window whose direct content is this browser is shown, which
                        // matches the popup windows built in OnBeforePopup; a window that hosts
                        // the browser inside other content is left untouched.
                        if (childWindow.Content == chromiumWebBrowser)
                        {
                            childWindow.Show();
                        }
                    }
                }
                ));
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Called just before a browser is destroyed.
        /// </summary>
        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// Called before a new popup window is created.
        /// </summary>   
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
                                WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
                                IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            ChromiumWebBrowser childChromiumWebBrowser = null;
            {
                try
                {

                    // In the generic flow CEF never creates the popup: the method returns true
                    // with no new browser after optionally handing the URL off.
                    if (_isGenericBrowserFlow)
                    {
                        bool isVaildURLType = true;
                        if (Path.HasExtension(targetUrl))
                        {
                            var extension = Path.GetExtension(targetUrl);
                            extension = extension.Contains('?') ? extension.Substring(0, extension.LastIndexOf("?")) : extension;

                            // check if extension is one of the mention below
                            foreach (string resultString in new string[] { ".exe", ".qbo" })
                            {
                                if (String.Equals(resultString, extension, StringComparison.OrdinalIgnoreCase))
                                {
                                    isVaildURLType = false;
                                    break;
                                }
                            }
                        }

                        // Ordinary URLs go to onPagePopUp. .exe and .qbo URLs are loaded in the
                        // current browser only when the request comes from the main frame; from a
                        // subframe they are dropped.
                        if (isVaildURLType)
                        {
                            new Thread(() =>
                            {
                                    // Both hand-offs run on new threads, so this method returns to
                                    // CEF without waiting for the event handler.
                                    _browserEventHandler?.onPagePopUp(targetUrl, _isModalWindow);
                            }).Start();                           
                        }
                        else if (frame.IsMain)
                        {
                            new Thread(() =>
                            {
                             _browserEventHandler?.LoadUrl(targetUrl);
                            }).Start();
                         }
                        newBrowser = null;
                        return true;


                    }

                    // Open *.pdf files in external browser
                    var isPdfFile = false;
                    // Same query-stripping extension test as above, here matching .pdf.
                    if (Path.HasExtension(targetUrl))
                    {
                        var extension = Path.GetExtension(targetUrl);
                        extension = extension.Contains('?') ? extension.Substring(0, extension.LastIndexOf("?")) : extension;
                        foreach (string resultString in new string[] { ".pdf" })
                        {
                            if (String.Equals(resultString, extension, StringComparison.OrdinalIgnoreCase))
                            {
                                isPdfFile = true;
                                break;
                            }
                        }
                    }
                    // Only absolute http or https PDF URLs are opened with the shell's default
                    // handler, and the popup is cancelled. A file: PDF or a relative URL falls
                    // through to a normal popup window.
                    if (isPdfFile && Uri.TryCreate(targetUrl, UriKind.Absolute, out Uri pdfUri) && (pdfUri.Scheme == Uri.UriSchemeHttp || pdfUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(targetUrl);
                        newBrowser = null;
                        return true;
                    }

                    var chromiumWebBrowser = (ChromiumWebBrowser)chromiumWebBrowserControl;

                    // CEF uses Int32.MinValue for an unspecified coordinate or size; NaN lets WPF
                    // choose that position or size itself.
                    var left = windowInfo.X == Int32.MinValue ? Double.NaN : windowInfo.X;
                    var top = windowInfo.Y == Int32.MinValue ? Double.NaN : windowInfo.Y;
                    var width = windowInfo.Width == Int32.MinValue ? Double.NaN : windowInfo.Width;
                    var height = windowInfo.Height == Int32.MinValue ? Double.NaN : windowInfo.Height;

                    // Invoke is synchronous, so childChromiumWebBrowser is already set when
                    // newBrowser is assigned at the end of the method.
                    chromiumWebBrowser.Dispatcher.Invoke(new Action(() =>
                    {
                        var ownerWindow = Window.GetWindow(chromiumWebBrowser);
                        childChromiumWebBrowser = new ChromiumWebBrowser() { Address = targetUrl };
                        childChromiumWebBrowser.SetAsPopup();
                        // The child gets its own handler with the same settings, so popups opened
                        // from it follow these rules and OnAfterCreated shows its window.
                        childChromiumWebBrowser.LifeSpanHandler = new CefLifeSpanHandler(_coreHost, _browserCallBack, _browserEventHandler, _isGenericBrowserFlow, _isModalWindow);

                        // The window title is the target frame name, falling back to the opener's
                        // current title.
                        var title = !string.IsNullOrEmpty(targetFrameName) ? targetFrameName : chromiumWebBrowser.Title;
                        var childWindow = new Window
                        {
                            Left = left,
                            Top = top,
                            Width = width,
                            Height = height,
                            Content = childChromiumWebBrowser,
                            Owner = ownerWindow,
                            Title = title,
                            ShowInTaskbar = false

                        };

                        // We give the new Window ChromiumWebBrowser a simple WindowInteropHelper to 
                        // make sure it has a good parent handle.
                        var helper = new WindowInteropHelper(childWindow);
                        // EnsureHandle creates the Win32 handle without showing the window. That
                        // handle can then be given to CEF as the parent before OnAfterCreated
                        // calls Show.
                        var browservWindowHandle = helper.EnsureHandle();


                        //Use of the window less rendering
                        windowInfo.SetAsWindowless(browservWindowHandle);

                        // When the window closes, the hosted browser is disposed and detached from
                        // the window.
                        childWindow.Closed += (sender, e) =>
                        {
                            var window = sender as Window;
                            if (window != null && window.Content is IWebBrowser)
                            {
                                ((IWebBrowser)window.Content).Dispose();
                                window.Content = null;
                            }
                        };

                        // Note: we also have the option here to set the window placement (location,size, etc..)
                        //       if the CEF browser requested a particular size.
                    }));

                }
                catch (Exception)
                {
                    // Any failure, in either flow, leaves newBrowser null while still returning
                    // false, so CEF is not told to cancel the popup.
                    childChromiumWebBrowser = null;
                }
            }
            newBrowser = childChromiumWebBrowser;
            // Returning false together with the browser built above lets CEF attach the popup to
            // that control.
            return false;
        }
    }
}
