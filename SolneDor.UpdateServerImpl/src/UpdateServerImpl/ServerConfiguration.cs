using System;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    ///     Where the update server gets its updates and patches from, and the port it serves on.
    ///     Kept in updateserver.conf.xml in the configuration directory.
    /// </summary>
    [Serializable]
    public class ServerConfiguration
    {
        /// <summary>
        ///     The port of the remoting channel the clients and the administration GUI connect to.
        /// </summary>
        public int Port;
        /// <summary>
        ///     Timeout of sending connections in seconds.
        /// </summary>
        public int SendConnectionTimeout = 60;
        public DownloadOption DownloadFromInternet;
        /// <summary>
        ///     The time of day of the daily check, in milliseconds after midnight.
        /// </summary>
        public double TimeDownloadFromInternet;
        /// <summary>
        ///     Set when downloaded updates or patches wait for StartDistributingPatchesAndUpdate.
        /// </summary>
        public bool OnlineUpdatesAvailable;
        public bool OnlinePatchesAvailable;
        /// <summary>
        ///     Whole update packages are looked for only when this is set; patches always.
        /// </summary>
        public bool ExplicitDownloadUpdate;
        /// <summary>
        ///     The upload proxy (DownloadOption HttpsUploadProxy or SftpUploadProxy).
        /// </summary>
        public string RemoteLocation;
        public int RemotePort;
        public string RemoteUser;
        public string RemotePasswordPlain;
        public bool RemoteUseSSL;
    }

    /// <summary>
    ///     How the update server gets updates and patches.
    /// </summary>
    public enum DownloadOption
    {
        /// <summary>From the download server, distributed as soon as they are downloaded.</summary>
        Automatic,
        Disabled,
        /// <summary>From the download server, distributed when the administrator starts it.</summary>
        WebDownload,
        /// <summary>From an upload proxy over HTTPS, distributed as soon as they are downloaded.</summary>
        HttpsUploadProxy,
        /// <summary>From an upload proxy, distributed when the administrator starts it.</summary>
        SftpUploadProxy
    }
}
