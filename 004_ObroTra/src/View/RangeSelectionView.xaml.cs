using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using ObroTra.ViewModel;
using ObroTra.Util;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for RangeSelectionView.xaml
    /// </summary>
    public partial class RangeSelectionView : PPSViewBase
    {
        /// <summary>
        /// Actual Width of ThumbLeft and ThumbRight
        /// </summary>
        private double _actualThumbWidth;

        /// <summary>
        /// RangeSelectionViewModel reference
        /// </summary>
        private RangeSelectionViewModel _context;

        /// <summary>
        /// RangeSelectionViewConstructor
        /// </summary>
        public RangeSelectionView()
        {
            InitializeComponent();
            Loaded += RangeSliderControl_Loaded;

            MainWindow wnd = System.Windows.Application.Current.MainWindow
                as MainWindow;
            if (wnd != null)
            {
                wnd.lblTitle.Content = ResourceUtil.FindResource("RangeSelectionView_title");
                wnd.Header.Visibility = Visibility.Visible;
            }

            _context = ViewModelSession.Get<RangeSelectionViewModel>();
            this.DataContext = _context;
        }

        /// <summary>
        /// Method executed when Control is loaded
        /// </summary>
        /// <param name="sender">Object that send own event</param>
        /// <param name="e">RoutedEventArgs</param>
        private void RangeSliderControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is only known after layout, so the widths are read here and not in the
            // constructor.
            _actualThumbWidth = this.leftThumb.ActualWidth;
            // The whole slider is shifted right by one thumb width. The tick bar below is shifted
            // back by the same amount to cancel this.
            this.spnRangeSliderControl.Margin = new Thickness(_actualThumbWidth, 0, 0, 0);
            this.tickBar.Margin = new Thickness(-_actualThumbWidth, 0, 0, 0);
            this.UpdateWidths();

            this.tickBar.Minimum = (double)this._context.Minimum;
            this.tickBar.Maximum = (double)this._context.Maximum;
            // For example, Maximum 11 gives a tick every 5 pages.
            this.tickBar.TickFrequency = Math.Floor(this.tickBar.Maximum / 2);
        }

        /// <summary>
        /// Method executed when the left control is dragged
        /// </summary>
        /// <param name="sender">Object that send own event</param>
        /// <param name="e">DragCompletedEventArgs</param>
        private void LeftThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this._context.ChangeLeftPicture(sender, e);
        }

        /// <summary>
        /// Method executed when the right control is dragged
        /// </summary>
        /// <param name="sender">Object that send own event</param>
        /// <param name="e">DragCompletedEventArgs</param>
        void RightThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this._context.ChangeRightPicture(sender, e);
        }

        /// <summary>
        /// Method executed when the left control is being dragged
        /// </summary>
        /// <param name="sender">Object that send own event</param>
        /// <param name="e">DragDeltaEventArgs</param>
        private void LeftThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging changes nothing unless Maximum is above 1.
            if (this._context.Maximum > 1)
            {
                this.UpdateElementsWidth(this.leftRect, this.centerRect, e.HorizontalChange);
                this.UpdateRange(true, false);
            }
        }

        /// <summary>
        /// Method executed when the right control is being dragged
        /// </summary>
        /// <param name="sender">Object that send own event</param>
        /// <param name="e">DragDeltaEventArgs</param>
        private void RightThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this._context.Maximum > 1)
            {
                this.UpdateElementsWidth(this.centerRect, this.rightRect, e.HorizontalChange);
                this.UpdateRange(false, true);
            }
        }

        /// <summary>
        /// Updates left and right controls width
        /// </summary>
        /// <param name="rightControl">Right Control</param>
        /// <param name="leftControl">Left Control</param>
        /// <param name="horizontalChange">Mouse movement value</param>
        private void UpdateElementsWidth(FrameworkElement rightControl, FrameworkElement leftControl, double horizontalChange)
        {
            // Pixels per page. For example, a 520 px column with 10 px thumbs leaves 500 px, and
            // pages 1 to 11 give 50 px per page.
            var pageWidth = ((this.GridCol1.ActualWidth - (this._actualThumbWidth * 2)) / ((this._context.Maximum - this._context.Minimum)));

            // Snaps the movement to whole pages. With 50 px per page, a 70 px drag becomes 50.
            horizontalChange = pageWidth * Math.Round(horizontalChange / pageWidth);

            // The element that shrinks limits the change: rightControl when moving left,
            // leftControl when moving right. Neither width can go below zero. If centerRect is 30
            // px wide, a 50 px step is cut to 30.
            var maxWidthPossible = horizontalChange < 0 ? rightControl.Width : leftControl.Width;
            var changeWidth = maxWidthPossible - Math.Abs(horizontalChange) < 0 ? maxWidthPossible : Math.Abs(horizontalChange);
            changeWidth *= horizontalChange < 0 ? -1 : 1;

            rightControl.Width += changeWidth;
            leftControl.Width -= changeWidth;
        }

        /// <summary>
        /// Updates UI left and right controls range selection (start page and end page)
        /// </summary>
        /// <param name="changeLeftSide">When true change the left range selection</param>
        /// <param name="changeRightSide">When true change the right range selection</param>
        private void UpdateRange(bool changeLeftSide, bool changeRightSide)
        {
            if (this.leftRect != null && this.rightRect != null && this.centerRect != null)
            {
                double controlWidth = this.GridCol1.ActualWidth - (this._actualThumbWidth * 2);
                // This ratio is pages per pixel. With 10 pages over 500 px it is 0.02.
                var pageWidth = ((this._context.Maximum - this._context.Minimum) / controlWidth);

                if (changeLeftSide)
                {
                    // An empty left rectangle pins the start to Minimum exactly, avoiding
                    // rounding.
                    if (Math.Abs(this.leftRect.Width - 0) < Double.Epsilon)
                    {
                        this._context.StartPage = this._context.Minimum;
                    }
                    else
                    {
                        // Start is clamped to EndPage so it never passes the end. A 100 px
                        // leftRect gives 1 + 100 × 0.02 = 3.
                        this._context.StartPage = (int)Math.Min(
                            (double)this._context.EndPage,
                            Math.Round(this._context.Minimum + (this.leftRect.Width * pageWidth), 0, MidpointRounding.AwayFromZero));
                    }
                }

                if (changeRightSide)
                {
                    if (Math.Abs(this.rightRect.Width - 0) < Double.Epsilon)
                    {
                        this._context.EndPage = this._context.Maximum;
                    }
                    else
                    {
                        // End is clamped to at least StartPage. A 150 px rightRect gives 11 − 3 =
                        // 8.
                        this._context.EndPage = (int)Math.Max(
                            (double)this._context.StartPage,
                            Math.Round(this._context.Maximum - (this.rightRect.Width * pageWidth), 0, MidpointRounding.AwayFromZero));
                    }
                }

                // The thumb's right edge sits at the end of leftRect. The right thumb follows it
                // in the horizontal panel, offset by the width of centerRect.
                this.leftThumb.Margin = new Thickness(this.leftRect.Width - this._actualThumbWidth, 0, 0, 0);
                this.rightThumb.Margin = new Thickness(this.centerRect.Width, 0, 0, 0);
            }
        }

        /// <summary>
        /// Updates UI left and right controls range selection width
        /// </summary>
        private void UpdateWidths()
        {
            if (this.leftRect != null && this.rightRect != null && this.centerRect != null)
            {
                // The width is held at 1 px or more, so the page ratio stays positive before
                // layout has measured the column.
                double controlWidth = Math.Max(this.GridCol1.ActualWidth - (this._actualThumbWidth * 2), 1);
                var pageWidth = controlWidth / (this._context.Maximum - this._context.Minimum);

                // For example, Minimum 1, Maximum 11, pages 3 to 8 and 500 px give 50 px per page:
                // left 100 px, right 150 px, centre 250 px.
                this.leftRect.Width = Math.Max((this._context.StartPage - this._context.Minimum) * pageWidth, 0);
                this.rightRect.Width = Math.Max((this._context.Maximum - this._context.EndPage) * pageWidth, 0);

                if (this._context.StartPage == this._context.Minimum && this._context.EndPage == this._context.Maximum)
                {
                    // With the full range selected, the centre takes the whole width exactly, with
                    // no rounding from the sum.
                    this.centerRect.Width = controlWidth;
                }
                else
                {
                    double sumRects = this.leftRect.Width + this.rightRect.Width;
                    // When the two sides overflow the track, the centre falls to 0, since an
                    // element's width cannot be negative.
                    this.centerRect.Width = sumRects > controlWidth ? 0 : controlWidth - sumRects;
                }

                // When Width is unset (NaN), the laid-out width is used instead.
                double leftRectWidth = double.IsNaN(this.leftRect.Width) ? this.leftRect.ActualWidth : this.leftRect.Width;

                this.leftThumb.Margin = new Thickness(leftRectWidth - this._actualThumbWidth, 0, 0, 0);
                this.rightThumb.Margin = new Thickness(this.centerRect.Width, 0, 0, 0);

                this.tickBar.Width = controlWidth;
            }
        }
    }
}
