using System.IO;
using System.Windows.Media;

namespace DocumentHandler.DocumentHandler
{
    /// <summary>
    /// PDF work on a document's stream; pages are numbered from 1.
    /// </summary>
    public interface IDocumentHandler
    {
        /// <summary>
        /// Cuts the document down to pages start..end. A FileStream, open or closed, names the file
        /// that is cut; any other stream is rewritten in place.
        /// </summary>
        void RangePages(Stream pdf, int start, int end);

        ImageSource GeneratePageImage(Stream pdf, int page, int dpi = 96);

        int CountPages(Stream pdf);
    }
}
