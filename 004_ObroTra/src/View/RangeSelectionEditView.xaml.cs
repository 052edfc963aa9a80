using System.Windows;
using ObroTra.ViewModel;

namespace ObroTra.View
{
    /// <summary>
    /// Interaction logic for RangeSelectionEditView.xaml: the window that picks one page of the
    /// range screen.
    /// </summary>
    public partial class RangeSelectionEditView : Window
    {
        /// <summary>
        /// The window opened last; the page view models and PPSViewBase hide it through this.
        /// </summary>
        public static RangeSelectionEditView Instance { get; private set; }

        public RangeSelectionEditView(RangeSelectPageViewModel vm)
        {
            // Only one page picker is kept; the one before is done with.
            if (Instance != null)
            {
                Instance.Close();
            }

            DataContext = vm;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Instance = this;
        }
    }
}
