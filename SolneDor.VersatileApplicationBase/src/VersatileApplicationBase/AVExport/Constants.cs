/*
 * Resolves the AV export folders for job files and videos below Tools, AVExport of the
 * installation directory, and creates a folder whenever it is missing.
 */
using System.IO;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class Constants
    {
        public static string JobsDirectory => GetDirectory("jobs");
        public static string VideoDirectory => GetDirectory("videos");
        /// <summary>
        /// Produces stamps of eight date digits, a hyphen and six time digits on the 24-hour clock.
        /// </summary>
        public const string DATE_TIME_FORMAT_PATTERN = @"yyyyMMdd-HHmmss";

        /// <summary>
        /// Falls back to the parent of the startup directory when no installation directory is
        /// known. Every read of JobsDirectory or VideoDirectory repeats this lookup and the
        /// existence check.
        /// </summary>
        private static string GetDirectory(string folderName)
        {
            string installationDir = EnvironmentUtils.GetInstallationDirectory();
            if (string.IsNullOrEmpty(installationDir))
            {
                DirectoryInfo startDir = new DirectoryInfo(EnvironmentUtils.GetStartupDirectory());
                if (startDir.Parent != null)
                    installationDir = startDir.Parent.FullName;
            }

            var directory = FileUtils.CombinePath(installationDir, "Tools", "AVExport", folderName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            
            return directory;
        }
    }
}
