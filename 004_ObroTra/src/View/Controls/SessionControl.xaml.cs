/*
 * A session countdown banner. It measures time against a job timeout, in seconds, read from
 * settings by Start. Animation must be called repeatedly after Start. Each call publishes the
 * remaining seconds to PPSViewBase.RemainingTime and changes the banner in two stages. The first
 * stage is a one-time minutes notice shown on a blue background, hidden again about 20 seconds
 * later. The second stage is a seconds countdown shown on an orange background with the alert
 * image. The banner slides in and out through the "myStoryboardShow" and "myStoryboardHide"
 * storyboards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Commons.Utils;
using Infrastructure;
using ObroTra.Util;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// Interaction logic for SessionControl.xaml
    /// </summary>
    public partial class SessionControl : UserControl
    {
        private int _displayMessageSessionTime;
        private int _displayRemainingSessionTime;
        private int _jobSessionTimeout;
        private DateTime _startTime = DateTime.Now;
        public SessionControl()
        {
            InitializeComponent();
        }

        public void Start()
        {
            var settingInfra = InfraFactory.CreateInstance<ISettingInfra>();
            // Restarting the clock here means the timeout is counted from this call, not from
            // construction.
            _startTime = DateTime.Now;
            _jobSessionTimeout = settingInfra.Load().JobSessionTimeout;
            _displayMessageSessionTime = settingInfra.Load().DisplayMessageSessionTime;
            _displayRemainingSessionTime = settingInfra.Load().DisplayRemainingSessionTime;
        }

        public void Animation()
        {
            double expectedPingTime = _jobSessionTimeout;
            // Remaining seconds: with a 300 s timeout and 280.4 s elapsed, this gives 19.6. It
            // goes negative once the timeout has passed.
            double timeDiff = Convert.ToDouble(expectedPingTime - (DateTime.Now.Subtract(_startTime)).TotalSeconds);
            PPSViewBase.RemainingTime = timeDiff;

            // A message time of 0 turns the minutes notice off. The block below sets the time to
            // 0, so the notice fires at most once per Start.
            if (_displayMessageSessionTime > 0 && timeDiff <= _displayMessageSessionTime)
            {
                Message.Text = ResourceUtil.FindResource("MainWindows_session_closed_in");
                // Only the minutes component is shown: 120 s displays as 2, and 90 s as 1.
                RemainingTime.Text = string.Format("{0} {1}", TimeSpan.FromSeconds(_displayMessageSessionTime).Minutes, ResourceUtil.FindResource("MainWindows_min"));

                ImageAlert.Visibility = Visibility.Hidden;
                Color? backgroundColor = ColorConverter.ConvertFromString("#0096D6") as Color?;
                if (backgroundColor != null)
                    Background = new SolidColorBrush(backgroundColor.Value);

                _startTime = DateTime.Now;
                // Subtracting (timeout − message time) leaves the timeout equal to the message
                // time. Because the clock was reset on the line above, the remaining time keeps
                // counting down from where it was: a 300 s timeout with 120 s left becomes a 120 s
                // timeout from now.
                _jobSessionTimeout -= _jobSessionTimeout - _displayMessageSessionTime;
                _displayMessageSessionTime = 0;

                // Background thread that sleeps 20 times for one second, then hides the banner on
                // the UI thread through Dispatcher.Invoke.
                ThreadManager.CreateThread("Animation", () =>
                                                        {
                                                            int dc = 0;
                                                            do
                                                            {
                                                                ThreadManager.Sleep(1000);
                                                                dc ++;
                                                            } while (dc < 20);

                                                            Dispatcher.Invoke((Action)(() => StartEffectAnimation(false)));
                                                        }).Start();

                StartEffectAnimation(true);
                // Re-evaluates at once with the new clock. The message time is now 0, so this call
                // can only take the seconds branch.
                Animation();
            }
            else if (timeDiff >= 0 && timeDiff <= _displayRemainingSessionTime)
            {
                Message.Text = ResourceUtil.FindResource("MainWindows_session_closed_in");
                // Shows only the seconds component: 19.6 s displays as 19, but 75 s would display
                // as 15.
                RemainingTime.Text = string.Format("{0} {1}", TimeSpan.FromSeconds(timeDiff).Seconds, ResourceUtil.FindResource("MainWindows_sec"));

                // The orange styling and show animation run only while the top margin is -26, so
                // repeated calls during the countdown don't restart the storyboard.
                if (Math.Abs(Margin.Top - -26) < float.Epsilon)
                {
                    ImageAlert.Visibility = Visibility.Visible;
                    Color? backgroundColor = ColorConverter.ConvertFromString("#f7931d") as Color?;
                    if (backgroundColor != null)
                        Background = new SolidColorBrush(backgroundColor.Value);
                    StartEffectAnimation(true);
                }
            }
        }

        public void Stop()
        {
            // Hides only when the top margin is 0.
            if (Math.Abs(Margin.Top - 0) < float.Epsilon)
            {
                StartEffectAnimation(false);
            }
        }

        private void StartEffectAnimation(bool show)
        {
            // Resolved by key from the control's resources; the result is cast and started
            // directly.
            var doubleAnimationStoryboard = (Storyboard)TryFindResource(show ? "myStoryboardShow" : "myStoryboardHide");
            doubleAnimationStoryboard.Begin();
        }
    }
}
