using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// Gives the navigation bar's shortcuts: F5 (Ctrl+F5 ignoring the cache), Alt+Left, Alt+Right, Escape and Ctrl+P.
    /// </summary>
    class CefKeyboardShotcutsHandler : IKeyboardHandler
    {
        private const int VK_ESCAPE = 0x1B;
        private const int VK_LEFT = 0x25;
        private const int VK_RIGHT = 0x27;
        private const int VK_P = 0x50;
        private const int VK_F5 = 0x74;

        /// <summary>
        /// Called after the page has handled a key event.
        /// </summary>
        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
        }

        /// <summary>
        /// Called before the page gets a key event; true for a shortcut handled here, false lets the key go on to the page.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            if (type != KeyType.RawKeyDown)
            {
                return false;
            }
            bool isControlDown = modifiers.HasFlag(CefEventFlags.ControlDown);
            bool isAltDown = modifiers.HasFlag(CefEventFlags.AltDown);
            if (windowsKeyCode == VK_F5)
            {
                browser.Reload(isControlDown);
            }
            else if (windowsKeyCode == VK_LEFT && isAltDown)
            {
                browser.GoBack();
            }
            else if (windowsKeyCode == VK_RIGHT && isAltDown)
            {
                browser.GoForward();
            }
            else if (windowsKeyCode == VK_ESCAPE)
            {
                browser.StopLoad();
            }
            else if (windowsKeyCode == VK_P && isControlDown)
            {
                browser.GetHost().Print();
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
