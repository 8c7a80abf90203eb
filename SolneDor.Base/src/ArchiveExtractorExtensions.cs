/*
 * Wraps the two extraction calls of an archive extractor so callers get a success flag instead of
 * an exception. A null extractor and any exception thrown by the extractor both give false. Only
 * the multi-file variant logs the failure before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SolneDor.Base
{
    public static class ArchiveExtractorExtensions
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (ArchiveExtractorExtensions));

        public static bool TryExtractFile(this IArchiveExtractor extractor, string archiveName, string fileName, out MemoryStream stream)
        {
            // On a null extractor or a failed extraction the caller receives null, so the stream
            // is usable only when true is returned.
            stream = null;
            if (extractor == null)
            {
                return false;
            }

            try
            {
                stream = extractor.ExtractFile(archiveName, fileName);
            }
            catch (Exception)
            {
                stream = null;
                return false;
            }

            return true;
        }

        public static bool TryExtractFilesWithNames(this IArchiveExtractor extractor, string archiveName, out Dictionary<string, MemoryStream> outFiles)
        {
            outFiles = new Dictionary<string, MemoryStream>();
            if (extractor == null)
            {
                return false;
            }

            try
            {
                outFiles = extractor.ExtractFilesWithNames(archiveName);
            }
            catch (Exception ex)
            {
                // If the extractor threw, the assignment above never ran, so the caller gets the
                // empty dictionary created at the start rather than a partial result.
                Log.Warn("TryExtractFilesWithNames", "Cannot extract " + archiveName + ": " + ex);
                outFiles.Clear();
                return false;
            }

            return true;
        }
    }
}
