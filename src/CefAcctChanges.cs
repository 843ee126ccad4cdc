using System.Threading.Tasks;
using CefSharp;
using CefSharp.Wpf;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    /// <summary>
    /// Saves a page whose URL holds isSaveAsPDF=yes as a PDF.
    /// </summary>
    public class CefAcctChanges
    {
        private IBrowserLogger _browserLogger;

        public CefAcctChanges(IBrowserLogger browserLogger)
        {
            _browserLogger = browserLogger;
        }

        /// <summary>
        /// Picks the output path through the PDF handler, then prints the page there once the render is idle.
        /// </summary>
        /// <returns>Whether the PDF was written.</returns>
        public async Task<bool> AcctPdfGeneration(ChromiumWebBrowser browser, CefPdfHandler pdfHandler)
        {
            if (!await pdfHandler.ConvertToPdfAsync(browser))
            {
                _browserLogger.Info("CefAcctChanges::AcctPdfGeneration no output path was picked, url=" + browser.Address);
                return false;
            }
            await browser.WaitForRenderIdleAsync();
            bool isSuccess = await browser.PrintToPdfAsync(pdfHandler.OutputlPath);
            CefPdfHandler.CDRSaveAsPDFFlag = false;
            if (isSuccess)
            {
                _browserLogger.Info("CefAcctChanges::AcctPdfGeneration PDF written to " + pdfHandler.OutputlPath);
            }
            else
            {
                _browserLogger.Error("CefAcctChanges::AcctPdfGeneration PDF not written to " + pdfHandler.OutputlPath);
            }
            return isSuccess;
        }
    }
}
