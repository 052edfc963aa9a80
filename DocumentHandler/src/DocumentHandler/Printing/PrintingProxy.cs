using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Commons.Enums;
using Infrastructure;
using Model.Settings;
using PrintSpooling.Coroutines;
using PrintSpooling.Printing;

namespace DocumentHandler.DocumentHandler.Printing
{
    /// <summary>
    /// Lays the pages out as an XPS file, sends it to the queue the settings name for its MIME
    /// type, and follows the job with PrintJobStatusMonitor.
    /// </summary>
    internal class PrintingProxy : IPrintingProxy
    {
        private const int PrintDpi = 300;

        public event PrinterEventHandler JobStateChanged;
        public event PrinterEventHandler PrinterStatusChanged;
        public event PrinterEventHandler PrintingFailed;

        public PrintingProxy()
        {
            ContinuePrinting = true;
        }

        public bool ContinuePrinting { get; set; }

        public IDictionary<string, string> InstalledPrinters
        {
            get { return Spooler.GetPrintQueues().ToDictionary(q => q.FullName, q => q.Name); }
        }

        public void Print(Stream stream, string name, int copies, int pages, string mime, IDocumentHandler documentHandler, IImageHandler imageHandler, string fileId, string color, string simplex)
        {
            ISettingInfra settingInfra = InfraFactory.CreateInstance<ISettingInfra>();
            SettingModel settings = settingInfra.Load();
            bool isImage = settingInfra.IsImage(mime);
            PrintQueue queue = Spooler.GetPrintQueue(isImage ? settings.ImagePrinter : settings.DocumentPrinter);

            PrintTicket ticket = new PrintTicket
            {
                CopyCount = copies,
                OutputColor = "color".Equals(color, StringComparison.OrdinalIgnoreCase) ? OutputColor.Color : OutputColor.Monochrome,
                Duplexing = "duplex".Equals(simplex, StringComparison.OrdinalIgnoreCase) ? Duplexing.TwoSidedLongEdge : Duplexing.OneSided
            };
            ticket = queue.MergeAndValidatePrintTicket(queue.UserPrintTicket ?? queue.DefaultPrintTicket, ticket).ValidatedPrintTicket;

            int pageCount = 1;
            FileInfo xpsFile = PrintTemporaryRepository.CreateTempFile(Guid.NewGuid() + ".xps");
            PrintSystemJobInfo job;
            try
            {
                using (XpsDocument xps = new XpsDocument(xpsFile.FullName, FileAccess.ReadWrite))
                {
                    SerializerWriterCollator collator = XpsDocument.CreateXpsDocumentWriter(xps).CreateVisualsCollator(ticket, ticket);
                    collator.BeginBatchWrite();
                    if (isImage)
                    {
                        collator.Write(PageVisual(imageHandler.PrepareImage(stream, fileId), ticket));
                    }
                    else
                    {
                        // Each page is rendered from its own copy of the document.
                        byte[] pdf = new byte[stream.Length];
                        stream.Position = 0;
                        stream.ReadExactly(pdf);
                        pageCount = documentHandler.CountPages(new MemoryStream(pdf));
                        for (int page = 1; page <= pageCount && ContinuePrinting; page++)
                        {
                            collator.Write(PageVisual(documentHandler.GeneratePageImage(new MemoryStream(pdf), page, PrintDpi), ticket));
                        }
                    }
                    collator.EndBatchWrite();
                }
                if (!ContinuePrinting)
                {
                    return;
                }
                job = queue.AddJob(name, xpsFile.FullName, false, ticket);
            }
            finally
            {
                xpsFile.Delete();
            }

            Follow(queue, job, pageCount * copies);
        }

        /// <summary>
        /// Reports each new state of the job and of its printer until the job leaves the queue;
        /// a job that leaves without error while printing goes on is reported Printed.
        /// </summary>
        private void Follow(PrintQueue queue, PrintSystemJobInfo job, int totalPages)
        {
            bool failed = false;
            PrintingStatusEnum printerStatus = PrintingStatusEnum.Unknown;
            PrintJobStatusMonitor monitor = new PrintJobStatusMonitor(job);
            monitor.StateChanged += (sender, e) =>
            {
                if (!ContinuePrinting || failed)
                {
                    return;
                }
                float progress = Math.Min(100f, job.NumberOfPagesPrinted * 100f / Math.Max(1, totalPages));
                PrintingStatusEnum status = ToPrintingStatus(e.NewState);
                if (status == PrintingStatusEnum.Error)
                {
                    failed = true;
                    Raise(PrintingFailed, new PrintEventArgs(new PrintJobException("Print job error: " + e.NewState)));
                    return;
                }
                Raise(JobStateChanged, new PrintEventArgs(status, progress));

                queue.Refresh();
                PrintingStatusEnum newPrinterStatus = ToPrintingStatus(queue.QueueStatus);
                if (newPrinterStatus != printerStatus)
                {
                    printerStatus = newPrinterStatus;
                    Raise(PrinterStatusChanged, new PrintEventArgs(printerStatus, progress));
                }
            };
            try
            {
                monitor.Run();
            }
            catch (PrintSystemException)
            {
                // The refresh fails once the spooler has removed the finished job.
            }
            if (ContinuePrinting && !failed)
            {
                Raise(JobStateChanged, new PrintEventArgs(PrintingStatusEnum.Printed, 100f));
            }
        }

