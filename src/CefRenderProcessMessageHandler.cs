using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// Runs the initial script when a frame's JavaScript context is created.
    /// </summary>
    class CefRenderProcessMessageHandler : IRenderProcessMessageHandler
    {
        private string _initialJSScript;
        private bool _isBrowserExperience;
        #region Constructor

        public CefRenderProcessMessageHandler(string initialJSScript, bool isBrowserExperience)
        {
            _initialJSScript = initialJSScript;
            _isBrowserExperience = isBrowserExperience;
        }

        #endregion Constructor

        /// <summary>
        /// Called when a frame's JavaScript context is created. The generic browser shows any site, so there the script runs in the main frame only.
        /// </summary>
        public void OnContextCreated(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
            if (!string.IsNullOrEmpty(_initialJSScript) && (frame.IsMain || !_isBrowserExperience))
            {
                frame.ExecuteJavaScriptAsync(_initialJSScript);
            }
        }

        /// <summary>
        /// Called when a frame's JavaScript context is released.
        /// </summary>
        public void OnContextReleased(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        /// <summary>
        /// Called when a new node in the browser gets focus.
        /// </summary>
        public void OnFocusedNodeChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IDomNode node)
        {
        }

        /// <summary>
        /// Called for an uncaught JavaScript exception in a frame.
        /// </summary>
        public void OnUncaughtException(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, JavascriptException exception)
        {
        }
    }
}
