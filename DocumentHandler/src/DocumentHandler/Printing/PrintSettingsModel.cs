using Infrastructure;
using PrintSpooling.Printing;

namespace DocumentHandler.DocumentHandler.Printing
{
    /// <summary>
    /// Print choices shared by all cards, as the screens set them, and the station's prices from the
    /// settings.
    /// </summary>
    public static class PrintSettingsModel
    {
        /// <summary>
        /// "color" prints in colour; any other value in black and white.
        /// </summary>
        public static string Color { get; set; } = "color";

        /// <summary>
        /// "duplex" prints on both sides; any other value on one side.
        /// </summary>
        public static string Simplex { get; set; } = "simplex";

        public static string Copies { get; set; } = "1";

        public static string GrandTotalPages { get; set; }

        public static bool MoreThan6start { get; set; }

        public static bool MoreThan6end { get; set; }

        /// <summary>
        /// Folder of the image files prepared for printing.
        /// </summary>
        public static string ImageFilePath
        {
            get { return PrintTemporaryRepository.RepositoryDirectory.FullName; }
        }

        public static decimal CostPerPageBw
        {
            get { return InfraFactory.CreateInstance<ISettingInfra>().Load().CostBw; }
        }

        public static decimal CostPerPageColor
        {
            get { return InfraFactory.CreateInstance<ISettingInfra>().Load().CostColor; }
        }

        public static decimal? CostPerTransaction
        {
            get { return InfraFactory.CreateInstance<ISettingInfra>().Load().CostTransaction; }
        }
    }
}
