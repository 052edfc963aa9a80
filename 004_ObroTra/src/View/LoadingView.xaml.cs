using System;
using System.Windows;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for LoadingView.xaml: shown over the page, like WarningView, while the
    /// cards of a release are built.
    /// </summary>
    public partial class LoadingView : PPSViewBase
    {
        public LoadingView(LoadingViewModel vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public LoadingView Show()
        {
            ShowOverPage();
            return this;
        }

        public void Hide()
        {
            // Invoke lets Hide be called from the thread that builds the cards.
            MainView.Dispatcher.Invoke((Action)RemoveFromPage);
        }

        /// <summary>
        /// The cards stop being built; RequestViewModel then returns to the release-code screen
        /// and hides this view.
        /// </summary>
        private void ClickCancel(object sender, RoutedEventArgs e)
        {
            ((LoadingViewModel)DataContext).StopLoading = true;
            btnCancel.IsEnabled = false;
        }
    }
}
