/*
 * Backs the page shown after printing. Message shows a failure text with a line asking the user to
 * call the administrator when PrintStatus is Failed, and the success text for any other status.
 * One command opens the report view; the other clears all session data through SessionUtil and
 * returns to the request view.
 */
using Commons.Enums;
using ObroTra.Util;
using ObroTra.View;
using ObroTra.ViewModel.Controls;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    public class PrintedViewModel : ViewModelBase
    {
        private bool _enableBack;
        public bool EnableBack
        {
            get { return this._enableBack; }
            set
            {
                this._enableBack = value;
                this.OnPropertyChanged(() => EnableBack);
            }
        }

        public PrintingStatusEnum PrintStatus { get; set; }

        public string Message
        {
            get
            {
                switch (PrintStatus)
                {


                    case (PrintingStatusEnum.Failed):
                        // The failure text and the administrator request are joined by a newline
                        // so they show as two lines.
                        return ResourceUtil.FindResource("PrintedView_one_or_more_job_files_failed") + "\n" +
                               ResourceUtil.FindResource("PrintedView_please_call_the_administrator");

                    default:
                        return ResourceUtil.FindResource("PrintedView_your_job_was_printed");

                }
            }
        }

        public IEnumerable<BaseCardControlViewModel> ListOfFilesToPrint { get; set; }

        #region ICommand

        public ICommand ClickJobResume
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        PPSViewBase.Navigate<ReportView>();

                    });
            }
        }

        public ICommand ClickClose
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Session data is cleared before navigating, so the request view opens
                        // without the finished job's state.
                        SessionUtil.CleanAll();
                        PPSViewBase.Navigate<RequestView>();
                    });
            }
        }

        #endregion ICommand
    }
}
