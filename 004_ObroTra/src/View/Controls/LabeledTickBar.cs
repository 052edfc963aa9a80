using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// Tick bar of the page range slider that writes the page number beside each tick: at
    /// Minimum, every TickFrequency pages after it, and at Maximum.
    /// </summary>
    public class LabeledTickBar : TickBar
    {
        public LabeledTickBar()
        {
            // A lone tick bar has no size or brush of its own, as it would get inside a Slider.
            MinHeight = 24;
            Fill = Brushes.Black;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            double range = Maximum - Minimum;
            if (range <= 0)
            {
                return;
            }
            // A frequency of 0 (Maximum below 2) labels only both ends.
            double step = TickFrequency > 0 ? TickFrequency : range;
            for (double page = Minimum; page < Maximum; page += step)
            {
                DrawLabel(dc, page, range);
            }
            DrawLabel(dc, Maximum, range);
        }

        private void DrawLabel(DrawingContext dc, double page, double range)
        {
            var text = new FormattedText(page.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Fill, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // Centred under the tick, which sits at the page's share of the width.
            double x = (page - Minimum) / range * ActualWidth - text.Width / 2;
            dc.DrawText(text, new Point(x, ActualHeight - text.Height));
        }
    }
}
