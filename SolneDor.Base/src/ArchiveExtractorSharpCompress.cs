/*
 * Reads archives through SharpCompress in four ways: it loads every file entry into in-memory
 * streams keyed by entry name, loads one named entry into an in-memory stream, reports the key of
 * the first entry when it is a directory, or writes every file entry under a target folder. Each
 * public method follows the same sequence: check that the archive exists through the injected
 * IFileSystem, open it with ArchiveFactory, walk the entries, and dispose the archive in a finally
 * block while the surrounding using block closes the file stream. Open, format and decompression
 * failures mostly reach callers as ArgumentException, while a missing archive gives
 * FileNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using SolneDor.Base;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;

namespace SolneDor.Base
{
    /// <summary>
    /// Default implementation of the archive extractor interface using SharpCompress
    /// </summary>
    public class ArchiveExtractorSharpCompress : IArchiveExtractor
    {
        /// <summary>
        /// Every existence check, file open, path resolution and directory creation in this class
        /// goes through this file system abstraction rather than the static System.IO classes.
        /// </summary>
        public ArchiveExtractorSharpCompress(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// This function extracts all entries of an archive without writing them to the filesystem. All file names and contents
        /// will be returned as a MemoryStream
        /// </summary>
        /// <param name="archiveName">The full path to the archive containing our files</param>
        /// <exception cref="System.IO.FileNotFoundException">Thrown if archive is missing</exception>
        /// <returns>A dictionary containing the file names and their contents as memory streams</returns>
        public Dictionary<string, MemoryStream> ExtractFilesWithNames(string archiveName)
        {
            // The existence check runs before opening, so a missing archive raises
            // FileNotFoundException carrying the path rather than whatever OpenRead would throw.
            if ( !_fileSystem.File.Exists(archiveName) )
            {
                throw new FileNotFoundException(archiveName);
            }
            // Keys are the entry keys as the library reports them. Add throws ArgumentException on
            // a repeated key, and that exception is not among the caught types, so it reaches the
            // caller after the finally block has disposed the archive.
            Dictionary<string, MemoryStream> fileNameBufferMap = new Dictionary<string, MemoryStream>();
            using ( Stream inputStream = _fileSystem.File.OpenRead(archiveName) )
            {
                IArchive archive;
                try
                {
                    // Any exception from detecting or opening the format is logged and rethrown as
                    // ArgumentException with the original exception kept as the inner exception.
                    archive = ArchiveFactory.Open(inputStream);
                }
                catch ( Exception e )
                {
                    Log.Warn("ExtractFilesWithNames", string.Format("Cannot extract {0}: {1}", archiveName, e));
                    throw new System.ArgumentException("Cannot extract "+archiveName, e);
                }
                try
                {
                    // The reader walks the entries forward only, in stored order, so each entry's
                    // stream has to be read before MoveToNextEntry advances.
                    IReader reader = archive.ExtractAllEntries();

                    // One 8192-byte buffer is reused for every entry instead of being allocated
                    // per entry.
                    byte[] transferBuffer = new byte[8192];
                    while ( reader.MoveToNextEntry() )
                    {
                        // Directory entries are skipped, so empty folders do not appear in the
                        // result and only file keys become dictionary keys.
                        if ( !reader.Entry.IsDirectory )
                        {
                            // These streams are not disposed here; they pass to the caller through
                            // the returned dictionary.
                            MemoryStream entryBuffer = new MemoryStream();
                            using ( EntryStream entryStream = reader.OpenEntryStream() )
                            {
                                int decompressedSize;
                                // Read returns 0 at the end of the entry. For example, a
                                // 20000-byte entry is copied in reads of 8192, 8192 and 3616
                                // bytes, and the fourth read returns 0.
                                while ( (decompressedSize = entryStream.Read(transferBuffer, 0, transferBuffer.Length)) > 0 )
                                {
                                    entryBuffer.Write(transferBuffer, 0, decompressedSize);
                                }
                                // The stream is rewound so the caller reads the entry from its
                                // first byte rather than from the end position left by the writes.
                                entryBuffer.Seek(0, SeekOrigin.Begin);
                                fileNameBufferMap.Add(reader.Entry.Key, entryBuffer);
                            }
                        }
                    }
                    // The reader is disposed here on the normal path, while the finally block
                    // below disposes the archive on every path.
                    reader.Dispose();
                }
                catch ( NotSupportedException )
                {
                    // For unsupported formats or methods, and in the two handlers below, the
                    // library exception is replaced by an ArgumentException that does not keep the
                    // original as its inner exception.
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                catch ( InvalidOperationException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                catch ( ZlibException )
                {
                    // A ZlibException from corrupt deflate data is also converted here. This
                    // handler appears only in this method.
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                finally
                {
                    // The archive is disposed whether extraction succeeded or failed. Afterwards
                    // the outer using block closes the file stream.
                    archive.Dispose();
                }
            }
            // An archive that holds only directories yields an empty dictionary.
            return fileNameBufferMap;
        }

        /// <summary>
        /// This function extracts the file fileName from an archive to a MemoryStream which is returned
        /// </summary>
        /// <param name="archiveName">The full path to the archive containing our files</param>
        /// <param name="fileName">The name of the file inside the archive we are trying to extract</param>
        /// <returns>A MemoryStream containing the extracted file</returns>
        public MemoryStream ExtractFile(string archiveName, string fileName)
        {
            if ( !_fileSystem.File.Exists(archiveName) )
            {
                throw new FileNotFoundException(archiveName);
            }
            // This stays null until an entry matches. Because a missing entry throws below, a null
            // value is never returned.
            MemoryStream extractedStream = null;
            using ( Stream inputStream = _fileSystem.File.OpenRead(archiveName) )
            {
                IArchive archive;
                try
                {
                    archive = ArchiveFactory.Open(inputStream);
                }
                catch ( Exception )
                {
                    // Unlike ExtractFilesWithNames, an open failure here is not logged and the
                    // original exception is dropped.
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                try
                {
                    bool found = false;
                    // Entries is searched linearly in archive order, so the cost grows with the
                    // position of the wanted entry.
                    foreach ( IArchiveEntry entry in archive.Entries )
                    {
                        if ( !entry.IsDirectory )
                        {
                            // The comparison is ordinal and case-sensitive, so fileName must match
                            // the stored key exactly, including its separators and letter case.
                            if ( string.Equals(entry.Key, fileName) )
                            {
                                extractedStream = new MemoryStream();
                                using ( Stream entryStream = entry.OpenEntryStream() )
                                {
                                    int decompressedSize;
                                    byte[] transferBuffer = new byte[8192];
                                    while ( (decompressedSize = entryStream.Read(transferBuffer, 0, transferBuffer.Length)) > 0 )
                                    {
                                        extractedStream.Write(transferBuffer, 0, decompressedSize);
                                    }

                                    extractedStream.Seek(0, SeekOrigin.Begin);
                                    found = true;
                                    // The loop stops at the first match, so a later entry with the
                                    // same key is never read.
                                    break;
                                }
                            }
                        }
                    }
                    if ( !found )
                    {
                        // This is thrown inside the try block. Because ArgumentException is not
                        // caught below, it reaches the caller with this message once the finally
                        // block has disposed the archive.
                        throw new System.ArgumentException("Entry "+fileName+" not found in archive "+archiveName);
                    }
                }
                catch ( NotSupportedException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                catch ( InvalidOperationException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                finally
                {
                    archive.Dispose();
                }
            }
            // The returned stream is positioned at 0 and is owned by the caller.
            return extractedStream;
        }

        public string GetFirstFolder(string archiveName)
        {
            if ( !_fileSystem.File.Exists(archiveName) )
            {
                throw new FileNotFoundException(archiveName);
            }
            // The result stays empty when the archive has no entries or when its first entry is a
            // file.
            string firstFolder = string.Empty;
            using ( Stream inputStream = _fileSystem.File.OpenRead(archiveName) )
            {
                IArchive archive;
                try
                {
                    archive = ArchiveFactory.Open(inputStream);
                }
                catch ( Exception )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                try
                {
                    using (IEnumerator<IArchiveEntry> enumerator = archive.Entries.GetEnumerator())
                    {
                        // Only the first entry in Entries order is examined. For example, if a
                        // file comes first and a directory comes second, the method returns an
                        // empty string.
                        if (enumerator.MoveNext())
                        {
                            IArchiveEntry entry = enumerator.Current;
                            if (entry != null && entry.IsDirectory)
                            {
                                // The key is returned exactly as the library reports it, with no
                                // trimming or normalising.
                                firstFolder = entry.Key;
                            }
                        }
                    }
                }
                catch ( NotSupportedException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                catch ( InvalidOperationException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                finally
                {
                    archive.Dispose();
                }
            }
            return firstFolder;
        }

        public void ExtractArchive(string archiveName, string outFolder)
        {
            if ( !_fileSystem.File.Exists(archiveName) )
            {
                throw new FileNotFoundException(archiveName);
            }
            // Null, empty and whitespace-only target folders are rejected, but only after the
            // existence check on the archive.
            if ( string.IsNullOrWhiteSpace(outFolder) )
            {
                throw new ArgumentException("Empty argument <outFolder>");
            }
            using ( Stream inputStream = _fileSystem.File.OpenRead(archiveName) )
            {
                IArchive archive;
                try
                {
                    archive = ArchiveFactory.Open(inputStream);
                }
                catch ( Exception e )
                {
                    // Only the message text of the open failure is kept, appended to the new
                    // exception's message.
                    throw new System.ArgumentException("Cannot extract archive "+archiveName+": "+e.Message);
                }
                try
                {
                    // The base folder is made absolute and given a trailing separator so the
                    // prefix check below cannot match a sibling folder. For example, "C:\out"
                    // becomes "C:\out\", and an entry resolving to "C:\out2\x" does not start with
                    // it.
                    string baseFolder = _fileSystem.Path.GetFullPath(outFolder);
                    if ( !baseFolder.EndsWith(_fileSystem.Path.DirectorySeparatorChar.ToString()) &&
                         !baseFolder.EndsWith(_fileSystem.Path.AltDirectorySeparatorChar.ToString()) )
                    {
                        baseFolder += _fileSystem.Path.DirectorySeparatorChar;
                    }
                    IReader reader = archive.ExtractAllEntries();
                    while ( reader.MoveToNextEntry() )
                    {
                        if ( !reader.Entry.IsDirectory )
                        {
                            // GetFullPath resolves ".." segments after combining, and Path.Combine
                            // returns the key alone when the key is rooted. Either way, the
                            // resolved path must still fall under the base folder to pass the
                            // check below.
                            string filePath = _fileSystem.Path.GetFullPath(_fileSystem.Path.Combine(outFolder, reader.Entry.Key));
                            // The prefix comparison ignores case.
                            if ( !filePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) )
                            {
                                // Throwing here stops extraction partway through. Files already
                                // written remain on disk, and because ArgumentException is not
                                // caught below, it reaches the caller after the archive is
                                // disposed.
                                throw new System.ArgumentException("Entry "+reader.Entry.Key+" lies outside of "+outFolder+" in archive "+archiveName);
                            }
                            // Parent folders are created on demand because directory entries
                            // themselves are skipped.
                            IDirectoryInfo dir = _fileSystem.FileInfo.New(filePath).Directory;
                            if (!dir.Exists)
                            {
                                dir.Create();
                            }
                            // FileMode.Create overwrites any existing file at that path.
                            using ( Stream outStream = _fileSystem.File.Open(filePath, FileMode.Create) )
                            {
                                // Decompresses the reader's current entry straight into the output
                                // file.
                                reader.WriteEntryTo(outStream);
                            }
                        }
                    }
                    reader.Dispose();
                }
                catch ( NotSupportedException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                catch ( InvalidOperationException )
                {
                    throw new System.ArgumentException("Cannot extract archive "+archiveName);
                }
                finally
                {
                    archive.Dispose();
                }
            }
        }
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Used only when ExtractFilesWithNames cannot open an archive.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ArchiveExtractorSharpCompress));
    }
}
