/*
 * A horizontal ScrollViewer that the user scrolls by dragging with the left mouse button, and that
 * keeps gliding after release. The preview mouse handlers only record the pointer X position and
 * set the drag flags. A DispatcherTimer reads that state on each tick and moves the offset. While
 * dragging, each tick turns the pointer movement since the last tick into a velocity. After
 * release, the last velocity decays by a fixed factor per tick until it is negligible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace ObroTra.View.Controls
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    public class EasedScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Velocity is multiplied by this on each tick after release; 10 px per tick drops to 9.6,
        /// then 9.216, and so on.
        /// </summary>
        private const double Deceleration = 0.960;
        private DispatcherTimer _timer;
        private bool _isDragging;
        private bool _isMoving;
        private double _actualMousePosition;
        private double _previousMousePosition;
        private double _velocity;

        public EasedScrollViewer()
        {
            _timer = new DispatcherTimer();
            // Runs while the control is in the visual tree, driving both dragging and the glide.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 2);
            _timer.Tick += timer_Tick;
            _timer.Start();
            Loaded += (sender, e) => _timer.Start();
            Unloaded += (sender, e) => _timer.Stop();
        }

        /// <summary>
        /// Public wrapper that jumps straight to an offset, with no easing.
        /// </summary>
        public void ScrollToHorizontal(double scrolled)
        {
            ScrollToHorizontalOffset(scrolled);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                if (_isMoving)
                {
                    // Velocity is the pixel distance the pointer moved since the previous tick.
                    // Subtracting it from the offset makes the content follow the pointer: a 10 px
                    // move to the right lowers the offset by 10.
                    _velocity = _actualMousePosition - _previousMousePosition;
                    _previousMousePosition = _actualMousePosition;

                    _isMoving = false;
                }
                else
                {
                    // A pointer held still for a tick leaves zero velocity, so releasing after a
                    // pause produces no glide.
                    _velocity = 0;
                }

                ScrollToHorizontalOffset(HorizontalOffset - _velocity);
            }
            else
            {
                // The glide stops once the velocity rounds to 0 at three decimals, that is below
                // 0.0005; from 10 px per tick this takes about 240 ticks.
                if ((Math.Abs(Math.Round(_velocity, 3)) - 0) > double.Epsilon)
                {
                    _velocity *= Deceleration;

                    ScrollToHorizontalOffset(HorizontalOffset - _velocity);
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.ChangedButton == MouseButton.Left)
            {
                // Both positions start equal so that the first tick of a drag yields no jump.
                _previousMousePosition = e.GetPosition(this).X;
                _actualMousePosition = e.GetPosition(this).X;

                _isDragging = true;
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if ((e.LeftButton == MouseButtonState.Pressed) && _isDragging)
            {
                _actualMousePosition = e.GetPosition(this).X;

                _isMoving = true;
            }
            else
            {
                // A move without the left button pressed ends the drag, which covers a button
                // released where this control got no mouse-up.
                _isDragging = false;
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.ChangedButton == MouseButton.Left)
            {
                _isDragging = false;
            }
        }
    }
}
