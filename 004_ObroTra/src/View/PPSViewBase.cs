using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using Commons.Exceptions;
using ObroTra.Util;
using ObroTra.ViewModel;
using Commons.Utils;
using GaldeNix.Facade;
using Model.Enums;
using Model.JobRelease;

namespace ObroTra.View
{
    public class PPSViewBase : System.Windows.Controls.UserControl
    {
        public const string DefaultUpdateControlName = "ContentGrid";
        
        internal PPSViewBase()
        {
        }

        /// <summary>
        /// These statics are shared by every view, so only one window, one current view and one
        /// release session exist at a time.
        /// </summary>
        public static Window MainView { get; set; }
        public static PPSViewBase ActualView { get; set; }
        private static WarningView _warningViewView { get; set; }
        private static LoadingView _loadingViewView { get; set; }
        public static bool SessionStateIsClosed { get; set; }
        public static string JobReleaseSessionID { get; set; }
        public static double RemainingTime { get; set; }

        /// <summary>
        /// Lays this view over the page and dims the page. Assumes the main window's content is a
        /// Grid whose first child is the page being dimmed.
        /// </summary>
        protected void ShowOverPage()
        {
            var mainV = MainView as MainWindow;
            if (mainV != null)
            {
                var grid = mainV.Content as Grid;
                grid.Children.Add(this);
                grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E5E8E8"));
                grid.Children[0].Opacity = 0.20f;
            }
        }

        /// <summary>
        /// Takes this view off the page again, on the window's thread.
        /// </summary>
        protected void RemoveFromPage()
        {
            var mainV = MainView as MainWindow;
            if (mainV != null)
            {
                var grid = MainView.Content as Grid;

                // Removing only when present lets Hide run more than once.
                int index = grid.Children.IndexOf(this);
                if (index >= 0)
                {
                    grid.Children.RemoveAt(index);
                }
                grid.Background = null;
                grid.Children[0].Opacity = 1;
            }
        }

