/*
 * Parses an export file from its end. The last four bytes give the encrypted hash length, the four
 * bytes before that hash give the metadata length, and the XML metadata lies just before them. The
 * deserialized ExportData receives the filename, a hash of the raw XML and the encrypted hash, and
 * Create wraps it for use.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SolneDor.DataAccess.ImageExport
{
    public class Importer
    {
        private Importer() { }

        static private ExportData Import(string file)
        {
            // Null here and on every later failure means the file could not be imported.
            if (!IsFileValid(file))
            {
                return null;
            }

            ExportData result = null;

            using (var readStream = File.OpenRead(file))
            {
                // Get hash
                var encryptedHashLength = new byte[4];
                readStream.Seek(-4, SeekOrigin.End);
                readStream.Read(encryptedHashLength, 0, encryptedHashLength.Length);
                int encryptedHashLengthInt = BitConverter.ToInt32(encryptedHashLength, 0);

                // A hash length outside 1 byte to under 1 MiB gives null before any buffer is
                // allocated; metadata is likewise capped below 100 MiB.
                if (encryptedHashLengthInt > 0 && encryptedHashLengthInt < 1024 * 1024)
                {
                    // Read encrypted hash
                    var encrptedHash = new byte[encryptedHashLengthInt];
                    readStream.Seek(-(4 + encryptedHashLengthInt), SeekOrigin.End);
                    readStream.Read(encrptedHash, 0, encrptedHash.Length);

                    // Read length of meta data
                    encryptedHashLength = new byte[4];
                    readStream.Seek(-(8 + encryptedHashLengthInt), SeekOrigin.End);
                    readStream.Read(encryptedHashLength, 0, encryptedHashLength.Length);
                    int metaDataLength = BitConverter.ToInt32(encryptedHashLength, 0);
                    if (metaDataLength > 0 && metaDataLength < 100 * 1024 * 1024)
                    {
                        // Read meta data
                        encryptedHashLength = new byte[metaDataLength];
                        // Offsets count back from the end. With a 32-byte hash and 500 bytes of
                        // metadata, the hash starts at -36, the metadata length at -40 and the
                        // metadata at -540.
                        readStream.Seek(-(8 + encryptedHashLengthInt + metaDataLength), SeekOrigin.End);
                        readStream.Read(encryptedHashLength, 0, encryptedHashLength.Length);

                        using (var reader = new MemoryStream(encryptedHashLength))
                        {
                            var serializer = new XmlSerializer(typeof(ExportData));
                            // Prohibiting DTDs and setting no resolver stops the XML from pulling
                            // in external entities.
                            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                            using (var xmlReader = XmlReader.Create(reader, settings))
                            {
                                result = serializer.Deserialize(xmlReader) as ExportData;
                            }
                        }

                        readStream.Close();

                        if (result != null)
                        {
                            result.Filename = file;
                            // The hash covers the raw XML bytes, and SetPass later compares it
                            // with the decrypted stored hash.
                            result.Hash = Cryptography.CalculateHash(encryptedHashLength);
                            result.EncryptedHash = encrptedHash;
                        }
                    }
                }
            }

            return result;
        }

        public static bool IsFileValid(string file)
        {
            // Because of the short-circuit, the file is opened for its header only when the name
            // ends with spt in any case.
            return file.EndsWith("spt", StringComparison.InvariantCultureIgnoreCase) && MagicHeader.StartsWith(file);
        }

        public static ImportWrapper Create(string file)
        {
            var exportData = Import(file);
            if (exportData != null)
            {
                return new ImportWrapper(exportData);
            }
            return null;
        }
    }
}
