/*
 * Rijndael encryptor: each transform comes from a new RijndaelManaged built from the current Key
 * and IV. Nothing is generated here, so both must be set before use.
 */
using System.Security.Cryptography;

namespace FileStreaming.Encryption
{
    public class RijndaelEncryptor : BaseEncryptor
    {
        protected override ICryptoTransform CreateEncryptor()
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = this.Key,
                IV = this.IV
            };
            return rm.CreateEncryptor();
        }

        protected override ICryptoTransform CreateDecryptor()
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = this.Key,
                IV = this.IV
            };
            return rm.CreateDecryptor();
        }
    }
}
