using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Infrastructure;
using ObroTra.Util;
using ObroTra.View;

namespace ObroTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private DispatcherTimer _idleTimer;

        public MainWindow()
        {
            InitializeComponent();
            // Taken out here, on the window's thread, since view models read them from worker
            // threads.
            showLoadMessageSB = (Storyboard)FindResource("showLoadMessageSB");
            hideLoadMessageSB = (Storyboard)FindResource("hideLoadMessageSB");
            mainSB = (Storyboard)FindResource("mainSB");
            // Views are placed once the window's visual tree exists.
            Loaded += MainWindow_Loaded;
        }

        public Storyboard showLoadMessageSB { get; private set; }
        public Storyboard hideLoadMessageSB { get; private set; }
        public Storyboard mainSB { get; private set; }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PPSViewBase.MainView = this;

            // IdleTime is in milliseconds; the restart screen shows after that long without a
            // touch or a key.
            long idleTime = InfraFactory.CreateInstance<ISettingInfra>().Load().IdleTime;
            if (idleTime > 0)
            {
                _idleTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(idleTime) };
                _idleTimer.Tick += IdleTimer_Tick;
                // Input to any window of the program counts, the page picker's too.
                InputManager.Current.PreProcessInput += ResetIdleTime;
                _idleTimer.Start();
            }

            StartOver();
        }

        /// <summary>
        /// The station status decides the first screen: activation or login, terms of use, or the
        /// release code.
        /// </summary>
        private void StartOver()
        {
            try
            {
                PPSViewBase.Navigate<RequestView>(isCheckStatus: true);
            }
            catch (Exception ex)
            {
                // A server that cannot be reached shows the error screen; the restart screen
                // tries again.
                PPSViewBase.ShowBlocking(new BlockingOperationView(ex));
            }
        }

        private void ResetIdleTime(object sender, PreProcessInputEventArgs e)
        {
            InputEventArgs input = e.StagingItem.Input;
            // The timer is off while the restart screen shows.
            if (_idleTimer.IsEnabled && (input is MouseButtonEventArgs || input is KeyEventArgs || input is TouchEventArgs))
            {
                _idleTimer.Stop();
                _idleTimer.Start();
            }
        }

        private void IdleTimer_Tick(object sender, EventArgs e)
        {
            _idleTimer.Stop();
            var screenSaver = new ScreenSaverView { Owner = this };
            // A touch closes the restart screen and the program starts over.
            screenSaver.PreviewMouseDown += (s, args) =>
            {
                screenSaver.Close();
                PPSViewBase.HideAlertMessage();
                SessionUtil.CleanAll();
                StartOver();
                _idleTimer.Start();
            };
            screenSaver.Show();
        }
    }
}
