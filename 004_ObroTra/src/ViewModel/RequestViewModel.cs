/*
 * Runs the release-code screen. It holds the typed code, the messages and the enable flags as
 * bindable properties. ProcessReleaseCode checks the station, sends the code and lets
 * ValidateResponse choose between going on, navigating elsewhere or showing an alert. On success
 * it builds one card per non-denied document, opens the card list and starts a background loop
 * that rechecks the session about every five seconds. Enter clears the enable flags, and each
 * failure path sets them again. Settings are loaded lazily once into static fields shared by every
 * instance.
 */
using ObroTra.Util;
using GaldeNix.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ObroTra.View;
using Model;
using System.Collections.ObjectModel;
using ObroTra.ViewModel.Controls;
using Commons.Utils;
using System.Globalization;
using Infrastructure;
using Model.Enums;
using Model.Settings;
using Model.JobRelease;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    public class RequestViewModel : ViewModelBase
    {

        #region Constants
        /// <summary>
        /// Spaces are allowed in the typed code but are removed both in the Enter check and before
        /// the code is sent.
        /// </summary>
        public const string SeparatorCode = " ";
        public const int MaxLengthCode = 16;
        #endregion Constants

        #region Fields

        string _releaseCode;
        string _mainMessage;
        string _checkMessage;
        bool _enableButtons;
        bool _enableReleaseCode;

        /// <summary>
        /// Static and filled on first read of SettingModel. settingBusiness is assigned only there,
        /// so it stays null until SettingModel has been read once, for example through
        /// LogoutVisibility.
        /// </summary>
        static SettingModel settingModel;
        static ISettingInfra settingBusiness;

        #endregion Fields

        #region Public Properties

        public delegate void ValidationHandler(bool isValidRequest);
        public event ValidationHandler UpdateScreenControls;

        public string ReleaseCode
        {
            get
            {
                return _releaseCode;
            }

            set
            {
                _releaseCode = value;
                OnPropertyChanged(() => ReleaseCode);
            }
        }

        public string MainMessage
        {
            get
            {
                // Whatever is assigned is shown with every "informed " removed; no message shows
                // nothing.
                return _mainMessage?.Replace("informed ", "");
            }

            set
            {
                // Setting a main message always wipes the check message, so a caller that wants
                // both must set MainMessage first, as CommunicationError does.
                CheckMessage = null;
                _mainMessage = value;
                OnPropertyChanged(() => MainMessage);
            }
        }

        public string CheckMessage
        {
            get
            {
                return _checkMessage;
            }

            set
            {
                _checkMessage = value;
                OnPropertyChanged(() => CheckMessage);
            }
        }

        public bool EnableButtons
        {
            get
            {
                return _enableButtons;
            }

            set
            {
                _enableButtons = value;
                OnPropertyChanged(() => EnableButtons);
            }
        }

        public bool EnableReleaseCode
        {
            get
            {
                return _enableReleaseCode;
            }

            set
            {
                _enableReleaseCode = value;
                OnPropertyChanged(() => EnableReleaseCode);
            }
        }

        public Visibility LogoutVisibility
        {
            get
            {
                Visibility visibility = Visibility.Collapsed;

                // The logout button shows only for an operator session; a station-tagged session
                // keeps it collapsed.
                if (IsOperatorSession())
                    visibility = Visibility.Visible;

                return visibility;
            }
        }

        private static bool IsOperatorSession()
        {
            // Both cookies present gives false, and only ePrintOperatorSession present gives true.
            return !SettingModel.Cookies.ContainsKey("ePrintStationTag") &&
                    SettingModel.Cookies.ContainsKey("ePrintOperatorSession");
        }
        #endregion Public Properties

        #region Constructs

        private static SettingModel SettingModel
        {
            get
            {
                // The first read creates the settings infrastructure and loads the model; later
                // reads reuse the cached model.
                if (settingModel == null)
                {
                    settingBusiness = InfraFactory.CreateInstance<ISettingInfra>();
                    settingModel = settingBusiness.Load();
                }
                return settingModel;
            }
        }

        public RequestViewModel()
        {
            EnableButtons = true;
            EnableReleaseCode = true;

            // The screen opens with this resource message already set, which also leaves
            // CheckMessage null.
            MainMessage = ObroTra.Util.ResourceUtil.FindResource("RequestView_the_code_appears_to_be_incorrect");
        }

        #endregion Constructs

        #region Commands

        public ICommand ClickClear
        {
            get
            {
                // Each read of the property builds a new command; clearing only empties the code
                // and leaves the enable flags as they are.
                return new RelayCommand(() =>
               {
                   ReleaseCode = string.Empty;
               });
            }
        }

        public ICommand ClickEnter
        {
            get
            {
                // This only disables the inputs. The second lambda lets Enter run only while
                // buttons are enabled and the code holds something besides spaces, so "   " keeps
                // it disabled.
                return new RelayCommand(() =>
                {
                    EnableButtons = false;
                    EnableReleaseCode = false;
                },()=> EnableButtons && !string.IsNullOrEmpty(ReleaseCode) && !string.IsNullOrEmpty(ReleaseCode.Replace(RequestViewModel.SeparatorCode, string.Empty)));
            }
        }

        public ICommand ClickLogout
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The operator facade is logged out before moving to station login.
                    FacadeFactory.CreateInstance<IOperatorFacade>().Logout();
                    PPSViewBase.Navigate<StationLoginView>(null, false);
                });
            }
        }

        #endregion Commands

        #region Handlers

        public void ProcessReleaseCode()
        {
            Model.ResponseModel response;
            response = FacadeFactory.CreateInstance<IStationFacade>().CheckStationStatus();
            // The code is sent only from a ready station, or after code 7, which StationFacade takes
            // for an expired operator session and has already retried, so the release reply decides;
            // any other station status is validated below like a refused release. Separators are
            // stripped before sending, so "1234 5678" goes out as "12345678".
            if (response.Header.Status.Code == StatusCodeEnum.OK || response.Header.Status.Code == StatusCodeEnum.INVALID_REQUEST)
                response = FacadeFactory.CreateInstance<IReleaseFacade>().ReleaseJob(ReleaseCode.Replace(SeparatorCode, string.Empty));

            // Only an OK reply continues. Any other reply has already been routed by
            // ValidateResponse, and here the inputs are only made usable again.
            if (ValidateResponse(response))
            {
                if (UpdateScreenControls != null)
                    UpdateScreenControls(true);

                var loadingViewModel = new LoadingViewModel();
                var loadingView = PPSViewBase.ChangeLoadingMessage(loadingViewModel);

                var job = response.Body.JobRelease;
                // The session ID stored here is what the session monitor watches; an empty ID ends
                // its loop.
                PPSViewBase.SessionStateIsClosed = false;
                PPSViewBase.JobReleaseSessionID = job.SessionID;

                Int64 totalSize = 0;
                var files = job.Job.Documents;
                string created = string.Empty;
                string service = string.Empty;

                ObservableCollection<BaseCardControlViewModel> cards = new ObservableCollection<BaseCardControlViewModel>();

                var listFiles = files.ToList();

                foreach (var f in listFiles)
                {
                    // Denied documents get no card and add no size, but they still count in
                    // listFiles, so progress can stay below 100.
                    if (f.Status != Model.Enums.DocumentStatusEnum.Denied)
                    {
                        // A stop request during loading breaks out of the loop, and the check
                        // after the loop returns to the request screen instead of the card list.
                        if (loadingViewModel.StopLoading)
                            break;

                        BaseCardControlViewModel card = null;

                        var workingFile = f.WorkingFile;

                        // A document with no working file, or one whose MIME type is not an image,
                        // gets a document card; only image working files get an image card.
                        if (workingFile == null)
                            card = new DocumentCardControlViewModel(f);
                        else
                        {
                            if (!settingBusiness.IsImage(workingFile.Mime))
                                card = new DocumentCardControlViewModel(f);
                            else
                                card = new ImageCardControlViewModel(f);
                        }

                        cards.Add(card);
                        totalSize += f.Size;

                        // These job-level values are rewritten with the same data on each pass,
                        // and they stay empty when every document is denied.
                        service = job.Job.ServiceDisplay;
                        created = job.Job.Created.ToString(CultureInfo.InvariantCulture);
                        // The cast to double avoids integer division. With 4 files of which 1 is
                        // denied, the third card gives 3 / 4 * 100 = 75, and progress never
                        // reaches 100.
                        loadingViewModel.DownloadingProgress = (double)cards.Count / listFiles.Count * 100;
                    }
                }

                if (loadingViewModel.StopLoading)
                    PPSViewBase.Navigate<RequestView>(null, false);
                else
                {
                    // The card list reads this stored view model, so it must be set before
                    // navigating to CardListView.
                    ViewModelSession.Set(new CardListViewModel(cards)
                    {
                        TotalSize = FormatUtils.FormatByteSize(totalSize),
                        ServiceDisplay = service,
                        Created = created,
                        FilesSelected = cards.Count
                    });

                    PPSViewBase.Navigate<CardListView>(null, false);
                    StartSessionMonitor();
                }

                if (loadingView != null)
                    loadingView.Hide();
            }
            else
            {
                EnableButtons = true;
                EnableReleaseCode = true;
            }
        }

        private void StartSessionMonitor()
        {
            ThreadManager.CreateThread("SessionMonitor", () =>
            {
                // abortThread, activeSession and validating are captured by both this loop and the
                // validation threads, and they carry the results between them.
                bool abortThread = false;
                bool isSessionClosed = false;
                bool activeSession = true;
                // Set while a check runs, so a check slower than five seconds is not joined by a
                // second one.
                bool validating = false;

                PPSViewBase.StartSessionClockAnimation();

                do
                {
                    int count = 0;
                    // Waits up to five one-second ticks, advancing the clock animation each tick,
                    // and stops early once the session ID is cleared or the UI dispatcher has shut
                    // down.
                    do
                    {
                        ThreadManager.Sleep(1000);
                        count += 1;
                        PPSViewBase.AnimationSession();

                        isSessionClosed = string.IsNullOrEmpty(PPSViewBase.JobReleaseSessionID) || PPSViewBase.MainView.Dispatcher.HasShutdownFinished;
                    } while (!abortThread && !isSessionClosed && activeSession && (count < 5));

                    // The check runs on its own thread, so the ticking loop keeps going while it
                    // waits. Its result in activeSession is only seen at the next loop test.
                    if (!abortThread && activeSession && !validating)
                    {
                        validating = true;
                        ThreadManager.CreateThread("SessionMonitorValidationThread", () =>
                        {
                            try
                            {
                                IEnumerable<DocumentModel> documentList;
                                activeSession = PPSViewBase.ActualView.ValidateSessionState (out documentList);

                                if (documentList != null)
                                {
                                    // The refreshed list is applied on the UI thread and only if a
                                    // card list view model is still stored.
                                    PPSViewBase.PPSInvoke(() =>
                                    {
                                        CardListViewModel viewModel = ViewModelSession.Get<CardListViewModel>();
                                        if (viewModel != null)
                                            viewModel.UpdateDocList(documentList);
                                    });
                                }
                            }
                            catch (Exception)
                            {
                                // A failed check stops the loop and sends the user back to the
                                // request screen with a warning, so the clock animation is left
                                // running below.
                                abortThread = true;
                                PPSViewBase.ShowAlertMessage(
                                    new WarningViewModel { Message = "Failed to monitor session" });
                                PPSViewBase.Navigate<RequestView>(null, false);
                            }
                            finally
                            {
                                validating = false;
                            }
                        }).Start();
                    }
                } while (!abortThread && !isSessionClosed && activeSession);

                if (!abortThread)
                    PPSViewBase.StopSessionClockAnimation();
            }).Start();
        }

        bool ValidateResponse(ResponseModel response)
        {
            this.StatusCode = response.Header.Status.Code;

            // Only OK returns true. Every other branch falls through to false after navigating,
            // alerting or updating messages.
            switch (this.StatusCode)
            {
                case StatusCodeEnum.OK:
                    return true;

                // An expired operator session or a station needing activation goes to login, as the
                // station status check does in PPSViewBase.Navigate.
                case StatusCodeEnum.OPERATOR_SESSION_EXPIRED:
                case StatusCodeEnum.STATION_REQUIRES_ACTIVATION:
                case StatusCodeEnum.UNAUTHORIZED:
                    PPSViewBase.Navigate<StationLoginView>(null, false);
                    break;

                case StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION:
                    PPSViewBase.Navigate<TermsOfUseView>(null, false);
                    break;
                                
                // A refused code re-enables the buttons, shows the server's optional message in
                // place of the main message and reports false to listeners.
                case StatusCodeEnum.INVALID_REQUEST:
                    EnableButtons = true;
                    MainMessage = response.Header.Status.OptionalMessage;
                    if (UpdateScreenControls != null)
                        UpdateScreenControls(false);
                    break;

                default:
                    // Any unlisted status shows an alert built from the whole response.
                    PPSViewBase.ShowAlertMessage(new WarningViewModel { ResponseHttp = response });
                    break;
            }

            return false;
        }

        public void CommunicationError(Exception ex)
        {
            EnableButtons = true;
            EnableReleaseCode = true;
            // MainMessage is set before CheckMessage because the MainMessage setter clears the
            // check message.
            MainMessage = "Communication with the server has failed.";
            CheckMessage = "Please contact the technical support";
            if (UpdateScreenControls != null)
                UpdateScreenControls(false);
        }

        #endregion Handlers

    }
}
