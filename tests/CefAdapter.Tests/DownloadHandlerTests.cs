/*
 * Tests CefDownloadHandler by driving it through CEF's download callbacks with DownloadItems whose
 * IsInProgress, IsComplete and IsCancelled flags each test changes between OnDownloadUpdated
 * calls. Each test then compares the calls recorded on the control, on the callbacks and on the
 * browser. The handler takes one download at a time: OnBeforeDownload accepts a download and
 * answers through its callback, and later updates report progress and the end.
 * cancelCurrentDownload reaches the download through the callback of its latest update. The last
 * three constructor flags, either (false, true, false) or (true, false, true), select one of the
 * two reporting styles tested below.
 */
using CefSharp;
using Xunit;

namespace CefAdapter.Tests
{
    public class DownloadHandlerTests
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so these recorders start empty
        /// in every test.
        /// </summary>
        private readonly RecordingEventHandler _control = new RecordingEventHandler();
        private readonly RecordingLogger _logger = new RecordingLogger();
        private readonly FakeBrowser _browser = new FakeBrowser();
        private readonly RecordingCallback _callback = new RecordingCallback();

        /// <summary>
        /// With flags (false, true, false), the accepted download is saved under its suggested file
        /// name with the save dialog shown. The in-progress update reports progress, and the
        /// completed update reports completion and force-closes the browser. The logger gets two
        /// lines across the three calls.
        /// </summary>
        [Fact]
        public void Download_RunsFromStartThroughProgressToCompleted_AndClosesTheBrowser()
        {
            var handler = new CefDownloadHandler(_control, null, _logger, false, true, false);
            var item = new DownloadItem { Id = 1, SuggestedFileName = "report.csv", OriginalUrl = "https://example.com/report.csv" };

            Assert.True(handler.OnBeforeDownload(null, _browser, item, _callback));
            item.IsInProgress = true;
            handler.OnDownloadUpdated(null, _browser, item, _callback);
            item.IsInProgress = false;
            item.IsComplete = true;
            handler.OnDownloadUpdated(null, _browser, item, _callback);

            Assert.Equal(new[] { "beforeDownloading(1)", "onDownloadProgress(1)", "onDownloadCompleted(1)" }, _control.Calls);
            Assert.Equal(new[] { "Continue(report.csv, True)" }, _callback.Calls);
            Assert.Equal(new[] { "CloseBrowser(True)" }, _browser.Calls);
            Assert.Equal(2, _logger.Lines.Count);
        }

        /// <summary>
        /// Cancelling id 99, which is not the current download, must touch no callback. Cancelling
        /// id 3 must call Cancel on itemCallback, the callback handed in with the latest update.
        /// The cancelled update then reports the cancel without closing the browser.
        /// </summary>
        [Fact]
        public void CancelCurrentDownload_CancelsThroughThatDownloadsCallback_AndReportsTheCancel()
        {
            var handler = new CefDownloadHandler(_control, null, _logger, false, true, false);
            var item = new DownloadItem { Id = 3, SuggestedFileName = "big.zip" };
            var itemCallback = new RecordingCallback();
            handler.OnBeforeDownload(null, _browser, item, _callback);
            item.IsInProgress = true;
            handler.OnDownloadUpdated(null, _browser, item, itemCallback);

            handler.cancelCurrentDownload(99);
            Assert.Empty(itemCallback.Calls);
            handler.cancelCurrentDownload(3);
            item.IsInProgress = false;
            item.IsCancelled = true;
            handler.OnDownloadUpdated(null, _browser, item, itemCallback);

            Assert.Equal(new[] { "Cancel()" }, itemCallback.Calls);
            Assert.Equal(new[] { "beforeDownloading(3)", "onDownloadProgress(3)", "onDownloadCancelled(3)" }, _control.Calls);
            Assert.Empty(_browser.Calls);
        }

        /// <summary>
        /// The first download is accepted without any progress update, yet it still blocks the
        /// second. The second is refused with false, gets no Continue, and brings up the stop
        /// prompt instead.
        /// </summary>
        [Fact]
        public void OnBeforeDownload_WhileAnotherRuns_IsRefusedUntilThatOneEnds()
        {
            var handler = new CefDownloadHandler(_control, null, _logger, false, true, false);
            var first = new DownloadItem { Id = 1, SuggestedFileName = "first.pdf" };
            var second = new DownloadItem { Id = 2, SuggestedFileName = "second.pdf" };
            handler.OnBeforeDownload(null, _browser, first, _callback);

            Assert.False(handler.OnBeforeDownload(null, _browser, second, _callback));
            second.IsCancelled = true;
            // The refused download's own cancel update must report nothing, since no
            // onDownloadCancelled(2) is expected. Only the first download's cancel ends the
            // current download and lets download 4 in.
            handler.OnDownloadUpdated(null, _browser, second, _callback);
            first.IsCancelled = true;
            handler.OnDownloadUpdated(null, _browser, first, _callback);
            Assert.True(handler.OnBeforeDownload(null, _browser, new DownloadItem { Id = 4, SuggestedFileName = "third.pdf" }, _callback));

            Assert.Equal(new[] { "beforeDownloading(1)", "showStopCurrentDownload()", "onDownloadCancelled(1)", "beforeDownloading(4)" }, _control.Calls);
            Assert.Equal(new[] { "Continue(first.pdf, True)", "Continue(third.pdf, True)" }, _callback.Calls);
        }

        /// <summary>
        /// With flags (true, false, true), the control hears only setDownloadInProgress calls, the
        /// file is saved without a dialog, and the browser is not closed on completion.
        /// </summary>
        [Fact]
        public void Download_WithoutCardsAndResourceAccessAllowed_SavesWithoutDialog_AndKeepsTheBrowserWhenCloseIsDisabled()
        {
            var handler = new CefDownloadHandler(_control, null, _logger, true, false, true);
            var item = new DownloadItem { Id = 5, SuggestedFileName = "statement.pdf" };

            handler.OnBeforeDownload(null, _browser, item, _callback);
            item.IsInProgress = true;
            handler.OnDownloadUpdated(null, _browser, item, _callback);
            // IsInProgress is still true when IsComplete is set, yet the test expects this update
            // to report setDownloadInProgress(False), so completion must take precedence over the
            // in-progress flag.
            item.IsComplete = true;
            handler.OnDownloadUpdated(null, _browser, item, _callback);

            Assert.Equal(new[] { "setDownloadInProgress(True)", "setDownloadInProgress(False)" }, _control.Calls);
            Assert.Equal(new[] { "Continue(statement.pdf, False)" }, _callback.Calls);
            Assert.Empty(_browser.Calls);
        }
    }
}
