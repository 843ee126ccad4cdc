using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// Disables the right-click context menu.
    /// </summary>
    class CefCustomMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Called before a context menu is shown; clearing the model shows none.
        /// </summary>
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            model.Clear();
        }

        /// <summary>
        /// Called to execute a command selected from the context menu.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        /// <summary>
        /// Called when the context menu is dismissed.
        /// </summary>
        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        /// <summary>
        /// Called to show a custom context menu; false keeps the default.
        /// </summary>
        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }
    }
}
