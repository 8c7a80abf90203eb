using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace SolneDor.Base
{
    /// <summary>
    /// String helper class with conversion and validation functions.
    /// </summary>
    public sealed class StringUtils
    {
        /// <summary>
        /// Convert a byte array to Hex-String
        /// </summary>
        /// <param name="arrInput">Byte array</param>
        /// <returns>HEX-String</returns>
        public static string ByteArrayToStringHex(byte[] arrInput)
        {
            // Null and empty input both give an empty string, never null.
            if ((arrInput == null) || (arrInput.Length == 0))
                return string.Empty;

            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length; i++)
            {
                // "x2" writes two lowercase digits per byte, so { 0x0A, 0xFF } becomes "0aff" and
                // the result is always twice the input length.
                sOutput.Append(arrInput[i].ToString("x2"));
            }
            return sOutput.ToString().ToLower();
        }

        /// <summary>
        /// Convert a byte array to UTF8-String
        /// </summary>
        /// <param name="arrInput">Byte array</param>
        /// <returns>UTF8-String</returns>
        public static string ByteArrayToStringUTF8(byte[] arrInput)
        {
            // Null and empty input both give an empty string.
            if ((arrInput == null) || (arrInput.Length == 0))
                return string.Empty;
            UTF8Encoding uniEncoding = new System.Text.UTF8Encoding();
            return uniEncoding.GetString(arrInput);
        }

        /// <summary>
        /// Convert a HEX-String to a Byte Array
        /// </summary>
        /// <param name="hexString">input HEX-String</param>
        /// <returns>Byte Array</returns>
        public static byte[] StringToByteArrayHex(string hexString)
        {
            if (string.IsNullOrEmpty(hexString))
                return Array.Empty<byte>();

            // Spaces are dropped first, so "0a ff" and "0aff" give the same two bytes.
            hexString = hexString.Replace(" ", "");

            // The length is checked after spaces are removed; an odd count throws instead of
            // losing the last digit.
            if ((hexString.Length % 2) != 0)
                throw new ArgumentException();

            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                // Each pair of characters is one byte; a pair that is not hex makes Convert.ToByte
                // throw a FormatException.
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return returnBytes;
        }

        /// <summary>
        /// Convert a UTF8-String to a Byte Array
        /// </summary>
        /// <param name="input">input UTF8-String</param>
        /// <returns>Byte Array</returns>
        public static byte[] StringToByteArrayUTF8(string input)
        {
            // A null input makes GetBytes throw; this method has no empty-input shortcut like the
            // others.
            UTF8Encoding uniEncoding = new System.Text.UTF8Encoding();
            return uniEncoding.GetBytes(input);
        }

        /// <summary>
        /// Converts an string to a protected string in Hex format.
        /// </summary>
        /// <param name="unprotectedString">The unprotected string to convert.</param>
        /// <returns>The protected hex string.</returns>
        public static string StringToStringProtected(string unprotectedString)
        {
            string stringProtected = string.Empty;
            // Null, empty and whitespace-only input give an empty string and are never protected.
            if (!string.IsNullOrWhiteSpace(unprotectedString))
            {
                try
                {
                    // DPAPI with CurrentUser scope: only the same Windows user can unprotect the
                    // result, and the bytes are stored as lowercase hex.
                    stringProtected = ByteArrayToStringHex(ProtectedData.Protect(Encoding.UTF8.GetBytes(unprotectedString), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception)
                {
                    // Any failure gives an empty string, so callers cannot tell a failure from
                    // empty input.
                    stringProtected = string.Empty;
                }
            }

            return stringProtected;
        }

        /// <summary>
        /// Converts an string in protected hex format to unprotected string.
        /// </summary>
        /// <param name="protectedString">The string in protected format.</param>
        /// <returns>The unprotected string.</returns>
        public static string StringToStringUnprotected(string protectedString)
        {
            string stringUnprotected = string.Empty;
            if (!string.IsNullOrWhiteSpace(protectedString))
            {
                try
                {
                    // Fails for another user's data and for malformed hex; both end in the catch
                    // below and give an empty string.
                    byte[] unprotectedBytes = ProtectedData.Unprotect(StringToByteArrayHex(protectedString), null, DataProtectionScope.CurrentUser);
                    stringUnprotected = Encoding.UTF8.GetString(unprotectedBytes);
                }
                catch (Exception)
                {
                    stringUnprotected = string.Empty;
                }
            }

            return stringUnprotected;
        }

        /// <summary>
        /// Provides the same functionality as the standard .Net String.Format() method,
        /// but catches the exceptions that could occur, if string contains "{" or "}".
        /// </summary>
        /// <param name="format">The formatted string.</param>
        /// <param name="args">The args.</param>
        /// <returns>Return the formatted string.</returns>
        public static string Format(string format, params object[] args)
        {
            // Null and empty formats both give an empty string.
            if (format == null || String.Empty.Equals(format))
                return String.Empty;

            // With no arguments the format is returned unchanged, so braces in it are never
            // parsed.
            if (args == null || args.Length == 0)
                return format;

            try
            {
                // If formatting throws, the original format string is returned unformatted.
                format = String.Format(format, args);
            }
            catch (Exception)
            {
            }

            return format;
        }

        /// <summary>
        /// Check if a password is valid.
        /// A valid password should be at least 8 sings, has atleast one number, one lower case letter, one upper case letter
        /// </summary>
        /// <param name="pass">Given password</param>
        /// <returns>True if given string is a valid password</returns>
        public static bool IsPasswordSecure(string pass)
        {
            // Null or whitespace-only passwords are rejected before counting.
            if (String.IsNullOrWhiteSpace(pass))
                return false;

            int length = pass.Length;
            int numBaseLetter = 0;
            int numUpperCaseLetter = 0;
            int numDigit = 0;
            for (int i = 0; i < length; ++i)
            {
                // Each character is counted in one class only; symbols and spaces count toward the
                // length but not toward any class.
                if (Char.IsLower(pass, i))
                    numBaseLetter++;
                else if (Char.IsUpper(pass, i))
                    numUpperCaseLetter++;
                else if (Char.IsDigit(pass, i))
                    numDigit++;
            }
            // Needs at least 8 characters with one lowercase letter, one uppercase letter and one
            // digit; "Abcdefg1" passes, "abcdefg1" fails.
            return (length >= 8 && numBaseLetter > 0 && numUpperCaseLetter > 0 && numDigit > 0);
        }

        /// <summary>
        /// check if string is a valid hex string
        /// </summary>
        /// <param name="text">text to check</param>
        /// <returns>true if string is valid hex</returns>
        public static bool IfHex(string text)
        {
            // The pattern allows an empty string, so "" counts as valid hex; a null text throws in
            // IsMatch.
            Regex HexRegex = new System.Text.RegularExpressions.Regex(@"^[A-Fa-f0-9]*$");
            // An even length is required, so "abc" fails even though every character is a hex
            // digit.
            if (HexRegex.IsMatch(text) && (text.Length % 2) == 0)
                return true;
            return false;
        }
    }
}
