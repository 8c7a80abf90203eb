using System;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Interface to export a SmartClient.MBF
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// Open a file to export
        /// </summary>
        /// <param name="filename">The path to the file which should be used</param>
        /// <param name="password">The password that is used to encrypt the file</param>
        /// <param name="exportName">The name that is displayed in the import screen</param>
        /// <returns>The result of this operation</returns>
        ExportResult OpenFile(String filename, String password, String exportName);

        /// <summary>
        /// Add image data to the file
        /// </summary>
        /// <param name="imageData">The image data to add</param>
        /// <param name="name">The name of the image data</param>
        /// <param name="originalTimestamp">The original timestamp of the image</param>
        /// <param name="relativeTimestamp">The timestamp of the first display itsels</param>
        /// <returns>The result of this operation</returns>
        ExportResult AddImageData(byte[] imageData, String name, DateTime originalTimestamp, Int64 relativeTimestamp);

        /// <summary>
        /// Add text to the file.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="originalTimestamp">The original timestamp</param>
        /// <param name="relativeStartTimestamp">The start of the text</param>
        /// <param name="relativeStopTimestamp">The stop of the text</param>
        /// <returns></returns>
        ExportResult AddText(String text, DateTime originalTimestamp, Int64 relativeStartTimestamp, Int64 relativeStopTimestamp);
        
        

        /// <summary>
        /// Close the file
        /// </summary>
        /// <returns></returns>
        ExportResult CloseFile();
    }
}
