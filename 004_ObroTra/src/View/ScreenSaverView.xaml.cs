/*
 * Hides the main window's header bar when the screen-saver window is created; other views make it
 * visible again.
 */
using System.Windows;
using System.Windows.Controls;
using ObroTra.Util;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for ScreenSaverView.xaml
    /// </summary>
    public partial class ScreenSaverView : Window
    {
        public ScreenSaverView()
        {
            InitializeComponent();
            var mainV = Application.Current.MainWindow as MainWindow;
            if (mainV != null) mainV.Header.Visibility = Visibility.Hidden;
        }
    }
}
