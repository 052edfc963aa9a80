/*
 * Shows the screen after printing and returns to the request screen on its own. Loading starts a
 * 10-second timer. Its first tick clears all session data and navigates to RequestView, and
 * unloading stops the timer and drops it.
 */
using ObroTra.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;
using ObroTra.Util;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for PrintedView.xaml
    /// </summary>
    public partial class PrintedView : PPSViewBase
    {
        private DispatcherTimer _dispatcherTimer;
        public PrintedView()
        {
            MainWindow wnd = System.Windows.Application.Current.MainWindow
                as MainWindow;
            if (wnd != null)
            {
                wnd.lblTitle.Content = ResourceUtil.FindResource("PrintedView_title");
                wnd.Header.Visibility = Visibility.Visible;
            }
            
            this.DataContext = ViewModelSession.Get<PrintedViewModel>();

            InitializeComponent();
            Loaded += Load;
            Unloaded += UnLoad;
        }

        private void Load(Object sender, RoutedEventArgs e)
        {
            _dispatcherTimer = new DispatcherTimer();
            // A TimeSpan of 0 h, 0 min, 10 s, so the timer fires ten seconds after load.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 10);
            _dispatcherTimer.IsEnabled = true;
            _dispatcherTimer.Tick += DispatcherTimer_Timer_Tick;
            _dispatcherTimer.Start();
        }

        private void UnLoad(Object sender, RoutedEventArgs e)
        {
            _dispatcherTimer.Stop();
            // Clearing the field lets the tick handler tell that the view has already been
            // unloaded.
            _dispatcherTimer = null;
        }

        private void DispatcherTimer_Timer_Tick(Object sender, EventArgs e)
        {
            // Skips the reset when the view was unloaded before this tick was handled.
            if (_dispatcherTimer != null)
            {
                SessionUtil.CleanAll();
                Navigate<RequestView>(null, false);
            }
        }
    }
}
