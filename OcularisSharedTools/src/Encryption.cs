using System;
using System.Text;
using System.Security.Cryptography;

namespace OcularisSharedTools
{
    /// <summary>
    /// Both methods must use the same key derivation, mode and padding. With ECB and no IV, the
    /// same password always yields the same ciphertext. A null password makes EncryptPassword
    /// throw, while DecryptPassword returns null for null or empty input.
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// Encrypts a plaintext password into a base64-encoded ciphertext
        /// </summary>
        public static string EncryptPassword(String Password)
        {
            // Declare a UTF8Encoding object so we may use the GetByte 
            // method to transform the strings into a byte array.
            UTF8Encoding utf8encoder = new UTF8Encoding();

            // Use the MD5 Hash to generate the key
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // The 16-byte MD5 digest is used as a two-key TripleDES key. DecryptPassword derives
            // it the same way, so the two must change together.
            byte[] saltValueBytes = md5.ComputeHash(utf8encoder.GetBytes("ZALDALIA"));

            // Create a TripleDESCryptoServiceProvider object
            TripleDESCryptoServiceProvider tdesProvider = new TripleDESCryptoServiceProvider();

            // Convert our plaintext into a byte array
            byte[] plainTextBytes = utf8encoder.GetBytes(Password);

            // Set the secret key for the tripleDES algorithm
            tdesProvider.Key = saltValueBytes;

            // Mode of operation: ECB (Electronic Code Book)
            tdesProvider.Mode = CipherMode.ECB;

            // Padding mode(if any extra byte added)
            tdesProvider.Padding = PaddingMode.PKCS7;

            byte[] cipherTextBytes;
            try
            {
                ICryptoTransform cryptoTransform = tdesProvider.CreateEncryptor();
                // PKCS7 pads to whole 8-byte blocks. A 5-byte password gives 8 cipher bytes (12
                // base64 characters), and an 8-byte password gives 16 cipher bytes (24
                // characters).
                cipherTextBytes = cryptoTransform.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);
            }
            finally
            {
                // The providers are cleared even when the transform throws.
                tdesProvider.Clear();
                md5.Clear();
            }
            // Convert and return the encrypted data/byte array as a string
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypts a base64-encoded ciphertext into a plaintext password
        /// </summary>
        public static string DecryptPassword(string encodedpassword)
        {
            // Any failure, such as malformed base64 or padding that does not validate, returns
            // null, the same as empty input. Callers cannot tell these cases apart.
            try
            {
                if (string.IsNullOrEmpty(encodedpassword))
                {
                    return null;
                }
                // Declare a UTF8Encoding object so we may use the GetByte 
                // method to transform the strings into a byte array.
                UTF8Encoding utf8encoder = new UTF8Encoding();

                // Use the MD5 Hash to generate the key
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] saltValueBytes = md5.ComputeHash(utf8encoder.GetBytes("ZALDALIA"));

                // Create a TripleDESCryptoServiceProvider object
                TripleDESCryptoServiceProvider tdesProvider = new TripleDESCryptoServiceProvider();

                // Convert our ciphertext into a byte array
                byte[] cipherTextBytes = Convert.FromBase64String(encodedpassword);

                // Set the secret key for the tripleDES algorithm
                tdesProvider.Key = saltValueBytes;

                // Mode of operation: ECB (Electronic Code Book)
                tdesProvider.Mode = CipherMode.ECB;

                // Padding mode(if any extra byte added)
                tdesProvider.Padding = PaddingMode.PKCS7;

                byte[] plainTextBytes;
                try
                {
                    ICryptoTransform ctD = tdesProvider.CreateDecryptor();
                    plainTextBytes = ctD.TransformFinalBlock(cipherTextBytes, 0, cipherTextBytes.Length);
                }
                finally
                {
                    // clear the secret key from memory
                    tdesProvider.Clear();
                    md5.Clear();
                }
                // return the Clear decrypted string
                return utf8encoder.GetString(plainTextBytes);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
