using System;

namespace DocumentHandler.DocumentHandler
{
    public delegate void DownloadProgressChangedHandler(int progressPercentage);

    /// <summary>
    /// Data is null when error is set.
    /// </summary>
    public delegate void DownloadDataCompletedHandler(byte[] data, Exception error);

    /// <summary>
    /// Downloads whole resources into memory. Each instance raises the events of the loads it
    /// started; a load can be cancelled by its Uri from any instance.
    /// </summary>
    public interface IDownloadingModule
    {
        event DownloadProgressChangedHandler DownloadProgressChanged;
        event DownloadDataCompletedHandler DownloadDataCompleted;

        byte[] Download(Uri uri);

        void DownloadAsync(Uri uri);

        void CancelAsyncLoad(Uri uri);

        /// <summary>
        /// Ends every load still running, at the end of a session.
        /// </summary>
        void CleanUp();
    }
}
