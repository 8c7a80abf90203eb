using System.Collections.Generic;
using System.Net;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    /// Overloads without address, port and credentials leave those choices to the implementation.
    /// Overloads without versionsForPatches state that RALVETO patches are left out.
    /// </summary>
    public interface IDownloadManagerFactory
    {
        /// <summary>
        /// Creates a new download manager that downloads all SolneDor updates.
        /// RALVETO patches will not be updated.
        /// </summary>
        /// <param name="downloadDirectory">the directory the update should be streamed to</param>
        /// <returns>DownloadManager</returns>
        DownloadManager CreateDownloadManager(string downloadDirectory);

        /// <summary>
        /// Creates a new download manager that downloads all SolneDor updates.
        /// RALVETO patches will not be updated.
        /// </summary>
        /// <param name="downloadDirectory">the directory the update should be streamed to</param>
        /// <param name="useSsl">whether the connection to the UpdateServer should be encrypted</param>
        /// <param name="downloadAddress">the address to get the update from</param>
        /// <param name="port">the port to connect to</param>
        /// <param name="credential">the network credentials to use</param>
        /// <returns>DownloadManager</returns>
        DownloadManager CreateDownloadManager(string downloadDirectory, bool useSsl, string downloadAddress, int port, NetworkCredential credential);

        /// <summary>
        /// Creates a new download manager that downloads all updates.
        /// RALVETO patches will be included.
        /// </summary>
        /// <param name="downloadDirectory">the directory the update should be streamed to</param>
        /// <param name="versionsForPatches">the versions to include in the patch list</param>
        /// <returns>DownloadManager</returns>
        DownloadManager CreateDownloadManager(string downloadDirectory, List<string> versionsForPatches);

        /// <summary>
        /// Creates a new download manager that downloads all updates.
        /// RALVETO patches will be included.
        /// </summary>
        /// <param name="downloadDirectory">the directory the update should be streamed to</param>
        /// <param name="useSsl">whether the connection to the UpdateServer should be encrypted</param>
        /// <param name="downloadAddress">the address to get the update from</param>
        /// <param name="port">the port to connect to</param>
        /// <param name="credential">the network credentials to use</param>
        /// <param name="versionsForPatches">the versions to include in the patch list</param>
        /// <returns>DownloadManager</returns>
        DownloadManager CreateDownloadManager(string downloadDirectory, List<string> versionsForPatches, bool useSsl, string downloadAddress, int port, NetworkCredential credential);

        /// <summary>
        /// Calling this method will include RALVETO patches in the update.
        /// </summary>
        void EnableFetchingRALVETOPatches();
    }
}
