/*
 * Loads certificate bytes from a resource embedded in this class's own assembly.
 * GetCertificateData turns a path-like name into a manifest resource name, opens that stream and
 * copies it into a byte array of exactly the right size. If the resource is missing, the result is
 * null and no exception is thrown.
 */
using System;
using System.IO;
using System.Reflection;

namespace SolneDor.Base.PluginSystem
{
    public class EmbeddedResourceCertificateReader : ICertificateReader
    {
        #region Public Methods

        public byte[] GetCertificateData()
        {
            return GetEmbeddedResource(@"PluginSystem\certificate.crt", GetType().Assembly);
        }

        #endregion

        #region Private Methods

        private byte[] GetEmbeddedResource(string resourceName, Assembly assembly)
        {
            resourceName = FormatResourceName(assembly, resourceName);
            using (Stream resourceStream = assembly.GetManifestResourceStream(resourceName))
            {
                if (resourceStream == null)
                {
                    return null;
                }
                return ReadToEnd(resourceStream);
            }
        }

        private string FormatResourceName(Assembly assembly, string resourceName)
        {
            // Prefixes the assembly's simple name, turns spaces into underscores and turns both
            // kinds of slash into dots, so PluginSystem\certificate.crt becomes
            // <assembly>.PluginSystem.certificate.crt.
            return assembly.GetName().Name + "." + resourceName.Replace(" ", "_").Replace("\\", ".").Replace("/", ".");
        }

        private byte[] ReadToEnd(Stream stream)
        {
            // When the stream can seek, it is read from position zero and the caller's position is
            // restored in the finally block, even if a read throws.
            long originalPosition = 0;
            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                var readBuffer = new byte[4096];
                var totalBytesRead = 0;
                int bytesRead;
                // Fills the buffer until it is full, then probes for one more byte. If that byte
                // exists, the buffer doubles and the byte is stored. A 5000-byte stream reads
                // 4096, grows to 8192 holding 4097 bytes, then reads 903 more for a total of 5000.
                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;
                    if (totalBytesRead != readBuffer.Length)
                    {
                        continue;
                    }
                    var nextByte = stream.ReadByte();
                    if (nextByte != -1)
                    {
                        var temp = new byte[readBuffer.Length * 2];
                        Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                        Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                        readBuffer = temp;
                        totalBytesRead++;
                    }
                }

                var buffer = readBuffer;
                // Trims the oversized buffer to the bytes actually read; a buffer that is exactly
                // full is returned as it is.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        #endregion
    }
}
