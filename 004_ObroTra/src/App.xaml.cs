using System.Windows;
using Infrastructure;

namespace ObroTra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The document printer named in the settings, read once at start.
        /// </summary>
        public static StationPrinter Printer { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Printer = new StationPrinter(InfraFactory.CreateInstance<ISettingInfra>().Load().DocumentPrinter);
            // The first window made becomes Application.MainWindow, which the views look up.
            new MainWindow().Show();
        }
    }
}
