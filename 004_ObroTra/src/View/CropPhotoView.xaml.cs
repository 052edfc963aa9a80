/*
 * Hosts a crop control for the session's CropPhotoViewModel and writes each crop back to it. The
 * control is built from the model's current image, then rebuilt when the model raises Revert.
 * DataContext must be set before LoadCropControl, because Model casts DataContext.
 */
using System.Windows;

namespace ObroTra.View
{
    using Controls;
    using ViewModel;
    using System.Windows.Media.Imaging;
    using Util;

    public partial class CropPhotoView
    {
        private CropControl _cropControl;
        protected CropPhotoViewModel Model => (CropPhotoViewModel)DataContext;

        #region Constructor

        public CropPhotoView()
        {            
            if (Application.Current.MainWindow is MainWindow)
            {
                var mainView = (MainWindow)Application.Current.MainWindow;
                mainView.lblTitle.Content = ResourceUtil.FindResource("CropPhotoView_title");
                mainView.Header.Visibility = Visibility.Visible;
            }

            InitializeComponent();
            DataContext = ViewModelSession.Get<CropPhotoViewModel>();           
            LoadCropControl();
            Model.Revert += RevertOriginalImage;
        }
        #endregion

        #region Core
        private void LoadCropControl()
        {
            var image = Model.CurrentImage;
            _cropControl = new CropControl(image, CropImage.MaxHeight, CropImage.MaxWidth);
            _cropControl.CroppedImage -= CroppedImage;
            _cropControl.CroppedImage += CroppedImage;
            CropImage.Children.Add(_cropControl);

            double width = image.PixelWidth;
            double height = image.PixelHeight;

            // A side's ratio exceeds 1 only when it overflows its maximum. With a 2000x1000 image
            // and a max of 800x600, the ratios are 2.5 and about 1.67.
            double scaleWidth = width > CropImage.MaxWidth ? width / CropImage.MaxWidth : 1;
            double scaleHeight = height > CropImage.MaxHeight ? height / CropImage.MaxHeight : 1;

            // The larger ratio limits the size, and the other side keeps the aspect ratio. In the
            // example, this gives 800x400.
            if (scaleWidth > scaleHeight)
            {
                CropImage.Width = width / scaleWidth;
                CropImage.Height = CropImage.Width / width * height;
            }
            else
            {
                CropImage.Height = height / scaleHeight;
                CropImage.Width = CropImage.Height / height * width;
            }
        }

        private void CroppedImage(BitmapSource bitmapSource)
        {
            Model.CroppedImage = bitmapSource;
        }

        private void RevertOriginalImage()
        {
            // The old control is removed first, so the panel holds only the rebuilt one.
            CropImage.Children.Remove(_cropControl);
            LoadCropControl();
        }
        #endregion
    }
}
