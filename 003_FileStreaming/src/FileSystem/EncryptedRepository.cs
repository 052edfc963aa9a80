using System;
using System.IO;
using System.Security.Cryptography;
using Commons.Utils;
using FileStreaming.Download;
using FileStreaming.Encryption;
using Model.JobRelease;

namespace FileStreaming.FileSystem
{
    /// <summary>
    /// Stores files on disk encrypted with one encryptor instance shared by every file, so all
    /// files share its key; each file gets a fresh random IV, stored as its first IvLength bytes.
    /// </summary>
    public class EncryptedRepository<T> : FileSystemRepository where T : IEncryptor, new()
    {
        // The AES block size.
        private const int IvLength = 16;

        protected T KeyGenEncryptor;
        protected T GetEncryptorInstance()
        {
            return new T();
        }

        public EncryptedRepository(string name, string basePathDir)
            : base(name, basePathDir)
        {
            KeyGenEncryptor = GetEncryptorInstance();
        }

        protected override IDownloadedFile CreateDownloadedFile(string id, FileModel fileModel)
        {
            return new EncryptedFile(id, this, fileModel);
        }

        /// <summary>
        /// Writes a fresh random IV at the start of the disk stream and wraps the stream in an
        /// encryptor built from it and the shared key.
        /// </summary>
        private Stream EncryptWithNewIV(Stream rawStream)
        {
            lock (StateThreadSafety)
            {
                this.KeyGenEncryptor.IV = RandomNumberGenerator.GetBytes(IvLength);
                rawStream.Write(this.KeyGenEncryptor.IV, 0, IvLength);
                return this.KeyGenEncryptor.GetEncryptorStream(rawStream);
            }
        }

        protected override Stream OpenWriteStream(Guid guid, IDownloadedFile file)
        {
            Stream fileStream;
            EncryptedFile efile = file as EncryptedFile;
            if (efile != null)
            {
                // The disk stream is opened first, given the file's new IV and wrapped; the caller
                // receives the wrapper, which is also set as the file's stream.
                Stream rawStream = base.OpenWriteStream(guid, file);
                efile.ActualStream = rawStream;
                fileStream = EncryptWithNewIV(rawStream);
                efile.UpdateFileStream(fileStream);
            }
            else
            {
                fileStream = base.OpenWriteStream(guid, file);
            }

            return fileStream;
        }

        protected override Stream CreateWriteStream(Guid guid, IDownloadedFile file)
        {
            Stream fileStream;
            EncryptedFile efile = file as EncryptedFile;
            if (efile != null)
            {
                Stream rawStream = base.CreateWriteStream(guid, file);
                efile.ActualStream = rawStream;
                fileStream = EncryptWithNewIV(rawStream);
                efile.UpdateFileStream(fileStream);
            }
            else
            {
                fileStream = base.CreateWriteStream(guid, file);
            }

            return fileStream;
        }

        protected override Stream OpenReadStream(Guid guid, IDownloadedFile file)
        {
            Stream fileStream;
            EncryptedFile efile = file as EncryptedFile;
            if (efile != null)
            {
                Stream rawStream = base.OpenReadStream(guid, file);
                efile.ActualStream = rawStream;
                // Reading takes the file's IV from its first bytes and wraps the rest of the disk
                // stream in a decryptor built from it and the shared key.
                byte[] iv = new byte[IvLength];
                rawStream.ReadExactly(iv, 0, IvLength);
                lock (StateThreadSafety)
                {
                    this.KeyGenEncryptor.IV = iv;
                    fileStream = this.KeyGenEncryptor.GetDecryptorStream(rawStream);
                }
                efile.UpdateFileStream(fileStream);
            }
            else
            {
                fileStream = base.OpenReadStream(guid, file);
            }

            return fileStream;
        }

        /// <summary>
        /// Closing the crypto wrapper flushes its final block and closes the disk stream under it.
        /// Errors are logged and rethrown, so a file whose last block was not written is not taken
        /// as stored; both stream references are always cleared, so a second close does nothing.
        /// </summary>
        public override void CloseStream(IDownloadedFile dFile)
        {
            EncryptedFile efile = dFile as EncryptedFile;
            if (efile != null && efile.ActualStream != null)
            {
                try
                {
                    efile.FileStream.Close();
                }
                catch (Exception ex)
                {
                    Logger.Write(ex);
                    throw;
                }
                finally
                {
                    efile.UpdateFileStream(null);
                    efile.ActualStream = null;
                }
            }
            else
            {
                base.CloseStream(dFile);
            }
        }
    }
}
