/*
 * Builds the shared repositories once, in the static constructor: an in-memory repository and a
 * file-system repository rooted at the temp directory, each paired with its own DownloadQueue with
 * Asynchronous and AutoSequence on. FileRepository exposes the file-system one and
 * ThumbnailRepository the in-memory one.
 */
using System.IO;
using FileStreaming.FileSystem;
using FileStreaming.Memory;
using FileStreaming.Repository;

namespace FileStreaming.Download
{
    public static class DownloadingModule
    {
        #region Static Repositories

        public static readonly MemoryStream EditingStream = new MemoryStream();
        public static readonly IDownloadRepository FileRepository;
        public static readonly IDownloadRepository ThumbnailRepository;

        private static readonly IDownloadRepository InMemoryRepo;
        private static readonly IDownloadRepository FileSystemRepo;
        private static readonly DownloadQueue InMemoryQueue;
        private static readonly DownloadQueue FileSystemQueue;

        static DownloadingModule()
        {
            InMemoryRepo = new MemoryRepository("InMemoryRepo");
            FileSystemRepo = new FileSystemRepository("FileSystemRepo", Path.GetTempPath());

            InMemoryQueue = new DownloadQueue(InMemoryRepo, true, true);
            FileSystemQueue = new DownloadQueue(FileSystemRepo, true, true);

            // Each queue already received its repository in its constructor; this closes the link
            // in the other direction.
            InMemoryRepo.DownloadQueue = InMemoryQueue;
            FileSystemRepo.DownloadQueue = FileSystemQueue;

            FileRepository = FileSystemRepo;
            ThumbnailRepository = InMemoryRepo;
        }

        #endregion Static Repositories
    }
}
