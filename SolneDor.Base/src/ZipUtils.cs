/*
 * Uses SharpZipLib to pack a byte array into a single-entry zip and to unpack every entry of a zip
 * back into one byte array. All streams are built with the shared StringCodec, which starts at
 * code page 0. When a round-trip test or an expansion fails, FindValidDefaultCodePage tries code
 * pages in order. The first page that passes TestZip stays in place for all later calls.
 * SetupZiplib runs this check and reports a ClientZiplib error when no page works.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SolneDor.Base
{
    /// <summary>
    /// This class provides zip functionality using SharpZipLib.
    /// </summary>
    public static class ZipUtils
    {
        /// <summary>
        /// Return codes for Compress. When COMPRESSION_BAD_EFFECT is returned, result still holds
        /// the zipped bytes.
        /// </summary>
        public const int COMPRESSION_OK = 0;
        public const int COMPRESSION_EXCEPTION = -1;
        public const int COMPRESSION_BAD_EFFECT = 1;

        private static StringCodec StringCodec { get; set; }

        static ZipUtils()
        {
            StringCodec = StringCodec.FromCodePage(0);
        }

        /// <summary>
        /// Tries to find a suitable default code page for Zip encoding.
        /// </summary>
        /// <returns>Error.OK for success, a ClientZiplib error for failure.</returns>
        public static Error SetupZiplib()
        {
            if (TestZip())
            {
                return Error.OK;
            }

            // A failed search leaves StringCodec at the last page it tried, 1999.
            return FindValidDefaultCodePage() < 0 ? new Error(ErrorCode.ClientZiplib) : Error.OK;
        }

        private static int FindValidDefaultCodePage()
        {
            // Check 2000 code pages:
            for (int page = 0; page < 2000; ++page)
            {
                // The shared codec is replaced before each test, so a page that passes remains
                // selected after the method returns.
                StringCodec = StringCodec.FromCodePage(page);
                if (TestZip())
                {
                    return page;
                }
            }

            return -1;
        }

        /// <summary>
        /// Round-trips four bytes through an entry named data using the current codec and reports
        /// whether the bytes read back match. Any exception counts as a failure.
        /// </summary>
        private static bool TestZip()
        {
            byte[] sourceData = { 0x1, 0x2, 0x3, 0x4 };

            byte[] compressedData;
            MemoryStream outStream = new MemoryStream();
            try
            {
                ZipOutputStream zos = new ZipOutputStream(outStream, StringCodec);
                zos.PutNextEntry(new ZipEntry("data"));
                zos.Write(sourceData, 0, sourceData.Length);
                zos.Flush();
                zos.Close();
                compressedData = outStream.ToArray();
            }
            catch (Exception)
            {
                return false;
            }

            byte[] result;
            outStream = new MemoryStream();
            try
            {
                MemoryStream msTemp = new MemoryStream(compressedData);
                ZipInputStream zis = new ZipInputStream(msTemp, StringCodec);

                while (zis.GetNextEntry() != null)
                {
                    int size;
                    byte[] tmp = new byte[2048];
                    do
                    {
                        size = zis.Read(tmp, 0, tmp.Length);
                        // Read returns 0 at the end of an entry. Writing zero bytes has no effect,
                        // and the loop then ends.
                        outStream.Write(tmp, 0, size);
                    } while (size > 0);
                }
                result = outStream.ToArray();
            }
            catch (Exception)
            {
                return false;
            }

            if (sourceData.Length != result.Length)
            {
                return false;
            }

            for (int i = 0; i < sourceData.Length; ++i)
            {
                if (sourceData[i] != result[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compresses a byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns>COMPRESSION_OK or error code.</returns>
        public static int Compress(byte[] data, out byte[] result)
        {
            result = new byte[0];
            MemoryStream msTemp = new MemoryStream();
            try
            {
                ZipOutputStream zos = new ZipOutputStream(msTemp, StringCodec);
                zos.PutNextEntry(new ZipEntry("data"));
                zos.Write(data, 0, data.Length);
                zos.Flush();
                zos.Close();
            }
            catch (Exception)
            {
                // result stays empty here. Null data also leads here, because data.Length throws
                // inside the try.
                return COMPRESSION_EXCEPTION;
            }

            result = msTemp.ToArray();
            // Example: a 4-byte input produces a zip far longer than 4 bytes because of the entry
            // headers and central directory, so the result is COMPRESSION_BAD_EFFECT.
            return data.Length < result.Length ? COMPRESSION_BAD_EFFECT : COMPRESSION_OK;
        }

        private static byte[] RawExpand(byte[] data)
        {
            // Null input expands to an empty array without throwing.
            if (data == null)
                return new byte[0];

            MemoryStream outStream = new MemoryStream();
            MemoryStream msTemp = new MemoryStream(data);
            ZipInputStream zis = new ZipInputStream(msTemp, StringCodec);
            while (zis.GetNextEntry() != null)
            {
                int size;
                // Inputs under 32768 bytes use a 2048-byte buffer and larger inputs use a
                // 16384-byte buffer. The data of all entries is appended into one output.
                byte[] tmp = new byte[data.Length < 32768 ? 2048 : 16384];
                do
                {
                    size = zis.Read(tmp, 0, tmp.Length);
                    outStream.Write(tmp, 0, size);
                } while (size > 0);
            }

            return outStream.ToArray();
        }

        /// <summary>
        /// Expands a byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns>Zero, if expansion was successful. -1, if expansion failed.</returns>
        public static int Expand(byte[] data, out byte[] result)
        {
            result = new byte[0];

            try
            {
                result = RawExpand(data);
            }
            catch (Exception)
            {
                // A failure starts a code page search, which changes the codec used by all later
                // calls, and the expansion is then retried once.
                if (FindValidDefaultCodePage() < 0)
                {
                    return -1;
                }

                try
                {
                    result = RawExpand(data);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            return 0;
        }
    }
}
