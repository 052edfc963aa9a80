/*
 * The file object MemoryRepository creates for each added id; its content lives in its FileStream.
 */
using System;
using FileStreaming.Download;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.Memory
{
    public class MemoryFile : BaseDownloadedFile
    {
        public MemoryFile(string id, IDownloadRepository repo, FileModel fileModel)
            : base(id, repo, fileModel)
        {
        }

        public MemoryFile(IDownloadRepository repo, FileModel fileModel)
            : base(repo, fileModel)
        {
        }
    }
}
