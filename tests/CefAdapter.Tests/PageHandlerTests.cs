/*
 * Exercises the CEF handler classes one at a time with the recording fakes: initial-script
 * injection on context creation, keyboard shortcuts, context-menu clearing, the cookie visitor's
 * blocking wait, and the static platform settings. Each test calls a handler method directly,
 * passing null for parameters the handler is expected not to touch, then asserts on returned
 * values or recorded calls. The cookie tests run WaitForAllCookies on a thread-pool task and race
 * it against delays to check when it unblocks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using Xunit;

namespace CefAdapter.Tests
{
    public class PageHandlerTests
    {
        private const string Script = "window.qbReady = true;";

        [Fact]
        public void OnContextCreated_RunsTheInitialScriptInTheMainFrame_AndInSubFramesOnlyOutsideTheBrowserExperience()
        {
            var mainFrame = new FakeFrame { IsMain = true };
            var appSubFrame = new FakeFrame { IsMain = false };
            var siteSubFrame = new FakeFrame { IsMain = false };

            // With the flag true the main frame runs the script; below, the same flag gives a sub
            // frame nothing, while false gives one the script.
            new CefRenderProcessMessageHandler(Script, true).OnContextCreated(null, null, mainFrame);
            new CefRenderProcessMessageHandler(Script, false).OnContextCreated(null, null, appSubFrame);
            new CefRenderProcessMessageHandler(Script, true).OnContextCreated(null, null, siteSubFrame);
            // A null script on the main frame must add nothing, so mainFrame ends with exactly one
            // entry.
            new CefRenderProcessMessageHandler(null, false).OnContextCreated(null, null, mainFrame);

            Assert.Equal(new[] { Script }, mainFrame.ExecutedScripts);
            Assert.Equal(new[] { Script }, appSubFrame.ExecutedScripts);
            Assert.Empty(siteSubFrame.ExecutedScripts);
        }

        /// <summary>
        /// Each row gives key code, modifiers and the single call expected; the two Reload rows
        /// differ only by ControlDown, which sets ignoreCache.
        /// </summary>
        [Theory]
        [InlineData(0x74, CefEventFlags.None, "Reload(False)")]
        [InlineData(0x74, CefEventFlags.ControlDown, "Reload(True)")]
        [InlineData(0x25, CefEventFlags.AltDown, "GoBack()")]
        [InlineData(0x27, CefEventFlags.AltDown, "GoForward()")]
        [InlineData(0x1B, CefEventFlags.None, "StopLoad()")]
        [InlineData(0x50, CefEventFlags.ControlDown, "Print()")]
        public void OnPreKeyEvent_GivesTheNavigationShortcuts(int keyCode, CefEventFlags modifiers, string expectedCall)
        {
            var browser = new FakeBrowser();
            bool isKeyboardShortcut = false;

            // Null for the first argument shows these shortcuts are handled from the browser
            // alone; isKeyboardShortcut is passed by ref but not asserted.
            bool handled = new CefKeyboardShotcutsHandler().OnPreKeyEvent(null, browser, KeyType.RawKeyDown, keyCode, 0, modifiers, false, ref isKeyboardShortcut);

            Assert.True(handled);
            // Exactly one recorded call: a shortcut must not also trigger another action.
            Assert.Equal(new[] { expectedCall }, browser.Calls);
        }

        [Fact]
        public void OnPreKeyEvent_LeavesOtherKeysToThePage()
        {
            var browser = new FakeBrowser();
            var handler = new CefKeyboardShotcutsHandler();
            bool isKeyboardShortcut = false;

            // The same key codes without their modifier are not shortcuts; the third call shows a
            // key type other than RawKeyDown is ignored even for a Reload key.
            Assert.False(handler.OnPreKeyEvent(null, browser, KeyType.RawKeyDown, 0x25, 0, CefEventFlags.None, false, ref isKeyboardShortcut));
            Assert.False(handler.OnPreKeyEvent(null, browser, KeyType.RawKeyDown, 0x50, 0, CefEventFlags.None, false, ref isKeyboardShortcut));
            Assert.False(handler.OnPreKeyEvent(null, browser, (KeyType)2, 0x74, 0, CefEventFlags.None, false, ref isKeyboardShortcut));
            Assert.Empty(browser.Calls);
        }

        [Fact]
        public void OnBeforeContextMenu_ClearsTheMenu()
        {
            // RecordingCallback stands in here as the IMenuModel.
            var model = new RecordingCallback();

            new CefCustomMenuHandler().OnBeforeContextMenu(null, null, null, null, model);

            Assert.Equal(new[] { "Clear()" }, model.Calls);
        }

        [Fact]
        public async Task CookieVisitor_GivesEveryNameAndValueOnceTheLastCookieIsVisited()
        {
            var visitor = new CookieVisitor();
            bool deleteCookie = false;
            // Task.Run keeps the blocking wait off the test thread so Visit can be called
            // meanwhile.
            Task waiting = Task.Run(() => visitor.WaitForAllCookies());

            visitor.Visit(new Cookie { Name = "session", Value = "abc" }, 0, 2, ref deleteCookie);
            // After index 0 of a count of 2 the wait must still be pending 100 ms later.
            Assert.NotSame(waiting, await Task.WhenAny(waiting, Task.Delay(100)));
            // Index 1 of count 2 is the last cookie, which should release the waiter.
            visitor.Visit(new Cookie { Name = "theme", Value = "dark" }, 1, 2, ref deleteCookie);

            // The 5000 ms bound turns a hang into a failure instead of a stuck test run.
            Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(5000)));
            // NamesValues keeps name/value tuples in visit order.
            Assert.Equal(new[] { System.Tuple.Create("session", "abc"), System.Tuple.Create("theme", "dark") }, visitor.NamesValues);
        }

        [Fact]
        public async Task CookieVisitor_DisposedWithoutCookies_ReturnsAtOnce()
        {
            var visitor = new CookieVisitor();
            Task waiting = Task.Run(() => visitor.WaitForAllCookies());

            // Disposing with no Visit at all must still release the waiter.
            visitor.Dispose();

            Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(5000)));
            Assert.Empty(visitor.NamesValues);
        }

        [Fact]
        public void CefPlatformConfig_HoldsTheShippedSettings()
        {
            // The cast allows lookup by key; a missing key throws rather than yielding null.
            var config = (IDictionary<string, object>)CefPlatform.Config;

            // The expected value is boxed and compared with object equality, so a stored string
            // such as "false" would fail.
            Assert.Equal(false, config["ShowDevTools"]);
            Assert.Equal(false, config["IncognitoMode"]);
            Assert.Equal(true, config["LegacyBindingEnabled"]);
            Assert.Equal(false, config["ClearCookiesOnClose"]);
            Assert.Equal("", config["GenericBrowserWhitelistedUrls"]);
            Assert.Equal(false, config["DefaultAllowQBResourceAccess"]);
            Assert.Equal(false, config["DefaultAllowQBActiveXAccess"]);
        }
    }
}
