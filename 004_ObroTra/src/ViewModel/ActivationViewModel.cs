/*
 * Runs station activation for a typed code and routes the user by the reply. The ActivateStation
 * command is enabled only while a code is present. When run, it sets the loading text and hands
 * ProcessActivationCode to the loading process. That method calls the station facade and records
 * the status code. It then goes to the request view on OK, or to the terms-of-use view when the
 * station needs activation confirmation. For any other status it stores the reply and its message
 * and raises DoErrorHandle. Exceptions close the overlay and appear as a warning alert.
 */
using Model;
using Model.Enums;
using ObroTra.Util;
using ObroTra.View;
using GaldeNix.Facade;
using System;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    /// <summary>
    ///   Activation view model
    /// </summary>
    public class ActivationViewModel : ViewModelBase
    {
        
        // ** Private Members **
        private string _activationCode;
        private bool _buttonsEnabled;
        public string _errorMessage;
        public ResponseModel _responseHttp;


        /// <summary>
        /// Buttons start enabled so the view is usable before any activation attempt.
        /// </summary>
        public ActivationViewModel()
        {
            ButtonsEnabled = true;
        }


        public string ActivationCode
        {
            get
            {
                return _activationCode;
            }
            set
            {
                // Leading and trailing whitespace is stripped before storing, so " AB12 " is held
                // as "AB12"; the value must not be null because the trim calls are made on it.
                _activationCode = value.TrimStart().TrimEnd();
                OnPropertyChanged(() => ActivationCode);
            }
        }

        public bool ButtonsEnabled
        {
            get
            {
                return _buttonsEnabled;
            }
            set
            {
                _buttonsEnabled = value;
                OnPropertyChanged(() => ButtonsEnabled);
            }
        }

        public String ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(() => ErrorMessage);
            }
        }

        public ResponseModel ResponseHttp
        {
            get
            {
                return _responseHttp;
            }
            set
            {
                _responseHttp = value;
                OnPropertyChanged(() => ResponseHttp);
            }
        }

        /// <summary>
        /// A new RelayCommand is built on every get; its can-execute check reads ActivationCode
        /// each time it is evaluated.
        /// </summary>
        public ICommand ActivateStation
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        PPSViewBase.ChangeLoadingMessage("Checking activation code...");
                        // ProcessActivationCode is not called directly here; the loading process
                        // runs it, and it closes the overlay itself through HideLoadingControl on
                        // both the normal and the exception path.
                        PPSViewBase.StartLoadingProcess(ProcessActivationCode);
                    },
                    () => (!string.IsNullOrEmpty(ActivationCode))
                    );
            }            
        }

        public void ProcessActivationCode()
        {
            try
            {   
                // Disabled before the facade call and enabled again once the status has been routed
                // or the call has failed.
                ButtonsEnabled = false;
                var stationFacade = FacadeFactory.CreateInstance<IStationFacade>();
                ResponseModel result = stationFacade.ActivateStation(ActivationCode);
                // Recorded before the switch, so StatusCode holds the latest reply's status
                // whichever branch is taken.
                StatusCode = result.Header.Status.Code;
                PPSViewBase.HideLoadingControl(); 
                switch (result.Header.Status.Code)
                {
                    case StatusCodeEnum.OK:
                        PPSViewBase.Navigate<RequestView>();
                        break;
                    case StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION:
                        MainWindow mainWindow = PPSViewBase.MainView as MainWindow;
                        // The main window's hideLoadMessageSB is passed only when the main view is
                        // a MainWindow; otherwise null is passed.
                        PPSViewBase.Navigate<TermsOfUseView>(mainWindow != null ? mainWindow.hideLoadMessageSB: null);
                        break;
                    default:
                        // ResponseHttp and ErrorMessage are set before the event is raised so
                        // handlers can read the failed reply from this view model.
                        ResponseHttp = result;
                        ErrorMessage = result.Header.Status.Message;
                        // Checked for null because the event has no handler until a subscriber
                        // attaches.
                        if (DoErrorHandle != null)
                        {
                            DoErrorHandle();
                        }
                        break;
                }
                
                // Reached only when no exception was thrown; the catch block re-enables the
                // buttons on its own.
                ButtonsEnabled = true;
            }
            catch (Exception error)
            {
                PPSViewBase.HideLoadingControl();
                // The exception travels inside a WarningViewModel, so the alert builds its text
                // from LoggerException.
                PPSViewBase.ShowAlertMessage(new WarningViewModel { LoggerException = error });
                ButtonsEnabled = true;
            }
        }

        // ** Events **
        public delegate void ErrorHandle();

        /// <summary>
        /// Raised for every status other than OK and OBRAVO_AGREEMENT_REQUIRED.
        /// </summary>
        public event ErrorHandle DoErrorHandle;

        public ICommand ClickCredentialsButton
        {
            get
            {
                return new RelayCommand(
                    () => PPSViewBase.Navigate<LoginView>()
                    );
            }
        }

        public ICommand ClickAbout
        {
            get
            {
                return new RelayCommand(
                    () => new PPSBrowser().Navigate("http://www.printservice.example")
                    );
            }
        }
    }
}
