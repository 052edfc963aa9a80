namespace SettingsWinUI
{
    using SettingsWinUI.View;
    using System.Windows;

    /// <summary>
    /// The main window hosts the settings view.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Window { Title = "Settings", Content = new SettingsView(), SizeToContent = SizeToContent.WidthAndHeight }.Show();
        }
    }
}
