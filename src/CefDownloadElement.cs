using System.ComponentModel;
using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// One download card of the browser control's download bar.
    /// </summary>
    public class CefDownloadElement : INotifyPropertyChanged
    {
        private string _downloadFileName;
        private string _downloadProgressStr;
        /// <summary>
        /// The height is 20 until a caller sets it.
        /// </summary>
        private double _downloadProgressStrHt = 20;

        public CefDownloadElement(DownloadItem downloadItem)
        {
            // Only Id is taken from downloadItem, and the other properties start empty or false.
            Id = downloadItem.Id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so bindings see changes only for the
        /// three properties below.
        /// </summary>
        public int Id { get; private set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsDownloading { get; set; }
        public bool IsDownloadComplete { get; set; }

        public string DownloadFileName
        {
            get { return _downloadFileName; }
            set
            {
                _downloadFileName = value;
                OnPropertyChanged(nameof(DownloadFileName));
            }
        }

        public string DownloadProgressStr
        {
            get { return _downloadProgressStr; }
            set
            {
                _downloadProgressStr = value;
                OnPropertyChanged(nameof(DownloadProgressStr));
            }
        }

        public double DownloadProgressStrHt
        {
            get { return _downloadProgressStrHt; }
            set
            {
                _downloadProgressStrHt = value;
                OnPropertyChanged(nameof(DownloadProgressStrHt));
            }
        }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
