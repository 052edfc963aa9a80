using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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
            var mainV = MainView as MainWindow;
            if (mainV != null)
            {
                var grid = mainV.Content as Grid;
                grid.Children.Add(this);
                grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E5E8E8"));
                grid.Children[0].Opacity = 0.20f;
            }
            return this;
        }

        public void Hide()
        {
            // Invoke lets Hide be called from the thread that builds the cards.
            MainView.Dispatcher.Invoke((Action)(() =>
            {
                var mainV = MainView as MainWindow;
                if (mainV != null)
                {
                    var grid = MainView.Content as Grid;
                    int index = grid.Children.IndexOf(this);
                    if (index >= 0)
                    {
                        grid.Children.RemoveAt(index);
                    }
                    grid.Background = null;
                    grid.Children[0].Opacity = 1;
                }
            }));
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
