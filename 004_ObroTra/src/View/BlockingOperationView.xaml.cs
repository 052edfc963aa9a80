/*
 * Shows a blocking screen after a failure: it logs the exception, hides the main window's header
 * when that window is a MainWindow, and binds a new BlockingOperationViewModel before loading the
 * XAML.
 */
using Commons.Utils;
using System;
using System.Windows;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for BlockingOperationView.xaml
    /// </summary>
    public partial class BlockingOperationView : PPSViewBase
    {
        /// <summary> Constructor
        /// </summary>        
        public BlockingOperationView(Exception ex)
        {
            Logger.Write(ex);
            var main = Application.Current.MainWindow as MainWindow;

            if (main != null)
            {
                main.Header.Visibility = Visibility.Hidden;
            }

            this.DataContext = new ObroTra.ViewModel.BlockingOperationViewModel();
            InitializeComponent();
        }
    }
}
