/*
 * Encrypts and decrypts byte arrays with AES under a password, and computes SHA-256 hashes.
 * Encrypt and Decrypt both get their key material from CreateKeyAndIV. That method hashes the
 * UTF-8 password and splits the 32-byte digest into a key and an IV. The same password therefore
 * always gives the same key and IV, and Decrypt only reverses Encrypt when it is given the
 * identical password string.
 */
namespace SolneDor.DataAccess.ImageExport
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public static class Cryptography
    {
        /// <summary>
        /// Writes the whole input through an encrypting CryptoStream into memory. With the
        /// provider's default CBC mode and PKCS7 padding, the output is rounded up to whole 16-byte
        /// blocks, so 20 plain bytes become 32 encrypted bytes.
        /// </summary>
        public static byte[] Encrypt(byte[] plain, string pass)
        {
            byte[] key, iv;
            CreateKeyAndIV(pass, out key, out iv);

            MemoryStream memStream = null;
            CryptoStream encStream = null;
            AesCryptoServiceProvider aes = null;
            try
            {
                aes = new AesCryptoServiceProvider();
                aes.Key = key;
                aes.IV = iv;
                var aesEncryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                memStream = new MemoryStream();
                encStream = new CryptoStream(memStream, aesEncryptor, CryptoStreamMode.Write);
                encStream.Write(plain, 0, plain.Length);
            }
            finally
            {
                if (encStream != null) encStream.Close();
                if (memStream != null) memStream.Close();
                if (aes != null) aes.Clear();
            }

            // The result is read only after the finally block has closed the CryptoStream, because
            // closing it flushes the final padded block. ToArray still works on a closed
            // MemoryStream.
            return memStream.ToArray();
        }

        /// <summary>
        /// Reads the decrypted data in 4096-byte chunks until Read returns 0 and collects it in a
        /// separate output stream. A wrong password or damaged input typically raises a
        /// CryptographicException during the reads. That exception reaches the caller after the
        /// finally block has released the streams.
        /// </summary>
        public static byte[] Decrypt(byte[] encrypted, string pass)
        {
            byte[] key, iv;
            CreateKeyAndIV(pass, out key, out iv);

            MemoryStream memStream = null;
            CryptoStream decryptStream = null;
            AesCryptoServiceProvider aes = null;
            MemoryStream output = null;
            byte[] decrypted;
            try
            {
                aes = new AesCryptoServiceProvider();
                aes.Key = key;
                aes.IV = iv;
                var aesDecryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                memStream = new MemoryStream(encrypted);
                decryptStream = new CryptoStream(memStream, aesDecryptor, CryptoStreamMode.Read);
                output = new MemoryStream();
                var buffer = new byte[4096];
                int read;
                while ((read = decryptStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    output.Write(buffer, 0, read);
                }
                decrypted = output.ToArray();
            }
            finally
            {
                if (decryptStream != null) decryptStream.Close();
                if (memStream != null) memStream.Close();
                if (aes != null) aes.Clear();
                if (output != null) output.Close();
            }

            return decrypted;
        }

        public static byte[] CalculateHash(string text)
        {
            return CalculateHash(Encoding.UTF8.GetBytes(text));
        }

        public static byte[] CalculateHash(byte[] data)
        {
            var digest = new SHA256Managed();
            return digest.ComputeHash(data);
        }

        private static void CreateKeyAndIV(string pass, out byte[] key, out byte[] iv)
        {
            // The 32-byte SHA-256 digest supplies both values: bytes 0 to 15 become the 16-byte
            // AES key and bytes 16 to 31 the IV.
            var hashInput = CalculateHash(pass);
            key = new byte[16];
            iv = new byte[16];
            Array.Copy(hashInput, key, 16);
            Array.Copy(hashInput, 16, iv, 0, 16);
        }
    }
}
