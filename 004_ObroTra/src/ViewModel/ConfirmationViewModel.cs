/*
 * Drives the print confirmation screen. It starts a print run over a set of card view models on a
 * background thread, relays pause, resume and cancel to them through its own events, and navigates
 * to the result screen once its waits on the sent files have ended. StartPrint launches
 * StartPrintProcess, which attaches per-file handlers, calls Print on each selected file, then
 * polls each file in turn until it ends. A file reporting that it needs user intervention pauses
 * all attached files and shows a warning whose resume and cancel buttons raise the same events.
 * The shared static StopPrinting flag cuts the polling short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentHandler;
using Commons.Enums;
using Commons.Utils;
using ObroTra.ViewModel.Controls;
using ObroTra.Util;
using ObroTra.View;
using System.Windows.Input;
using System.Printing;

namespace ObroTra.ViewModel
{
    public class ConfirmationViewModel : ViewModelBase
    {
        /// <summary>
        /// The warning shown for the current intervention; PrinterRequiringContinue clicks its
        /// primary action to resume on its own.
        /// </summary>
        private WarningView _warningView;
        /// <summary>
        /// Last intervention status handled: a repeat of the same status shows no second warning,
        /// and while it is UserPause no new warning appears until resume or cancel sets it back to
        /// None.
        /// </summary>
        private PrintingStatusEnum _lastPrintingStatus;

        /// <summary>
        /// Starts with an empty file list, so TotalFiles and TotalPagesToPrint are zero and a run
        /// sends nothing.
        /// </summary>
        public ConfirmationViewModel()
            : this(new List<BaseCardControlViewModel>())
        {

        }

        public ConfirmationViewModel(IEnumerable<BaseCardControlViewModel> filesToPrint)
        {
            this.ListOfFilesToPrint = filesToPrint;
        }

        #region Commands
        /// <summary>
        /// Raised after the print thread's first one-second wait, and again at the end when
        /// printing was stopped, so the view can refresh.
        /// </summary>
        public delegate void UpdateScreen();
        public event UpdateScreen DoUpdateScreen;

        public delegate void CentralizeCard();
        public event CentralizeCard DoCentralizeCard;

        public delegate void PausePrinting();
        /// <summary>
        /// Multicast: StartPrintProcess adds each file's handler, so one raise reaches every file
        /// still attached.
        /// </summary>
        public event PausePrinting DoPausePrinting;

        public delegate void ResumePrinting();
        public event ResumePrinting DoResumePrinting;

        public delegate void CancelPrinting();
        public event CancelPrinting DoCancelPrinting;

        public ICommand ClickBack
        {
            get
            {
                return new RelayCommand(() =>
                                {
                                    // Clears the cached instance so a later visit builds a fresh
                                    // view model.
                                    ViewModelSession.Clear<ConfirmationViewModel>();
                                    StartedPrinting = false;
                                    PPSViewBase.Navigate<CardListView>();
                                });
            }
        }
        public ICommand ClickCancel
        {
            get
            {
                return new RelayCommand(() =>
                                {
                                    // With MoreThan6start set, cancel acts only if MoreThan6end is
                                    // also set: every file is marked Finished without raising
                                    // DoCancelPrinting. Otherwise, with handlers attached, the
                                    // cancel event reaches every attached file, the button
                                    // disables and StopPrinting ends the wait loop.
                                    if (DocumentHandler.DocumentHandler.Printing.PrintSettingsModel.MoreThan6start)
                                    {
                                        if (DocumentHandler.DocumentHandler.Printing.PrintSettingsModel.MoreThan6end)
                                        {
                                            StartedPrinting = true;
                                            foreach (var file in ListOfFilesToPrint)
                                            {
                                                file.PrintingStatus = PrintingStatusEnum.Finished;
                                            }
                                            _lastPrintingStatus = PrintingStatusEnum.Finished;
                                            DoCentralizeCard();
                                            return;
                                        }
                                    }
                                    else if (DoCancelPrinting != null)
                                    {
                                        DoCancelPrinting();
                                        EnableCancel = false;

                                        BaseCardControlViewModel.StopPrinting = true;
                                    }
                                });
            }
        }
        public ICommand ClickPause
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Goes through the intervention path, so a manual pause shows the same
                    // warning, worded as a manual pause.
                    PrinterRequiringUserIntervention(PrintingStatusEnum.UserPause);
                });
            }
        }



        /// <summary>
        /// Example: a first PrinterRequiringNewPaper report records the status and shows the
        /// warning with the out-of-paper text; a second identical report returns at once. The
        /// warning only appears when pause handlers are attached and no warning is visible.
        /// </summary>
        private void PrinterRequiringUserIntervention(PrintingStatusEnum status)
        {
            if (status == _lastPrintingStatus || _lastPrintingStatus == PrintingStatusEnum.UserPause)
            {
                return;
            }
            _lastPrintingStatus = status;
            if (DoPausePrinting != null && !WarningView.IsVisible)
            {
                DoPausePrinting();

                _warningView = PPSViewBase.ShowAlertMessage(new WarningViewModel()
                {
                    Message = ResourceUtil.FindResource("ConfirmationView_printer_requires_intervention"),
                    Description = string.Format(ResourceUtil.FindResource("ConfirmationView_print_job_paused_requires_human") + " " + ResourceUtil.FindResource("ConfirmationView_intervention") + " ({0}).",
                        status == PrintingStatusEnum.PrinterRequiringNewPaper ? ResourceUtil.FindResource("ConfirmationView_out_of_paper") : ResourceUtil.FindResource("ConfirmationView_manual_pause")),
                    PrimaryActionLabel = ResourceUtil.FindResource("ConfirmationView_resume")
                }); 
                // Resume reaches every attached file, and clearing the status lets the next
                // intervention show a warning again.
                _warningView.DoPrimaryAction += () =>
                {
                    if (DoResumePrinting != null)
                    {
                        DoResumePrinting();
                    }
                    _lastPrintingStatus = PrintingStatusEnum.None;
                };
                _warningView.DoCancelAction += () =>
                {
                    if (DoCancelPrinting != null)
                    {
                        DoCancelPrinting();
                    }
                    _lastPrintingStatus = PrintingStatusEnum.None;
                    // Also ends the wait loop in StartPrintProcess.
                    BaseCardControlViewModel.StopPrinting = true;
                };
            }
        }

        private void PrinterRequiringContinue()
        {
            // Only acts on a visible warning raised for PrintingSoftwareWaitingIntervention;
            // clicking its primary action runs the resume handler above.
            if (WarningView.IsVisible && _lastPrintingStatus == PrintingStatusEnum.PrintingSoftwareWaitingIntervention)
            {
                _lastPrintingStatus = PrintingStatusEnum.None;
                _warningView.ClickPrimaryAction();
            }
        }
        #endregion

        #region Methods

        internal void StartPrint()
        {
            // Set at once on the calling thread, before the print thread starts.
            this.StartedPrinting = true;
            ThreadManager.CreateThread("PrintProcess", new Action(this.StartPrintProcess)).Start();
        }

        public void StartPrintProcess()
        {
            ThreadManager.Sleep(1000);
            if (DoUpdateScreen != null)
            {
                DoUpdateScreen();
            }

            // Reset so a stop from an earlier run does not end this one at once.
            BaseCardControlViewModel.StopPrinting = false;
            // One handler for every file, kept so that it can be detached again below.
            BaseCardControlViewModel.PrintingStatusChange statusChanged = status =>
            {
                // Pause is enabled only while at least one file is Rendering.
                EnablePause = ListOfFilesToPrint.Any(o => o.PrintingStatus == PrintingStatusEnum.Rendering);
                if (DoCentralizeCard != null)
                {
                    DoCentralizeCard();
                }
            };
            foreach (var file in ListOfFilesToPrint)
            {
                // Every file is marked Started, unselected ones included.
                file.PrintingStatus = PrintingStatusEnum.Started;
                DoPausePrinting += file.DoPausePrinting;
                DoResumePrinting += file.DoResumePrinting;
                DoCancelPrinting += file.DoCancelPrinting;
                file.DoPrinterRequiringUserIntervention += PrinterRequiringUserIntervention;
                file.DoPrinterRequiringContinue += PrinterRequiringContinue;
                file.DoPrintingStatusChange += statusChanged;
            }

            foreach (var file in ListOfFilesToPrint)
            {
                // Unselected files are not sent, so the wait loop below does not wait on them.
                if (file.notSelected == true)
                    continue;
                file.Print();
            }

            foreach (var file in ListOfFilesToPrint)
            {
                // Waits for one sent file at a time, polling every 500 ms, until it is Finished,
                // Failure or Canceled, or until printing is stopped.
                while (!file.notSelected && !BaseCardControlViewModel.StopPrinting &&
                    file.PrintingStatus != PrintingStatusEnum.Finished && file.PrintingStatus != PrintingStatusEnum.Failure && file.PrintingStatus != PrintingStatusEnum.Canceled)
                {
                    // If the session closes while the file is still Queuing, the file's cancel is
                    // called and its wait ends.
                    if (PPSViewBase.SessionStateIsClosed && file.PrintingStatus == PrintingStatusEnum.Queuing)
                    {
                        file.DoCancelPrinting();
                        break;
                    }
                    ThreadManager.Sleep(500);
                }
                // Detached after its wait ends, so later pause, resume or cancel reach only the
                // files still being waited on, and a later run on the same files attaches afresh.
                DoPausePrinting -= file.DoPausePrinting;
                DoResumePrinting -= file.DoResumePrinting;
                DoCancelPrinting -= file.DoCancelPrinting;
                file.DoPrinterRequiringUserIntervention -= PrinterRequiringUserIntervention;
                file.DoPrinterRequiringContinue -= PrinterRequiringContinue;
                file.DoPrintingStatusChange -= statusChanged;
            }
            // Hides a warning still open when the run ends.
            if (WarningView.IsVisible)
            {
                PPSViewBase.HideAlertMessage();
            }

            this.StartedPrinting = false;
            // Three endings: stopped with an open session and a refresh handler refreshes and
            // stays here; a closed session cleans all session data; otherwise only this view model
            // is cleared. The last two go on to the result screen.
            if (BaseCardControlViewModel.StopPrinting && !PPSViewBase.SessionStateIsClosed && DoUpdateScreen != null)
            {
                DoUpdateScreen();
                return;
            }
            else if (PPSViewBase.SessionStateIsClosed)
            {

                SessionUtil.CleanAll();
            }
            else
            {
                ViewModelSession.Clear<ConfirmationViewModel>();
            }
            // Finished only if every file, unselected ones included, is Finished, otherwise
            // Failure; Back stays enabled only while the session is open.
            ViewModelSession.Set(new PrintedViewModel
            {
                ListOfFilesToPrint = this.ListOfFilesToPrint,
                EnableBack = !PPSViewBase.SessionStateIsClosed,
                PrintStatus = ListOfFilesToPrint.All(o => o.PrintingStatus == PrintingStatusEnum.Finished) ? PrintingStatusEnum.Finished : PrintingStatusEnum.Failure

            });
            PPSViewBase.Navigate<PrintedView>();

        }
        #endregion

        public bool StartedPrinting { get; set; }
        public IEnumerable<BaseCardControlViewModel> ListOfFilesToPrint { get; set; }

        public long TotalFiles
        {
            get
            {
                // Enumerates the list on each read.
                return this.ListOfFilesToPrint.Count();
            }
        }

        public long TotalPagesToPrint
        {
            get
            {
                // Copies times pages per file: 2 copies of a 3-page file plus 1 copy of a 5-page
                // file gives 11.
                return this.ListOfFilesToPrint.Sum(file => file.NumberCopy * file.NumberOfPages);
            }
        }

        private bool _enableCancel;
        public bool EnableCancel
        {
            get
            {
                return this._enableCancel;
            }
            set
            {
                this._enableCancel = value;
                this.OnPropertyChanged(() => this.EnableCancel);
            }
        }
        private bool _enablePause;
        public bool EnablePause
        {
            get
            {
                return this._enablePause;
            }
            set
            {
                this._enablePause = value;
                this.OnPropertyChanged(() => this.EnablePause);
            }
        }
    }
}
