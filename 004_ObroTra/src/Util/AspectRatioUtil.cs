using System.Windows.Media.Imaging;

namespace ObroTra.Util
{
    /// <summary>
    /// Aspect ratio checks for card images.
    /// </summary>
    public static class AspectRatioUtil
    {
        /// <summary>
        /// True when width : height is exactly 4 : 3, e.g. 800 x 600.
        /// </summary>
        public static bool IsAspectRatio4x3(BitmapSource image)
        {
            return image.PixelWidth * 3 == image.PixelHeight * 4;
        }
    }
}