        /// <summary>
        /// Metodo útil para verificar se a sessão ainda não fui fechada no casos que o servidor não executou a rotina de fechar sessão.
        /// </summary>
        /// <returns>True se a sessão de liberação estiver válida; caso a sessão tenha sido fechada ou expirada
        /// retorna false</returns>
        public bool ValidateSessionState(out IEnumerable<DocumentModel> documentList)
        {
            documentList = null;
            // Only a SUCCESS reply forces true, and a reply that clears the session gives false.
            // Without a session ID no server call is made and the closed flag alone decides. A
            // reply that arrives while printing leaves this starting value as it is.
            bool result = !SessionStateIsClosed;
            // Copies the static once, so the check and the server call use the same ID even if the
            // property changes meanwhile.
            string JobReleaseSessionID = PPSViewBase.JobReleaseSessionID;
            if (!string.IsNullOrEmpty(JobReleaseSessionID))
            {
                Model.ResponseModel response = FacadeFactory.CreateInstance<IReleaseFacade>().GetReleaseSession(JobReleaseSessionID);
                switch (response.Header.Status.Code)
                {
                    case StatusCodeEnum.OK:

                        documentList = response.Body.JobRelease.Job.Documents;
                        result = true;
                        break;
                    case StatusCodeEnum.INVALID_REQUEST:
                        //Handle the response of the methods ShowTermsOfUse and ShowPrintSettings 
                        //in cases when a Session was invalidated during the flow to release a job
                        ConfirmationViewModel confirmationVM = ViewModelSession.Get<ConfirmationViewModel>();
                        // Once printing has started, the session is not cleared and the screen
                        // does not change. documentList stays null.
                        if (confirmationVM != null && confirmationVM.StartedPrinting)
                        {
                            break;
                        }
                        else
                        {
                            SessionUtil.CleanAll();
                            result = false;
                            Logger.Write("Invalid Request: Message=" + response.Header.Status.Message + ", OptionalMessage=" + response.Header.Status.OptionalMessage);
                            // isCheckStatus lets the station status send the user to login or
                            // terms of use instead of RequestView.
                            PPSViewBase.Navigate<RequestView>(isCheckStatus: true);
                            break;
                        }
                    case StatusCodeEnum.SERVER_ERROR:
                    case StatusCodeEnum.RELEASE_SESSION_EXPIRED:
                    case StatusCodeEnum.OPERATOR_SESSION_EXPIRED:
                        //Handle the methods ShowTermsOfUse and ShowPrintSettings in cases when a Session was closed during the flow to release a job
                        ConfirmationViewModel confirmationViewModel = ViewModelSession.Get<ConfirmationViewModel>();
                        if (confirmationViewModel != null && confirmationViewModel.StartedPrinting)
                        {
                            break;
                        }
                        else
                        {
                            SessionUtil.CleanAll();
                            result = false;
                            Logger.Write("Session Check failed: StatusCode=" + response.Header.Status.Code.ToString()
                                + ", Message=" + response.Header.Status.Message + ", OptionalMessage=" + response.Header.Status.OptionalMessage);
                            PPSViewBase.Navigate<RequestView>(isCheckStatus: true);
                            break;
                        }
                    default:
                        SessionUtil.CleanAll();
                        result = false;
                        // The session monitor calls this from a worker thread; the error screen is
                        // built on the window's thread.
                        PPSViewBase.PPSInvoke(() => PPSViewBase.ShowBlocking(new BlockingOperationView(new PPSException(response.Header.Status.Message))));
                        break;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Mostra mensagem de alerta na tela.
        /// </summary>
        /// <param name="vm">Modelo de visão com propriedades de mensagem de alerta<seealso cref="WarningViewModel"/></param>
        public static WarningView ShowAlertMessage(WarningViewModel vm)
        {
            ViewModelSession.Set(vm);
            PPSInvoke(delegate
            {
                // The range editor is hidden before the warning opens and is not reopened here.
                if (RangeSelectionEditView.Instance != null && RangeSelectionEditView.Instance.IsVisible)
                {
                    RangeSelectionEditView.Instance.Hide();
                }

                _warningViewView = new WarningView(vm);
                _warningViewView.Show();
            });
            
            // This holds the new view only if PPSInvoke ran the delegate. Otherwise it is the
            // earlier view or null.
            return _warningViewView;
        }

        /// <summary>
        /// Esconde mensagem de alerta caso seja exibida na tela
        /// </summary>
        public static void HideAlertMessage()
        {
            PPSInvoke(delegate
            {
                if (_warningViewView != null)
                {
                    _warningViewView.Hide();
                }
                // Cleared even when nothing was shown, so repeated hides do no harm.
                _warningViewView = null;
                ViewModelSession.Clear<WarningViewModel>();
            });
        }

        /// <summary>
        /// Mostra tela de bloqueio.
        /// </summary>
        /// <param name="blockingOperationView">View que será mostrada</param>
        public static void ShowBlocking(BlockingOperationView blockingOperationView)
        {
            PPSInvoke(delegate
            {
                if (RangeSelectionEditView.Instance != null && RangeSelectionEditView.Instance.IsVisible)
                {
                    RangeSelectionEditView.Instance.Hide();
                }
            });
            // Runs after the dispatcher call returns, so the range editor is already hidden. This
            // call itself is not marshalled.
            blockingOperationView.Navigate(null);
        }

        /// <summary>
        /// Muda mensagem de mostragem de mensagem de loading
        /// </summary>
        /// <param name="vm">mensagem de loading<seealso cref="LoadingViewModel"/></param>
        public static LoadingView ChangeLoadingMessage(LoadingViewModel vm)
        {
            ViewModelSession.Set(vm);
            PPSInvoke(delegate
            {
                // Each call opens a new LoadingView. Any earlier one is not hidden here.
                _loadingViewView = new LoadingView(vm);
                _loadingViewView.Show();
            });
            return _loadingViewView;
        }

        
        public static void ChangeLoadingMessage(string message)
        {
            PPSInvoke(delegate()
            {
                // dynamic is used because MainWindow and RequestView both expose these members and
                // share no declared type for them. When the current view is a RequestView, it
                // takes precedence over the window.
                dynamic actualView = MainView as MainWindow;
                if (ActualView is RequestView)
                {
                    actualView =  ActualView as RequestView;
                }

                if (actualView != null && actualView.loadingMessageControl != null)
                {
                    actualView.loadingMessageControl.Message = message;
                }
            });
        }

        /// <summary>
        /// Inicia processo de loading na tela atual.
        /// </summary>
        /// <param name="method">Método que será executado no backgroundwork thread.</param>
        public static void StartLoadingProcess(Action method, bool cancelButtonVisibility = true)
        {
            PPSInvoke(delegate()
            {
                dynamic actualView = MainView as MainWindow;
                if (ActualView is RequestView)
                {
                    actualView = ActualView as RequestView;
                }

                if (actualView != null && actualView.loadingMessageControl != null)
                {   
                    actualView.loadingMessageControl.StartLoadOperation(method, cancelButtonVisibility);
                    // The view is passed as the containing object so the storyboard resolves its
                    // targets in that view's scope.
                    actualView.showLoadMessageSB.Begin(actualView);
                }
            });
        }

        /// <summary>
        /// Esconde o control de loading na tela atual.
        /// </summary>
        public static void HideLoadingControl()
        {
            PPSInvoke(delegate()
            {
                dynamic actualView = MainView as MainWindow;
                if (ActualView is RequestView)
                {
                    actualView = ActualView as RequestView;
                }

                if (actualView != null && actualView.hideLoadMessageSB != null)
                {
                    actualView.hideLoadMessageSB.Begin(actualView);
                }
            });
        }

        /// <summary>
        /// The action runs only when MainView is a MainWindow. Otherwise it is dropped silently.
        /// Invoke waits for the dispatcher, so callers can use its results right after.
        /// </summary>
        public static void PPSInvoke(Action ac)
        {
            if (MainView is MainWindow)
            {
                MainView.Dispatcher.Invoke(ac);   
            }
        }

        public static void StartSessionClockAnimation()
        {
            PPSInvoke(delegate()
            {
                dynamic mainWindow = MainView as MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.SessionControl.Start();
                }
            });
        }
        
        public static void AnimationSession()
        {
            PPSInvoke(delegate()
            {
                dynamic mainWindow = MainView as MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.SessionControl.Animation();
                }
            });
        }

        public static void StopSessionClockAnimation()
        {
            PPSInvoke(delegate()
            {
                dynamic mainWindow = MainView as MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.SessionControl.Stop();
                }
            });
        }
     
