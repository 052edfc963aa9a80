using System;
using System.IO;
using System.Linq;
using System.Threading;
using FileStreaming.Download;
using FileStreaming.Encryption;
using FileStreaming.FileSystem;
using FileStreaming.Memory;
using FileStreaming.Repository;
using Model.JobRelease;
using Xunit;

namespace Libraries.Tests
{
    public class FileStreamingTests
    {
        private static readonly byte[] Payload = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();

        private static IDownloadRepository NewRepository(string kind)
        {
            switch (kind)
            {
                case "memory": return new MemoryRepository(kind);
                case "filesystem": return new FileSystemRepository(kind, SettingsTests.NewDir());
                default: return new EncryptedRepository<AesEncryptor>(kind, SettingsTests.NewDir());
            }
        }

        private static byte[] ReadBack(IDownloadRepository repo, IDownloadedFile file)
        {
            var ms = new MemoryStream();
            repo.OpenRead(file).CopyTo(ms);
            repo.CloseStream(file);
            return ms.ToArray();
        }

        /// <summary>Downloads url through a queue on repo; returns the file and the failure, if any.</summary>
        private static (IDownloadedFile, Exception) Download(IDownloadRepository repo, string url)
        {
            var queue = new DownloadQueue(repo, true, true);
            var done = new ManualResetEventSlim();
            Exception error = null;
            queue.DownloadCompleted += (s, e) => done.Set();
            queue.DownloadFailed += (s, e) => { error = e.Error; done.Set(); };
            IDownloadedFile file = repo.AddFile(new FileModel { Id = 7, Url = url });
            queue.Enqueue(file);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return (file, error);
        }

        [Theory]
        [InlineData("memory")]
        [InlineData("filesystem")]
        [InlineData("encrypted")]
        public void DownloadQueue_StoresFileReadBackEqual_ThenCopyAndSwap(string kind)
        {
            IDownloadRepository repo = NewRepository(kind);
            using (var source = new Loopback(c => Payload))
            {
                var (file, error) = Download(repo, source.Url + "/files/7");
                Assert.Null(error);
                Assert.Equal((DownloadState.COMPLETE, 100), (file.State, file.ProgressPct));
                Assert.Equal(Payload, ReadBack(repo, file));

                IDownloadedFile copy = repo.CopyFile(file, "copy");
                Assert.Equal(DownloadState.COMPLETE, copy.State);
                Assert.Equal(Payload, ReadBack(repo, copy));
                if (kind == "encrypted") // each stored file has its own IV, so equal content is stored unequal
                {
                    var stored = Directory.GetFiles(((FileSystemRepository)repo).BaseDirectoryPath).Select(File.ReadAllBytes).ToArray();
                    Assert.NotEqual(stored[0], stored[1]);
                }

                if (kind == "memory") return; // in memory the content lives on the file object: nothing to swap
                IDownloadedFile other = repo.AddFile("other", file.FileModel);
                repo.OpenWrite(other).Write(new byte[] { 1, 2, 3 }, 0, 3);
                repo.CloseStream(other);
                repo.SwapFile(file, other);
                Assert.Equal(new byte[] { 1, 2, 3 }, ReadBack(repo, file));
                Assert.Equal(Payload, ReadBack(repo, other));
                // copying the short content onto the longer copy leaves nothing of the old content
                Assert.Equal(new byte[] { 1, 2, 3 }, ReadBack(repo, repo.CopyFile(file, "copy")));
            }
        }

        [Fact]
        public void DownloadQueue_CompletesWithoutContentLength()
        {
            IDownloadRepository repo = NewRepository("encrypted");
            using (var source = new Loopback(c => { c.Response.SendChunked = true; return Payload; }))
            {
                var (file, error) = Download(repo, source.Url + "/files/7");
                Assert.Null(error);
                Assert.Equal((DownloadState.COMPLETE, 0), (file.State, file.ProgressPct));
                Assert.Equal(Payload, ReadBack(repo, file));
            }
        }

