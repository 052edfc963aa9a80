using System.IO;
using System.Windows.Media;

namespace DocumentHandler.DocumentHandler
{
    public interface IImageHandler
    {
        /// <summary>
        /// Stores the image as a file under PrintSettingsModel.ImageFilePath and returns it loaded
        /// for printing.
        /// </summary>
        ImageSource PrepareImage(Stream image, string fileId);
    }
}
