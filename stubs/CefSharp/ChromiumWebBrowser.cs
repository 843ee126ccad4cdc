// Stand-in for CefSharp.Wpf.ChromiumWebBrowser (CefSharp 130.1): a plain WPF control with the members that the
// adapter uses. It embeds no Chromium, so it shows no page: what needs the browser engine does nothing, or
// completes with an unsuccessful result; no page, script result or cookie is made up. On Windows the
// CefSharp.Wpf package takes its place.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CefSharp.Event;
using CefSharp.JavascriptBinding;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private class ObjectRepository : IJavascriptObjectRepository
        {
            public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
            public IJavascriptNameConverter NameConverter { get; set; }
            public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

            /// <summary>
            /// Nothing is kept, so no object is bound to pages, unlike CefSharp, which registers it
            /// for script access.
            /// </summary>
            public void Register(string name, object objectToBind, bool isAsync = true, BindingOptions options = null)
            {
            }
        }

        private class CookieManager : ICookieManager
        {
            public bool DeleteCookies(string url = null, string name = null)
            {
                return false;
            }

            public bool VisitAllCookies(ICookieVisitor visitor)
            {
                return false;
            }
        }

        public string Address { get; set; }
        public string Title { get; }
        public bool IsLoading { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
        public bool CanExecuteJavascriptInMainFrame { get; }
        public bool IsDisposed { get; private set; }
        public IRequestContext RequestContext { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new ObjectRepository();

        public IDownloadHandler DownloadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }

        /// <summary>
        /// These events are never raised in this stub, unlike CefSharp, which raises them as pages
        /// load and change.
        /// </summary>
        public event DependencyPropertyChangedEventHandler AddressChanged;
        public event DependencyPropertyChangedEventHandler TitleChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public void Back() { }
        public void Forward() { }
        public void Stop() { }
        public void Reload(bool ignoreCache = false) { }
        public void Print() { }
        public void ShowDevTools() { }
        public void SetAsPopup() { }
        public void ExecuteScriptAsync(string script) { }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine to run the script" });
        }

        public IFrame GetMainFrame()
        {
            return null;
        }

        public IBrowserHost GetBrowserHost()
        {
            return null;
        }

        public ICookieManager GetCookieManager(ICompletionCallback callback = null)
        {
            return new CookieManager();
        }

        public Task WaitForRenderIdleAsync(int idleTimeInMs = 500, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task<bool> PrintToPdfAsync(string path, PdfPrintSettings settings = null)
        {
            return Task.FromResult(false);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
