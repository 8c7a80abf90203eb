/*
 * Runs the server side of an update service. It loads update, patch, group and server settings
 * from XML files in the configuration directory and answers client requests about updates, patches
 * and restarts. Every client call passes through CheckForGroup, which stamps the client, places it
 * in its group or the default group and schedules a deferred save. A daily timer checks for
 * patches and then updates through DownloadManager instances, retrying after 30 to 60 minutes on
 * connection errors. Finished downloads are either published at once or flagged for manual
 * distribution, depending on the download option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.UpdateServer;
using SolneDor.UpdateServer.Enums;
using SolneDor.UpdateServerImpl.Helper;
using Timer = System.Timers.Timer;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    /// Derives from MarshalByRefObject so callers in another application domain or process reach
    /// this single instance by reference instead of receiving a copy.
    /// </summary>
    public class UpdateServerControl : MarshalByRefObject, SolneDorUpdateServer, ISolneDorUpdateServerGui
    {
        #region members

        /// <summary>
        /// Installer file name looked for when update information is rebuilt from an extracted
        /// update folder.
        /// </summary>
        private const string MSI_FILE_NAME = "SolneDor_Cayuga.msi";
        /// <summary>
        /// Installed feature names starting with this prefix, compared ordinally and
        /// case-sensitively, switch on the extra patch fetching the first time a client reports
        /// one.
        /// </summary>
        private const string BVI_FEATURES_PREFIX = "BVI";

        /// <summary>
        ///     the update check timer
        /// </summary>
        protected readonly Timer CheckAndDownloadTimer = new Timer();

        /// <summary>
        /// Guards _groups and every ClientInformation list inside it; taken by request handlers,
        /// the status timer, the constructor and the file writer. Monitor locks are reentrant, so a
        /// thread that already holds it can call methods that lock it again.
        /// </summary>
        private readonly object _groupsLock = new object();

        /// <summary>
        /// Batches group saves requested by client check-ins and CheckGroups into one deferred
        /// WriteGroupInformation call. It is only created for a valid product and is disposed first
        /// in Shutdown.
        /// </summary>
        private readonly IDelayedExecution _delayedWriteGroupInformation;

        /// <summary>
        /// Serializes writes of the group file so two concurrent saves never interleave their
        /// output.
        /// </summary>
        private readonly object _fileLock = new object();

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(UpdateServerControl));

        /// <summary>
        /// Fires periodically to report clients not seen for more than five minutes to the upload
        /// manager; the constructor supplies a five-minute timer when none is passed in.
        /// </summary>
        protected readonly ITimerService CheckStatusOfClients;

        private readonly IDownloadManagerFactory _downloadManagerFactory;

        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Holds the running product version as built by ReadProductVersion, with a fourth
        /// component appended after an underscore. GetVersionString reads its first entry, so code
        /// that calls it relies on ReadProductVersion having added one.
        /// </summary>
        private readonly List<string> _versionWithUnderscore = new List<string>();
        private readonly string _config64File = "upd64.conf.xml";
        private readonly string _configFile = "upd.conf.xml";
        /// <summary>
        /// The progress fields below use -1 for no file in progress and are reset by the matching
        /// download-finished handler.
        /// </summary>
        private int _currentPatchFile = -1;
        private int _currentUpdateFile = -1;
        private readonly string _groupFile = "clientsAndGroups.xml";
        private string _configurationPath;
        /// <summary>
        /// Set by the first client that reports a BVI feature and never cleared, so the downloaders
        /// are switched only once.
        /// </summary>
        private bool _fetchBVIPatches;

        /// <summary>
        ///     groups client information
        /// </summary>
        private Groups _groups = new Groups();

        /// <summary>
        /// Both timestamps stay at MinValue until the first success; the public getters pass them
        /// through TrimMinMax before handing them out.
        /// </summary>
        private DateTime _lastSuccessfulConnection = DateTime.MinValue;

        private DateTime _lastSuccessfulDownload = DateTime.MinValue;

        private readonly Oem _product;
        private readonly string _patchConfigFile = "patch.conf.xml";
        private readonly string _patchDirectory = string.Empty;
        private readonly string _restartFile = "restart";

        protected bool FirstStartup;

        private int _numberOfDownloadablePatchFiles;

        private int _numberOfDownloadableUpdateFiles;

        private DownloadManager _patchDownloader;

        /// <summary>
        /// Set when an asynchronous patch download starts and cleared by PatchDownloadFinished;
        /// while set, the timer and the online check skip new patch checks.
        /// </summary>
        private bool _patchDownloadInProgress;
        private PatchInformation _patchInformation;
        private int _percentOfCurrentPatchFileDownload;

        private int _percentOfCurrentUpdateFileDownload;

        /// <summary>
        /// Counts consecutive failed connection attempts in SetRetryTimer; reset after the third.
        /// </summary>
        private int _retry;

        private readonly string _serverConfigFile = "updateserver.conf.xml";

        /// <summary>
        ///     The configuration
        /// </summary>
        protected ServerConfiguration ServerConfiguration;

        protected DownloadManager UpdateDownloader;

        /// <summary>
        /// Update counterpart of _patchDownloadInProgress, cleared by UpdateDownloadFinished.
        /// </summary>
        private bool _updateDownloadInProgress;
        private readonly string _update64Directory = string.Empty;

        /// <summary>
        ///     The update information
        /// </summary>
        private UpdateInformation _updateInformation;

        private UpdateInformation _updateInformation64;

        private readonly string _updateDirectory = string.Empty;

        private readonly string _updateDownloadDirectory = string.Empty;

        /// <summary>
        /// Optional; every use is null-checked, so the server also runs without an upload manager.
        /// </summary>
        private IUploadManager _uploadManager;
        #endregion

        #region interface

        /// <summary>
        ///     Port at which the update service works.
        /// </summary>
        public int Port
        {
            // Falls back to port 0 when no configuration is set, as after the constructor's early
            // return for an unspecified product.
            get { return ServerConfiguration != null ? ServerConfiguration.Port : 0; }
        }

        /// <summary>
        ///     Timeout of sending connections in seconds.
        /// </summary>
        public int SendConnectionTimeout
        {
            get { return ServerConfiguration != null ? ServerConfiguration.SendConnectionTimeout : 60; }
        }

        private string ConfPath
        {
            get
            {
                // The directory is resolved and created once, and later reads return the cached
                // full path. If resolving or creating it throws, the error is logged, null is
                // returned and the next read tries again.
                if (_configurationPath != null)
                    return _configurationPath;

                string path = EnvironmentUtils.GetConfigurationDirectory();
                try
                {
                    IDirectoryInfo cpath = _fileSystem.DirectoryInfo.FromDirectoryName(path);
                    if (!cpath.Exists)
                        cpath.Create();

                    _configurationPath = cpath.FullName;
                }
                catch (Exception e)
                {
                    _log.Error("ConfPath", " Exception occured: " + e.Message);
                }
                return _configurationPath;
            }
        }

        private List<SolneDor.UpdateServer.ClientInformation> ClientInformationList
        {
            get
            {
                lock (_groupsLock)
                {
                    List<SolneDor.UpdateServer.ClientInformation> list = new List<SolneDor.UpdateServer.ClientInformation>();
                    // Builds a new flat list over all groups on each call. The list is a fresh
                    // copy, but its entries are the same ClientInformation objects stored in the
                    // groups, so changes to them affect the groups.
                    _groups.GroupList.ForEach(c => list.AddRange(c.ClientInformations));
                    return list;
                }
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Startup order matters: the saved update, 64-bit, patch and group files are read first,
        /// and each missing file marks a new installation. Then the server configuration is taken
        /// or loaded, the install folders are created, stored paths are realigned to them, changed
        /// data is written back, and ValidateServerConfiguration finally starts the download
        /// schedule.
        /// </summary>
        public UpdateServerControl(Oem product, IDownloadManagerFactory downloadManagerFactory, IUploadManager uploadManager, IFileSystem fileSystem,
            ServerConfiguration serverConfiguration = null, ITimerService checkStatusOfClients = null)
        {
            _uploadManager = uploadManager;

            if (checkStatusOfClients == null)
            {
                checkStatusOfClients = new DefaultTimerService(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), true);
            }

            CheckStatusOfClients = checkStatusOfClients;
            // Subscribed before the product check, so status reports run even when the constructor
            // returns early.
            CheckStatusOfClients.Elapsed += CheckStatusOfClients_Elapsed;

            // Returning here leaves the file system, delayed writer, configuration and folders
            // unset, so the instance cannot serve update requests.
            if (product == Oem.UNSPECIFIC)
            {
                _log.Error("UpdateServerControl", " No valid product found, UpdateServer won't start.");
                return;
            }

            _delayedWriteGroupInformation = new DelayedExecutionWithTimer(() => WriteGroupInformation(), 
                5000L, 10000L);

            _product = product;
            _fileSystem = fileSystem;

            string installationDirectory = EnvironmentUtils.GetInstallationDirectory();
            // ConfPath needs _fileSystem, so logging is only set up after that field is assigned.
            LoggerFactory.InitFromFileOrDefault(FileUtils.CombinePath(ConfPath, "updateserver.log4net.xml"),
                FileUtils.CombinePath(installationDirectory, "log", "updateserver.log"));
            _log.Info("UpdateServerControl", "");
            _log.Info("UpdateServerControl", "***********************************************************");
            _log.Info("UpdateServerControl", "*");
            _log.Info("UpdateServerControl", String.Format("* Start AutoUpdate-Server '{0}'", product));
            _log.Info("UpdateServerControl", "*");
            _log.Info("UpdateServerControl", "*");
            ReadProductVersion();
            _log.Info("UpdateServerControl", "*");
            _log.Info("UpdateServerControl", "***********************************************************");
            StartSystemLogging();

            // Each reader receives the flag from the previous one and can only turn it to true, so
            // if any of the update, 64-bit, patch or group files is missing, the startup counts as
            // a new installation.
            bool newInstallation = ReadUpdateInformation();
            newInstallation = ReadUpdate64Information(newInstallation);
            newInstallation = ReadPatchInformation(newInstallation);

            lock (_groupsLock)
            {
                newInstallation = ReadGroupInformation(newInstallation);

                // CheckGroups only requests a delayed save; writing here as well puts the cleaned
                // file on disk before startup continues.
                if (CheckGroups())
                    WriteGroupInformation();

                EvaluateGlobalRestart();

                // An injected configuration is used as is and counts as loaded. Otherwise a
                // missing or unreadable file yields a default ServerConfiguration and a false
                // flag, which keeps the download schedule from starting.
                bool loadConfigurationOk = true;
                if (serverConfiguration != null)
                    ServerConfiguration = serverConfiguration;
                else
                {
                    loadConfigurationOk = LoadConfiguration();
                    if (ServerConfiguration == null)
                        ServerConfiguration = new ServerConfiguration();
                }

                // GetOrCreateDirectory sets this to false whenever it had to create one of the
                // four folders.
                bool directoriesAvailable = true;
                _downloadManagerFactory = downloadManagerFactory ?? new DownloadManagerFactory(product);
                _updateDirectory = GetOrCreateDirectory(@"Tools\Update\UpdateService\Updates\x86\", "Set update directory to: ", ref directoriesAvailable);
                _update64Directory = GetOrCreateDirectory(@"Tools\Update\UpdateService\Updates\x64\", "Set update directory for 64bit to: ", ref directoriesAvailable);
                _updateDownloadDirectory = GetOrCreateDirectory(@"Tools\Update\UpdateService\Updates\", "Set update download directory to: ", ref directoriesAvailable);
                _patchDirectory = GetOrCreateDirectory(@"Tools\Update\UpdateService\Patches\", "Set patch directory to: ", ref directoriesAvailable);

                bool changes = false;
                // Example: a missing update, patch or group file selects automatic downloads. If
                // all files are present but a folder had to be created, downloads are disabled.
                // Otherwise the stored option is kept.
                if (newInstallation)
                {
                    ServerConfiguration.DownloadFromInternet = DownloadOption.Automatic;
                    _log.Info("UpdateServerControl", "New installation found, setting default configuration for automatic to: " + DownloadOption.Automatic);
                    changes = true;
                }
                else if (!directoriesAvailable)
                {
                    ServerConfiguration.DownloadFromInternet = DownloadOption.Disabled;
                    _log.Info("UpdateServerControl", "Found an old installation older than R5, setting default configuration for automatic to: " + DownloadOption.Disabled);
                    changes = true;
                }

                // Each call resets version and checksums when the stored path differs from the
                // folder just computed, so file lists for another folder are not handed to
                // clients.
                changes = SetUpdateInformationPath(changes);
                changes = SetUpdateInformation64Path(changes);
                changes = SetPatchInformationPath(changes);
                List<string> features = GetInstalledFeatures();

                // These three saves run only when something above changed; the group file may
                // still have been written earlier by the readers and CheckGroups.
                if (changes)
                {
                    WriteSettings();
                    WriteGroupInformation();
                    WriteConfiguration();
                }
                ValidateServerConfiguration(loadConfigurationOk, features);
            }
        }

        #endregion

        #region helper methods

        private void CheckStatusOfClients_Elapsed()
        {
            DateTime now = DateTime.Now;

            // A client counts as disconnected once its LastSeen lies more than five minutes back.
            // Entries loaded from the group file carry a fixed early LastSeen, so they are in this
            // list until they call in.
            var disconnectedClients = ClientInformationList.FindAll(client => now - client.LastSeen > TimeSpan.FromMinutes(5));
            _uploadManager?.OnClientStatusUpdate(disconnectedClients);
        }

      

        private string GetOrCreateDirectory(string folder, String logMessage, ref bool directoriesAvailable)
        {
            // The folder is relative to the installation directory. Any folder that had to be
            // created clears directoriesAvailable, which the constructor reads as an installation
            // whose folders did not exist yet.
            string directory = FileUtils.CombinePath(SolneDor.Base.EnvironmentUtils.GetInstallationDirectory(), folder);
            if (!_fileSystem.Directory.Exists(directory))
            {
                
                _fileSystem.Directory.CreateDirectory(directory);
                _log.Info("UpdateServerControl", logMessage + directory);
                directoriesAvailable = false;
            }
            return directory;
        }

        private bool SetPatchInformationPath(bool changes)
        {
            // A null path is turned into an empty string first so Equals can be called on it
            // below.
            if (_patchInformation != null && _patchInformation.Path == null)
            {
                _patchInformation.Path = string.Empty;
            }
            // For patches only the checksums are cleared; the two update variants below also clear
            // the version.
            if (_patchInformation != null && !_patchInformation.Path.Equals(_patchDirectory))
            {
                _patchInformation.Path = _patchDirectory;
                _patchInformation.Md5sum = new string[0];
                changes = true;
            }
            return changes;
        }

        private bool SetUpdateInformation64Path(bool changes)
        {
            if (_updateInformation64 != null && _updateInformation64.Path == null)
            {
                _updateInformation64.Path = string.Empty;
            }
            if (_updateInformation64 != null && !_updateInformation64.Path.Equals(_update64Directory))
            {
                _updateInformation64.Path = _update64Directory;
                _updateInformation64.Version = string.Empty;
                _updateInformation64.Md5sum = new string[0];
                changes = true;
            }
            return changes;
        }

        private bool SetUpdateInformationPath(bool changes)
        {
            if (_updateInformation != null && _updateInformation.Path == null)
            {
                _updateInformation.Path = string.Empty;
            }
            // Clearing Version makes ExtractPackageZipFile re-extract the next matching package,
            // because an empty version never counts as already extracted.
            if (_updateInformation != null && !_updateInformation.Path.Equals(_updateDirectory))
            {
                _updateInformation.Path = _updateDirectory;
                _updateInformation.Version = string.Empty;
                _updateInformation.Md5sum = new string[0];
                changes = true;
            }
            return changes;
        }

        private void EvaluateGlobalRestart()
        {
            try
            {
                // The marker file lies next to the running assembly; the first eight characters of
                // the CodeBase URI are cut off to get a local path from it.
                string restartFile = FileUtils.CombinePath(_fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase.Substring(8)), _restartFile);
                // When the marker exists, every group is flagged for restart and saved, then the
                // marker is deleted so the request applies once. If the delete fails it is logged,
                // and the marker is found again at the next start.
                if (_fileSystem.File.Exists(restartFile))
                {
                    lock (_groupsLock)
                    {
                        foreach (Group group in _groups.GroupList)
                        {
                            group.Restart = true;
                        }
                    }
                    WriteGroupInformation();
                    try
                    {
                        _fileSystem.File.Delete(restartFile);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("UpdateServerControl", " Exception occured: " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while locating the marker clears the restart flag of every group and
                // saves that state.
                _log.Error("UpdateServerControl", " Can't determine if restart option is necessary, setting it to false.");
                lock (_groupsLock)
                {
                    foreach (Group group in _groups.GroupList)
                    {
                        group.Restart = false;
                    }
                }
                WriteGroupInformation();
            }
        }


        /// <summary>
        /// An existing file replaces the groups with its contents. Without one, a single default
        /// group is created and saved, and the startup counts as a new installation.
        /// </summary>
        private bool ReadGroupInformation(bool newInstallation)
        {
            String fullPathOfGroupFile = _fileSystem.Path.Combine(ConfPath, _groupFile);
            lock (_groupsLock)
            {
                if (_fileSystem.File.Exists(fullPathOfGroupFile))
                    ReadGroupInformation();
                else
                {
                    _groups.GroupList.Add(new Group { GroupName = "default" });
                    WriteGroupInformation();
                    newInstallation = true;
                }
            }
            return newInstallation;
        }

        /// <summary>
        /// A present but unreadable file falls back to empty information without marking a new
        /// installation; only a missing file does that.
        /// </summary>
        private bool ReadPatchInformation(bool newInstallation)
        {
            String fullPathOfPatchFile = _fileSystem.Path.Combine(ConfPath, _patchConfigFile);
            if (_fileSystem.File.Exists(fullPathOfPatchFile))
            {
                try
                {
                    _patchInformation = FileInformationHandler.ReadXmlFile<PatchInformation>(fullPathOfPatchFile, _fileSystem);
                }
                catch (Exception)
                {
                    _log.Error("UpdateServerControl", " Can't read saved configuration file.");
                    _patchInformation = new PatchInformation { Md5sum = new string[0] };
                }
            }
            else
            {
                _patchInformation = new PatchInformation { Md5sum = new string[0] };
                newInstallation = true;
            }
            return newInstallation;
        }

        /// <summary>
        /// Same rules as ReadPatchInformation, applied to the 64-bit update file.
        /// </summary>
        private bool ReadUpdate64Information(bool newInstallation)
        {
            String fullPathOfUpdate64File = _fileSystem.Path.Combine(ConfPath, _config64File);
            if (_fileSystem.File.Exists(fullPathOfUpdate64File))
            {
                try
                {
                    _updateInformation64 = FileInformationHandler.ReadXmlFile<UpdateInformation>(fullPathOfUpdate64File, _fileSystem);
                }
                catch (Exception)
                {
                    _log.Error("UpdateServerControl", " Can't read update information file for 64 bit.");
                    _updateInformation64 = new UpdateInformation { Md5sum = new string[0] };
                }
            }
            else
            {
                _updateInformation64 = new UpdateInformation { Md5sum = new string[0] };
                newInstallation = true;
            }
            return newInstallation;
        }

        /// <summary>
        /// First reader in the chain, so it starts the new-installation flag instead of receiving
        /// one.
        /// </summary>
        private bool ReadUpdateInformation()
        {
            String fullPathOfUpdateFile = _fileSystem.Path.Combine(ConfPath, _configFile);
            if (_fileSystem.File.Exists(fullPathOfUpdateFile))
            {
                try
                {
                    _updateInformation = FileInformationHandler.ReadXmlFile<UpdateInformation>(fullPathOfUpdateFile, _fileSystem);
                }
                catch (Exception)
                {
                    _log.Error("UpdateServerControl", " Can't read update information file for 32 bit.");
                    _updateInformation = new UpdateInformation { Md5sum = new string[0] };
                }
            }
            else
            {
                _updateInformation = new UpdateInformation { Md5sum = new string[0] };
                return true;
            }

            return false;
        }

        private void ReadProductVersion()
        {
            try
            {
                String[] version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.');
                int[] numVersion = new int[version.Length];
                for (int i = 0; i < version.Length; i++)
                {
                    numVersion[i] = int.Parse(version[i]);
                }
                if(numVersion.Length<3)
                {
                    _versionWithUnderscore.Add("6.5.0");
                }
                else if (numVersion.Length == 3 || numVersion[3] == 0)
                {
                    _versionWithUnderscore.Add(numVersion[0].ToString() + '.' + numVersion[1].ToString()
                        + '.' + numVersion[2].ToString());
                }
                else
                {
                    _versionWithUnderscore.Add(numVersion[0].ToString() + '.' + numVersion[1].ToString()
                        + '.' + numVersion[2].ToString() + '_' + numVersion[3].ToString("00"));
                }
                _log.Info("UpdateServerControl", "* Software Version " + _versionWithUnderscore[0]);
            }
            catch (Exception ex)
            {
                _log.Error("UpdateServerControl", " Exception occurred: " + ex.Message);
            }
        }

        /// <summary>
        ///     Checks if the group of the client requires a restart after the client installed the updates.
        /// </summary>
        /// <param name="clientInformation">the information of the client</param>
        /// <returns>True if the client is in a group other than the default group and that group requires a restart</returns>
        public bool RestartNecessary(ClientInformation clientInformation)
        {
            // Clients without an address never need a restart.
            if (string.IsNullOrWhiteSpace(clientInformation?.IPAdress))
                return false;
            Group group;
            lock (_groupsLock)
            {
                // Groups are matched by the client's IPAdress only; the default group never
                // requests a restart, whatever its flag says.
                group = _groups.GroupList.FirstOrDefault(g => g.ClientInformations.Exists(c => c.IPAdress == clientInformation.IPAdress));
            }
            return group != null && !group.GroupName.Equals("default") && group.Restart;
        }

        /// <summary>
        ///     Checks whether new updates are available
        /// </summary>
        /// <param name="clientInformation">the information of the client</param>
        /// <returns>Update information</returns>
        public UpdateInformation UpdatesAvailable(ClientInformation clientInformation)
        {
            return UpdatesAvailable(clientInformation, _updateInformation);
        }

        /// <summary>
        ///     Checks whether new updates are available
        /// </summary>
        /// <param name="clientInformation">the information of the client</param>
        /// <returns>Update information</returns>
        public UpdateInformation UpdatesAvailable64(ClientInformation clientInformation)
        {
            return UpdatesAvailable(clientInformation, _updateInformation64);
        }

        /// <summary>
        ///     Checks whether new updates are available
        /// </summary>
        /// <param name="clientInformation">the information of the client</param>
        /// <param name="updateInformation">the updateInformation</param>
        /// <returns>Update information</returns>
        private UpdateInformation UpdatesAvailable(ClientInformation clientInformation, UpdateInformation updateInformation)
        {
            // UpdatesAvailable and UpdatesAvailable64 share this path and differ only in whether
            // the 32-bit or 64-bit information goes to the factory.
            if (clientInformation == null || String.IsNullOrWhiteSpace(clientInformation.IPAdress))
                return UpdateInformationFactory.GetDefaultUpdateInformation();

            Group group;
            int delay;
            // CheckForGroup also records the visit. It returns null for a client seen for the
            // first time, so that client gets the default answer even though it has just been
            // placed in the default group.
            group = CheckForGroup(clientInformation, out delay);
            if (group != null)
            {
                return UpdateInformationFactory.GetGroupUpdateInformation(@group, updateInformation, delay
                    , CheckReadyStatusInDefaultGroup());
            }

            return UpdateInformationFactory.GetDefaultUpdateInformation();
        }

        private Group CheckForGroup(ClientInformation clientInformation, out int delay)
        {
            Group returnGroup = null;
            delay = 0;
            lock (_groupsLock)
            {
                try
                {
                    bool found = false;
                    // The incoming object is stamped and then replaces the stored entry with the
                    // same address, so the newest report from a client wins.
                    clientInformation.LastSeen = DateTime.Now;
                    clientInformation.RemoteClientIpAdress = _uploadManager?.GetClientIpAdress();
                    foreach (Group group in _groups.GroupList)
                    {
                        foreach (ClientInformation cInfo in group.ClientInformations)
                        {
                            // delay counts the entries ahead of the matching client in its own
                            // group. Example: a client third in its group gets delay 2; delay is
                            // reset to 0 before the next group is searched.
                            if (cInfo.IPAdress.Equals(clientInformation.IPAdress))
                            {
                                // The entry moves to the end of its group. Breaking right after
                                // the change keeps the foreach from continuing over a modified
                                // list.
                                group.ClientInformations.Remove(cInfo);
                                group.ClientInformations.Add(clientInformation);
                                found = true;
                                break;
                            }
                            delay++;
                        }
                        if (found)
                        {
                            returnGroup = group;
                            break;
                        }
                        delay = 0;
                    }
                    if (!found)
                    {
                        // Unknown clients join the first group named default. Without such a group
                        // the client is not stored and nothing is saved.
                        foreach (Group group in _groups.GroupList.Where(group => group.GroupName.Equals("default")))
                        {
                            group.ClientInformations.Add(clientInformation);
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        // The save goes through the delayed writer so a burst of client calls
                        // causes one file write.
                        _delayedWriteGroupInformation.RequestExecution();
                    }
                }
                catch (Exception)
                {
                    // Exceptions are logged and swallowed; the caller then gets null or the group
                    // found before the failure.
                    _log.Error("CheckForGroup", " Updating the client information failed.");
                }
            }
            return returnGroup;
        }

        public void SendInformation(ClientInformation clientInformation)
        {
            // Only records the client's visit through CheckForGroup; the group and delay it finds
            // are discarded.
            if (clientInformation == null || String.IsNullOrWhiteSpace(clientInformation.IPAdress))
                return;

            int notUsed;
            CheckForGroup(clientInformation, out notUsed);
        }

        /// <summary>
        ///     Checks whether new patches are available
        /// </summary>
        /// <param name="clientInformation">the information of the client</param>
        /// <returns>Patch information</returns>
        public PatchInformation PatchesAvailable(ClientInformation clientInformation)
        {
            if (clientInformation == null || String.IsNullOrWhiteSpace(clientInformation.IPAdress))
                return PatchInformationFactory.GetDefaultPatchInformation();

            // The first client reporting a feature with the BVI prefix turns on extra patch
            // fetching, both in the factory for downloaders created later and in a patch
            // downloader that already exists.
            if (!_fetchBVIPatches && clientInformation.InstalledFeatures.Any(f => f.StartsWith(BVI_FEATURES_PREFIX, StringComparison.Ordinal)))
            {
                _log.Info("PatchesAvailable", "BVI installation detected on client with address '" + clientInformation.IPAdress + "'.");
                _fetchBVIPatches = true;
                _downloadManagerFactory.EnableFetchingRALVETOPatches();
                _patchDownloader?.EnableFetchingBVIPatches();
            }

            Group group;
            int delay;
            group = CheckForGroup(clientInformation, out delay);
            if (group != null)
            {
                // The same group-and-delay rule as for updates applies, together with the
                // readiness of the default group.
                return PatchInformationFactory.GetGroupPatchInformation(group, _patchInformation, delay, CheckReadyStatusInDefaultGroup());
            }
            return PatchInformationFactory.GetDefaultPatchInformation();
        } 

        public DateTime GetLastSuccessfulDownloadTime()
        {
            return _lastSuccessfulDownload.TrimMinMax();
        }

        public DateTime GetLastSuccessfulConnectTime()
        {
            return _lastSuccessfulConnection.TrimMinMax();
        }

        /// <summary>
        ///     Get all connected clients
        /// </summary>
        /// <returns>Client list</returns>
        public ClientInformation[] GetAllClients()
        {
            lock (_groupsLock)
                return ClientInformationList.ToArray();
        }

        public Groups GetAllGroupsWithClients()
        {
            // Returns the shared Groups instance itself, not a copy; changes made through it
            // change server state directly, and the lock no longer covers them once this returns.
            lock (_groupsLock)
                return _groups;
        }

        public bool GroupExists(string groupName)
        {
            bool result = false;
            lock (_groupsLock)
            {
                if (_groups.GroupList.Any(currGroup => currGroup.GroupName.Equals(groupName)))
                {
                    result = true;
                }
            }
            return result;
        }

        public bool AddOrUpdateGroup(Group updatedOrNewGroup)
        {
            lock (_groupsLock)
            {
                try
                {
                    // Removing first moves the old group's clients back into default; AddGroup
                    // then takes the new group's clients out of default. Example: replacing group
                    // A holding client X with A holding client Y leaves X in default and Y only in
                    // A.
                    RemoveGroup(updatedOrNewGroup.GroupName);
                    AddGroup(updatedOrNewGroup);

                    return WriteGroupInformation();
                }
                catch (Exception e)
                {
                    _log.Error("addOrUpdateGroup", " Updating group information failed.");
                    _log.Error("addOrUpdateGroup", e.StackTrace);
                    return false;
                }
            }
        }

        public bool DeleteFollowingClients(List<string> clientsToDelete)
        {
            lock (_groupsLock)
            {
                try
                {
                    // Clients are matched by IPAdress in every group, so a listed address
                    // disappears wherever it is stored.
                    _groups.GroupList.ForEach(g => g.ClientInformations.RemoveAll(c => clientsToDelete.Contains(c.IPAdress)));
                    return WriteGroupInformation();
                }
                catch (Exception e)
                {
                    _log.Error("deleteFollowingClients", " Updating group information failed.");
                    _log.Error("deleteFollowingClients", e.StackTrace);
                    return false;
                }
            }
        }

        public bool DeleteGroup(string groupName)
        {
            lock (_groupsLock)
            {
                try
                {
                    RemoveGroup(groupName);
                    return WriteGroupInformation();
                }
                catch (Exception e)
                {
                    _log.Error("DeleteGroup", " Deleting group " + groupName + " failed.");
                    _log.Error("DeleteGroup", e.StackTrace);
                    return false;
                }
            }
        }

        public bool RenameGroup(string oldName, string newName)
        {
            lock (_groupsLock)
            {
                var group = _groups.GroupList.FirstOrDefault(g => g.GroupName.Equals(oldName));
                if (group != null)
                {
                    // Only the first group with the old name is renamed; when none matches,
                    // nothing is saved and false is returned.
                    group.GroupName = newName;

                    return WriteGroupInformation();
                }
            }
            return false;
        }

        public void SetUpdateInformation(InfoPackage infoPackage)
        {
            // All three fields are replaced together, saved to their XML files and forwarded to
            // the upload manager when one is present.
            _updateInformation = infoPackage.UpdateInformation;
            _updateInformation64 = infoPackage.UpdateInformation64;
            _patchInformation = infoPackage.PatchInformation;

            WriteSettings();

            if (_uploadManager != null)
            {
                _uploadManager.SetUpdateInformation(infoPackage);
            }

            _log.Info("setUpdateInformation", " Wrote new configuration for update information.");
        }


        public void SetUpdateInformation(UpdateInformation updateInformation, UpdateInformation updateInformation64, PatchInformation patchInformation)
        {
            SetUpdateInformation(new InfoPackage { UpdateInformation = updateInformation, UpdateInformation64 = updateInformation64, PatchInformation = patchInformation });
        }

        public void ClearClientList()
        {
            // Only the client lists are emptied; the groups and their settings stay.
            lock (_groupsLock)
                _groups.GroupList.ForEach(g => g.ClientInformations.Clear());
            WriteGroupInformation();
        }

        /// <summary>
        ///     Published by the service for as long as it runs, so it never expires.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public UpdateInformation GetUpdateInformation()
        {
            return _updateInformation;
        }

        public UpdateInformation GetUpdateInformation64()
        {
            return _updateInformation64;
        }

        public PatchInformation GetPatchInformation()
        {
            return _patchInformation;
        }

        public bool CheckForPatchesOnline()
        {
            // Refused during the first startup check and while a patch download runs.
            if (FirstStartup || _patchDownloadInProgress)
                return false;

            CreateDownloadManager(_patchDirectory, ref _patchDownloader);

            List<string> versionList = new List<string>();

            // In web and automatic modes the server's own version is checked besides the versions
            // reported by clients.
            if (ServerConfiguration.DownloadFromInternet == DownloadOption.WebDownload || ServerConfiguration.DownloadFromInternet == DownloadOption.Automatic)
            {
                versionList.Add(GetVersionString());
            }
            versionList.AddRange(FileInformationHandler.GetVersionsForPatches(ClientInformationList));

            foreach (string version in versionList)
            {
                _patchDownloader.AddVersion(version);
            }
            return _patchDownloader.CheckForNewPatches(ClientInformationList);
        }

        public bool CheckForUpdatesOnline()
        {
            if (FirstStartup || _updateDownloadInProgress)
                return false;

            CreateDownloadManager(_updateDownloadDirectory, ref UpdateDownloader);
            // The version given to the downloader comes from FileInformationHandler with the
            // client list; when it equals the server's own version, an empty string is passed
            // instead.
            string version = GetVersionString();
            version = FileInformationHandler.GetVersionString(ClientInformationList, version);

            if (version == GetVersionString())
            {
                version = string.Empty;
            }
            UpdateDownloader.SetUpdateServiceVersion(version);
            // Without ExplicitDownloadUpdate the result is false and no online check is made,
            // though the downloader is still prepared.
            return ServerConfiguration.ExplicitDownloadUpdate && UpdateDownloader.CheckForNewUpdates();
        }

        public DownloadProgress GetPatchDownloadProgress()
        {
            // Builds a fresh snapshot of the progress fields on each call.
            return new DownloadProgress
            {
                DownloadInProgress = _patchDownloadInProgress,
                NumberOfDownloadableFiles = _numberOfDownloadablePatchFiles,
                PercentOfCurrentFileDownload = _percentOfCurrentPatchFileDownload,
                CurrentFileDownload = _currentPatchFile
            };
        }

        public DownloadProgress GetUpdateDownloadProgress()
        {
            return new DownloadProgress
            {
                DownloadInProgress = _updateDownloadInProgress,
                NumberOfDownloadableFiles = _numberOfDownloadableUpdateFiles,
                PercentOfCurrentFileDownload = _percentOfCurrentUpdateFileDownload,
                CurrentFileDownload = _currentUpdateFile
            };
        }

        public bool StartDistributingPatchesAndUpdate()
        {
            // Used in the modes that do not publish downloads at once: content waiting behind
            // these flags is published here, the flags are cleared, and the configuration and
            // update files are saved.
            if (ServerConfiguration.OnlinePatchesAvailable)
            {
                if (_patchDirectory != null && !_patchDirectory.Equals(string.Empty) &&
                    _fileSystem.Directory.Exists(_patchDirectory))
                {
                    UpdatePatchInformation();
                }
                ServerConfiguration.OnlinePatchesAvailable = false;
            }

            if (ServerConfiguration.OnlineUpdatesAvailable)
            {
                ExtractUpdatePackageZipFileIfNotExtracted();
                ServerConfiguration.OnlineUpdatesAvailable = false;
            }

            WriteConfiguration();

            return WriteSettings();
        }

        /// <summary>
        /// The old folder is removed recursively, and a failure such as a missing folder is only
        /// logged. The folder is then recreated, the archive extracted into it, and the update
        /// information rebuilt from its contents and handed back through the ref parameter.
        /// </summary>
        private void DeleteAndCreateDirectory(string dirToDelAndCreate, string file, ref UpdateInformation baseInfo, string logMessage)
        {
            // Checked before anything is deleted, so no folder is emptied for a call that has no
            // target information.
            if (baseInfo == null)
            {
                throw new ArgumentNullException("baseInfo is null!");
            }
            try
            {
                _fileSystem.Directory.Delete(dirToDelAndCreate, true);
            }
            catch (Exception ex)
            {
                _log.Error(logMessage, " Exception occured: " + ex.Message);
            }

            _log.Info("DeleteAndCreateDirectory", "Extract file " + file + "...");
            _fileSystem.Directory.CreateDirectory(dirToDelAndCreate);
            var extractor = ArchiveExtractorFactory.CreateSharpZipLibExtractor();
            extractor.ExtractArchive(file, dirToDelAndCreate);
            baseInfo = FileInformationHandler.BuildUpdateInformation(dirToDelAndCreate, _fileSystem, MSI_FILE_NAME);
        }

        private void UpdatePatchInformation()
        {
            // PatchDateTime is set to the default DateTime value.
            PatchInformation pInfo = new PatchInformation
            {
                Path = _patchDirectory, 
                PatchDateTime = new DateTime()
            };
            if (!pInfo.Path.Equals(string.Empty))
            {
                string[] files = _fileSystem.Directory.GetFiles(pInfo.Path, "*.zip");

                List<String> md5 = new List<string>();

                foreach (string file in files)
                {
                    IFileInfo fi = _fileSystem.FileInfo.FromFileName(file);

                    if (fi.Exists)
                    {
                        FileInformationHandler.RemoveSecurityFlagFromFile(fi);
                        String md5Data = FileInformationHandler.ComputeMd5Sum(fi.FullName, _fileSystem);
                        // Each entry is the checksum, a semicolon and the file name; the security
                        // flag is removed from each zip before it is hashed.
                        md5.Add(md5Data + ";" + fi.Name);
                    }
                }

                pInfo.Md5sum = md5.ToArray();

                // Publishing goes through SetUpdateInformation, so the new list is saved and
                // forwarded like any other change.
                SetUpdateInformation(new InfoPackage { UpdateInformation = _updateInformation, UpdateInformation64 = _updateInformation64, PatchInformation = pInfo });
            }
        }

        public bool UpdateOrPatchesReadyForDistribution()
        {
            if (ServerConfiguration == null)
                return false;
            return ServerConfiguration.OnlinePatchesAvailable || ServerConfiguration.OnlineUpdatesAvailable;
        }

        public void StartDownloadOfUpdatesOrPatches()
        {
            // A manual run is ignored when downloads are disabled.
            if (ServerConfiguration.DownloadFromInternet != DownloadOption.Disabled)
            {
                _log.Info("StartDownloadOfUpdatesOrPatches", " Download of updates and patches were triggered manually.");
                // Runs the full check synchronously on the caller's thread before the timer is
                // rescheduled.
                CheckAndDownloadTimer_Elapsed(null, null);
                CheckAndDownloadTimer.Stop();
                // TimeDownloadFromInternet is a time of day in milliseconds. Example: a configured
                // 03:00 is 10,800,000; at 10:00, which is 36,000,000, the else branch gives
                // 86,400,000 minus 25,200,000, so 61,200,000 ms or 17 hours until the next run.
                if (DateTime.Now.TimeOfDay.TotalMilliseconds < ServerConfiguration.TimeDownloadFromInternet)
                {
                    CheckAndDownloadTimer.Interval = ServerConfiguration.TimeDownloadFromInternet - DateTime.Now.TimeOfDay.TotalMilliseconds;
                }
                else
                {
                    CheckAndDownloadTimer.Interval = 24 * 60 * 60 * 1000 - (DateTime.Now.TimeOfDay.TotalMilliseconds - ServerConfiguration.TimeDownloadFromInternet);
                }


                // Hours and minutes are derived only for the log line.
                int hours = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60 / 60) % 24);
                int minutes = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60) % 60);

                _log.Info("StartDownloadOfUpdatesOrPatches", " Set next check at: " + hours + ":" + minutes);

                try
                {
                    // Removing before adding keeps exactly one subscription, however often this
                    // runs.
                    CheckAndDownloadTimer.Elapsed -= CheckAndDownloadTimer_Elapsed;
                    CheckAndDownloadTimer.Elapsed += CheckAndDownloadTimer_Elapsed;
                    CheckAndDownloadTimer.Start();
                }
                catch (Exception ex)
                {
                    _log.Error("StartDownloadOfUpdatesOrPatches", " There were some errors in setting the update timer, please check this in the UpdateService Administration tool.");
                    _log.Error("StartDownloadOfUpdatesOrPatches", ex.Message);
                }
            }
        }

        private void ValidateServerConfiguration(bool serverConfigOk, List<string> features)
        {
            // Without a loaded configuration neither the first check nor the download timer is
            // started.
            if (!serverConfigOk)
            {
                _log.Info("UpdateServerControl", " No UpdateInformation available, please start administration GUI and set one.");
                return;
            }
            _log.Info("UpdateServerControl", " Initialization of UpdateServer successfully.");

            // FirstStartup is set before the background task starts, so the online check methods
            // refuse to run and errors do not arm the retry timer during that check.
            if (ServerConfiguration.DownloadFromInternet != DownloadOption.Disabled)
            {

                FirstStartup = true;
                CheckAndDownloadTimer.AutoReset = true;
                // The continuation runs whether the check finished or threw, and it sets up the
                // daily schedule.
                Task.Factory.StartNew(() => FirstStartupCheck(features))
                    .ContinueWith(FirstStartupCheckFinished);
            }
        }

        private void FirstStartupCheck(List<string> features)
        {
            // Only an empty, non-null list starts polling: installed features are queried again
            // once per minute for up to ten minutes before the first check runs.
            if (features != null && features.Count == 0)
            {
                features = GetInstalledFeatures();
                for (DateTime start = DateTime.Now; features.Count == 0 && DateTime.Now - start < TimeSpan.FromMinutes(10); features = GetInstalledFeatures())
                {
                    _log.Info("UpdateServerControl", " Waiting for installer info, will try again in 1 minute.");
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                }

                if (features.Count == 0)
                {
                    _log.Info("UpdateServerControl", " Could not determine the installation.");
                }
            }
            CheckAndDownloadTimer_Elapsed(null, null);
        }

        #endregion

        #region shutdown

        /// <summary>
        ///     stops the timer and all running upload and download
        /// </summary>
        public void Shutdown()
        {
            // Catch any exception due to already being disposed.
            // We don't need to capture such problems anyway.
            try
            {
                // The delayed writer is disposed first, so no deferred save runs after the final
                // synchronous writes below.
                _delayedWriteGroupInformation.Dispose();
                ShutdownUploadManager();

                WriteGroupInformation();
                WriteSettings();
            }
            catch
            {
            }
        }

        private void StartSystemLogging()
        {
            // Installation details are registered as a log source; the environment is logged once
            // in the background, after which status logging repeats at equal 15-minute intervals.
            SystemStatusLogging.RegisterLogInformation(new SystemLogger(InstallationManager.GetInstance()).LogInstallationInformation);
            TimerIntervalCalculatorEqualInterval intervalCalculator = new TimerIntervalCalculatorEqualInterval(TimeSpan.FromMinutes(15));
            Task.Factory.StartNew(SystemStatusLogging.LogSystemEnvironment)
                .ContinueWith((t) => SystemStatusLogging.StartStatusLogging(intervalCalculator));           
        }
      

        private List<string> GetInstalledFeatures()
        {
            List<string> features = new List<string>();
            try
            {
                // Queries Windows Installer through its COM ProgID; products whose name cannot be
                // read are skipped.
                WindowsInstaller.Installer installer = (WindowsInstaller.Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
                foreach (string product in installer.Products)
                {
                    string productName;
                    try
                    {
                        productName = installer.get_ProductInfo(product, "InstalledProductName");
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Only products whose name maps to an Oem through GetProduct contribute
                    // features.
                    Oem? currentOem = productName.GetProduct();
                    if (currentOem != null)
                    {
                        _log.Info("GetInstalledFeatures", " SolneDor installation found with the product code: " + product);
                        foreach (string featureName in installer.get_Features(product))
                        {
                            WindowsInstaller.MsiInstallState state = installer.get_FeatureState(product, featureName);
                            // Features installed locally or run from source count as installed;
                            // all other states are ignored.
                            if (state == WindowsInstaller.MsiInstallState.msiInstallStateLocal || state == WindowsInstaller.MsiInstallState.msiInstallStateSource)
                            {
                                features.Add(featureName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure returns the features collected so far, possibly none, which
                // FirstStartupCheck treats as installer data not yet available.
                _log.Error("GetInstalledFeatures", " Exception occured: " + e.Message);
            }
            return features;
        }

        private bool CheckGroups()
        {
            _log.Info("UpdateServerControl", " Checking group file for inconsistency.");
            bool foundInvalidEntries = false;
            lock (_groupsLock)
            {
                // Entries with a blank address are removed, and each group that held one is logged
                // once.
                foreach (Group group in _groups.GroupList.Where(group => group.ClientInformations.Any(c => String.IsNullOrWhiteSpace(c.IPAdress))))
                {
                    foundInvalidEntries = true;
                    _log.Info("UpdateServerControl", " Found invalid entries in the group '" + @group.GroupName + "', they will be removed from it.");
                    group.ClientInformations.RemoveAll(c => String.IsNullOrWhiteSpace(c.IPAdress));                    
                }
            }

            if(foundInvalidEntries)
                _delayedWriteGroupInformation.RequestExecution();

            // Returns true when something was removed, so the constructor writes the file at once.
            return foundInvalidEntries;
        }

        private void FirstStartupCheckFinished(Task task)
        {
            try 
            {
                // Runs after the first check whatever its outcome: clearing FirstStartup lets
                // later errors arm the retry timer, and the next run is set to the configured time
                // of day.
                CheckAndDownloadTimer.Stop();
                FirstStartup = false;

                if (DateTime.Now.TimeOfDay.TotalMilliseconds < ServerConfiguration.TimeDownloadFromInternet)
                {
                    CheckAndDownloadTimer.Interval = ServerConfiguration.TimeDownloadFromInternet - DateTime.Now.TimeOfDay.TotalMilliseconds;
                }
                else
                {
                    CheckAndDownloadTimer.Interval = 24 * 60 * 60 * 1000 - (DateTime.Now.TimeOfDay.TotalMilliseconds - ServerConfiguration.TimeDownloadFromInternet);
                }

                int hours = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60 / 60) % 24);
                int minutes = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60) % 60);
                _log.Info("UpdateServerControl", " Set next check at: " + hours + ":" + minutes);
                try
                {
                    CheckAndDownloadTimer.Elapsed -= CheckAndDownloadTimer_Elapsed;
                    CheckAndDownloadTimer.Elapsed += CheckAndDownloadTimer_Elapsed;
                    CheckAndDownloadTimer.Start();
                }
                catch (Exception ex)
                {
                    _log.Error("UpdateServerControl", " There were some errors in setting the update timer, please check this in the UpdateService Administration tool.");
                    _log.Error("UpdateServerControl", ex.Message);
                }
            }
            catch(Exception ex)
            {
                _log.Error("FirstStartupCheckFinished", " There were some errors in first startup check for updates.");
                _log.Error("FirstStartupCheckFinished", ex.Message);
            }
        }

        protected virtual void SetRetryTimer()
        {
            _log.Error("CheckAndDownloadTimer_Elapsed", " Can't connect to the update server or too many connections at the update server.");
            _retry++;
            // The seed is the current millisecond, so it ranges from 0 to 999.
            Random r = new Random(DateTime.Now.Millisecond);
            // Retries wait a random 30 to 60 minutes.
            CheckAndDownloadTimer.Interval = r.Next(1800000, 3600000);

            // The third consecutive failure resets the counter and replaces the retry delay with
            // the time left until the configured download time, using the same arithmetic as the
            // other schedulers.
            if (_retry >= 3)
            {
                _log.Error("CheckAndDownloadTimer_Elapsed", " Tried several times to connect to the update server, can't reach it. So giving it up for today and try at the configured time again.");
                _retry = 0;
                if (DateTime.Now.TimeOfDay.TotalMilliseconds < ServerConfiguration.TimeDownloadFromInternet)
                {
                    CheckAndDownloadTimer.Interval = ServerConfiguration.TimeDownloadFromInternet - DateTime.Now.TimeOfDay.TotalMilliseconds;
                }
                else
                {
                    CheckAndDownloadTimer.Interval = 24 * 60 * 60 * 1000 - (DateTime.Now.TimeOfDay.TotalMilliseconds - ServerConfiguration.TimeDownloadFromInternet);
                }

                int hours = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60 / 60) % 24);
                int minutes = (int)((ServerConfiguration.TimeDownloadFromInternet / 1000 / 60) % 60);

                _log.Info("CheckAndDownloadTimer_Elapsed", " Set next check at: " + hours + ":" + minutes);
            }
            _log.Info("CheckAndDownloadTimer_Elapsed", " Will try to connect in " + ((int)(CheckAndDownloadTimer.Interval / 1000 / 60)) + " minutes again");
            // Starting the timer here keeps the schedule alive after a failed check, because the
            // timer handler returns without starting it.
            CheckAndDownloadTimer.Start();
        }

        protected void CheckAndDownloadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _log.Info("CheckAndDownloadTimer_Elapsed", " CheckAndDownloadTimer triggered, looking for patches and updates.");
            // The timer is stopped while checking and defaults to one day; a retry may shorten the
            // interval again.
            CheckAndDownloadTimer.Stop();
            CheckAndDownloadTimer.Interval = 24 * 60 * 60 * 1000;
            try
            {
                // Patches are checked before updates. A false result means a connection error: the
                // update check is skipped and restarting the timer is left to SetRetryTimer or,
                // during the first startup check, to FirstStartupCheckFinished.
                if (!_patchDownloadInProgress && !CheckAndDownloadPatches())
                {
                    return;
                }

                if (!_updateDownloadInProgress && !CheckAndDownloadUpdates())
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failed check is tried again the next day.
                _log.Error("CheckAndDownloadTimer_Elapsed", " Exception occured: " + ex.Message);
            }

            // Reached after success or after an exception, so the next run comes a day later.
            CheckAndDownloadTimer.Start();
        }

        protected virtual bool CheckAndDownloadUpdates()
        {

            // When updates are available the old zips are replaced by an asynchronous download.
            // Otherwise a downloader error takes the retry path, and in the publishing modes zips
            // already present are extracted if that has not happened yet.
            if (CheckForAvailableUpdates())
            {
                StartAsyncUpdateDownloads();
            }
            else
            {
                if (UpdateDownloader.ErrorOccur)
                {
                    if (!FirstStartup)
                    {
                        SetRetryTimer();
                    }
                    return false;
                }
                if (ShouldDownloadedFilesExtracted())
                {
                    ExtractUpdatePackageZipFileIfNotExtracted();
                }
                // Records a connection that worked even though no new updates were found.
                _lastSuccessfulConnection = DateTime.Now;
            }
            return true;
        }

        private void ExtractUpdatePackageZipFileIfNotExtracted()
        {
            // Security flags are cleared on every zip first; only packages whose name contains the
            // product's update file name are extracted, and for CAYUGA also those named for
            // LANRATRA_VMS.
            if (_updateDownloadDirectory != null && !_updateDownloadDirectory.Equals(string.Empty) && _fileSystem.Directory.Exists(_updateDownloadDirectory))
            {
                string[] items = _fileSystem.Directory.GetFiles(_updateDownloadDirectory, "*.zip");
                foreach (string item in items)
                {
                    IFileInfo fi = _fileSystem.FileInfo.FromFileName(item);
                    if (fi.Exists)
                    {
                        FileInformationHandler.RemoveSecurityFlagFromFile(fi);
                    }
                }
                foreach (string item in items)
                {
                    if (item.Contains(_product.GetUpdateFileName()) ||
                        (_product == Oem.CAYUGA && item.Contains(Oem.LANRATRA_VMS.GetUpdateFileName())))
                    {
                        // The x86 test looks at the file name only, while the x64 test looks at
                        // the whole path.
                        if (_fileSystem.Path.GetFileName(item).Contains("x86"))
                        {
                            ExtractPackageZipFile(item, ref _updateInformation, _updateDirectory, _configFile);
                        }
                        else if (item.Contains("x64"))
                        {
                            ExtractPackageZipFile(item, ref _updateInformation64, _update64Directory, _config64File);
                        }
                    }
                }
                // The information is saved and forwarded even when nothing was extracted.
                SetUpdateInformation(new InfoPackage { UpdateInformation = _updateInformation, UpdateInformation64 = _updateInformation64, PatchInformation = _patchInformation });
            }
        }

        private void ExtractPackageZipFile(string item, ref UpdateInformation updateInformationVersion, String updateVersionDirectory, String updateConfigFile)
        {
            // The stored information is reread from disk first; if reading fails, the value in
            // memory is kept.
            String fullPathOfUpdateConfigFile = _fileSystem.Path.Combine(ConfPath, updateConfigFile);

            if (_fileSystem.File.Exists(fullPathOfUpdateConfigFile))
            {
                try
                {
                    updateInformationVersion = FileInformationHandler.ReadXmlFile<UpdateInformation>(fullPathOfUpdateConfigFile, _fileSystem);
                }
                catch (Exception)
                {
                    _log.Error("UpdateServerControl", " Can't read update information file for 64 bit.");
                }
            }

            // Extraction is skipped when the package name contains the stored version. Example: a
            // stored 6.5.2 and a package name containing 6.5.2 means nothing is done, while an
            // empty version always re-extracts.
            if (String.IsNullOrWhiteSpace(updateInformationVersion.Version) ||
                !item.Contains(updateInformationVersion.Version))
            {
                DeleteAndCreateDirectory(updateVersionDirectory, item, ref updateInformationVersion, "ExtractPackageZipFile");
            }
        }

        protected virtual bool CheckForAvailableUpdates()
        {
            // Unlike CheckForUpdatesOnline, this runs from the timer and picks the target version
            // from client licenses.
            string version = GetHighestVersionInSystem();

            CreateDownloadManager(_updateDownloadDirectory, ref UpdateDownloader);
            UpdateDownloader.SetUpdateServiceVersion(version);
            bool result = false;
            // Without ExplicitDownloadUpdate false is returned without contacting the server.
            if (ServerConfiguration.ExplicitDownloadUpdate)
            {
                result = UpdateDownloader.CheckForNewUpdates();
            }
            return result;
        }

        protected virtual string GetHighestVersionInSystem()
        {
            string version = GetVersionString();
            foreach (var clientInformation in ClientInformationList)
            {
                // Only the first three dot-separated numbers are compared, so each license version
                // needs at least three numeric parts. Example: server 6.5.2 with licenses 6.5.10
                // and 6.6.0 ends at 6.6.0; 6.5.10 beats 6.5.2 first because 10 is numerically
                // greater than 2.
                if (clientInformation?.SolneDorVersionInLicense != null &&
                    !string.IsNullOrWhiteSpace(clientInformation.SolneDorVersionInLicense))
                {
                    string proposedVersion = clientInformation.SolneDorVersionInLicense;
                    string[] proposedNumbers = proposedVersion.Split('.');
                    string[] currentNumbers = version.Split('.');
                    if (Convert.ToInt32(proposedNumbers[0]) > Convert.ToInt32(currentNumbers[0]))
                    {
                        version = proposedVersion;
                        continue;
                    }
                    if (Convert.ToInt32(proposedNumbers[0]) == Convert.ToInt32(currentNumbers[0]))
                    {
                        if (Convert.ToInt32(proposedNumbers[1]) > Convert.ToInt32(currentNumbers[1]))
                        {
                            version = proposedVersion;
                            continue;
                        }
                        if ((Convert.ToInt32(proposedNumbers[1]) == Convert.ToInt32(currentNumbers[1])) &&
                            (Convert.ToInt32(proposedNumbers[2]) > Convert.ToInt32(currentNumbers[2])))
                        {
                            version = proposedVersion;
                            continue;
                        }
                    }
                }
            }

            // An empty result tells the downloader that no version beyond the server's own was
            // found.
            if (version == GetVersionString())
            {
                version = string.Empty;
            }
            return version;
        }

        protected virtual void StartAsyncUpdateDownloads()
        {
            // Older zips are removed before the new download so extraction later sees only the
            // fresh packages; a file that cannot be deleted is logged and left in place.
            string[] deleteItems = _fileSystem.Directory.GetFiles(_updateDownloadDirectory, "*.zip");
            foreach (string deleteItem in deleteItems)
            {
                try
                {
                    IFileInfo fileInfo = _fileSystem.FileInfo.FromFileName(deleteItem);
                    if (fileInfo.Exists)
                        fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    _log.Error("CheckAndDownloadTimer_Elapsed", " Exception occured: " + ex.Message);
                }
            }

            _log.Info("CheckAndDownloadTimer_Elapsed", " Found new updates at the SolneDor webspace.");
            UpdateDownloader.StartUpdateDownloadAsync();
            UpdateDownloader.UpdateDownloadPercentage = UpdateProgresscallback;
            UpdateDownloader.StartUpdateDownloadCallback = UpdateDownloadFinished;
            // From here on the timer skips update checks until UpdateDownloadFinished clears the
            // flag.
            _updateDownloadInProgress = true;
            _lastSuccessfulConnection = DateTime.Now;
        }

        /// <summary>
        /// Each downloader is created once and reused, so later configuration changes do not reach
        /// an existing one. Web and automatic modes use the factory's default source, and the two
        /// proxy modes pass the remote host, port, SSL flag and credentials. For any other option
        /// the field stays null.
        /// </summary>
        private void CreateDownloadManager(string downloadDirectory, ref DownloadManager result)
        {
            if (result != null)
                return;

            if (ServerConfiguration.DownloadFromInternet == DownloadOption.WebDownload || ServerConfiguration.DownloadFromInternet == DownloadOption.Automatic)
            {
                result = _downloadManagerFactory.CreateDownloadManager(downloadDirectory);
            }
            if (ServerConfiguration.DownloadFromInternet == DownloadOption.SftpUploadProxy || ServerConfiguration.DownloadFromInternet == DownloadOption.HttpsUploadProxy)
            {

                bool secure = ServerConfiguration.RemoteUseSSL;
                string host = ServerConfiguration.RemoteLocation;
                int port = ServerConfiguration.RemotePort;
                NetworkCredential credential = new NetworkCredential(ServerConfiguration.RemoteUser, ServerConfiguration.RemotePasswordPlain);

                result = _downloadManagerFactory.CreateDownloadManager(downloadDirectory, secure, host, port, credential);
            }
        }

        protected virtual bool CheckAndDownloadPatches()
        {
            // Every version reported by clients is registered with the patch downloader, which
            // also receives the client list for the check.
            List<string> allVersions = FileInformationHandler.GetVersionsForPatches(ClientInformationList);

            CreateDownloadManager(_patchDirectory, ref _patchDownloader);

            foreach (string clientVersion in allVersions)
            {
                _patchDownloader.AddVersion(clientVersion);
            }

            if (_patchDownloader.CheckForNewPatches(ClientInformationList))
            {
                _log.Info("CheckAndDownloadTimer_Elapsed", " Found new patches online.");
                StartPatchDownload();
            }
            else
            {
                // Same error handling as for updates: false stops the timer handler before the
                // update check.
                if (_patchDownloader.ErrorOccur)
                {
                    if (!FirstStartup)
                    {
                        SetRetryTimer();
                    }
                    return false;
                }
                // Records a connection that worked even though no new patches were found.
                _lastSuccessfulConnection = DateTime.Now;
            }
            return true;
        }

        private void StartPatchDownload()
        {
            _patchDownloader.StartPatchDownloadAsync();
            _patchDownloader.PatchDownloadPercentage = PatchProgresscallback;
            _patchDownloader.StartPatchDownloadCallback = PatchDownloadFinished;
            _patchDownloadInProgress = true;
            _lastSuccessfulConnection = DateTime.Now;
        }

        /// <summary>
        /// Called by the downloader when the asynchronous patch download ends. Progress is reset,
        /// files the downloader listed as faulty are deleted so the next run fetches them again,
        /// and the patch list is then published at once in automatic and HTTPS proxy modes or
        /// flagged for StartDistributingPatchesAndUpdate.
        /// </summary>
        public void PatchDownloadFinished()
        {
            _patchDownloadInProgress = false;
            _numberOfDownloadablePatchFiles = 0;
            _percentOfCurrentPatchFileDownload = 0;
            _currentPatchFile = -1;

            _log.Info("PatchDownloadFinished", " Download of patches for version finished.");
            try
            {
                _log.Info("PatchDownloadFinished", " Checking for errors during download...");
                if (_patchDownloader?.ErrorList != null &&
                    _patchDownloader.ErrorList.Count > 0 && _patchDirectory != null && !_patchDirectory.Equals(string.Empty) &&
                    _fileSystem.Directory.Exists(_patchDirectory))
                {
                    foreach (string file in _patchDownloader.ErrorList)
                    {
                        _log.Info("PatchDownloadFinished", " File " + file +
                                                           " is corrupted, will deleting it and try again next time.");

                        IFileInfo fileInfo = _fileSystem.FileInfo.FromFileName(FileUtils.CombinePath(_patchDirectory, file));
                        if (fileInfo.Exists)
                        {
                            try
                            {
                                fileInfo.Delete();
                                _log.Info("PatchDownloadFinished", " File " + file + " was deleted.");
                            }
                            catch (Exception ex)
                            {
                                _log.Error("PatchDownloadFinished", " Exception occured: " + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("PatchDownloadFinished", " Exception occured: " + e.Message);
            }
            _log.Info("PatchDownloadFinished", " Error check finished");

            if (ServerConfiguration.DownloadFromInternet == DownloadOption.Automatic || ServerConfiguration.DownloadFromInternet == DownloadOption.HttpsUploadProxy)
            {
                if (_patchDirectory != null && !_patchDirectory.Equals(string.Empty) && _fileSystem.Directory.Exists(_patchDirectory))
                {
                    UpdatePatchInformation();
                }
            }
            else
            {
                ServerConfiguration.OnlinePatchesAvailable = true;
            }
            _lastSuccessfulDownload = DateTime.Now;
        }

        public void PatchProgresscallback(int percentage, int downloaded, int count)
        {
            _numberOfDownloadablePatchFiles = count;
            _percentOfCurrentPatchFileDownload = percentage;
            // downloaded counts finished files, so the current file index is one-based. Example:
            // downloaded 2 of count 5 shows file 3 of 5.
            _currentPatchFile = downloaded + 1;
        }

        public void UpdateProgresscallback(int percentage, int downloaded, int count)
        {
            _numberOfDownloadableUpdateFiles = count;
            _percentOfCurrentUpdateFileDownload = percentage;
            _currentUpdateFile = downloaded + 1;
        }

        /// <summary>
        /// Mirrors PatchDownloadFinished for update zips in the download folder; extraction depends
        /// on ShouldDownloadedFilesExtracted, which subclasses can override.
        /// </summary>
        public void UpdateDownloadFinished()
        {
            _updateDownloadInProgress = false;
            _numberOfDownloadableUpdateFiles = 0;
            _percentOfCurrentUpdateFileDownload = 0;
            _currentUpdateFile = -1;

            _log.Info("UpdateDownloadFinished", " Download of updates finished.");
            try
            {
                _log.Info("UpdateDownloadFinished", " Checking for errors during download...");
                if (UpdateDownloader?.ErrorList != null &&
                    UpdateDownloader.ErrorList.Count > 0 && _updateDownloadDirectory != null && !_updateDownloadDirectory.Equals(string.Empty) &&
                    _fileSystem.Directory.Exists(_updateDownloadDirectory))
                {
                    foreach (string file in UpdateDownloader.ErrorList)
                    {
                        _log.Info("UpdateDownloadFinished", " File " + file +
                                                           " is corrupted, will deleting it and try again next time.");

                        IFileInfo fileInfo = _fileSystem.FileInfo.FromFileName(FileUtils.CombinePath(_updateDownloadDirectory, file));
                        if (fileInfo.Exists)
                        {
                            try
                            {
                                fileInfo.Delete();
                                _log.Info("UpdateDownloadFinished", " File " + file + " was deleted.");
                            }
                            catch (Exception ex)
                            {
                                _log.Error("UpdateDownloadFinished", " Exception occured: " + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("UpdateDownloadFinished", " Exception occured: " + e.Message);
            }
            if (ShouldDownloadedFilesExtracted())
            {
                ExtractUpdatePackageZipFileIfNotExtracted();
            }
            else
            {
                ServerConfiguration.OnlineUpdatesAvailable = true;
            }
            _lastSuccessfulDownload = DateTime.Now;
        }

        protected virtual bool ShouldDownloadedFilesExtracted()
        {
            // The same two modes in which PatchDownloadFinished publishes patches at once.
            return ServerConfiguration.DownloadFromInternet == DownloadOption.Automatic || ServerConfiguration.DownloadFromInternet == DownloadOption.HttpsUploadProxy;
        }


        /// <summary>
        ///     Loads the server configuration
        /// </summary>
        /// <returns>Successfully loaded</returns>
        public bool LoadConfiguration()
        {

            // Returns false without touching ServerConfiguration when the file is missing or
            // cannot be deserialized.
            bool result = false;
            String fullPathOfServerConfigFile = _fileSystem.Path.Combine(ConfPath, _serverConfigFile);
            if (_fileSystem.File.Exists(fullPathOfServerConfigFile))
            {
                try
                {
                    XmlSerializer xml = new XmlSerializer(typeof(ServerConfiguration));
                    Stream stream = _fileSystem.FileStream.Create(fullPathOfServerConfigFile, FileMode.Open);

                    ServerConfiguration = (ServerConfiguration)xml.Deserialize(stream);

                    stream.Close();
                    result = true;
                }
                catch (Exception ex)
                {
                    _log.Error("loadConfiguration", " Can't read server configuration file. Please set port and restart the server again." + ex.Message);
                    result = false;
                }
            }
            else
            {
                _log.Debug("loadConfiguration", "FEHLER BEIM LADEN ");
            }

            return result;
        }


        /// <summary>
        ///     Writes the configuration
        /// </summary>
        /// <returns>Successfully written</returns>
        public bool WriteConfiguration()
        {
            bool result = false;
            String fullPathOfServerConfigFile = _fileSystem.Path.Combine(ConfPath, _serverConfigFile);
            // Only an existing file is overwritten; when none exists nothing is created and false
            // is returned.
            if (_fileSystem.File.Exists(fullPathOfServerConfigFile))
            {
                try
                {
                    XmlSerializer xml = new XmlSerializer(typeof(ServerConfiguration));
                    Stream stream = _fileSystem.FileStream.Create(fullPathOfServerConfigFile, FileMode.Create);

                    // Null remote settings are replaced by empty strings before serializing, so
                    // they are written as empty values.
                    if (ServerConfiguration.RemoteLocation == null)
                    {
                        ServerConfiguration.RemoteLocation = string.Empty;
                    }
                    if (ServerConfiguration.RemotePasswordPlain == null)
                    {
                        ServerConfiguration.RemotePasswordPlain = string.Empty;
                    }
                    if (ServerConfiguration.RemoteUser == null)
                    {
                        ServerConfiguration.RemoteUser = string.Empty;
                    }

                    xml.Serialize(stream, ServerConfiguration);
                    stream.Close();
                    result = true;
                }
                catch (Exception ex)
                {
                    _log.Error("WriteConfiguration", " Can't write server configuration file." + ex.Message);
                    result = false;
                }
            }

            return result;
        }

        private bool WriteGroupInformation()
        {
            try
            {
                lock (_fileLock)
                {
                    _log.Debug("WriteGroupInformation", "Trying to write the group information.");
                    XmlSerializer xml = new XmlSerializer(typeof(Groups));
                    // Groups are serialized into memory under _groupsLock first; the file is
                    // opened and truncated only after that succeeds, so a serialization error
                    // leaves the previous file intact.
                    MemoryStream tmpStream = new MemoryStream();
                    Stream stream = null;
                    try
                    {
                        lock (_groupsLock)
                        {
                            xml.Serialize(tmpStream, _groups);
                        }

                        String fullPathOfGroupFile = _fileSystem.Path.Combine(ConfPath, _groupFile);
                        stream = _fileSystem.FileStream.Create(fullPathOfGroupFile, FileMode.Create);
                        tmpStream.WriteTo(stream);
                    }
                    catch (Exception e)
                    {
                        // Errors here are logged and the method still reports true; false comes
                        // only from failures outside this block.
                        _log.Error("writeGroupInformation", " Serializing the group information failed. " + e);
                    }
                    finally
                    {
                        tmpStream.Close();
                        if (stream != null)
                        {
                            stream.Close();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _log.Error("writeGroupInformation", " Writing the group information failed. " + e);
                return false;
            }
        }

        private void ReadGroupInformation()
        {
            _log.Info("readGroupInformation", " Trying to read the group information.");
            String fullPathOfGroupFile = _fileSystem.Path.Combine(ConfPath, _groupFile);
            _groups = FileInformationHandler.ReadXmlFile<Groups>(fullPathOfGroupFile, _fileSystem);

            // Addresses stored as plain strings in Clients become ClientInformation entries with
            // an early LastSeen and empty lists. Clients is then cleared, so they are written back
            // only as ClientInformation entries.
            foreach (Group group in _groups.GroupList)
            {
                foreach (string client in group.Clients)
                {
                    group.ClientInformations.Add(new ClientInformation
                    {
                        IPAdress = client,
                        LastSeen = new DateTime(1970, 1, 1),
                        AppliedPatchesForThisVersion = new List<string>(),
                        InstalledFeatures = new List<string>()
                    });
                }
                group.Clients.Clear();
            }
        }

        public bool WriteSettings()
        {
            // Each of the three files is written in its own try block, so one failure does not
            // stop the others; the result is false if any failed.
            bool success = true;
            try
            {
                _log.Info("writeSettings", " Trying to write the update information for 32 bit to server.");
                WriteSettings(_configFile, _updateInformation);
            }
            catch (Exception e)
            {
                _log.Error("writeSettings", " Writing the update information for 32 bit failed. " + e);
                success = false;
            }
            try
            {
                _log.Info("writeSettings", " Trying to write the update information for 64 bit to server.");
                WriteSettings(_config64File, _updateInformation64);
            }
            catch (Exception e)
            {
                _log.Error("writeSettings", " Writing the update information for 64 bit failed. " + e);
                success = false;
            }
            try
            {
                _log.Info("writeSettings", " Trying to write the patch information to server.");
                WriteSettings(_patchConfigFile, _patchInformation);
            }
            catch (Exception e)
            {
                _log.Error("writeSettings", " Writing the patch information failed. " + e);
                success = false;
            }

            return success;
        }

        private void WriteSettings<T>(string file, T data)
        {
            XmlSerializer xml = new XmlSerializer(typeof(T));
            String fullPathOfConfigFile = _fileSystem.Path.Combine(ConfPath, file);
            // FileMode.Create replaces any existing file of that name.
            using (Stream stream = _fileSystem.FileStream.Create(fullPathOfConfigFile, FileMode.Create))
            {
                xml.Serialize(stream, data);
                stream.Close();
            }
        }

        public void ShutdownUploadManager()
        {
            // Stops the client-status timer and the download timer; the upload manager itself is
            // not called.
            if (CheckStatusOfClients != null)
            {
                CheckStatusOfClients.Stop();
            }
            if (CheckAndDownloadTimer != null)
            {
                CheckAndDownloadTimer.Stop();
            }
        }

        private void AddGroup(Group updatedOrNewGroup)
        {
            // Clients listed in the added group are removed from default, matched by IPAdress, so
            // they are not listed in both.
            var oldDefaultGroup = _groups.GroupList.FirstOrDefault(x => x.GroupName.Equals("default"));
            _groups.GroupList.Add(updatedOrNewGroup);
            if (oldDefaultGroup != null)
                oldDefaultGroup.ClientInformations.RemoveAll(x => updatedOrNewGroup.ClientInformations.Exists(c => c.IPAdress == x.IPAdress));
        }

        private void RemoveGroup(string groupName)
        {
            // The group's clients move into default before it is removed; without a default group
            // they are dropped along with it.
            Group groupToDelete = _groups.GroupList.FirstOrDefault(x => x.GroupName.Equals(groupName));
            Group oldDefaultGroup = _groups.GroupList.FirstOrDefault(x => x.GroupName.Equals("default"));
            if (groupToDelete != null)
            {
                if (oldDefaultGroup != null)
                    oldDefaultGroup.ClientInformations.AddRange(groupToDelete.ClientInformations);

                _groups.GroupList.Remove(groupToDelete);
            }
        }
        #endregion

        private string GetVersionString()
        {
            // Drops the underscore suffix. Example: 6.5.2_03 becomes 6.5.2.
            return _versionWithUnderscore[0].Split('_')[0];
        }

        /// <summary>
        /// True only when every client of the default group is in the DOWNLOAD_UPDATE_PACKAGE or
        /// IDLE state. An empty default group yields true, while a missing default group or any
        /// exception yields false.
        /// </summary>
        private bool CheckReadyStatusInDefaultGroup()
        {
            try
            {
                Group currentClient;
                lock (_groupsLock)
                {

                    currentClient = _groups.GroupList.FirstOrDefault(x => x.GroupName.Equals("default"));
                }
                if (currentClient == null)
                    return false;
                foreach (SolneDor.UpdateServer.ClientInformation client in currentClient.ClientInformations)
                {
                    // Each client is looked up again by address in the flattened list of all
                    // groups; a client not found there makes the result false.
                    if (ClientInformationList.Exists(c => c.IPAdress == client.IPAdress))
                    {
                        SolneDor.UpdateServer.ClientInformation clientInGroup = ClientInformationList.Find(c => c.IPAdress == client.IPAdress);
                        if (clientInGroup != null)
                        {
                            if (!((clientInGroup.CurrentStateOfClient == (int)ClientState.DOWNLOAD_UPDATE_PACKAGE ||
                                clientInGroup.CurrentStateOfClient == (int)ClientState.IDLE)))
                            {
                                return false;
                            }
                            continue;
                        }
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
