using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Lists the files of the finished print job with the print status each one reached.
    /// </summary>
    public partial class ReportView : PPSViewBase
    {
        public ReportView()
        {
            InitializeComponent();
            // The printed screen's view model holds the files and the Close command.
            DataContext = ViewModelSession.Get<PrintedViewModel>();
        }
    }
}
