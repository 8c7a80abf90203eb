using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace SolneDor.Base.Cryptography
{
    /// <summary>
    /// The counterpart of AesEncryption: AES-GCM with a 128-bit tag, the IV in front of the ciphertext.
    /// </summary>
    public class AesDecryption
    {
        private const int IvLength = 16;

        private readonly KeyParameter _key;

        public AesDecryption(KeyParameter key)
        {
            _key = key;
        }

        public AesDecryption(byte[] key)
        {
            _key = new KeyParameter(key);
        }

        /// <summary>
        /// Decrypts what AesEncryption.Encrypt(byte[]) wrote: 16 IV bytes, then the ciphertext with its tag. A wrong key
        /// or changed data fails the tag check and throws.
        /// </summary>
        public byte[] DecryptWithPrependedIv(byte[] data)
        {
            var iv = new byte[IvLength];
            System.Buffer.BlockCopy(data, 0, iv, 0, IvLength);
            var encrypted = new byte[data.Length - IvLength];
            System.Buffer.BlockCopy(data, IvLength, encrypted, 0, encrypted.Length);
            return Decrypt(iv, encrypted);
        }

        private byte[] Decrypt(byte[] iv, byte[] encryptedBytes)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(false, new AeadParameters(_key, 128, iv, new byte[0]));

            var output = new byte[cipher.GetOutputSize(encryptedBytes.Length)];
            var length = cipher.ProcessBytes(encryptedBytes, 0, encryptedBytes.Length, output, 0);
            cipher.DoFinal(output, length);
            return output;
        }
    }
}
