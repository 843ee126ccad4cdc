using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using CefSharp.ModelBinding;
using System.Reflection.Emit;
using CefSharp;
using System.Windows.Controls;
using CefSharp.Wpf;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    /// <summary>
    /// Controls how HTTP navigation and resource requests are handled.
    /// </summary>
    class CefRequestHandler : IRequestHandler
    {
        /// <summary>
        /// These prefixes are matched as substrings in OnBeforeBrowse.
        /// </summary>
        public static readonly string QBKS = "qbks:";
        public static readonly string QBKS2 = "qbks2:";
        private IBrowserLogger _browserLogger;
        private ICefBrowserEventHandler browserCallback;
        private bool isPostDataHandlerUsedOnce;
        #region Constructor

        public CefRequestHandler(ICefBrowserEventHandler browserEventHandler, IBrowserLogger browserLogger)
        {
            browserCallback = browserEventHandler;
            _browserLogger = browserLogger;
        }

        #endregion Constructor


        public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return false;
        }

        public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return false;
        }

        /// <summary>
        /// Called on the CEF IO thread when the browser needs credentials from the user.
        /// </summary>
        /// <param name="isProxy">Indicates whether the host is a proxy server. </param>
        /// <param name="host">Hostname of the requested resource.</param>
        /// <param name="port">Port number of the requested resource.</param>
        /// <param name="realm">Realm of the authentication challenge.</param>
        /// <param name="scheme">Scheme name for the requested resource.</param>
        /// <param name="callback">Callback used to supply the credentials.</param>
        /// <returns>Return true to continue the request and call <see cref="AuthCallback.Continue" /> when the authentication information is available. Return false (0) to cancel the request.</returns>
        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Called on the CEF IO thread to optionally filter resource response content.
        /// </summary>
        public IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        /// <summary>
        /// Called on the CEF UI thread before browser navigation.
        /// </summary>
        /// <returns>True to cancel the navigation; false to allow it.</returns>
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            bool ret = false;
            // Only main-frame navigations are inspected. Subframe and subresource requests pass
            // straight through.
            if (request != null && request.ResourceType == ResourceType.MainFrame)
            {
                if (request.Url == null)
                {
                    // A request with no URL is allowed without consulting the host.
                    return false;
                }

                string redirected = string.Empty;
                (chromiumWebBrowser as ChromiumWebBrowser)?.Dispatcher.Invoke(new Action(() =>
                {
                    ret = browserCallback.onBeforeNavigate(request.Url, ref redirected);
                }));
                if (ret)
                {
                    // The host handler vetoed the navigation, so true cancels it.
                    return true;
                }

                // While a save-as-PDF is pending, an ordinary navigation is allowed at once and
                // skips the command and SSL handling below. A qbks or qbks2 URL clears the flag
                // and is handled as a command.
                if (CefPdfHandler.CDRSaveAsPDFFlag)
                {
                    if (!request.Url.Contains(QBKS) && !request.Url.Contains(QBKS2))
                    {
                        CefPdfHandler.CDRSaveAsPDFFlag = true;
                        return false;
                    }
                    else
                    {
                        CefPdfHandler.CDRSaveAsPDFFlag = false;
                    }
                }

                // "qbks:" is not a substring of "qbks2:", so both must be tested. They match
                // anywhere in the URL. Such URLs are never navigated to, because returning true
                // cancels them.
                if (request.Url.Contains(QBKS) || request.Url.Contains(QBKS2))
                {
                    if (request.Url.Contains("RefreshURL=true"))
                    {
                        // The reload bypasses the cache and happens before the command is
                        // processed.
                        browser.Reload(true);
                    }
                    // When the page check fails, the command is not run, only logged, and the
                    // navigation is still cancelled.
                    if (browserCallback.areQBResourcesAllowedForPage(false))
                    {
                        (chromiumWebBrowser as ChromiumWebBrowser)?.Dispatcher.Invoke(new Action(() =>
                        {
                            // The command runs on the WPF dispatcher, with the frame's current URL
                            // as its source.
                            browserCallback.ProcessCustomQBCommand(frame.Url, request.Url, browserCallback.isModalWindow());
                        }));
                    }
                    else
                    {
                        _browserLogger.Error("CefRequestHandler::OnBeforeBrowse qbks2 is not processed as page is insecure, url=" + request.Url);
                    }
                    return true;
                }

                // A URL starting with "https" in any case is reported as secure. The second
                // argument is true here and false from OnCertificateError.
                if (request.Url.Substring(0, 5).ToLower().Equals("https"))
                {
                    browserCallback.updateSSLCertVal(true, true);
                }
                else
                {
                    browserCallback.updateSSLCertVal(false, true);
                }
            }
            return false;
        }

        /// <summary>
        /// Called on the IO thread when a resource load is redirected. The |request| parameter will contain the old URL and other request-related information.
        /// </summary>
        /// <param name="response">The response parameter will contain the response that resulted in the
        /// redirect.</param>
        /// <param name="newUrl">
        /// The newUrl parameter will contain the new URL and can be changed if desired. </param>
        public void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        /// <summary>
        /// Called on the CEF IO thread before a resource is loaded. To allow the resource to load normally return None.
        /// </summary>
        /// <param name="request">this can be used to retrieve and, if necessary, modify the
        /// HTTP request headers. </param>
        /// <param name="callback">It is possible to modify the request headers or cancel the loading of the
        /// resource. If the resource is canceled this method should return
        /// CEF_RV_CONTINUE and cancel_callback->cancel(cancel_callback) should be
        /// called either synchronously or asynchronously.</param>
        /// <returns>To cancel loading of the resource and call IRequestCallback.Cancel immediately return CefReturnValue.Cancel.
        /// </returns>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        /// <summary>
        /// Called on the IO thread when a QUIC or HTTPS (SSL) request fails due to an invalid certificate.
        /// </summary>
        /// <param name="errorCode">error codes</param>
        /// <param name="requestUrl">URL of the request</param>
        /// <param name="sslInfo">chain of all certificates</param>
        /// <param name="callback">user is notified to decide the proper action.</param>
        /// <returns>Return True to proceed and False not to proceed.</returns>
        public bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            var subString = requestUrl.Substring(0, 5);
            if (subString.ToLower().Equals("https"))
            {
                browserCallback.updateSSLCertVal(true, false);
            }
            else
            {
                browserCallback.updateSSLCertVal(false,false);
            }
            if (_browserLogger != null)
            {
                _browserLogger.Info("AppShellBrowser::QBAppShell Browser: Invalid SSL certificate for url - " + requestUrl);
            }
            // Certificate errors are never accepted. The SSL state is reported and logged, then
            // the request is refused.
            callback.Continue(false);
            return false;
        }

        /// <summary>
        /// Called on the UI thread before OnBeforePopup is called.
        /// </summary>
        /// <param name="targetUrl">url to be opened</param>
        /// <param name="targetDisposition">The targetDisposition parameter will
        /// indicate where the user intended to open the popup</param>
        /// <param name="userGesture">The userGesture parameter will be true if the browser opened the popup
        /// in response to a user gesture (e.g. clicking a link). </param>
        /// <returns>False to handle the action; true to cancel it.</returns>
        public bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;

        }

        /// <summary>
        /// Called when a plugin has crashed.
        /// </summary>
        /// <param name="pluginPath"/>
        public void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath)
        {
        }

        /// <summary>
        /// Called to handle a URL with an unknown protocol.
        /// </summary>
        /// <param name="url">visited URL</param>
        public bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, string url)
        {
            return false;
        }

        /// <summary>
        /// Called when JavaScript requests a specific storage quota size.
        /// </summary>
        public bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Called when a render process terminates unexpectedly.
        /// </summary>
        /// <param name="status">Process termination status.</param>
        public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
        }

        /// <summary>
        /// Called when a render process terminates unexpectedly.
        /// </summary>
        /// <param name="status">Process termination status </param>
        /// <param name="errorCode">termination error code</param>
        /// <param name="errorMessage">termination error message</param>
        public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage)
        {
        }

        /// <summary>
        /// Called when the associated Render Process is ready
        /// </summary>
        /// <remarks>This function is executed on the CEF UI thread.</remarks>
        public void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// Called when a resource has completed loading.
        /// </summary>   
        /// <param name="status">success,canceled, or failed</param>
        /// <param name="receivedContentLength">the number of received bytes</param>
        public void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        /// <summary>
        /// Called on the CEF IO thread when a resource response is received.
        /// </summary>
        /// <param name="response">represents the loaded resource</param>
        public bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;            
        }

        /// <summary>
        /// Called on the CEF IO thread when a client certificate is requested.
        /// </summary>
        /// <param name="isProxy">true if certificate is requested for a proxy server.</param>
        /// <param name="host">the remote server which is requesting authentication.</param>
        /// <param name="port">remote server port</param>
        /// <param name="certificates">client certificates collection</param>
        /// <param name="callback">selected certificate</param>
        /// <returns>Returns true and call ISelectClientCertificateCallback.Select
        /// when certificate is available and false  not to handle the action. </returns>
        public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// Called on the CEF IO thread to optionally provide a resource handler for request or return None to handle the resource normally.
        /// </summary>
        /// <param name="isNavigation"> indicates whether the resource load is navigation instead of subresource.</param>
        /// <param name="isDownload">indicates whether the resource load is a download.</param>
        /// <param name="requestInitiator">the host or IP address that initiated the request</param>
        /// <param name="disableDefaultHandling">to disable normal resource loading</param>
        /// <returns>Resource handler</returns>
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // Post data is attached only to the first request for which getPostCallData returns
            // non-empty text. isNavigation is not checked, so it is whichever request comes first.
            // After that, requests load normally.
            if (!isPostDataHandlerUsedOnce)
            {
                var postData = browserCallback.getPostCallData();
                if (!String.IsNullOrEmpty(postData))
                {
                    isPostDataHandlerUsedOnce = true;
                    return new PostDataResourceRequestHandler(postData);
                }
            }
            // Null lets CEF handle the request with default resource loading.
            return null;
        }

        /// <summary>
        /// Called on the CEF IO thread when the browser needs credentials from the user.
        /// </summary>
        /// <param name="originUrl">The originating URL for the request.</param>
        /// <param name="isProxy">Indicates whether the host is a proxy server. </param>
        /// <param name="host">Hostname of the requested resource.</param>
        /// <param name="port">Port number of the requested resource.</param>
        /// <param name="realm">Realm of the authentication challenge.</param>
        /// <param name="scheme">Scheme name for the requested resource.</param>
        /// <param name="callback">Callback used to supply the credentials.</param>
        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }
    }
}
