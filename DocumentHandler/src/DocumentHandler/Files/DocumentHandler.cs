using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace DocumentHandler.DocumentHandler.Files
{
    /// <summary>
    /// Page cutting with PDFsharp; rendering is in DocumentHandler.Imaging.cs.
    /// </summary>
    internal partial class DocumentHandler
    {
        public void RangePages(Stream pdf, int start, int end)
        {
            // The repository may already have closed the FileStream; its Name still names the file.
            FileStream file = pdf as FileStream;
            MemoryStream source = new MemoryStream();
            if (file != null)
            {
                source.Write(File.ReadAllBytes(file.Name));
            }
            else
            {
                pdf.Position = 0;
                pdf.CopyTo(source);
            }
            source.Position = 0;

            using (PdfDocument input = PdfReader.Open(source, PdfDocumentOpenMode.Import))
            using (PdfDocument output = new PdfDocument())
            {
                for (int page = start; page <= end; page++)
                {
                    output.AddPage(input.Pages[page - 1]);
                }
                if (file != null)
                {
                    output.Save(file.Name);
                }
                else
                {
                    pdf.Position = 0;
                    pdf.SetLength(0);
                    output.Save(pdf, false);
                    pdf.Position = 0;
                }
            }
        }
    }
}
