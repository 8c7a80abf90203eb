/*
 * Runs an alarm export worker: a directory watcher hands each job description file in the jobs
 * directory to HandleNewFile, which loads the alarm and camera, encodes the alarm's recorded time
 * window through VideoHandler, and then uploads it with FtpHandler, mails it with EmailHandler, or
 * both, retrying delivery for up to an hour. Start must run before any job file is handled,
 * because it creates the entity cache that the handlers read. Start also begins a periodic check
 * that moves this export entity under the device manager named in dm.conf.xml. Failures raise
 * numbered error notifications and are logged, including to a rolling error.txt. Output
 * directories that were delivered are queued under a lock, and a one-minute timer deletes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.VersatileApplicationBase.Properties;
using Logger = SolneDor.Base.Logger;
using LoggerFactory = SolneDor.Base.LoggerFactory;
using Thread = System.Threading.Thread;
using Timer = System.Threading.Timer;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Processes jobs synchronously. Each encoding and each delivery blocks the calling thread
    /// until it is done, and a failed delivery can block it for about an hour. FTP work for a job
    /// is finished before email work for the same job starts.
    /// </summary>
    public class AvExportWorker : VersatileApplicationBaseClass
    {
        /// <summary>
        /// Short name that GetName returns for this worker.
        /// </summary>
        private const string CLASS = "Worker";
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in Start and again in ConnectionStateChanged after a reconnect. It is paused and
        /// disposed on disconnect and in Dispose.
        /// </summary>
        private DirectoryWatcher Watcher;
        private VideoHandler VideoHandler;
        private FtpHandler FtpHandler;
        private EmailHandler EmailHandler;
        /// <summary>
        /// Fires every minute and runs DeleteDirectories on a timer thread.
        /// </summary>
        private Timer DeleteDirectoryTimer;
        /// <summary>
        /// Full paths of delivered output subdirectories that are waiting for deletion.
        /// HandleNewFile adds to this list and DeleteDirectories removes from it, so every access
        /// goes through DirectoriesToDeleteLock.
        /// </summary>
        private List<string> DirectoriesToDelete;
        private Object DirectoriesToDeleteLock;
        /// <summary>
        /// Caches the camera entities and the SMTP server entity by ID. Heavyweight events from the
        /// installation are routed into it once Start or a reconnect subscribes it.
        /// </summary>
        private SolneDor.BusinessLogic.EntityCacheForIDs EntityCache;
        /// <summary>
        /// Empty until the first call to LogErrorToFile. That call fills it with the path of
        /// error.txt in the directory of the running assembly.
        /// </summary>
        private string ErrorFileFullname = String.Empty;
        /// <summary>
        /// Age limits for a job, counted in milliseconds: 1000*60*60*2 = 7,200,000 for two hours
        /// and 1000*60*60*4 = 14,400,000 for four. HandleNewFile compares them with the gap between
        /// now and the media start time.
        /// </summary>
        private const long DELTA_WARNING911 = 1000 * 60 * 60 * 2; //2 hours
        private const long DELTA_WARNING912 = 1000 * 60 * 60 * 4; //4 hours
        /// <summary>
        /// Created in Start with no schedule. CheckForCorrectBranch stops it on entry and re-arms
        /// it only while another check is needed.
        /// </summary>
        private Timer CheckForCorrectBranchTimer;
        /// <summary>
        /// True only until the first run of CheckForCorrectBranch. This means the detailed progress
        /// and error messages of the branch check are logged only once, not every five minutes.
        /// </summary>
        private bool FirstCheckForCorrectBranch = true;
        /// <summary>
        /// File name of the device manager configuration, looked up in the configuration directory.
        /// </summary>
        private const string DM_CONFIG_FILENAME = "dm.conf.xml";

        protected string GetName() 
        {
            return CLASS;
        }

        /// <summary>
        /// Sets up the zip library, the entity type, and the video, FTP and email handlers. The
        /// video and FTP handlers are built from VaConfig cast to AvExportConfiguration. The
        /// constructor also arms the delete timer. No job processing begins until Start is called.
        /// </summary>
        public AvExportWorker(Int32 configID, IConfigFactory configFactory) : base(configID, configFactory)
        {            
            SolneDor.Base.ZipUtils.SetupZiplib();

            ConfigID = configID;
            ReType = EntityType.ACE_AV_EXPORT;
            VideoHandler = new VideoHandler(VaConfig as AvExportConfiguration);
            FtpHandler   = new FtpHandler(VaConfig as AvExportConfiguration);
            EmailHandler = new EmailHandler(); //empty constructor is used because all infos are available at runtime
            DirectoriesToDeleteLock = new Object();
            DirectoriesToDelete = new List<String>();
            DeleteDirectoryTimer = new Timer(DeleteDirectories);
            // First deletion pass one minute after construction, and every minute after that.
            DeleteDirectoryTimer.Change(TimeSpan.FromMinutes(1.0), TimeSpan.FromMinutes(1.0)); //periodically check every minute
        }

        /// <summary>
        /// Order matters here. The entity cache must exist and be subscribed to heavyweight events
        /// before the watcher starts, because HandleNewFile reads from it as soon as the first job
        /// file arrives.
        /// </summary>
        public void Start()
        {
            Log.Info("Start", " Connected to " + VaConfig.ServerIP);               
            EntityCache = new EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation( MyInstallationGuid).EntityAgent);
            InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).HeavyweightEventReceived += EntityCache.OnHeavyweightEvent;
            Watcher = new DirectoryWatcher(Constants.JobsDirectory);            
            Watcher.HandleNewFile = HandleNewFileWithTryCatch; 
            Watcher.Start();
            CheckForCorrectBranchTimer = new Timer(CheckForCorrectBranch);
            // Runs the first branch check at once on the calling thread. Later checks run on the
            // timer thread.
            CheckForCorrectBranch(null);
        }

        /// <summary>
        /// Makes the device manager from dm.conf.xml the logical parent of this export entity in
        /// the USER tree. If the export entity is not already named after this computer, it also
        /// appends the computer name, for example "AV Export" on HOSTB becomes "AV Export HOSTB".
        /// The check repeats every five minutes until it finds the parent already correct.
        /// </summary>
        private void CheckForCorrectBranch(Object obj)
        {
            // Stops the timer so that a slow check cannot overlap the next tick. The timer is
            // armed again only at the end, when it is needed.
            CheckForCorrectBranchTimer.Change(-1, -1);
            bool xAgainCheckBranch = true;
            bool printErrorsToLog = FirstCheckForCorrectBranch;
            FirstCheckForCorrectBranch = false;
            // An ID of zero or less means the file could not be read or parsed. In that case the
            // timer is never re-armed and no further checks happen.
            var deviceManagerID = GetDeviceManagerID(printErrorsToLog);
            if (deviceManagerID > 0)
            {
                //check if configured dm exists
                InstallationFacade iFacade = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);
                if (null != iFacade )
                {                    
                    IEntityAgent entityAgent = iFacade.EntityAgent;
                    if (null != entityAgent)
                    {
                        LightweightEntity deviceManager = entityAgent.GetLightweightEntity(deviceManagerID);
                        if( null != deviceManager && deviceManager.IsEqualOrSubtypeOf(EntityType.ACE_DIRECTORY_MANAGER))
                        {
                            LightweightEntity avExport = entityAgent.GetLightweightEntity(ID);
                            if (null != avExport)
                            {
                                // Parent already correct: the only path that ends the repetition.
                                if (avExport.LogicalParentID == deviceManagerID)
                                {
                                    Log.Info("CheckForCorrectBranch", "Device Manager is alreay parent of AVExport, do nothing");
                                    xAgainCheckBranch = false;
                                }
                                else
                                {
                                    if (printErrorsToLog)
                                    {
                                        Log.Info("CheckForCorrectBranch", "Try to set parent of AVExport to " + deviceManager.Name + " " + deviceManagerID.FormatAsIDWithOriginalValue());
                                    }
                                    // Sets the parent in the USER tree, passing -1 as the last
                                    // argument. Even after this succeeds, xAgainCheckBranch stays
                                    // true, so the next run five minutes later sees the new parent
                                    // and stops the timer. Because that next run takes the early
                                    // exit, the rename below is not repeated.
                                    var error = entityAgent.SetTreeLocation(TreeType.USER, ID, deviceManagerID, -1);
                                    if (error != Error.OK)
                                    {
                                        if (printErrorsToLog)
                                        {
                                            Log.Info("CheckForCorrectBranch", "Error setting parent: " + error);
                                        }
                                    }
                                    else
                                    {
                                        if (printErrorsToLog)
                                        {
                                            Log.Info("CheckForCorrectBranch", "Setting parent succeeded");
                                        }
                                        //NOTE: this is not a valid method to check for EXODUS, because during the upgrade from EXODUS to OVARO or further versions the computer name already contains the dm name 
                                        string avExportName = avExport.Name;
                                        string machineName = Environment.MachineName;
                                        // Uses the name read before the move. If the name already
                                        // contains this computer's name, no rename is attempted.
                                        bool nameContainsComputer = avExportName.Contains(machineName);
                                        if (false == nameContainsComputer )
                                        {
                                            //Exodus installation where dm and av export have different computer names --> second computer name will be added to av export name
                                            string exportNewAvServerName = string.Format("{0} {1}", avExport.Name, Environment.MachineName);
                                            if (printErrorsToLog)
                                            {
                                                Log.Info("CheckForCorrectBranch", "Try to change name of AVExport from " + avExport.Name + " to " + exportNewAvServerName);
                                            }
                                            error = entityAgent.SetName(ID, exportNewAvServerName);
                                            if (error != Error.OK)
                                            {
                                                if (printErrorsToLog)
                                                {
                                                    Log.Info("CheckForCorrectBranch", "Error setting name: " + error);
                                                }
                                            }
                                            else
                                            {
                                                if (printErrorsToLog)
                                                {
                                                    Log.Info("CheckForCorrectBranch", "Setting name succeeded");
                                                }
                                            }
                                        }
                                    }              
                                }
                            }
                        }
                    }
                }
                // Arms the timer with a five-minute due time and period. Each callback stops it
                // again as its first step, so in effect it behaves as a one-shot timer rescheduled
                // each time.
                if (true == xAgainCheckBranch)
                {
                    CheckForCorrectBranchTimer.Change(TimeSpan.FromMinutes(5.0), TimeSpan.FromMinutes(5.0)); //check every 5 minutes
                }
            }
        }

        /// <summary>
        /// Returns -1 when the file is missing, unreadable or empty. Read failures are logged every
        /// time, whatever printErrorsToLog says. Otherwise the bytes are passed to the parsing
        /// overload.
        /// </summary>
        private long GetDeviceManagerID(bool printErrorsToLog)
        {
            long deviceManagerID = -1;
            //Gui ist auf AV_EXPORT-Rechner nicht vorhanden daher muss dies aus dm.conf und avExport.conf gelesen werden
            //dm.conf.xml liegt im gleichen Pfad wie das conf-Verzeichnis. Das avExport.conf liegt im Settings-Verzeichnis
            string fileFulleName = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(), DM_CONFIG_FILENAME);
            byte[] dmConfigFile = new byte[0];
            try
            {
                dmConfigFile = System.IO.File.ReadAllBytes(fileFulleName);
            }
            catch (Exception e)
            {
                Log.Info("GetDeviceManagerID", "Cannot read dm config file " + fileFulleName + ": " + e.GetType().Name + " / " + e.Message);
                dmConfigFile = new byte[0];
            }
            if (dmConfigFile.Length > 0)
            {
                deviceManagerID = GetDeviceManagerID(dmConfigFile, printErrorsToLog);
            }
            return deviceManagerID;
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and extracts the ID. A parsing exception, such as an end tag
        /// placed before the start tag, which makes the Substring length negative, is caught and
        /// turned into -1.
        /// </summary>
        private long GetDeviceManagerID(byte[] configurationData, bool printErrorsToLog)
        {
            if (null == configurationData || configurationData.Length == 0)
            {
                return -1;
            }

            long id = -1;
            try
            {
                // Encoding.UTF8.GetString keeps a leading byte-order mark as a character. The
                // string search below still finds the tags after it.
                String config = Encoding.UTF8.GetString(configurationData);                 

                id = GetDeviceManagerIDWithStringParsing(config);
            }
            catch (Exception e)
            {
                if (printErrorsToLog)
                {
                    Log.Info("GetDeviceManagerID", "Exception reading dm configuration: " + e.GetType().Name + " / " + e.Message);
                }
                id = -1;
            }
            return id;
        }

        /// <summary>
        /// Parses xml for device manager id
        /// it is not necessary to use xml reader, because the xml is simple and prooved
        /// and using xml reader is quite problematic with namespaces.
        /// </summary>
        /// <param name="xmlString">XML as a string</param>
        /// <returns>device manager id or -1 if not found</returns>
        private long GetDeviceManagerIDWithStringParsing(String xmlString )
        {
            long id = -1;
            string tag = "EntityID";
            String startTag = String.Format("<{0}>", tag); 
            String endTag = String.Format("</{0}>", tag);
            // Only the first EntityID element in the string is used.
            int indexOfStartTag = xmlString.IndexOf(startTag);
            int indexOfEndTag = xmlString.IndexOf(endTag);
            if (indexOfStartTag > 0 && indexOfEndTag > 0)
            {
                // Worked example: in "<x><EntityID>1234</EntityID></x>" the start tag is at 3 and
                // has length 10, so the text is read from 13 with length 17 - 13 = 4, giving
                // "1234". Text that is not a number makes TryParse set id to 0, which
                // CheckForCorrectBranch treats as not found.
                long.TryParse(xmlString.Substring(indexOfStartTag + startTag.Length, indexOfEndTag - (indexOfStartTag + startTag.Length)), out id);
            }
            return id;
        }

        private long GetDeviceManagerIDWithXmlParsing(String xmlString)
        {
            long id = -1;

            var preamble = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
            if (xmlString.StartsWith(preamble))
            {
                xmlString = xmlString.Remove(0, preamble.Length);
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                reader.ReadToFollowing("EntityID");
                id = reader.ReadElementContentAsLong();
            }      
            return id;
        }

        /// <summary>
        /// Passes the installation ID on to all three handlers. They need it before they can run
        /// jobs.
        /// </summary>
        public void SetInstallationID(Guid installationID)
        {
            VideoHandler.SetInstallationID(installationID);
            FtpHandler.SetInstallationID(installationID);            
            EmailHandler.SetInstallationID(installationID); 
        }
        
        /// <summary>
        /// Each member is disposed only if it was created, so this is callable before Start. The
        /// watcher is paused before it is disposed.
        /// </summary>
        public void Dispose() 
        {
            if (null != Watcher)
            {
                Watcher.Pause();
                Watcher.Dispose();
            }
            if (null != EntityCache)
            {
                EntityCache.Dispose();
            }
            if (null != DeleteDirectoryTimer)
            {
                DeleteDirectoryTimer.Dispose();
            }
            if (null != CheckForCorrectBranchTimer)
            {
                CheckForCorrectBranchTimer.Dispose();
            }
        }

        /// <summary>
        /// Writes the error both to the regular log and to the rolling error.txt file.
        /// </summary>
        private void LogError(String method, String msg)
        {
            Log.Error(method, msg);
            LogErrorToFile(method, msg);
        }

        /// <summary>
        /// Keeps error.txt short by rewriting the whole file on every call. It drops the oldest
        /// lines until 100 remain and then appends one, so the file holds at most 101 lines: a file
        /// of 130 lines loses 30 and gains one. Any I/O exception is only logged.
        /// </summary>
        private void LogErrorToFile(String method, String msg)
        {
            try
            {
                if (String.IsNullOrEmpty(ErrorFileFullname))
                {
                    // Resolved once from the directory of the assembly that holds this type, then
                    // reused.
                    ErrorFileFullname = new FileInfo(this.GetType().Assembly.Location).DirectoryName;
                    ErrorFileFullname = Path.Combine(ErrorFileFullname, "error.txt");
                    Log.Info(method, " Using error file: " + ErrorFileFullname);
                }

                DateTime date = DateTime.Now;

                if (!File.Exists(ErrorFileFullname))
                {
                    FileStream fStream = File.Create(ErrorFileFullname);
                    fStream.Close();
                    fStream.Dispose();
                }

                List<String> mcontent = new List<String>(File.ReadAllLines(ErrorFileFullname));

                while (mcontent.Count > 100)
                {
                    mcontent.RemoveAt(0);
                }

                // Each line is the local date and time, then milliseconds padded to three digits,
                // then the message.
                mcontent.Add(String.Format("{0} {1:000} {2}", date, date.Millisecond, msg));

                File.WriteAllLines(ErrorFileFullname, mcontent.ToArray());
            }
            catch (Exception e)
            {
                Log.Error(method, " Exception writing to error file: " + e.Message);
            }
        }

        /// <summary>
        /// True when any start service action of the alarm targets this camera and its action
        /// entity has the FTP export type. The type is looked up in the entity agent for each
        /// matching action.
        /// </summary>
        private bool ExportFtp(SolneDor.BusinessLogic.HeavyweightEntities.Alarm alarm, Int64 videoSourceID)
        {
            foreach (ServiceAction sa in alarm.StartServiceActions)
            {
                if (sa.ServiceID == videoSourceID)
                {
                    EntityType type = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetType(sa.ActionID);

                    if (type == EntityType.ACE_FTP_PDF_EXPORT)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the camera is listed among the alarm's email video sources and the alarm
        /// has at least one email receiver ID.
        /// </summary>
        private bool ExportEmail(SolneDor.BusinessLogic.HeavyweightEntities.Alarm alarm, Int64 videoSourceID)
        {
            return alarm.EmailVideoSources.Contains(videoSourceID) && null != alarm.EmailReceivers && alarm.EmailReceivers.Count > 0;
        }

        /// <summary>
        /// Entry point given to the directory watcher. Any exception thrown while a job is
        /// processed is caught here and not passed on. It is reported as a 910 notification with
        /// "?" for the job details that are unknown here, logged to error.txt, and written to the
        /// log with its stack trace.
        /// </summary>
        private void HandleNewFileWithTryCatch(FileInfo file)
        {
            String method = "[Worker.handleNewFileWithTryCatch]";
            try
            {
                HandleNewFile(file);
            }
            catch (Exception e)
            {
                // Arguments for the 910 message follow one order everywhere in this class: file
                // name, camera ID, camera name, alarm ID, alarm name, reason. The server name in
                // brackets is then appended.
                string msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                    file.Name,
                    "?",
                    "?",
                    "?",
                    "?",
                    "Unhandled Exception (" + e.GetType() + "," + e.Message + ")"); 
                msg = msg + " " + GetServernameWithBrackets();

                string subject = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                ErrorHelper.SendErrorMessage(ID, msg, subject, EventType.SEND_ERROR_MESSAGE_910, ID, (ErrorCode)(-1), MyInstallationGuid);

                LogError(method, String.Format(" Cannot handle file {0}: {1}", file.Name, e.Message));
                Log.Error(method, String.Format(" Shutting down: {0} @ {1} \n {2}", e.Message, e.Source, e.StackTrace));
            }
        }

        /// <summary>
        /// Handles one job file in stages: load the description, load the alarm, decide between FTP
        /// and email, load the camera, warn if the job is late, then run FTP and then email. Each
        /// stage that fails sends a 910 notification and stops the job. Output subdirectories are
        /// queued for deletion only after a successful delivery; after an encoding or delivery
        /// failure they stay on disk.
        /// </summary>
        private void HandleNewFile(FileInfo file)
        {
            String method = "[Worker.handleNewFile]";
            String msg;
            String subj;

            // A null result means the file could not be read as a job description. Nothing else is
            // tried for that file.
            ExportJobDescription description = ExportJobDescription.Load(file.FullName);

            if (null == description)
            {
                msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                    file.Name,
                    "?",
                    "?",
                    "?",
                    "?",
                    "Cannot read job description");
                msg = msg + " " + GetServernameWithBrackets();
                subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                ErrorHelper.SendErrorMessage(ID, msg, subj,
                    EventType.SEND_ERROR_MESSAGE_910,
                    ID,
                    (ErrorCode)(-1), MyInstallationGuid);
                LogError(method, " Cannot read job description from " + file.FullName);
                return;
            }

            // Loads the alarm named in the job as a heavyweight entity. Any result other than OK
            // is reported as an unknown alarm ID.
            MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.Alarm> result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.Alarm>(description.AlarmScenarioID);

            if (result.Result != Error.OK)
            {
                msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                    file.Name,
                    description.CameraID,
                    "?",
                    description.AlarmScenarioID,
                    "?",
                    "Unknown alarm id");
                msg = msg + " " + GetServernameWithBrackets();
                subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, (ErrorCode)(-1), MyInstallationGuid);
                LogError(method, String.Format(" Unknown alarm id {0} in job {1}", description.AlarmScenarioID, file.FullName));
                return;
            }

            EncodingJob ftpJob = null;
            EncodingJob emailJob = null;

            // Empty EncodingJob objects act as flags for which exports are wanted. They are filled
            // in only after the camera entity is known.
            if (ExportEmail(result.ReturnValue, description.CameraID))
            {
                emailJob = new EncodingJob();
            }

            if (ExportFtp(result.ReturnValue, description.CameraID))
            {
                ftpJob = new EncodingJob();
            }

            Log.Info("handleNewFile", String.Format(" file: {0}, camera: {1}, ftp: {2}, email: {3}", 
                file.Name, description.CameraID, ftpJob != null, emailJob != null));

            // The job is logged but ignored when this camera is configured for neither FTP nor
            // email on the alarm.
            if (null == emailJob && null == ftpJob)
            {
                return;
            }

            // The camera is loaded into the cache only on first use. Later jobs for the same
            // camera read it from the cache.
            if (!EntityCache.Contains(description.CameraID))
            {
                Error addResult = EntityCache.AddEntityID(description.CameraID);
                if (addResult != Error.OK)
                {
                    msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                        file.Name,
                        description.CameraID,
                        "?",
                        description.AlarmScenarioID,
                        result.ReturnValue.Name,
                        "Unknown videosource id");
                    msg = msg + " " + GetServernameWithBrackets();
                    subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                    ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, addResult.Code, MyInstallationGuid);
                    LogError(method, String.Format(" Cannot load video source entity [ {0} ]: {1}", description.CameraID, addResult.ToString()));
                    return;
                }
            }

            VideoSourceEntity vsEntity = EntityCache.Get<VideoSourceEntity>(description.CameraID);

            // How old the recording is: the time between its start and now. For example, a start
            // three hours ago is above the two-hour limit but not the four-hour one, so a 911 is
            // sent. A start five hours ago sends only a 912, because the checks form an else-if
            // chain. Either way the job still goes on.
            long delta = TimeConversion.NowAsLong - description.MediaTimeStart;

            if (delta > DELTA_WARNING912)
            {
                msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_912_Msg,
                              file.Name,
                              description.CameraID,
                              vsEntity.Name,
                              result.ReturnValue.ID,
                              result.ReturnValue.Name);
                msg = msg + " " + GetServernameWithBrackets();
                subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_912_Subject;
                ErrorHelper.SendErrorMessage(ID, msg, subj,
                    EventType.SEND_ERROR_MESSAGE_912,
                    ID,
                    (ErrorCode)(0), MyInstallationGuid);
            }
            else if (delta > DELTA_WARNING911)
            {
                msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_911_Msg,
                              file.Name,
                              description.CameraID,
                              vsEntity.Name,
                              result.ReturnValue.ID,
                              result.ReturnValue.Name);
                msg = msg + " " + GetServernameWithBrackets();
                subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_911_Subject;
                ErrorHelper.SendErrorMessage(ID, msg, subj,
                    EventType.SEND_ERROR_MESSAGE_911,
                    ID,
                    (ErrorCode)(0), MyInstallationGuid);
            }

            //Second, handle FTP export
            if (null != ftpJob)
            {
                // Sets up the encoding for FTP. Size and overlay always come from the camera's
                // video export settings. Frame rate settings come from the AVI or image-sequence
                // settings, depending on the alarm's FTP format.
                ftpJob.VideoSourceID   = description.CameraID;
                ftpJob.MediaTimeStart  = description.MediaTimeStart;
                ftpJob.MediaTimeStop   = description.MediaTimeStop;
                ftpJob.VideoSourceName = vsEntity.Name;
                ftpJob.ShowTextOverlay = vsEntity.AlarmExportVideo.ShowTextOverlay;
                ftpJob.Width           = vsEntity.AlarmExportVideo.Width;
                ftpJob.Height          = vsEntity.AlarmExportVideo.Height;
                // The subdirectory name is computer_camera_wall-clock-time_ftp in yyyyMMdd-HHmmss
                // form, passed through SanitizePath. The wall-clock time keeps jobs for the same
                // camera in separate directories.
                ftpJob.SubDirectory = FileUtils.SanitizePath(string.Format("{0}_{1}_{2}_ftp", Environment.MachineName, vsEntity.Name, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
                ftpJob.ExportFormat    = result.ReturnValue.FtpFormat;
                
                if (ftpJob.ExportFormat == AlarmSequenceExportFormat.AVI)
                {
                    ftpJob.ReduceFramerate = vsEntity.AlarmExportVideo.UseReducedFramerate;
                    // AVI names carry both media start and stop times. The image-sequence branch
                    // uses only computer_camera.
                    ftpJob.FileName = String.Format("{0}_{1}_{2}_{3}", FileUtils.SanitizePath(Environment.MachineName), FileUtils.SanitizePath(vsEntity.Name), TimeConversion.LongToDateTime(description.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(description.MediaTimeStop).ToString("yyyyMMdd-HHmmss"));
                }
                else
                {
                    ftpJob.ReduceFramerate = vsEntity.AlarmExportImageSequece.UseReducedFramerate;
                    ftpJob.Framerate       = vsEntity.AlarmExportImageSequece.Framerate;
                    ftpJob.FileName        = String.Format("{0}_{1}", FileUtils.SanitizePath(Environment.MachineName), FileUtils.SanitizePath(vsEntity.Name));
                }

                Log.Info(method, String.Format("Start enconding for ftp, camera: {0}/{1}, format: {2}, start: {3}, stop: {4}",
                        ftpJob.VideoSourceID,
                        vsEntity.Name,
                        ftpJob.ExportFormat,
                        TimeConversion.LongToDateTime(ftpJob.MediaTimeStart).ToString("yyyyMMdd-HHmmss"),
                        TimeConversion.LongToDateTime(ftpJob.MediaTimeStop).ToString("yyyyMMdd-HHmmss")));

                Log.Info(method, String.Format("Taget directory: {0}, file: {1}", FileUtils.CombinePath(Constants.VideoDirectory, ftpJob.SubDirectory), ftpJob.FileName));

                // StartJob hands the job to the video handler. BlockUntilJobIsDone then waits, so
                // JobSuccessful and Error are only read after the encoding has finished.
                VideoHandler.StartJob(ftpJob, vsEntity);
                ftpJob.BlockUntilJobIsDone();

                if (!ftpJob.JobSuccessful)
                {
                    msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                        file.Name,
                        description.CameraID,
                        vsEntity.Name,
                        description.AlarmScenarioID,
                        result.ReturnValue.Name,
                        "Enconding for ftp failed");
                    msg = msg + " " + GetServernameWithBrackets();
                    subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                    ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, new Error(ftpJob.Error).Code, MyInstallationGuid);
                    LogError(method, String.Format(" Enconding for ftp failed, camera: {0}/{1}, file: {2}, result: {3}", ftpJob.VideoSourceID, vsEntity.Name, file.Name, new Error(ftpJob.Error)));
                }
                else
                {
                    Log.Info(method, String.Format(" Enconding for ftp succeeded, camera: {0}/{1}, file: {2}", ftpJob.VideoSourceID, vsEntity.Name, file.Name));

                    // Describes the upload as the local subdirectory under the video directory,
                    // together with the camera and time window. FullFilename is set only when a
                    // zip is created.
                    FtpJob job = new FtpJob
                    {
                        LocalRootDirectory = Constants.VideoDirectory,
                        LocalSubDirectory  = ftpJob.SubDirectory,
                        VideoSourceID      = description.CameraID,
                        VideoSourceName    = vsEntity.Name,
                        MediaTimeStart     = description.MediaTimeStart,
                        MediaTimeStop      = description.MediaTimeStop
                    };

                    if (ftpJob.ExportFormat == AlarmSequenceExportFormat.IMAGE_SEQUENCE_ASF && vsEntity.AlarmExportImageSequece.CreateZipFile)
                    {
                        string sourceDir = FileUtils.CombinePath(Constants.VideoDirectory, ftpJob.SubDirectory);
                        FastZip fastZip = new FastZip {CreateEmptyDirectories = true};
                        // Zips the whole output subdirectory, recursively and with an empty
                        // filter, into a sibling file named after the directory plus ".zip". The
                        // zip is then moved inside the directory, so the later deletion of the
                        // directory removes it too.
                        fastZip.CreateZip(sourceDir + ".zip", sourceDir, true, "");

                        // The zip name is the job file name, a dot, the media start time as
                        // yyyyMMdd-HHmmss, then ".zip".
                        string zipfile = FileUtils.CombinePath(sourceDir, ftpJob.FileName + "." + TimeConversion.LongToDateTime(description.MediaTimeStart).ToString("yyyyMMdd-HHmmss") + ".zip");
                        File.Move(sourceDir + ".zip", zipfile);

                        job.FullFilename = zipfile;
                    }

                    Log.Info(method, String.Format(" Start ftp upload, camera: {0}/{1}", ftpJob.VideoSourceID, vsEntity.Name));
                    TimeSpan maxTimeSpan = new TimeSpan(1, 0, 0); //1 hour
                    // Blocks for up to about an hour of retries. The directory is queued for
                    // deletion only when the upload finally succeeds.
                    if (HandleFtpJob(job, ftpJob.VideoSourceID, vsEntity.Name, maxTimeSpan))
                    {
                        lock (DirectoriesToDeleteLock)
                        {
                            DirectoriesToDelete.Add(FileUtils.CombinePath(Constants.VideoDirectory, ftpJob.SubDirectory));
                        }
                    }
                    else
                    {
                        msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                                           file.Name,
                                           description.CameraID,
                                           vsEntity.Name,
                                           description.AlarmScenarioID,
                                           result.ReturnValue.Name,
                                           "Ftp upload failed");
                        msg = msg + " " + GetServernameWithBrackets();
                        subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                        ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, (ErrorCode)(-1), MyInstallationGuid);
                        LogError(method, String.Format("{0}{1}{2}", "Ftp upload failed, no further retries. Camera: ", ftpJob.VideoSourceID, "/" + vsEntity.Name));
                    }
                }
            }
            
            //Third, handle email export
            if (null != emailJob)
            {
                // Sets up the encoding for email in the same way as for FTP, but with the alarm's
                // email format and a separate subdirectory ending in _email. Names here pass
                // through SanitizeFile.
                emailJob.VideoSourceID   = description.CameraID;
                emailJob.MediaTimeStart  = description.MediaTimeStart;
                emailJob.MediaTimeStop   = description.MediaTimeStop;
                emailJob.VideoSourceName = vsEntity.Name;
                emailJob.ShowTextOverlay = vsEntity.AlarmExportVideo.ShowTextOverlay;
                emailJob.Width           = vsEntity.AlarmExportVideo.Width;
                emailJob.Height          = vsEntity.AlarmExportVideo.Height;
                emailJob.SubDirectory = FileUtils.SanitizePath(string.Format("{0}_{1}_{2}_email", Environment.MachineName, vsEntity.Name, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
                emailJob.ExportFormat    = result.ReturnValue.EmailFormat;

                if (emailJob.ExportFormat == AlarmSequenceExportFormat.AVI)
                {
                    emailJob.ReduceFramerate = vsEntity.AlarmExportVideo.UseReducedFramerate;
                    emailJob.FileName = String.Format("{0}_{1}_{2}_{3}", FileUtils.SanitizeFile(Environment.MachineName), FileUtils.SanitizeFile(vsEntity.Name), TimeConversion.LongToDateTime(description.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(description.MediaTimeStop).ToString("yyyyMMdd-HHmmss"));
                }
                else
                {
                    emailJob.ReduceFramerate = vsEntity.AlarmExportImageSequece.UseReducedFramerate;
                    emailJob.Framerate       = vsEntity.AlarmExportImageSequece.Framerate;
                    emailJob.FileName        = String.Format("{0}_{1}", FileUtils.SanitizeFile(Environment.MachineName), FileUtils.SanitizeFile(vsEntity.Name));
                }

                Log.Info(method, String.Format(" Start enconding for email, camera: {0}/{1}, format: {2}, start: {3}, stop: {4}",
                        emailJob.VideoSourceID,
                        vsEntity.Name,
                        emailJob.ExportFormat,
                        TimeConversion.LongToDateTime(emailJob.MediaTimeStart).ToString("yyyyMMdd-HHmmss"),
                        TimeConversion.LongToDateTime(emailJob.MediaTimeStop).ToString("yyyyMMdd-HHmmss")));

                Log.Info(method, String.Format(" Taget directory: {0}, file: {1}", FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory), emailJob.FileName));

                // The email encoding starts only after the whole FTP part, retries included, has
                // finished.
                VideoHandler.StartJob(emailJob, vsEntity);
                emailJob.BlockUntilJobIsDone();

                if (!emailJob.JobSuccessful)
                {
                    msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                        file.Name,
                        description.CameraID,
                        vsEntity.Name,
                        description.AlarmScenarioID,
                        result.ReturnValue.Name,
                        "Enconding for email failed");
                    msg = msg + " " + GetServernameWithBrackets();
                    subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                    ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, new Error(emailJob.Error).Code, MyInstallationGuid);
                    LogError(method, String.Format(" Enconding for email failed, camera: {0}/{1}, file: {2}, result: {3}", emailJob.VideoSourceID, vsEntity.Name, file.Name, new Error(emailJob.Error)));
                }
                else
                {
                    Log.Info(method, String.Format(" Enconding for email succeeded, camera: {0}/{1}, file: {2}", emailJob.VideoSourceID, vsEntity.Name, file.Name));

                    EmailJob mjob = new EmailJob();
                    mjob.VideoSourceID = description.CameraID;
                    mjob.VideoSourceName = vsEntity.Name;

                    mjob.MediaTimeStart = description.MediaTimeStart;
                    mjob.MediaTimeStop = description.MediaTimeStop;

                    // The SMTP server entity is cached under the numeric value of its entity type.
                    // A failed load is logged, but the job goes on with whatever Get returns.
                    if (!EntityCache.Contains((Int64)EntityType.CMAN_SMTP_SERVER))
                    {
                        if (EntityCache.AddEntityID((Int64)EntityType.CMAN_SMTP_SERVER) != Error.OK)
                        {
                            LogError(method, " Cannot get SMTP server configuration");
                        }
                    }

                    mjob.SmtpConfiguration = EntityCache.Get<ServerInfo>((Int64)EntityType.CMAN_SMTP_SERVER);
                    mjob.Subject = result.ReturnValue.EmailSubject;
                    mjob.Body = result.ReturnValue.EmailBody;

                    // Each receiver ID is resolved to a lightweight entity, and that entity's Name
                    // becomes a recipient string. IDs that resolve to nothing are skipped.
                    var recipents = new List<string>();
                    foreach (long x in result.ReturnValue.EmailReceivers)
                    {
                        var recipent = SolneDor.BusinessLogic.InstallationManager.GetLightweightEntity(this.MyInstallationGuid, x);
                        if (null != recipent)
                        { 
                            recipents.Add(recipent.Name); 
                        }
                    }

                    // If no recipient is left, nothing is sent and the email output directory is
                    // not queued for deletion.
                    if (recipents.Count > 0)
                    {
                        mjob.Recipients = recipents;

                        string sourceDir = FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory);
                        var fullFilenames = new List<String>();
                        // Attaches either one zip of the whole subdirectory, named after the job
                        // file name, or every file at the top level of the subdirectory.
                        if (emailJob.ExportFormat == AlarmSequenceExportFormat.IMAGE_SEQUENCE_ASF && vsEntity.AlarmExportImageSequece.CreateZipFile)
                        {
                            FastZip fastZip = new FastZip { CreateEmptyDirectories = true };
                            fastZip.CreateZip(sourceDir + ".zip", sourceDir, true, "");

                            string zipfile = FileUtils.CombinePath(sourceDir, emailJob.FileName  + ".zip");
                            File.Move(sourceDir + ".zip", zipfile);
                            fullFilenames.Add(zipfile);
                        }
                        else
                        {
                            var dirInfo = new DirectoryInfo(FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory));
                            foreach (var f in dirInfo.GetFiles())
                            {
                                fullFilenames.Add(f.FullName);
                            }
                        }
                        mjob.FullFilenames = fullFilenames;

                        Log.Info(method, String.Format(" Start sending email, camera: {0}/{1}", emailJob.VideoSourceID, vsEntity.Name));
                        TimeSpan maxTimeSpan = new TimeSpan(1, 0, 0); //1 hour
                        // Sends with the same retry scheme as FTP. The directory is queued for
                        // deletion only after a successful send.
                        if (HandleEmailJob(mjob, emailJob.VideoSourceID, vsEntity.Name, maxTimeSpan))
                        {
                            lock (DirectoriesToDeleteLock)
                            {
                                DirectoriesToDelete.Add(FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory));
                            }
                        }
                        else
                        {
                            msg = string.Format(SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Msg,
                                file.Name,
                                description.CameraID,
                                vsEntity.Name,
                                description.AlarmScenarioID,
                                result.ReturnValue.Name,
                                "Sending email failed");
                            msg = msg + " " + GetServernameWithBrackets();
                            subj = SolneDor.VersatileApplicationBase.Properties.Resources.Notification_910_Subject;
                            ErrorHelper.SendErrorMessage(ID, msg, subj, EventType.SEND_ERROR_MESSAGE_910, ID, (ErrorCode)(-1), MyInstallationGuid);
                            LogError(method, String.Format("{0}{1}{2}", " Sending email failed, no further retries. Camera: ", emailJob.VideoSourceID, "/" + vsEntity.Name));
                        }
                    }
                    else
                    {
                        Log.Info(method, String.Format("{0} No valid email recipients in alarm, camera: {1}/{2}", method, emailJob.VideoSourceID, vsEntity.Name));
                    }
                }
            }

            Log.Info(method, String.Format(" job completed, file: {0}", file.Name));
        }

        /// <summary>
        /// Runs the FTP job again and again until it succeeds or until more than maxRetrySpan has
        /// passed since the first attempt. Each attempt blocks until done. After every failure, the
        /// last one included, the method sleeps one minute. With one hour and uploads that fail at
        /// once, this gives about sixty attempts.
        /// </summary>
        private bool HandleFtpJob(FtpJob ftpJob, Int64 cameraID, String cameraName, TimeSpan maxRetrySpan) 
        {
            String method = "[Worker.handleFtpJob]";
            DateTime now = DateTime.Now;
            bool result = false;

            do
            {
                FtpHandler.StartJob(ftpJob);
                ftpJob.BlockUntilJobIsDone();

                result = ftpJob.JobSuccessful;

                if (result)
                {
                    Log.Info(method, String.Format(" Ftp upload succeeded. Camera: {0}/{1}", cameraID, cameraName));
                }
                else
                {
                    Log.Info(method, String.Format(" Ftp upload failed, retry in one minute. Camera: {0}/{1}", cameraID, cameraName));
                    // Blocks the thread that is processing the job, not a timer thread.
                    Thread.Sleep(1 * 60 * 1000);
                }
            } 
            while (!result && DateTime.Now - now <= maxRetrySpan);

            return result;
        }

        /// <summary>
        /// Same retry scheme as HandleFtpJob, for the email handler: repeat until success or until
        /// maxRetrySpan has passed, sleeping one minute after each failure.
        /// </summary>
        private bool HandleEmailJob(EmailJob emailJob, Int64 cameraID, String cameraName, TimeSpan maxRetrySpan) 
        {
            String method = "[Worker.handleEmailJob]";
            DateTime now = DateTime.Now;
            bool result = false;

            do
            {
                EmailHandler.StartJob(emailJob);
                emailJob.BlockUntilJobIsDone();

                result = emailJob.JobSuccessful;

                if (result)
                {
                    Log.Info(method, String.Format(" Sending email succeeded. Camera: {0}/{1}", cameraID, cameraName));
                }
                else
                {
                    Log.Info(method, String.Format(" Sending email failed, retry in one minute. Camera: {0}/{1}", cameraID, cameraName));
                    Thread.Sleep(1 * 60 * 1000);
                }

            } while (!result && DateTime.Now - now <= maxRetrySpan);

            return result;
        }

        /// <summary>
        /// Timer callback. It tries a recursive delete of every queued directory and ignores
        /// failures. It then keeps only the entries that still exist, so a directory that was
        /// locked is tried again on the next tick. Holding the lock stops HandleNewFile from adding
        /// entries during the loop.
        /// </summary>
        private void DeleteDirectories(Object obj)
        {
            lock (DirectoriesToDeleteLock)
            {
                foreach (var dir in DirectoriesToDelete)
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (Exception) 
                    {
                        //Always try into next cycle..
                    }
                }

                DirectoriesToDelete.RemoveAll(dir => !Directory.Exists(dir));
            }
        }

        /// <summary>
        /// On disconnect, stops the watcher so that no jobs are processed without a connection. On
        /// reconnect, rebuilds the entity cache, its event subscription and the watcher, in the
        /// same order as Start.
        /// </summary>
        protected override void ConnectionStateChanged(bool wasDisconnected)
        {
            if (wasDisconnected)
            {
                if (null != Watcher)
                {
                    Watcher.Pause();
                    Watcher.Dispose();
                }
            }
            else
            {
                EntityCache = new EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).HeavyweightEventReceived += EntityCache.OnHeavyweightEvent;
                Watcher = new DirectoryWatcher(Constants.JobsDirectory);
                Watcher.HandleNewFile = HandleNewFileWithTryCatch;
                Watcher.Start();
            }
        }

        /// <summary>
        /// Appended to every notification message to identify the computer that produced it.
        /// </summary>
        private String GetServernameWithBrackets()
        {
            return "(" + Environment.MachineName + ")";
        }

        private bool IsValidExternalAddress(String address)
        {
            if (String.Equals("127.0.0.1", address))
            {
                return false;
            }
            else if (String.Equals("0.0.0.0", address))
            {
                return false;
            }
            return true;
        }

        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
        }
    }
}
