/*
 * Backs a single-page picker over a PDF, used to choose one end of a page range. It holds the
 * current Page, the same number as text in PageToView, and a thumbnail in Thumb. Next and Previous
 * move Page within the Minimum and Maximum of the session's RangeSelectionViewModel and reload the
 * thumbnail through GetPageImage. Done writes the page and thumbnail back to that shared view
 * model, hides the edit view and returns to the range selection view; subclasses override Done to
 * set only one end. Cancel hides the edit view without writing anything.
 */
using Infrastructure;
using ObroTra.Util;
using ObroTra.View;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ObroTra.ViewModel
{
    public class RangeSelectPageViewModel : ViewModelBase
    {

        #region Properties

        public int _page;
        public String _pageToView;
        public ImageSource _thumb;

        public String Title { get; set; }

        public Int32 PDFLength { get; set; }

        public String PDFLengthToView
        {
            // A PDFLength of 1 or less, including 0, uses the singular resource; larger values use
            // the plural one, so 5 formats the pages-count text with 5.
            get { return (this.PDFLength <= 1) ? String.Format(ResourceUtil.FindResource("RangeSelectionView_page_count"), this.PDFLength) : String.Format(ResourceUtil.FindResource("RangeSelectionView_pages_count"), this.PDFLength); }
        }
        public Int32 Page
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;
                // PageToView is rewritten from every Page assignment, so the text always follows
                // the number unless it is set afterwards.
                PageToView = value.ToString();
                OnPropertyChanged(() => Page);
            }
        }

        public String PageToView
        {
            get
            {
                return _pageToView;
            }
            set
            {
                _pageToView = value;
                OnPropertyChanged(() => PageToView);
            }
        }

        public ImageSource Thumb
        {
            get
            {
                return _thumb;
            }
            set
            {
                _thumb = value;
                OnPropertyChanged(() => Thumb);
            }
        }

        #endregion

        #region OK Button
        
        public virtual ICommand ClickDone
        {
            get
            {
                // The shared range view model is fetched when the command is built and captured by
                // both lambdas, so they use that instance.
                var rangeSelectVM = ViewModelSession.Get<RangeSelectionViewModel>();

                // Done is enabled only while Page lies between Minimum and Maximum inclusive. On
                // execution, the single page becomes both start and end, so the range is one page
                // long.
                return new RelayCommand(
                    () =>
                    {
                            rangeSelectVM.StartPage = Page;
                            rangeSelectVM.EndPage = Page;
                            rangeSelectVM.StartPageImage = Thumb;
                            rangeSelectVM.EndPageImage = Thumb;
                            RangeSelectionEditView.Instance.Hide();
                            PPSViewBase.Navigate<RangeSelectionView>();
                    },
                    () => (Page >= rangeSelectVM.Minimum && Page <= rangeSelectVM.Maximum)
                );
            }
        }
        #endregion

        #region Cancel Button

        public ICommand ClickCancel
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Only hides the edit view; nothing is copied back to the range view
                        // model.
                        RangeSelectionEditView.Instance.Hide();
                    }
                );
            }
        }
        #endregion
        #region Next Page Button
        
        public virtual ICommand NextPage
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Looked up on each execution, so the Maximum is current when the step is
                        // checked.
                        var rangeSelectVM = ViewModelSession.Get<RangeSelectionViewModel>();

                        // The step happens only if it stays within Maximum: with Maximum 5, page 4
                        // moves to 5 and page 5 stays put.
                        if (Page + 1 <= rangeSelectVM.Maximum)
                        {
                            Page++;
                            // Reloaded after the increment, so the thumbnail matches the new page
                            // number.
                            Thumb = rangeSelectVM.GetPageImage(Page);
                        }
                    }
                );
            }
        }
        #endregion
        #region Previous Page Button

        public virtual ICommand PreviousPage
        {
            
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        var rangeSelectVM = ViewModelSession.Get<RangeSelectionViewModel>();

                        // The step happens only if it stays at or above Minimum: with Minimum 1,
                        // page 2 moves to 1 and page 1 stays put.
                        if (Page - 1 >= rangeSelectVM.Minimum)
                        {
                            Page--;
                            Thumb = rangeSelectVM.GetPageImage(Page);
                        }
                    }
                );
            }
        }
        #endregion

        public ICommand ClickClear
        {
            get { return new RelayCommand(()=>
                            {
                            // Page is set first because its setter writes "0" into PageToView; the
                            // next line then blanks that text.
                            Page = 0;
                            PageToView =  string.Empty;
                            Thumb = null;
                                                                
            } ); } 
        }
    }
}
