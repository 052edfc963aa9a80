/*
 * Shows print progress for the session ConfirmationViewModel and starts printing from the
 * constructor. It builds one ConfirmationCardControl per document and subscribes to two view model
 * events: DoUpdateScreen switches between the confirmation and printing states of the buttons and
 * title, and DoCentralizeCard scrolls the cards so the ones in progress stay in view. Both
 * handlers are queued through Dispatcher.BeginInvoke, so the view model can raise them from any
 * thread.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Commons.Enums;
using ObroTra.Util;
using ObroTra.View.Controls;
using ObroTra.ViewModel;
using ObroTra.ViewModel.Controls;


namespace ObroTra.View
{
    public partial class ConfirmationView : PPSViewBase
    {
        public ConfirmationView()
        {
            InitializeComponent();

            var mainWindow = Application.Current.MainWindow as ObroTra.MainWindow;
            if (mainWindow != null)
            {
                mainWindow.Header.Visibility = Visibility.Visible;
                mainWindow.lblTitle.Content = ResourceUtil.FindResource("ConfirmationView_title_confirmation");
            }

            var vm = ViewModelSession.Get<ConfirmationViewModel>();
            // Cancel and pause start disabled before printing begins.
            vm.EnableCancel = false;
            vm.EnablePause = false;
            vm.DoCentralizeCard += DoCentralizeCard;
            vm.DoUpdateScreen += () =>
            {
                Dispatcher.BeginInvoke(new System.Action((() =>
                {
                    // Each event flips the state: if Back is enabled, the view switches to
                    // printing with Cancel shown; otherwise it returns to confirmation with Back
                    // shown.
                    if (btnBack.IsEnabled)
                    {
                        btnCancel.IsEnabled = true;
                        btnBack.IsEnabled = false;
                        btnCancel.Visibility = Visibility.Visible;
                        btnBack.Visibility = Visibility.Collapsed;
                        if (mainWindow != null) //printing
                        {
                            mainWindow.Header.Visibility = Visibility.Visible;
                            mainWindow.lblTitle.Content = ResourceUtil.FindResource("ConfirmationView_title_printing");
                        }
                    }
                    else
                    {
                        btnCancel.IsEnabled = false;
                        btnBack.IsEnabled = true;
                        btnCancel.Visibility = Visibility.Collapsed;
                        btnBack.Visibility = Visibility.Visible;
                        if (mainWindow != null)
                        {
                            mainWindow.Header.Visibility = Visibility.Visible;
                            mainWindow.lblTitle.Content = ResourceUtil.FindResource("ConfirmationView_title_confirmation");
                        }
                    }
                })), new object[] { });
            };
            DataContext = vm;
            // Both total-page labels are hidden when there are no pages to print.
            lblTotalPages.Visibility = lblTotalPages2.Visibility = (vm.TotalPagesToPrint == 0) ? Visibility.Collapsed : Visibility.Visible;
            FillCardList(vm);
            // StartPrint runs last, after DataContext and the cards exist, so the events it raises
            // find a complete view.
            vm.StartPrint();
        }

        private void DoCentralizeCard()
        {
            Dispatcher.BeginInvoke(new System.Action((() =>
            {
                // Measures the first card, so at least one card must exist. For example, a width
                // of 200 gives 232; a 1160-wide scroll area gives 1160 / 232 / 2 = 2.5, truncated
                // to 2; six cards in progress then scroll by 232 × 4 = 928.
                var cardWith = ((Border)pnlContent.Children[0]).ActualWidth + 32;
                var maxCards = (int)(CardsScroll.ActualWidth / cardWith / 2);
                var cardOnProgress = ((ConfirmationViewModel)DataContext).ListOfFilesToPrint.Count(
                                                                        o => o.PrintingStatus == PrintingStatusEnum.PRINTING ||
                                                                           o.PrintingStatus == PrintingStatusEnum.WAITING);
                if (cardOnProgress > maxCards)
                {
                    CardsScroll.ScrollToHorizontal(cardWith * (cardOnProgress - maxCards));
                }
            })), new object[] { });
        }

        private void FillCardList(ConfirmationViewModel vm)
        {
            pnlContent.Children.Clear();
            foreach (var doc in vm.ListOfFilesToPrint)
            {
                // Each card gets 16 right and 32 bottom margin.
                pnlContent.Children.Add(new Border()
                {
                    Margin = new Thickness(0, 0, 16, 32),
                    Child = new ConfirmationCardControl()
                    {
                        DataContext = doc,
                    }
                });
            }
        }
    }
}
