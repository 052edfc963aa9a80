using System;
using System.IO;
using Commons.Utils;
using FileStreaming.Download;
using FileStreaming.Encryption;
using Model.JobRelease;

namespace FileStreaming.FileSystem
{
    /// <summary>
    /// Stores files on disk encrypted with one encryptor instance shared by every file, so all
    /// files share its key and IV.
    /// </summary>
    public class EncryptedRepository<T> : FileSystemRepository where T : IEncryptor, new()
    {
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

        protected override Stream OpenWriteStream(Guid guid, IDownloadedFile file)
        {
            Stream fileStream;
            EncryptedFile efile = file as EncryptedFile;
            if (efile != null)
            {
                // The disk stream is opened first and wrapped; the caller receives the wrapper,
                // which is also set as the file's stream.
                Stream rawStream = base.OpenWriteStream(guid, file);
                efile.ActualStream = rawStream;
                fileStream = this.KeyGenEncryptor.GetEncryptorStream(rawStream);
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
                fileStream = this.KeyGenEncryptor.GetEncryptorStream(rawStream);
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
                // Reading wraps the disk stream in a decryptor built from the same shared key and
                // IV used for writing.
                fileStream = this.KeyGenEncryptor.GetDecryptorStream(rawStream);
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
        /// Errors are logged, not rethrown, and the stream reference is always cleared.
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
                }
                finally
                {
                    efile.UpdateFileStream(null);
                }
            }
            else
            {
                base.CloseStream(dFile);
            }
        }
    }
}
