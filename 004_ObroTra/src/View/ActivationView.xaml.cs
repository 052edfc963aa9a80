/*
 * Shows the activation screen: it creates its own view model, listens for its error event and,
 * when that fires, swaps the activation code text box for an error control that carries the
 * entered text. It also sets the main window's title and header, fades the content in on load and
 * out on unload, switches the button text colour on hover and blocks clipboard commands in the
 * text box.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ObroTra.ViewModel;
using ObroTra.View.Controls;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for ActivationView.xaml
    /// </summary>
    public partial class ActivationView : PPSViewBase
    {

        public ActivationView()
        {
            ActivationViewModel vm = new ActivationViewModel();

            MainWindow wnd = System.Windows.Application.Current.MainWindow
                as MainWindow;

            // The `as` cast yields null when the main window is not a MainWindow, and the header
            // is then left unchanged.
            if (wnd != null)
            {
                wnd.lblTitle.Content = "renleNo Public";
                wnd.Header.Visibility = Visibility.Visible;
            }

            this.DataContext = vm;
            vm.DoErrorHandle += vm_DoErrorHandle;

            InitializeComponent();

            Loaded += ActivationView_Loaded;
            Unloaded += ActivationView_Unloaded;

            // This must run after InitializeComponent, since named elements are not created before
            // it. The error text box gets the same length limit, so text copied into it always
            // fits.
            ErroControl.TextBoxControl.MaxLength = txtActivationCode.MaxLength;
        }

        private void vm_DoErrorHandle()
        {
            // Queues the work on this view's dispatcher, so the UI changes run on the UI thread
            // whichever thread raises the event.
            Dispatcher.BeginInvoke(
                (Action)(() =>
                    {
                        this.txtActivationCode.Visibility = Visibility.Hidden;
                        ErroControl.Visibility = Visibility.Visible;
                        ErroControl.contentMessageTextBox.Focus();
                        ErroControl.Visibility = Visibility.Visible;
                        // Copies the typed code into the error control, so the user does not lose
                        // it when the original box is hidden.
                        ErroControl.TextBoxControl.Text =this.txtActivationCode.Text;
                    }
                    )
                );
        }

        void ActivationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Fades the named content control from opacity 0 to 1 over 200 ms. Begin(this)
            // resolves the target name in this view's name scope.
            DoubleAnimation fadeIn = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(200)));
            Storyboard.SetTargetName(fadeIn, this.ContentControl.Name);
            Storyboard.SetTargetProperty(fadeIn, new PropertyPath(UIElement.OpacityProperty));
            Storyboard storyBoard = new Storyboard() { Children = { fadeIn } };
            storyBoard.Begin(this);
        }

        void ActivationView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the load fade, taking opacity from 1 back to 0 over 200 ms.
            DoubleAnimation fadeOut = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(200)));
            Storyboard.SetTargetName(fadeOut, this.ContentControl.Name);
            Storyboard.SetTargetProperty(fadeOut, new PropertyPath(UIElement.OpacityProperty));
            Storyboard storyBoard = new Storyboard() { Children = { fadeOut } };
            storyBoard.Begin(this);
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ButtonText.Foreground = Brushes.Black;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ButtonText.Foreground = Brushes.White;
        }

        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The preview handler runs before the command executes, and marking copy, cut or paste
            // as handled stops it, so the code has to be typed.
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}