        public void Pause(string name)
        {
            PrintSystemJobInfo job = FindJob(name);
            if (job != null)
            {
                job.Pause();
            }
        }

        public void Resume(string name)
        {
            PrintSystemJobInfo job = FindJob(name);
            if (job != null)
            {
                job.Resume();
            }
        }

        /// <summary>
        /// Printing stops first, so the job's removal is not taken for its end.
        /// </summary>
        public void Cancel(string name)
        {
            ContinuePrinting = false;
            PrintSystemJobInfo job = FindJob(name);
            if (job != null)
            {
                job.Cancel();
            }
        }

        /// <summary>
        /// Looks in the document printer's queue, then the image printer's; null once the job has
        /// left them.
        /// </summary>
        private static PrintSystemJobInfo FindJob(string name)
        {
            SettingModel settings = InfraFactory.CreateInstance<ISettingInfra>().Load();
            return new[] { settings.DocumentPrinter, settings.ImagePrinter }
                .SelectMany(printer => Spooler.GetPrintQueue(printer).GetPrintJobInfoCollection())
                .FirstOrDefault(job => job.JobName == name);
        }

        /// <summary>
        /// The image fills the ticket's page as far as it can without changing its shape.
        /// </summary>
        private static Visual PageVisual(ImageSource image, PrintTicket ticket)
        {
            double pageWidth = ticket.PageMediaSize?.Width ?? 793.7;
            double pageHeight = ticket.PageMediaSize?.Height ?? 1122.5;
            double scale = Math.Min(pageWidth / image.Width, pageHeight / image.Height);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawImage(image, new Rect((pageWidth - image.Width * scale) / 2, (pageHeight - image.Height * scale) / 2, image.Width * scale, image.Height * scale));
            }
            return visual;
        }

        private static PrintingStatusEnum ToPrintingStatus(PrintJobStatus status)
        {
            if ((status & PrintJobStatus.Paused) != 0) return PrintingStatusEnum.Paused;
            if ((status & PrintJobStatus.PaperOut) != 0) return PrintingStatusEnum.OutOfPaper;
            if ((status & (PrintJobStatus.UserIntervention | PrintJobStatus.Blocked)) != 0) return PrintingStatusEnum.RequiringUserIntervention;
            if ((status & PrintJobStatus.Error) != 0) return PrintingStatusEnum.Error;
            if ((status & PrintJobStatus.Offline) != 0) return PrintingStatusEnum.NotResponding;
            if ((status & (PrintJobStatus.Printing | PrintJobStatus.Spooling | PrintJobStatus.Printed | PrintJobStatus.Completed)) != 0) return PrintingStatusEnum.Printing;
            return PrintingStatusEnum.Pending;
        }

        private static PrintingStatusEnum ToPrintingStatus(PrintQueueStatus status)
        {
            if ((status & PrintQueueStatus.PaperJam) != 0) return PrintingStatusEnum.PaperJam;
            if ((status & PrintQueueStatus.NoToner) != 0) return PrintingStatusEnum.NoToner;
            if ((status & PrintQueueStatus.PaperOut) != 0) return PrintingStatusEnum.OutOfPaper;
            if ((status & (PrintQueueStatus.Offline | PrintQueueStatus.NotAvailable | PrintQueueStatus.ServerUnknown)) != 0) return PrintingStatusEnum.NotResponding;
            if ((status & PrintQueueStatus.Error) != 0) return PrintingStatusEnum.Error;
            if ((status & (PrintQueueStatus.UserIntervention | PrintQueueStatus.DoorOpen | PrintQueueStatus.PaperProblem | PrintQueueStatus.ManualFeed | PrintQueueStatus.OutputBinFull)) != 0) return PrintingStatusEnum.RequiringUserIntervention;
            if ((status & PrintQueueStatus.Paused) != 0) return PrintingStatusEnum.Paused;
            return PrintingStatusEnum.Printing;
        }

        private void Raise(PrinterEventHandler handler, PrintEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
