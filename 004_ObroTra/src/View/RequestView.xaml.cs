using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for RequestView.xaml: the release-code screen. It has its own loading
    /// message, which PPSViewBase uses while this is the current view.
    /// </summary>
    public partial class RequestView : PPSViewBase
    {
        private readonly RequestViewModel _viewModel;

        public RequestView()
        {
            MainWindow wnd = Application.Current.MainWindow as MainWindow;
            if (wnd != null)
            {
                wnd.lblTitle.Content = "Release code";
                wnd.Header.Visibility = Visibility.Visible;
            }

            _viewModel = new RequestViewModel();
            _viewModel.UpdateScreenControls += UpdateScreenControls;
            DataContext = _viewModel;

            InitializeComponent();
            showLoadMessageSB = (Storyboard)FindResource("showLoadMessageSB");
            hideLoadMessageSB = (Storyboard)FindResource("hideLoadMessageSB");

            Loaded += (sender, e) => txtReleaseCode.Focus();
        }

        public Storyboard showLoadMessageSB { get; private set; }
        public Storyboard hideLoadMessageSB { get; private set; }

        /// <summary>
        /// The Enter command only locks the screen. The click comes before the command, so the
        /// release code is processed once the command has run.
        /// </summary>
        private void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() => StartLoadingProcess(() =>
            {
                try
                {
                    _viewModel.ProcessReleaseCode();
                }
                catch (Exception ex)
                {
                    _viewModel.CommunicationError(ex);
                }
                // Also after a reply shown as a warning, which leaves the screen unlocked.
                HideLoadingControl();
            })));
        }

        /// <summary>
        /// Hides the loading message; a refused code or a failure shows its message and unlocks
        /// the code box again.
        /// </summary>
        private void UpdateScreenControls(bool isValidRequest)
        {
            HideLoadingControl();
            Dispatcher.Invoke((Action)(() =>
            {
                if (!isValidRequest)
                {
                    pnlMessage.Visibility = Visibility.Visible;
                    _viewModel.EnableReleaseCode = true;
                    // Enter is enabled again now, not at the next touch.
                    CommandManager.InvalidateRequerySuggested();
                    txtReleaseCode.Focus();
                }
            }));
        }
    }
}
