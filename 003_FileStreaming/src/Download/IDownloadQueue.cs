/*
 * Declares a disposable queue of downloaded files, added with Enqueue, taken with Dequeue or
 * removed by FileModel, that raises completion, progress and failure events.
 */
using System;
using Model.JobRelease;

namespace FileStreaming.Download
{
    public interface IDownloadQueue : IDisposable
    {
        event EventHandler<DownloadEventArgs> DownloadCompleted;
        event EventHandler<DownloadEventArgs> DownloadProgress;
        event EventHandler<DownloadEventArgs> DownloadFailed;

        void Enqueue(IDownloadedFile file);

        IDownloadedFile Dequeue();

        IDownloadedFile Remove(FileModel fileModel);
    }
}
