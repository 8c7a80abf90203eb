/*
 * Chooses which archive extractor callers receive: the default one is built over a given
 * file-system abstraction, the parameterless overload supplies the real disk through
 * System.IO.Abstractions, and the SharpZipLib variant takes no file system.
 */
using System.IO.Abstractions;

namespace SolneDor.Base
{
    public static class ArchiveExtractorFactory
    {
        public static IArchiveExtractor CreateDefaultExtractor(IFileSystem fileSystem)
        {
            return new ArchiveExtractorSharpCompress(fileSystem);
        }

        /// <summary>The client's licence upload unpacks through the real file system.</summary>
        public static IArchiveExtractor CreateDefaultExtractor()
        {
            return CreateDefaultExtractor(new FileSystem());
        }

        public static IArchiveExtractor CreateSharpZipLibExtractor()
        {
            return new ArchiveExtractorSharpZipLib();
        }
    }
}
