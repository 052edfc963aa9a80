/*
 * Creates the settings control and gives it a newly constructed view model, so each instance of
 * the control loads its own settings.
 */
namespace SettingsWinUI.View
{
    using SettingsWinUI.ViewModel;
    using System.Windows.Controls;

    /// <summary>
    /// Lógica de interacción para SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
            DataContext = new SettingsViewModel();
        }
    }
}
