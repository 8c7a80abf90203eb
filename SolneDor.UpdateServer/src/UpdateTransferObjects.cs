using System;
using System.Collections.Generic;

namespace SolneDor.UpdateServer
{
    // What the update server and its clients exchange (remoting), and what the server keeps in its
    // XML configuration files (upd.conf.xml, patch.conf.xml, clientsAndGroups.xml).

    [Serializable]
    public class ClientInformation
    {
        /// <summary>
        /// The client's own address; it identifies the client in its group.
        /// </summary>
        public string IPAdress;
        /// <summary>
        /// The address the server saw the client's last request come from.
        /// </summary>
        public string RemoteClientIpAdress;
        public string InstalledSolneDorVersion;
        public string SolneDorVersionInLicense;
        public List<string> InstalledFeatures;
        public List<string> AppliedPatchesForThisVersion;
        public int CurrentStateOfClient;
        public DateTime LastSeen;
    }

    [Serializable]
    public class UpdateInformation
    {
        public string Path;
        public string Version;
        /// <summary>
        /// One "md5;file name" entry per file of the update.
        /// </summary>
        public string[] Md5sum;
        public DateTime UpdateDateTime;
    }

    [Serializable]
    public class PatchInformation
    {
        public string Path;
        /// <summary>
        /// One "md5;file name" entry per patch file.
        /// </summary>
        public string[] Md5sum;
        public DateTime PatchDateTime;
    }

    [Serializable]
    public class DownloadProgress
    {
        public bool DownloadInProgress;
        public int CurrentFileDownload;
        public int NumberOfDownloadableFiles;
        public int PercentOfCurrentFileDownload;
    }

    [Serializable]
    public class Groups
    {
        public List<Group> GroupList = new List<Group>();
    }

    [Serializable]
    public class Group
    {
        public string GroupName;
        /// <summary>
        /// Client addresses as older group files list them; the server moves them into
        /// ClientInformations when it reads the file.
        /// </summary>
        public List<string> Clients = new List<string>();
        public List<ClientInformation> ClientInformations = new List<ClientInformation>();
        /// <summary>
        /// Set when the clients of this group are to restart after the update.
        /// </summary>
        public bool Restart;
    }
}
