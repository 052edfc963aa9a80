using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using PrintSpooling.Properties;

namespace DocumentHandler.DocumentHandler.Printing
{
    /// <summary>
    /// The Windows print queues, found by the printer names the settings hold.
    /// </summary>
    public static class Spooler
    {
        /// <summary>
        /// Queue states in which a job cannot print until someone acts.
        /// </summary>
        private const PrintQueueStatus NotReady = PrintQueueStatus.Paused | PrintQueueStatus.Error | PrintQueueStatus.PendingDeletion
            | PrintQueueStatus.PaperJam | PrintQueueStatus.PaperOut | PrintQueueStatus.ManualFeed | PrintQueueStatus.PaperProblem
            | PrintQueueStatus.Offline | PrintQueueStatus.OutputBinFull | PrintQueueStatus.NotAvailable | PrintQueueStatus.NoToner
            | PrintQueueStatus.PagePunt | PrintQueueStatus.UserIntervention | PrintQueueStatus.OutOfMemory | PrintQueueStatus.DoorOpen
            | PrintQueueStatus.ServerUnknown;

        /// <summary>
        /// The message lists the queue's states; a printer that cannot be found is not available.
        /// </summary>
        public static bool IsPrinterReady(string printerName, out string message)
        {
            PrintQueueStatus status;
            try
            {
                PrintQueue queue = GetPrintQueue(printerName);
                queue.Refresh();
                status = queue.QueueStatus;
            }
            catch (Exception)
            {
                status = PrintQueueStatus.NotAvailable;
            }
            message = String.Join(", ", Enum.GetValues(typeof(PrintQueueStatus)).Cast<PrintQueueStatus>()
                .Where(flag => flag != PrintQueueStatus.None && (status & flag) == flag)
                .Select(Describe));
            return (status & NotReady) == 0;
        }

        internal static IEnumerable<PrintQueue> GetPrintQueues()
        {
            return new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
        }

        /// <summary>
        /// Matches the full name (\\server\printer for a connection) or the short name.
        /// </summary>
        internal static PrintQueue GetPrintQueue(string printerName)
        {
            PrintQueue queue = GetPrintQueues().FirstOrDefault(q => q.FullName == printerName || q.Name == printerName);
            if (queue == null)
            {
                throw new PrintQueueException("Printer not found: " + printerName);
            }
            return queue;
        }

        private static string Describe(PrintQueueStatus flag)
        {
            switch (flag)
            {
                case PrintQueueStatus.Busy: return Resources.PS_BUSY;
                case PrintQueueStatus.DoorOpen: return Resources.PS_DOOR_OPEN;
                case PrintQueueStatus.Error: return Resources.PS_ERROR;
                case PrintQueueStatus.Initializing: return Resources.PS_INITIALIZING;
                case PrintQueueStatus.IOActive: return Resources.PS_IO_ACTIVE;
                case PrintQueueStatus.ManualFeed: return Resources.PS_MANUAL_FEED;
                case PrintQueueStatus.NoToner: return Resources.PS_NO_TONER;
                case PrintQueueStatus.NotAvailable: return Resources.PS_NOT_AVAILABLE;
                case PrintQueueStatus.Offline: return Resources.PS_OFFLINE;
                case PrintQueueStatus.OutOfMemory: return Resources.PS_OUT_OF_MEMORY;
                case PrintQueueStatus.OutputBinFull: return Resources.PS_OUTPUT_BIN_FULL;
                case PrintQueueStatus.PagePunt: return Resources.PS_PAGE_PUNT;
                case PrintQueueStatus.PaperJam: return Resources.PS_PAPER_JAM;
                case PrintQueueStatus.PaperOut: return Resources.PS_PAPER_OUT;
                case PrintQueueStatus.PaperProblem: return Resources.PS_PAPER_PROBLEM;
                case PrintQueueStatus.Paused: return Resources.PS_PAUSED;
                case PrintQueueStatus.PendingDeletion: return Resources.PS_PENDING_DELETION;
                case PrintQueueStatus.PowerSave: return Resources.PS_POWER_SAVE;
                case PrintQueueStatus.Printing: return Resources.PS_PRINTING;
                case PrintQueueStatus.Processing: return Resources.PS_PROCESSING;
                case PrintQueueStatus.ServerUnknown: return Resources.PS_SERVER_UNKNOWN;
                case PrintQueueStatus.TonerLow: return Resources.PS_TONER_LOW;
                case PrintQueueStatus.UserIntervention: return Resources.PS_USER_INTERVENTION;
                case PrintQueueStatus.Waiting: return Resources.PS_WAITING;
                case PrintQueueStatus.WarmingUp: return Resources.PS_WARMING_UP;
                default: return flag.ToString();
            }
        }
    }
}
