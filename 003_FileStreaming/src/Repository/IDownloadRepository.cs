/*
 * Stores downloaded files under an id or a FileModel and owns the write stream for each. The
 * worker opens that stream with OpenWrite, passes each chunk read into the file's buffer to
 * WriteBufferToStream, then calls CloseStream at the end or on failure.
 */
using Model.JobRelease;
using FileStreaming.Download;
using System.Collections.Generic;
using System.IO;

namespace FileStreaming.Repository
{
    public interface IDownloadRepository
    {
        string Name { get; set; }

        IDownloadQueue DownloadQueue { get; set; }

        IDownloadedFile FetchFile(string id);

        IDownloadedFile FetchFile(FileModel model);

        List<IDownloadedFile> FetchAll();

        void DeleteFile(string id);

        void DeleteFile(IDownloadedFile file);

        void DeleteAll();

        IDownloadedFile AddFile(string id, FileModel fileModel);

        IDownloadedFile AddFile(FileModel fileModel);

        IDownloadedFile CopyFile(IDownloadedFile dFile, string newId);

        void MoveFile(IDownloadedFile fromFile, IDownloadedFile toFile);

        void SwapFile(IDownloadedFile fromFile, IDownloadedFile toFile);

        Stream OpenWrite(IDownloadedFile dFile);

        Stream OpenRead(IDownloadedFile dFile);

        void CloseStream(IDownloadedFile dFile);

        /// <summary>
        /// The worker passes the byte count of the last read, which can be smaller than BufferSize.
        /// </summary>
        void WriteBufferToStream(IDownloadedFile dFile, int numOfBytes);
    }
}
