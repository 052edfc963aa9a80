namespace SettingsWinUI.View
{
    using System.Windows;

    /// <summary>
    /// Tells that the settings were saved.
    /// </summary>
    public partial class WarningView : Window
    {
        public WarningView()
        {
            InitializeComponent();
        }

        private void ClickOk(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
