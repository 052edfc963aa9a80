/*
 * Logs an operator in with a user name and the password from a PasswordBox, then routes the user
 * by the reply. The work runs through the loading overlay. An OK status goes to the request view,
 * and a station needing activation confirmation goes to the terms-of-use view. Any other status
 * shows a warning alert that carries the full reply. Exceptions close the overlay and appear as a
 * warning. The other commands switch to the activation view or open external pages in a
 * PPSBrowser.
 */
using Commons;
using Model;
using Model.Enums;
using ObroTra.Util;
using ObroTra.View;
using GaldeNix.Facade;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        // ** PublicProperties **
        public string UserName { get; set; }

        /// <summary>
        /// Plain auto-property like UserName; setting it does not raise a property change.
        /// </summary>
        public string Message { get; set; }

        #region Show and Hide Login Form

        /// <summary>
        /// Show or hide login form with information Message
        /// </summary>
        public Visibility PasswordTyped
        {
            get
            {
                return _passwordTyped;
            }
            set
            {
                _passwordTyped = value;
                OnPropertyChanged(() => PasswordTyped);
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Backing field for PasswordTyped, which raises a change notification so the form can be
        /// shown or hidden.
        /// </summary>
        private Visibility _passwordTyped;

        #endregion

        #region Login

        /// <summary>
        /// Login
        /// </summary>
        public ICommand ClickLogin
        {
            get
            {
                // The command parameter is the PasswordBox control itself, so the password is read
                // from the control rather than held in a bound property.
                return new RelayCommand<System.Windows.Controls.PasswordBox>(
                    (passwordBoxControl) =>
                    {
                        // Can-execute requires a non-null box, a UserName that is not the empty
                        // string and a non-empty password.
                        PPSViewBase.ChangeLoadingMessage(ResourceUtil.FindResource("LoginView_checking_credentials"));
                        // The password is read inside the lambda, so it is taken when the loading
                        // process runs the lambda, not when the command is invoked.
                        PPSViewBase.StartLoadingProcess(() => ProcessCredentials(passwordBoxControl.Password));
                    },
                    (passwordBoxControl) =>
                        (passwordBoxControl != null && UserName != string.Empty && passwordBoxControl.Password != string.Empty)
                    );
            }
        }

        #endregion

        #region Activate Code Button

        public ICommand ClickActivationCodeButton
        {
            get
            {
                return new RelayCommand(
                    () => PPSViewBase.Navigate<ActivationView>()
                    );
            }
        }

        #endregion

        public ICommand ClickAbout
        {
            get
            {
                return new RelayCommand(
                    () => new PPSBrowser().Navigate("http://www.printservice.example/")
                    );
            }
        }

        public ICommand ClickForgotPass
        {
            get
            {
                return new RelayCommand(
                    () => new PPSBrowser().Navigate("https://service-test.releaseservice.example/release/#/forgot")
                    );
            }
        }

        // ** PublicMethods **

        /// <summary>
        /// Logon with username Credentials and Password
        /// </summary>
        /// <param name="password"></param>
        public void ProcessCredentials(string password)
        {
            try
            {
                // An exception from the facade or from reading the response header lands in the
                // catch below, which also hides the overlay, and is shown as a warning.
                ResponseModel loginResponse = FacadeFactory.CreateInstance<IOperatorFacade>().Login(UserName, password);
                // Stored before routing so StatusCode reflects this login reply on every branch.
                StatusCode = loginResponse.Header.Status.Code;
                PPSViewBase.HideLoadingControl(); 
                switch (loginResponse.Header.Status.Code)
                {
                    case StatusCodeEnum.OK:
                        PPSViewBase.Navigate<RequestView>();
                        break;
                    case StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION:
                        MainWindow mainWindow = PPSViewBase.MainView as MainWindow;
                        PPSViewBase.Navigate<TermsOfUseView>(mainWindow != null ? mainWindow.hideLoadMessageSB: null);
                        break;
                    default:
                        // The whole reply is passed to the warning, so the alert uses its header
                        // status rather than a message set here.
                        PPSViewBase.ShowAlertMessage(new WarningViewModel { ResponseHttp = loginResponse });
                        break;
                }
            }
            catch (Exception error)
            {
                // The overlay is closed here too, because the exception may come before the
                // HideLoadingControl call in the try block.
                PPSViewBase.HideLoadingControl();
                PPSViewBase.ShowAlertMessage(new WarningViewModel { LoggerException = error });
            }
        }
    }
}
