/*
 * Drives the station's terms-of-use screen. LoadTOU asks the station facade for the station
 * status. It then either moves on to the request screen, shows an alert that leads back to login,
 * or downloads the terms page and publishes it through TermsOfUseText, whose setter raises
 * UpdateTOUText for the view. The agree and disagree commands disable the buttons and run
 * ProcessAgree or ProcessDisagree through the loading worker; each sends the answer with
 * ActivationConfirm and navigates by the result. EnableButtons and VisibilityTermsOfUse carry the
 * screen state and raise PropertyChanged.
 */
using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Commons;
using Commons.Utils;
using Model;
using Model.Enums;
using ObroTra.Util;
using ObroTra.View;
using DocumentHandler.DownloadingHandler;
using DocumentHandler.DocumentHandler;
using Infrastructure;
using GaldeNix.Facade;

namespace ObroTra.ViewModel
{
    /// <summary>
    /// Classe que armazena os meta-dados utilizados na tela TermsOfUseView/
    /// </summary>
    public class TermsOfUseViewModel : ViewModelBase
    {
        /// <summary>
        /// Backs TermsOfUseText, which raises no PropertyChanged; the view learns of a new value
        /// only through the UpdateTOUText event.
        /// </summary>
        private string _termsOfUseText;
        private bool _enableButtons;
        private Visibility _visibilityTermsOfUse;

        /// <summary>
        /// Must be assigned before LoadTOU, ProcessAgree or ProcessDisagree run; a null facade
        /// throws at the first call, which LoadTOU and ProcessAgree turn into an alert and
        /// ProcessDisagree rethrows.
        /// </summary>
        public IStationFacade StationBO { get; set; }

        /// <summary>
        /// Texto dos Termos de uso.
        /// </summary>
        public string TermsOfUseText
        {
            get
            {
                return _termsOfUseText;
            }
            set
            {
                // The value is stored before the event is raised, so a handler that reads
                // TermsOfUseText already sees the new text.
                _termsOfUseText = value;
                if(UpdateTOUText != null)
                {
                    UpdateTOUText();
                }
            }
        }

        internal delegate void UpdateTOUTextHandler();

        /// <summary>
        /// Raised with no arguments by the TermsOfUseText setter; LoadTOU removes every handler
        /// after the confirmation branch, so later assignments reach no handler.
        /// </summary>
        internal event UpdateTOUTextHandler UpdateTOUText;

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

        public Visibility VisibilityTermsOfUse
        {
            get
            {
                return _visibilityTermsOfUse;
            }
            set
            {
                _visibilityTermsOfUse = value;
                OnPropertyChanged(() => VisibilityTermsOfUse);
            }
        }

        /// <summary>
        /// Runs the status check synchronously. The loading control is hidden directly on the OK
        /// and confirmation paths, and on the other paths only when the alert's primary action
        /// runs.
        /// </summary>
        public void LoadTOU()
        {
            try
            {
                //Verifica o status da estação
                ResponseModel status = StationBO.CheckStationStatus();
                // The terms' address is read before the switch. A reply without body, session or
                // directory gives no address, so an error status still reaches its own alert below;
                // only a missing header or status throws, and the outer catch then shows an alert
                // and sends the user back to login.
                string urlTOU = status.Body?.Session?.Directory?.Tou;
                switch(status.Header.Status.Code)
                {
                    case StatusCodeEnum.OK:
                        PPSViewBase.HideLoadingControl();
                        PPSViewBase.Navigate<RequestView>(null);
                        break;
                    case StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION:
                        // Buttons are off while the terms download, so the user cannot answer
                        // before any text is shown.
                        EnableButtons = false;
                        if (!string.IsNullOrEmpty(urlTOU))
                        {
                            try
                            {
                                StringBuilder html = new StringBuilder();
                                // The downloaded HTML is placed as is inside a body with a fixed
                                // background colour: for a page "<p>Terms</p>" the result is the
                                // body tag, "<p>Terms</p>", then "</body>". A failure in the URL
                                // parse, download or read lands in the catch below.
                                html.AppendFormat("<body style=\"background-color:#E5E7E7;\">{0}</body>", GetText(status.Body.Session.Directory.Tou));
                                TermsOfUseText = html.ToString();
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(ex);
                                // A failed download still shows the default terms from resources
                                // instead of leaving the screen empty.
                                TermsOfUseText = ResourceUtil.FindResource("TermsOfUseView_default_tou");
                            }

                        }
                        else
                            TermsOfUseText = ResourceUtil.FindResource("TermsOfUseView_default_tou");

                        // Buttons come back only with some text; an empty or missing default
                        // resource keeps them off.
                        EnableButtons = !string.IsNullOrEmpty(TermsOfUseText);
                        // Assigning null drops every subscriber, so later sets of TermsOfUseText
                        // no longer notify the view.
                        UpdateTOUText = null;
                        PPSViewBase.HideLoadingControl();
                        break;

                    default:
                        // Terms are hidden behind the alert. The alert's primary action hides the
                        // loading control and goes back to station login; the buttons are enabled
                        // at once.
                        VisibilityTermsOfUse = Visibility.Hidden;
                        WarningView wnd = PPSViewBase.ShowAlertMessage(new WarningViewModel() { ResponseHttp = status });
                        if(wnd != null)
                        {
                            wnd.DoPrimaryAction += new WarningView.PrimaryAction(() =>
                            {
                                PPSViewBase.HideLoadingControl();
                                PPSViewBase.Navigate<StationLoginView>(null);
                            });
                        }
                        EnableButtons = true;
                        break;
                }

            }
            catch (Exception ex)
            {
                VisibilityTermsOfUse = Visibility.Hidden;
                // Same as the default branch, but the alert reports the exception instead of a
                // response; its action also makes the terms visible again before leaving for
                // login.
                WarningView wnd = PPSViewBase.ShowAlertMessage(new WarningViewModel() { LoggerException = ex });
                if (wnd != null)
                {
                    wnd.DoPrimaryAction += new WarningView.PrimaryAction(() =>
                    {
                        PPSViewBase.HideLoadingControl();
                        VisibilityTermsOfUse = Visibility.Visible;
                        PPSViewBase.Navigate<StationLoginView>(null);
                    });
                }
                EnableButtons = true;
            }
        }

