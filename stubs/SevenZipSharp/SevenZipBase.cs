// Stand-in for SevenZipSharp (the managed wrapper of the native 7z library), which no served package holds under its
// namespace. 061's export designer factory only tells it where the native library lies; it keeps that path. No archive
// work goes through it here (the export stand-in refuses password-protected exports, which would need the packer).
namespace SevenZip
{
    public abstract class SevenZipBase
    {
        /// <summary>The native 7z library the archive classes would load.</summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }
}
