/*
 * Holds the image state of a crop screen: an assigned stream is decoded into CurrentImage, the
 * first image decoded is kept as OriginalImage, and a CroppedImage set from outside records the
 * crop and its resolution. Revert swaps the matching card's file back to its previous version,
 * reloads it into a new stream and clears the crop. Done hands the crop to the matching image card
 * and clears state; Cancel only clears state. Both then return to the card list screen.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ObroTra.Util;
using ObroTra.View;
using ObroTra.ViewModel.Controls;
using System.Linq;

namespace ObroTra.ViewModel
{
    public class CropPhotoViewModel : ViewModelBase
    {
        #region attributes
        /// <summary>
        /// Shown as the new resolution until a crop is set.
        /// </summary>
        private const string _noResolutionInformed = "-";
        protected const string _resolutionFormat = "{0} x {1}";
        /// <summary>
        /// JPEG quality, on a 0 to 100 scale, used by ConvertImageToBytes.
        /// </summary>
        private const int _qualityLevel = 90;

        private BitmapSource currentImage;
        private MemoryStream _currentImageStream;
        private string _newResolution;
        private BitmapSource _originalImage;
        private BitmapSource _croppedImage;
        #endregion

        #region properties

        /// <summary>
        /// True after a revert until the next CroppedImage assignment; with a non-null crop it
        /// enables Done.
        /// </summary>
        protected bool IsRevert { get; set; }
        
        public BitmapSource CurrentImage
        {
            get { return this.currentImage; }
            protected set
            {
                // Only the first non-null value becomes OriginalImage; later assignments, null
                // included, leave it unchanged.
                if (this.OriginalImage == null)
                {
                    this.OriginalImage = value;
                }
                this.currentImage = value;
            }
        }

        #endregion

        #region .ctor

        public CropPhotoViewModel()
        {
            IsRevert = false;
            NewResolution = _noResolutionInformed;
        }

        #endregion

        #region events
        public delegate void ClickRevertEvent();

        public event ClickRevertEvent Revert;

        protected virtual void OnRevert()
        {
            // Copies the handler first so an unsubscribe between the check and the call cannot
            // leave it null.
            var handler = Revert;
            if (handler != null) handler();
        }
        #endregion

        #region interpreter


        public ICommand ClickRevert
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Matched by a case-insensitive Name comparison; nothing happens when no
                        // card matches or its current and previous files are the same.
                        var file = ViewModelSession.Get<CardListViewModel>().FilesToPrint.FirstOrDefault(o => string.Compare(o.Name, Name, StringComparison.OrdinalIgnoreCase) == 0);
                        if (file != null && file.CurrentFile != file.PreviousFile)
                        {
                            PPSViewBase.ChangeLoadingMessage("Loading...");
                            file.RevertToPrevious();
                            // The previous file is opened, copied into a new memory stream and
                            // closed, so the copy outlives the repository stream; the setter then
                            // decodes it.
                            file.PreviousFile.Repository.OpenRead(file.PreviousFile);
                            var cloneMemoryStream = new MemoryStream();
                            file.PreviousFile.FileStream.CopyTo(cloneMemoryStream);
                            file.PreviousFile.Repository.CloseStream((file.PreviousFile));
                            CurrentImageStream = cloneMemoryStream;
                            CroppedImage = CurrentImage;
                            PPSViewBase.HideLoadingControl();
                            // Set after CroppedImage, whose setter resets IsRevert to false.
                            IsRevert = true;
                            OnRevert();
                        }
                    });
            }
        }

        public ICommand ClickCancel
        {
            get
            {
                // Cancel closes the image stream and clears the crop and revert before leaving.
                return new RelayCommand(() =>
                {
                    ProcessClickCancel();
                });
            }
        }

        public ICommand ClickDone
        {
            get
            {
                // Runs only after a revert or once a crop is set.
                return new RelayCommand(() =>
                {
                    ProcessClickDone();
                    PPSViewBase.Navigate<CardListView>();
                }, () => IsRevert || CroppedImage != null);
            }
        }
        #endregion

        #region methods
        public MemoryStream CurrentImageStream
        {
            get { return this._currentImageStream; }
            set
            {
                this._currentImageStream = value;
                if (this._currentImageStream != null)
                {
                    // Rewinds before decoding; assigning null only stores it.
                    this._currentImageStream.Position = 0;
                    this.CurrentImage = BitmapFrame.Create(this._currentImageStream);
                    OnPropertyChanged(() => OriginalResolution);
                }
            }
        }

        public void ProcessClickDone()
        {
            // Matched here by DocumentModel.Name; the crop is applied and state cleared only when
            // the match is an ImageCardControlViewModel.
            var file = ViewModelSession.Get<CardListViewModel>().FilesToPrint.FirstOrDefault(o => string.Compare(o.DocumentModel.Name, Name, StringComparison.OrdinalIgnoreCase) == 0);
            if (CroppedImage != null && file != null && file is ImageCardControlViewModel)
            {

                ((file as ImageCardControlViewModel)).ReplaceImage(CroppedImage);

                CurrentImageStream.Close();
                CurrentImageStream = null;
                this.CroppedImage = null;
                this.CurrentImage = null;

            }
        }

        public void ProcessClickCancel()
        {
            if (CurrentImageStream != null)
            {
                CurrentImageStream.Close();
            }
            CurrentImageStream = null;
            this.CroppedImage = null;
            this.CurrentImage = null;
            PPSViewBase.Navigate<CardListView>();
        }


        /// <summary>
        /// Returns null for null input; otherwise encodes a single frame as JPEG.
        /// </summary>
        public byte[] ConvertImageToBytes(BitmapSource bitmapSource)
        {
            if (bitmapSource == null)
            {
                return null;
            }

            var memoryStream = new MemoryStream();
            var encoder = new JpegBitmapEncoder { Frames = { BitmapFrame.Create(bitmapSource) }, QualityLevel = _qualityLevel };

            encoder.Save(memoryStream);
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            return memoryStream.ToArray();
        }

        #endregion

        #region auxiliar
        public string Name { get; set; }
        public string OriginalResolution
        {
            get
            {
                // Read from the current image, for example "640 x 480".
                return String.Format(_resolutionFormat, CurrentImage.PixelWidth, CurrentImage.PixelHeight);
            }
        }

        public string NewResolution
        {
            get { return _newResolution; }
            set
            {
                _newResolution = value;
                OnPropertyChanged(() => NewResolution);
            }
        }

        public BitmapSource OriginalImage
        {
            get { return _originalImage; }
            set { _originalImage = value; }
        }

        public BitmapSource CroppedImage
        {
            get { return _croppedImage; }
            set
            {
                // Any assignment, null included, clears IsRevert; NewResolution changes only for a
                // non-null crop, so clearing keeps the last text.
                _croppedImage = value;
                IsRevert = false;
                if (_croppedImage != null)
                {
                    NewResolution = String.Format(_resolutionFormat, value.PixelWidth, value.PixelHeight);
                }
            }
        }
        #endregion
    }
}
