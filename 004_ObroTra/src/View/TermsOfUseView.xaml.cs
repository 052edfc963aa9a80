/*
 * A terms-of-use page. Before its own components are built, it sets the main window title and
 * shows the header. It wires a view model to a station facade and stores that model in
 * ViewModelSession. On Loaded it shows a downloading message and starts the model's LoadTOU
 * through the base loading process. The model signals new text, which is rendered into the browser
 * control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObroTra.Util;
using ObroTra.ViewModel;
using GaldeNix.Facade;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for TermsOfUseView.xaml
    /// </summary>
    public partial class TermsOfUseView : PPSViewBase
    {
        public TermsOfUseView()
        {
            var mainV = Application.Current.MainWindow as MainWindow;
            if (mainV != null)
            {
                mainV.lblTitle.Content = ResourceUtil.FindResource("TermsOfUseView_terms_of_use");
                mainV.Header.Visibility = Visibility.Visible;
            }
            InitializeComponent();
            var viewModel = new TermsOfUseViewModel { StationBO = FacadeFactory.CreateInstance<IStationFacade>() };
            // The handler marshals onto this view's dispatcher, so the browser control is touched
            // on the UI thread even if LoadTOU raises the event from elsewhere.
            viewModel.UpdateTOUText += () => Dispatcher.Invoke((Action)(() =>
            {
                wbTermsOfUse.NavigateToString(viewModel.TermsOfUseText);
            }));
            ViewModelSession.Set(viewModel);
            DataContext = viewModel;

            Loaded += TermsOfUseView_Loaded;
        }

        private void TermsOfUseView_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeLoadingMessage(ResourceUtil.FindResource("TermsOfUseView_downloading"));
            // Fetches the model back from ViewModelSession, where the constructor stored it.
            StartLoadingProcess(ViewModelSession.Get<TermsOfUseViewModel>().LoadTOU, false);
        }
    }
}
