using System.Collections.Generic;
using System.IO;

namespace SolneDor.Base
{
    /// <summary>
    /// Implementations return whole files as in-memory streams, so large archives are held entirely
    /// in memory; the caller disposes the returned streams.
    /// </summary>
    public interface ArchiveExtractor
    {
        //Extracts the files in the given archive in binary and returns them in a dictionary with the filename as key
        Dictionary<string, MemoryStream> ExtractFilesWithNames(string archiveName);

        // Extracts a single file
        MemoryStream ExtractFile(string archiveName, string fileName);
        
        // returns the first folder in the given archive
        string GetFirstFolder(string archiveName);

        // extracts the given archive in the given out folder
        void ExtractArchive(string archiveName, string outFolder);
    }
}
