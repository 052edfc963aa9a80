using System;
using System.Collections.Generic;
using System.IO;
using Commons.Enums;

namespace DocumentHandler.DocumentHandler
{
    public delegate void PrinterEventHandler(object sender, PrintEventArgs e);

    public class PrintEventArgs : EventArgs
    {
        public PrintEventArgs(Exception error)
        {
            Status = PrintingStatusEnum.PrintingFailed;
            Error = error;
        }

        public PrintEventArgs(PrintingStatusEnum status, float progress)
        {
            Status = status;
            Progress = progress;
        }

        public PrintingStatusEnum Status { get; private set; }

        /// <summary>
        /// Percent of the job's pages printed, 0 to 100.
        /// </summary>
        public float Progress { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// Prints to the Windows print queue named in the settings and follows the job; jobs are
    /// found again by their name.
    /// </summary>
    public interface IPrintingProxy
    {
        event PrinterEventHandler JobStateChanged;
        event PrinterEventHandler PrinterStatusChanged;
        event PrinterEventHandler PrintingFailed;

        /// <summary>
        /// Set to false to stop sending pages and reporting the job.
        /// </summary>
        bool ContinuePrinting { get; set; }

        /// <summary>
        /// Full name of each print queue, with its short name.
        /// </summary>
        IDictionary<string, string> InstalledPrinters { get; }

        /// <summary>
        /// Returns when the job has left the queue.
        /// </summary>
        void Print(Stream stream, string name, int copies, int pages, string mime, IDocumentHandler documentHandler, IImageHandler imageHandler, string fileId, string color, string simplex);

        void Pause(string name);

        void Resume(string name);

        void Cancel(string name);
    }
}
