/*
 * Wraps .NET cryptography for byte buffers: DES and AES-128 in CBC mode, Windows DPAPI protection
 * for strings, MD5, SHA-256 and SHA-512 hashing, hex formatting and a length-tagged padding
 * scheme. The cipher and DPAPI methods report success as 0 and failure as -1 and hand results back
 * through out parameters. DES calls run through Crypt, which streams data through a transform,
 * while AES calls transform in one step. Overloads without an IV pass a freshly allocated IV of
 * the cipher's block length. Shared hash instances are locked because a HashAlgorithm object must
 * not be used by two threads at once.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SolneDor.Base
{
    /// <summary>
    /// The service is used to encrypt and decrypt data from authentication protocols.
    /// From the point of view of this class the data is of no interest, what it
    /// represents.
    /// </summary>
    public sealed class CryptUtils
    {
        #region Member variables

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CryptUtils));

        /// <summary>
        /// Optional entropy passed to both Protect and Unprotect; data protected with one value can
        /// only be unprotected with the same value, so changing it makes already stored data
        /// unreadable.
        /// </summary>
        private static readonly byte[] Entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Shared instance; CreateMD5(byte[]) locks on it before hashing.
        /// </summary>
        private static readonly MD5 MD5 = new MD5CryptoServiceProvider();
        /// <summary>
        /// Guards HashAlgorithmSha512 through a separate lock object.
        /// </summary>
        private static readonly object HashAlgorithmSha512Lock = new object();
        private static readonly SHA512 HashAlgorithmSha512 = SHA512.Create();

        /// <summary>
        /// Source of the filler bytes in AddPadding; public, so other code draws from the same
        /// generator.
        /// </summary>
        public static readonly Random Rnd = new Random();
        #endregion

        /// <summary>
        /// Pushes input through the transform via a CryptoStream that writes into a memory buffer.
        /// FlushFinalBlock emits the last block; without it the output would lack that block.
        /// Returns 0 with the result in output, or -1 with output left empty if the transform
        /// throws, for example when a cipher without padding gets input that is not a whole number
        /// of blocks.
        /// </summary>
        public static int Crypt(ICryptoTransform transform, byte[] input, out byte[] output)
        {
            output = System.Array.Empty<byte>();

            MemoryStream ms = new MemoryStream(input.Length);
            CryptoStream cs = null;
            try
            {
                cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
                cs.Write(input, 0, input.Length);
                cs.FlushFinalBlock();
                ms.Flush();

                output = ms.ToArray();
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                if (cs != null)
                {
                    // Closing the CryptoStream also closes the memory stream beneath it; the
                    // result was already copied out before this.
                    cs.Close();
                }
            }

            return 0;
        }

        public static int DecryptDES(byte[] key, byte[] cipher, out byte[] plain)
        {
            plain = System.Array.Empty<byte>();
            // Delegates with a new 8-byte IV, the DES block size.
            return DecryptDES(key, new byte[8], cipher, out plain);
        }

        public static int DecryptDES(byte[] key, byte[] iv, byte[] cipher, out byte[] plain)
        {
            plain = System.Array.Empty<byte>();

            ICryptoTransform trans;
            try
            {
                // No padding: the cipher length must be a multiple of 8, and any padding the
                // sender added stays in plain for the caller to strip, for example with
                // RemovePadding when the data was built with AddPadding.
                trans = (new DESCryptoServiceProvider
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.None
                }).CreateDecryptor(key, iv);
            }
            catch (Exception)
            {
                // Key or IV sizes that DES rejects make CreateDecryptor throw; this is reported as
                // -1.
                return -1;
            }

            return Crypt(trans, cipher, out plain);
        }

        public static int EncryptDES(byte[] key, byte[] plain, out byte[] cipher)
        {
            cipher = System.Array.Empty<byte>();
            return EncryptDES(key, new byte[8], plain, out cipher);
        }

        public static int EncryptDES(byte[] key, byte[] iv, byte[] plain, out byte[] cipher)
        {
            cipher = System.Array.Empty<byte>();

            ICryptoTransform trans;
            try
            {
                // plain must already be a multiple of 8 bytes, for instance through AddPadding(8,
                // data); otherwise Crypt returns -1.
                trans = (new DESCryptoServiceProvider
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.None
                }).CreateEncryptor(key, iv);
            }
            catch (Exception)
            {

                return -1;
            }

            return Crypt(trans, plain, out cipher);
        }

        public static int EncryptAES128(byte[] key, byte[] plain, out byte[] cipher)
        {
            cipher = System.Array.Empty<byte>();
            // Delegates with a new 16-byte IV, the AES block size.
            return EncryptAES128(key, new byte[16], plain, out cipher);
        }

        public static int EncryptAES128(byte[] key, byte[] iv, byte[] plain, out byte[] cipher)
        {
            cipher = System.Array.Empty<byte>();

            // PKCS7 padding lets plain be any length, and the cipher grows to the next multiple of
            // 16 above it: 20 bytes give 32, and 16 bytes also give 32. Key and IV must both be 16
            // bytes.
            AesCryptoServiceProvider cryptoService = new AesCryptoServiceProvider
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128,
                Key = key,
                IV = iv
            };

            try
            {
                cipher = cryptoService.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            }
            catch (Exception)
            {
                // On failure cipher becomes null, not the empty array set above.
                cipher = null;
                return -1;
            }

            return 0;
        }

        public static int DecryptAES128(byte[] key, byte[] cipher, out byte[] plain)
        {
            plain = System.Array.Empty<byte>();
            return DecryptAES128(key, new byte[16], cipher, out plain);
        }

        public static int DecryptAES128(byte[] key, byte[] iv, byte[] cipher, out byte[] plain)
        {
            plain = System.Array.Empty<byte>();

            AesCryptoServiceProvider cryptoService = new AesCryptoServiceProvider
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128,
                Key = key,
                IV = iv
            };

            try
            {
                // A failed padding check, as from a wrong key or altered data, throws here and
                // yields -1 with plain set to null.
                plain = cryptoService.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
            }
            catch (Exception)
            {
                plain = null;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Encodes the string as UTF-8 and protects it with DPAPI in CurrentUser scope, so only the
        /// same Windows user can unprotect it; returns 0, or -1 after logging the exception.
        /// </summary>
        public static int EncryptWindows(string plain, out byte[] cipher)
        {
            int retVal = 0;
            cipher = System.Array.Empty<byte>();

            try
            {
                byte[] plainData = System.Text.Encoding.UTF8.GetBytes(plain);
                cipher = ProtectedData.Protect(plainData, Entropy, DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                retVal = -1;
                Log.Info("EncryptWindows", "Exception encrypting data: " + ex.Message + " " + ex.Source + " " +  ex.StackTrace);
            }

            return retVal;
        }

        /// <summary>
        /// Reverses EncryptWindows with the same entropy and scope, then decodes UTF-8; data
        /// protected by another user or with other entropy gives -1.
        /// </summary>
        public static int DecryptWindows(byte[] cipher, out string plain)
        {
            int retVal = 0;
            plain = string.Empty;

            try
            {
                byte[] plainData = ProtectedData.Unprotect(cipher, Entropy, DataProtectionScope.CurrentUser);
                plain = System.Text.Encoding.UTF8.GetString(plainData);
            }
            catch (Exception ex)
            {
                retVal = -1;
                Log.Info("DecryptWindows", "Exception encrypting data: " + ex.Message + " " + ex.Source + " " + ex.StackTrace);
            }

            return retVal;
        }

        public static string CreateMD5(string str)
        {
            // Hex form of the MD5 hash of the UTF-8 bytes of str.
            return StringUtils.ByteArrayToStringHex(CreateMD5AsByteArray(str));
        }

        public static byte[] CreateMD5(byte[] data)
        {
            byte[] ret;
            lock (MD5)
            {
                ret = MD5.ComputeHash(data);
            }

            return ret;
        }

        public static byte[] CreateMD5AsByteArray(string str)
        {
            return CreateMD5(StringToByteArrayUTF8(str));
        }

        public static byte[] StringToByteArrayUTF8(string str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        public static byte[] CreateSha256AsByteArray(byte[] data)
        {
            // Creates a fresh SHA-256 instance on each call, so no lock is needed here.
            return SHA256.Create().ComputeHash(data);
        }

        public static byte[] CreateSha512AsByteArray(byte[] data)
        {
            byte[] hash;

            lock (HashAlgorithmSha512Lock)
            {
                hash = HashAlgorithmSha512.ComputeHash(data);
            }

            return hash;
        }

        public static string CreateHashFromSaltAndPass(string salt, string pass)
        {
            // The salt is placed before the password before UTF-8 encoding and SHA-512, so the
            // same salt and password always give the same string.
            return StringUtils.ByteArrayToStringHex(CreateSha512AsByteArray(System.Text.Encoding.UTF8.GetBytes(salt + pass)));
        }

        /// <summary>
        /// Appends between 1 and align random bytes so the length becomes a multiple of align, and
        /// stores the pad length in the last byte. Example: align 8 with 13 bytes gives 13 % 8 = 5,
        /// so 3 bytes are added, the last being 3, for 16 in all. An input that is already aligned,
        /// such as 16 bytes, gets a full 8 more. Because the length is cast to byte, RemovePadding
        /// reads it back correctly only for align up to 255.
        /// </summary>
        public static byte[] AddPadding(int align, byte[] original)
        {
            int len = align - (original.Length%align);
            byte[] pad = new byte[len];
            Rnd.NextBytes(pad);
            pad[pad.Length - 1] = (byte) len;
            byte[] padded = new byte[original.Length + pad.Length];
            Array.Copy(original, padded, original.Length);
            Array.Copy(pad, 0, padded, original.Length, pad.Length);
            return padded;
        }

        public static byte[] RemovePadding(byte[] buffer)
        {
            // Takes the last byte as the pad length: in the 16-byte example above it reads 3 and
            // keeps 13 bytes.
            byte padlen = buffer[buffer.Length - 1];
            byte[] ret = new byte[buffer.Length - padlen];
            Array.Copy(buffer, ret, ret.Length);
            return ret;
        }

        public static string CreateSha512AsString(string data)
        {
            // Unlike CreateHashFromSaltAndPass, this formats the hash through GetStringFromHash.
            return GetStringFromHash(CreateSha512AsByteArray(System.Text.Encoding.UTF8.GetBytes(data)));
        }

        public static string GetStringFromHash(byte[] hash)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (var t in hash)
            {
                // X2 gives two uppercase hex digits per byte, so 10 becomes 0A and a 64-byte
                // SHA-512 hash yields 128 characters.
                sb.Append(t.ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