        /// <summary>
        /// Downloads the whole resource at url into memory and decodes it with StreamReader's
        /// default, UTF-8 unless a byte order mark says otherwise. A relative or malformed url
        /// makes the Uri constructor throw, which LoadTOU catches.
        /// </summary>
        private string GetText(string url)
        {
            string htmlResult;
            using (StreamReader sr = new StreamReader(new MemoryStream(DocumentHandlerFactory.GetInstance<IDownloadingModule>().Download(new Uri(url)))))
            {
                htmlResult = sr.ReadToEnd();
                sr.Close();
            }
            return htmlResult;
        }

        public ICommand ClickIDisagree
        {
            get
            {
                // A new RelayCommand is built on each read of the property. The buttons are
                // disabled before the work starts, so a second click cannot send another answer
                // while it runs.
                return new RelayCommand(() =>
                    {
                        EnableButtons = false;
                        PPSViewBase.ChangeLoadingMessage(ResourceUtil.FindResource("TermsOfUseView_sending_disagreement"));
                        PPSViewBase.StartLoadingProcess(ProcessDisagree, false);
                    }
                );
            }
        }

        public ICommand ClickAgree
        {
            get
            {
                // Same flow as ClickIDisagree, with the agreement message and ProcessAgree as the
                // worker.
                return new RelayCommand(() =>
                    {
                        EnableButtons = false;
                        PPSViewBase.ChangeLoadingMessage(ResourceUtil.FindResource("TermsOfUseView_sending_agreement"));
                        PPSViewBase.StartLoadingProcess(ProcessAgree, false);
                    }
                );
            }
        }
        public void ProcessAgree()
        {
            try
            {
                ResponseModel status = StationBO.ActivationConfirm(true, string.Empty);
                // The code is kept in the inherited StatusCode before the switch, so it holds the
                // result even when an alert is shown.
                StatusCode = status.Header.Status.Code;
                // Hidden before the switch, so every branch, the alert included, runs without the
                // loading control.
                PPSViewBase.HideLoadingControl();

                switch (status.Header.Status.Code)
                {
                    case StatusCodeEnum.OK:
                        PPSViewBase.Navigate<RequestView>(null);
                        break;
                    // Activation or session problems end at the station login once the alert is
                    // confirmed; the buttons stay disabled since the user leaves this screen.
                    case StatusCodeEnum.STATION_REQUIRES_ACTIVATION:
                    case StatusCodeEnum.OPERATOR_SESSION_EXPIRED:
                        VisibilityTermsOfUse = Visibility.Hidden;
                        WarningView wnd = PPSViewBase.ShowAlertMessage(new WarningViewModel() { ResponseHttp = status });
                        if(wnd != null)
                        {
                            wnd.DoPrimaryAction += new WarningView.PrimaryAction(() =>
                            {
                                VisibilityTermsOfUse = Visibility.Visible;
                                PPSViewBase.Navigate<StationLoginView>(null);
                            });
                        }
                        break;
                    default:
                        VisibilityTermsOfUse = Visibility.Hidden;
                        WarningView wnd1 = PPSViewBase.ShowAlertMessage(new WarningViewModel() { ResponseHttp = status });
                        if (wnd1 != null)
                        {
                            wnd1.DoPrimaryAction += new WarningView.PrimaryAction(() =>
                            {
                                VisibilityTermsOfUse = Visibility.Visible;
                            });
                        }
                        // Only this branch and a failed call re-enable the buttons, so the user can
                        // answer again.
                        EnableButtons = true;
                        break;
                }

            }
            catch(Exception ex)
            {
                // As in the default branch: the overlay goes, the terms come back with the alert's
                // action and the buttons are enabled, so the user can answer again.
                VisibilityTermsOfUse = Visibility.Hidden;
                PPSViewBase.HideLoadingControl();
                WarningView wnd = PPSViewBase.ShowAlertMessage(new WarningViewModel() { LoggerException = ex });
                if (wnd != null)
                {
                    wnd.DoPrimaryAction += new WarningView.PrimaryAction(() =>
                    {
                        VisibilityTermsOfUse = Visibility.Visible;
                    });
                }
                EnableButtons = true;
            }
        }

        public void ProcessDisagree()
        {
            // The response is not inspected. Cookies are cleared and activation is shown whatever
            // status comes back. Exceptions are not handled here: the loading worker shows them, and
            // the buttons come back so the answer can be sent again.
            try
            {
                StationBO.ActivationConfirm(false, string.Empty);
            }
            catch
            {
                EnableButtons = true;
                throw;
            }
            // Settings are loaded, stripped of every cookie and saved before leaving for
            // activation, so the stored settings no longer hold the cookies.
            ISettingInfra infra = InfraFactory.CreateInstance<ISettingInfra>();
            var setting = infra.Load();
            setting.Cookies.Clear();
            infra.Save(setting);
            PPSViewBase.Navigate<ActivationView>(null);
            PPSViewBase.HideLoadingControl();
        }
    }
}