        [Fact]
        public void DownloadQueue_StoresLargeFile()
        {
            // Loopback delivers faster than the 1 KB reads take it, so many reads complete at once.
            IDownloadRepository repo = NewRepository("filesystem");
            using (var source = new Loopback(c => new byte[64 * 1024 * 1024]))
            {
                var (file, error) = Download(repo, source.Url + "/files/7");
                Assert.Equal((null, DownloadState.COMPLETE, 100), (error, file.State, file.ProgressPct));
            }
        }

        [Theory]
        [InlineData("memory")]
        [InlineData("filesystem")]
        [InlineData("encrypted")]
        public void CopyFile_OfFileWithoutContent_GivesEmptyCompleteCopy(string kind)
        {
            IDownloadRepository repo = NewRepository(kind);
            IDownloadedFile copy = repo.CopyFile(repo.AddFile(new FileModel { Id = 3, Url = "http://host/f" }), "copy");
            Assert.Equal(DownloadState.COMPLETE, copy.State);
            Assert.Empty(ReadBack(repo, copy));
        }

        [Fact]
        public void DownloadQueue_ReportsFailedDownload()
        {
            using (var source = new Loopback(c => { c.Response.StatusCode = 404; return new byte[0]; }))
            {
                var (file, error) = Download(new MemoryRepository("m"), source.Url + "/missing");
                Assert.NotNull(error);
                Assert.Equal(DownloadState.ERRORED, file.State);
            }
        }

        [Fact]
        public void Encryptors_RoundTrip()
        {
            // AES makes its key and IV on first use and keeps them for decrypting.
            var aes = new AesEncryptor();
            var sealedAes = new MemoryStream();
            using (Stream s = aes.GetEncryptorStream(sealedAes)) s.Write(Payload, 0, Payload.Length);
            var openedAes = new MemoryStream();
            aes.Decrypt(new MemoryStream(sealedAes.ToArray()), openedAes);

            // Rijndael takes a given key and IV.
            var rijndael = new RijndaelEncryptor { Key = Enumerable.Repeat((byte)3, 32).ToArray(), IV = Enumerable.Repeat((byte)5, 16).ToArray() };
            var sealedR = new MemoryStream();
            rijndael.Encrypt(new MemoryStream(Payload), sealedR);
            var openedR = new MemoryStream();
            rijndael.Decrypt(new MemoryStream(sealedR.ToArray()), openedR);

            Assert.NotEqual(Payload, sealedAes.ToArray().Take(Payload.Length));
            Assert.Equal(Payload, openedAes.ToArray());
            Assert.NotEqual(Payload, sealedR.ToArray().Take(Payload.Length));
            Assert.Equal(Payload, openedR.ToArray());
        }

        [Fact]
        public void Preconditions_AreEnforced()
        {
            var repo = new MemoryRepository("m");
            IDownloadedFile file = repo.AddFile(new FileModel { Id = 1, Url = "http://host/f" });
            Assert.Throws<ArgumentNullException>(() => new RijndaelEncryptor().Encrypt(new MemoryStream(), new MemoryStream()));
            Assert.Throws<ArgumentNullException>(() => new RijndaelEncryptor { Key = new byte[32], IV = new byte[16] }.Decrypt(null, new MemoryStream()));
            Assert.Throws<ArgumentException>(() => new FileSystemRepository("fs", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            Assert.Throws<ArgumentNullException>(() => repo.AddFile(null));
            Assert.Throws<ArgumentNullException>(() => repo.AddFile("2", new FileModel { Id = 2 }));
            Assert.Throws<ArgumentNullException>(() => repo.SwapFile(file, null));
            var queue = new DownloadQueue(repo, false, false);
            Assert.Throws<ArgumentNullException>(() => queue.Remove(new FileModel { Id = 1 }));
            Assert.Throws<ArgumentOutOfRangeException>(() => queue.Remove(new FileModel { Id = 0, Url = "http://host/f" }));
        }
    }
}
