using ObroTra.Util;

namespace ObroTra.ViewModel
{
    /// <summary>
    /// State of the loading screen shown while the cards of a release are built.
    /// </summary>
    public class LoadingViewModel : ViewModelBase
    {
        private bool _stopLoading;
        private double _downloadingProgress;

        /// <summary>
        /// Set when the user cancels the loading screen; the card builder stops at the next card.
        /// </summary>
        public bool StopLoading
        {
            get { return _stopLoading; }
            set
            {
                _stopLoading = value;
                OnPropertyChanged(() => StopLoading);
            }
        }

        /// <summary>
        /// Progress in percent, from 0 to 100.
        /// </summary>
        public double DownloadingProgress
        {
            get { return _downloadingProgress; }
            set
            {
                _downloadingProgress = value;
                OnPropertyChanged(() => DownloadingProgress);
            }
        }
    }
}
