/*
 * Converts text to and from Base64 over its UTF-16 little-endian bytes. For example "A" gives
 * bytes 41 00 and then "QQA=".
 */
using System;
using System.Text;

namespace OcularisSharedTools
{
    public class Encode
    {
        public static string EncodeToBase64(String txtToEncode)
        {
            byte[] buffer = System.Text.Encoding.Unicode.GetBytes(txtToEncode);

            return Convert.ToBase64String(buffer);
        }

        public static string DecodeFromBase64(string txtToDecode)
        {
            byte[] buffer = Convert.FromBase64String(txtToDecode);

            return System.Text.Encoding.Unicode.GetString(buffer);
        }
    }
}
