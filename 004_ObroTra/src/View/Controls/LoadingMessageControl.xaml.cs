using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ObroTra.ViewModel;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// Interaction logic for LoadingMessageControl.xaml. The view holding it shows and hides it
    /// with its showLoadMessageSB and hideLoadMessageSB storyboards.
    /// </summary>
    public partial class LoadingMessageControl : UserControl
    {
        public LoadingMessageControl()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        /// <summary>
        /// Runs the method on a background worker thread while the message shows. The method
        /// hides the message itself when it is done (PPSViewBase.HideLoadingControl).
        /// </summary>
        public void StartLoadOperation(Action method, bool cancelButtonVisibility)
        {
            btnCancel.Visibility = cancelButtonVisibility ? Visibility.Visible : Visibility.Collapsed;

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => method();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    PPSViewBase.HideLoadingControl();
                    PPSViewBase.ShowAlertMessage(new WarningViewModel { LoggerException = e.Error });
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancel only takes the message away; the running method is not stopped.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PPSViewBase.HideLoadingControl();
        }
    }
}
