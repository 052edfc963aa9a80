/*
 * Backs a page-range picker for a downloaded document: the user moves a start and an end page
 * between Minimum and Maximum, sees a rendered thumbnail of each, and either applies the range to
 * the selected document card or cancels. Assigning File renders both thumbnails from the current
 * StartPage and EndPage. After either page changes, ChangeLeftPicture or ChangeRightPicture
 * re-renders that side and recomputes the four step-button flags. Every rendering opens the file
 * through its repository, draws one page with the document handler and closes the stream again.
 * Each edit command opens a separate edit window seeded with one page, its thumbnail and the page
 * count.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DocumentHandler.DocumentHandler;
using FileStreaming.Download;
using ObroTra.Util;
using ObroTra.View;
using System.Windows.Interop;
using ObroTra.ViewModel.Controls;
using System.Windows.Media;

namespace ObroTra.ViewModel
{
    public class RangeSelectionViewModel : ViewModelBase
    {
        private const Int32 _onePage = 1;
        private Int32 _startPage;
        private Int32 _endPage;
        /// <summary>
        /// Lower and upper page bounds of the range. The buttons stop at them, and Maximum is also
        /// passed to the edit windows as the document length.
        /// </summary>
        private Int32 _minimum;
        private Int32 _maximum;
        private Int32 _totalPages;
        private bool _enableButtonPrevStartPage;
        private bool _enableButtonNextStartPage;
        private bool _enableButtonPrevEndPage;
        private bool _enableButtonNextEndPage;
        private ImageSource _endPageImage;
        private ImageSource _startPageImage;
        private IDocumentHandler _documentHandler;
        private IDownloadedFile _file;

        #region Properties

        /// <summary>
        /// Setting the page only raises change notifications. It does not re-render the thumbnail
        /// or update buttons; ChangeLeftPicture does that.
        /// </summary>
        public Int32 StartPage
        {
            get { return _startPage; }
            set
            {
                _startPage = value; 
                this.OnPropertyChanged(() => StartPage);
                // TotalPages is derived from both ends, so it is re-announced whenever either end
                // changes.
                this.OnPropertyChanged(() => TotalPages);
            }
        }

        public Int32 EndPage
        {
            get { return _endPage; }
            set
            {
                _endPage = value;
                this.OnPropertyChanged(() => EndPage);
                this.OnPropertyChanged(() => TotalPages);
            }
        }

        public Int32 Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                this.OnPropertyChanged(() => Minimum);
            }
        }

        public Int32 Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                this.OnPropertyChanged(() => Maximum);
            }
        }

        public Int32 TotalPages
        {
            // With StartPage 3 and EndPage 7 this gives 5. With StartPage 1 and EndPage equal to
            // Maximum, say 10, it returns EndPage, which is 10. The getter also stores the result
            // in _totalPages.
            get { return _totalPages = (StartPage > 1 || EndPage < Maximum ? EndPage - StartPage + 1 : EndPage); }
        }

        public bool EnableButtonPrevStartPage
        {
            get { return _enableButtonPrevStartPage; }
            set 
            { 
                _enableButtonPrevStartPage = value; 
                this.OnPropertyChanged(() => EnableButtonPrevStartPage);
            }
        }

        public bool EnableButtonNextStartPage
        {
            get { return _enableButtonNextStartPage; }
            set 
            { 
                _enableButtonNextStartPage = value;
                this.OnPropertyChanged(() => EnableButtonNextStartPage);
            }
        }

        public bool EnableButtonPrevEndPage
        {
            get { return _enableButtonPrevEndPage; }
            set 
            { 
                _enableButtonPrevEndPage = value; 
                this.OnPropertyChanged(() => EnableButtonPrevEndPage);
            }
        }

        public bool EnableButtonNextEndPage
        {
            get { return _enableButtonNextEndPage; }
            set 
            { 
                _enableButtonNextEndPage = value; 
                this.OnPropertyChanged(() => EnableButtonNextEndPage);
            }
        }

        public ImageSource IconFileExtension
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public String FileDetails
        {
            get;
            set;
        }

        public ImageSource EndPageImage
        {
            get { return _endPageImage; }
            set
            {
                _endPageImage = value;
                this.OnPropertyChanged(() => EndPageImage);
            }
        }

        public ImageSource StartPageImage
        {
            get { return _startPageImage; }
            set
            {
                _startPageImage = value;
                this.OnPropertyChanged(() => StartPageImage);
            }
        }

        /// <summary>
        /// Created lazily from the factory on first read unless a handler was assigned beforehand,
        /// for example to inject a different implementation.
        /// </summary>
        public IDocumentHandler DocumentHandler 
        {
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
        /// Each read builds a new command. The command opens a non-modal edit window for the
        /// current start page, titled from the single-page resource string.
        /// </summary>
        public ICommand ClickSelectSinglePage
        {
            get
            {
                return new RelayCommand(() =>
                                            {
                                                RangeSelectionEditView editPage = new RangeSelectionEditView(new RangeSelectPageViewModel
                                                {

                                                    Title = ObroTra.Util.ResourceUtil.FindResource("RangeSelectionView_single_page"),
                                                    Page = StartPage,
                                                    Thumb = StartPageImage,
                                                    PDFLength = Maximum
                                                });
                                                editPage.Show();
                                            });
            }            
        }

        /// <summary>
        /// Same window as the single-page command, but titled for the start page.
        /// </summary>
        public ICommand ClickEditStartPage
        {
            get
            {
                return new RelayCommand(() =>
                                            {
                                                RangeSelectionEditView editPage = new RangeSelectionEditView(new RangeSelectStartPageViewModel
                                                                                                                 {
                                                                                                                     
                                                                                                                     Title = ObroTra.Util.ResourceUtil.FindResource("RangeSelectionView_start_page"),
                                                                                                                     Page = StartPage,
                                                                                                                     Thumb = StartPageImage,
                                                                                                                     PDFLength = Maximum
                                                                                                                 });
                                                editPage.Show();
                                            });
            }            
        }

        /// <summary>
        /// Edits the end side, so it passes EndPage and its thumbnail instead of the start values.
        /// </summary>
        public ICommand ClickEditEndPage
        {
            get
            {
                return new RelayCommand(() =>
                                            {
                                                RangeSelectionEditView editPage = new RangeSelectionEditView(new RangeSelectEndPageViewModel
                                                                                                                 {

                                                                                                                     Title = ObroTra.Util.ResourceUtil.FindResource("RangeSelectionView_end_page"),
                                                                                                                     Page = EndPage,
                                                                                                                     Thumb = EndPageImage,
                                                                                                                     PDFLength = Maximum
                                                                                                                 });
                                                editPage.Show();
                                            });
            }  
        }

        #endregion

        /// <summary>
        /// Shaped as a routed-event handler, but sender and args are ignored. It re-renders the
        /// start thumbnail for the current StartPage, then refreshes the buttons that depend on it.
        /// </summary>
        public void ChangeLeftPicture(Object sender, RoutedEventArgs e)
        {
            StartPageImage = GetPageImage(StartPage);
            this.AdjustStartPageRelatedButtons();
        }

        public void ChangeRightPicture(Object sender, RoutedEventArgs e)
        {
            EndPageImage = GetPageImage(EndPage);
            this.AdjustEndPageRelatedButtons();
        }

        /// <summary>
        /// The start's previous button is off only at Minimum. When start equals end, the start's
        /// next button and the end's previous button are both turned off, so neither end can step
        /// past the other.
        /// </summary>
        private void AdjustStartPageRelatedButtons()
        {
            if (StartPage == Minimum)
                EnableButtonPrevStartPage = false;
            else
                EnableButtonPrevStartPage = true;

            if (StartPage == EndPage)
            {
                EnableButtonNextStartPage = false;
                EnableButtonPrevEndPage = false;
            }
            else
            {
                EnableButtonNextStartPage = true;
                EnableButtonPrevEndPage = true;
            }
        }

        /// <summary>
        /// Mirror of the start-side method. The end's next button is off only at Maximum, and the
        /// same pair of inner buttons is switched together when the ends meet.
        /// </summary>
        private void AdjustEndPageRelatedButtons()
        {
            if (EndPage == Maximum)
                EnableButtonNextEndPage = false;
            else
                EnableButtonNextEndPage = true;

            if (EndPage == StartPage)
            {
                EnableButtonNextStartPage = false;
                EnableButtonPrevEndPage = false;
            }
            else
            {
                EnableButtonNextStartPage = true;
                EnableButtonPrevEndPage = true;
            }
        }

        /// <summary>
        /// StartPage and EndPage should be set before the file is assigned, because both thumbnails
        /// are rendered here from their current values.
        /// </summary>
        public IDownloadedFile File
        {
            get { return _file; }
            set { 
                _file = value;
                StartPageImage = GetPageImage(StartPage);
                EndPageImage = GetPageImage(EndPage);
            }
        }

        /// <summary>
        /// Requires File to be set, since it dereferences _file for the repository. The stream is
        /// opened before rendering and read through _file.FileStream, so the handler only sees an
        /// open stream.
        /// </summary>
        public ImageSource GetPageImage(Int32 page)
        {
            _file.Repository.OpenRead(File);
            try
            {
                return this.DocumentHandler.GeneratePageImage(_file.FileStream, page);
            }
            finally
            {
                // Closed also when rendering throws.
                _file.Repository.CloseStream(File);
            }
        }

        #region Commands

        /// <summary>
        /// Hands this view model to the selected card only when that card is a document card.
        /// Navigation back to the card list happens in every case.
        /// </summary>
        public ICommand ClickDone
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CardListViewModel cardList = ViewModelSession.Get<CardListViewModel>();

                    if (cardList.SelectedItem is DocumentCardControlViewModel)
                    {
                        DocumentCardControlViewModel control = cardList.SelectedItem as DocumentCardControlViewModel;
                        control.RangeSelection = this;
                        // The range is attached to the card before ApplyRangeToDocument is called.
                        control.ApplyRangeToDocument();
                    }

                    PPSViewBase.Navigate<CardListView>();
                });
            }
        }
        /// <summary>
        /// Returns to the card list without touching the selected card, so the chosen range is
        /// discarded.
        /// </summary>
        public ICommand ClickCancel
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CardListViewModel cardList = ViewModelSession.Get<CardListViewModel>();

                    PPSViewBase.Navigate<CardListView>();
                });
            }
        }

        #endregion
    }
}
