using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.UpdateServer
{
    /// <summary>
    /// Serves the files of the current update (x86 and x64) and the patches to the clients over
    /// REST. A client asks CheckFile before it fetches a file and FinishedFile when it has it; at most
    /// MaxConcurrentDownloads clients download at once, the others are told to wait. Clients that
    /// are no longer seen lose their place.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UploadManager : IUploadManager
    {
        public const int MaxConcurrentDownloads = 10;

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(UploadManager));
        private readonly IFileSystem _fileSystem;
        private readonly IRemoteEndpointReader _remoteEndpointReader;
        private readonly HashSet<string> _downloadingClients = new HashSet<string>();
        private string _updateDirectory;
        private string _update64Directory;
        private string _patchDirectory;

        public UploadManager(IFileSystem fileSystem, string updateDirectory, string update64Directory, string patchDirectory, IRemoteEndpointReader remoteEndpointReader)
        {
            _fileSystem = fileSystem;
            _updateDirectory = updateDirectory;
            _update64Directory = update64Directory;
            _patchDirectory = patchDirectory;
            _remoteEndpointReader = remoteEndpointReader;
        }

        public Stream GetFile(string file)
        {
            return OpenFile(FindFile(_updateDirectory, file));
        }

        public Stream GetFile64(string file)
        {
            return OpenFile(FindFile(_update64Directory, file));
        }

        public bool CheckFile(string file)
        {
            return CheckFile(FindFile(_updateDirectory, file), file);
        }

        public bool CheckFile64(string file)
        {
            return CheckFile(FindFile(_update64Directory, file), file);
        }

        public void FinishedFile()
        {
            lock (_downloadingClients)
                _downloadingClients.Remove(GetClientIpAdress());
        }

        /// <summary>
        /// New directories come with the update and patch information's paths.
        /// </summary>
        public void SetUpdateInformation(InfoPackage infoPackage)
        {
            _updateDirectory = string.IsNullOrEmpty(infoPackage?.UpdateInformation?.Path) ? _updateDirectory : infoPackage.UpdateInformation.Path;
            _update64Directory = string.IsNullOrEmpty(infoPackage?.UpdateInformation64?.Path) ? _update64Directory : infoPackage.UpdateInformation64.Path;
            _patchDirectory = string.IsNullOrEmpty(infoPackage?.PatchInformation?.Path) ? _patchDirectory : infoPackage.PatchInformation.Path;
        }

        public void OnClientStatusUpdate(List<ClientInformation> timedOutClients)
        {
            lock (_downloadingClients)
                timedOutClients.ForEach(c => _downloadingClients.Remove(c.RemoteClientIpAdress ?? string.Empty));
        }

        public string GetClientIpAdress()
        {
            return _remoteEndpointReader.GetIpAddress();
        }

        /// <summary>
        /// The file of that name in the update directory, else among the patches; null for names that
        /// are no plain file name.
        /// </summary>
        private string FindFile(string directory, string file)
        {
            if (string.IsNullOrEmpty(file) || file != Path.GetFileName(file) || file.Contains("\\") || file == "..")
                return null;
            string path = _fileSystem.Path.Combine(directory, file);
            return _fileSystem.File.Exists(path) ? path : _fileSystem.Path.Combine(_patchDirectory, file);
        }

        private bool CheckFile(string path, string file)
        {
            if (path == null || !_fileSystem.File.Exists(path))
                return false;
            string client = GetClientIpAdress();
            lock (_downloadingClients)
            {
                if (!_downloadingClients.Contains(client) && _downloadingClients.Count >= MaxConcurrentDownloads)
                {
                    _log.Info("CheckFile", " Client " + client + " has to wait for " + file + ", " + MaxConcurrentDownloads + " clients are downloading.");
                    return false;
                }
                _downloadingClients.Add(client);
            }
            return true;
        }

        private Stream OpenFile(string path)
        {
            if (path == null || !_fileSystem.File.Exists(path))
            {
                if (WebOperationContext.Current != null)
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
                return null;
            }
            if (WebOperationContext.Current != null)
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/octet-stream";
            return _fileSystem.File.OpenRead(path);
        }
    }
}
