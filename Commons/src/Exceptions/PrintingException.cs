using System;
using System.Diagnostics;
using Commons.Utils;

namespace Commons.Exceptions
{
    /// <summary>
    /// A failure while printing one file, with the file and release session it belongs to.
    /// </summary>
    public class PrintingException : Exception
    {
        public PrintingException(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public string FileName { get; set; }

        public string FileFormat { get; set; }

        public string JobReleaseSessionID { get; set; }

        /// <summary>
        /// Writes the failure, with its file and session, to the log.
        /// </summary>
        public void Log()
        {
            Logger.Write(EventLogEntryType.Error, string.Format("Printing failed. File: {0}, format: {1}, release session: {2}{3}{4}",
                FileName, FileFormat, JobReleaseSessionID, Environment.NewLine, InnerException));
        }
    }
}
