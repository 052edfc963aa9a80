using System;
using System.Linq;
using System.Printing;
using Commons.Utils;

namespace ObroTra
{
    /// <summary>
    /// What the print system reports of a printer installed on this station.
    /// </summary>
    public class StationPrinter
    {
        /// <summary>
        /// Whether the printer prints in colour; false when no printer of that name is installed.
        /// </summary>
        public bool ColorAvailable { get; private set; }

        public StationPrinter(string printerName)
        {
            try
            {
                using (var server = new LocalPrintServer())
                using (var queues = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                {
                    // Network printers are named as \\server\printer, which is their FullName.
                    PrintQueue queue = queues.FirstOrDefault(q => string.Equals(q.FullName, printerName, StringComparison.OrdinalIgnoreCase));
                    if (queue != null)
                    {
                        ColorAvailable = queue.GetPrintCapabilities().OutputColorCapability.Contains(OutputColor.Color);
                    }
                }
            }
            catch (PrintSystemException ex)
            {
                // A stopped spooler leaves colour off instead of stopping the start.
                Logger.Write(ex);
            }
        }
    }
}
