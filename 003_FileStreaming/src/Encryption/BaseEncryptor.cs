/*
 * Shared encryption flow for IEncryptor: Encrypt and Decrypt check the key, IV and both streams,
 * then copy everything through a CryptoStream built on the subclass's transform.
 * GetEncryptorStream and GetDecryptorStream return the wrapper instead, so the caller controls the
 * copying and must close the wrapper to finish. Key and IV are plain properties set by the caller
 * or by a subclass.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FileStreaming.Encryption
{
    public abstract class BaseEncryptor : IEncryptor
    {
        public byte[] IV { get; set; }
        public byte[] Key { get; set; }
        protected abstract ICryptoTransform CreateEncryptor();
        protected abstract ICryptoTransform CreateDecryptor();

        public void Encrypt(Stream inputStream, Stream outputStream)
        {
            CheckParameters(inputStream, outputStream);

            // Disposing the CryptoStream writes the final padded block and also closes
            // outputStream.
            using (CryptoStream encryptor = new CryptoStream(outputStream, CreateEncryptor(), CryptoStreamMode.Write))
            {
                inputStream.CopyTo(encryptor);
            }
        }

        /// <summary>
        /// Runs no parameter or key checks; closing the returned stream flushes the final block and
        /// closes outputStream.
        /// </summary>
        public CryptoStream GetEncryptorStream(Stream outputStream)
        {
            return new CryptoStream(outputStream, CreateEncryptor(), CryptoStreamMode.Write);
        }

        public CryptoStream GetDecryptorStream(Stream inputStream)
        {
            return new CryptoStream(inputStream, CreateDecryptor(), CryptoStreamMode.Read);
        }

        public void Decrypt(Stream inputStream, Stream outputStream)
        {
            CheckParameters(inputStream, outputStream);

            // Disposing the decryptor closes inputStream as well.
            using (CryptoStream decryptor = new CryptoStream(inputStream, CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (StreamReader reader = new StreamReader(decryptor))
                {
                    decryptor.CopyTo(outputStream);
                }
            }
        }

        /// <summary>
        /// Both values must be non-null and non-empty.
        /// </summary>
        protected virtual void CheckKeys()
        {
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Nulled Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Nulled IV");
        }

        protected void CheckParameters(Stream inputStream, Stream outputStream)
        {
            CheckKeys();

            if (inputStream == null)
                throw new ArgumentNullException("Nulled inputStream");
            if (outputStream == null)
                throw new ArgumentNullException("Nulled outputStream");
        }
    }
}
