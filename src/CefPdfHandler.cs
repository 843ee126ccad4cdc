/*
 * Saves the page shown in a ChromiumWebBrowser as a PDF through CEF's print-to-PDF. ConvertToPdf
 * and ConvertToPdfAsync share one flow. While the static CDRSaveAsPDFFlag is set, a file name and
 * folder are derived from the page address. The output path then comes from OutputlPath, from a
 * save dialog, or, for auto-save addresses, from the folder and name joined directly. The page is
 * printed to that path and any local file: copy of it is deleted. GetDefaultPDFFileName must run
 * before GetDefaultOutputDir, because it fills the folderPath field that the latter reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.IO;
using System.Web;
using CefSharp.Wpf;
using System.Windows.Forms;
using CefSharp;
using BrowserCore.Interfaces;

namespace CefAdapter
{
    public class CefPdfHandler
    {
        #region Members
        /// <summary>
        /// Shared by every instance and also read and set by CefRequestHandler.OnBeforeBrowse.
        /// Default names and folders are derived from the address only while it is true; it is
        /// cleared after a print or a cancelled dialog.
        /// </summary>
        public static bool CDRSaveAsPDFFlag = false;
        private IBrowserLogger _browserLogger;
        #endregion

        #region Properities
        /// <summary>
        /// Once set, the path is kept, so later conversions on the same instance reuse it without
        /// showing a dialog.
        /// </summary>
        public string OutputlPath { get; set; }
        /// <summary>
        /// Written by GetDefaultPDFFileName from the fileName query value, then read by
        /// GetDefaultOutputDir as the default folder.
        /// </summary>
        public string folderPath = string.Empty;
        #endregion 

        #region Constructors
        public CefPdfHandler(IBrowserLogger browserLogger)
        {
            OutputlPath = string.Empty;
            _browserLogger = browserLogger;
        }

        public CefPdfHandler(string path, IBrowserLogger browserLogger)
        {
            OutputlPath = path;
            _browserLogger = browserLogger;
        }
        #endregion

        /// <summary>
        /// Convert the current page to PDF file.
        /// </summary>
        public bool ConvertToPdf(ChromiumWebBrowser browser)
        {
            bool isSuccess = false;
            string browserFileName = string.Empty;
            if (CefPdfHandler.CDRSaveAsPDFFlag)
            {
                //Removing URL encoding
                try
                {
                    // GetDefaultPDFFileName also sets this.folderPath, which the next block needs.
                    // The name it returns is already decoded and is decoded once more here.
                    browserFileName = HttpUtility.UrlDecode(GetDefaultPDFFileName(browser));
                }
                catch (Exception e)
                {
                    this._browserLogger.Info("In ConvertToPdf() : Exception caught while decoding the URL for fileName" + e.Message);
                    browserFileName = string.Empty;
                }
            }

            string folderPath = string.Empty;
            if (CefPdfHandler.CDRSaveAsPDFFlag)
            {
                //Removing URL encoding                
                try
                {
                    // When the address gave no folder, the executable's directory is used.
                    folderPath = HttpUtility.UrlDecode(GetDefaultOutputDir(this.folderPath));
                }
                catch (Exception e)
                {
                    _browserLogger.Info("In ConvertToPdf() : Exception caught while decoding Directory name" + e.Message);
                    folderPath = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(OutputlPath))
            {
                // Addresses containing postImportAutoSave=yes skip the dialog and join folder and
                // name directly, so C:\Docs and Report.pdf give C:\Docs\Report.pdf.
                if (!browser.Address.Contains("postImportAutoSave=yes"))
                {
                    // A cancelled dialog returns an empty string, which leaves OutputlPath empty,
                    // so nothing is printed below.
                    OutputlPath = OpenDialogBox(folderPath, browserFileName);                    
                }
                else
                {
                    OutputlPath = folderPath + "\\" + browserFileName;
                }
                
            }

            if (!string.IsNullOrEmpty(OutputlPath))
            {
                // Forward slashes are turned into backslashes to give a Windows-style path.
                OutputlPath = OutputlPath.Replace("/", "\\");

                // For addresses containing isSaveAsPDF=yes no PDF is printed here: the local copy
                // is removed and success is reported.
                if (browser.Address.Contains("isSaveAsPDF=yes"))
                {
                    DeleteLocalCopy(browser.Address.Trim());
                    return true;
                }

                isSuccess = PrintToPdf(browser, OutputlPath);
            }
            // The local copy is deleted whether printing succeeded, failed or was skipped.
            DeleteLocalCopy(browser.Address.Trim());
            return isSuccess;
        }

        /// <summary>
        /// Convert the current page to PDF file.
        /// </summary>
        public async Task<bool> ConvertToPdfAsync(ChromiumWebBrowser browser)
        {
            // Same steps as ConvertToPdf, except that the print is awaited instead of blocked on.
            bool isSuccess = false;
            string browserFileName = string.Empty;

            if (CefPdfHandler.CDRSaveAsPDFFlag)
            {
                //Removing URL encoding
                try
                {
                    browserFileName = HttpUtility.UrlDecode(GetDefaultPDFFileName(browser));
                }
                catch (Exception e)
                {
                    _browserLogger.Info("In ConvertToPdfAsync() : Exception caught while decoding the URL for fileName" + e.Message);
                    browserFileName = string.Empty;
                }
            }

            string folderPath = string.Empty;
            if (CefPdfHandler.CDRSaveAsPDFFlag)
            {
                //Removing URL encoding                
                try
                {
                    folderPath = HttpUtility.UrlDecode(GetDefaultOutputDir(this.folderPath));
                }
                catch (Exception e)
                {
                    _browserLogger.Info("In ConvertToPdfAsync() : Exception caught while decoding Directory name" + e.Message);
                    folderPath = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(OutputlPath))
            {
                if (!browser.Address.Contains("postImportAutoSave=yes"))
                {
                    OutputlPath = OpenDialogBox(folderPath, browserFileName);
                }
                else
                {
                    OutputlPath = folderPath + "\\" + browserFileName;
                }
            }

            if (!string.IsNullOrEmpty(OutputlPath))
            {
                OutputlPath = OutputlPath.Replace("/", "\\");

                if (browser.Address.Contains("isSaveAsPDF=yes"))
                {
                    DeleteLocalCopy(browser.Address.Trim());
                    return true;
                }

                isSuccess = await PrintToPdfAsync(browser, OutputlPath);
            }
            DeleteLocalCopy(browser.Address.Trim());
            return isSuccess;
        }
        

        private async Task<bool> PrintToPdfAsync(ChromiumWebBrowser browser, string outputPDFFilePath)
        {
            PdfPrintSettings settings = new
                PdfPrintSettings();
            settings.DisplayHeaderFooter = true;
            // Chromium fills the spans with class date, title, pageNumber and totalPages. The
            // footer also shows the output path, inserted into the template as written.
            settings.HeaderTemplate = "<span style='margin:2px 0px 0px 25px;font-size:8px;width:100%;text-align:left' class=\"date\"></span>" +
                "<span style='width:100%;margin:2px 175px 0px 0px;font-size:8px;' class=\"title\"></span>";
            settings.FooterTemplate = "<span style='margin:203px 0px 0px 25px;width:100%; font-size:8px; text-align:left;white-space:nowrap;'>" + outputPDFFilePath + "</span> <div style='margin:203px 20px 0px 0px;" +
                "width:100%; text-align:right; font-size:8px;'><span class=\"pageNumber\"></span><span>/</span><span class=\"totalPages\"></span></div>";

            // ConfigureAwait(false) lets the continuation run off the caller's context, which
            // PrintToPdf depends on when it blocks on this task.
            bool success = await
                 browser.PrintToPdfAsync(outputPDFFilePath, settings).ConfigureAwait(false);

            // The flag is cleared after each print, so the next conversion derives no name unless
            // something sets it again.
            if (CefPdfHandler.CDRSaveAsPDFFlag)
            {
                CefPdfHandler.CDRSaveAsPDFFlag = false;
            }
            return success;
        }

        /// <summary>
        /// Open the dialog box and get the OutputPath
        /// </summary>
        private string OpenDialogBox(string defaultDirName, string defaultFileName)
        {
            string outputPath = string.Empty;
            SaveFileDialog browserPDFSaveDialog = new SaveFileDialog();
            {
                browserPDFSaveDialog.InitialDirectory = defaultDirName;
                browserPDFSaveDialog.FileName = defaultFileName;
            }

            // The chosen name is forced to end in .pdf. C:\r\report.txt becomes C:\r\report.pdf,
            // and C:\r\report gets .pdf appended. The comparison is case-sensitive, so .PDF is
            // rewritten as .pdf.
            if (browserPDFSaveDialog.ShowDialog() == DialogResult.OK)
            {
                outputPath = browserPDFSaveDialog.FileName;
                //Adding .pdf extension to the file if it is not already done.
                if (outputPath.LastIndexOf(".") > outputPath.LastIndexOf("\\"))
                {
                    String extension = outputPath.Substring(outputPath.LastIndexOf(".") + 1);
                    if (!extension.Equals("pdf"))
                    {
                        outputPath = outputPath.Remove(outputPath.LastIndexOf(extension));
                        outputPath += "pdf";
                    }
                }
                else
                {
                    outputPath += ".pdf";
                }
            }
            else
            {
                //User pressed cancel
                CefPdfHandler.CDRSaveAsPDFFlag = false;
            }
            browserPDFSaveDialog.Dispose();
            return outputPath;
        }

        /// <summary>
        /// Function used to save the HTML page content to PDF file.
        /// </summary>
        /// <param name="outputPDFFilePath"> Output path where the PDF file is saved.</param>
        private bool PrintToPdf(ChromiumWebBrowser browser, string outputPDFFilePath)
        {
            // Blocks the caller until the asynchronous print finishes and returns its result.
            return PrintToPdfAsync(browser, outputPDFFilePath).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Used to get the default valid file name.
        /// </summary>
        private string GetDefaultPDFFileName(ChromiumWebBrowser browser, string fileName = null, bool time = true, string fileExtension = null)
        {
            string defaultFileName = fileName;

            //Fetch the fileName from URL
            string browserAddress = browser.Address;

            if (string.IsNullOrEmpty(defaultFileName))
            {
                if (browserAddress.Contains("fileName"))
                {
                    
                    string fileNameKey = "fileName";
                    int fileNameKeyLength = fileNameKey.Length;
                    // The name is the text that starts one character after "fileName" and runs to
                    // the next '&' or to the end. For example, ...?fileName=C:\Docs\Report.htm&x=1
                    // gives C:\Docs\Report.htm.
                    browserAddress = browser.Address.Substring(browser.Address.IndexOf(fileNameKey) + fileNameKeyLength + 1);
                    String andSign = "&";
                    if (browserAddress.Contains(andSign))
                    {
                        defaultFileName = browserAddress.Substring(0, browserAddress.IndexOf(andSign));
                    }
                    else
                    {
                        defaultFileName = browserAddress;
                    }
                    FileInfo defaultFileInfo = new FileInfo(defaultFileName);
                    // The directory part becomes the shared folderPath that is later used as the
                    // default save folder.
                    folderPath = defaultFileInfo.DirectoryName;
                    if (folderPath != string.Empty)
                     {
                        try
                        {
                            folderPath = HttpUtility.UrlDecode(folderPath);
                        }
                        catch (Exception e)
                        {
                            _browserLogger.Info("In GetDefaultPDFFileName() : Exception caught while decoding the FolderPath in the fileName parameter of the URL" + e.Message);
                            folderPath = string.Empty;
                        }

                        // This extracts just the file name from the full file path
                        // so it can be used to build save file dialog
                        defaultFileName = Path.GetFileName(defaultFileName);
                        // A value with no file part after its folder falls back to the wildcard
                        // name *.pdf.
                        if (string.IsNullOrEmpty(defaultFileName))
                        {
                            defaultFileName = "*.pdf";
                        }

                        // Decode the file name to remove any special characters such as space etc.
                        // and replace it with correct characters
                        else {
                            try
                            {
                                defaultFileName = HttpUtility.UrlDecode(defaultFileName);
                            }
                            catch (Exception e)
                            {
                                _browserLogger.Info("In GetDefaultPDFFileName() : Exception caught while decoding the FileName from the URL" + e.Message);
                                defaultFileName = "*.pdf";
                            }
                        }
                    }

                    // Strip the extension from the file name to review if proper extension is there
                    fileExtension = Path.GetExtension(defaultFileName);

                    // Check if there is an extension
                    // if there is extension
                    // then check if it is PDF
                    // if not then remove it and add .PDF to it
                    // if there is no extension add .PDF to it
                    if ((!(fileExtension == string.Empty)) && (!fileExtension.Equals("pdf")))
                    {
                        // Path.GetExtension includes the dot, so the comparison with "pdf" never
                        // matches, and every extension is replaced: Report.htm becomes Report.pdf,
                        // and *.pdf stays *.pdf.
                        defaultFileName = defaultFileName.Remove(defaultFileName.LastIndexOf(fileExtension));
                        defaultFileName += ".pdf";
                    }                 
                }
                else
                {
                    //  default
                    defaultFileName = "QuickBooks";
                }
            }

            // Unless the address contains isSaveAsPDF=yes, today's date is inserted before the
            // extension, so Report.pdf becomes "Report yyyy-MM-dd.pdf" with the actual date filled
            // in.
            if (!browser.Address.Contains("isSaveAsPDF=yes"))
            {
                //Build the default file name with time
                if (time)
                {
                    String date = DateTime.Now.ToString("yyyy-MM-dd");
                    defaultFileName = Path.GetFileNameWithoutExtension(defaultFileName) + " " + date + Path.GetExtension(defaultFileName);
                }
            }

            //If no extension
            if (string.IsNullOrEmpty(fileExtension))
            {
                // fileExtension stays null for the fixed default name and for a passed-in
                // fileName, and is empty for an extracted name without an extension. In those
                // cases .pdf is appended after the date here.
                defaultFileName = defaultFileName + ".pdf";
            }

            return defaultFileName;
        }

        /// <summary>
        /// Used to get the default directory name.
        /// </summary>
        private string GetDefaultOutputDir(string dir = null)
        {
            string defaultDirName = dir;

            if (string.IsNullOrEmpty(defaultDirName))
            {
                //  default
                defaultDirName = Assembly.GetExecutingAssembly().Location;
                // The default is the executing assembly's directory, taken by cutting its full
                // path at the last backslash.
                defaultDirName = defaultDirName.Substring(0, defaultDirName.LastIndexOf("\\"));
            }
            return defaultDirName;
        }
        /// <summary>
        /// Used to delete the copy of the local file from current directory.
        /// </summary>
        /// <param name="filePath"></param>
        private void DeleteLocalCopy(String filePath)
        {            
            filePath = HttpUtility.UrlDecode(filePath);
            String protocol = "file:///";
            String queryStr = "?";

            if (filePath.Contains(protocol))
            {
                filePath = filePath.Substring(filePath.IndexOf(protocol) + protocol.Length);
            }
            if (filePath.Contains(queryStr))
            {
                filePath = filePath.Substring(0, filePath.IndexOf(queryStr));
            }

            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }

                catch (Exception ex)
                {
                    _browserLogger.Info("Exception caught in deleting file: " + ex.Message);
                }
            }
        }
    }
}
