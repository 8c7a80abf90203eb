/*
 * Builds the upload manager the update service runs with. Each Create call first recomputes the
 * four directory paths under the installation directory and creates any that are missing. It then
 * passes the x86, x64 and patch folders, a real file system and a remote endpoint reader to the
 * UploadManager constructor. The paths live in static fields, so every call overwrites what the
 * previous call set.
 */
using System.IO;
using System.IO.Abstractions;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    ///     Creates the UploadManagers
    /// </summary>
    internal static class UploadManagerFactory
    {
        /// <summary>
        ///     Gets a logger instance for this class.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UploadManagerFactory));
        /// <summary>
        /// All four paths end with a backslash, so callers can append a file name directly.
        /// </summary>
        private static string UpdateDirectory;
        private static string Update64Directory;
        private static string PatchDirectory;
        private static string UpdateDownloadDirectory;

        /// <summary>
        ///     Creates a new UploadManager
        /// </summary>
        /// <returns>UploadManager</returns>
        public static SolneDor.UpdateServer.UploadManager Create()
        {
            // Runs before construction so the manager always receives paths that exist on disk.
            SetDirectories();
            return new SolneDor.UpdateServer.UploadManager(new FileSystem(), UpdateDirectory, Update64Directory, PatchDirectory, new RemoteEndpointReader());
        }

        /// <summary>
        /// Dermines the right directories
        /// </summary>
        private static void SetDirectories()
        {
            // Directory.CreateDirectory also creates missing parent folders. On a fresh install,
            // creating x86 therefore already makes Updates, and the later check for Updates finds
            // it present and logs nothing.
            UpdateDirectory = FileUtils.CombinePath(EnvironmentUtils.GetInstallationDirectory(), "Tools\\Update\\UpdateService\\Updates\\x86\\");
            if (!Directory.Exists(UpdateDirectory))
            {
                Directory.CreateDirectory(UpdateDirectory);
                Log.Info("UpdateServerControl", "Set update directory to: " + UpdateDirectory);
            }

            Update64Directory = FileUtils.CombinePath(EnvironmentUtils.GetInstallationDirectory(), "Tools\\Update\\UpdateService\\Updates\\x64\\");
            if (!Directory.Exists(Update64Directory))
            {
                Directory.CreateDirectory(Update64Directory);
                Log.Info("UpdateServerControl", "Set update directory for 64bit to: " + Update64Directory);
            }

            UpdateDownloadDirectory = FileUtils.CombinePath(EnvironmentUtils.GetInstallationDirectory(), "Tools\\Update\\UpdateService\\Updates\\");
            if (!Directory.Exists(UpdateDownloadDirectory))
            {
                Directory.CreateDirectory(UpdateDownloadDirectory);
                Log.Info("UpdateServerControl", "Set update download directory to: " + UpdateDownloadDirectory);
            }

            // Patches sits beside Updates, not inside it.
            PatchDirectory = FileUtils.CombinePath(EnvironmentUtils.GetInstallationDirectory(), "Tools\\Update\\UpdateService\\Patches\\");
            if (!Directory.Exists(PatchDirectory))
            {
                Directory.CreateDirectory(PatchDirectory);
                Log.Info("UpdateServerControl", "Set patch directory to: " + PatchDirectory);
            }
        }
    }
}
