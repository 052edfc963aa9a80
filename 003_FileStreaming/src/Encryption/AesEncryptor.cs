/*
 * AES encryptor: every transform comes from a fresh AesManaged instance built from the current Key
 * and IV.
 */
using System.Security.Cryptography;

namespace FileStreaming.Encryption
{
    public class AesEncryptor : BaseEncryptor
    {
        protected override ICryptoTransform CreateEncryptor()
        {
            return GetAesManagedInstance().CreateEncryptor();
        }

        protected override ICryptoTransform CreateDecryptor()
        {
            return GetAesManagedInstance().CreateDecryptor();
        }

        /// <summary>
        /// Encrypt and Decrypt are a first use too: a missing key and IV are made before the check.
        /// </summary>
        protected override void CheckKeys()
        {
            GetAesManagedInstance().Dispose();
            base.CheckKeys();
        }

        /// <summary>
        /// A missing Key or IV is generated and stored back on this object, so the first call fixes
        /// them and every later transform reuses the same pair. Each call returns a new instance,
        /// which the caller owns.
        /// </summary>
        protected virtual AesManaged GetAesManagedInstance()
        {
            AesManaged aes = new AesManaged();
            if (this.Key == null)
            {
                aes.GenerateKey();
                this.Key = aes.Key;
            }
            else
            {
                aes.Key = this.Key;
            }

            if (this.IV == null)
            {
                aes.GenerateIV();
                this.IV = aes.IV;
            }
            else
            {
                aes.IV = this.IV;
            }

            return aes;
        }
    }
}
