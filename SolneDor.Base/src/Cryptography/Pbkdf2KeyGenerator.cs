/*
 * Derives a 32-byte AES key parameter from a password and salt with PBKDF2 over HMAC-SHA256 and
 * 65536 iterations. CreateKey converts the password to UTF-8 and hands it to the private routine,
 * which builds the output one hash-sized block at a time, copies the requested length and zeroes
 * its intermediate buffers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;

namespace SolneDor.Base.Cryptography
{
    public class Pbkdf2KeyGenerator
    {
        /// <summary>
        /// Derives an encryption key from a password and a salt value.
        /// </summary>
        /// <param name="password">Password to derive from.</param>
        /// <param name="salt">Salt to derive from.</param>
        /// <returns>The derived key.</returns>
        public KeyParameter CreateKey(string password, byte[] salt)
        {
            // The same password and salt always give the same key, so callers must keep the salt
            // to derive it again.
            var utf8Password = Encoding.UTF8.GetBytes(password);

            return new KeyParameter(Pbkdf2Sha256GetBytes(32,
                utf8Password, 
                salt, 65536));
        }

        private byte[] Pbkdf2Sha256GetBytes(int decryptionKeyLength, byte[] password, byte[] salt, int iterationCount)
        {
            using (var hmac = new HMACSHA256(password))
            {
                // init
                int hashLength = hmac.HashSize / 8;
                // Rounds the byte length up for hash sizes not divisible by 8; SHA-256 gives
                // exactly 32.
                if ((hmac.HashSize & 0x7) != 0)
                {
                    hashLength++;
                }
                // Block count is the ceiling of key length over hash length: 32 / 32 = 1 with no
                // remainder, so one block here.
                int keyLengthBlocks = decryptionKeyLength / hashLength;
                // Rejects negative lengths and lengths over (2^32 - 1) times the hash length, the
                // limit of the 4-byte block counter.
                if (decryptionKeyLength > (0xFFFFFFFFL * hashLength) || decryptionKeyLength < 0)
                {
                    throw new ArgumentOutOfRangeException("decryptionKeyLength");
                }
                if (decryptionKeyLength % hashLength != 0)
                {
                    keyLengthBlocks++;
                }

                // compute
                var extendedSalt = new byte[salt.Length + 4];
                Buffer.BlockCopy(salt, 0, extendedSalt, 0, salt.Length);

                using (var memoryStream = new MemoryStream())
                {
                    for (int i = 0; i < keyLengthBlocks; i++)
                    {
                        // Appends the 1-based block index as four big-endian bytes, e.g. 00 00 00
                        // 01 for the first block.
                        extendedSalt[salt.Length] = (byte)(((i + 1) >> 24) & 0xFF);
                        extendedSalt[salt.Length + 1] = (byte)(((i + 1) >> 16) & 0xFF);
                        extendedSalt[salt.Length + 2] = (byte)(((i + 1) >> 8) & 0xFF);
                        extendedSalt[salt.Length + 3] = (byte)(((i + 1)) & 0xFF);

                        byte[] h1 = hmac.ComputeHash(extendedSalt);
                        // Clears the index bytes after the first HMAC; the next block writes fresh
                        // ones.
                        Array.Clear(extendedSalt, salt.Length, 4);

                        byte[] u = h1;
                        // u starts as the first HMAC result and absorbs each later HMAC by XOR,
                        // 65535 more rounds for 65536 iterations.
                        for (int j = 1; j < iterationCount; j++)
                        {
                            h1 = hmac.ComputeHash(h1);
                            for (int k = 0; k < u.Length; k++)
                            {
                                u[k] ^= h1[k];
                            }
                        }

                        memoryStream.Write(u, 0, u.Length);

                        Array.Clear(h1, 0, h1.Length);
                        Array.Clear(u, 0, u.Length);
                    }

                    // Generate key
                    var decryptionKey = new byte[decryptionKeyLength];
                    memoryStream.Position = 0;
                    memoryStream.Read(decryptionKey, 0, decryptionKeyLength);

                    // reset stream
                    memoryStream.Position = 0;
                    // Overwrites the intermediate bytes with zeros before the stream is disposed.
                    for (long i = 0; i < memoryStream.Length; i++)
                    {
                        memoryStream.WriteByte(0);
                    }

                    Array.Clear(extendedSalt, 0, extendedSalt.Length);
                    return decryptionKey;
                }
            }
        }
    }
}
