using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using SolneDor.UpdateServer.Enums;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    ///     Creates the download managers of a product. Without an address they fetch from the download
    ///     server named by the setting "DownloadServer" of the program's configuration file.
    /// </summary>
    public class DownloadManagerFactory : IDownloadManagerFactory
    {
        private readonly Oem _product;
        private bool _fetchRALVETOPatches;

        public DownloadManagerFactory(Oem product)
        {
            _product = product;
        }

        public DownloadManager CreateDownloadManager(string downloadDirectory)
        {
            return Create(downloadDirectory, new List<string>(), DefaultAddress(), null, _fetchRALVETOPatches);
        }

        public DownloadManager CreateDownloadManager(string downloadDirectory, bool useSsl, string downloadAddress, int port, NetworkCredential credential)
        {
            return Create(downloadDirectory, new List<string>(), Address(useSsl, downloadAddress, port), credential, _fetchRALVETOPatches);
        }

        public DownloadManager CreateDownloadManager(string downloadDirectory, List<string> versionsForPatches)
        {
            return Create(downloadDirectory, versionsForPatches, DefaultAddress(), null, true);
        }

        public DownloadManager CreateDownloadManager(string downloadDirectory, List<string> versionsForPatches, bool useSsl, string downloadAddress, int port, NetworkCredential credential)
        {
            return Create(downloadDirectory, versionsForPatches, Address(useSsl, downloadAddress, port), credential, true);
        }

        public void EnableFetchingRALVETOPatches()
        {
            _fetchRALVETOPatches = true;
        }

        private static Uri DefaultAddress()
        {
            return new Uri(ConfigurationManager.AppSettings["DownloadServer"] ?? "https://localhost/");
        }

        private static Uri Address(bool useSsl, string downloadAddress, int port)
        {
            return new UriBuilder(useSsl ? "https" : "http", downloadAddress, port).Uri;
        }

        private DownloadManager Create(string downloadDirectory, List<string> versionsForPatches, Uri address, NetworkCredential credential, bool fetchRALVETOPatches)
        {
            var manager = new DownloadManager(_product, downloadDirectory, address, credential, fetchRALVETOPatches);
            versionsForPatches.ForEach(manager.AddVersion);
            return manager;
        }
    }
}
