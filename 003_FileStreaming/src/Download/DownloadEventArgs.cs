/*
 * Carries the file, the error, or both to DownloadQueue's event subscribers; each single-argument
 * constructor chains to the two-argument one and leaves the other property null.
 */
using System;

namespace FileStreaming.Download
{
    public class DownloadEventArgs : EventArgs
    {
        public IDownloadedFile File { get; set; }
        public Exception Error { get; set; }

        public DownloadEventArgs(IDownloadedFile file)
            : this(file, null)
        {
            this.File = file;
        }

        public DownloadEventArgs(Exception error)
            : this(null, error)
        {
        }

        public DownloadEventArgs(IDownloadedFile file, Exception error)
        {
            this.File = file;
            this.Error = error;
        }
    }
}
