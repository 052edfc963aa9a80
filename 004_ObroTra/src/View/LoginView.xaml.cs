/*
 * Shows the login screen: sets the main window's title and header, then gives the view a new
 * LoginViewModel before loading its XAML.
 */
using System.Windows;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : PPSViewBase
    {
        public LoginView()
        {
            MainWindow wnd = Application.Current.MainWindow as MainWindow;
            // The header is left as it was when Application.MainWindow is null or not a
            // MainWindow.
            if (wnd != null)
            {
                wnd.lblTitle.Content = "Log in";
                wnd.Header.Visibility = Visibility.Visible;
            }

            DataContext = new LoginViewModel();
            InitializeComponent();
        }
    }
}
