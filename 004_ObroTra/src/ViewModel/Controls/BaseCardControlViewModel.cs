/*
 * Backs one card in the card list: a document or photo offered for printing, with its selection,
 * copy count, colour and duplex choice, cost, thumbnail, edit history and print job.
 * SetDocumentModel links the card to download-repository entries for its working file and
 * thumbnail, then loads the thumbnail through the thumbnail queue, while the range or crop button
 * downloads the current file and hands it to the next screen. Edits keep three entries per file,
 * Original, Previous and Current, which MoveCurrentToPrevious and RevertToPrevious rotate. Print
 * fetches the current file if it has no stream, then spools it on an STA thread through the
 * printing proxy, whose job and printer events drive PrintingStatus, progress, the printed-pages
 * report and failure logging. Pause, resume and cancel coordinate with that thread through
 * NextStatus, and the static StopPrinting flag mutes failure logging for every card at once.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Runtime.InteropServices;
using System.Printing;

using ObroTra.View;
using ObroTra.Util;

using Model.JobRelease;
using Model.Report;
using Model.Enums;

using GaldeNix.Facade;

using FileStreaming.Download;
using FileStreaming.Repository;

using Commons.Enums;
using Commons.Utils;
using Commons.Exceptions;

using DocumentHandler.DocumentHandler;
using DocumentHandler.DocumentHandler.Printing;

using Infrastructure;

namespace ObroTra.ViewModel.Controls
{
    /// <summary>
    /// Abstract base of every card view model: subclasses supply page count, button, icon and
    /// detail texts, and a DocumentCardControlViewModel instance takes the range path in
    /// ClickButton while any other card takes the crop path.
    /// </summary>
    public abstract class BaseCardControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults for a new card are one copy, colour and simplex; DocCost treats any colour
        /// value other than exactly "color" as black and white.
        /// </summary>
        protected int _numberCopy = 1;
        protected string _PrintSettingsColor = "color";
        protected string _PrintSettingsSimplex = "simplex";

        private IDocumentHandler _documentHandler;
        private IImageHandler _imageHandler;

        /// <summary>
        /// Null means no choice has been stored yet, which Selected reads as selected as long as
        /// the card is selectable.
        /// </summary>
        private bool? _selected;
        /// <summary>
        /// True only while the document is supported and its working file exists with status RDY;
        /// recomputed on every SetDocumentModel call and every Selected set.
        /// </summary>
        private bool _selectable;

        protected decimal _docCost;

        private ImageSource _actualThumb;

        public delegate void SupportedChangedEvent(bool isSupported);
        public delegate void SelectChangedEvent(bool isSelected);
        public delegate void NumberCopyChangedEvent();
        public delegate void PrintSettingsColorChangedEvent();

        /// <summary>
        /// Shared images, decoded once for all cards from pack URIs in this assembly: the crop and
        /// range icons, the placeholder shown while a thumbnail loads and the one shown when there
        /// is no preview.
        /// </summary>
        public static ImageSource _iconCrop = BitmapFrame.Create(new Uri("pack://application:,,,/ObroTra;component/View/Images/Crop.png"));
        public static ImageSource _iconRange = BitmapFrame.Create(new Uri("pack://application:,,,/ObroTra;component/View/Images/Range.png"));
        public static ImageSource _iconLoading = BitmapFrame.Create(new Uri("pack://application:,,,/ObroTra;component/View/Images/loading_56.png"));
        public static ImageSource _iconBroken = BitmapFrame.Create(new Uri("pack://application:,,,/ObroTra;component/View/Images/broken_image.png"));

        #region abstract topics

        public abstract int NumberOfPages
        {
            get;
        }

        public abstract string PagesFormatted
        {
            get;
        }

        public abstract ImageSource ImageButton
        {
            get;
        }

        public abstract string NameButton
        {
            get;
        }

        public abstract ImageSource IconFileExtension
        {
            get;
        }

        public abstract Visibility Visibility
        {
            get;
        }

        public abstract Visibility PagesFormattedVisibility
        {
            get;
        }

        public abstract string FormattedResolution
        {
            get;
        }

        public abstract string Details
        {
            get;
        }

        #endregion

        public bool notSelected
        {
            get; set;
        }

        public DocumentModel DocumentModel
        {
            get;
            protected set;
        }
        public IDownloadedFile OriginalFile
        {
            get;
            protected set;
        }

        public IDownloadedFile PreviousFile
        {
            get;
            set;
        }

        public IDownloadedFile CurrentFile
        {
            get;
            set;
        }

        public IDownloadedFile OriginalThumbFile
        {
            get;
            protected set;
        }

        public IDownloadedFile PreviousThumbFile
        {
            get;
            set;
        }

        public IDownloadedFile CurrentThumbFile
        {
            get;
            set;
        }

        /// <summary>
        /// Visibility of color buttons
        /// </summary>
        public Visibility ColorVisibility
        {
            // Reads the app-wide printer on every get, so the colour buttons collapse whenever
            // that printer reports no colour support.
            get
            {
                if (!App.Printer.ColorAvailable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public virtual ImageSource IconLoading
        {
            get
            {
                return BaseCardControlViewModel._iconLoading;
            }
            set
            {
            }
        }

        /// <summary>
        /// The setter ignores its value; the name always comes from the current DocumentModel, as
        /// MimeType and IsSupportedFile do for theirs.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return DocumentModel.Name;
            }
            set
            {
            }
        }

        public virtual string MimeType
        {
            get
            {
                return DocumentModel.Mime;
            }
            set
            {
            }
        }

        public virtual bool IsSupportedFile
        {
            get
            {
                // A card without a model counts as unsupported, which is what SetDocumentModel's
                // first call reads as the old value.
                if (DocumentModel == null)
                {
                    return false;
                }
                return DocumentModel.IsSupported;
            }
            set
            {
            }
        }

        /// <summary>
        /// Setting business layer
        /// </summary>
        public ISettingInfra SettingBusiness
        {
            get;
            set;
        }
        /// <summary>
        /// Document handler for file conversion
        /// </summary>
        public IDocumentHandler DocumentHandler
        {
            // Created from DocumentHandlerFactory on the first read unless one was assigned
            // before; the print thread hands it to the proxy.
            get
            {
                if (_documentHandler == null)
                {
                    _documentHandler = DocumentHandlerFactory.GetInstance<IDocumentHandler>();
                }
                return _documentHandler;
            }
            set
            {
                _documentHandler = value;
            }
        }

        /// <summary>
        /// Image handler
        /// </summary>
        public IImageHandler ImageHandler
        {
            // Same lazy creation as DocumentHandler, also handed to the proxy when printing.
            get
            {
                if (_imageHandler == null)
                {
                    _imageHandler = DocumentHandlerFactory.GetInstance<IImageHandler>();
                }
                return _imageHandler;
            }
            set
            {
                _imageHandler = value;
            }
        }

        /// <summary>
        /// Number of copies
        /// </summary>
        public int NumberCopy
        {
            get
            {
                return _numberCopy;
            }
            // This setter raises no DocCost change; ClickPlus and ClickMinus raise it themselves
            // after changing the count.
            set
            {
                _numberCopy = value;
                this.OnPropertyChanged(() => DescriptionNumberCopy);
                this.OnPropertyChanged(() => NumberCopy);
                if (NumberCopyChanged != null)
                {
                    NumberCopyChanged();
                }
            }
        }

        /// <summary>
        /// Print color
        /// </summary>
        public string PrintSettingsColor
        {
            get
            {
                return _PrintSettingsColor;
            }
            // Only the PrintSettingsColorChanged event is raised here, not PropertyChanged, so
            // bindings to this property are not refreshed by it.
            set
            {
                _PrintSettingsColor = value;
                if (PrintSettingsColorChanged != null)
                {
                    PrintSettingsColorChanged();
                }
            }
        }

        /// <summary>
        /// Description of the number of copy
        /// </summary>
        public string DescriptionNumberCopy
        {
            get
            {
                // Only more than one copy takes the plural text; 0 and 1 both use the singular.
                return _numberCopy > 1 ? ResourceUtil.FindResource("CardControl_copies") : ResourceUtil.FindResource("CardControl_copy");
            }
        }

        /// <summary>
        /// Print simplex or duplex
        /// </summary>
        public string PrintSettingsSimplex
        {
            get
            {
                return _PrintSettingsSimplex;
            }
            set
            {
                _PrintSettingsSimplex = value;
                this.OnPropertyChanged(() => PrintSettingsSimplex);
            }
        }

        /// <summary>
        /// Text to display if the thumb is loading
        /// </summary>
        public string TextThumbLoading
        {
            get;
            set;
        }

        /// <summary>
        /// A selectable card with no stored choice reads as selected; a card that is not selectable
        /// always reads false, whatever was stored.
        /// </summary>
        public bool Selected
        {
            get
            {
                if (this._selectable)
                {
                    if (!this._selected.HasValue)
                    {
                        return true;
                    }
                    else
                    {
                        return this._selected.Value;
                    }
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Setting either true or false on a card whose file is not ready clears the stored
                // choice and makes it unselectable, so SelectChanged listeners get false.
                if (this.DocumentModel.IsSupported && this.DocumentModel.WorkingFile != null && this.DocumentModel.WorkingFile.Status == FileStatusEnum.RDY)
                {
                    this._selectable = true;
                    this._selected = new bool?(value);
                }
                else
                {
                    this._selectable = false;
                    this._selected = null;
                }
                this.OnPropertyChanged(() => Selected);
                if (SelectChanged != null)
                {
                    SelectChanged(Selected);
                }
            }
        }

        public string FormattedSize
        {
            get
            {
                // The model's size goes to FormatUtils as a double for display.
                return FormatUtils.FormatByteSize(Convert.ToDouble(DocumentModel.Size));
            }
        }

        public string DocumentCost
        {
            get
            {
                return "Cost";
            }
        }

        public decimal DocCost
        {
            get
            {
                // An explicit colour setting on the card picks the rate; only when it is null does
                // the shared PrintSettingsModel.Color decide.
                decimal CostPerPage = 0;
                if (PrintSettingsColor != null)
                {
                    if (PrintSettingsColor.Equals("color"))
                    {
                        CostPerPage = PrintSettingsModel.CostPerPageColor;
                    }
                    else
                    {
                        CostPerPage = PrintSettingsModel.CostPerPageBw;
                    }
                }
                else
                {
                    if (PrintSettingsModel.Color.Equals("color"))
                    {
                        CostPerPage = PrintSettingsModel.CostPerPageColor;
                    }
                    else
                    {
                        CostPerPage = PrintSettingsModel.CostPerPageBw;
                    }
                }
                // Pages times per-page rate times copies, e.g. 3 pages at a colour rate of 0.10
                // with 2 copies gives 0.60.
                return NumberOfPages * CostPerPage * NumberCopy;
            }
            set
            {
                _docCost = value;
                this.OnPropertyChanged(() => DocCost);
            }
        }

        public ImageSource ActualThumb
        {
            get
            {
                // When nothing has been assigned yet, the first read decodes straight from the
                // original thumbnail entry's repository stream.
                if (_actualThumb == null)
                {
                    OriginalThumbFile.Repository.OpenRead(OriginalThumbFile);
                    _actualThumb = BitmapFrame.Create(OriginalThumbFile.FileStream);
                }
                return _actualThumb;
            }
            set
            {
                _actualThumb = value;
                OnPropertyChanged(() => ActualThumb);
            }
        }

        public event BaseCardControlViewModel.PrintSettingsColorChangedEvent PrintSettingsColorChanged;

        public event BaseCardControlViewModel.NumberCopyChangedEvent NumberCopyChanged;

        public event BaseCardControlViewModel.SelectChangedEvent SelectChanged;

        public event BaseCardControlViewModel.SupportedChangedEvent SupportedChanged;

        /// <summary>
        /// Private backing delegate for the public DoLoadCompleted event, raised through
        /// OnDoLoadCompleted when a thumbnail finishes, whether it loaded or failed.
        /// </summary>
        private event BaseCardControlViewModel.LoadCompleted doLoadCompleted;

        public BaseCardControlViewModel(DocumentModel doc)
        {
            // Every card built resets the shared static print settings to simplex, colour and one
            // copy and deletes the files under PrintSettingsModel.ImageFilePath.
            PrintSettingsModel.Simplex = "simplex";
            PrintSettingsModel.Color = "color";
            PrintSettingsModel.Copies = "1";
            global::DocumentHandler.DocumentHandler.Printing.ImageToFile.DeleteAllFiles(global::DocumentHandler.DocumentHandler.Printing.PrintSettingsModel.ImageFilePath);
            SettingBusiness = InfraFactory.CreateInstance<ISettingInfra>();
            SettingBusiness.Load();
            SetDocumentModel(doc);
            // StopPrinting is static, so building any card lets failures of all cards be logged
            // again.
            StopPrinting = false;
        }

        public void SetDocumentModel(DocumentModel doc)
        {
            // The old values are read before the model is replaced so the events below fire only
            // on a real change; on the very first call both read false.
            bool oldSelected = Selected;
            bool oldSupported = IsSupportedFile;
            DocumentModel = doc;
            // Computed directly instead of through the Selected setter, so a stored choice
            // survives while the file stays ready.
            _selectable = DocumentModel.IsSupported && DocumentModel.WorkingFile != null && DocumentModel.WorkingFile.Status == FileStatusEnum.RDY;
            // The session monitor hands in a fresh model of the same file every few seconds; the
            // card then keeps its files, its crop or range and their thumbnail.
            if (GetFilesFromRepository())
            {
                ActualThumb = _iconLoading;
                TextThumbLoading = ResourceUtil.FindResource("CardControl_loading");
                TriggerThumbnailDownload();
            }
            // Raised even when the files were kept, since support, pages and cost are read from
            // the new model.
            OnPropertyChanged(() => DocumentModel);
            OnPropertyChanged(() => IsSupportedFile);
            OnPropertyChanged(() => PagesFormatted);
            OnPropertyChanged(() => DocCost);
            if (IsSupportedFile != oldSupported && SupportedChanged != null)
            {
                SupportedChanged(IsSupportedFile);
            }
            if (Selected != oldSelected && SelectChanged != null)
            {
                SelectChanged(Selected);
            }
        }

        /// <summary>
        /// Returns false when the card already holds these entries, which then keep its edits.
        /// </summary>
        private bool GetFilesFromRepository()
        {
            IDownloadedFile fileToCreate;
            IDownloadedFile thumbToCreate;
            FileModel fileModel = this.DocumentModel.WorkingFile;

            // Without a working file no entries are made, so the card's file and thumbnail slots
            // all become null.
            if (fileModel == null)
            {
                fileToCreate = null;
            }
            else
            {
                // Entries are looked up by file model; one whose URL differs from the new model's
                // is deleted and added again, so a changed file is downloaded anew.
                fileToCreate = DownloadingModule.FileRepository.FetchFile(fileModel);
                if (fileToCreate == null)
                {
                    fileToCreate = DownloadingModule.FileRepository.AddFile(fileModel);
                }
                else
                {
                    if (!fileToCreate.FileModel.Url.Equals(fileModel.Url))
                    {
                        DownloadingModule.FileRepository.DeleteFile(fileToCreate.Id);
                        fileToCreate = DownloadingModule.FileRepository.AddFile(fileModel);
                    }
                }
            }
            if (fileToCreate != null)
            {
                // An empty or null ThumbUrl leaves the card without a thumbnail entry.
                if (string.IsNullOrEmpty(this.DocumentModel.ThumbUrl))
                {
                    thumbToCreate = null;
                }
                else
                {
                    // The thumbnail entry is keyed by the file entry's id plus ".Thumb", e.g. an
                    // id of 42 gives "42.Thumb".
                    thumbToCreate = DownloadingModule.ThumbnailRepository.FetchFile(fileToCreate.Id + ".Thumb");
                    if (thumbToCreate == null)
                    {
                        thumbToCreate = DownloadingModule.ThumbnailRepository.AddFile(fileToCreate.Id + ".Thumb", this.DocumentModel.ThumbFile);
                    }
                }
                // The model takes the id of the repository file's own model as text.
                DocumentModel.FileId = fileToCreate.FileModel.Id.ToString();
            }
            else
            {
                thumbToCreate = null;
            }
            // Entries are compared by reference; the thumbnail may be null on both sides and still
            // match.
            if (fileToCreate != null && fileToCreate == OriginalFile && thumbToCreate == OriginalThumbFile)
            {
                return false;
            }
            // Otherwise every edit slot restarts at the original entries, dropping any earlier
            // crop or range result.
            OriginalFile = fileToCreate;
            OriginalThumbFile = thumbToCreate;
            CurrentFile = OriginalFile;
            PreviousFile = OriginalFile;
            CurrentThumbFile = OriginalThumbFile;
            PreviousThumbFile = OriginalThumbFile;
            return true;
        }

        public void TriggerThumbnailDownload()
        {
            // No thumbnail entry was made without a working file or with an empty ThumbUrl.
            if (OriginalThumbFile == null)
            {
                ActualThumb = _iconBroken;
                TextThumbLoading = ResourceUtil.FindResource("CardControl_no_preview");
            }
            else
            {
                // A thumbnail already complete or failed is handled at once on this thread; any
                // other state attaches the handler first and then queues the entry.
                switch (OriginalThumbFile.State)
                {
                    case DownloadState.COMPLETE:
                    case DownloadState.ERRORED:
                        dFile_DownloadFileStatusChanged(OriginalThumbFile);
                        break;
                    default:
                        OriginalThumbFile.DownloadFileStatusChanged += dFile_DownloadFileStatusChanged;
                        DownloadingModule.ThumbnailRepository.DownloadQueue.Enqueue(OriginalThumbFile);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles each status change of a thumbnail entry, whether called directly by
        /// TriggerThumbnailDownload or raised by the entry during download.
        /// </summary>
        void dFile_DownloadFileStatusChanged(IDownloadedFile file)
        {
            if (file != null)
            {
                Stream stream;
                switch (file.State)
                {
                    // Both end states count as finished and the load-completed listeners are told.
                    // A complete thumbnail is decoded in full from the repository stream, which is
                    // then handed back to the repository; a failed one shows the broken icon.
                    case DownloadState.COMPLETE:
                        TextThumbLoading = string.Empty;
                        stream = file.Repository.OpenRead(file);
                        ActualThumb = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        file.Repository.CloseStream(file);
                        OnDoLoadCompleted();
                        break;
                    case DownloadState.ERRORED:
                        ActualThumb = _iconBroken;
                        TextThumbLoading = ResourceUtil.FindResource("CardControl_no_preview");
                        OnDoLoadCompleted();
                        break;
                    // Intermediate states only log a download exception if one is present; the
                    // loading placeholder stays.
                    default:
                        if (file.DownloadException != null)
                        {
                            Logger.Write(file.DownloadException);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// CurrentFile and PreviousFile are passed to SwapFile, the PreviousFile entry is then
        /// deleted and replaced by a fresh copy of the original under the original id plus
        /// ".Previous"; thumbnail entries are not touched.
        /// </summary>
        public virtual void RevertToPrevious()
        {
            IDownloadRepository repository = CurrentFile.Repository;
            repository.SwapFile(CurrentFile, PreviousFile);
            repository.DeleteFile(PreviousFile);
            PreviousFile = repository.CopyFile(OriginalFile, OriginalFile.Id + ".Previous");
        }

        protected void OnDoLoadCompleted()
        {
            // Copied to a local first so a listener removed in between cannot leave a null
            // delegate to call.
            BaseCardControlViewModel.LoadCompleted handler = this.doLoadCompleted;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Explicit accessors expose the private delegate, so only this class raises it through
        /// OnDoLoadCompleted.
        /// </summary>
        public event BaseCardControlViewModel.LoadCompleted DoLoadCompleted
        {

            add
            {
                this.doLoadCompleted += value;
            }
            remove
            {
                this.doLoadCompleted -= value;
            }
        }

        public delegate void LoadCompleted();

        /// <summary>
        /// While Current or Previous still refer to the original entry, each is first replaced by a
        /// copy named id plus ".Current" or ".Previous", so SwapFile never works on the original; a
        /// thumbnail, when present, goes through the same steps in its own repository.
        /// </summary>
        public virtual void MoveCurrentToPrevious()
        {
            IDownloadRepository repository = CurrentFile.Repository;
            if (CurrentFile == OriginalFile)
            {
                CurrentFile = repository.CopyFile(OriginalFile, OriginalFile.Id + ".Current");
            }
            if (PreviousFile == OriginalFile)
            {
                PreviousFile = repository.CopyFile(OriginalFile, OriginalFile.Id + ".Previous");
            }
            repository.SwapFile(CurrentFile, PreviousFile);
            if (CurrentThumbFile != null)
            {
                repository = CurrentThumbFile.Repository;
                if (CurrentThumbFile == OriginalThumbFile)
                {
                    CurrentThumbFile = repository.CopyFile(OriginalThumbFile, OriginalThumbFile.Id + ".Current");
                }
                if (PreviousThumbFile == OriginalThumbFile)
                {
                    PreviousThumbFile = repository.CopyFile(OriginalThumbFile, OriginalThumbFile.Id + ".Previous");
                }
                repository.SwapFile(CurrentThumbFile, PreviousThumbFile);
            }
        }

        /// <summary>
        /// Copies stay between 0 and 99: plus stops at 99, minus at 0; each get builds a new
        /// command.
        /// </summary>
        public ICommand ClickPlus
        {
            get
            {
                return new RelayCommand(delegate
                 {
                     if (NumberCopy < 99)
                     {
                         NumberCopy++;
                     }
                     // Raised here because the NumberCopy setter does not raise DocCost.
                     OnPropertyChanged(() => DocCost);
                 });
            }
        }

        public ICommand ClickMinus
        {
            get
            {
                return new RelayCommand(delegate
                {
                    if (NumberCopy > 0)
                    {
                        NumberCopy--;
                    }
                    OnPropertyChanged(() => DocCost);
                });
            }
        }

        /// <summary>
        /// The card's range or crop button (NameButton, ImageButton): selects this card and brings
        /// its current file into the repository, as TriggerThumbnailDownload does for the
        /// thumbnail. A document then opens the range screen through LoadfileOnCompleted, a photo
        /// the crop screen through OpenCropPhoto.
        /// </summary>
        public ICommand ClickButton
        {
            get
            {
                return new RelayCommand(delegate
                {
                    ViewModelSession.Get<CardListViewModel>().SelectedItem = this;
                    var document = this as DocumentCardControlViewModel;
                    DownloadFileStatusChangeHandler completed = document != null
                        ? new DownloadFileStatusChangeHandler(document.LoadfileOnCompleted)
                        : new DownloadFileStatusChangeHandler(OpenCropPhoto);
                    // The loading overlay shows while the delegate runs inside PPSViewBase's
                    // loading process.
                    PPSViewBase.ChangeLoadingMessage("Loading...");
                    PPSViewBase.StartLoadingProcess(delegate
                    {
                        // A file already downloaded is handled at once. Otherwise the handlers are
                        // attached before enqueueing, each once however often the button is pressed.
                        if (CurrentFile.State == DownloadState.COMPLETE)
                        {
                            completed(CurrentFile);
                        }
                        else
                        {
                            if (document != null)
                            {
                                CurrentFile.DownloadProgressChanged -= document.DownloadProgress;
                                CurrentFile.DownloadProgressChanged += document.DownloadProgress;
                            }
                            CurrentFile.DownloadFileStatusChanged -= completed;
                            CurrentFile.DownloadFileStatusChanged += completed;
                            DownloadingModule.FileRepository.DownloadQueue.Enqueue(CurrentFile);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Once the photo's current file is complete, opens the crop screen with the card's name
        /// and image.
        /// </summary>
        private void OpenCropPhoto(IDownloadedFile file)
        {
            if (file.State == DownloadState.COMPLETE)
            {
                // The image is decoded from a copy, so the repository stream is closed at once, as
                // CropPhotoViewModel.ClickRevert does.
                var imageStream = new MemoryStream();
                file.Repository.OpenRead(file);
                file.FileStream.CopyTo(imageStream);
                file.Repository.CloseStream(file);
                PPSViewBase.HideLoadingControl();
                ViewModelSession.Set(new CropPhotoViewModel { Name = Name, CurrentImageStream = imageStream });
                PPSViewBase.Navigate<CropPhotoView>();
            }
        }

        /// <summary>
        /// _printLoading starts at the Visibility default, Visible, while the progress bar starts
        /// hidden until PrintingProgress turns positive.
        /// </summary>
        private int _downloadingProgress = 0;
        private Visibility _printLoading;
        private Visibility _startPrintingProgress = Visibility.Hidden;
        private int _printingProgress = 0;

        public string FileID
        {
            get;
            set;
        }

        public string NameToPrint
        {
            get;
            set;
        }

        public int DownloadingProgress
        {
            get
            {
                return _downloadingProgress;
            }
            set
            {
                _downloadingProgress = value;
                OnPropertyChanged(() => DownloadingProgress);
            }
        }

        public Visibility PrintLoading
        {
            get
            {
                return _printLoading;
            }
            set
            {
                _printLoading = value;
                OnPropertyChanged(() => PrintLoading);
            }
        }

        public Visibility StartPrintingProgress
        {
            get
            {
                return _startPrintingProgress;
            }
            set
            {
                _startPrintingProgress = value;
                OnPropertyChanged(() => StartPrintingProgress);
            }
        }

        public int PrintingProgress
        {
            get
            {
                return _printingProgress;
            }
            set
            {
                // Any positive progress swaps the waiting indicator for the progress bar; 0 or
                // less leaves both visibilities as they are.
                if (value > 0)
                {
                    PrintLoading = Visibility.Hidden;
                    StartPrintingProgress = Visibility.Visible;
                }
                _printingProgress = value;
                OnPropertyChanged(() => PrintingProgress);
            }
        }

        private string _thumbUrl;

        /// <summary>
        /// Same value as ActualThumb, so setting either raises the ActualThumb change.
        /// </summary>
        public ImageSource Thumb
        {
            get
            {
                return ActualThumb;
            }
            set
            {
                ActualThumb = value;
            }
        }

        public string ThumbUrl
        {
            get
            {
                return _thumbUrl;
            }
            // Null shows the broken icon with the no-preview text; a non-null URL starts a
            // download only when the thumbnail is not a CroppedBitmap, so a cropped preview is
            // kept.
            set
            {
                _thumbUrl = value;
                if (_thumbUrl == null)
                {
                    Thumb = _iconBroken;
                    TextThumbLoading = ResourceUtil.FindResource("ConfirmationCardControl_no_preview");
                }
                else if (!(Thumb is CroppedBitmap))
                {
                    Thumb = _iconLoading;
                    TextThumbLoading = ResourceUtil.FindResource("ConfirmationCardControl_loading");
                    // Each set takes a module from the factory and attaches a new completion
                    // handler, which decodes the downloaded bytes into Thumb.
                    IDownloadingModule downloadModule = DocumentHandlerFactory.GetInstance<IDownloadingModule>();
                    downloadModule.DownloadDataCompleted += (data, ex) =>
                    {
                        if (ex != null)
                        {
                            // A failed download is only logged; the loading placeholder and text
                            // stay.
                            Logger.Write(ex);
                        }
                        else
                        {
                            TextThumbLoading = string.Empty;
                            Thumb = BitmapFrame.Create(new MemoryStream(data));
                            OnDoLoadCompleted();
                            OnPropertyChanged(() => Thumb);
                        }
                    };
                    downloadModule.DownloadAsync(new Uri(_thumbUrl));
                }
            }
        }

        private Commons.Enums.PrintingStatusEnum _printingStatus;

        /// <summary>
        /// Static, so it covers all cards; while true, LogPrintingFailed records nothing. Every new
        /// card resets it to false.
        /// </summary>
        public static bool StopPrinting
        {
            get; set;
        }

        /// <summary>
        /// Pages times copies, e.g. 5 pages and 3 copies make 15, the count sent in the
        /// printed-pages report.
        /// </summary>
        public long TotalCopies
        {
            get { return NumberOfPages * NumberCopy; }
        }

        public Commons.Enums.PrintingStatusEnum PrintingStatus
        {
            get
            {
                return _printingStatus;
            }
            // DoPrintingStatusChange is raised on every set, even when the value does not change.
            set
            {
                _printingStatus = value;
                if (DoPrintingStatusChange != null)
                {
                    DoPrintingStatusChange(value);
                }
            }
        }

        /// <summary>
        /// The step the print thread should take next: Paused makes it wait, Printing lets it
        /// spool, and any other value, such as Cancelled, makes it stop without printing.
        /// </summary>
        public Commons.Enums.PrintingStatusEnum NextStatus
        {
            get;
            set;
        }

        public int PagesNumber
        {
            get;
            set;
        }

        public delegate void PrintingStatusChange(Commons.Enums.PrintingStatusEnum status);

        public delegate void PrinterRequiringUserIntervention(Commons.Enums.PrintingStatusEnum status);

        public delegate void PrinterRequiringContinue();

        public event PrintingStatusChange DoPrintingStatusChange;

        public event PrinterRequiringUserIntervention DoPrinterRequiringUserIntervention;

        public event PrinterRequiringContinue DoPrinterRequiringContinue;

        private IPrintingProxy printingProxy;

        /// <summary>
        /// Created from DocumentHandlerFactory on first read and kept for the card's later print,
        /// pause, resume and cancel calls.
        /// </summary>
        public IPrintingProxy PrintingProxy
        {
            get
            {
                if (printingProxy == null)
                {
                    printingProxy = DocumentHandlerFactory.GetInstance<IPrintingProxy>();
                }
                return printingProxy;
            }
        }

        public void Print()
        {
            // The id reported after printing is the original entry's id, or a new GUID when that
            // id is null.
            this.FileID = this.OriginalFile.Id;
            if (this.FileID == null)
            {
                this.FileID = Guid.NewGuid().ToString();
            }

            this.NextStatus = PrintingStatusEnum.Printing;
            // A card printed again after a cancel or a printer fault gets its proxy going again.
            this.PrintingProxy.ContinuePrinting = true;
            // Listeners see Pending first, then Downloading when the file must be fetched before
            // spooling.
            this.PrintingStatus = PrintingStatusEnum.Pending;
            // A current entry without a stream is downloaded from its Uri and written into the
            // repository, and spooling starts only after that write has been closed.
            if (this.CurrentFile.FileStream == null)
            {
                //Download file from repository
                this.PrintingStatus = PrintingStatusEnum.Downloading;
                IDownloadingModule module = DocumentHandlerFactory.GetInstance<IDownloadingModule>();
                module.DownloadProgressChanged += delegate(int progressPercentage)
                {
                    this.DownloadingProgress = progressPercentage;
                };
                module.DownloadDataCompleted += delegate(byte[] data, Exception exception)
                {
                    if (exception == null)
                    {
                        try
                        {
                            DownloadingModule.FileRepository.OpenWrite(this.CurrentFile);
                            this.CurrentFile.FileStream.Write(data, 0, data.Length);
                        }
                        finally
                        {
                            DownloadingModule.FileRepository.CloseStream(this.CurrentFile);
                        }
                        this.StartPrintingProcess();
                    }
                    else
                    {
                        // The inner exception is preferred when present, so the log shows the
                        // underlying cause instead of the wrapper.
                        this.LogPrintingFailed(this, new PrintEventArgs(exception.InnerException ?? exception));
                    }
                };
                module.DownloadAsync(this.CurrentFile.Uri);
            }
            else
            {
                this.StartPrintingProcess();
            }
        }

        private void StartPrintingProcess()
        {
            // Spooling runs on its own named thread, set to STA before it starts, so Print returns
            // to the caller at once.
            Thread thread = ThreadManager.CreateThread("BaseCardControlViewModelPrintingProcess", delegate()
            {
                try
                {
                    // Detached first, so a card printed again reports its job once.
                    PrintingProxy.JobStateChanged -= new PrinterEventHandler(this.JobStateChanged);
                    PrintingProxy.PrinterStatusChanged -= new PrinterEventHandler(this.PrinterStatusChanged);
                    PrintingProxy.PrintingFailed -= new PrinterEventHandler(this.LogPrintingFailed);
                    PrintingProxy.JobStateChanged += new PrinterEventHandler(this.JobStateChanged);
                    PrintingProxy.PrinterStatusChanged += new PrinterEventHandler(this.PrinterStatusChanged);
                    PrintingProxy.PrintingFailed += new PrinterEventHandler(this.LogPrintingFailed);
                    // Polls every 500 ms while a pause requested during download is in force;
                    // DoResumePrinting or DoCancelPrinting changes NextStatus to end the wait.
                    while (this.NextStatus == PrintingStatusEnum.Paused)
                    {
                        ThreadManager.Sleep(500);
                    }
                    if (this.NextStatus == PrintingStatusEnum.Printing)
                    {
                        try
                        {
                            // The stream opened here is handed to the proxy and closed in finally
                            // whether Print returns or throws.
                            DownloadingModule.FileRepository.OpenRead(this.CurrentFile);
                            this.PrintingProxy.Print(
                                this.CurrentFile.FileStream,
                                this.NameToPrint,
                                this.NumberCopy,
                                this.NumberOfPages,
                                this.CurrentFile.FileModel.Mime,
                                this.DocumentHandler,
                                this.ImageHandler,
                                this.CurrentFile.Id,
                                PrintSettingsColor,
                                PrintSettingsSimplex);
                        }
                        finally
                        {
                            DownloadingModule.FileRepository.CloseStream(this.CurrentFile);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including one from attaching the handlers or opening the
                    // stream, is turned into a logged print failure.
                    this.LogPrintingFailed(this, new PrintEventArgs(exception));
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        void JobStateChanged(object sender, PrintEventArgs e)
        {
            #region currentStatus switch

            PrintingStatusEnum currentStarus = e.Status;
            float currentProgress = e.Progress;
            // Unknown updates are dropped without touching status or progress.
            if (currentStarus == Commons.Enums.PrintingStatusEnum.Unknown)
            {
                return;
            }
            switch (currentStarus)
            {
                case Commons.Enums.PrintingStatusEnum.Printed:
                    ReportPrintOperationModel ppm = new ReportPrintOperationModel();
                    // The report maps FileID to the total pages as invariant text, e.g. "15", with
                    // action "0".
                    ppm.PagesPrinted.Add(this.FileID, this.TotalCopies.ToString(CultureInfo.InvariantCulture));
                    ppm.Action = "0";

                    // A closed or missing session is reported with the fixed text "Session
                    // Closed", as LogPrintingFailed also does.
                    if (PPSViewBase.SessionStateIsClosed || String.IsNullOrEmpty(PPSViewBase.JobReleaseSessionID))
                    {
                        ppm.SessionId = "Session Closed";
                    }
                    else
                    {
                        ppm.SessionId = PPSViewBase.JobReleaseSessionID;
                    }
                    IReleaseFacade service = FacadeFactory.CreateInstance<IReleaseFacade>();
                    service.ReportPrintOperation(ppm);
                    break;

                case Commons.Enums.PrintingStatusEnum.PrintingFailed:
                    this.LogPrintingFailed(this, new PrintEventArgs(new Exception("Unknown error")));
                    break;

                case Commons.Enums.PrintingStatusEnum.Paused:
                    DoPrintingStatusChange?.Invoke(Commons.Enums.PrintingStatusEnum.Paused);
                    break;

                case Commons.Enums.PrintingStatusEnum.OutOfPaper:
                case Commons.Enums.PrintingStatusEnum.RequiringUserIntervention:
                case Commons.Enums.PrintingStatusEnum.PaperJam:
                    // Out of paper, paper jam and general intervention all go to the same
                    // listeners, carrying the exact status.
                    DoPrinterRequiringUserIntervention?.Invoke(currentStarus);
                    break;
                case Commons.Enums.PrintingStatusEnum.WaitingOnUser:

                    DoPrinterRequiringContinue?.Invoke();

                    // After the continue prompt is raised, the job is recorded as Printing rather
                    // than WaitingOnUser.
                    currentStarus = Commons.Enums.PrintingStatusEnum.Printing;
                    break;
            }

            #endregion

            #region set CurrentStatus

            // Every status not dropped above is stored, including those the switch does not name;
            // progress is rounded, e.g. 42.6 becomes 43.
            this.PrintingStatus = currentStarus;
            this.PrintingProgress = (int)Math.Round(currentProgress);

            #endregion

        }

        /// <summary>
        /// Only fault states matter here: they stop the proxy from continuing and log a failure
        /// named after the state, e.g. "Detected printer error state: NoToner"; any other printer
        /// status is ignored.
        /// </summary>
        void PrinterStatusChanged(object sender, PrintEventArgs e)
        {
            PrintingStatusEnum status = e.Status;
            switch (status)
            {
                case PrintingStatusEnum.PrintingFailed:
                case PrintingStatusEnum.Error:
                case PrintingStatusEnum.PaperJam:
                case PrintingStatusEnum.NoToner:
                case PrintingStatusEnum.NotResponding:
                    string description = Enum.GetName(typeof(PrintingStatusEnum), status);
                    PrintingProxy.ContinuePrinting = false;
                    this.LogPrintingFailed(this, new PrintEventArgs(new Exception("Detected printer error state" + ": " + description))
                    );
                    break;
            }
        }

        void LogPrintingFailed(object sender, PrintEventArgs e)
        {
            Exception exception = e.Error;
            // Nothing is recorded while StopPrinting is set or the status is Unknown; otherwise
            // the error is wrapped with the card's name, MIME type and session, logged, and the
            // status becomes PrintingFailed.
            if (!BaseCardControlViewModel.StopPrinting && this.PrintingStatus != PrintingStatusEnum.Unknown)
            {
                PrintingException printException = new PrintingException(exception);
                printException.FileName = this.Name;
                printException.FileFormat = this.MimeType;

                if (PPSViewBase.SessionStateIsClosed || String.IsNullOrEmpty(PPSViewBase.JobReleaseSessionID))
                {
                    printException.JobReleaseSessionID = "Session Closed";
                }
                else
                {
                    printException.JobReleaseSessionID = PPSViewBase.JobReleaseSessionID;
                }
                printException.Log();
                this.PrintingStatus = PrintingStatusEnum.PrintingFailed;
            }
        }

        /// <summary>
        /// A pause during download only sets NextStatus, so the print thread will wait before
        /// spooling; while Printing, the proxy pauses the job by NameToPrint; in any other state
        /// nothing changes.
        /// </summary>
        public void DoPausePrinting()
        {
            if (this.PrintingStatus == PrintingStatusEnum.Downloading)
            {
                NextStatus = PrintingStatusEnum.Paused;
            }
            else if (this.PrintingStatus == PrintingStatusEnum.Printing)
            {
                this.PrintingProxy.Pause(this.NameToPrint);
                this.PrintingStatus = PrintingStatusEnum.Paused;
            }
        }

        public void DoResumePrinting()
        {
            // This covers a pause waiting in NextStatus, a real pause, and a printer that needed
            // intervention. NextStatus is set first, so a print thread that is waiting goes on to
            // print. While the file is still downloading, nothing is spooled yet, so only
            // NextStatus changes and the status stays Downloading.
            if (NextStatus == PrintingStatusEnum.Paused || PrintingStatus == PrintingStatusEnum.Paused || PrintingStatus == PrintingStatusEnum.RequiringUserIntervention)
            {
                NextStatus = PrintingStatusEnum.Printing;
                if (this.PrintingStatus != PrintingStatusEnum.Downloading)
                {
                    this.PrintingStatus = PrintingStatusEnum.Printing;
                    this.PrintingProxy.Resume(this.NameToPrint);
                }
            }
        }

        /// <summary>
        /// A job already printed or failed is left alone. During download the module's async load
        /// of the current Uri is cancelled; otherwise the proxy cancels the job and stops
        /// continuing. NextStatus set to Cancelled keeps a waiting print thread from spooling.
        /// </summary>
        public void DoCancelPrinting()
        {
            if (this.PrintingStatus != PrintingStatusEnum.Printed && this.PrintingStatus != PrintingStatusEnum.PrintingFailed)
            {
                if (this.PrintingStatus == PrintingStatusEnum.Downloading)
                {
                    IDownloadingModule module = DocumentHandlerFactory.GetInstance<IDownloadingModule>();
                    module.CancelAsyncLoad(this.CurrentFile.Uri);

                }
                else
                {
                    this.PrintingProxy.Cancel(this.NameToPrint);
                    this.PrintingProxy.ContinuePrinting = false;
                }
                this.NextStatus = PrintingStatusEnum.Cancelled;
                this.PrintingStatus = PrintingStatusEnum.Cancelled;
            }
        }

    }
}
