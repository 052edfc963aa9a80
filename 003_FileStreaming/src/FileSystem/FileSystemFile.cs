/*
 * The file object FileSystemRepository creates for each added id; all state and events come from
 * BaseDownloadedFile.
 */
using FileStreaming.Download;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.FileSystem
{
    public class FileSystemFile : BaseDownloadedFile
    {
        public FileSystemFile(string id, IDownloadRepository repo, FileModel fileModel)
            : base (id, repo, fileModel)
        {
            
        }

        public FileSystemFile(IDownloadRepository repo, FileModel fileModel)
            :base(repo, fileModel)
        {

        }
    }
}
