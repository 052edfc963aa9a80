using System.IO;
using System.Security.Cryptography;

namespace FileStreaming.Encryption
{
    /// <summary>
    /// Symmetric stream encryption with a caller-provided key and initialization vector.
    /// </summary>
    public interface IEncryptor
    {
        /// <summary>
        /// Gets or sets the initialization vector for the encryption.
        /// </summary>
        byte[] IV { get; set; }

        /// <summary>
        /// Gets or sets the key for the encryption.
        /// </summary>
        byte[] Key { get; set; }

        /// <summary>
        /// Encryption call transforms an input stream into an encrypted stream using provided key and iv.
        /// </summary>
        /// <param name="inputStream">Stream to encrypt.</param>
        /// <param name="outputStream">Resulting encrypted stream.</param>
        void Encrypt(Stream inputStream, Stream outputStream);

        /// <summary>
        /// Decryption call transforms an input encyrpted stream into an unencrypted stream using provided key and iv.
        /// </summary>
        /// <param name="inputStream">Encrypted stream to decrypt.</param>
        /// <param name="outputStream">Resulting unencrypted stream.</param>
        void Decrypt(Stream inputStream, Stream outputStream);

        /// <summary>
        /// Creates an encryption stream from the output stream and the provide key and iv.
        /// </summary>
        /// <param name="outputStream">Input stream to be encrypted.</param>
        /// <returns>Returns a crypto stream that encyrpts the input stream.</returns>
        CryptoStream GetEncryptorStream(Stream outputStream);

        /// <summary>
        /// Creates an decryption stream from the input stream and the provide key and iv.
        /// </summary>
        /// <param name="inputStream">Input stream to be decrypted.</param>
        /// <returns>Returns a crypto stream that decrypts the input stream.</returns>
        CryptoStream GetDecryptorStream(Stream inputStream);
    }
}
