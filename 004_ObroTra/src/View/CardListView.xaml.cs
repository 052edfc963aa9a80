/*
 * Lets the user choose documents and print settings and shows page counts and costs before
 * printing. The constructor builds one bordered CardControl per document of the session
 * CardListViewModel, puts supported documents in pnlContent and the rest in pnlContentDisabled,
 * and subscribes to each document's selection, copy-count, color and supported events. Those
 * events, the copy-count box and the color radio buttons rerun CalculateStartCosts and
 * CalulatePrintCost. Both methods write the same four text blocks, so whichever runs last decides
 * what is shown. The Loaded handler plays the entrance animation, sets loaded so the radio
 * handlers start acting, and adapts the controls to the configured per-page prices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Commons.Utils;
using ObroTra.Util;
using ObroTra.View.Controls;
using ObroTra.ViewModel;
using ObroTra.ViewModel.Controls;

using DocumentHandler.DocumentHandler.Printing;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for CardListView.xaml
    /// </summary>
    public partial class CardListView : PPSViewBase
    {
        /// <summary>
        /// Set once in the constructor; it is null when the application's main window is not a
        /// MainWindow.
        /// </summary>
        private MainWindow mainWindow;
        private readonly Brush _borderBrushOrange = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D7410B"));
        /// <summary>
        /// Becomes true inside the Loaded handler; until then the radio-button handlers do nothing,
        /// so Checked events raised while the XAML initializes leave PrintSettingsModel unchanged.
        /// </summary>
        private bool loaded;

        /// <summary> Constructor
        /// </summary>
        public CardListView()
        {
            // Must run before FillCardList, which adds to pnlContent and pnlContentDisabled and
            // looks up the border style resource.
            InitializeComponent();
            // The session view model is fetched again the same way by the handlers and cost
            // methods, so they all see the same document list.
            var vmList = ViewModelSession.Get<CardListViewModel>();
            DataContext = vmList;
            FillCardList(vmList);

            mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.lblTitle.Content = ResourceUtil.FindResource("MainWindow_title");
                mainWindow.Header.Visibility = Visibility.Visible;
            }
            // Cost display and the entrance animation wait until the view is loaded.
            this.Loaded += CardListView_Loaded;
        }

        /// <summary> Control the supported card style
        /// </summary>
        private void SupportedChanged(bool isSupported, System.Windows.Controls.Border border, BaseCardControlViewModel card)
        {
            if (isSupported)
            {
                // Removing before adding keeps exactly one subscription however often a document
                // becomes supported again.
                card.SelectChanged -= SelectChanged;
                card.SelectChanged += SelectChanged;

                // A UIElement can sit in only one panel at a time, so the border leaves the
                // disabled panel before it joins the active one.
                pnlContentDisabled.Children.Remove(border);
                border.Style = FindResource("cardControlBorderShadow") as Style;
                pnlContent.Children.Add(border);
            }
            else
            {
                // Cards that become unsupported stop updating the selected count and costs through
                // SelectChanged.
                card.SelectChanged -= SelectChanged;

                pnlContent.Children.Remove(border);
                // Disabled cards lose the shadow style that active cards carry.
                border.Style = null;
                pnlContentDisabled.Children.Add(border);
            }
        }

        /// <summary> Fill the list of card control
        /// </summary>
        /// <param name="vm"></param>
        private void FillCardList(CardListViewModel vm)
        {
            // Only the active panel is cleared here.
            pnlContent.Children.Clear();

            foreach (var doc in vm.FilesToPrint)
            {
                // Unsubscribing first means a document wired up by an earlier call gets each
                // handler only once.
                doc.SelectChanged -= SelectChanged;
                doc.SelectChanged += SelectChanged;
                doc.NumberCopyChanged -= ChangeCost;
                doc.NumberCopyChanged += ChangeCost;
                doc.PrintSettingsColorChanged -= ChangeCost;
                doc.PrintSettingsColorChanged += ChangeCost;
                var container = new Border()
                {
                    Child = new CardControl()
                    {
                        DataContext = doc,
                    }
                };

                // Initial placement follows IsSupportedFile; later changes move the border through
                // SupportedChanged.
                if (doc.IsSupportedFile)
                {
                    container.Style = FindResource("cardControlBorderShadow") as Style;
                    pnlContent.Children.Add(container);
                }
                else
                {
                    pnlContentDisabled.Children.Add(container);
                }

                // The lambda captures this iteration's container and doc, so each document's event
                // moves its own border.
                doc.SupportedChanged += (isSupported) => SupportedChanged(isSupported, container, doc);
            }
        }

        /// <summary> Event to change the card total cost
        /// </summary>
        /// <param name="isSelected"></param>
        private void SelectChanged(bool isSelected)
        {
            // FilesSelected counts documents that are both selected and supported; for example,
            // three selected documents with one unsupported give 2.
            var vm = ViewModelSession.Get<CardListViewModel>();
            vm.FilesSelected = vm.FilesToPrint.Count(o => o.Selected && o.IsSupportedFile);
            // CalulatePrintCost runs second, so its totals overwrite the ones CalculateStartCosts
            // has just written.
            CalculateStartCosts();
            CalulatePrintCost();
            // Print is enabled on every selection change, deselection included.
            btnPrint.IsEnabled = true;
        }

        /// <summary>
        /// Handles copy-count and color changes; it reruns only the per-document totals, not the
        /// page-sum pass of CalculateStartCosts.
        /// </summary>
        private void ChangeCost()
        {
            CalulatePrintCost();
            btnPrint.IsEnabled = true;
        }

        /// <summary> Event to show the card list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CardListView_Loaded(object sender, RoutedEventArgs e)
        {
            CalculateStartCosts();
            // All three animations share this one-second duration and run in parallel.
            Duration duration = new Duration(TimeSpan.FromMilliseconds(1000));
            var parallelAnim = new Storyboard();

            // Fades the card list in from fully transparent to opaque.
            var cardListAnim = new DoubleAnimation(0.0, 1.0, duration);
            Storyboard.SetTargetName(cardListAnim, dpnCardListView.Name);
            Storyboard.SetTargetProperty(cardListAnim, new PropertyPath(UIElement.OpacityProperty));
            parallelAnim.Children.Add(cardListAnim);

            // The path "(0).(1)" resolves to RenderTransform.X on the named element, so that
            // element's RenderTransform must be a TranslateTransform; it slides in from one window
            // width to 0.
            var rightPaneAnim = new DoubleAnimation(Application.Current.MainWindow.ActualWidth, 0.0, duration);
            Storyboard.SetTargetName(rightPaneAnim, pnlContentTransform.Name);
            Storyboard.SetTargetProperty(rightPaneAnim, new PropertyPath("(0).(1)", UIElement.RenderTransformProperty, TranslateTransform.XProperty));
            parallelAnim.Children.Add(rightPaneAnim);

            // Slides the bottom pane up from its own height to its resting place.
            var bottomPaneAnim = new DoubleAnimation(pnlBottom.Height, 0.0, duration);
            Storyboard.SetTargetName(bottomPaneAnim, pnlBottomTransform.Name);
            Storyboard.SetTargetProperty(bottomPaneAnim, new PropertyPath("(0).(1)", UIElement.RenderTransformProperty, TranslateTransform.YProperty));
            parallelAnim.Children.Add(bottomPaneAnim);

            // Begin(this) resolves the target names in this view's name scope.
            parallelAnim.Begin(this);

            var main = Application.Current.MainWindow as MainWindow;
            if (main != null)
            {
                // Starts the main window's own storyboard alongside the view's animation.
                main.mainSB.Begin(main);
            }

            // Sets the initial selected count and costs and enables Print; it runs before loaded
            // is set to true.
            SelectChanged(false);

            this.loaded = true;

            decimal costPerPageBw = 0; decimal costPerPageColor = 0;
            decimal? costPerTransaction = 0;
            costPerPageBw = PrintSettingsModel.CostPerPageBw;
            costPerPageColor = PrintSettingsModel.CostPerPageColor;
            costPerTransaction = PrintSettingsModel.CostPerTransaction;

            // When only black-and-white pages cost money, black and white is forced and both
            // buttons are locked. Because loaded is already true, checking rbBw (if it was not
            // already checked) raises rbBw_Checked, which stores the color and recalculates.
            if (costPerPageColor == 0 && costPerPageBw > 0)
            {
                rbBw.IsChecked = true;
                rbColor.IsEnabled = false;
                rbBw.IsEnabled = false;
                CalculateStartCosts();
            }
            // With both per-page prices at zero, Print stays enabled.
            if (costPerPageColor == 0 && costPerPageBw == 0)
            {
                btnPrint.IsEnabled = true;
            }
        }

        /// <summary> Event to Cancel print process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickCancel(object sender, RoutedEventArgs e)
        {
            // Session state is cleared before navigating back to RequestView.
            SessionUtil.CleanAll();
            PPSViewBase.Navigate<RequestView>();
        }

        /// <summary> Change number of copies
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberCopy_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is stored as typed, without parsing, and then both cost passes rerun.
            PrintSettingsModel.Copies = NumberCopy.Text;
            CalculateStartCosts();
            CalulatePrintCost();
        }

        /// <summary> Print Colored pages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbColor_Checked(object sender, RoutedEventArgs e)
        {
            // Ignored until the view has loaded.
            if (this.loaded)
            {
                // IsChecked is a bool?, so Equals(true) is false for both false and null.
                if (rbColor.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Color = "color";
                }
                else
                {
                    PrintSettingsModel.Color = "BW";
                }

                CalculateStartCosts();
                CalulatePrintCost();
            }
        }

        /// <summary> Print without color 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbBw_Checked(object sender, RoutedEventArgs e)
        {
            if (this.loaded)
            {
                if (rbBw.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Color = "Bw";
                }
                else
                {
                    PrintSettingsModel.Color = "color";
                }

                CalculateStartCosts();
                CalulatePrintCost();
            }
        }

        /// <summary> Print on one side of page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbSimplex_Checked(object sender, RoutedEventArgs e)
        {
            if (this.loaded)
            {
                // Only the sides setting is stored; costs are not recalculated, so simplex or
                // duplex does not change the figures shown.
                if (rbSimplex.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Simplex = "simplex";
                }
                else
                {
                    PrintSettingsModel.Simplex = "duplex";
                }
            }
        }

        /// <summary> Print on both sides of page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbDuplex_Checked(object sender, RoutedEventArgs e)
        {
            if (this.loaded)
            {
                if (rbDuplex.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Simplex = "duplex";
                }
                else
                {
                    PrintSettingsModel.Simplex = "simplex";
                }
            }
        }

        /// <summary> Calculate Print cost
        /// </summary>
        /// <returns> Total card value
        /// </returns>
        public Decimal CalulatePrintCost()
        {
            // Totals DocCost for every document that is selected and not unchecked, then adds the
            // transaction fee, with null counting as 0. Pages are copies times pages. For example,
            // 2 copies of 3 pages plus 1 copy of 5 pages gives 11 pages. With DocCost 1.20 and
            // 0.80 and a fee of 0.50, print is 2.00 and the total is 2.50.
            ObservableCollection<BaseCardControlViewModel> documentList = ViewModelSession.Get<CardListViewModel>().FilesToPrint;
            // The four totals start at zero, so an empty or fully deselected list shows 0 pages
            // and just the transaction fee.
            Decimal documentsCost = 0;
            Decimal totalCost = 0;
            Decimal costPerTransaction = PrintSettingsModel.CostPerTransaction ?? 0;
            int grandTotalPages = 0;
            foreach (BaseCardControlViewModel doc in documentList)
            {
                if (doc.notSelected || !doc.Selected) continue;
                documentsCost += doc.DocCost;
                grandTotalPages += doc.NumberCopy * doc.NumberOfPages;
            }

            totalCost = documentsCost + costPerTransaction;

            // These are the same four text blocks that CalculateStartCosts fills.
            tbTotalPages.Text = grandTotalPages.ToString();
            tbPrintCost.Text = documentsCost.ToString();
            tbServiceFee.Text = costPerTransaction.ToString();
            tbTotalCost.Text = totalCost.ToString();
            // The return value is ignored by every caller in this file.
            return totalCost;
        }

        /// <summary>
        /// Adds each selected document's pages once, ignoring copies, and prices them at the color
        /// per-page rate plus the fee. For example, 3 and 5 pages at 0.10 with a fee of 0.50 give 8
        /// pages, 0.80 print cost and 1.30 total.
        /// </summary>
        public void CalculateStartCosts()
        {
            ObservableCollection<BaseCardControlViewModel> documentList = ViewModelSession.Get<CardListViewModel>().FilesToPrint;
            int amountPages = 0;
            int totalPages = 0;
            decimal printCost = 0;
            decimal totalCost = 0;
            decimal costPerPageColor = PrintSettingsModel.CostPerPageColor;
            decimal costPerTransaction = PrintSettingsModel.CostPerTransaction ?? 0;

            foreach (BaseCardControlViewModel doc in documentList)
            {
                if (doc.notSelected || !doc.Selected) continue;
                amountPages = doc.NumberOfPages;
                totalPages += amountPages;
            }

            // Stored on PrintSettingsModel as a string for use outside this view.
            PrintSettingsModel.GrandTotalPages = totalPages.ToString();

            printCost = totalPages * costPerPageColor;
            totalCost = printCost + costPerTransaction;

            tbTotalPages.Text = totalPages.ToString();
            tbPrintCost.Text = printCost.ToString();
            tbServiceFee.Text = costPerTransaction.ToString();
            tbTotalCost.Text = totalCost.ToString();

            // A zero fee hides the print cost and fee rows; nothing in this view shows them again.
            if (costPerTransaction == 0)
            {
                spPrintCost.Visibility = Visibility.Collapsed;
                spServiceFee.Visibility = Visibility.Collapsed;
            }

            // Both flags are reset to false on every recalculation.
            PrintSettingsModel.MoreThan6start = false;
            PrintSettingsModel.MoreThan6end = false;
        }
    }
}
