using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Model.JobRelease;
using ObroTra.Util;

namespace ObroTra.ViewModel.Controls
{
    /// <summary>
    /// Card of an image document: one page, a crop button, and the picture's resolution.
    /// </summary>
    public class ImageCardControlViewModel : BaseCardControlViewModel
    {
        private const string _resolutionFormat = "{0} x {1}";
        private const int _qualityLevel = 90;

        public ImageCardControlViewModel(DocumentModel doc)
            : base(doc)
        {
        }

        /// <summary>
        /// An image always prints as one page.
        /// </summary>
        public override int NumberOfPages
        {
            get
            {
                return 1;
            }
        }

        public override string PagesFormatted
        {
            get
            {
                return NumberOfPages + " " + ResourceUtil.FindResource("CardControl_page");
            }
        }

        /// <summary>
        /// Return the crop button image.
        /// </summary>
        public override ImageSource ImageButton
        {
            get
            {
                return _iconCrop;
            }
        }

        public override string NameButton
        {
            get
            {
                return ResourceUtil.FindResource("CardControl_crop");
            }
        }

        public override ImageSource IconFileExtension
        {
            get
            {
                return BitmapFrame.Create(SettingBusiness.IconExtension(DocumentModel.Mime));
            }
        }

        public override Visibility Visibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// An image shows its resolution instead of a page count.
        /// </summary>
        public override Visibility PagesFormattedVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Width x height of the picture shown on the card, empty while only the loading or broken
        /// icon is shown.
        /// </summary>
        public override string FormattedResolution
        {
            get
            {
                BitmapSource picture = ActualThumb as BitmapSource;
                if (picture == null || picture == _iconLoading || picture == _iconBroken)
                {
                    return string.Empty;
                }
                return string.Format(_resolutionFormat, picture.PixelWidth, picture.PixelHeight);
            }
        }

        /// <summary>
        /// Resolution and size, e.g. "800 x 600 - 1.2 MB".
        /// </summary>
        public override string Details
        {
            get
            {
                string resolution = FormattedResolution;
                return (resolution.Length == 0 ? string.Empty : resolution + " - ") + FormattedSize;
            }
        }

        /// <summary>
        /// Replaces the card's image with the cropped one. The image before it is kept as the
        /// previous file, so Revert can bring it back.
        /// </summary>
        public void ReplaceImage(BitmapSource image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Runs before any write, so the current file and thumbnail are still the ones before
            // the crop.
            MoveCurrentToPrevious();

            //Image
            var imageFileRepository = CurrentFile.Repository;
            var streamImageFile = imageFileRepository.OpenWrite(CurrentFile);
            var jpeg = new JpegBitmapEncoder { QualityLevel = _qualityLevel };
            jpeg.Frames.Add(BitmapFrame.Create(image));
            jpeg.Save(streamImageFile);
            imageFileRepository.CloseStream(CurrentFile);

            //Thumb
            if (CurrentThumbFile != null)
            {
                var thumbFileRepository = CurrentThumbFile.Repository;
                var streamThumbFile = thumbFileRepository.OpenWrite(CurrentThumbFile);
                var bmp = new BmpBitmapEncoder();
                bmp.Frames.Add(BitmapFrame.Create(image));
                bmp.Save(streamThumbFile);
                thumbFileRepository.CloseStream(CurrentThumbFile);
            }

            ActualThumb = image;
            OnPropertyChanged(() => FormattedResolution);
            OnPropertyChanged(() => Details);
        }
    }
}
