/*
 * Runs an alarm export worker that watches a jobs directory for export job descriptions, encodes
 * the requested camera footage and delivers it by FTP upload, by email, or both, as configured on
 * the referenced alarm. Each new job file goes through HandleNewFile, which loads the alarm,
 * decides which channels apply and sends delay warnings, then runs FTP encoding and queueing
 * before the awaited email encoding and send. Finished export directories are collected in a
 * shared, lock-guarded list that a one-minute timer deletes. Failures become notification events
 * with the host name appended and are also written to a rolling error file. A second timer keeps
 * trying to move this runtime below the device manager named in the configuration file until it
 * sits there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.VersatileApplicationBase.Properties;
using ServerInfo = SolneDor.BusinessLogic.HeavyweightEntities.ServerInfo;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    /// <summary>
    /// Runtime for the export role; the base class supplies configuration, installation id, entity
    /// id and the connection callbacks that this class overrides.
    /// </summary>
    public class AvExportWorkerRuntime : Runtime
    {
        /// <summary>
        /// Delay thresholds in milliseconds, compared against the age of a job's media start time
        /// in NotificationForLongRunningJobs.
        /// </summary>
        private const long DELTA_WARNING911 = 2 * 60 * 60 * 1000; // 2 hours
        private const long DELTA_WARNING912 = 4 * 60 * 60 * 1000; // 4 hours
        
        private const string DM_CONFIG_FILENAME = "dm.conf.xml";

        /// <summary>
        /// Event types and error codes passed to ErrorHelper.SendErrorMessage; the unknown code is
        /// -1 cast through unchecked so the constant compiles.
        /// </summary>
        private const EventType EVENT_TYPE_EXPORT_FAILED = (EventType)910;
        private const EventType EVENT_TYPE_EXPORT_DELAYED = (EventType)911;
        private const EventType EVENT_TYPE_EXPORT_SEVERELY_DELAYED = (EventType)912;
        private const ErrorCode ERROR_CODE_NONE = 0;
        private const ErrorCode ERROR_CODE_UNKNOWN = unchecked((ErrorCode)(-1));
        /// <summary>
        /// Compared with the entity type of each alarm start action to detect FTP upload actions.
        /// </summary>
        private const long ACTION_FTP_UPLOAD = 9905;
        /// <summary>
        /// Entity id looked up in the entity cache as the SMTP server configuration for outgoing
        /// emails.
        /// </summary>
        private const long SMTP_SERVER_ENTITY_ID = 1052;
        private const string ZIP_EXTENSION = ".zip";
        
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (AvExportWorkerRuntime));
        private DirectoryWatcher _watcher;
        private readonly VideoHandler _videoHandler;
        private readonly FtpHandler _ftpHandler;
        private readonly EmailHandler _emailHandler;
        /// <summary>
        /// Fires every minute from construction and runs DeleteDirectories over
        /// _directoriesToDelete.
        /// </summary>
        private readonly Timer _deleteDirectoryTimer;
        /// <summary>
        /// Export directories queued for deletion by the FTP finish callback and the email path;
        /// every access goes through _directoriesToDeleteLock because the timer thread and job
        /// threads share it.
        /// </summary>
        private readonly List<string> _directoriesToDelete;
        private readonly object _directoriesToDeleteLock;
        /// <summary>
        /// Cache of video source and SMTP entities, created in Start and rebuilt on reconnect; it
        /// is fed by the installation's heavyweight events.
        /// </summary>
        private SolneDor.BusinessLogic.EntityCacheForIDs _entityCache;
        /// <summary>
        /// Created in Start without a due time, so it stays idle until CheckForCorrectBranch arms
        /// it.
        /// </summary>
        private Timer _checkForCorrectBranchTimer; 
        protected override EntityType ReType
        {
            get
            {
                return EntityType.ET_RUNTIME_AVEXPORT;
            }
        }
        /// <summary>
        /// Resolved lazily on the first LogErrorToFile call to error.txt beside this assembly.
        /// </summary>
        private string _errorFileFullname = string.Empty;
        /// <summary>
        /// True only until the first CheckForCorrectBranch run, so detailed branch logging happens
        /// once and later periodic checks stay quiet.
        /// </summary>
        private bool _firstCheckForCorrectBranch = true;
        
        public AvExportWorkerRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
            // Zip support is set up before any handler exists, since both delivery paths may
            // create archives.
            ZipUtils.SetupZiplib();
            _videoHandler = new VideoHandler(VaConfig as AvExportConfiguration);
            _ftpHandler = new FtpHandler(VaConfig as AvExportConfiguration);
            _emailHandler = new EmailHandler();

            _directoriesToDeleteLock = new object();
            _directoriesToDelete = new List<string>();
            // Timer(callback) alone does not fire; the Change call sets the first run and the
            // period to one minute.
            _deleteDirectoryTimer = new Timer(DeleteDirectories);
            _deleteDirectoryTimer.Change(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        }

        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeAvExport();
        }

        /// <summary>
        /// Order matters: the entity cache must exist before the watcher starts, because
        /// HandleNewFile reads from it on the first job file.
        /// </summary>
        public override void Start()
        {
            base.Start();
            
            Log.Info("Start", $" Connected to {VaConfig.ServerIP}");

            _entityCache = new SolneDor.BusinessLogic.EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent);
            // Subscribing keeps cached entities updated from heavyweight events;
            // ConnectionStateChanged unsubscribes this handler before it replaces the cache.
            InstallationManager.GetInstance().GetInstallation(InstallationId).HeavyweightEventReceived += _entityCache.OnHeavyweightEvent;
            
            _watcher = new DirectoryWatcher(Constants.JobsDirectory, new System.IO.Abstractions.FileSystem());
            // Every new file in the jobs directory enters through HandleNewFileWithTryCatch.
            _watcher.HandleNewFile = HandleNewFileWithTryCatch; 
            _watcher.Start();
            
            // start possible move of ourself in local device manager tree
            _checkForCorrectBranchTimer = new Timer(CheckForCorrectBranch);
            // The first check runs synchronously on the starting thread; the timer is only armed
            // at the end of that run if needed.
            CheckForCorrectBranch(null);
        }

        /// <summary>
        /// Tries to make the configured device manager the logistical tree parent of this runtime's
        /// entity and, after a successful move, appends the machine name to the entity name.
        /// Returns early without rearming the timer when no device manager id is found, so no later
        /// check happens in that case. Unless the entity is already below the manager, it rearms
        /// the timer for five-minute repeats; this includes a successful move, and the following
        /// run then sees the parent set and stops.
        /// </summary>
        private void CheckForCorrectBranch(object obj) {
            // We stop and restart the timer later (depending on required repeat), so stop it now
            _checkForCorrectBranchTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // Stays true in every case except an entity already below the device manager,
            // including a missing entity agent, a missing or non-IO device manager and a failed
            // move.
            bool firstTimeFoundCorrectBranch = true;
            
            bool printErrorsToLog = _firstCheckForCorrectBranch;
            _firstCheckForCorrectBranch = false;
            
            // Yields -1 when the configuration file is missing, unreadable, empty or has no device
            // manager entry.
            long deviceManagerID = GetDeviceManagerID(printErrorsToLog);
            if (deviceManagerID <= 0) {
                // AVExportDevice Entity does not exist (yet) or no device manager is configured in dm.conf.xml
                return;
            }

            IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationId)?.EntityAgent;
            if (entityAgent != null) {
                LightweightEntity deviceManager = entityAgent.GetLightweightEntity(deviceManagerID);
                // The target must be an IO device or a subtype of one; otherwise nothing is moved
                // and the timer is rearmed.
                if (deviceManager != null && deviceManager.IsEqualOrSubtypeOf(EntityType.ET_IO_DEVICE)) {
                    LightweightEntity thisDevice = entityAgent.GetLightweightEntity(ID);
                    if (thisDevice != null) {
                        if (thisDevice.LogicalParentID.Equals(deviceManagerID)) {
                            //  everything is fine -> No need to try again
                            Log.Info("CheckForCorrectBranch", "Device Manager is already parent of AVExport, do nothing");
                            firstTimeFoundCorrectBranch = false;
                        } else {
                            LogInfoIfEnabled(printErrorsToLog, "CheckForCorrectBranch",
                                $"Try to set parent of AVExport to {deviceManager.Name} {deviceManagerID.FormatAsIDWithOriginalValue()}");
                            // Index -1 is passed as the position below the new parent; the method
                            // reports failure through the returned Error, not an exception.
                            Error setParentResult = entityAgent.SetTreeLocation(TreeType.TT_LOGISTICAL, ID, deviceManagerID, -1);
                            if (setParentResult != Error.OK) {
                                LogInfoIfEnabled(printErrorsToLog, "CheckForCorrectBranch", $"Error setting parent: {setParentResult}");
                            } else {
                                // Parent changed successfully -> Optionally try to set device name too
                                LogInfoIfEnabled(printErrorsToLog, "CheckForCorrectBranch", "Setting parent succeeded");
                                
                                // If device name still does not contain current server name, then also try to set name
                                if (!thisDevice.Name.Contains(Environment.MachineName)) {
                                    string newDeviceName = $"{thisDevice.Name} {Environment.MachineName}";
                                    LogInfoIfEnabled(printErrorsToLog, "CheckForCorrectBranch", $"Try to change name of AVExport from {thisDevice.Name} to {newDeviceName}");
                                    // The name result is stored in the same variable as the move
                                    // result; it is used only for the log line below.
                                    setParentResult = entityAgent.SetName(ID, newDeviceName);
                                    LogInfoIfEnabled(printErrorsToLog, "CheckForCorrectBranch", setParentResult != Error.OK ? $"Error setting name: {setParentResult}" : "Setting name succeeded");
                                }                                
                            }
                        }
                    }
                }
            }
            
            if (firstTimeFoundCorrectBranch) {
                // Not yet below the device manager -> check again every 5 minutes
                _checkForCorrectBranchTimer.Change(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
            }    
        }

        /// <summary>
        /// Lets CheckForCorrectBranch log its steps only on its first run.
        /// </summary>
        private void LogInfoIfEnabled(bool enableLogOutput, string methodName, string message)
        {
            if (enableLogOutput) {
                Log.Info(methodName, message);
            }
        }

        /// <summary>
        /// Reads the configured DeviceManager id from the dm.conf.xml file inside the configuration directory 
        /// </summary>
        /// <param name="printErrorsToLog">flag to indicate whether errors/warnings are logged or not (09.2024: set to false for regular checks otherwise the log files are growing too quackly)</param>
        /// <returns>the entity id or -1 if the file does not exist or does not contain a configured device manager/settings device</returns>
        private long GetDeviceManagerID(bool printErrorsToLog) {
            // Default result when no configuration bytes can be read.
            long deviceManagerID = -1;
            var dmConfigFullFilename = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(), DM_CONFIG_FILENAME);
            byte[] cats;
            try {
                cats = File.ReadAllBytes(dmConfigFullFilename);
            } catch (Exception e) {
                // Read failures are logged whatever the flag is and are treated like an empty
                // file.
                Log.Info("GetDeviceManagerID", $"Cannot read dm config file {dmConfigFullFilename}: {e.GetType().Name} / {e.Message}");
                cats = Array.Empty<byte>();
            }

            if(cats.Length > 0) {
                var parserCore = new ConfigurationParser();
                // Parsing the configuration content is delegated to ConfigurationParser, which
                // also honours the logging flag.
                deviceManagerID = parserCore.GetDeviceManagerID(cats, printErrorsToLog);
            }
            return deviceManagerID;
        }

        /// <summary>
        /// Keeps the FTP and email handlers on the same installation as the runtime when its id
        /// changes.
        /// </summary>
        protected override void OnInstallationIdChanged()
        {
            _ftpHandler.SetInstallationID(InstallationId);
            _emailHandler.SetInstallationID(InstallationId);
        }

        /// <summary>
        /// Pauses the watcher before disposing it so no new job files arrive during teardown; every
        /// field is null-checked because Start may never have run.
        /// </summary>
        public override void Dispose() {
            _watcher?.Pause();
            _watcher?.Dispose();
            _entityCache?.Dispose();
            _deleteDirectoryTimer?.Dispose();
            _checkForCorrectBranchTimer?.Dispose();
            _ftpHandler?.Dispose();
        }

        /// <summary>
        /// Sends an error both to the logger and to the rolling error file.
        /// </summary>
        private void LogError(string method, string msg)
        {
            Log.Error(method, msg);
            LogErrorToFile(method, msg);
        }

        /// <summary>
        /// Appends one timestamped line to error.txt, trimming from the top so at most 100 earlier
        /// lines remain. A file with 150 lines loses its first 50 and is written back with 101. Any
        /// exception is caught and only logged, so writing this file never interrupts job handling.
        /// </summary>
        private void LogErrorToFile(string method, string msg)
        {
            try
            {
                if (string.IsNullOrEmpty(_errorFileFullname))
                {
                    // The file location is taken from the loaded assembly's directory; a null
                    // directory name leaves the field empty so the next call tries again.
                    var fileInfo = new FileInfo(GetType().Assembly.Location);
                    if (fileInfo.DirectoryName != null)
                    {
                        _errorFileFullname = Path.Combine(fileInfo.DirectoryName, "error.txt");
                        Log.Info(method, " Using error file: " + _errorFileFullname);
                    }
                    else
                    {
                        Log.Error(method, " Cannot get error file location for " + GetType().Assembly);
                        return;
                    }
                }

                var now = DateTime.Now;
                if (!File.Exists(_errorFileFullname))
                {
                    // An empty file is created first so that the following ReadAllLines has
                    // something to read.
                    FileStream errorFile = File.Create(_errorFileFullname);
                    errorFile.Close();
                    errorFile.Dispose();
                }
                var lines = new List<string>(File.ReadAllLines(_errorFileFullname));
                while (lines.Count > 100)
                {
                    lines.RemoveAt(0);
                }
                // The millisecond part is appended separately after the DateTime.Now text.
                lines.Add($"{now} {now.Millisecond:000} {msg}");
                File.WriteAllLines(_errorFileFullname, lines.ToArray());
            }
            catch (Exception ex)
            {
                Log.Error(method, " Exception writing to error file: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty job when any start service action of the alarm that targets this camera
        /// has an action entity of the FTP upload type, otherwise null; HandleEncodingForFtp fills
        /// in the job later.
        /// </summary>
        private EncodingJob CreateEncodingJobForFtp(Alarm alarm, long videoSourceID)
        {
            var isFtpAction = alarm.StartServiceActions
                .Where(sa => sa.ServiceID == videoSourceID)
                .Any(sa =>
                {
                    // The entity agent is fetched again for each matching action; the lambda runs
                    // lazily inside Any and stops at the first match.
                    var entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent;
                    return (long) entityAgent.GetType(sa.ActionID) == ACTION_FTP_UPLOAD;
                });

            if (!isFtpAction)
                return null;

            return new EncodingJob();
        }

        /// <summary>
        /// Returns an empty job only if the camera is among the alarm's email sources and the alarm
        /// has at least one email receiver; a null or empty receiver list yields null.
        /// </summary>
        private EncodingJob CreateEncodingJobForEmail(Alarm alarm, long videoSourceID)
        {
            if (!alarm.EmailVideoSources.Contains(videoSourceID) ||
                alarm.EmailReceivers == null ||
                alarm.EmailReceivers.Count <= 0)
            {
                return null;
            }

            return new EncodingJob();
        }

        /// <summary>
        /// The watcher cannot await this async void method, so any exception escaping HandleNewFile
        /// is caught here and turned into an export-failed notification with unknown job details,
        /// followed by log entries.
        /// </summary>
        private async void HandleNewFileWithTryCatch(System.IO.Abstractions.IFileInfo file)
        {
            string fctName = "[AvExportWorkerRuntime.HandleNewFileWithTryCatch]";
            try
            {
                // Completes only after email encoding and sending, including retry delays of up to
                // about an hour.
                await HandleNewFile(file);
            }
            catch (Exception ex)
            {
                //First try sending email before logging. Logging seems to create trouble for the emails
                string message = string.Format(Resources.Notification_910_Msg, 
                                               file.Name, 
                                               "?", 
                                               "?",
                                               "?", 
                                               "?",
                                               $"Unhandled Exception ({ex.GetType()},{ex.Message})");
                       
                //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                message += $" {GetServerNameWithBrackets()}";
                string sSubject = Resources.Notification_910_Subject;                  
                ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_FAILED, ERROR_CODE_UNKNOWN, InstallationId);

                LogError(fctName, " Cannot handle file " + file.Name + ": " + ex.Message);

                Log.Error(fctName, " Shutting down: " + ex.Message + " @ " + ex.Source + " \n " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Processes one job file from start to finish. An unreadable description or unknown alarm
        /// sends a failure notification and returns, leaving the file in place. With no channel
        /// requested, the file is deleted at once. Otherwise the camera entity is cached, delay
        /// warnings go out, FTP encoding runs synchronously and hands off an upload, and finally
        /// the email encoding and send are awaited.
        /// </summary>
        private async Task HandleNewFile(System.IO.Abstractions.IFileSystemInfo file)
        {
            // A null result means the description file could not be read or parsed.
            ExportJobDescription job = ExportJobDescription.Load(file.FullName);
            if (job == null)
            {
                string message = string.Format(Resources.Notification_910_Msg,
                                               file.Name,
                                               "?",
                                               "?",
                                               "?",
                                               "?",
                                               "Cannot read job description");
                //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                message += $" {GetServerNameWithBrackets()}";
                string sSubject = Resources.Notification_910_Subject;                  
                ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_FAILED, ERROR_CODE_UNKNOWN, InstallationId);

                LogError("HandleNewFile", " Cannot read job description from " + file.FullName);
                return;
            }

            MethodResult<Alarm> alarm = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<Alarm>(job.AlarmScenarioID, null);
            // Any result other than OK is treated as an unknown alarm id.
            if (alarm.Result != Error.OK)
            {
                string message = string.Format(Resources.Notification_910_Msg,
                                               file.Name,
                                               job.CameraID,
                                               "?",
                                               job.AlarmScenarioID,
                                               "?",
                                               $"Unknown alarm id");
                //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                message += $" {GetServerNameWithBrackets()}";
                
                string sSubject = Resources.Notification_910_Subject;
                ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_FAILED, ERROR_CODE_UNKNOWN, InstallationId);

                LogError("HandleNewFile", $" Unknown alarm id {job.AlarmScenarioID} in job {file.FullName}");
                return;
            }

            // Each channel is decided on its own; either, both or neither job may be created.
            EncodingJob emailEncodingJob = CreateEncodingJobForEmail(alarm.ReturnValue, job.CameraID);
            EncodingJob ftpEncodingJob = CreateEncodingJobForFtp(alarm.ReturnValue, job.CameraID);

            Log.Info("HandleNewFile", $" file: {file.Name}, camera: {job.CameraID}, ftp: {ftpEncodingJob != null}, email: {emailEncodingJob != null}");

            if (emailEncodingJob == null && ftpEncodingJob == null)
            {
                // No delivery is needed, so the job file is removed without encoding anything.
                _watcher.DeleteFile(file);
                return;
            }

            // The camera entity is loaded into the cache on first use; a load failure sends its
            // error code in the notification instead of the unknown code.
            if (!_entityCache.Contains(job.CameraID))
            {
                Error result = _entityCache.AddEntityID(job.CameraID);
                if (result != Error.OK)
                {
                    string message = string.Format(Resources.Notification_910_Msg,
                                                    file.Name,
                                                    job.CameraID,
                                                    "?",
                                                    job.AlarmScenarioID,
                                                    alarm.ReturnValue.Name,
                                                    $"Unknown videoSource id");
                    //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                    message += $" {GetServerNameWithBrackets()}";
                    
                    string sSubject = Resources.Notification_910_Subject;
                    ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_FAILED, result.Code, InstallationId);

                    LogError("HandleNewFile", $" Cannot load video source entity [ {job.CameraID} ]: {result}");

                    return;
                }
            }
            VideoSourceEntity videoSourceEntity = _entityCache.Get<VideoSourceEntity>(job.CameraID);

            // Runs before encoding so the warning reflects the delay at the moment the job is
            // picked up.
            NotificationForLongRunningJobs(file, job, videoSourceEntity, alarm);

            if (ftpEncodingJob != null)
            {
                // FTP runs first and is not awaited: it blocks through encoding, then only queues
                // the upload and returns.
                HandleEncodingForFtp(file, ftpEncodingJob, job, videoSourceEntity, alarm);
            }
            if (emailEncodingJob != null)
            {
                await HandleEncodingForEmail(file, emailEncodingJob, job, videoSourceEntity, alarm.ReturnValue);
            }
        }

        /// <summary>
        /// Builds a folder name from machine name, camera name and the media start time, such as
        /// "SRV1_Gate_&lt;yyyyMMdd-HHmmss&gt;_ftp" for host SRV1 and camera Gate. Because it
        /// depends only on these values, the same job yields the same folder again, which
        /// HandleEncodingForFtp uses to skip encoding.
        /// </summary>
        private string BuildFtpTargetFolder(ExportJobDescription job, VideoSourceEntity videoSourceEntity)
        {
            string targetFolder = Environment.MachineName + "_" + videoSourceEntity.Name + "_" + job.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss") + "_ftp";

            return FileUtils.SanitizePath(targetFolder);
        }

        /// <summary>
        /// Encodes the clip into a fresh email directory, blocking until done, then builds and
        /// sends an email with the result as attachments. A failed encoding sends a notification
        /// and returns with the job file still present. After the send attempt the job file is
        /// deleted whether or not it succeeded, but the export directory is queued for deletion
        /// only after a successful send.
        /// </summary>
        private async Task HandleEncodingForEmail(System.IO.Abstractions.IFileSystemInfo file,
                                                  EncodingJob emailEncodingJob,
                                                  ExportJobDescription job,
                                                  VideoSourceEntity videoSourceEntity,
                                                  Alarm alarm)
        {
            SetEmailEncodingJob(emailEncodingJob, job, videoSourceEntity, alarm);

            Log.Info("HandleEncodingForEmail", $" Start encoding for email, camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}, format: {emailEncodingJob.ExportFormat}, start: {emailEncodingJob.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss")}, stop: {emailEncodingJob.MediaTimeStop.LongToDateTime().ToString("yyyyMMdd-HHmmss")}");
            Log.Info("HandleEncodingForEmail", " Target directory: " + FileUtils.CombinePath(Constants.VideoDirectory, emailEncodingJob.SubDirectory) + ", file: " + emailEncodingJob.FileName);

            _videoHandler.StartJob(emailEncodingJob, videoSourceEntity);
            // Blocks this call until the video handler finishes; success and the error value are
            // read from the job afterwards.
            emailEncodingJob.BlockUntilJobIsDone();
            if (!emailEncodingJob.JobSuccessful)
            {
                SendNotification(file, job, videoSourceEntity, alarm, new Error(emailEncodingJob.Error).Code, "Encoding for email failed");
                LogError("HandleEncodingForEmail", $" Encoding for email failed, camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}, file: {file.Name}, result: {new Error(emailEncodingJob.Error)}");
                return;
            }
            
            Log.Info("HandleEncodingForEmail", $" Encoding for email succeeded, camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}, file: {file.Name}");

            EmailJob emailJob = new EmailJob
            {
                VideoSourceID = job.CameraID,
                VideoSourceName = videoSourceEntity.Name,
                MediaTimeStart = job.MediaTimeStart,
                MediaTimeStop = job.MediaTimeStop
            };

            if (!_entityCache.Contains(SMTP_SERVER_ENTITY_ID))
            {
                // A failed lookup is logged but the email is still built, with whatever the cache
                // returns for the SMTP configuration.
                if (_entityCache.AddEntityID(SMTP_SERVER_ENTITY_ID) != Error.OK)
                {
                    LogError("HandleEncodingForEmail", " Cannot get SMTP server configuration");
                }
            }
            emailJob.SmtpConfiguration = _entityCache.Get<ServerInfo>(SMTP_SERVER_ENTITY_ID);

            emailJob.Subject = alarm.EmailSubject;
            emailJob.Body = alarm.EmailBody;

            // Recipients come from the receiver entities' names; when none resolve, no email is
            // sent and the job file is left in place.
            var recipients = GetRecipientsFromAlarm(alarm);
            if (recipients.Count > 0)
            {
                emailJob.Recipients = recipients;
                string exportDirectory = FileUtils.CombinePath(Constants.VideoDirectory, emailEncodingJob.SubDirectory);
                var content = new List<string>();
                if(emailEncodingJob.ExportFormat == AlarmSequenceExportFormat.ASEF_Images
                   && videoSourceEntity.AlarmExportImageSequece.CreateZipFile){
                    FastZip zipper = new FastZip
                    {
                        CreateEmptyDirectories = true,
                    };
                    zipper.CreateZip(exportDirectory + ZIP_EXTENSION, exportDirectory, true, "");
                    // The archive is named after the encoding job's file name plus the zip
                    // extension.
                    var targetPath = FileUtils.CombinePath(exportDirectory, emailEncodingJob.FileName + ZIP_EXTENSION);
                    File.Move(exportDirectory + ZIP_EXTENSION, targetPath);
                    content.Add(targetPath);
                }
                else
                {
                    // All other cases attach every file directly in the export directory;
                    // subdirectories are not searched.
                    content.AddRange(
                        new DirectoryInfo(FileUtils.CombinePath(Constants.VideoDirectory, emailEncodingJob.SubDirectory))
                            .GetFiles().Select(fi => fi.FullName));
                }

                emailJob.FullFilenames = content;

                Log.Info("HandleEncodingForEmail", $" Start sending email, camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");

                // One hour is the total retry window handed to HandleEmailJob.
                var maxRetrySpan = new TimeSpan(1, 0, 0);
                if (await HandleEmailJob(emailJob, emailEncodingJob.VideoSourceID, videoSourceEntity.Name, maxRetrySpan))
                {
                    lock (_directoriesToDeleteLock)
                    {
                        // A failed send keeps the directory on disk, since it is only queued here.
                        _directoriesToDelete.Add(FileUtils.CombinePath(Constants.VideoDirectory, emailEncodingJob.SubDirectory));
                    }
                }
                else
                {
                    SendNotification(file, job, videoSourceEntity, alarm, ERROR_CODE_UNKNOWN, "Sending email failed");
                    LogError("HandleNewFile", $" Sending email failed, no further retries. Camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");
                }
                _watcher.DeleteFile(file);
            }
            else
            {
                Log.Info("HandleNewFile", $" No valid email recipients in alarm, camera: {emailEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");
            }
        }

        /// <summary>
        /// Copies camera, time range and export settings into the email encoding job. Overlay and
        /// size always come from the video export settings, even for image sequences. The
        /// subdirectory uses the current time, not the media time, so each email job gets its own
        /// folder at one-second resolution. Video files are named with both start and stop times;
        /// image sequences get only machine and camera names.
        /// </summary>
        private static void SetEmailEncodingJob(EncodingJob emailEncodingJob, ExportJobDescription job, VideoSourceEntity videoSourceEntity, Alarm alarm)
        {
            emailEncodingJob.VideoSourceID = job.CameraID;
            emailEncodingJob.MediaTimeStart = job.MediaTimeStart;
            emailEncodingJob.MediaTimeStop = job.MediaTimeStop;
            emailEncodingJob.VideoSourceName = videoSourceEntity.Name;
            emailEncodingJob.ShowTextOverlay = videoSourceEntity.AlarmExportVideo.ShowTextOverlay;
            emailEncodingJob.Width = videoSourceEntity.AlarmExportVideo.Width;
            emailEncodingJob.Height = videoSourceEntity.AlarmExportVideo.Height;
            emailEncodingJob.SubDirectory = FileUtils.SanitizePath(Environment.MachineName + "_" + videoSourceEntity.Name + "_" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "_email");
            // The alarm's email format number is cast directly to the export format enum.
            emailEncodingJob.ExportFormat = (AlarmSequenceExportFormat)alarm.EmailFormat;
            if (emailEncodingJob.ExportFormat == AlarmSequenceExportFormat.ASEF_Video)
            {
                emailEncodingJob.ReduceFramerate = videoSourceEntity.AlarmExportVideo.UseReducedFramerate;
                emailEncodingJob.FileName = FileUtils.SanitizeFile(Environment.MachineName) + "_" +
                                            FileUtils.SanitizeFile(videoSourceEntity.Name) + "_" +
                                            job.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss") + "_" +
                                            job.MediaTimeStop.LongToDateTime().ToString("yyyyMMdd-HHmmss");
            }
            else
            {
                emailEncodingJob.ReduceFramerate = videoSourceEntity.AlarmExportImageSequece.UseReducedFramerate;
                emailEncodingJob.Framerate = videoSourceEntity.AlarmExportImageSequece.Framerate;
                emailEncodingJob.FileName = FileUtils.SanitizeFile(Environment.MachineName) + "_" + FileUtils.SanitizeFile(videoSourceEntity.Name);
            }
        }

        /// <summary>
        /// Resolves each receiver id to its lightweight entity and uses the entity name as the
        /// address; ids that resolve to null are skipped silently.
        /// </summary>
        private List<string> GetRecipientsFromAlarm(Alarm alarm)
        {
            var recipients = new List<string>();
            foreach (var user in alarm.EmailReceivers)
            {
                var lightweightEntity = InstallationManager.GetLightweightEntity(InstallationId, user);
                if (lightweightEntity != null)
                {
                    recipients.Add(lightweightEntity.Name);
                }
            }
            return recipients;
        }

        /// <summary>
        /// Fills the FTP encoding job like SetEmailEncodingJob, but with the alarm's FTP format and
        /// a deterministic folder name. When that folder already exists, encoding is skipped and
        /// the existing content is uploaded. On encoding failure it notifies, deletes the job file
        /// and returns without an upload.
        /// </summary>
        private void HandleEncodingForFtp(System.IO.Abstractions.IFileSystemInfo file, EncodingJob ftpEncodingJob, ExportJobDescription exportJobDescription, VideoSourceEntity videoSourceEntity, MethodResult<Alarm> alarm)
        {
            ftpEncodingJob.VideoSourceID = exportJobDescription.CameraID;
            ftpEncodingJob.MediaTimeStart = exportJobDescription.MediaTimeStart;
            ftpEncodingJob.MediaTimeStop = exportJobDescription.MediaTimeStop;
            ftpEncodingJob.VideoSourceName = videoSourceEntity.Name;
            ftpEncodingJob.ShowTextOverlay = videoSourceEntity.AlarmExportVideo.ShowTextOverlay;
            ftpEncodingJob.Width = videoSourceEntity.AlarmExportVideo.Width;
            ftpEncodingJob.Height = videoSourceEntity.AlarmExportVideo.Height;
            ftpEncodingJob.SubDirectory = BuildFtpTargetFolder(exportJobDescription, videoSourceEntity);
            ftpEncodingJob.ExportFormat = (AlarmSequenceExportFormat) alarm.ReturnValue.FtpFormat;
            if (ftpEncodingJob.ExportFormat == AlarmSequenceExportFormat.ASEF_Video)
            {
                ftpEncodingJob.ReduceFramerate = videoSourceEntity.AlarmExportVideo.UseReducedFramerate;
                // Unlike the email path, file name parts here are cleaned with SanitizePath rather
                // than SanitizeFile.
                ftpEncodingJob.FileName = FileUtils.SanitizePath(Environment.MachineName) + "_" +
                                       FileUtils.SanitizePath(videoSourceEntity.Name) + "_" +
                                       exportJobDescription.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss") + "_" +
                                       exportJobDescription.MediaTimeStop.LongToDateTime().ToString("yyyyMMdd-HHmmss");
            }
            else
            {
                ftpEncodingJob.ReduceFramerate = videoSourceEntity.AlarmExportImageSequece.UseReducedFramerate;
                ftpEncodingJob.Framerate = videoSourceEntity.AlarmExportImageSequece.Framerate;
                ftpEncodingJob.FileName = FileUtils.SanitizePath(Environment.MachineName) + "_" + FileUtils.SanitizePath(videoSourceEntity.Name);
            }

            string exportDirectory = FileUtils.CombinePath(Constants.VideoDirectory, ftpEncodingJob.SubDirectory);
            // An existing directory is taken as output of an earlier run for the same camera and
            // start time.
            if (!Directory.Exists(exportDirectory))
            {
                Log.Info("HandleEncodingForFtp", $"Start encoding for ftp, camera: {videoSourceEntity.ID}/{videoSourceEntity.Name}, format: {ftpEncodingJob.ExportFormat}, start: {ftpEncodingJob.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss")}, stop: {ftpEncodingJob.MediaTimeStop.LongToDateTime().ToString("yyyyMMdd-HHmmss")}");
                Log.Info("HandleEncodingForFtp", "Target directory: " + exportDirectory + ", file: " + ftpEncodingJob.FileName);
                _videoHandler.StartJob(ftpEncodingJob, videoSourceEntity);
                ftpEncodingJob.BlockUntilJobIsDone();
                if (!ftpEncodingJob.JobSuccessful)
                {
                    SendNotification(file, exportJobDescription, videoSourceEntity, alarm.ReturnValue, new Error(ftpEncodingJob.Error).Code, "Encoding for ftp failed");
                    LogError("HandleEncodingForFtp", $"Encoding for ftp failed, camera: {videoSourceEntity.ID}/{videoSourceEntity.Name}, file: {file.Name}, result: {new Error(ftpEncodingJob.Error)}");
                    _watcher.DeleteFile(file);
                    
                    return;
                }
                Log.Info("HandleEncodingForFtp", $"Encoding for ftp succeeded, camera: {videoSourceEntity.ID}/{videoSourceEntity.Name}, file: {file.Name}");
            }
            
            CreateFtpJob(file, ftpEncodingJob, exportJobDescription, videoSourceEntity, alarm);
        }

        /// <summary>
        /// Builds an upload job for the export directory and queues it, unless an equal job is
        /// already in one of the handler's queues, in which case it returns without queueing and
        /// without deleting the job file. The finish callback runs after the upload completes: it
        /// notifies on failure and, in both cases, queues the directory for deletion and removes
        /// the job file.
        /// </summary>
        private void CreateFtpJob(System.IO.Abstractions.IFileSystemInfo file, EncodingJob ftpEncodingJob, ExportJobDescription job, VideoSourceEntity videoSourceEntity, MethodResult<Alarm> alarm)
        {
            
            FtpJob ftpJob = new FtpJob
            {
                LocalRootDirectory = Constants.VideoDirectory,
                LocalSubDirectory = ftpEncodingJob.SubDirectory,
                VideoSourceID = job.CameraID,
                VideoSourceName = videoSourceEntity.Name,
                MediaTimeStart = job.MediaTimeStart,
                MediaTimeStop = job.MediaTimeStop
            };
            // Guards against uploading the same content twice when a job file is handled again
            // while its upload is still queued.
            if (_ftpHandler.IsJobInAnyQueue(ftpJob))
            {
                return;
            }
            
            if (ftpEncodingJob.ExportFormat == AlarmSequenceExportFormat.ASEF_Images
                && videoSourceEntity.AlarmExportImageSequece.CreateZipFile){
                // For zipped image sequences this sets FullFilename on the FTP job to the archive.
                CompressUploadContent(ftpEncodingJob, job, ftpJob);
            }

            // Captures file, job and entities so the callback can report and clean up once the FTP
            // handler finishes.
            ftpJob.FinishedAction = () =>
            {
                if (ftpJob.JobSuccessful)
                {
                    Log.Info("CreateFtpJob", $"Ftp upload succeeded. Camera: {ftpEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");
                }
                else
                {
                    SendNotification(file, job, videoSourceEntity, alarm.ReturnValue, ERROR_CODE_UNKNOWN, "Ftp upload failed");
                    LogError("CreateFtpJob", $"Ftp upload failed, no further retries. Camera: {ftpEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");
                }

                lock (_directoriesToDeleteLock)
                {
                    _directoriesToDelete.Add(FileUtils.CombinePath(Constants.VideoDirectory, ftpEncodingJob.SubDirectory));
                }
                _watcher.DeleteFile(file);
            };

            Log.Info("CreateFtpJob", $"Put job into upload queue, camera: {ftpEncodingJob.VideoSourceID}/{videoSourceEntity.Name}");
            _ftpHandler.StartJob(ftpJob);
        }
        
        /// <summary>
        /// Zips the export directory next to itself, then moves the archive inside under the
        /// encoding file name plus "." and the media start time in yyyyMMdd-HHmmss format plus
        /// ".zip". For image job file name "SRV1_Gate" this gives "SRV1_Gate.&lt;start&gt;.zip"
        /// inside the folder, and that path becomes the upload file.
        /// </summary>
        private static void CompressUploadContent(EncodingJob ftpEncodingJob, ExportJobDescription job, FtpJob ftpJob)
        {
            string exportDirectory = FileUtils.CombinePath(Constants.VideoDirectory, ftpEncodingJob.SubDirectory);
            
            
            FastZip zipper = new FastZip
            {
                CreateEmptyDirectories = true
            };
            zipper.CreateZip(exportDirectory + ZIP_EXTENSION, exportDirectory, true, "");

            var timeStamp = $".{job.MediaTimeStart.LongToDateTime().ToString("yyyyMMdd-HHmmss")}";
            var targetZip = ftpEncodingJob.FileName + timeStamp + ZIP_EXTENSION;
            var zipPath = FileUtils.CombinePath(exportDirectory, targetZip);
            File.Move(exportDirectory + ZIP_EXTENSION, zipPath);
            ftpJob.FullFilename = zipPath;
        }

        /// <summary>
        /// Warns when a job starts long after its media start time. Only one warning is sent, the
        /// severe one being checked first: media that began 3 hours ago gives 10,800,000 ms, above
        /// the 2-hour limit of 7,200,000 but not the 4-hour limit of 14,400,000, so the delayed
        /// event (911) goes out. Jobs up to 2 hours old send nothing.
        /// </summary>
        private void NotificationForLongRunningJobs(System.IO.Abstractions.IFileSystemInfo file, ExportJobDescription job, VideoSourceEntity videoSourceEntity, MethodResult<Alarm> alarm)
        {
            long deltaTime = TimeConversion.NowAsLong - job.MediaTimeStart;
            if (deltaTime > DELTA_WARNING912)
            {
                string message = string.Format(Resources.Notification_912_Msg,
                                               file.Name,
                                               job.CameraID,
                                               videoSourceEntity.Name,
                                               alarm.ReturnValue.ID,
                                               alarm.ReturnValue.Name);
                
                //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                message += $" {GetServerNameWithBrackets()}";
                
                string sSubject = Resources.Notification_912_Subject;
                ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_SEVERELY_DELAYED, ERROR_CODE_NONE, InstallationId);
            }
            else if (deltaTime > DELTA_WARNING911)
            {
                string message = string.Format(Resources.Notification_911_Msg,
                                               file.Name,
                                               job.CameraID,
                                               videoSourceEntity.Name,
                                               alarm.ReturnValue.ID,
                                               alarm.ReturnValue.Name);
                
                //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
                message += $" {GetServerNameWithBrackets()}";
                
                string sSubject = Resources.Notification_911_Subject;
                ErrorHelper.SendErrorMessage(ID, message, sSubject, EVENT_TYPE_EXPORT_DELAYED, ERROR_CODE_NONE, InstallationId);
            }
        }

        /// <summary>
        /// Sends the email and retries on failure until it succeeds or the time since the first
        /// attempt exceeds maxRetrySpan. Each failure waits five minutes before the window is
        /// checked, so even the last failed attempt adds a five-minute delay. With quick failures
        /// and a one-hour window this gives about a dozen attempts.
        /// </summary>
        private async Task<bool> HandleEmailJob(EmailJob emailJob, long cameraID, string cameraName, TimeSpan maxRetrySpan)
        {
            string fctName = $"[{nameof(AvExportWorkerRuntime)}.{nameof(HandleEmailJob)}]";
            DateTime start = DateTime.Now;
            bool success;
            do
            {
                // The same EmailJob object is restarted on each attempt; its result is read after
                // BlockUntilJobIsDone.
                _emailHandler.StartJob(emailJob);
                emailJob.BlockUntilJobIsDone();
                success = emailJob.JobSuccessful;
                if (success)
                {
                    Log.Info(fctName, $" Sending email succeeded. Camera: {cameraID}/{cameraName}");
                }
                else
                {
                    //For now just retry after some time. If it fails for any other reason than network, new mails might fail in the future too. So adjust someday, if necessary.
                    Log.Info(fctName, $" Sending email failed, retry in 5 minutes. Camera: {cameraID}/{cameraName}");
                    await Task.Delay(300000); // wait 5 minutes
                }
            } while (!success && (DateTime.Now - start) <= maxRetrySpan);
            return success;
        }

        /// <summary>
        /// Deletes a directory recursively and ignores every failure; DeleteDirectories keeps the
        /// entry and tries again on the next timer tick.
        /// </summary>
        private void DeleteDirectory(string directory)
        {
            try
            {
                Directory.Delete(directory, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on the timer thread every minute under the shared lock. Every listed directory is
        /// deleted, then only entries that no longer exist are removed, so a directory that could
        /// not be deleted, for example because a file is still open, stays listed and is retried
        /// one minute later.
        /// </summary>
        private void DeleteDirectories(object obj)
        {
            // ReSharper disable InconsistentlySynchronizedField
            lock (_directoriesToDeleteLock)
            {
                _directoriesToDelete.ForEach(DeleteDirectory);
                _directoriesToDelete.RemoveAll(dir => !Directory.Exists(dir));
            }
            // ReSharper restore InconsistentlySynchronizedField
        }

        /// <summary>
        /// On disconnect the watcher is stopped so no jobs start without a connection. On reconnect
        /// the entity cache is replaced, with the old event handler removed first so events stop
        /// reaching the disposed cache, and a new watcher is started over the jobs directory.
        /// </summary>
        protected override void ConnectionStateChanged(bool wasDisconnected)
        {
            if (wasDisconnected)
            {
                _watcher?.Pause();
                _watcher?.Dispose();
            }
            else
            {
                if (_entityCache != null)
                {
                    InstallationManager.GetInstance().GetInstallation(InstallationId).HeavyweightEventReceived -=
                        _entityCache.OnHeavyweightEvent;
                    _entityCache.Dispose();
                }

                _entityCache = new SolneDor.BusinessLogic.EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation(InstallationId)
                               .EntityAgent);
                InstallationManager.GetInstance().GetInstallation(InstallationId).HeavyweightEventReceived += _entityCache.OnHeavyweightEvent;
                
                _watcher = new DirectoryWatcher(Constants.JobsDirectory, new System.IO.Abstractions.FileSystem());
                _watcher.HandleNewFile = HandleNewFileWithTryCatch;
                _watcher.Start();
            }
        }

        /// <summary>
        /// Sends an export-failed (910) event with the job's file, camera, alarm and the given
        /// reason and error code.
        /// </summary>
        private void SendNotification(System.IO.Abstractions.IFileSystemInfo file, ExportJobDescription job, VideoSourceEntity videoSourceEntity, Alarm alarm, ErrorCode errorCode, string message)
        {
            string message2 = string.Format(Resources.Notification_910_Msg,
                                            file.Name,
                                            job.CameraID,
                                            videoSourceEntity.Name,
                                            job.AlarmScenarioID,
                                            alarm.Name,
                                            message);
            //09.2024: We now have 2 AVExport instances running, for FTP Upload to different target server, so we need to know the server name to avoid confusion
            message2 += $" {GetServerNameWithBrackets()}";
                
            string sSubject = Resources.Notification_910_Subject;
            ErrorHelper.SendErrorMessage(ID, message2, sSubject, EVENT_TYPE_EXPORT_FAILED, errorCode, InstallationId);
        }

        /// <summary>
        /// Returns the machine name in round brackets, such as "(SRV1)", appended to every
        /// notification message.
        /// </summary>
        private string GetServerNameWithBrackets() {
            return "(" + Environment.MachineName + ")";
        }

        protected override void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
        }
    }
}
