/*
 * Reads zip archives with SharpZipLib for the extractor interface: it extracts every file or one
 * named entry into memory streams, reads the name of a leading folder entry, or unpacks onto disk.
 * Every method checks that the archive exists through System.IO.File, which throws
 * FileNotFoundException if not, then opens it with ZipFile, where a failure becomes an
 * ArgumentException. It then works on the entries and closes the archive in a finally block.
 * Setting IsStreamOwner before Close makes closing the ZipFile also close the file stream it
 * opened, so the archive file is released even when the work throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace SolneDor.Base
{
    public class ArchiveExtractorSharpZipLib : IArchiveExtractor
    {
        public Dictionary<string, MemoryStream> ExtractFilesWithNames(string archiveName)
        {
            if (!File.Exists(archiveName))
            {
                throw new FileNotFoundException(archiveName);
            }

            ZipFile zipFile;
            try
            {
                zipFile = new ZipFile(archiveName);
            }
            catch (Exception)
            {
                throw new ArgumentException("Cannot extract archive " + archiveName);
            }

            Dictionary<string, MemoryStream> outFiles = new Dictionary<string, MemoryStream>();
            try
            {
                foreach (ZipEntry entry in zipFile)
                {
                    // Directory entries are skipped, so the result holds only files, keyed by
                    // their full name inside the archive, e.g. "docs/readme.txt".
                    if (entry.IsFile)
                    {
                        // The buffer is sized from the entry's uncompressed size and ReadFully
                        // reads until it is full, so each memory stream wraps exactly the entry's
                        // bytes.
                        byte[] buffer = new byte[entry.Size];
                        StreamUtils.ReadFully(zipFile.GetInputStream(entry), buffer);
                        MemoryStream memStream = new MemoryStream(buffer);
                        // Dictionary.Add throws on a repeated key, so two entries with the same
                        // name end the loop with an ArgumentException once the finally block has
                        // closed the archive.
                        outFiles.Add(entry.Name, memStream);
                    }
                }
            }
            finally
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }

            return outFiles;
        }

        public MemoryStream ExtractFile(string archiveName, string fileName)
        {
            if (!File.Exists(archiveName))
            {
                throw new FileNotFoundException(archiveName);
            }

            ZipFile zipFile;
            try
            {
                zipFile = new ZipFile(archiveName);
            }
            catch (Exception)
            {
                throw new ArgumentException("Cannot extract archive " + archiveName);
            }

            MemoryStream memStream;
            try
            {
                ZipEntry entry = zipFile.GetEntry(fileName);
                // A missing name is reported as an ArgumentException thrown inside the try, so the
                // finally block still closes the archive.
                if (entry == null)
                {
                    throw new ArgumentException("Entry " + fileName + " not found in archive " + archiveName);
                }

                byte[] buffer = new byte[entry.Size];
                using (Stream fs = zipFile.GetInputStream(entry))
                {
                    StreamUtils.ReadFully(fs, buffer);
                }
                memStream = new MemoryStream(buffer);
                memStream.Seek(0, SeekOrigin.Begin);
            }
            finally
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }

            return memStream;
        }

        public string GetFirstFolder(string archiveName)
        {
            if (!File.Exists(archiveName))
            {
                throw new FileNotFoundException(archiveName);
            }

            string firstFolder = string.Empty;
            ZipFile zipFile;
            try
            {
                zipFile = new ZipFile(archiveName);
            }
            catch (Exception)
            {
                throw new ArgumentException("Cannot extract archive " + archiveName);
            }

            try
            {
                // Only the entry at index 0 is examined. An archive whose first entry is the
                // folder "root/" gives "root/", while one starting with a file or holding no
                // entries gives the empty string set above.
                if (zipFile.Count > 0 && zipFile[0].IsDirectory)
                {
                    firstFolder = zipFile[0].Name;
                }
            }
            finally
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }

            return firstFolder;
        }

        public void ExtractArchive(string archiveName, string outFolder)
        {
            if (!File.Exists(archiveName))
            {
                throw new FileNotFoundException(archiveName);
            }

            if (string.IsNullOrWhiteSpace(outFolder))
            {
                throw new ArgumentException("Empty argument <outFolder>");
            }

            ZipFile zipFile;
            try
            {
                zipFile = new ZipFile(archiveName);
            }
            catch (Exception)
            {
                throw new ArgumentException("Cannot extract archive " + archiveName);
            }

            try
            {
                // The full output path is made to end with exactly one separator so the prefix
                // test below matches only paths inside that folder; without it, C:\out would also
                // accept C:\out2\x.
                string outFolderFullPath = Path.GetFullPath(outFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zipFile)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    string entryFileName = entry.Name;
                    byte[] buffer = new byte[4096];
                    string fullZipToPath = Path.Combine(outFolder, entryFileName);
                    // Entries whose resolved path lies outside the output folder are skipped
                    // without error, and the comparison ignores case. For example, "../x.txt"
                    // under C:\out resolves to C:\x.txt and is not written.
                    if (!Path.GetFullPath(fullZipToPath).StartsWith(outFolderFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    Stream zipStream = zipFile.GetInputStream(entry);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    // Nested entries such as "a/b/c.txt" need their parent folders before the file
                    // can be created; CreateDirectory does nothing for folders that already exist.
                    if (!string.IsNullOrWhiteSpace(directoryName) && directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // File.Create replaces an existing file of the same name; the 4096-byte buffer
                    // only sets the chunk size of the copy.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                zipFile.IsStreamOwner = true;
                zipFile.Close();
            }
        }
    }
}
