/*
 * Keeps each file's content in the MemoryStream held as that file's FileStream. Deleting a file
 * empties its stream and puts it in a pool, and new writes take from the pool before allocating.
 * Streams are never closed, so content stays readable after writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FileStreaming.Download;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.Memory
{
    public class MemoryRepository : BaseRepository
    {
        /// <summary>
        /// Emptied streams waiting for reuse; guarded by StateThreadSafety.
        /// </summary>
        protected List<MemoryStream> MemoryStreamPool;

        public MemoryRepository(string name) : base(name)
        {
            MemoryStreamPool = new List<MemoryStream>();
        }

        protected override IDownloadedFile CreateDownloadedFile(string id, FileModel fileModel)
        {
            return new MemoryFile(id, this, fileModel);
        }

        /// <summary>
        /// Called when the file already has a guid: its existing memory stream is rewound and
        /// emptied so the new content replaces the old; otherwise a new stream is made.
        /// </summary>
        protected override Stream OpenWriteStream(Guid guid, IDownloadedFile file)
        {
            if (file.FileStream != null && file.FileStream is MemoryStream)
            {
                file.FileStream.Position = 0;
                file.FileStream.SetLength(0);
                return file.FileStream;
            }
            else
            {
                return new MemoryStream();
            }
        }

        protected override Stream CreateWriteStream(Guid guid, IDownloadedFile file)
        {
            // The count is read under the lock too, so two callers never both take one pooled
            // stream.
            lock (StateThreadSafety)
            {
                if (MemoryStreamPool.Count > 0)
                {
                    MemoryStream ms = MemoryStreamPool[0];
                    MemoryStreamPool.Remove(ms);
                    return ms;
                }
                else
                {
                    return new MemoryStream();
                }
            }
        }

        /// <summary>
        /// Returns the same stream rewound to the start, or null when the file holds no memory
        /// stream; CopyFile treats null as an empty source.
        /// </summary>
        protected override Stream OpenReadStream(Guid guid, IDownloadedFile file)
        {
            if (file.FileStream != null && file.FileStream is MemoryStream && file.FileStream is MemoryStream)
            {
                MemoryStream ms = file.FileStream as MemoryStream;
                ms.Position = 0;
                return ms;
            }
            return null;
        }

        /// <summary>
        /// The stream is emptied and pooled before the base class drops the id and guid mappings.
        /// </summary>
        public override void DeleteFile(string id)
        {
            IDownloadedFile file = FetchFile(id);
            if (file != null)
            {
                if (file.FileStream != null && file.FileStream is MemoryStream && file.FileStream is MemoryStream)
                {
                    MemoryStream bufferMs = file.FileStream as MemoryStream;
                    bufferMs.Position = 0;
                    bufferMs.SetLength(0);
                    lock (StateThreadSafety)
                    {
                        MemoryStreamPool.Add(file.FileStream as MemoryStream);
                    }
                }
                base.DeleteFile(id);
            }
        }

        /// <summary>
        /// Closing a MemoryStream makes later reads and writes throw, and the content exists only
        /// in that stream, so it is left open.
        /// </summary>
        public override void CloseStream(IDownloadedFile dFile)
        {
            //do nothing
        }
    }
}
