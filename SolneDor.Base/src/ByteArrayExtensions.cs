/*
 * Helpers on byte arrays: UTF-8 decoding, a hex dump for logs that can be truncated, and
 * byte-by-byte comparison against another array or an ArraySegment. The unlimited hex overload
 * passes int.MaxValue as the cap, so every byte is written and the truncation note never appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolneDor.Base
{
    public static class ByteArrayExtensions
    {
        public static string ToUtf8String(this byte[] array)
        {
            return Encoding.UTF8.GetString(array);
        }

        /// <summary>
        /// Writes the whole array as hex-bytes.
        /// </summary>
        public static string ToHexString(this byte[] array)
        {
            return ToHexString(array, int.MaxValue);
        }

        /// <summary>
        /// Writes the given number of maximum bytes as hex-bytes.
        /// </summary>
        public static string ToHexString(this byte[] array, int maxNumberOfBytes)
        {
            if (array == null)
                return "null";

            // Example: for bytes 0A FF 03 with a cap of 2, the result is "[Bytearray] Length = 3,
            // Data = 0A FF ... (1 bytes omitted)".
            StringBuilder builder = new StringBuilder(string.Format("[Bytearray] Length = {0}, Data =", array.Length));
            int numberOfLoops = Math.Min(array.Length, maxNumberOfBytes);
            for (int index = 0; index < numberOfLoops; index++)
            {
                builder.AppendFormat(" {0:X2}", array[index]);
            }

            // Indicate whether truncated at the end
            if (array.Length > maxNumberOfBytes)
            {
                builder.AppendFormat(" ... ({0} bytes omitted)", array.Length - maxNumberOfBytes);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Arrays of different length are unequal at once, the first differing byte returns false,
        /// and two empty arrays compare equal. A null argument throws NullReferenceException from
        /// the Length access.
        /// </summary>
        public static bool EqualsContent(this byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; ++i)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool EqualsContent(this byte[] array1, ArraySegment<byte> segment)
        {
            // Viewing the segment as IList<byte> makes Count and the indexer relative to the
            // segment's Offset, so only the segment's bytes are compared, not the whole underlying
            // array.
            IList<byte> array2 = segment;
            if (array1.Length != array2.Count)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; ++i)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
