/*
 * Keeps a first-in, first-out list of file ids and turns each one into a running DownloadWorker.
 * An id is resolved through FileRepository only when it is dequeued; the file is then set to
 * INPROGRESS, its events are subscribed, and its worker is tracked in downloadQueueWorker until
 * the file reaches COMPLETE, STORED or ERRORED. Asynchronous starts a dequeue on every enqueue,
 * while AutoSequence starts one only when no worker is active, both on enqueue and after each
 * finish. File events are raised again as DownloadCompleted, DownloadProgress and DownloadFailed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.Download
{
    public class DownloadQueue : IDownloadQueue, IDisposable
    {
        #region Members

        /// <summary>
        /// Holds ids, not files, so a file deleted from the repository after being queued comes out
        /// of Dequeue as null.
        /// </summary>
        private readonly Queue<string> downloadQueue;
        /// <summary>
        /// Active workers keyed by file: an entry is added in Dequeue and removed when the file's
        /// state becomes COMPLETE, STORED or ERRORED. Its Count decides whether AutoSequence starts
        /// the next file.
        /// </summary>
        private readonly Dictionary<IDownloadedFile, DownloadWorker> downloadQueueWorker;

        public event EventHandler<DownloadEventArgs> DownloadCompleted
        {
            add { downloadCompleted += value; }
            remove { downloadCompleted -= value; }
        }

        private event EventHandler<DownloadEventArgs> downloadCompleted;

        public event EventHandler<DownloadEventArgs> DownloadProgress
        {
            add { downloadProgress += value; }
            remove { downloadProgress -= value; }
        }

        private event EventHandler<DownloadEventArgs> downloadProgress;

        public event EventHandler<DownloadEventArgs> DownloadFailed
        {
            add { downloadFailed += value; }
            remove { downloadFailed -= value; }
        }

        private event EventHandler<DownloadEventArgs> downloadFailed;

        /// <summary>
        /// When true, every enqueue starts a download at once, however many workers are already
        /// running.
        /// </summary>
        public bool Asynchronous { get; set; }
        public bool AutoSequence { get; set; }
        public IDownloadRepository FileRepository { get; private set; }
        public int DownloadBufferSize { get; set; }

        #endregion Members

        /// <summary>
        /// Uses the file-system repository from DownloadingModule, so creating a queue this way
        /// runs that class's static constructor first.
        /// </summary>
        public DownloadQueue() : this(DownloadingModule.FileRepository, true, true)
        {
        }

        /// <summary>
        /// The first lock guards the id queue and repository removal, the second guards the worker
        /// map.
        /// </summary>
        private readonly object downloadQueueThreadSafety = new object();
        private readonly object downloadWorkerThreadSafety = new object();


        public DownloadQueue(IDownloadRepository repo, bool async, bool autoSeq)
        {
            FileRepository = repo;
            downloadQueue = new Queue<string>();
            downloadQueueWorker = new Dictionary<IDownloadedFile, DownloadWorker>();
            this.AutoSequence = autoSeq;
            Asynchronous = async;
            // Size in bytes handed to each new DownloadWorker.
            DownloadBufferSize = 1024;
        }

        public void Enqueue(IDownloadedFile file)
        {
            if (file != null)
            {
                // For a file already STORED or QUEUED, the status event is raised once more with
                // its current state before AddToQueueThreadSafe sets it to QUEUED.
                if (file.State.Equals(DownloadState.STORED) || file.State.Equals(DownloadState.QUEUED))
                {
                    file.UpdateState(file.State);
                }
            }

            AddToQueueThreadSafe(file);
        }

        /// <summary>
        /// Returns null when the queue is empty or the id is no longer in the repository. A
        /// CANCELLED file is still returned, but it gets no worker and no subscriptions.
        /// </summary>
        public IDownloadedFile Dequeue()
        {
            IDownloadedFile file = DequeueThreadSafe();
            if (file != null && file.State != DownloadState.CANCELLED)
            {
                // Set before the handlers are attached, so the queue's own handler never sees this
                // INPROGRESS change.
                file.UpdateState(DownloadState.INPROGRESS);
                file.DownloadFileStatusChanged += DownloadFileStatusChangedHandler;
                file.DownloadProgressChanged += DownloadProgressChangedHandler;
                DownloadWorker worker = new DownloadWorker(file, DownloadBufferSize);
                lock (downloadWorkerThreadSafety)
                {
                    // The worker is registered before Start so that a download finishing at once
                    // finds its entry to remove; otherwise a stale entry would keep AutoSequence
                    // from ever seeing zero workers. Add throws if this file already has an active
                    // worker.
                    downloadQueueWorker.Add(file, worker);
                }
                worker.Start();
            }

            return file;
        }

        /// <summary>
        /// With Asynchronous false and AutoSequence true, a file enqueued while one worker is
        /// active stays queued (Count is 1), and it starts only when that worker finishes.
        /// </summary>
        private void AddToQueueThreadSafe(IDownloadedFile downloadFile)
        {
            bool shouldStartDownload = false;

            lock (downloadQueueThreadSafety)
            {
                downloadQueue.Enqueue(downloadFile.Id);

                downloadFile.UpdateState(DownloadState.QUEUED);

                //decide if we should kickstart the download
                shouldStartDownload = Asynchronous || (AutoSequence && (downloadQueueWorker.Count <= 0));
            }
            // Dequeue is called after the lock is released, so starting the worker and raising
            // events don't happen while the queue lock is held.
            if (shouldStartDownload) { Dequeue(); }
        }

        /// <summary>
        /// Deletes the file from the repository only; its id stays in downloadQueue and later
        /// dequeues as null because FetchFile no longer finds it.
        /// </summary>
        private void RemoveFromQueueThreadSafe(IDownloadedFile file)
        {
            lock (downloadQueueThreadSafety)
            {
                FileRepository.DeleteFile(file);
            }
        }

        /// <summary>
        /// Each call consumes one id; an empty id is dropped and yields null.
        /// </summary>
        private IDownloadedFile DequeueThreadSafe()
        {
            IDownloadedFile result = null;
            lock (downloadQueueThreadSafety)
            {
                if (downloadQueue.Count > 0)
                {
                    string fid = downloadQueue.Dequeue();
                    if (!String.IsNullOrEmpty(fid))
                    {
                        result = FileRepository.FetchFile(fid);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the file by the invariant-culture form of its Id. With the repositories shown,
        /// an unknown id returns null and the delete does nothing.
        /// </summary>
        public IDownloadedFile Remove(FileModel fileModel)
        {
            CheckFileModel(fileModel);

            IDownloadedFile file = FileRepository.FetchFile(fileModel.Id.ToString(CultureInfo.InvariantCulture));
            RemoveFromQueueThreadSafe(file);

            return file;
        }

        /// <summary>
        /// STORED counts as finished and frees the worker slot, but it raises neither the completed
        /// nor the failed event.
        /// </summary>
        private void DownloadFileStatusChangedHandler(IDownloadedFile file)
        {
            if (file != null)
            {
                //if download completed or errored, we should remove the same worker from the queue worker list
                if (file.State == DownloadState.COMPLETE || file.State == DownloadState.STORED || file.State == DownloadState.ERRORED)
                {
                    lock (downloadWorkerThreadSafety)
                    {
                        // Removed before the events are raised, so subscribers and the
                        // AutoSequence check below already see the slot as free.
                        downloadQueueWorker.Remove(file);
                    }

                    if (file.State == DownloadState.COMPLETE)
                    {
                        //download complete
                        OnDownloadCompleted(new DownloadEventArgs(file));
                    }

                    //download failed
                    if (file.State == DownloadState.ERRORED)
                    {
                        OnDownloadFailed(new DownloadEventArgs(file, file.DownloadException));
                    }

                    //if auto-sequencing is set, download another file
                    if (AutoSequence && downloadQueueWorker.Count <= 0)
                    {
                        // When the queue is empty, Dequeue returns null and nothing more starts.
                        Dequeue();
                    }
                }
            }
        }

        private void DownloadProgressChangedHandler(IDownloadedFile file)
        {
            //pass the same DownloadedFile pointer to the event
            OnDownloadProgress(new DownloadEventArgs(file));
        }

        //preconditioning
        private static void CheckFileModel(FileModel file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            if (file.Url == null)
            {
                throw new ArgumentNullException("file", "Nulled FileModel.Url");
            }
            if (file.Id <= 0)
            {
                throw new ArgumentOutOfRangeException("file", "FileModel.Id must be greater than zero.");
            }
        }

        private void OnDownloadCompleted(DownloadEventArgs e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler<DownloadEventArgs> handler = downloadCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDownloadProgress(DownloadEventArgs e)
        {
            EventHandler<DownloadEventArgs> handler = downloadProgress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDownloadFailed(DownloadEventArgs e)
        {
            EventHandler<DownloadEventArgs> handler = downloadFailed;
            if (handler != null) { handler(this, e); }
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