        /// <summary>
        /// With isCheckStatus, the station status overrides T: not-ready or new stations go to
        /// StationLoginView, expired terms go to TermsOfUseView. T needs a public parameterless
        /// constructor for Activator.
        /// </summary>
        public static void Navigate<T>(Storyboard preLoadAnim = null, bool isCheckStatus = false)
            where T : PPSViewBase
        {
            // Without a main window, navigation does nothing.
            if (MainView != null)
            {
                // Views are created and attached on the UI thread. The caller blocks until this is
                // done.
                MainView.Dispatcher.Invoke((Action)delegate
                {
                    // The range editor belongs to the page being left, so it is hidden first, as
                    // the alert and blocking screens do.
                    if (RangeSelectionEditView.Instance != null && RangeSelectionEditView.Instance.IsVisible)
                    {
                        RangeSelectionEditView.Instance.Hide();
                    }

                    if (isCheckStatus)
                    {
                        switch (FacadeFactory.CreateInstance<IStationFacade>().CheckStationStatus().Header.Status.Code)
                        {
                            case StatusCodeEnum.OPERATOR_SESSION_EXPIRED:
                            case StatusCodeEnum.STATION_REQUIRES_ACTIVATION:
                                ActualView = new StationLoginView();
                                break;
                            case StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION:
                                ActualView = new TermsOfUseView();
                                break;
                            default:
                                ActualView = Activator.CreateInstance<T>();
                                break;
                        }
                    }
                    else
                    {
                        ActualView = Activator.CreateInstance<T>();    
                    }

                    ActualView.Navigate(preLoadAnim);
                });
            }
        }

        private void Navigate(Storyboard preLoadAnim)
        {
            // Expects the window content to be a Grid whose first child is a Panel. Any other
            // layout fails here.
            Panel mainGrid = ((MainView.Content as Grid).Children[0] as Panel);
            // An unnamed view goes into the panel called ContentGrid. A named view replaces the
            // panel that has its own name.
            Panel updateControl = GetControl<Panel>(mainGrid, this.Name.Length == 0 ? DefaultUpdateControlName : this.Name);
            // If no panel matches, nothing is shown, but ActualView has already been set by the
            // caller.
            if (updateControl != null)
            {
                // The pre-load animation starts before the old view is removed.
                if (preLoadAnim != null)
                {
                    preLoadAnim.Begin();    
                }
                // Clearing first keeps one view per panel. The previous view is detached.
                updateControl.Children.Clear();
                updateControl.Children.Add(this);
            }
        }

        /// <summary>
        /// Retorna o primeiro control do tipo informado caso seja encontrado na árvore visual com o parent
        /// informado.
        /// Caso o parameto childName seja vazio ou nulo o metodo vai retornar o primeiro control do tipo
        /// informado.
        /// </summary>
        /// <param name="parent">control que será a raiz na hora de procurar na visual tree</param>
        /// <param name="childName">O nome do control que esta procurando</param>
        /// <typeparam name="T">DependecyObject</typeparam>
        /// <returns>Control procurado ou null</returns>
        private T GetControl<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A child that is not a T is searched depth-first for a match.
                if (child as T == null)
                {
                    foundChild = GetControl<T>(child, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                    continue;
                }
                // A T whose name does not match is skipped with its whole subtree, so the target
                // must not be nested inside another T.
                if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                    continue;
                }
                // With an empty or null name, the first T in depth-first order wins.
                foundChild = (T)child;
                break;
            }
            return foundChild;
        }
    }
}
