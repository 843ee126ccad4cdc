/*
 * Tests the adapter's browser handlers by driving each one with fake CEF objects and then
 * comparing the calls that a RecordingEventHandler records as strings, in order. The JavaScript
 * interceptors must run a bound method or property accessor only while that recorder allows
 * resources. The request handler must post its form data on the first request only, and must turn
 * down a certificate error. The life-span handler must pass a popup's window handle to the host on
 * close, and the load handler must report loading, load end and load errors for the main frame
 * alone.
 */
using System;
using System.Text;
using CefSharp;
using Xunit;

namespace CefAdapter.Tests
{
    public class BrowserEventTests
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so each test starts with an
        /// empty call record and with ResourcesAllowed and PostData at the recorder's own defaults.
        /// </summary>
        private readonly RecordingEventHandler _control = new RecordingEventHandler();

        /// <summary>
        /// The same interceptor runs the same method twice. When resources are allowed, the
        /// method's own result comes back. When they are denied, null comes back and the method
        /// does not run, which the count of exactly one call proves.
        /// </summary>
        [Fact]
        public void MethodInterceptor_CallsTheBoundMethodOnlyWhenResourcesAreAllowed()
        {
            var interceptor = new CefJSObjectInterceptor(_control);
            int calls = 0;
            Func<object[], object> method = parameters => { calls++; return "company data"; };

            _control.ResourcesAllowed = true;
            Assert.Equal("company data", interceptor.Intercept(method, new object[0], "GetData"));
            _control.ResourcesAllowed = false;
            Assert.Null(interceptor.Intercept(method, new object[0], "GetData"));

            Assert.Equal(1, calls);
            // Assert.All also passes on an empty record. This line therefore checks only that
            // every recorded call is the resource check with argument True, the same argument
            // whether resources were allowed or not.
            Assert.All(_control.Calls, call => Assert.Equal("areQBResourcesAllowedForPage(True)", call));
        }

        /// <summary>
        /// The denied set must not reach the setter, so stored keeps "new". The denied get must
        /// give null rather than the stored value.
        /// </summary>
        [Fact]
        public void PropertyInterceptor_GetsAndSetsOnlyWhenResourcesAreAllowed()
        {
            var interceptor = new CefJSObjectPropertyInterceptor(_control);
            object stored = "old";

            _control.ResourcesAllowed = true;
            interceptor.InterceptSet(value => stored = value, "new", "Data");
            Assert.Equal("new", interceptor.InterceptGet(() => stored, "Data"));
            _control.ResourcesAllowed = false;
            interceptor.InterceptSet(value => stored = value, "denied", "Data");
            Assert.Null(interceptor.InterceptGet(() => stored, "Data"));

            Assert.Equal("new", stored);
        }

        /// <summary>
        /// With PostData "a=1&amp;b=2", the first request gets a resource handler that rewrites the
        /// request in place before load: method POST, a form-encoded Content-Type header and one
        /// post element holding the text as UTF-8 bytes. Loading then continues.
        /// </summary>
        [Fact]
        public void GetResourceRequestHandler_TurnsTheFirstRequestIntoAFormPostOfThePostData()
        {
            _control.PostData = "a=1&b=2";
            var requestHandler = new CefRequestHandler(_control, new RecordingLogger());
            var request = new FakeRequest { Url = "https://example.com/form" };

            IResourceRequestHandler postHandler = GetResourceRequestHandler(requestHandler, request);
            // Browser, frame and callback are all null, so the rewrite has to work from the
            // request alone.
            Assert.Equal(CefReturnValue.Continue, postHandler.OnBeforeResourceLoad(null, null, null, request, null));

            Assert.Equal("POST", request.Method);
            Assert.Equal("application/x-www-form-urlencoded", request.Headers["Content-Type"]);
            Assert.Equal("a=1&b=2", Encoding.UTF8.GetString(request.PostData.Elements[0].Bytes));
            // A second request through the same CefRequestHandler gets no resource handler, so the
            // form data is sent only once.
            Assert.Null(GetResourceRequestHandler(requestHandler, new FakeRequest()));
        }

        /// <summary>
        /// Without PostData, even the first request gets no resource handler.
        /// </summary>
        [Fact]
        public void GetResourceRequestHandler_WithNoPostData_GivesNone()
        {
            var requestHandler = new CefRequestHandler(_control, new RecordingLogger());

            Assert.Null(GetResourceRequestHandler(requestHandler, new FakeRequest()));
        }

