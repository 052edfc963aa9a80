/*
 * Maps each id to its file object and to a guid that names its stored content; subclasses create
 * the file objects and open storage by guid. AddFile returns the existing file for a known id,
 * OpenWrite creates storage under a new guid on the first write and reopens it afterwards, and
 * OpenRead yields null when nothing was written. Writers fill the file's BufferRead and call
 * WriteBufferToStream, which also reports progress. CopyFile and SwapFile combine these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FileStreaming.Download;
using Model.JobRelease;

namespace FileStreaming.Repository
{
    public abstract class BaseRepository : IDownloadRepository
    {
        #region Members

        public string Name { get; set; }

        /// <summary>
        /// Every read and write of these maps takes StateThreadSafety.
        /// </summary>
        private Dictionary<string, IDownloadedFile> FileById;
        /// <summary>
        /// An id gets a guid only on its first OpenWrite; no entry means no content has been
        /// stored.
        /// </summary>
        private Dictionary<string, Guid> PersistenceGuid;

        /// <summary>
        /// Protected so subclasses lock the same object around their own state, such as
        /// MemoryRepository's pool.
        /// </summary>
        protected object StateThreadSafety = new object();

        #endregion Members

        public BaseRepository(string name)
        {
            Name = name;
            FileById = new Dictionary<string, IDownloadedFile>();
            PersistenceGuid = new Dictionary<string, Guid>();
        }

        #region Recommended Implementation

        /// <summary>
        /// For a known id the existing file is returned and fileModel is ignored. The file is
        /// stored under the id passed in, not under fileModel.Id, and a null id makes the
        /// dictionary lookup throw.
        /// </summary>
        public virtual IDownloadedFile AddFile(string id, FileModel fileModel)
        {
            lock (StateThreadSafety)
            {
                if (fileModel == null)
                {
                    throw new ArgumentNullException("fileModel");
                }
                else if (FileById.ContainsKey(id))
                {
                    return FileById[id];
                }

                // The check and the Add share the lock, so two callers adding the same new id at
                // once get the same file.
                IDownloadedFile file = CreateDownloadedFile(id, fileModel);
                FileById.Add(file.Id, file);
                return file;
            }
        }

        protected abstract IDownloadedFile CreateDownloadedFile(string id, FileModel fileModel);

        /// <summary>
        /// Uses the invariant-culture form of fileModel.Id, for example 42 gives "42", then returns
        /// the existing file or creates one.
        /// </summary>
        public virtual IDownloadedFile AddFile(FileModel fileModel)
        {
            if (fileModel == null)
            {
                throw new ArgumentNullException("fileModel");
            }

            string id = fileModel.Id.ToString(CultureInfo.InvariantCulture);
            IDownloadedFile file;
            lock (StateThreadSafety)
            {
                if (!FileById.ContainsKey(id))
                {
                    file = CreateDownloadedFile(id, fileModel);
                    FileById.Add(file.Id, file);
                }
                else
                {
                    file = FileById[id];
                }
            }

            return file;
        }

        public virtual Stream OpenWrite(IDownloadedFile dFile)
        {
            Guid guid;
            Stream result = null;

            // Held while the storage is opened, so two first writes at once bind one guid.
            lock (StateThreadSafety)
            {
                if (PersistenceGuid.ContainsKey(dFile.Id))
                {
                    guid = PersistenceGuid[dFile.Id];
                    result = OpenWriteStream(guid, dFile);
                }
                else
                {
                    guid = Guid.NewGuid();
                    // The guid is recorded only after CreateWriteStream returns, so if creation
                    // throws, no mapping is kept and the next write tries a fresh guid.
                    result = CreateWriteStream(guid, dFile);

                    PersistenceGuid.Add(dFile.Id, guid);
                }
            }

            // Stored on the file, which then serves WriteBufferToStream and CloseStream.
            dFile.UpdateFileStream(result);

            return result;
        }

        protected abstract Stream OpenWriteStream(Guid guid, IDownloadedFile file);
        protected abstract Stream CreateWriteStream(Guid guid, IDownloadedFile file);

        /// <summary>
        /// Without a guid the result is null, and the file's FileStream is set to null.
        /// </summary>
        public virtual Stream OpenRead(IDownloadedFile dFile)
        {
            Stream result = null;
            lock (StateThreadSafety)
            {
                if (PersistenceGuid.ContainsKey(dFile.Id))
                {
                    Guid guid = PersistenceGuid[dFile.Id];
                    result = OpenReadStream(guid, dFile);
                }
            }

            dFile.UpdateFileStream(result);

            return result;
        }

        protected abstract Stream OpenReadStream(Guid guid, IDownloadedFile file);

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public virtual IDownloadedFile FetchFile(string id)
        {
            lock (StateThreadSafety)
            {
                if (FileById.ContainsKey(id))
                {
                    return FileById[id];
                }
            }
            return null;
        }

        public virtual IDownloadedFile FetchFile(FileModel fileModel)
        {
            return FetchFile(fileModel.Id.ToString(CultureInfo.InvariantCulture));
        }

        public virtual List<IDownloadedFile> FetchAll()
        {
            throw new NotImplementedException();
        }

        public virtual void DeleteFile(IDownloadedFile file)
        {
            if (file != null && file.Id != null)
            {
                DeleteFile(file.Id);
            }
        }

        /// <summary>
        /// Only the two mappings are removed here; MemoryRepository's override recycles its stream
        /// before calling this.
        /// </summary>
        public virtual void DeleteFile(string id)
        {
            lock (StateThreadSafety)
            {
                if (FileById.ContainsKey(id))
                {
                    FileById.Remove(id);
                    PersistenceGuid.Remove(id);
                }
            }
        }

        public virtual void DeleteAll()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Closes the stream but keeps the reference on the file.
        /// </summary>
        public virtual void CloseStream(IDownloadedFile dFile)
        {
            if (dFile.FileStream != null)
            {
                dFile.FileStream.Close();
            }
        }

        /// <summary>
        /// Requires a stream from OpenWrite and a BufferRead of at least numOfBytes. With a
        /// 1024-byte buffer and 300 bytes read, the first 300 are written, TotalBytesProcessed
        /// grows by 300, and a progress event follows.
        /// </summary>
        public virtual void WriteBufferToStream(IDownloadedFile dFile, int numOfBytes)
        {
            dFile.BytesInBuffer = numOfBytes;
            dFile.FileStream.Write(dFile.BufferRead, 0, numOfBytes);
            dFile.TotalBytesProcessed += numOfBytes;
            dFile.UpdateProgress();
        }

        #endregion Recommended Implementation

        /// <summary>
        /// Set by DownloadingModule to the queue built for this repository.
        /// </summary>
        public IDownloadQueue DownloadQueue { get; set; }

        /// <summary>
        /// If newId already exists, that file is reused and its content overwritten. The target is
        /// opened before the source, and both are closed in finally; if the copy throws, the
        /// exception propagates and the target stays INPROGRESS.
        /// </summary>
        public IDownloadedFile CopyFile(IDownloadedFile dFile, string newId)
        {
            IDownloadedFile result = AddFile(newId, dFile.FileModel);

            #region DownloadState.INPROGRESS
            result.UpdateState(DownloadState.INPROGRESS);
            #endregion DownloadState.INPROGRESS
            try
            {
                Stream toStream = OpenWrite(result);
                Stream fromStream = OpenRead(dFile);

                // A source with no stored content leaves fromStream null; the target then stays
                // empty, as the source is.
                if (fromStream != null)
                {
                    fromStream.CopyTo(toStream);
                }
            }
            finally
            {
                this.CloseStream(result);
                this.CloseStream(dFile);
            }

            #region DownloadState.COMPLETE
            // Raises the status event, so a subscribed queue handles this as a finished download.
            result.UpdateState(DownloadState.COMPLETE);
            #endregion DownloadState.COMPLETE

            return result;
        }

        public void MoveFile(IDownloadedFile fromFile, IDownloadedFile toFile)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Exchanges the guids so each id now names the other's stored content, for example A→g1
        /// and B→g2 become A→g2 and B→g1. If either file has no guid, nothing changes; streams
        /// already open are not affected.
        /// </summary>
        public void SwapFile(IDownloadedFile fromFile, IDownloadedFile toFile)
        {
            if (fromFile == null)
            {
                throw new ArgumentNullException("fromFile");
            }
            if (toFile == null)
            {
                throw new ArgumentNullException("toFile");
            }

            lock (StateThreadSafety)
            {
                if (PersistenceGuid.ContainsKey(fromFile.Id) && PersistenceGuid.ContainsKey(toFile.Id))
                {
                    Guid buffer = PersistenceGuid[fromFile.Id];
                    Guid toGuid = PersistenceGuid[toFile.Id];
                    PersistenceGuid[fromFile.Id] = toGuid;
                    PersistenceGuid[toFile.Id] = buffer;
                }
            }
        }
    }
}
