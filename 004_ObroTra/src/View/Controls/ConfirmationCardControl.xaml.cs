/*
 * Shows a document on the confirmation screen with its thumbnail, page and total labels, and a
 * live printing status. OnLoaded subscribes to the view model's thumbnail-ready and
 * printing-status events, shows a loading indicator while the placeholder image is in place, and
 * sizes the image. Each status change first queues a reset of all status labels and the card
 * border. It then queues the look for that status, so the later action overrides the reset. All UI
 * changes go through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ObroTra.Util;
using Commons.Enums;
using ObroTra.ViewModel.Controls;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// ConfirmationCardControl
    /// </summary>
    public partial class ConfirmationCardControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmationCardControl" /> class.
        /// </summary>
        public ConfirmationCardControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void DoLoadCompleted()
        {
            // The UI update is queued on the dispatcher so it runs on the UI thread whatever
            // thread raises DoLoadCompleted.
            Dispatcher.BeginInvoke(new Action(
                                       () =>
                                       {
                                           var vm = Model;
                                           // This reads Thumb as a BitmapFrame, while OnLoaded
                                           // reads ActualThumb; a Thumb of any other type becomes
                                           // null here.
                                           var img = vm.Thumb as BitmapFrame;

                                           AdjustImage(img);

                                           imgConfirmationCard.Style = null; // Get rid off loading icomn
                                           Loading.Visibility = Visibility.Collapsed;
                                       }));
        }

        /// <summary>
        /// Every access casts DataContext, so it must be a BaseCardControlViewModel whenever this
        /// property is read.
        /// </summary>
        private BaseCardControlViewModel Model => (BaseCardControlViewModel)DataContext;

        private void vm_DoPrintingStatusChange(PrintingStatusEnum status)
        {
            // Cancelled and Hold return before the reset, so the card keeps whatever status it
            // showed last.
            if (status == PrintingStatusEnum.Cancelled || status == PrintingStatusEnum.Hold)
                return;

            // The reset is queued before the status-specific action. Both are queued at the same
            // dispatcher priority and run in order, so the specific look overrides the reset.
            Dispatcher.BeginInvoke(new Action(
                                       () =>
                                       {
                                           lblWating.Visibility = Visibility.Collapsed;
                                           lblDownloading.Visibility = Visibility.Collapsed;
                                           lblPrinting.Visibility = Visibility.Collapsed;
                                           lblDone.Visibility = Visibility.Collapsed;
                                           lblFailed.Visibility = Visibility.Collapsed;
                                           // The 32 bottom margin applies while no label is shown.
                                           // A status with no case below keeps this reset look.
                                           pnlImage.Margin = new Thickness(8, 8, 8, 32);
                                           bdrCard.Margin = new Thickness(0, 6, 0, 0);
                                           bdrCard.BorderThickness = new Thickness(1);
                                           bdrCard.BorderBrush = (Brush)new BrushConverter().ConvertFromString("#bbb");
                                       }));
            switch (status)
            {
                case PrintingStatusEnum.Waiting:
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               {
                                                   pnlImage.Margin = new Thickness(8, 8, 8, 0);
                                                   lblWating.Visibility = Visibility.Visible;
                                               }));

                    break;
                case PrintingStatusEnum.Downloading:
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               {
                                                   pnlImage.Margin = new Thickness(8, 8, 8, 0);
                                                   lblDownloading.Visibility = Visibility.Visible;
                                               }));

                    break;
                // Printing is the only state that removes the top margin and draws a thick
                // five-pixel coloured border.
                case PrintingStatusEnum.Printing:
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               {
                                                   pnlImage.Margin = new Thickness(8, 8, 8, 0);
                                                   bdrCard.Margin = new Thickness(0, 0, 0, 0);
                                                   bdrCard.BorderThickness = new Thickness(5);
                                                   bdrCard.BorderBrush = (Brush)new BrushConverter().ConvertFromString("#0096D6");
                                                   lblPrinting.Visibility = Visibility.Visible;
                                               }));

                    break;
                case PrintingStatusEnum.Done:
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               {
                                                   pnlImage.Margin = new Thickness(8, 8, 8, 0);
                                                   // Done keeps the one-pixel width from the reset and
                                                   // changes only the border colour.
                                                   bdrCard.BorderBrush = (Brush)new BrushConverter().ConvertFromString("#0096D6");
                                                   lblDone.Visibility = Visibility.Visible;
                                               }));
                    break;
                // Both failure statuses share the same failed label.
                case PrintingStatusEnum.Error:
                case PrintingStatusEnum.PrintingFailed:
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               {
                                                   pnlImage.Margin = new Thickness(8, 8, 8, 0);
                                                   lblFailed.Visibility = Visibility.Visible;
                                               }));

                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var vm = Model;
            // Removing the handlers before adding them keeps a repeated Loaded from subscribing
            // them twice.
            vm.DoLoadCompleted -= DoLoadCompleted;
            vm.DoLoadCompleted += DoLoadCompleted;
            vm.DoPrintingStatusChange -= vm_DoPrintingStatusChange;
            vm.DoPrintingStatusChange += vm_DoPrintingStatusChange;

            // The placeholder is detected by reference equality with IconLoading.
            var img = vm.ActualThumb;
            if (img != vm.IconLoading)
            {
                imgConfirmationCard.Style = null; //Get rid off loading icon
            }
            else
            {
                //Thumbnail being generated in background thread
                Loading.Visibility = Visibility.Visible;
            }

            // AdjustImage also runs while the placeholder is shown; DoLoadCompleted runs it again
            // once the real thumbnail arrives.
            AdjustImage(img as BitmapSource);
            // A page count of zero hides the page and total labels. Hidden keeps their space in
            // the layout, so the card size does not change.
            lblPages.Visibility = lblPages2.Visibility = vm.NumberOfPages == 0 ? Visibility.Hidden : Visibility.Visible;
            lblTotal.Visibility = lblTotal2.Visibility = vm.NumberOfPages == 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void AdjustImage(BitmapSource img)
        {
            // Unlike the selection card, a 4:3 image here also clears bdrImage's style and the
            // image margin so it fills the frame edge to edge.
            if (AspectRatioUtil.IsAspectRatio4x3(img))
            {
                bdrImage.Style = null;
                imgConfirmationCard.Margin = new Thickness(0);
                imgConfirmationCard.Stretch = Stretch.Fill;
            }
            else
            {
                if (img.PixelWidth > img.PixelHeight)
                {
                    imgConfirmationCard.Stretch = Stretch.UniformToFill;
                }
                else if (img.PixelWidth > bdrImage.ActualWidth || img.PixelHeight > bdrImage.ActualHeight)
                {
                    imgConfirmationCard.Margin = new Thickness(8, 8, 8, 8);
                    imgConfirmationCard.Stretch = Stretch.Uniform;
                }
                else
                {
                    imgConfirmationCard.Margin = new Thickness(8, 8, 8, 8);
                    imgConfirmationCard.Stretch = Stretch.None;
                }
            }
        }
    }
}
