/*
 * Holds the fixed eight-byte signature that an export file must begin with, and checks it against
 * either a byte array or a file's first bytes.
 */
using System.IO;

namespace SolneDor.DataAccess.ImageExport
{
    static class MagicHeader
    {
        static readonly internal byte[] Data = new byte[] { 0x00, 0x00, 0xFF, 0xFF, 0x0a, 0x0b, 0x0c, 0x0d };
        /// <summary>
        /// Null, or any length other than eight, fails before the byte loop.
        /// </summary>
        static internal bool Compare(byte[] data)
        {
            if (data == null || data.Length != Data.Length)
            {
                return false;
            }

            for (var i = 0; i < Data.Length; i++)
            {
                if (data[i] != Data[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool StartsWith(string filename)
        {
            var data = new byte[MagicHeader.Data.Length];

            using (var readStream = File.OpenRead(filename))
            {
                var readBytes = readStream.Read(data, 0, data.Length);
                readStream.Close();

                // Files shorter than the signature fail instead of comparing a partly filled
                // buffer.
                if (readBytes < data.Length)
                {
                    return false;
                }
            }

            return Compare(data);
        }
    }
}
