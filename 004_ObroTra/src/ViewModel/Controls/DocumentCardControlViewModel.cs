/*
 * Presents a document as a card and drives its page-range workflow. The constructor seeds a
 * RangeSelectionViewModel covering every page of the working file. When a download completes,
 * LoadfileOnCompleted fills that selection with the card's file, name, details and button states,
 * stores it in the session and opens the range view. ApplyRangeToDocument cuts the current file
 * stream to the chosen pages and resets the selection to the cut document, while ReplaceDocument
 * writes a new stream and a BMP thumbnail of the start page through the repositories of the
 * current file and thumb. Page counts and labels come from the model's working file, with the cut
 * count taking over NumberOfPages once a range is applied.
 */
using FileStreaming;
using FileStreaming.Download;
using FileStreaming.Repository;
using Model;
using Model.JobRelease;
using Commons.Utils;
using ObroTra.Util;
using ObroTra.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ObroTra.ViewModel.Controls
{
    /// <summary>
    /// DocumentCardControlViewModel
    /// </summary>
    public class DocumentCardControlViewModel : BaseCardControlViewModel
    {
        /// <summary>
        /// Page number a selection starts at, both at construction and after every cut.
        /// </summary>
        private const int _firstPage = 1;
        // Pages of the document once a range has cut it; 0 before.
        private int _rangePages;

        public DocumentCardControlViewModel(DocumentModel doc)
            : base(doc)
        {
            // With no working file yet, Maximum and EndPage are 0, so the range starts out as 1..0
            // until pages are known.
            RangeSelection = new RangeSelectionViewModel
            {
                Minimum = 1,
                Maximum = DocumentModel.WorkingFile != null ? (int)DocumentModel.WorkingFile.Pages : 0,
                StartPage = _firstPage,
                EndPage = DocumentModel.WorkingFile != null ? (int)DocumentModel.WorkingFile.Pages : 0,
                IconFileExtension = this.IconFileExtension
            };
        }

        protected void RefreshRangeInfo()
        {
            RangeSelection.File = CurrentFile;
            RangeSelection.Name = this.Name;
            RangeSelection.FileDetails = this.Details;
            // Example: StartPage 1, EndPage 5, Maximum 10 disables only the previous-start button,
            // because the start cannot move below page 1 or past the end, and the end cannot move
            // before the start or beyond Maximum.
            RangeSelection.EnableButtonPrevStartPage = RangeSelection.StartPage > 1;
            RangeSelection.EnableButtonNextStartPage = RangeSelection.StartPage < RangeSelection.EndPage;
            RangeSelection.EnableButtonPrevEndPage = RangeSelection.EndPage > RangeSelection.StartPage;
            RangeSelection.EnableButtonNextEndPage = RangeSelection.EndPage < RangeSelection.Maximum;
        }

        /// <summary>
        /// Format and returns the Details.
        /// </summary>
        public override string Details
        {
            get
            {
                // A missing working file or a PRC status is reported as still processing, so no
                // page count is shown.
                if (DocumentModel.WorkingFile == null || DocumentModel.WorkingFile.Status == Model.Enums.FileStatusEnum.PRC)
                {
                    return "Processing...";
                }
                var pageText = string.Empty;

                if (DocumentModel.WorkingFile != null)
                {
                    // Example: a 3-page file gives "3 " plus the plural resource and " - ", and
                    // the formatted byte size is appended after it; a 1-page file uses the
                    // singular resource.
                    pageText = string.Format(
                        "{0} {1} - ", DocumentModel.WorkingFile.Pages,
                        ResourceUtil.FindResource(DocumentModel.WorkingFile.Pages > 1
                            ? "CardControl_pages_camel_case"
                            : "CardControl_page"));
                }
                return pageText + FormatUtils.FormatByteSize(Convert.ToDouble(DocumentModel.Size));
            }
        }

        /// <summary>
        /// returns document count of pages.
        /// </summary>
        public override int NumberOfPages
        {
            get
            {
                // Once a range has been applied, the cut page count wins over the working file's
                // own page count.
                if (_rangePages > 0)
                    return _rangePages;
                if (DocumentModel.WorkingFile == null)
                    return 0;
                return (int)DocumentModel.WorkingFile.Pages;
            }
        }

        public RangeSelectionViewModel RangeSelection { get; set; }

        /// <summary>
        /// Format and return the lable containing the number of pages.
        /// </summary>
        public override string PagesFormatted
        {
            get
            {
                // Zero pages gives an empty label rather than "0 pages". The label is built from
                // the working file's pages, not from the cut count.
                if (DocumentModel.WorkingFile == null || (DocumentModel.WorkingFile.Pages == 0)) return string.Empty;

                var pageText =
                    ResourceUtil.FindResource(DocumentModel.WorkingFile.Pages > 1
                        ? "CardControl_pages_camel_case"
                        : "CardControl_page");

                return DocumentModel.WorkingFile.Pages + " " + pageText;
            }
        }

        /// <summary>
        /// Return the button image. The image is selected according to the supported print file.
        /// </summary>
        public override ImageSource ImageButton
        {
            get
            {
                return _iconRange;
            }
        }

        /// <summary>
        /// Return the formated image of the file types.
        /// </summary>
        public override ImageSource IconFileExtension
        {
            get
            {
                // Each read builds a new frame from the icon chosen for the document's MIME type.
                return BitmapFrame.Create(SettingBusiness.IconExtension(DocumentModel.Mime));
            }
        }

        /// <summary>
        /// Return the button name.
        /// </summary>
        public override string NameButton
        {
            get
            {
                return ResourceUtil.FindResource("CardControl_range");
            }
        }

        /// <summary>
        /// Return the visibility of teh button and Pages.
        /// </summary>
        public override Visibility Visibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Return the visibility of teh button and Pages.
        /// </summary>
        public override Visibility PagesFormattedVisibility
        {
            get
            {
                // Hidden, unlike Collapsed, keeps the label's layout space when the document is
                // not supported.
                return !DocumentModel.IsSupported ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public override string FormattedResolution
        {
            get
            {
                return string.Empty;
            }
        }

        public void DownloadProgress(IDownloadedFile file)
        {
            // Called as the download advances; it only updates the loading text with the current
            // percentage.
            View.PPSViewBase.ChangeLoadingMessage("Downloading file: " + file.ProgressPct + "%");
        }

        /// <summary>
        /// Event to perform range selection
        /// </summary>
        public void LoadfileOnCompleted(IDownloadedFile file)
        {
            // Only a complete download opens the range view; any other state leaves the loading
            // control as it is.
            if (file.State == DownloadState.COMPLETE)
            {
                View.PPSViewBase.ChangeLoadingMessage("Opening file...");

                RefreshRangeInfo();

                View.PPSViewBase.HideLoadingControl();

                // The selection is stored in the session before navigating, so the range view is
                // opened with it already stored.
                ViewModelSession.Set(RangeSelection);
                View.PPSViewBase.Navigate<View.RangeSelectionView>(null, false);
            }
        }

        public void ReplaceDocument(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("Nulled document stream.");
            }

            // Called before the repositories are read, so the writes below go to the files that
            // are current after this call.
            MoveCurrentToPrevious();

            //Document
            var documentFileRepository = CurrentFile.Repository;
            var thumbFileRepository = CurrentThumbFile.Repository;
            
            //Document
            var streamDocumentFile = documentFileRepository.OpenWrite(CurrentFile);
            // Copies from the stream's current position to its end, then closes the document
            // stream through its repository before the thumb is written.
            stream.CopyTo(streamDocumentFile);
            documentFileRepository.CloseStream(CurrentFile);

            //Thumb
            var streamThumbFile = thumbFileRepository.OpenWrite(CurrentThumbFile);
            var bmp = new BmpBitmapEncoder();
            // The thumbnail is the start page image from the range selection, encoded as a single
            // BMP frame.
            bmp.Frames.Add(BitmapFrame.Create(RangeSelection.StartPageImage as BitmapImage));
            bmp.Save(streamThumbFile);
            thumbFileRepository.CloseStream(CurrentThumbFile);

            //Ajuste interno.
            ActualThumb = RangeSelection.StartPageImage;
        }

        public void ApplyRangeToDocument()
        {
            // Cuts the current file stream to the selected pages, inclusive at both ends.
            this.DocumentHandler.RangePages(CurrentFile.FileStream, RangeSelection.StartPage, RangeSelection.EndPage);

            // The cut document is priced and reported by its own pages, and a later range is
            // taken from it, numbered 1..n.
            _rangePages = RangeSelection.EndPage - RangeSelection.StartPage + 1;
            // Example: a range of 3..7 gives 7 - 3 + 1 = 5, so the selection becomes 1..5 with
            // Maximum 5.
            RangeSelection.Maximum = _rangePages;
            RangeSelection.StartPage = _firstPage;
            RangeSelection.EndPage = _rangePages;

            // The thumb is taken from StartPageImage after StartPage has been reset to the first
            // page.
            ActualThumb = RangeSelection.StartPageImage;
        }
    }
}
