/*
 * Encrypts with AES-GCM via BouncyCastle, using a 128-bit tag and no associated data; the
 * one-argument Encrypt draws a random 16-byte IV, runs the two-argument overload and prepends the
 * IV.
 */
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SolneDor.Base.Cryptography
{
    public class AesEncryption
    {
        private readonly KeyParameter _key;

        public AesEncryption(KeyParameter key)
        {
            _key = key;
        }

        public AesEncryption(byte[] key)
        {
            _key = new KeyParameter(key);
        }

        public byte[] Encrypt(byte[] inputBytes)
        {
            var iv = new byte[16];
            new Org.BouncyCastle.Security.SecureRandom().NextBytes(iv);

            var encryptedData = Encrypt(iv, inputBytes);

            // Output is IV then ciphertext with its 16-byte tag: a 10-byte input gives 26
            // encrypted bytes plus the IV, 42 in all.
            var result = new byte[encryptedData.Length + 16];
            System.Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
            System.Buffer.BlockCopy(encryptedData, 0, result, iv.Length, encryptedData.Length);
            return result;
        }

        public byte[] Encrypt(byte[] iv, byte[] inputBytes)
        {
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(_key, 128, iv, new byte[0]);

            cipher.Init(true, parameters);

            var encryptedBytes = new byte[cipher.GetOutputSize(inputBytes.Length)];
            var returnLen = cipher.ProcessBytes(inputBytes, 0, inputBytes.Length, encryptedBytes, 0);
            // DoFinal appends the tag after the ciphertext bytes written by ProcessBytes.
            cipher.DoFinal(encryptedBytes, returnLen);

            return encryptedBytes;
        }
    }
}
