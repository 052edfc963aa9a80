using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// Shows a photo shrunk to fit maxHeight and maxWidth and lets the user drag a rectangle over
    /// it; each finished drag reports that part of the photo at its full resolution.
    /// </summary>
    public class CropControl : Canvas
    {
        public delegate void CroppedImageEvent(BitmapSource croppedImage);

        public event CroppedImageEvent CroppedImage;

        private readonly BitmapSource _image;
        private readonly double _scale;
        private readonly Rectangle _selection = new Rectangle { Stroke = Brushes.White, StrokeThickness = 2, Visibility = Visibility.Collapsed };
        private Point _start;

        public CropControl(BitmapSource image, double maxHeight, double maxWidth)
        {
            _image = image;
            // The same fit CropPhotoView gives its canvas: the photo only shrinks and keeps its
            // aspect. An unset (infinite) maximum leaves it at its own size.
            _scale = Math.Min(1, Math.Min(maxWidth / image.PixelWidth, maxHeight / image.PixelHeight));
            Width = image.PixelWidth * _scale;
            Height = image.PixelHeight * _scale;
            Children.Add(new Image { Source = image, Width = Width, Height = Height, Stretch = Stretch.Fill });
            Children.Add(_selection);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _start = Clamp(e.GetPosition(this));
            CaptureMouse();
            ShowSelection(_start);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ShowSelection(Clamp(e.GetPosition(this)));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
            var selection = new Rect(_start, Clamp(e.GetPosition(this)));
            // The selection is mapped back to the photo's pixels; a bare tap crops nothing.
            var crop = new Int32Rect((int)(selection.X / _scale), (int)(selection.Y / _scale),
                (int)(selection.Width / _scale), (int)(selection.Height / _scale));
            if (crop.Width > 0 && crop.Height > 0 && CroppedImage != null)
            {
                CroppedImage(new CroppedBitmap(_image, crop));
            }
        }

        private void ShowSelection(Point end)
        {
            var selection = new Rect(_start, end);
            SetLeft(_selection, selection.X);
            SetTop(_selection, selection.Y);
            _selection.Width = selection.Width;
            _selection.Height = selection.Height;
            _selection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Keeps a point inside the shown photo.
        /// </summary>
        private Point Clamp(Point point)
        {
            return new Point(Math.Max(0, Math.Min(point.X, Width)), Math.Max(0, Math.Min(point.Y, Height)));
        }
    }
}
