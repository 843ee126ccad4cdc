// Stand-in for CefSharp (Chromium, a browser engine, is not rebuilt): the other CefSharp 130.1 types that the
// adapter uses, each holding only the members it uses. Data classes are filled in by their callers, as in
// CefSharp. On Windows the CefSharp.Wpf package takes the place of this project.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using CefSharp.Event;
using CefSharp.JavascriptBinding;
using CefSharp.ModelBinding;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
    }

    public interface IBrowser
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
        IBrowserHost GetHost();
        void CloseBrowser(bool forceClose);
        void GoBack();
        void GoForward();
        void Reload(bool ignoreCache = false);
        void StopLoad();
    }

    public interface IBrowserHost
    {
        IntPtr GetWindowHandle();
        NavigationEntry GetVisibleNavigationEntry();
        void Print();
    }

    public interface IFrame
    {
        bool IsDisposed { get; }
        bool IsMain { get; }
        bool IsValid { get; }
        string Url { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IRequest
    {
        string Url { get; }
        ResourceType ResourceType { get; }
        string Method { get; set; }
        IPostData PostData { get; set; }
        void SetHeaderByName(string name, string value, bool overwrite);
    }

    public interface IPostData
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        byte[] Bytes { get; set; }
    }

    public class PostData : IPostData
    {
        private class PostDataElement : IPostDataElement
        {
            public byte[] Bytes { get; set; }
        }

        public IList<IPostDataElement> Elements { get; } = new List<IPostDataElement>();

        public void AddData(string data, Encoding encoding = null)
        {
            Elements.Add(new PostDataElement { Bytes = (encoding ?? Encoding.UTF8).GetBytes(data) });
        }
    }

    public interface IResourceRequestHandler
    {
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
    }

    public interface IRequestCallback
    {
        void Continue(bool allow);
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback
    {
        void Cancel();
    }

    public interface IJsDialogCallback
    {
        void Continue(bool success, string userInput = null);
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IWindowInfo
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void SetAsWindowless(IntPtr parentHandle);
    }

    public interface ICookieManager
    {
        bool DeleteCookies(string url = null, string name = null);
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    public interface IAuthCallback { }
    public interface ISslInfo { }
    public interface ISelectClientCertificateCallback { }
    public interface IResponse { }
    public interface IResponseFilter { }
    public interface IPopupFeatures { }
    public interface IBrowserSettings { }
    public interface IContextMenuParams { }
    public interface IRunContextMenuCallback { }
    public interface IDomNode { }
    public interface ICompletionCallback { }
    public interface IRequestContext { }

    public enum CefErrorCode
    {
        None = 0,
        Aborted = -3
    }

    public enum ResourceType
    {
        MainFrame = 0
    }

    public enum CefReturnValue
    {
        Continue = 1
    }

    public enum CefJsDialogType
    {
        Alert = 0,
        Confirm = 1
    }

    public enum KeyType
    {
        RawKeyDown = 0
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }

    public enum WindowOpenDisposition { }
    public enum CefTerminationStatus { }
    public enum CefMenuCommand { }
    public enum UrlRequestStatus { }

    public class JavascriptException { }
    public class FrameLoadStartEventArgs : EventArgs { }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
        public bool IsLoading { get; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(IBrowser browser, string value)
        {
            Browser = browser;
            Value = value;
        }

        public IBrowser Browser { get; }
        public string Value { get; }
    }

    public class DownloadItem
    {
        public int Id { get; set; }
        public string OriginalUrl { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class NavigationEntry
    {
        public SslStatus SslStatus { get; set; }
    }

    public class SslStatus
    {
        public X509Certificate2 X509Certificate { get; set; }
    }

    public class PdfPrintSettings
    {
        public bool DisplayHeaderFooter { get; set; }
        public string HeaderTemplate { get; set; }
        public string FooterTemplate { get; set; }
    }

    public class RequestContextSettings
    {
        public bool PersistSessionCookies { get; set; }
        public string CachePath { get; set; }
    }

    public class RequestContext : IRequestContext
    {
        /// <summary>
        /// The settings are dropped here. In CefSharp this constructor creates a separate Chromium
        /// request context that uses the given cache path and cookie-persistence setting.
        /// </summary>
        public RequestContext(RequestContextSettings settings)
        {
        }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder => new BindingOptions();
        public IMethodInterceptor MethodInterceptor { get; set; }
        public IPropertyInterceptor PropertyInterceptor { get; set; }
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
    }

    public static class Cef
    {
        /// <summary>
        /// CefSharp runs these tasks on the CEF UI thread; with no browser engine they run on the thread pool.
        /// </summary>
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        IJavascriptNameConverter NameConverter { get; set; }
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        void Register(string name, object objectToBind, bool isAsync = true, BindingOptions options = null);
    }
}

namespace CefSharp.JavascriptBinding
{
    public interface IJavascriptNameConverter { }
}

namespace CefSharp.Event
{
    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; }
        public string ObjectName { get; }
    }
}

namespace CefSharp.Handler
{
    public class ResourceRequestHandler : IResourceRequestHandler
    {
        CefReturnValue IResourceRequestHandler.OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);
        }

        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }
    }
}
