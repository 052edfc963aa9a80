/*
 * Shows one document as a selectable card with a thumbnail, copy count, color and duplex choices,
 * and a cost. The constructor shows a cost per page taken from the shared static
 * PrintSettingsModel. CardControl_Loaded then binds to the BaseCardControlViewModel in
 * DataContext: it subscribes to the thumbnail-ready and selection events, sizes the thumbnail and
 * applies the selection look. The checkbox and radio handlers do nothing until isLoaded is set at
 * the end of Loaded. After that they write choices into the view model, and for duplex also into
 * PrintSettingsModel. Color and copy choices lead to CalulatePrintCost, which stores pages × price
 * × copies in DocCost.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ObroTra.ViewModel.Controls;
using ObroTra.Util;
using DocumentHandler.DocumentHandler.Printing;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// CardControl
    /// </summary>
    public partial class CardControl
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is document selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool notSelected;

        /// <summary>
        /// Pointer position relative to this card, stored by CardControl_MouseDown on each press.
        /// </summary>
        private Point _mousePosition;
        /// <summary>
        /// Set to true when the pointer leaves BorderOutline and to false when it enters.
        /// </summary>
        private bool _onMouseLeave;
        /// <summary>
        /// Flipped by every SelectCopies_Click.
        /// </summary>
        private bool _selectCopies;
        /// <summary>
        /// Stays false until CardControl_Loaded has finished. The checkbox and radio handlers check
        /// it, so Checked events raised earlier, such as during InitializeComponent, change
        /// nothing.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Outline and checkbox brush for a selected card. _cardBorderHover is used under the
        /// pointer, and _cardBorderDisabled for unselected or unsupported cards.
        /// </summary>
        private readonly Brush _cardBorder = (Brush)new BrushConverter().ConvertFrom("#0096D6");
        private readonly Brush _cardBorderHover = (Brush)new BrushConverter().ConvertFrom("#D7410B");
        private readonly Brush _cardBorderDisabled = (Brush)new BrushConverter().ConvertFrom("#ffffff");
        /// <summary>
        /// Foreground for the copies box once a value arrives while the count is not 1.
        /// </summary>
        private readonly Brush _borderBrushOrange = (Brush)new BrushConverter().ConvertFrom("#D7410B");

        /// <summary>
        /// Constructor CardControl
        /// </summary>
        public CardControl()
        {
            InitializeComponent();
            MouseDown += CardControl_MouseDown;
            MouseUp += CardControl_MouseUp;
            Loaded += CardControl_Loaded;
            // This is a starting price only, read before DataContext is set. CalulatePrintCost
            // later replaces the text using the view model's own color setting.
            decimal costPerPage = 0;

            // The string comparison is case-sensitive, so only exactly "color" selects the color
            // price; any other value gets the black-and-white price.
            if (PrintSettingsModel.Color.Equals("color"))
            {
                costPerPage = PrintSettingsModel.CostPerPageColor;
            }
            else
            {
                costPerPage = PrintSettingsModel.CostPerPageBw;
            }

            tbCostPerPage.Text = costPerPage.ToString();
            
        }



        /// <summary>
        /// Handles the completed loading of the thumbnail.
        /// </summary>
        private void DoLoadCompleted()
        {
            // BeginInvoke queues the work on this control's dispatcher, so the image and the
            // Loading indicator are changed on the UI thread whatever thread raises the event.
            Dispatcher.BeginInvoke(new Action(
                                       () =>
                                       {
                                           var img = (BitmapSource)((BaseCardControlViewModel)DataContext).ActualThumb;

                                           // Sizing waits until the real thumbnail exists, because
                                           // AdjustImage decides from its pixel size.
                                           AdjustImage(img);

                                           imgThumb.Style = null; // Get rid off loading image

                                           Loading.Visibility = Visibility.Collapsed;
                                       })
                );
        }

        /// <summary>
        /// Adjusts the thumbnail to the card.
        /// </summary>
        /// <param name="img">The img.</param>
        private void AdjustImage(BitmapSource img)
        {
            // A 4:3 image fills the frame exactly. Otherwise a landscape image fills and crops
            // (UniformToFill). A portrait or square image larger than the border is scaled down
            // with a margin and a thin frame, and a smaller one keeps its natural size. Example:
            // 1200×900 is 4:3 and gets Fill; 600×900 in a 200×150 border gets Uniform.
            if (AspectRatioUtil.IsAspectRatio4x3(img))
            {
                imgThumb.Stretch = Stretch.Fill;
            }
            else
            {
                // The non-4:3 branches compare against the parent border, so if imgThumb's parent
                // is not a Border, Stretch keeps its XAML value.
                if (imgThumb.Parent is Border border)
                {
                    if (img.PixelWidth > img.PixelHeight)
                    {
                        imgThumb.Stretch = Stretch.UniformToFill;
                    }
                    else if (img.PixelWidth > border.ActualWidth || img.PixelHeight > border.ActualHeight)
                    {
                        imgThumb.Stretch = Stretch.Uniform;
                        imgThumbBorder.Margin = new Thickness(8, 8, 8, 8);
                        imgThumbBorder.BorderThickness = new Thickness(1);
                        imgThumbBorder.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#cccccc");
                    }
                    else
                    {
                        imgThumb.Stretch = Stretch.None;
                        imgThumbBorder.Margin = new Thickness(8, 8, 8, 8);
                        imgThumbBorder.BorderThickness = new Thickness(1);
                        imgThumbBorder.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#cccccc");
                    }
                }
            }
        }

        /// <summary>
        /// Cards the control loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void CardControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This cast requires DataContext to be a BaseCardControlViewModel by the time Loaded
            // fires.
            BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
            vm.DoLoadCompleted -= DoLoadCompleted;
            vm.DoLoadCompleted += DoLoadCompleted;

            var img = (BitmapSource)vm.ActualThumb;
            // This is a reference comparison with the view model's placeholder image: any other
            // object counts as a real thumbnail.
            if (img != vm.IconLoading)
            {
                imgThumb.Style = null; // Get rid off loading image
            }

            // If Thumb.biff is being generated in the background
            // show Loading... indicator, which will get hidden
            // when Thumb is finished loading. If the Thumb image is
            // right away available then no need to show the indicator.
            if (vm.CurrentThumbFile == null)
            {
                Loading.Visibility = Visibility.Visible;
            }
            else
            {
                // The thumbnail is sized here only when a thumb file exists; otherwise
                // DoLoadCompleted sizes it later.
                AdjustImage(img);
            }

            // Removing the handlers before adding them keeps a repeated Loaded, such as the card
            // re-entering the visual tree, from subscribing DoLoadCompleted or CardControlEffect
            // twice.
            vm.SelectChanged -= CardControlEffect;
            vm.SelectChanged += CardControlEffect;
            // Applies the current Selected state at once, so the look matches from the start
            // without waiting for a SelectChanged event.
            CardControlEffect(vm.Selected);

            // Unsupported files get the unselected outline and no checkbox. The hover handlers
            // also skip them, so this look stays.
            if (!vm.IsSupportedFile)
            {
                BorderOutline.BorderBrush = _cardBorderDisabled;
                BorderCheckbox.Visibility = Visibility.Collapsed;
            }

            if (vm.ColorVisibility == Visibility.Collapsed) // Document come from bypass. Only bw
            {
                // isLoaded is still false here, so rbBw_Checked returns early. This block
                // therefore writes PrintSettingsColor and recalculates the cost itself.
                rbColor.IsChecked = false;
                rbBw.IsChecked = true;
                vm.PrintSettingsColor = "Bw";
                CalulatePrintCost();
            }

            // From here on, the checkbox and radio handlers act on the view model.
            this.isLoaded = true;
        }

        /// <summary>
        /// Swaps the parent Border's style between two resources and dims the card to 0.4 when it
        /// is unselected. The parent must be a Border, or the cast throws. The copy buttons Minus
        /// and Plus are enabled only while the card is selected.
        /// </summary>
        private void CardControlEffect(bool isSelected)
        {

            if (isSelected)
            {
                ((System.Windows.Controls.Border)this.Parent).Style = (System.Windows.Style)FindResource("cardControlBorderShadow");
                GridMain.Opacity = 1.0;
                SetCardSelected();
            }
            else
            {
                ((System.Windows.Controls.Border)this.Parent).Style = ((System.Windows.Style)FindResource("cardControlBorder"));
                GridMain.Opacity = 0.4;
                // Under the pointer the checkbox stays in reach; leaving the card restores this look.
                if (!BorderOutline.IsMouseOver)
                    SetCardUnselected();
            }
            Minus.IsEnabled = isSelected;
            Plus.IsEnabled = isSelected;
        }

        #region MouseMoveUp

        /// <summary>
        /// Called when the <see cref="E:MouseDown" /> event is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing
        /// the event data.</param>
        private void CardControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the position is stored; the press does not change selection.
            _mousePosition = e.GetPosition(this);
        }

        /// <summary>
        /// Cards the control mouse up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void CardControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void SelectCopies_Click(object sender, RoutedEventArgs e)
        {
            _selectCopies = !_selectCopies;
        }

        #endregion



        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {

        }

        private void NumberCopy_TextChanged(object sender, TextChangedEventArgs e)
        {
            BaseCardControlViewModel vm = DataContext as BaseCardControlViewModel;
            // The raw text is stored in the shared static model before it is parsed, even when it
            // is not a number.
            PrintSettingsModel.Copies = NumberCopy.Text;
            // The typed text always goes to PrintSettingsModel.Copies. The view model takes it
            // when it is a whole number, so the box and the printed copies agree; an empty box or
            // any other text leaves the count as it is. Text that arrives while the count is not 1
            // turns orange.
            bool isNumber = int.TryParse(NumberCopy.Text, NumberStyles.None, CultureInfo.InvariantCulture, out int copies);
            // Worked example: with the count at 1, typing "3" sets it to 3 and the text keeps its
            // colour. Typing "5" next, while the count is 3, turns the text orange and sets 5.
            // NumberStyles.None rejects signs and spaces, so "-2" or " 2" leave the count as it
            // is.
            if (vm != null && vm.NumberCopy == 1)
            {
                if (isNumber)
                    vm.NumberCopy = copies;
            }
            else
            {
                NumberCopy.Foreground = _borderBrushOrange;
                if (vm != null && isNumber)
                    vm.NumberCopy = copies;
            }

        }

        private void BorderOutline_OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BaseCardControlViewModel vm = DataContext as BaseCardControlViewModel;
            // The hover look applies only to supported documents with a view model, matching the
            // unsupported look set in Loaded.
            if (sender is System.Windows.Controls.Border && vm != null && vm.IsSupportedFile)
            {
                SetCardMouseHover();
            }

            _onMouseLeave = false;
        }
        private void BorderOutline_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BaseCardControlViewModel vm = DataContext as BaseCardControlViewModel;
            if (sender is System.Windows.Controls.Border && vm != null && vm.IsSupportedFile)
            {
                // Leaving the card restores whichever look matches vm.Selected. This is the
                // counterpart of CardControlEffect skipping SetCardUnselected while the pointer is
                // over the outline.
                if (vm.Selected)
                {
                    SetCardSelected();
                }
                else
                {
                    SetCardUnselected();
                }
            }

            _onMouseLeave = true;
        }

        /// <summary>
        /// In each of the three looks the checkbox background matches the outline brush; only the
        /// unselected look hides the checkbox.
        /// </summary>
        private void SetCardSelected()
        {
            BorderOutline.BorderBrush = _cardBorder;
            BorderCheckbox.Visibility = Visibility.Visible;
            BorderCheckbox.Background = _cardBorder;
        }
        private void SetCardUnselected()
        {
            BorderOutline.BorderBrush = _cardBorderDisabled;

            BorderCheckbox.Visibility = Visibility.Collapsed;
        }
        private void SetCardMouseHover()
        {
            BorderOutline.BorderBrush = _cardBorderHover;
            BorderCheckbox.Visibility = Visibility.Visible;
            BorderCheckbox.Background = _cardBorderHover;
        }

        private void cbSelectDocument_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                // IsChecked is a nullable bool; Equals(true) treats the indeterminate null state
                // as not checked.
                if (cbSelectDocument.IsChecked.Equals(true))
                {
                    BorderOutline.Opacity = 1;
                    imgSelectDocument.Visibility = Visibility.Visible;
                    BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                    // notSelected is kept as the inverse of Selected on every checkbox change.
                    vm.notSelected = false;
                    vm.Selected = true;
                }
            }
        }
        private void cbSelectDocument_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                // An unchecked card fades its outline to 0.3 and hides the selection image.
                BorderOutline.Opacity = 0.3;
                imgSelectDocument.Visibility = Visibility.Collapsed;
                BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                vm.notSelected = true;
                vm.Selected = false;
            }
        }

        private void rbColor_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                // The color and black-and-white radios both write PrintSettingsColor as "color" or
                // "Bw" and then recalculate. Whichever fires, the stored value matches the checked
                // button.
                if (rbColor.IsChecked.Equals(true))
                {
                    vm.PrintSettingsColor = "color";
                }
                else
                {
                    vm.PrintSettingsColor = "Bw";
                }
                CalulatePrintCost();
            }
        }

        private void rbBw_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                if (rbBw.IsChecked.Equals(true))
                {
                    vm.PrintSettingsColor = "Bw";
                }
                else
                {
                    vm.PrintSettingsColor = "color";
                }
                CalulatePrintCost();
            }
        }

        private void rbSimplex_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                // Unlike the color choice, duplex is written to the shared static
                // PrintSettingsModel first and then copied to this view model. The shared value
                // therefore holds the last choice made on any card.
                if (rbSimplex.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Simplex = "simplex";
                }
                else
                {
                    PrintSettingsModel.Simplex = "duplex";
                }
                vm.PrintSettingsSimplex = PrintSettingsModel.Simplex;
            }
        }

        private void rbDuplex_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;
                if (rbDuplex.IsChecked.Equals(true))
                {
                    PrintSettingsModel.Simplex = "duplex";
                }
                else
                {
                    PrintSettingsModel.Simplex = "simplex";
                }
                vm.PrintSettingsSimplex = PrintSettingsModel.Simplex;
            }
        }

        /// <summary>
        /// The price is chosen from the view model's PrintSettingsColor rather than the shared
        /// model, so each card prices its own color choice. Only the exact string "color" selects
        /// the color price.
        /// </summary>
        void CalulatePrintCost()
        {
            decimal costPerPage = 0;
            decimal totalCost = 0;
            BaseCardControlViewModel vm = (BaseCardControlViewModel)DataContext;

            if (vm.PrintSettingsColor.Equals("color"))
            {
                costPerPage = PrintSettingsModel.CostPerPageColor;
            }
            else
            {
                costPerPage = PrintSettingsModel.CostPerPageBw;
            }

            tbCostPerPage.Text = costPerPage.ToString();

            // Worked example: 12 pages at 0.10 per page with 3 copies gives 12 × 0.10 × 3 = 3.60.
            // Zero pages or zero copies gives 0.
            totalCost = vm.NumberOfPages * costPerPage * vm.NumberCopy;

            vm.DocCost = totalCost;

        }
    }
}