        /// <summary>
        /// sslInfo is null and the error code is None, so the https URL is the only detail given.
        /// From it the handler must report the certificate through updateSSLCertVal(True, False),
        /// tell CEF through the callback not to continue, and return false.
        /// </summary>
        [Fact]
        public void OnCertificateError_OnHttps_ReportsAnInvalidCertificateAndRefusesToContinue()
        {
            var requestHandler = new CefRequestHandler(_control, new RecordingLogger());
            var callback = new RecordingCallback();

            bool proceed = requestHandler.OnCertificateError(null, null, CefErrorCode.None, "https://expired.example.com/", null, callback);

            Assert.False(proceed);
            Assert.Equal(new[] { "updateSSLCertVal(True, False)" }, _control.Calls);
            Assert.Equal(new[] { "Continue(False)" }, callback.Calls);
        }

        /// <summary>
        /// The host records the handle of each DoClose in order. A popup passes its own window
        /// handle, 42, while the main browser passes IntPtr.Zero even though its window handle is
        /// 7.
        /// </summary>
        [Fact]
        public void DoClose_HandsAPopupsWindowHandleToTheHost_AndZeroForTheMainBrowser()
        {
            var host = new RecordingCoreHost();
            var lifeSpanHandler = new CefLifeSpanHandler(host, null, _control, false, false);

            lifeSpanHandler.DoClose(null, new FakeBrowser { IsPopup = true, WindowHandle = new IntPtr(42) });
            lifeSpanHandler.DoClose(null, new FakeBrowser { IsPopup = false, WindowHandle = new IntPtr(7) });

            Assert.Equal(new[] { new IntPtr(42), IntPtr.Zero }, host.ClosedHandles);
        }

        /// <summary>
        /// Each event yields one call, in order. isLoading true gives onPageLoading(). The main
        /// frame's load end with status 200 gives onPageLoaded(). A main-frame error other than
        /// Aborted gives onPageLoadError with the error text and the failed URL.
        /// </summary>
        [Fact]
        public void LoadHandler_ReportsLoadingAndTheMainFramesLoadEndAndError()
        {
            var loadHandler = new CefEventHHandler(_control);
            var mainFrame = new FakeFrame { IsMain = true, Url = "https://example.com/" };

            loadHandler.OnLoadingStateChange(null, new LoadingStateChangedEventArgs(null, false, false, true));
            loadHandler.OnFrameLoadEnd(null, new FrameLoadEndEventArgs(null, mainFrame, 200));
            loadHandler.OnLoadError(null, new LoadErrorEventArgs(null, mainFrame, (CefErrorCode)(-105), "NAME_NOT_RESOLVED", "https://nowhere.invalid/"));

            Assert.Equal(new[] { "onPageLoading()", "onPageLoaded()", "onPageLoadError(NAME_NOT_RESOLVED, https://nowhere.invalid/)" }, _control.Calls);
        }

        /// <summary>
        /// All four events here must be dropped: loading state false, a sub-frame's load end, a
        /// sub-frame's error, and an Aborted error even on the main frame.
        /// </summary>
        [Fact]
        public void LoadHandler_LeavesOutLoadedStateSubFramesAndAbortedLoads()
        {
            var loadHandler = new CefEventHHandler(_control);
            var subFrame = new FakeFrame { IsMain = false };

            loadHandler.OnLoadingStateChange(null, new LoadingStateChangedEventArgs(null, false, false, false));
            loadHandler.OnFrameLoadEnd(null, new FrameLoadEndEventArgs(null, subFrame, 200));
            loadHandler.OnLoadError(null, new LoadErrorEventArgs(null, subFrame, (CefErrorCode)(-105), "NAME_NOT_RESOLVED", "https://ads.invalid/"));
            loadHandler.OnLoadError(null, new LoadErrorEventArgs(null, new FakeFrame { IsMain = true }, CefErrorCode.Aborted, "ABORTED", "qbks:open"));

            Assert.Empty(_control.Calls);
        }

        /// <summary>
        /// Calls GetResourceRequestHandler as for a navigation that is not a download; any value it
        /// writes to disableDefaultHandling is not checked.
        /// </summary>
        private static IResourceRequestHandler GetResourceRequestHandler(CefRequestHandler requestHandler, IRequest request)
        {
            bool disableDefaultHandling = false;
            return requestHandler.GetResourceRequestHandler(null, null, null, request, true, false, null, ref disableDefaultHandling);
        }
    }
}
