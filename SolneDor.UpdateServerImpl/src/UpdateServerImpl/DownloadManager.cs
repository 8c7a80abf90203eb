using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.UpdateServer;
using SolneDor.UpdateServer.Enums;
using SolneDor.UpdateServerImpl.Helper;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    ///     Progress of a download: percent of the current file, files done, files in all.
    /// </summary>
    public delegate void DownloadPercentage(int percentage, int downloaded, int count);

    /// <summary>
    ///     Fetches update packages and patches from the download server (or an upload proxy) into a
    ///     directory. The server lists its files in "Updates/index.txt" and "Patches/&lt;version&gt;/index.txt",
    ///     one "md5;file name" line each, the form of the update information's Md5sum entries. Files
    ///     already in the directory with the same checksum are not fetched again; a fetched file whose
    ///     checksum differs is named in ErrorList.
    /// </summary>
    public class DownloadManager
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(DownloadManager));
        private readonly Oem _product;
        private readonly string _downloadDirectory;
        private readonly Uri _baseAddress;
        private readonly NetworkCredential _credential;
        private readonly List<string> _versions = new List<string>();
        private string _updateServiceVersion = string.Empty;
        private bool _fetchBVIPatches;
        // "server path;md5;file name" of the files still to fetch
        private List<string> _pendingUpdates = new List<string>();
        private List<string> _pendingPatches = new List<string>();

        public DownloadPercentage UpdateDownloadPercentage;
        public DownloadPercentage PatchDownloadPercentage;
        public Action StartUpdateDownloadCallback;
        public Action StartPatchDownloadCallback;

        /// <summary>
        ///     Set when the last check could not reach the server.
        /// </summary>
        public bool ErrorOccur { get; private set; }

        /// <summary>
        ///     Names of the files of the last download that arrived damaged.
        /// </summary>
        public List<string> ErrorList { get; } = new List<string>();

        public DownloadManager(Oem product, string downloadDirectory, Uri baseAddress, NetworkCredential credential, bool fetchBVIPatches)
        {
            _product = product;
            _downloadDirectory = downloadDirectory;
            _baseAddress = baseAddress;
            _credential = credential;
            _fetchBVIPatches = fetchBVIPatches;
        }

        public void AddVersion(string version)
        {
            if (!string.IsNullOrWhiteSpace(version) && !_versions.Contains(version))
                _versions.Add(version);
        }

        /// <summary>
        ///     The version whose update packages are fetched; empty for every package of the product offered.
        /// </summary>
        public void SetUpdateServiceVersion(string version)
        {
            _updateServiceVersion = version ?? string.Empty;
        }

        public void EnableFetchingBVIPatches()
        {
            _fetchBVIPatches = true;
        }

        public bool CheckForNewUpdates()
        {
            string prefix = _product.GetUpdateFileName() + _updateServiceVersion;
            List<string> offered = ReadIndex("Updates/");
            if (offered == null)
                return false;
            List<string> packages = offered.Where(e => FileName(e).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
            _pendingUpdates = Missing(packages);
            return _pendingUpdates.Count > 0;
        }

        public bool CheckForNewPatches(List<ClientInformation> clients)
        {
            List<string> installedFeatures = clients.Where(c => c?.InstalledFeatures != null).SelectMany(c => c.InstalledFeatures).Distinct().ToList();
            List<string> patchNames = PatchFileNames(installedFeatures);
            var patches = new List<string>();
            foreach (string version in _versions)
            {
                List<string> offered = ReadIndex("Patches/" + version + "/");
                if (offered == null)
                    return false;
                patches.AddRange(offered.Where(e => patchNames.Any(n => FileName(e).Contains(n))));
            }
            _pendingPatches = Missing(patches);
            return _pendingPatches.Count > 0;
        }

        public void StartUpdateDownloadAsync()
        {
            List<string> files = _pendingUpdates;
            Task.Factory.StartNew(() => Download(files, () => UpdateDownloadPercentage)).ContinueWith(t => StartUpdateDownloadCallback?.Invoke());
        }

        public void StartPatchDownloadAsync()
        {
            List<string> files = _pendingPatches;
            Task.Factory.StartNew(() => Download(files, () => PatchDownloadPercentage)).ContinueWith(t => StartPatchDownloadCallback?.Invoke());
        }

        /// <summary>
        ///     The patch file name parts of the installed features, for this product or for all.
        /// </summary>
        private List<string> PatchFileNames(List<string> installedFeatures)
        {
            var names = new List<string>();
            foreach (var field in typeof(Feature).GetFields().Where(f => f.IsLiteral))
            {
                var featureName = (FeatureName)Attribute.GetCustomAttribute(field, typeof(FeatureName));
                if (featureName == null || !installedFeatures.Contains(featureName.StringValue))
                    continue;
                if (!_fetchBVIPatches && featureName.StringValue.StartsWith("BVI", StringComparison.Ordinal))
                    continue;
                names.AddRange(field.GetCustomAttributes(typeof(PatchFileName), false).Cast<PatchFileName>()
                    .Where(p => p.Oem == Oem.UNSPECIFIC || p.Oem == _product).Select(p => p.StringValue));
            }
            return names.Distinct().ToList();
        }

        private List<string> ReadIndex(string folder)
        {
            try
            {
                using (WebClient client = CreateClient())
                {
                    string index = client.DownloadString(new Uri(_baseAddress, folder + "index.txt"));
                    ErrorOccur = false;
                    return index.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Where(l => l.Contains(';')).Select(l => folder + FileName(l) + ";" + l.Trim()).ToList();
                }
            }
            catch (WebException e)
            {
                _log.Error("ReadIndex", " Can't read the file list at " + _baseAddress + folder + ": " + e.Message);
                ErrorOccur = true;
                return null;
            }
        }

        private List<string> Missing(List<string> entries)
        {
            return entries.Where(e =>
            {
                string file = Path.Combine(_downloadDirectory, FileName(e));
                return !File.Exists(file) || FileInformationHandler.ComputeMd5Sum(file, new System.IO.Abstractions.FileSystem()) != Md5(e);
            }).ToList();
        }

        private void Download(List<string> files, Func<DownloadPercentage> progress)
        {
            ErrorList.Clear();
            for (int i = 0; i < files.Count; i++)
            {
                string target = Path.Combine(_downloadDirectory, FileName(files[i]));
                int downloaded = i;
                try
                {
                    using (WebClient client = CreateClient())
                    {
                        client.DownloadProgressChanged += (s, e) => progress()?.Invoke(e.ProgressPercentage, downloaded, files.Count);
                        client.DownloadFileTaskAsync(new Uri(_baseAddress, files[i].Split(';')[0]), target).Wait();
                    }
                    if (FileInformationHandler.ComputeMd5Sum(target, new System.IO.Abstractions.FileSystem()) != Md5(files[i]))
                        ErrorList.Add(FileName(files[i]));
                }
                catch (Exception e)
                {
                    _log.Error("Download", " Download of " + files[i] + " failed: " + e.Message);
                    ErrorList.Add(FileName(files[i]));
                }
                progress()?.Invoke(100, i + 1, files.Count);
            }
        }

        private WebClient CreateClient()
        {
            var client = new WebClient();
            if (_credential != null && !string.IsNullOrEmpty(_credential.UserName))
                client.Credentials = _credential;
            return client;
        }

        private static string FileName(string entry) => entry.Substring(entry.LastIndexOf(';') + 1).Trim();

        private static string Md5(string entry)
        {
            string[] parts = entry.Split(';');
            return parts[parts.Length - 2].Trim().ToLowerInvariant();
        }
    }
}
