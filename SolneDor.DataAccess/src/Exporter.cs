using System;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using SolneDor.DataAccess.ImageExport;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// This is a IExporter implementation to export a SmartClient.MBF
    /// </summary>
    public class Exporter : IExporter
    {
        /// <summary>
        /// These fields are set by OpenFile, so it must be called before any other member.
        /// </summary>
        private ExportData ExportData;
        private String Filename;
        private string Pass;

        private Exporter()
        {
        }

        /// <summary>
        /// Creates a new exporter instance
        /// </summary>
        /// <returns>The created exporter instance</returns>
        public static IExporter Create()
        {
            return new Exporter();
        }
        
        /// <summary>
        /// Open a file to export
        /// </summary>
        /// <param name="filename">The path to the file which should be used</param>
        /// <param name="password">The password that is used to encrypt the file</param>
        /// <param name="exportName">The name that is displayed in the import screen</param>
        /// <returns>The result of this operation</returns>
        public ExportResult OpenFile(string filename, string password, string exportName)
        {
            // Each OpenFile starts a fresh index, and anything added earlier is dropped.
            ExportData = new ExportData();
            ExportData.Version = 1;
            ExportData.Name = exportName;
            Pass = password;
            Filename = filename;

            //Delete file if existing...
            if (File.Exists(Filename))
            {
                File.Delete(Filename);
            }

            //write magic header
            using (FileStream stream = File.Open(Filename, FileMode.Create))
            {
                // The magic header is always the first bytes, so image offsets are never 0 while
                // this header exists.
                stream.Write(MagicHeader.Data, 0, MagicHeader.Data.Length);
                stream.Flush();
                stream.Close();
            }
            return ExportResult.NoError;
        }

        /// <summary>
        /// Add image data to the file
        /// </summary>
        /// <param name="imageData">The image data to add</param>
        /// <param name="name">The name of the image data</param>
        /// <param name="originalTimestamp">The original timestamp of the image</param>
        /// <param name="relativeTimestamp">The timestamp of the first display itself</param>
        /// <returns>The result of this operation</returns>
        public ExportResult AddImageData(byte[] imageData, String name, DateTime originalTimestamp, Int64 relativeTimestamp)
        {
            byte[] encryptedImage = Cryptography.Encrypt(imageData, Pass);
            ImageMetaData imageMetaData = new ImageMetaData();
            imageMetaData.Name = name;
            imageMetaData.OriginalTimestamp = originalTimestamp;
            imageMetaData.RelativeTimestamp = relativeTimestamp;
            if (File.Exists(Filename))
            {
                // The offset is the file length before this append, which is where the encrypted
                // image will start. If the header is N bytes long, the first image gets offset N
                // and the next gets N plus the first image's encrypted length.
                imageMetaData.Offset = new FileInfo(Filename).Length;
            }
            else
            {
                imageMetaData.Offset = 0;
            }
            // The length is that of the encrypted bytes, not the original image, because that is
            // what sits in the file.
            imageMetaData.Length = encryptedImage.Length;
            // Images are appended in call order, so the offsets only hold if nothing else writes
            // to the file between OpenFile and CloseFile.
            using (FileStream stream = File.Open(Filename, FileMode.Append))
            {
                stream.Write(encryptedImage, 0, encryptedImage.Length);
                stream.Flush();
                stream.Close();
            }

            ExportData.ImageMetaData.Add(imageMetaData);
            return ExportResult.NoError;
        }

        /// <summary>
        /// Add text to the file.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="originalTimestamp">The original timestamp</param>
        /// <param name="startShowing">The start of the text</param>
        /// <param name="StopShowing">The stop of the text</param>
        /// <returns></returns>
        public ExportResult AddText(string text, DateTime originalTimestamp, long startShowing, long StopShowing)
        {
            TextMetaData textMetaData = new TextMetaData();
            textMetaData.Text = text;
            textMetaData.OriginalTimestamp = originalTimestamp;
            textMetaData.RelativeStart = startShowing;
            textMetaData.RelativeStop = StopShowing;
            // Text is kept only in memory and reaches the file as part of the index in CloseFile.
            ExportData.TextMetaData.Add(textMetaData);
            return ExportResult.NoError;
        }

        /// <summary>
        /// Close the file
        /// </summary>
        /// <returns></returns>
        public ExportResult CloseFile()
        {
            //Serialize file list...
            XmlSerializer serializer = new XmlSerializer(typeof(ExportData));

            MemoryStream stream = new MemoryStream();

            // The index is serialized to memory first so its byte length is known before it is
            // written.
            serializer.Serialize(stream, ExportData);
            byte[] data = stream.ToArray();

            //Write meta info to file
            using (FileStream descriptionStream = File.Open(Filename, FileMode.Append))
            {
                descriptionStream.Write(data, 0, data.Length);
                // The index length follows the index as 4 bytes, so a reader can find the index by
                // working back from the end of the file. The layout is: header, images, index,
                // index length, signature, signature length.
                descriptionStream.Write(BitConverter.GetBytes(data.Length), 0, 4);

                //Write signature...
                byte[] signature = Cryptography.Encrypt(Cryptography.CalculateHash(data), Pass);
                descriptionStream.Write(signature, 0, signature.Length);
                descriptionStream.Write(BitConverter.GetBytes(signature.Length), 0, 4);
            }
            return ExportResult.NoError;
        }
    }
}
