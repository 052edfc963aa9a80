using System.IO;

namespace DocumentHandler.DocumentHandler.Printing
{
    /// <summary>
    /// Image files kept for printing.
    /// </summary>
    public static class ImageToFile
    {
        /// <summary>
        /// Writes the image from its current position to folder\fileName and returns the path.
        /// </summary>
        public static string Save(Stream image, string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            using (FileStream file = File.Create(path))
            {
                image.CopyTo(file);
            }
            return path;
        }

        /// <summary>
        /// Deletes the files directly inside the folder; subfolders are left.
        /// </summary>
        public static void DeleteAllFiles(string folder)
        {
            foreach (FileInfo file in new DirectoryInfo(folder).GetFiles())
            {
                file.Delete();
            }
        }
    }
}
