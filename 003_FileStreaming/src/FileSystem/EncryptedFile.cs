/*
 * A repository file that also keeps ActualStream, the raw disk stream lying beneath its encrypting
 * or decrypting FileStream.
 */
using System.IO;
using FileStreaming.Download;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.FileSystem
{
    public class EncryptedFile : BaseDownloadedFile
    {
        public EncryptedFile(string id, IDownloadRepository repo, FileModel fileModel)
            : base (id, repo, fileModel)
        {
            
        }

        public EncryptedFile(IDownloadRepository repo, FileModel fileModel)
            :base(repo, fileModel)
        {

        }

        /// <summary>
        /// Set while a stream is open and cleared on close; CloseStream uses it to tell whether a
        /// wrapper is open.
        /// </summary>
        public Stream ActualStream { get; set; }
    }
}
