/*
 * Holds one file's download state: its id, source Uri, FileModel, owning repository, current
 * stream, state and progress, plus the buffer and byte counters that repository writes update.
 * UpdateState and UpdateProgress change values under StateThreadSafety and then raise
 * DownloadFileStatusChanged or DownloadProgressChanged outside the lock, so handlers that call
 * back into the queue don't run while the lock is held. The subclasses shown add only constructors
 * or an extra stream field.
 */
using System;
using System.Globalization;
using System.IO;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.Download
{
    public class BaseDownloadedFile : IDownloadedFile
    {
        #region Members

        public event DownloadFileProgressChangeHandler DownloadProgressChanged;
        public event DownloadFileStatusChangeHandler DownloadFileStatusChanged;

        public Uri Uri { get; protected set; }

        public string Id { get; protected set; }

        public FileModel FileModel { get; protected set; }

        public IDownloadRepository Repository { get; protected set; }

        public Stream FileStream { get; protected set; }

        public DownloadState State { get; protected set; }

        public int ProgressPct { get; protected set; }

        public Exception DownloadException { get; set; }

        /// <summary>
        /// BaseRepository.WriteBufferToStream writes the first BytesInBuffer bytes of this buffer
        /// and adds that count to TotalBytesProcessed.
        /// </summary>
        public byte[] BufferRead { get; set; }

        public int BufferSize { get; set; }

        /// <summary>
        /// Total expected size; UpdateProgress computes a percentage only when this is above zero.
        /// </summary>
        public long ContentLength { get; set; }

        public long TotalBytesProcessed { get; set; }

        public long BytesInBuffer { get; set; }

        #endregion Members

        /// <summary>
        /// id may differ from fileModel.Id and is the key the repository stores the file under. new
        /// Uri throws UriFormatException when Url is not a valid absolute URI.
        /// </summary>
        public BaseDownloadedFile(string id, IDownloadRepository repo, FileModel fileModel)
        {
            //Precondition checks
            if (repo == null)
            {
                throw new ArgumentNullException("repo");
            }
            if (fileModel == null || fileModel.Url == null)
            {
                throw new ArgumentNullException("fileModel");
            }

            this.Repository = repo;
            this.FileModel = fileModel;
            this.State = DownloadState.UNDEFINED;

            //Defaults
            this.Id = id;

            this.Uri = new Uri(fileModel.Url);

            this.ProgressPct = 0;
        }

        /// <summary>
        /// The id is fileModel.Id in invariant-culture form, for example 42 gives "42", the same
        /// form that BaseRepository.AddFile(FileModel) and DownloadQueue.Remove look up.
        /// </summary>
        public BaseDownloadedFile(IDownloadRepository repo, FileModel fileModel)
            : this(fileModel.Id.ToString(CultureInfo.InvariantCulture), repo, fileModel)
        {
        }

        #region Thread Safety

        protected object StateThreadSafety = new object();

        public virtual void UpdateState(DownloadState newState)
        {
            lock (this.StateThreadSafety)
            {
                this.State = newState;
            }
            if (DownloadFileStatusChanged != null)
            {
                DownloadFileStatusChanged(this);
            }
        }

        public virtual void UpdateProgress()
        {
            #region ProgressChange
            lock (StateThreadSafety)
            {
                // For 512 of 2048 bytes this gives 0.25, so 25. Without a content length (-1) or
                // with zero no share can be given, and ProgressPct stays as it is.
                if (this.ContentLength > 0)
                {
                    double progressPct = (Convert.ToDouble(this.TotalBytesProcessed) / Convert.ToDouble(this.ContentLength));
                    // Convert.ToInt32 rounds rather than truncates: 2 of 3 bytes gives 66.67,
                    // which becomes 67.
                    ProgressPct = Convert.ToInt32(progressPct * 100.0);
                }
            }
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this);
            }
            #endregion
        }

        /// <summary>
        /// Repositories call this when they open or close storage; null clears the stream.
        /// </summary>
        public virtual void UpdateFileStream(Stream fileStream)
        {
            lock (this.StateThreadSafety)
            {
                this.FileStream = fileStream;
            }
        }
        #endregion Thread Safety
    }
}
