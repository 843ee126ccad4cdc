/*
 * Hosts a CefSharp WPF ChromiumWebBrowser inside a user control, configures it from platform
 * config and per-window options, and relays its events to a host callback. The expected order is:
 * construct, call createCefBrowser (which picks a request context), then SetBrowserOptions and
 * SetOptions, then RegisterJSNameType and Navigate. SetBrowserOptions and SetOptions set flags
 * that Navigate reads when it attaches handlers, and SetBrowserOptions also dereferences the
 * browser, so it must already exist. A static map of request contexts lets browser instances share
 * cookies and cache. A static set of hosts granted ActiveX consent and a static lock over the
 * resource check are shared by every control. Download callbacks keep an observable list of
 * download cards in step on the UI thread, and handlers ask areQBResourcesAllowedForPage whether
 * the current page may reach sensitive resources.
 */
using BrowserCore.Interfaces;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using WPFTransactionsCommon.Utils;
using ManagedCommon.Model;
using ManagedConfigEngine;
using System.Collections.ObjectModel;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace CefAdapter
{
    /// <summary>
    /// Interaction logic for CefBrowserControl.xaml
    /// This is the CEF control which is hosted dynamically in AppShellBrowser.
    /// </summary>
    public partial class CefBrowserControl : System.Windows.Controls.UserControl, IBrowserControl, ICefBrowserEventHandler, IDisposable

    {
        // List of windows for which activeX consent is granted by user.
        // Any subsequent navigation to whitelisted domains will not promt user consent. 
        private static HashSet<string> _whitelistedActiveXDomains = new HashSet<string>();
        /// <summary>
        /// Static, so one lock serializes areQBResourcesAllowedForPage across every control in the
        /// process, including the time a consent dialog is open inside it.
        /// </summary>
        private static readonly object _sensitiveResourceCheckLock = new object();
        /// <summary>
        /// Maps a browser instance id to its RequestContext so that a browser created with a
        /// previous instance id reuses that context, and with it the same cookies and cache.
        /// Entries are added in setBrowserConfig and removed in Dispose.
        /// </summary>
        private static Dictionary<string, CefSharp.RequestContext> requestContextMap = new Dictionary<string, CefSharp.RequestContext>();

        /// <summary>
        /// Used by Browser_TitleChanged to write the page title onto a native window caption.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetWindowText(IntPtr hWnd, string text);
        /// <summary>
        /// Used by Browser_TitleChanged to walk up from the browser's native window handle to its
        /// ancestors.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        // CEF config params keys
        private bool IsFileDownloadEnabled { get; set; }

        // hidden developer config params.
        private bool _workflowRequirelocalFileAccess { get; set; }
        /// <summary>
        /// Option keys. GetBrowserParam matches them case-insensitively in the browser options.
        /// SetOptions uses _KeyBoardHandlerRequired and _EnableFileDownload as exact,
        /// case-sensitive keys in its JSON.
        /// </summary>
        private string _KeyBoardHandlerRequired = "KeyBoardHandlerRequired";
        private string _EnableFileDownload = "EnableFileDownload";
        private string _EnableBrowserExperience = "EnableBrowserExperience";
        private string _ShowAddressBar = "ShowAddressBar";
        private string _ShowNavigationBar = "ShowNavigationBar";
        private string _ShowStatusBar = "ShowStatusBar";
        private string _TitleChangeSupported = "TitleChangeSupported";
        private string _HideModalTitleBar = "HideModalTitleBar";
        private string _SSLCertSupported = "SSLCertSupported";
        private string _ShowProgressBar = "ShowProgressBar";
        private string _WindowType = "WindowType";
        private string _DownloadAnimationSupported = "DownloadAnimationSupported";
        private string _PostData = "PostData";
        private string _WorkflowRequirelocalFileAccess = "WorkflowRequirelocalFileAccess";
        private string _PassWindowOpener = "PassWindowOpener";
        private string _DisableBrowserCloseAfterDownload = "DisableBrowserCloseAfterDownload";
        /// <summary>
        /// The lower-case spelling still matches "SaveAsPdf" because GetBrowserParam compares keys
        /// with OrdinalIgnoreCase.
        /// </summary>
        private string _SaveAsPdf = "saveAsPdf";
        /// <summary>
        /// Null until createCefBrowser runs. Reload, getCookies, SetBrowserOptions and LoadUrl use
        /// it without a null check, so they require the browser to have been created first.
        /// </summary>
        public ChromiumWebBrowser browser;
        /// <summary>
        /// Exists only when the ShowDevTools platform setting is true; otherwise it stays null,
        /// which is why the handlers that use it check for null.
        /// </summary>
        private System.Windows.Controls.TextBox urlTextBox;
        /// <summary>
        /// Controls an instance of CEF browser control for hosting inside AppShell Browser
        /// </summary>
        public CefBrowserControl(IBrowserCoreHost host, IBrowserLogger browserLogger)
        {
            // Must run first, because AddDevToolsBtn adds children to the XAML panels and
            // DownloadItemsIC must exist before its ItemsSource is set.
            InitializeComponent();
            _browserLogger = browserLogger;
            _host = host;
            _jsNameType = new Dictionary<string, Type>();
            browser = null;
            AddDevToolsBtn();   
            _anyDownloadInProgress = false;
            // The getter creates the collection on first access, so the items control is bound to
            // the same instance that the download callbacks later change.
            DownloadItemsIC.ItemsSource = DownloadItemsList;
        }

        /// <summary>
        /// Called only from SetBrowserOptions, when EnableBrowserExperience is true. Reads three
        /// platform keys case-insensitively. An absent key gives the default pair with a null
        /// Value, which skips that branch and leaves the field as it was.
        /// </summary>
        private void ReadGenericBrowserPlatformConfigs()
        {
            if (CefPlatform.Config != null)
            {
                dynamic whitelistURL = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "GenericBrowserWhitelistedUrls", System.StringComparison.OrdinalIgnoreCase)).Value;
                dynamic allowResourceAccess = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "DefaultAllowQBResourceAccess", System.StringComparison.OrdinalIgnoreCase)).Value;
                dynamic allowActiveXAccess = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "DefaultAllowQBActiveXAccess", System.StringComparison.OrdinalIgnoreCase)).Value;
                if (whitelistURL != null)
                {
                    string whitelistedURLList = whitelistURL.ToString();
                    if (!string.IsNullOrEmpty(whitelistedURLList))
                    {
                        // Commas and spaces both separate entries and empty pieces are dropped, so
                        // "a.test, b.test" gives the set {"a.test", "b.test"}. The new set
                        // replaces any earlier one.
                        string[] whitelistedURLListArr = whitelistedURLList.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        _whitelistedDomains = new HashSet<string>(whitelistedURLListArr);
                    }
                }
                if (allowResourceAccess != null)
                { 
                    string allowResourceAccessVal = allowResourceAccess.ToString();
                    if (!string.IsNullOrEmpty(allowResourceAccessVal))
                    {
                        // Boolean.Parse accepts only "true" or "false" in any case and throws
                        // otherwise; nothing here catches that, so the exception reaches
                        // SetBrowserOptions.
                        _defaultAllowQBResourceAccess = Boolean.Parse(allowResourceAccessVal);
                    }
                }
                // SetBrowserOptions reads WorkflowRequirelocalFileAccess before it calls this
                // method, so that flag can force access on whatever the platform value says.
                if (_workflowRequirelocalFileAccess)
                {
                    _defaultAllowQBResourceAccess = true;
                }
                if (allowActiveXAccess != null)
                {
                    string allowActiveXAccessVal = allowActiveXAccess.ToString();
                    if (!string.IsNullOrEmpty(allowActiveXAccessVal))
                    {
                        _defaultAllowQBActiveXAccess = Boolean.Parse(allowActiveXAccessVal);
                    }
                }
            }
        } 
        /// <summary>
        /// Builds a developer strip (URL box, Paste, Go, ShowDevTools) only when the ShowDevTools
        /// platform value parses as true. A value that is not a boolean makes Boolean.Parse throw
        /// out of the constructor.
        /// </summary>
        private void AddDevToolsBtn()
        {
            if (CefPlatform.Config != null)
            {
                dynamic devToolsVal = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "ShowDevTools", System.StringComparison.OrdinalIgnoreCase)).Value;
                if (devToolsVal != null)
                {
                    string val = devToolsVal.ToString();
                    if ((!string.IsNullOrEmpty(val)) && Boolean.Parse(val))
                    {
                        urlTextBox = new System.Windows.Controls.TextBox();
                        urlTextBox.Height = 30;
                        urlTextBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        urlTextBox.FontSize = 15;
                        urlTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        // The controls are added to panels already declared in XAML. When the
                        // setting is off, those panels stay empty.
                        URL.Children.Add(urlTextBox);

                        System.Windows.Controls.Button Paste = new System.Windows.Controls.Button();
                        Paste.Content = "Paste";
                        Paste.Height = 30;
                        Paste.Width = 100;
                        Paste.Click += Paste_Clicked;
                        PasteBtn.Children.Add(Paste);

                        System.Windows.Controls.Button Go = new System.Windows.Controls.Button();
                        Go.Content = "Go";
                        Go.Height = 30;
                        Go.Width = 100;
                        Go.Click += Go_Clicked;
                        GoBtn.Children.Add(Go);

                        System.Windows.Controls.Button devTools = new System.Windows.Controls.Button();
                        devTools.Content = "ShowDevTools";
                        devTools.Height = 30;
                        devTools.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        devTools.Width = 100;
                        devTools.Click += ShowDevTools_Clicked;
                        Devtools.Children.Add(devTools);
                    }
                }
            }
        }
        private void Paste_Clicked(object sender, RoutedEventArgs e)
        {
            if (urlTextBox != null)
                urlTextBox.Paste();
        }
        /// <summary>
        /// Assigning Address makes the browser load the text typed in the developer URL box.
        /// </summary>
        private void Go_Clicked(object sender, RoutedEventArgs e)
        {
            if (browser != null && e != null && urlTextBox != null && !string.IsNullOrEmpty(e.ToString()))
                browser.Address = urlTextBox.Text;
        }
        /// <summary>
        /// Opens the CEF developer tools window for this browser.
        /// </summary>
        private void ShowDevTools_Clicked(object sender, RoutedEventArgs e)
        {
            if (browser != null)
                browser.ShowDevTools();
        }

        /// <summary>
        /// Returns (legacy binding enabled, incognito). Defaults are true and false. Any exception,
        /// such as a null Config or a LegacyBindingEnabled value that is not a boolean, resets both
        /// to those defaults, even if the incognito value was already read.
        /// </summary>
        private Tuple<bool, bool> getCefPlatformConfigSettings()
        {

            bool isLegacyEnabled = true;
            string incognitoMode = "false";
            try
            {
                dynamic incognitoMode_CEFPlatformVal = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "IncognitoMode", System.StringComparison.OrdinalIgnoreCase)).Value;
                if (incognitoMode_CEFPlatformVal != null)
                {
                    incognitoMode = incognitoMode_CEFPlatformVal.ToString();
                }
                dynamic legacyBindingEnabled_CEFPlatformVal = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "LegacyBindingEnabled", System.StringComparison.OrdinalIgnoreCase)).Value;
                if (legacyBindingEnabled_CEFPlatformVal != null)
                {
                    isLegacyEnabled = Boolean.Parse(legacyBindingEnabled_CEFPlatformVal.ToString());
                }
            }
            catch (Exception)
            {
                incognitoMode = "false";
                isLegacyEnabled = true;
            }
            // The incognito text is trimmed and lower-cased before comparing, so " TRUE " gives
            // Item2 = true, while "yes" gives false.
            return new Tuple<bool, bool>(isLegacyEnabled, (incognitoMode.Trim().ToLower().Equals("true")));
        }
        /// <summary>
        /// Legacy binding is only ever switched on here; a false argument leaves the library
        /// default. When an instance id is given, incognito is ignored and the browser either
        /// shares the context of the previous id or gets a new one. Incognito only applies to
        /// browsers created without an id.
        /// </summary>
        private void setBrowserConfig(ChromiumWebBrowser browser, bool isLegacyEnabled, bool incognitoMode, string currentBrowserInstId, string prevBrowserInstId)
        {
            if (isLegacyEnabled)
            {
                browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = isLegacyEnabled;
            }
            if (!string.IsNullOrEmpty(currentBrowserInstId))
            {
                RequestContext context = null;
                if (!string.IsNullOrEmpty(prevBrowserInstId))
                {
                    // TryGetValue leaves context null when the previous id is not in the map,
                    // which sends control to the new-context branch below.
                    requestContextMap.TryGetValue(prevBrowserInstId, out context);
                    if (context != null)
                    {
                        browser.RequestContext = context;
                        // The shared context is also stored under the new id, so a later browser
                        // naming this id as its previous one joins the same chain.
                        requestContextMap[currentBrowserInstId] = context;
                    }
               }
                if (context == null)
                {
                    // A default-settings context, used when there is no previous id or that id has
                    // been removed by Dispose.
                    context = new RequestContext(new RequestContextSettings());
                    browser.RequestContext = context;
                    requestContextMap[currentBrowserInstId] = context;
                }
            }
            else if (incognitoMode)
            {
                RequestContextSettings contextSettings = new RequestContextSettings();
                contextSettings.PersistSessionCookies = false;
                // An empty CachePath makes CEF keep this context's storage in memory, and session
                // cookies are not persisted.
                contextSettings.CachePath = "";
                RequestContext context = new RequestContext(contextSettings);
                browser.RequestContext = context;
            }

        }
        /// <summary>
        /// Creates a browser without an instance id, so no context sharing applies and incognito
        /// may take effect. The browser is added to the CefInstance panel to enter the visual tree.
        /// </summary>
        public void createCefBrowser()
        {
            browser = new ChromiumWebBrowser();
            browser.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            browser.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            // Always true right after construction.
            if (browser != null)
            {
                Tuple<bool, bool> configVals = getCefPlatformConfigSettings();
                setBrowserConfig(browser, configVals.Item1, configVals.Item2, null, null);
                CefInstance.Children.Add(browser);
            }
        }
        /// <summary>
        /// Same as the overload above, but the context is keyed by browserInstanceId and may be
        /// inherited from previousBrowserInstanceId.
        /// </summary>
        public void createCefBrowser(string browserInstanceId, string previousBrowserInstanceId)
        {
            browser = new ChromiumWebBrowser();
            // Remembered so that Dispose can remove this id from requestContextMap.
            _browserInstanceId = browserInstanceId;
            browser.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            browser.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            if (browser != null)
            {
                Tuple<bool, bool> configVals = getCefPlatformConfigSettings();
                setBrowserConfig(browser, configVals.Item1, configVals.Item2, browserInstanceId, previousBrowserInstanceId);
                CefInstance.Children.Add(browser);
            }
        }
        /// <summary>
        /// Stores the host callback and wires the handlers and events. It reads the flags set by
        /// SetBrowserOptions and SetOptions, so those must run first for their settings to take
        /// effect. Does nothing while the browser is null.
        /// </summary>
        public void Navigate(string address, IBrowserCallback browserCallback, string initialJSScript, string postLoadingJsScript)
        {
            if (browser != null)
            {

                _browserCallBack = browserCallback;
                if(IsFileDownloadEnabled == true)
                {
                    // The handler gets the flag values as they are now, including the
                    // resource-access default that ReadGenericBrowserPlatformConfigs may have set.
                    browser.DownloadHandler = new CefDownloadHandler(this, browserCallback, _browserLogger, _defaultAllowQBResourceAccess, _downloadAnimationSupported, _isBrowserCloseBrowserAfterDownloadDisabled);
                }

                // Setting Address starts loading the page; the developer URL box, if present,
                // mirrors it.
                browser.Address = address;
                if (urlTextBox != null)
                    urlTextBox.Text = address;

                // The life-span handler is told about browser-experience mode only when the window
                // opener is not to be passed on.
                browser.LifeSpanHandler = new CefLifeSpanHandler(_host, browserCallback, this, (_isBrowserExperience && !_isPassWindowOpenerEnabled), _isModalWindow);
                browser.RenderProcessMessageHandler = new CefRenderProcessMessageHandler(initialJSScript, _isBrowserExperience);
                // Disable Right Click as of SBO
                browser.MenuHandler = new CefCustomMenuHandler();
                //Set up address and request handler only for Generic Browser.
                if (_isBrowserExperience)
                {
                    // Seeds the URL used by areQBResourcesAllowedForPage; Browser_AddressChanged
                    // keeps it current after that.
                    _currentPageURL = address;
                    browser.AddressChanged += Browser_AddressChanged;
                    browser.RequestHandler = new CefRequestHandler(this, _browserLogger);
                }
                browser.LoadHandler = new CefEventHHandler(this);
                browser.JsDialogHandler = new CefJsDialogHandler();

                // save post loading java script
                _postloadingJsScript = postLoadingJsScript;
                // The post-loading script runs after every load that finishes, not only the first
                // one.
                browser.LoadingStateChanged += LoadingObjectEventListener;
                browser.FrameLoadEnd += FrameLoadEndEventListener;
                if (_titleChangeSupported)
                {
                    browser.TitleChanged += Browser_TitleChanged;
                }
                if (_showStatusBar)
                {
                    browser.StatusMessage += Browser_OnStatusMessage;

                }
            }
        }
        /// <summary>
        /// Clearing both processed flags makes the next areQBResourcesAllowedForPage call check the
        /// whitelist and consent again for the new host, instead of reusing the result for the old
        /// page.
        /// </summary>
        private void Browser_AddressChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            isURLProcessedForSensitiveResourceCheck = false;
            isURLProcessedForActiveXCheck = false;
            _currentPageURL = e.NewValue.ToString();
        }

        /// <summary>
        /// No null check: calling this before createCefBrowser throws.
        /// </summary>
        public void Reload(bool ignoreCache = false)
        {
            browser.Reload(ignoreCache);
        }
        /// <summary>
        /// Runs only for the main frame, and only when both the static CDRSaveAsPDFFlag and this
        /// control's _canCallConvertToPDF are set. A URL without the isSaveAsPDF=yes marker gets a
        /// direct conversion; one with it goes through CefAcctChanges. Both paths run on the
        /// dispatcher so the load event returns at once.
        /// </summary>
        private void FrameLoadEndEventListener(object sender, FrameLoadEndEventArgs e)
        {

            if (e.Frame.IsMain && CefPdfHandler.CDRSaveAsPDFFlag && _canCallConvertToPDF)
            {
                var pdfHandler = new CefPdfHandler(_browserLogger);
                //Standard PDF generation
                if (!(e.Url.Contains("isSaveAsPDF=yes")))
                {
                    this.Dispatcher.InvokeAsync(async () =>
                    {
                        // Waits for the renderer to go idle first, so the PDF is taken from a
                        // fully rendered page.
                        await browser.WaitForRenderIdleAsync(); // waits until the renderer reports idle.

                        if (await pdfHandler.ConvertToPdfAsync(browser))
                        {
                            _browserLogger.Info($"PDF Generation succeeded for the url {e.Url}");
                        }
                        else
                        { 
                            _browserLogger.Error($"PDF Generation failed for the url {e.Url}");
                        }
                        // The browser is force-closed whether conversion succeeded or failed, so a
                        // save-as-PDF window closes itself.
                        e.Browser.CloseBrowser(true);
                    });

                }
                else
                {
                    // Same flow as above, except CefAcctChanges does the generation using the
                    // shared pdfHandler.
                    this.Dispatcher.InvokeAsync(new Action(async () =>
                    {
                        var acctCheckChange = new CefAcctChanges(_browserLogger);
                        if (await acctCheckChange.AcctPdfGeneration(browser, pdfHandler))
                        {
                            _browserLogger.Info($"PDF Generation succeeded for the url {e.Url}");
                        }
                        else
                        {
                            _browserLogger.Error($"PDF Generation failed for the url {e.Url}");
                        }
                        e.Browser.CloseBrowser(true);
                    }));

                }
              }
        }
        /*
         * Loading Object call back method
         */
        private void LoadingObjectEventListener(object sender, LoadingStateChangedEventArgs e)
        {
            // Fires on each loading-state change, but the script runs only once loading has
            // stopped, a script was supplied and the main frame can run JavaScript.
            if ((!e.IsLoading) && (!string.IsNullOrEmpty(_postloadingJsScript)) && (browser != null) && (browser.CanExecuteJavascriptInMainFrame))
            {
                //Source - https://github.com/cefsharp/CefSharp/wiki/General-Usage#how-do-i-execute-javascript-in-a-frame
                // Excute async scipt
                browser.ExecuteScriptAsync(_postloadingJsScript);
            }

        }

        /// <summary>
        /// Creates the object with its parameterless constructor; Activator.CreateInstance throws
        /// if there is none. The name picks the mode: containing "Async" registers it
        /// asynchronously, otherwise synchronously. Legacy binding registers with new or null
        /// options, while the WCF path uses BindingOptions.DefaultBinder. If neither mode is
        /// active, nothing is registered.
        /// </summary>
        private void RegisterInJSObjectRepo(string jsName, Type jsClassType)
        {
            dynamic jsObj = Activator.CreateInstance(jsClassType);
            if (jsObj != null && !(string.IsNullOrEmpty(jsName)))
            {
                // A case-sensitive substring test, so "loaderAsync" is asynchronous but
                // "loaderasync" is not.
                if (jsName.Contains("Async"))
                {
                    if (browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled)
                    {
                        if (_isBrowserExperience)
                        {
                            // In browser-experience mode the interceptors receive this control,
                            // which lets calls from the page be checked against it.
                            var opts = new BindingOptions();
                            opts.MethodInterceptor = new CefJSObjectInterceptor(this);
                            opts.PropertyInterceptor = new CefJSObjectPropertyInterceptor(this);
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: true, options: opts);
                        }
                        else
                        {
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: true, options: null);
                        }
                    }
                    else if (CefSharp.CefSharpSettings.WcfEnabled)
                    {
                        if (_isBrowserExperience)
                        {
                            var opts = BindingOptions.DefaultBinder;
                            opts.MethodInterceptor = new CefJSObjectInterceptor(this);
                            opts.PropertyInterceptor = new CefJSObjectPropertyInterceptor(this);
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: true, options: opts);
                        }
                        else
                        {
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: true, options: BindingOptions.DefaultBinder);
                        }
                    }
                }
                else
                {
                    if (browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled)
                    {
                        // Names containing "ActiveX" always get a non-null BindingOptions; the
                        // interceptors are added only in browser-experience mode.
                        if (jsName.Contains("ActiveX"))
                        {
                            var opts = new BindingOptions();
                            if (_isBrowserExperience)
                            {
                                opts.MethodInterceptor = new CefJSObjectInterceptor(this);
                                opts.PropertyInterceptor = new CefJSObjectPropertyInterceptor(this);
                            }
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: false, options: opts);
                                               }
                        else
                        {
                            if (_isBrowserExperience)
                            {
                                var opts = new BindingOptions();
                                opts.MethodInterceptor = new CefJSObjectInterceptor(this);
                                opts.PropertyInterceptor = new CefJSObjectPropertyInterceptor(this);
                                browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: false, options: opts);
                            }
                            else
                            {
                                browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: false, options: null);
                            }
                        }
                    }
                    else if (CefSharp.CefSharpSettings.WcfEnabled)
                    {
                        if (_isBrowserExperience)
                        {
                            var opts = BindingOptions.DefaultBinder;
                            opts.MethodInterceptor = new CefJSObjectInterceptor(this);
                            opts.PropertyInterceptor = new CefJSObjectPropertyInterceptor(this);
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: false, options: opts);
                        }
                        else
                        {
                            browser.JavascriptObjectRepository.Register(jsName, jsObj, isAsync: false, options: BindingOptions.DefaultBinder);
                        }
                    }
                }
            }
        }


        /*
        * Register js object method
        */
        private void RegisterJSObject()
        {
            // Eager registration: every entry in the name-to-type map is created and registered
            // now.
            if (_jsNameType != null)
            {
                foreach (KeyValuePair<string, Type> keyValuePair in _jsNameType)
                {
                    RegisterInJSObjectRepo(keyValuePair.Key, keyValuePair.Value);
                }
            }
            
        }

        /// <summary>
        /// Lazy registration: runs when page script asks for an object by name. Names missing from
        /// the map, or mapped to a null type, are ignored.
        /// </summary>
        private void ResolveObjectListener(object sender, CefSharp.Event.JavascriptBindingEventArgs e)
        {
            if (_jsNameType != null)
            {
                var repo = e.ObjectRepository;
                var name = e.ObjectName;
                if (name != null)
                {
                    Type jsClassType = null;
                    if (_jsNameType.TryGetValue(name, out jsClassType) && (jsClassType != null))
                    {
                        RegisterInJSObjectRepo(name, jsClassType);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the stored map. Legacy binding registers everything at once. WCF either
        /// registers at once when isEarlyBindReq is true or waits for ResolveObject. With a null
        /// browser the map is only stored.
        /// </summary>
        public void RegisterJSNameType(Dictionary<string, Type> jsNameType, bool isEarlyBindReq)
        {
            _jsNameType = jsNameType;

            if (browser != null && browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled)
            {
                RegisterJSObject();
            }
            else if (browser != null && CefSharpSettings.WcfEnabled)
            {
                if (!isEarlyBindReq)
                {
                    browser.JavascriptObjectRepository.ResolveObject += ResolveObjectListener;
                }
                else
                {
                    RegisterJSObject();
                }
            }
        }
        /*
        * Execute java script asynchronously 
        */
        public void ExecuteJavaScript(string script)
        {
            // Fire-and-forget; the script is silently dropped when the main frame cannot run
            // JavaScript yet.
            if ((browser != null) && (browser.CanExecuteJavascriptInMainFrame))
            {
                browser.ExecuteScriptAsync(script);
            }
        }

        /// <summary>
        /// Kept as the interface entry point; it blocks exactly as EvaluateJavaScriptSync does.
        /// </summary>
        public string EvaluateJavaScript(string jsScript)
        {
            return EvaluateJavaScriptSync(jsScript);
        }

        /*
        * Evaluate java script synchronously and return back immediately 
        */
        public string EvaluateJavaScriptSync(string jsScript)
        {
            // Returns null for no result or any failure, and "{}" when execution is switched off.
            // Execution is switched off only when the locale equals LOCALE_CA and the flag is
            // missing, not an integer, nonzero, or the config engine is not ready.
            string retVal=null;
            bool canExecuteJavaScript = true;
            try
            {
                // Stays -1 if the native lookup throws, and -1 never equals LOCALE_CA, so the gate
                // below is skipped.
                int locale = -1;
                try
                {
                    locale = WPFNativeBridge.GetLocale();
                }
                catch (Exception ex)
                {
                    _browserLogger.Error("Failed to retrieve locale: " + ex.Message + ". Defaulting to locale=-1.");
                }

                if (locale == LOCALE_CA)
                {
                    string trialBuildConfig = null;
                    try
                    {
                        if (ConfigEngine.Instance.GetConfigEngineStatus() == ConfigEngine.ConfigEngineStatus.kCONFIG_ENGINE_READY)
                        {
                            trialBuildConfig = ConfigEngine.Instance.GetValue("PRODUCTION_DEFECT_TRAIL_BUILD", "ENABLED");
                        }
                    }
                    catch (Exception e)
                    {
                        _browserLogger.Error("Failed to retrieve feature flag: " + e.Message);
                    }

                    if (!string.IsNullOrEmpty(trialBuildConfig))
                    {
                        // Integer flag: "0" gives Convert.ToBoolean(0) = false, so execution stays
                        // allowed; "1" or "2" give true and switch it off. Text such as "yes"
                        // fails TryParse and also switches it off.
                        if (int.TryParse(trialBuildConfig.Trim(), out int configVal))
                        {
                            canExecuteJavaScript = !Convert.ToBoolean(configVal);
                        }
                        else
                        {
                            _browserLogger.Error("Flag value is invalid. Defaulting to canExecuteJavaScript = false.");
                            canExecuteJavaScript = false;
                        }
                    }
                    else
                    {
                        _browserLogger.Error("Flag is missing. Defaulting to canExecuteJavaScript = false.");
                        canExecuteJavaScript = false;
                    }
                }               
                    
                if(canExecuteJavaScript)
                {
                    // Every condition must hold: a browser, a ready main frame, a non-empty
                    // script, and a main frame that is neither disposed nor invalid.
                    if ((browser != null) && (browser.CanExecuteJavascriptInMainFrame) && (!string.IsNullOrEmpty(jsScript)) && (browser.GetMainFrame() != null) && (!browser.GetMainFrame().IsDisposed) && (browser.GetMainFrame().IsValid))
                    {
                        var jsResponse = browser.EvaluateScriptAsync(jsScript);
                        // Blocks the calling thread until the evaluation task completes. A failed
                        // evaluation, or one whose result is null, leaves retVal null.
                        jsResponse.Wait();
                        if ((jsResponse.Result != null) && (jsResponse.Result.Success == true) && (jsResponse.Result.Result != null))
                        {
                            retVal = jsResponse.Result.Result.ToString();
                        }
                    }
                }
                else
                {
                    _browserLogger.Info("JavaScript execution disabled (trial build). Skipping execution.");
                    // A caller expecting JSON gets an empty object instead of null when execution
                    // is switched off.
                    retVal = "{}";
                }
            }
            catch (Exception e)
            {
                // Any exception, including one raised by the wait, is logged and the method
                // returns null.
                _browserLogger.Error($"CefBrowserControl::EvaluateJavaScriptSync Exception occurred, trace={e.StackTrace}");
            }
            return retVal;
        }
        /*
        * Evaluate java script asynchronously and return back control immediately. 
        * For not used in Adapter for this moment. 
        */
        public Task EvaluateJavaScriptAsync(string jsScript)
        {
            // Returns a null Task when the preconditions fail, so callers must check for null
            // before awaiting.
            Task<JavascriptResponse> jsResponse = null;
            if ((browser != null) && (browser.CanExecuteJavascriptInMainFrame) && (!string.IsNullOrEmpty(jsScript)))
            {
                jsResponse = browser.EvaluateScriptAsync(jsScript);
            }
            return jsResponse;
        }

        // dispose CEF browser reletaed resource exclicitly
        public void DisposeBrowser()
        {
            // Optionally clears cookies, then disposes the browser. Unlike Dispose, it leaves the
            // requestContextMap entry in place.
            if (browser != null && !browser.IsDisposed)
            {
                string clearCookesOnClose = "false";
                try
                {
                    // A null Config or a failed lookup falls back to "false" through the catch
                    // below.
                    dynamic clearCookesOnClose_CEFPlatformVal = CefPlatform.Config.FirstOrDefault(x => string.Equals(x.Key, "ClearCookiesOnClose", System.StringComparison.OrdinalIgnoreCase)).Value;
                    if (clearCookesOnClose_CEFPlatformVal != null)
                    {
                        clearCookesOnClose = clearCookesOnClose_CEFPlatformVal.ToString();
                    }
                }
                catch (Exception)
                {
                    clearCookesOnClose = "false";
                }
                // Case-insensitive but not trimmed, so "TRUE" clears cookies while " true" does
                // not.
                if (String.Compare(clearCookesOnClose,"true",true) == 0)
                {
                    // Null url and name make DeleteCookies remove every cookie in this browser's
                    // context. A context shared through requestContextMap loses them for every
                    // browser using it.
                    browser.GetCookieManager(null).DeleteCookies(null, null);
                }

                browser.Dispose();
            }
        }

        /*
        * Dispose CEF browser control. 
        */
        public void Dispose()
        {
            // Remove request context from request context Map.
            if (!string.IsNullOrEmpty(_browserInstanceId))
            {
                // A later browser naming this id as its previous one will now get a fresh context.
                // Other ids mapped to the same context keep it.
                requestContextMap?.Remove(_browserInstanceId);
            }

            // Skipped when DisposeBrowser has already disposed the browser.
            if ((browser != null) && (!browser.IsDisposed))
            {
                browser.Dispose();
            }
        }

        /*
        * This is call back method when Adapter load successfully CEF config params from _cefOption json.
        */
        public void SetOptions(string options)
        {
            // Parses the JSON into an ExpandoObject; keys are then matched exactly, so
            // "keyboardhandlerrequired" would not be found.
            dynamic eo = JsonConvert.DeserializeObject<ExpandoObject>(options, new ExpandoObjectConverter());
            string keyBoardHandler = getValueAgainstKeyFromExpando(eo, _KeyBoardHandlerRequired);
            // Needs the browser to exist already; setKeyBoardHandler does nothing while it is
            // null.
            if (!string.IsNullOrEmpty(keyBoardHandler) && Boolean.TryParse(keyBoardHandler, out bool keybrdHandler) && keybrdHandler == true)
            {
                setKeyBoardHandler();
            }
            eo = JsonConvert.DeserializeObject<ExpandoObject>(options, new ExpandoObjectConverter());
            string fileDownlaod = getValueAgainstKeyFromExpando(eo, _EnableFileDownload);
            if (!string.IsNullOrEmpty(fileDownlaod))
            { 
                // Only ever turns downloads on. SetBrowserOptions can also turn them on with "y";
                // neither path turns them off.
                if (Boolean.TryParse(fileDownlaod.ToLower(), out bool enablefileDownload) && enablefileDownload == true)
                {
                    IsFileDownloadEnabled = true;
                }
            }
        }


        /// <summary>
        /// Assigns the keyboard-shortcut handler only when the browser exists.
        /// </summary>
        private void setKeyBoardHandler()
        {
            if (browser != null)
            {
                browser.KeyboardHandler = new CefKeyboardShotcutsHandler();
            }
        }

        /// <summary>
        /// A missing key or a null value both give an empty string, which callers treat as not
        /// enabled.
        /// </summary>
        private string getValueAgainstKeyFromExpando(ExpandoObject browserParams, string key)
        {
            object value = null;
            string retVal = string.Empty;
            if (((IDictionary<string, object>)browserParams).TryGetValue(key, out value))
            {
                if (value != null)
                {
                    retVal = value.ToString();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Visits every cookie in the browser's cookie manager, waits for the visit when it
        /// started, and returns the value of the first cookie whose name matches. Returns an empty
        /// string when none match. Needs a created browser.
        /// </summary>
        public string getCookies(String cookieKey)
        {
            var cookieManager = browser.GetCookieManager(null);
            CookieVisitor visitor = new CookieVisitor();
            if (cookieManager.VisitAllCookies(visitor))
            {
                visitor.WaitForAllCookies();
            }
            foreach (System.Tuple<string, string> pair in visitor.NamesValues)
            {
                // String.CompareTo is culture-sensitive and case-sensitive, so "SID" does not
                // match "sid".
                if (pair.Item1.CompareTo(cookieKey) == 0)
                {
                    return pair.Item2;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Finds the JsObjects entry case-insensitively and reports whether any value contains
        /// "ActiveX". A non-null entry that is not an ExpandoObject makes the cast throw.
        /// </summary>
        private bool IsJSObjectActiveX(ExpandoObject browserparams)
        {
            
            dynamic jsObjs = (ExpandoObject)browserparams.FirstOrDefault(x => string.Equals(x.Key, "JsObjects", System.StringComparison.OrdinalIgnoreCase)).Value;
            if (jsObjs != null)
            {
                foreach (var jsObj in jsObjs)
                {
                    if (jsObj.Value.Contains("ActiveX"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Turns option values into flags and toolbar layout. Flags are only ever set, never
        /// cleared, so a second call adds to the first. Order matters: the workflow flag is read
        /// before ReadGenericBrowserPlatformConfigs uses it, the address bar before SSL support,
        /// and the window type before the title-bar options.
        /// </summary>
        public void SetBrowserOptions(Object options)
        {
            // A value that is not an ExpandoObject makes this cast throw; a null value returns
            // early.
            var browserParams = (System.Dynamic.ExpandoObject)options;
            if (browserParams == null)
            {
                return;
            }

            string workflowRequirelocalFileAccess = GetBrowserParam(browserParams, _WorkflowRequirelocalFileAccess);
            // Exact, case-sensitive "y"; "Y" leaves local file access off.
            if (string.Equals(workflowRequirelocalFileAccess, "y"))
            {
                _workflowRequirelocalFileAccess = true;
            }

            string strBrowserExpVal = GetBrowserParam(browserParams, _EnableBrowserExperience);
            if (string.Equals(strBrowserExpVal, "True", System.StringComparison.OrdinalIgnoreCase))
            {
                _isBrowserExperience = true;
                ReadGenericBrowserPlatformConfigs();
            }

            string strPassWindowOpenerVal = GetBrowserParam(browserParams, _PassWindowOpener);
            if (string.Equals(strPassWindowOpenerVal, "y", System.StringComparison.OrdinalIgnoreCase))
            {
                _isPassWindowOpenerEnabled = true;
            }

            string strDisableBrowserCloseAfterDownloadValue = GetBrowserParam(browserParams, _DisableBrowserCloseAfterDownload);
            if (string.Equals(strDisableBrowserCloseAfterDownloadValue, "y", System.StringComparison.OrdinalIgnoreCase))
            {
                _isBrowserCloseBrowserAfterDownloadDisabled = true;
            }

            // Browser-experience mode, or any JsObjects entry naming an ActiveX object, keeps .NET
            // member names unchanged for page script.
            if (_isBrowserExperience || IsJSObjectActiveX(browserParams))
            {
               //disable the default case conversion and let call happen as is. 
               browser.JavascriptObjectRepository.NameConverter = null;
            }

            // Process the display configuration params by user.
            string strProgressBarVal = GetBrowserParam(browserParams, _ShowProgressBar);
            // Display flags need the exact string "1"; a number or "true" leaves them off.
            if (string.Equals(strProgressBarVal, "1"))
            {
                _isProgressBarShown = true;
            }

            string strNavBarVal = GetBrowserParam(browserParams, _ShowNavigationBar);
            if (string.Equals(strNavBarVal, "1"))
            {
                _isNavigationBarShown = true;
            }

            string strAddressVal = GetBrowserParam(browserParams, _ShowAddressBar);
            if (string.Equals(strAddressVal, "1"))
            {
                _isAddressBarShown = true;
            }

            // The toolbar row collapses only when both the navigation and address parts are
            // hidden.
            if ((!_isNavigationBarShown) && (!_isAddressBarShown))
            {
                BrowserToolBarGrid.Height = 0;
            }

            string strStatusBarVal = GetBrowserParam(browserParams, _ShowStatusBar);
            // Anything but "1" collapses the status bar; the same key is read again below to set
            // _showStatusBar.
            if (!string.Equals(strStatusBarVal, "1"))
            {
                StatusBarGrid.Height = 0;
            }

            if (_isProgressBarShown)
            {
                BrowserProgressBar.DataContext = browser;
                // The progress bar spins while the browser's IsLoading is true.
                BrowserProgressBar.SetBinding(System.Windows.Controls.ProgressBar.IsIndeterminateProperty, new System.Windows.Data.Binding("IsLoading"));
            }
            else
            {
                BrowserProgressBar.Height = 0;
                ProgressBarGrid.Height = 0;
            }
            if (_isNavigationBarShown)
            {
                BackBtn.DataContext = browser;
                // Back and Forward are enabled or disabled by the browser's CanGoBack and
                // CanGoForward.
                BackBtn.SetBinding(System.Windows.Controls.Button.IsEnabledProperty, new System.Windows.Data.Binding("CanGoBack"));
                ForwardBtn.DataContext = browser;
                ForwardBtn.SetBinding(System.Windows.Controls.Button.IsEnabledProperty, new System.Windows.Data.Binding("CanGoForward"));
            }

            if (_isAddressBarShown)
            {
                Address.DataContext = browser;
                // TextBox.Text binds two-way by default, so an edit committed when the box loses
                // focus is written to browser.Address and loads that page.
                Address.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("Address"));
            }
            else
            {
                // Hidden keeps the panel's layout space, unlike a zero height; copying the address
                // is disabled with it.
                AddressPanel.Visibility = System.Windows.Visibility.Hidden;
                CopyBtn.IsEnabled = false;
            }

            string sslCertVal = GetBrowserParam(browserParams, _SSLCertSupported);
            // The SSL padlock icons need the address bar, because without it updateSSLIcon is
            // never reached.
            if ((_isAddressBarShown) && (string.Equals(sslCertVal, "1")))
            {
                _sslCertSupported = true;
            }

            string strModalWindowType = GetBrowserParam(browserParams, _WindowType);
            // "Modal" and "Callout" in any case both count as a modal window; this flag also goes
            // to the life-span handler and to onPagePopUp.
            if ((string.Equals(strModalWindowType, "Modal", System.StringComparison.CurrentCultureIgnoreCase)) || (string.Equals(strModalWindowType, "Callout", System.StringComparison.CurrentCultureIgnoreCase)))
            {
                _isModalWindow = true;
            }

            string strHideModalTitleBarVal = GetBrowserParam(browserParams, _HideModalTitleBar);
            // Hiding the title bar applies only to modal windows and needs the exact lower-case
            // "true".
            if (_isModalWindow && string.Equals(strHideModalTitleBarVal, "true"))
            {
                _hideModalTitleBar = true;
            }

            string titleChangeSupported = GetBrowserParam(browserParams, _TitleChangeSupported);
            // Title tracking is refused when the modal title bar is hidden, so Navigate never
            // subscribes TitleChanged in that case.
            if ((_hideModalTitleBar == false) && (string.Equals(titleChangeSupported, "1")))
            {
                _titleChangeSupported = true;
            }

            if (string.Equals(GetBrowserParam(browserParams, _ShowStatusBar), "1"))
            {
                _showStatusBar = true;
            }

            if (string.Equals(GetBrowserParam(browserParams, _DownloadAnimationSupported), "1"))
            {
                _downloadAnimationSupported = true;
            }
            else
            {
                // Without download animation, the download card area takes no space.
                DownloadProgressGrid.Height = 0;
            }
            // "y" here, or "true" through SetOptions, turns downloads on; Navigate installs the
            // download handler only when this is set.
            if (string.Equals(GetBrowserParam(browserParams, _EnableFileDownload), "y"))
            {
                IsFileDownloadEnabled = true;
            }

            if (string.Equals(GetBrowserParam(browserParams, _SaveAsPdf), "y"))
            {
                // The PDF flag is static, so every control sees it; each control still needs its
                // own _canCallConvertToPDF before FrameLoadEndEventListener converts.
                CefPdfHandler.CDRSaveAsPDFFlag = true;
                _canCallConvertToPDF = true;
            }
            // Empty when absent or not a string; returned by getPostCallData.
            _postData = GetBrowserParam(browserParams, _PostData);
        }

        /// <summary>
        /// Case-insensitive key lookup. A value that is not a string, such as a boxed number, gives
        /// an empty string, so ShowStatusBar passed as the number 1 leaves the status bar hidden.
        /// </summary>
        private string GetBrowserParam(System.Dynamic.ExpandoObject browserparams, string key)
        {
            string val = string.Empty;
            
            if (browserparams == null)
            {
                return val;
            }
            var fetchedVal = browserparams.FirstOrDefault(x => string.Equals(x.Key, key, System.StringComparison.OrdinalIgnoreCase)).Value;
            if (!(fetchedVal is string))
            { 
                return val;
            }
            val = (string)fetchedVal;
            return val;
        }

        /*
        * Call back on browser title change
        */
        private void Browser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The host callback receives the title by ref and may rewrite it before it is applied.
            // The new title goes to the grandparent window of the CEF handle when there is one,
            // otherwise to the CEF window itself. Only subscribed by Navigate, after
            // _browserCallBack has been stored.
            string windowTitle = e.NewValue.ToString();
            IntPtr handle = browser.GetBrowserHost().GetWindowHandle();
            // Call back AppShellBrowser to change browser title
            _browserCallBack.onBrowserTitleChanged(ref windowTitle);

            if (handle != IntPtr.Zero)
            {
                // GetParent returns zero when there is no parent, and a zero handle passed back in
                // also gives zero, so one missing level falls back to the else branch.
                IntPtr parentHandle = GetParent(GetParent(handle));
                if (parentHandle != IntPtr.Zero)
                {
                    SetWindowText(parentHandle, windowTitle);
                }
                else
                {
                    SetWindowText(handle, windowTitle);
                }
            }
        }
        /// <summary>
        /// Same as the Refresh button: reloads without skipping the cache.
        /// </summary>
        public void Refresh()
        {
            Reload(false);
        }
        /*
        * Call back on browser status message change
        */
        private void Browser_OnStatusMessage(object sender, StatusMessageEventArgs e)
        {
            // Call back AppShellBrowser to set status bar
            String statusMessage = e.Value;
            // Shown only when the status bar is enabled; Navigate subscribes this event only in
            // that case too.
            onStatusMessageChange(statusMessage);
        }

        //Listener interface for IBrowserCallback
        public void onPageLoading()
        {
            // Dispatcher.Invoke runs the change synchronously on the control's UI thread, so any
            // thread may call this. The Stop button replaces Refresh while a page loads.
            if (_isNavigationBarShown)
            {
                this.Dispatcher.Invoke(() =>
                {
                    RefreshBtn.Visibility = System.Windows.Visibility.Hidden;
                    StopBtn.Visibility = System.Windows.Visibility.Visible;
                });
            }
            //Call back AppShellBrowser
            if (_browserCallBack != null)
            {
                _browserCallBack.onPageLoading();
            }
        }

        /// <summary>
        /// Returns true whenever the host callback returns true, and then skips the redirect step.
        /// Otherwise, if the callback set redirected to a different non-empty URL, the browser goes
        /// there and the method returns false. For example, url "a" with redirected "b" sets
        /// Address to "b".
        /// </summary>
        public bool onBeforeNavigate(String url, ref String redirected)
        {
            //Call back AppShellBrowser
            if (_browserCallBack != null)
            {
                if (_browserCallBack.onBeforeNavigate(url, ref redirected) == true)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(redirected) && (!redirected.Equals(url)))
            {
                browser.Address = redirected;
            }

            return false;
        }
        public void onPageLoaded()
        {
            // Restores Refresh and hides Stop once loading ends; onPageLoadError does the same on
            // failure.
            if (_isNavigationBarShown)
            {
                this.Dispatcher.Invoke(() =>
                {
                    RefreshBtn.Visibility = System.Windows.Visibility.Visible;
                    StopBtn.Visibility = System.Windows.Visibility.Hidden;
                });
            }
            //Call back AppShellBrowser
            if (_browserCallBack != null)
            {
                _browserCallBack.onPageLoaded();
            }
        }
        public void onPageLoadError(String error, String url)
        {
            if (_isNavigationBarShown)
            {
                this.Dispatcher.Invoke(() =>
                {
                    RefreshBtn.Visibility = System.Windows.Visibility.Visible;
                    StopBtn.Visibility = System.Windows.Visibility.Hidden;
                });
            }
            //Call back AppShellBrowser
            if (_browserCallBack != null)
            {
                _browserCallBack.onPageLoadError(error, url);
            }
        }
        private void Back_Clicked(object sender, RoutedEventArgs e)
        {
            browser?.Back();
        }
        private void Forward_Clicked(object sender, RoutedEventArgs e)
        {
            browser?.Forward();
        }
        private void Stop_Clicked(object sender, RoutedEventArgs e)
        {
            browser?.Stop();
        }
        /// <summary>
        /// Uses the cache, like Refresh; only Reload(true) would skip it.
        /// </summary>
        private void Refresh_Clicked(object sender, RoutedEventArgs e)
        {
            Reload(false);
        }
        private void Print_Clicked(object sender, RoutedEventArgs e)
        {
            // Opens the browser's print flow and records the click through the logger's Track
            // call.
            browser?.Print();
            _browserLogger.Track($" Browser Print clicked");
        }

        #region public utility methods
        /**
         * status message on browser control panel
         */
        public void onStatusMessageChange(string statusMessage)
        {
            // A no-op unless the status bar is enabled; the text update is marshalled to the UI
            // thread.
            if (_showStatusBar)
            {
                this.Dispatcher.Invoke(() =>
                {
                    StatusBarText.Text = statusMessage;
                });
            }
        }
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (browser != null)
            {
                // Copies the current address through the clipboard's data-object API.
                Clipboard.SetDataObject(browser.Address);
            }
        }

        //Listener interface for IBrowserCallback
        public void updateSSLCertVal(bool isHttps, bool isValid)
        {
            // Stored even without SSL icon support, because areQBResourcesAllowedForPage reads
            // both values.
            _isHTTPS = isHttps;
            _isValidSSLCert = isValid;

            if (!_sslCertSupported)
            {
                return;
            }
            updateSSLIcon();
        }
        /// <summary>
        /// Makes exactly one of three icons visible and enabled: secure for HTTPS with a valid
        /// certificate, insecure HTTPS for an invalid certificate, and insecure HTTP otherwise.
        /// </summary>
        private void updateSSLIcon()
        {
            if (!_sslCertSupported)
            {
                return;
            }

            if (_isHTTPS == true)
            {
                if (_isValidSSLCert)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        HTTPSSecureBtn.IsEnabled = true;
                        HTTPSSecureBtn.Visibility = System.Windows.Visibility.Visible;
                        HTTPSInSecureBtn.IsEnabled = false;
                        HTTPSInSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                        HTTPInSecureBtn.IsEnabled = false;
                        HTTPInSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        HTTPSSecureBtn.IsEnabled = false;
                        HTTPSSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                        HTTPSInSecureBtn.IsEnabled = true;
                        HTTPSInSecureBtn.Visibility = System.Windows.Visibility.Visible;
                        HTTPInSecureBtn.IsEnabled = false;
                        HTTPInSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                    });
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    HTTPSSecureBtn.IsEnabled = false;
                    HTTPSSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                    HTTPSInSecureBtn.IsEnabled = false;
                    HTTPSInSecureBtn.Visibility = System.Windows.Visibility.Hidden;
                    HTTPInSecureBtn.IsEnabled = true;
                    HTTPInSecureBtn.Visibility = System.Windows.Visibility.Visible;
                });
            }
        }
        public bool isModalWindow()
        {
            return _isModalWindow;
        }
        #endregion


        #region private properties


        /// <summary>
        /// Supplied by the constructor and used for every log call, so it must not be null.
        /// </summary>
        private IBrowserLogger _browserLogger = null;
        private IBrowserCoreHost _host = null;
        /// <summary>
        /// Set in Navigate; until then the forwarding callbacks below skip the host.
        /// </summary>
        private IBrowserCallback _browserCallBack = null;
        private Dictionary<string, Type> _jsNameType = null;

        /// <summary>
        /// Run by LoadingObjectEventListener after each finished load.
        /// </summary>
        private string _postloadingJsScript = null;

        /// <summary>
        /// When true, areQBResourcesAllowedForPage allows every page without checking HTTPS or the
        /// whitelist.
        /// </summary>
        private bool _defaultAllowQBResourceAccess;
        private bool _defaultAllowQBActiveXAccess;

        private bool _isBrowserExperience = false;
        private bool _isProgressBarShown = false;
        private bool _isNavigationBarShown = false;
        private bool _isAddressBarShown = false;
        private bool _titleChangeSupported = false;
        private bool _hideModalTitleBar = false;
        /// <summary>
        /// Both start as true and change only through updateSSLCertVal, so before any report a page
        /// counts as valid HTTPS.
        /// </summary>
        private bool _isValidSSLCert = true;
        private bool _isHTTPS = true;
        private bool _sslCertSupported = false;
        private bool _downloadAnimationSupported = false;
        private bool _showStatusBar = false;
        private bool _isPassWindowOpenerEnabled = false;
        private bool _isBrowserCloseBrowserAfterDownloadDisabled = false;
        /// <summary>
        /// The download list keeps at most this many cards; beforeDownloading trims the oldest.
        /// </summary>
        private int _MaxNumDownloadCardSupported = 5;
        private bool _isModalWindow = false;
        private String _postData = String.Empty;
        private string _browserInstanceId = string.Empty;
        /// <summary>
        /// Cached outcome of the whitelist or consent check for _currentPageURL, reused until
        /// Browser_AddressChanged clears the processed flags.
        /// </summary>
        private bool _isNavigatedURLWhitelisted = false;
        private bool isURLProcessedForSensitiveResourceCheck = false;
        private bool isURLProcessedForActiveXCheck = false;
        /// <summary>
        /// Null until platform config supplies a list; null means no host is whitelisted.
        /// </summary>
        private HashSet<string> _whitelistedDomains = null;
        private string _currentPageURL = null;
        /// <summary>
        /// Set by the saveAsPdf option; needed together with the static PDF flag.
        /// </summary>
        private bool _canCallConvertToPDF = false;
        /// <summary>
        /// Compared with the value from WPFNativeBridge.GetLocale in EvaluateJavaScriptSync.
        /// </summary>
        private const int LOCALE_CA = 1;

        #endregion

        #region download handling


        private ObservableCollection<CefDownloadElement> _downloadItemsList;
        // number of downloads in progress
        private bool _anyDownloadInProgress;

        /// <summary>
        /// Text of the ActiveX consent dialog shown by GetUserConsentForActiveXAccess.
        /// </summary>
        private const string ACTIVEX_USER_CONSENT_MSG = @"The website you are trying to visit want to access your company data. Are you sure you want to continue? Click 'Yes' to confirm";

        public ObservableCollection<CefDownloadElement> DownloadItemsList
        {
            get
            {
                if (_downloadItemsList == null)
                {
                    _downloadItemsList = new ObservableCollection<CefDownloadElement>();
                }

                return _downloadItemsList;
            }

            set
            {
                // Reference comparison; the collection is replaced only when a different instance
                // is assigned.
                if (_downloadItemsList != value)
                {
                    _downloadItemsList = value;
                }
            }
        }

        /// <summary>
        /// Adds a card for the new download at the top and trims from the bottom to
        /// _MaxNumDownloadCardSupported. With five cards, a sixth is inserted at index 0 and the
        /// oldest at index 5 is removed. Hiding the list is disabled while downloading.
        /// </summary>
        public void beforeDownloading(CefSharp.DownloadItem downloadItem)
        {
            CefDownloadElement newDownloadItem = new CefDownloadElement(downloadItem);
            newDownloadItem.DownloadFileName = downloadItem.SuggestedFileName;
            this.Dispatcher.Invoke(() =>
            {
                DownloadItemsList.Insert(0, newDownloadItem);
                HideDownloadProgressBtn.IsEnabled = false;
                DownloadProgressGrid.Height = 45;
                DownloadProgressGrid.Visibility = System.Windows.Visibility.Visible;
                while (DownloadItemsList.Count > _MaxNumDownloadCardSupported)
                {
                    DownloadItemsList.RemoveAt(DownloadItemsList.Count - 1);
                }
            });
            // Set after the synchronous UI update, and read by CanCloseBrowser.
            _anyDownloadInProgress = true;
        }



        /// <summary>
        /// The unit comes from TotalBytes: 1,000,000 bytes or more uses Mb with divisor 1,000,000,
        /// anything smaller uses Kb with 1000. Division is integer, so 1,200,000 of 2,500,000 bytes
        /// shows "1Mb of 2Mb", and a 999-byte file shows "0Kb of 0Kb". No update is made until some
        /// bytes arrive.
        /// </summary>
        public void onDownloadProgress(CefSharp.DownloadItem downloadItem)
        {
            int currIdx;
            long recvdSize, totalSize;
            string fileSizeUnit = "Kb";
            long fileSizeDiv = 1000;
            if ((downloadItem.TotalBytes / 1000000.0) >= 1.0)
            {
                fileSizeUnit = "Mb";
                fileSizeDiv = 1000000;
            }
            if (downloadItem.ReceivedBytes > 0)
            {
                totalSize = downloadItem.TotalBytes / fileSizeDiv;
                recvdSize = downloadItem.ReceivedBytes / fileSizeDiv;
      
                // -1 when no card has this download id, for example after the card was trimmed or
                // cleared; that case is only logged.
                currIdx = findIteminDownloadList(downloadItem);
                if (currIdx >= 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        DownloadItemsList[currIdx].IsDownloading = true;
                        DownloadItemsList[currIdx].IsDownloadComplete = false;
                        DownloadItemsList[currIdx].SuggestedFileName = downloadItem.SuggestedFileName;
                        if(!string.IsNullOrEmpty(downloadItem.SuggestedFileName))
                        {
                            DownloadItemsList[currIdx].DownloadFileName = downloadItem.SuggestedFileName;
                        }

                        // The full path replaces the suggested name once CEF knows it, and only
                        // then is the size text filled in.
                        if (!string.IsNullOrEmpty(downloadItem.FullPath))
                        {
                            DownloadItemsList[currIdx].DownloadFileName = downloadItem.FullPath;   
                            DownloadItemsList[currIdx].DownloadProgressStr = recvdSize.ToString() +
                                                                             fileSizeUnit + " of " +
                                                                             totalSize.ToString() + fileSizeUnit;
                        }
                        DownloadProgressGrid.Visibility = System.Windows.Visibility.Visible;
                        // NaN height lets the grid size itself to its cards.
                        DownloadProgressGrid.Height = System.Double.NaN;
                        HideDownloadProgressBtn.IsEnabled = false;
                    });
                }
                else
                {
                    _browserLogger.Warning("AppShellBrowser: No download found !");
                }
            }
        }
        /// <summary>
        /// Shows the download-in-progress message; DownloadInProgressMessageOK_Click hides it
        /// again.
        /// </summary>
        public void showStopCurrentDownload()
        {
            this.Dispatcher.Invoke(() =>
            {
                DownloadMessageGrid.Width = System.Double.NaN;
                DownloadMessageGrid.Visibility = System.Windows.Visibility.Visible;
            });
        }
        public void onDownloadCompleted(CefSharp.DownloadItem downloadItem)
        {
            int currIdx = findIteminDownloadList(downloadItem);

            // The flag is a single boolean, so any completion clears it regardless of other cards
            // still downloading.
            if (_anyDownloadInProgress)
            {
                _anyDownloadInProgress = false;
            }
            if (currIdx >= 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    DownloadItemsList[currIdx].IsDownloading = false;
                    DownloadItemsList[currIdx].IsDownloadComplete = true;
                    DownloadItemsList[currIdx].FullPath = downloadItem.FullPath;
                    // The size text collapses and the card shows the saved full path as its name.
                    DownloadItemsList[currIdx].DownloadProgressStrHt = 0;
                    DownloadItemsList[currIdx].DownloadFileName = downloadItem.FullPath;
                    HideDownloadProgressBtn.IsEnabled = true;

                });
            }
            _browserLogger.Track("AppShellBrowser:: Download Completed Url - " + downloadItem.OriginalUrl);
        }
        public void onDownloadCancelled(CefSharp.DownloadItem downloadItem)
        {
            int currIdx = findIteminDownloadList(downloadItem);
            if (currIdx >= 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // The cancelled card is removed; the whole area collapses only when no cards
                    // remain.
                    DownloadItemsList.RemoveAt(currIdx);
                    HideDownloadProgressBtn.IsEnabled = true;
                    if (DownloadItemsList.Count == 0)
                    {
                        DownloadProgressGrid.Visibility = System.Windows.Visibility.Hidden;
                        DownloadProgressGrid.Height = 0;
                    }

                });
            }
            if (_anyDownloadInProgress)
            {
                _anyDownloadInProgress = false;
            }
        }
        /// <summary>
        /// Linear scan by download id with no early exit, so the last matching index wins; returns
        /// -1 when none match.
        /// </summary>
        private int findIteminDownloadList(CefSharp.DownloadItem downloadItem)
        {
            int idx = -1;
            for (int i = 0; i < DownloadItemsList.Count; i++)
            {
                if (downloadItem.Id == DownloadItemsList[i].Id)
                {
                    idx = i;
                }
            }
            return idx;
        }
        private void CancelDownloadMenu_Clicked(object sender, RoutedEventArgs e)
        {
            if (_downloadAnimationSupported)
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    // The handler cast assumes Navigate installed a CefDownloadHandler, which
                    // happens only when file download is enabled.
                    CefDownloadElement downloadElem = (CefDownloadElement)menuItem.DataContext;
                    if (downloadElem != null)
                    {
                        ((CefDownloadHandler)this.browser.DownloadHandler).cancelCurrentDownload(downloadElem.Id);
                    }
                }
            }
        }
        private void OpenDownloadPathMenu_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                CefDownloadElement mDownElem = ((CefDownloadElement)menuItem.DataContext);
                this.Dispatcher.Invoke(() =>
                {
                    // An empty or deleted path marks the card "Removed" and gives that text a
                    // visible height; otherwise the containing folder is opened through the shell.
                    if ((mDownElem.FullPath != "") && (System.IO.File.Exists(mDownElem.FullPath)))
                    {
                        System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(mDownElem.FullPath));
                    }
                    else
                    {
                        mDownElem.DownloadProgressStr = "Removed";
                        mDownElem.DownloadProgressStrHt = 20;
                    }
                });
            }
        }
        private void DownloadInProgressMessageOK_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                DownloadMessageGrid.Width = 0;
                DownloadMessageGrid.Visibility = System.Windows.Visibility.Hidden;
            });

        }
        /// <summary>
        /// Clears every card and collapses the area; downloads still running are not cancelled by
        /// this.
        /// </summary>
        private void HideDownloadProgressGrid_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                DownloadItemsList.Clear();
                DownloadProgressGrid.Height = 0;
                DownloadProgressGrid.Visibility = System.Windows.Visibility.Hidden;
            });
        }
        private void DownloadCardActionBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton btn = sender as System.Windows.Controls.Primitives.ToggleButton;
            ContextMenu contextMenu = btn.ContextMenu;
            contextMenu.PlacementTarget = btn;
            // The menu is closed first and reopened only when the toggle is checked, so a second
            // click closes it.
            contextMenu.IsOpen = false;
            if (btn.IsChecked.Value)
            {
                contextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// Returns true unless a download is in progress, in which case a blocking dialog owned by
        /// this control's window decides through ContinueBrowserClose.
        /// </summary>
        public bool CanCloseBrowser()
        {
            bool ret = true;
            if (_anyDownloadInProgress)
            {
                CefDownloadDialogOnBrowserClose msgBox = new CefDownloadDialogOnBrowserClose(this);
                msgBox.Owner = System.Windows.Window.GetWindow(this);
                msgBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                msgBox.ShowDialog();
                if (msgBox.ContinueBrowserClose == true)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }
        public string getPostCallData()
        {
            return _postData;
        }
        /*
         * Check if the given sensitive resources access is allowed for the current page.
         * This determination depends on config level settings for this workflow, whitelisted domain and http and https.
        */
        public bool areQBResourcesAllowedForPage(bool activeXCheck = false)
        {
            // The cached result is recomputed only when the URL has not been checked, or when an
            // ActiveX check is asked for and ActiveX has not been checked. An invalid or relative
            // URL makes new Uri throw, which the catch turns into false.
            lock (_sensitiveResourceCheckLock)
            {
                try
                {
                    if (!_defaultAllowQBResourceAccess)
                    {
                        if (!isURLProcessedForSensitiveResourceCheck || (activeXCheck && !isURLProcessedForActiveXCheck))
                        {
                            var currentUrl = _currentPageURL;
                            if (!String.IsNullOrWhiteSpace(currentUrl))
                            {
                                var url = new Uri(currentUrl);
                                string host = url.Host.ToString();
                                _isNavigatedURLWhitelisted = IsURLWhitelisted(host);
                                if (activeXCheck)
                                {
                                    // Consent is sought only when config allows ActiveX, the page
                                    // is valid HTTPS and the host is not already whitelisted. The
                                    // session set is checked first, then the user is asked, and a
                                    // grant is cached in _isNavigatedURLWhitelisted for later
                                    // checks on the same URL.
                                    if (_defaultAllowQBActiveXAccess && _isHTTPS && _isValidSSLCert && !_isNavigatedURLWhitelisted)
                                    {
                                        _isNavigatedURLWhitelisted = (IsActiveXAccessWhiteListed(host) || GetUserConsentForActiveXAccess(host));
                                    }
                                    isURLProcessedForActiveXCheck = true;
                                }
                            }
                            // Set even for a blank URL, so a blank address is not looked at again
                            // until the address changes.
                            isURLProcessedForSensitiveResourceCheck = true;
                        }
                
                        // && binds tighter than ||, so this reads: (valid HTTPS and whitelisted)
                        // or an allowed local cache file or a URL containing isLicensePage=true. A
                        // plain-HTTP page on a whitelisted host is refused unless one of the last
                        // two holds.
                        if (_isHTTPS && _isValidSSLCert && _isNavigatedURLWhitelisted || IsAcctCenterHTMLAllowed(_currentPageURL) || _currentPageURL.Contains("isLicensePage=true"))
                        {
                            return true;
                        }
                        _browserLogger.Error($"CefBrowserControl::areSensitiveResourcesAllowedForPage request denied for accessing a sensitive resource, url={_currentPageURL}, isHTTPS={_isHTTPS}, isValidSSL={_isValidSSLCert}, whitelisted={_isNavigatedURLWhitelisted}");
                        return false;
                    }
                    _browserLogger.Info("Allowing Sensitive resources due to config level setting");
                    return true;
                }
                catch(Exception e) 
                {
                    _browserLogger.Error($"CefBrowserControl::areSensitiveResourcesAllowedForPage Exception occurred, trace={e.StackTrace}");
                    return false;
                }
            }
        }
        /// <summary>
        /// Asks the download handler to cancel every card still marked as downloading; like
        /// CancelDownloadMenu_Clicked, it needs a CefDownloadHandler to be installed.
        /// </summary>
        public void cancelCurrentDownloads()
        {
            for (int i = 0; i < DownloadItemsList.Count; i++)
            {
                if((DownloadItemsList[i]!=null) && (DownloadItemsList[i].IsDownloading == true))
                {
                    ((CefDownloadHandler)this.browser.DownloadHandler).cancelCurrentDownload(DownloadItemsList[i].Id);
                }
            }
        }
        /// <summary>
        /// A host matches an entry exactly or as a subdomain, with leading dots on the entry
        /// ignored. Entry "corp.test" or ".corp.test" matches "corp.test" and "x.corp.test" but not
        /// "xcorp.test". The comparison is case-sensitive.
        /// </summary>
        private bool IsURLWhitelisted(string url)
        {
            if (_whitelistedDomains != null)
            {
                foreach (string whitelistedURL in _whitelistedDomains)
                {
                    if (url == whitelistedURL || url.EndsWith("." + whitelistedURL.TrimStart('.')))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private string GetAcctCenterAllowedPath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("file:///");
            sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
            return sb.ToString().Replace("\\", "/");
        }


        private bool IsAcctCenterHTMLAllowed(string localHTMLFile)
        {
            if (string.IsNullOrEmpty(localHTMLFile))
            {
                return false;
            }
            var localHTMLFileFromWhichNavigationHappens = localHTMLFile;
            var indexOfSplitter = localHTMLFileFromWhichNavigationHappens.IndexOf("?");
            if (indexOfSplitter != -1)
            {
                localHTMLFileFromWhichNavigationHappens = localHTMLFileFromWhichNavigationHappens.Substring(0, indexOfSplitter);
            }

            var indexOfLastSlash = localHTMLFileFromWhichNavigationHappens.LastIndexOf("/");
            if (indexOfLastSlash < 0)
            {
                return false;
            }
            var pathFromWhereHTMLisBeingNavigated = localHTMLFileFromWhichNavigationHappens.Substring(0, indexOfLastSlash);
            var acctCenterAllowedPath = GetAcctCenterAllowedPath();
            if (localHTMLFile.StartsWith("file://") && (pathFromWhereHTMLisBeingNavigated.Equals(acctCenterAllowedPath, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }
        public void LoadUrl(String url)
        {
            // Marshals onto the UI thread, so callers on other threads can navigate.
            this.Dispatcher.Invoke(() =>
            {
                browser.Address = url;
            });
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
            if (_browserCallBack != null)
            {
                // Forwarded unchanged to the host callback when one is set.
                _browserCallBack.ProcessCustomQBCommand(url, qbCmd, bModalWindow);
            }
        }
        /// <summary>
        /// Appends a "&amp;key=value" pair for each feature this window has off, so the popup opens
        /// with the same restrictions. "x?id=1" with downloads and the status bar off becomes
        /// "x?id=1&amp;EnableFileDownload=False&amp;ShowStatusBar=0". Without a host callback
        /// nothing happens.
        /// </summary>
        public void onPagePopUp(string url, bool isModalWindow)
        {
            if (_browserCallBack != null)
            {
                if(!IsFileDownloadEnabled)
                {
                    url += "&EnableFileDownload=False";
                }
                if(!_isProgressBarShown)
                {
                    url += "&ShowProgressBar=0";
                }
                if (!_isNavigationBarShown)
                {
                    url += "&ShowNavigationBar=0";
                }
                if (!_isAddressBarShown)
                {
                    url += "&ShowAddressBar=0";
                }
                if (!_titleChangeSupported)
                {
                    url += "&TitleChangeSupported=0";
                }
                if (_hideModalTitleBar)
                {
                    url += "&HideModalTitleBar=true";
                }
                if (!_downloadAnimationSupported)
                {
                    url += "&DownloadAnimationSupported=0";
                }
                if (!_showStatusBar)
                {
                    url += "&ShowStatusBar=0";
                }
                _browserCallBack.onPagePopUp(url, isModalWindow);


            }

        }
        /// <summary>
        /// Case-insensitive exact host match against the static set, so consent given in one
        /// control covers every control for the rest of the process.
        /// </summary>
        private bool IsActiveXAccessWhiteListed(string url)
        {
            if (_whitelistedActiveXDomains != null)
            {
                foreach (string activeXWhitelistedURL in _whitelistedActiveXDomains)
                {
                    if (url.ToLower().Equals(activeXWhitelistedURL.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Runs the dialog synchronously on the UI thread. Yes records the lower-cased host in the
        /// static set and returns true; No returns false. Any exception is logged and gives false.
        /// </summary>
        private bool GetUserConsentForActiveXAccess(string url)
        {
            bool retValue = false;
            try
            {
                this.Dispatcher?.Invoke(() =>
                {
                    MessageBoxResult confirmationResult;
                    do
                    {
                        confirmationResult = CustomMessageBoxExtended.ShowYesNoCancel(ACTIVEX_USER_CONSENT_MSG, "QuickBooks Warning", "Yes", "No", "Help", MessageBoxImage.Warning);
                        if (confirmationResult == MessageBoxResult.Yes)
                        {
                            _whitelistedActiveXDomains.Add(url.ToLower());
                            retValue = true;
                        }
                        else if (confirmationResult == MessageBoxResult.Cancel)
                        {
                            // The third button opens a help page through the shell, then the loop
                            // shows the dialog again until Yes or No is chosen.
                            Process.Start("https://help.example/QBDT_HELP/QBDTUrlRedirect.html?QBURL_ID=article000746");
                        }
                    }
                    while (confirmationResult == MessageBoxResult.Cancel);
                });
            }
            catch (Exception e)
            {
                _browserLogger.Error($"CefBrowserControl::GetUserConsentForActiveXAccess Exception occurred, trace={e.StackTrace}");
            }
            return retValue;
        }
        private void SSLPadLockBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                // The handle of the window hosting the button becomes the owner of the certificate
                // dialog.
                System.Windows.Interop.HwndSource source = System.Windows.PresentationSource.FromVisual(btn) as System.Windows.Interop.HwndSource;
                IntPtr btnHandle = IntPtr.Zero;
                if (source != null)
                {
                    btnHandle = source.Handle;

                    // The certificate is read and shown on the CEF UI thread. The catch below
                    // covers only the code that starts this task, not the work inside it.
                    var pageHandle = CefSharp.Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        var cert = browser.GetBrowserHost().GetVisibleNavigationEntry().SslStatus.X509Certificate;
                        if ((source != null) && btnHandle != IntPtr.Zero)
                        {
                            X509Certificate2UI.DisplayCertificate(cert, btnHandle);
                        }
                        else
                        {
                            X509Certificate2UI.DisplayCertificate(cert);
                        }
                    });
                }
            }

            catch
            {
                _browserLogger.Info("AppShellBrowser:: SSL certificate exceptions.");
            }
        }
        /// <summary>
        /// Lets outside code set the flag that CanCloseBrowser checks before allowing the window to
        /// close.
        /// </summary>
        public void setDownloadInProgress(bool isInProgress)
        {
            _anyDownloadInProgress = isInProgress;
        }

        #endregion
    }
}
