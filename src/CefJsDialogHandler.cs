using System.Windows;
using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// Shows JavaScript alert and confirm dialogs in a WPF MessageBox.
    /// </summary>
    class CefJsDialogHandler : IJsDialogHandler
    {
        /// <summary>
        /// Called before an onbeforeunload dialog; false keeps CEF's default handling.
        /// </summary>
        public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Called when the dialog is closed.
        /// </summary>
        public void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// Called to run a JavaScript dialog: alert and confirm are answered here, a prompt keeps CEF's default handling.
        /// </summary>
        public bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            switch (dialogType)
            {
                case CefJsDialogType.Alert:
                    MessageBox.Show(messageText, originUrl, MessageBoxButton.OK);
                    callback.Continue(true);
                    return true;
                case CefJsDialogType.Confirm:
                    callback.Continue(MessageBox.Show(messageText, originUrl, MessageBoxButton.OKCancel) == MessageBoxResult.OK);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called to cancel any pending dialogs and reset any saved dialog state.
        /// </summary>
        public void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
