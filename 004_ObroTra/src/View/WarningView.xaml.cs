/*
 * An overlay warning page built on PPSViewBase. It offers a primary action and an optional cancel
 * action, both exposed as events. Either click path hides the overlay first and then raises its
 * event. When the WarningViewModel has a non-zero Timeout, a timer started on Loaded triggers the
 * primary action automatically after that interval. Unloaded stops and discards the timer. A
 * static IsVisible flag records whether any warning is currently shown over the page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ObroTra.Util;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for Warningview.xaml
    /// </summary>
    public partial class WarningView : PPSViewBase
    {
        private DispatcherTimer _dispatcherTimer;
        public WarningView(WarningViewModel vm)
        {
            DataContext = vm;
            InitializeComponent();
            Loaded += WarningView_Loaded;
            Unloaded += WarningView_UnLoaded;
        }
        private void WarningView_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked when the view loads, so a cancel handler must be subscribed before then or
            // the cancel button stays hidden.
            if (DoCancelAction == null)
            {
                btnCancelAction.Visibility = Visibility.Hidden;
            }
            var vm = DataContext as WarningViewModel;
            if (vm != null && vm.Timeout != TimeSpan.Zero)
            {
                if (_dispatcherTimer == null)
                {
                    // IsEnabled = true already starts the timer. The timer is created once per
                    // load; it is reused only if Unloaded has not cleared it.
                    _dispatcherTimer = new DispatcherTimer
                    {
                        Interval = vm.Timeout,
                        IsEnabled = true
                    };
                    _dispatcherTimer.Tick += DispatcherTimer_Timer_Tick;
                }
                _dispatcherTimer.Start();
            }
        }

        private void DispatcherTimer_Timer_Tick(object sender, EventArgs e)
        {
            if (_dispatcherTimer != null)
            {
                // Timing out behaves like a primary click: Hide stops this timer, so it fires
                // once.
                ClickPrimaryAction();
            }
        }

        private void WarningView_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
                _dispatcherTimer = null;
            }
        }

        /// <summary>
        /// Static, so it is shared by every WarningView rather than tracking a single instance.
        /// </summary>
        public static bool IsVisible { get; set; }

        public WarningView Show()
        {
            IsVisible = true;
            ShowOverPage();
            return this;
        }

        public void Hide()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
            // Runs through MainView's dispatcher, so Hide can be called from a non-UI thread.
            MainView.Dispatcher.Invoke((Action)(() =>
            {
                IsVisible = false;
                RemoveFromPage();
            }));
        }

        public void ClickCancelAction()
        {
            ClickCancelAction(null, null);
        }

        public void ClickPrimaryAction()
        {
            ClickPrimaryAction(null, null);
        }

        public event CancelAction DoCancelAction;
        private void ClickCancelAction(object sender, RoutedEventArgs e)
        {
            Hide();
            if (DoCancelAction != null) DoCancelAction();
        }

        public event PrimaryAction DoPrimaryAction;
        private void ClickPrimaryAction(object sender, RoutedEventArgs e)
        {
            Hide();
            if (DoPrimaryAction != null) DoPrimaryAction();
        }

        public delegate void CancelAction();
        public delegate void PrimaryAction();
    }
}
