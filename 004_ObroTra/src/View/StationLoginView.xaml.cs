using System.Windows;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for StationLoginView.xaml: the way in for a station that is not ready.
    /// </summary>
    public partial class StationLoginView : PPSViewBase
    {
        public StationLoginView()
        {
            MainWindow wnd = Application.Current.MainWindow as MainWindow;
            if (wnd != null)
            {
                wnd.lblTitle.Content = "Welcome";
                wnd.Header.Visibility = Visibility.Visible;
            }

            DataContext = new StationLoginViewModel();
            InitializeComponent();
        }
    }
}
