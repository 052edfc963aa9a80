using System.IO;
using System.Windows.Media;
using PDFtoImage;

namespace DocumentHandler.DocumentHandler.Files
{
    /// <summary>
    /// Page rendering with PDFium through PDFtoImage.
    /// </summary>
    internal partial class DocumentHandler : IDocumentHandler
    {
        public ImageSource GeneratePageImage(Stream pdf, int page, int dpi = 96)
        {
            MemoryStream png = new MemoryStream();
            Conversion.SavePng(png, pdf, page - 1, true, null, new PDFtoImage.RenderOptions { Dpi = dpi });
            png.Position = 0;
            return ImageHandler.Load(png);
        }

        public int CountPages(Stream pdf)
        {
            return Conversion.GetPageCount(pdf, true, null);
        }
    }
}
