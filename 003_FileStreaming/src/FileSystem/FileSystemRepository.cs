/*
 * Stores each file's content in BaseDirectoryPath as a file named by its persistence guid.
 * BaseRepository decides whether a guid is new or existing and then calls the matching open method
 * here.
 */
using System;
using System.IO;
using FileStreaming.Download;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.FileSystem
{
    public class FileSystemRepository : BaseRepository
    {
        public string BaseDirectoryPath { get; private set; }

        /// <summary>
        /// Throws ArgumentException if the directory does not exist when the repository is built.
        /// </summary>
        public FileSystemRepository(string name, string basePathDir) : base (name)
        {
            if (Directory.Exists(basePathDir))
            {
                this.BaseDirectoryPath = basePathDir;
            }
            else
            {
                throw new ArgumentException("Invalid directory");
            }
        }

        protected override IDownloadedFile CreateDownloadedFile(string id, FileModel fileModel)
        {
            return new FileSystemFile(id, this, fileModel);
        }

        protected override Stream OpenWriteStream(Guid guid, IDownloadedFile file)
        {
            // Truncated on open, so shorter new content leaves no tail of older content in the file.
            return File.Open(Path.Combine(BaseDirectoryPath, guid.ToString()), FileMode.Create, FileAccess.Write);
        }

        protected override Stream CreateWriteStream(Guid guid, IDownloadedFile file)
        {
            // Creates the file for a new guid, or truncates it if it already exists.
            return File.Create(Path.Combine(BaseDirectoryPath, guid.ToString()));
        }

        protected override Stream OpenReadStream(Guid guid, IDownloadedFile file)
        {
            // File.OpenRead throws FileNotFoundException if the guid's file is missing from the
            // directory.
            return File.OpenRead(Path.Combine(BaseDirectoryPath, guid.ToString()));
        }
    }
}
