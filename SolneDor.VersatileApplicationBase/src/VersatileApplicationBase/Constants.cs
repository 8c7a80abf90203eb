using System.Linq;
using System.IO;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class Constants
    {
        // -------- Folder --------

        public static string JobsDirectory
        {
            get { return GetDirectory("jobs"); }
        }

        public static string VideoDirectory
        {
            get { return GetDirectory("videos"); }
        }

        /// <summary>
        /// Builds &lt;install dir&gt;\Tools\AVExport\&lt;folderName&gt; and creates the folder if
        /// missing, so every access returns an existing folder.
        /// </summary>
        private static string GetDirectory(string folderName)
        {
            // Determine the startup directory of the base software since it is the same as the installation directory
            string sInstallDir = SolneDor.Base.EnvironmentUtils.GetInstallationDirectory();

            // Without an installation directory, the parent of the startup directory is used
            // instead. If there is no parent, sInstallDir is passed to CombinePath unchanged.
            if (string.IsNullOrEmpty(sInstallDir))
            {
                // EnvironmentUtils.GetStartupDirectory() gives us the service's deployment location. That is Tools\AVExport\.
                DirectoryInfo installationDirInfo = new DirectoryInfo(SolneDor.Base.EnvironmentUtils.GetStartupDirectory());

                // Go up one folder from the startup directory
                if (installationDirInfo.Parent != null)
                {
                    sInstallDir = installationDirInfo.Parent.FullName;
                }
            }
            // Append path to the requested folder
            string TempPath = SolneDor.Base.FileUtils.CombinePath(sInstallDir, "Tools", "AVExport", folderName);

            // Create the folder if it doesnt exist
            if (!System.IO.Directory.Exists(TempPath))
                System.IO.Directory.CreateDirectory(TempPath);

            return TempPath;
        }

        // -------- FILENAMES --------

        public const string DATE_TIME_FORMAT_PATTERN = "yyyyMMdd-HHmmss";
    }
}
