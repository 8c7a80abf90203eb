/*
 * Watches the jobs directory for export job descriptions. For each one it encodes the alarm's
 * recorded video or image sequence and delivers it by FTP upload and/or email, reporting failures
 * as notifications and in a local error file. Start builds an entity cache and a DirectoryWatcher
 * whose callback runs HandleNewFile, which looks up the alarm and camera and runs FTP and then
 * email encoding through VideoHandler. Delivered output directories go into a locked list that a
 * one-minute timer deletes. A second timer keeps moving this entity under the device manager read
 * from dm.conf.xml, and ConnectionStateChanged tears down or rebuilds the watcher and cache as the
 * connection drops and returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;

using System.Threading;
using System.Threading.Tasks;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SharpZipLib = global::ICSharpCode.SharpZipLib;

namespace SolneDor.VersatileApplicationBase.AVExport
{
  /// <summary>
  /// Construction only prepares the handlers and the cleanup timer. Start must run before any job
  /// file is processed, because it creates the entity cache and the watcher that HandleNewFile
  /// relies on.
  /// </summary>
  public class AvExportWorker : VersatileApplicationBaseClass
  {
    /// <summary>
    /// One logger shared by all instances, named after the declaring type found by reflection.
    /// </summary>
    private static readonly SolneDor.Base.Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Returned by GetName as this worker's name.
    /// </summary>
    private const string CLASS = "Worker";

    /// <summary>
    /// Age threshold for the 911 warning on an export job: 2 * 60 * 60 * 1000 = 7,200,000, which is
    /// two hours when counted in milliseconds.
    /// </summary>
    private const long DELTA_WARNING911 = 2 * 60 * 60 * 1000;
    /// <summary>
    /// Age threshold for the 912 warning, twice the 911 one: 14,400,000, which is four hours in
    /// milliseconds. Because HandleNewFile tests this one first, an older job raises only 912,
    /// never both.
    /// </summary>
    private const long DELTA_WARNING912 = 4 * 60 * 60 * 1000;

    /// <summary>
    /// Looked up in the configuration directory by GetDeviceManagerID.
    /// </summary>
    private const string DM_CONFIG_FILENAME = "dm.conf.xml";

    /// <summary>
    /// Created in Start and again on reconnect, and paused and disposed on disconnect and in
    /// Dispose.
    /// </summary>
    private DirectoryWatcher Watcher;

    private VideoHandler VideoHandler;

    private FtpHandler FtpHandler;

    private EmailHandler EmailHandler;

    /// <summary>
    /// Fires DeleteDirectories every minute, starting one minute after construction.
    /// </summary>
    private Timer DeleteDirectoryTimer;

    /// <summary>
    /// Output directories whose delivery succeeded. HandleNewFile appends to this list and the
    /// timer thread empties it, so every access goes through DirectoriesToDeleteLock.
    /// </summary>
    private List<string> DirectoriesToDelete;

    private object DirectoriesToDeleteLock;

    /// <summary>
    /// Replaced with a new instance on each reconnect. It holds the camera entity and the SMTP
    /// server entity that HandleNewFile reads.
    /// </summary>
    private EntityCacheForIDs EntityCache;

    /// <summary>
    /// One-shot timer that CheckForCorrectBranch rearms itself. It has no period of its own.
    /// </summary>
    private Timer CheckForCorrectBranchTimer;

    protected string GetName()
    {
      return CLASS;
    }

    /// <summary>
    /// Filled on first use by LogErrorToFile, so the path lookup runs once.
    /// </summary>
    private string ErrorFileFullname = string.Empty;
    /// <summary>
    /// Cleared after the first branch check, so that only the first attempt writes its detailed
    /// progress lines to the log.
    /// </summary>
    private bool FirstCheckForCorrectBranch = true;

    public AvExportWorker(int configID, IConfigFactory configFactory)
      : base(configID, configFactory)
    {
      // Zip library setup runs before anything else in the worker can build a zip file.
      ZipUtils.SetupZiplib();

      this.ConfigID = configID;
      // The handlers receive the configuration cast to AvExportConfiguration. If the configuration
      // is of another type, they receive null.
      this.ReType = (EntityType)233;
      this.VideoHandler = new VideoHandler(VaConfig as AvExportConfiguration);
      this.FtpHandler = new FtpHandler(VaConfig as AvExportConfiguration);
      this.EmailHandler = new EmailHandler();

      this.DirectoriesToDeleteLock = new object();
      this.DirectoriesToDelete = new List<string>();
      // The cleanup timer starts here, not in Start, so queued directories are also removed while
      // the watcher is paused after a disconnect.
      this.DeleteDirectoryTimer = new Timer(this.DeleteDirectories);
      this.DeleteDirectoryTimer.Change(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
    }

    public void Start()
    {
      Log.Info("Start"," Connected to " + VaConfig.ServerIP);

      // The cache must exist before the watcher starts, because the watcher callback reads it for
      // the camera entity. Hooking it to heavyweight events keeps cached entities in step with
      // server changes.
      this.EntityCache = new EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent);
      InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).HeavyweightEventReceived += this.EntityCache.OnHeavyweightEvent;

      this.Watcher = new DirectoryWatcher(Constants.JobsDirectory);
      this.Watcher.HandleNewFile = this.HandleNewFileWithTryCatch;
      this.Watcher.Start();

      // The timer is created before the direct call below, because CheckForCorrectBranch begins by
      // calling Change on it.
      this.CheckForCorrectBranchTimer = new Timer(this.CheckForCorrectBranch);
      this.CheckForCorrectBranch(null);
    }

    /// <summary>
    /// Each run stops the timer first, so a slow check cannot overlap the next tick. It reads the
    /// device manager ID and, if this entity's logical parent differs, moves it there; after a
    /// successful move it appends the machine name to the entity name. It rearms for five minutes
    /// unless the parent was already correct. With a machine named SRV1 and an entity named "AV
    /// Export", the new name is "AV Export SRV1".
    /// </summary>
    private void CheckForCorrectBranch(object obj)
    {
      this.CheckForCorrectBranchTimer.Change(-1, -1);

      // Stays true on every path except "parent already correct", including null installation,
      // agent or entities and failed moves, so all of those retry in five minutes.
      bool kill = true; //do not periodically log "parent is already ok"
      bool isFirstTryOfWorker = this.FirstCheckForCorrectBranch;
      this.FirstCheckForCorrectBranch = false;

      // A value of 0 or less means no usable ID was read. In that case the whole block below is
      // skipped and the timer is not rearmed.
      long deviceManagerID = this.GetDeviceManagerID(isFirstTryOfWorker);

      if (deviceManagerID > 0)
      {
        InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid);
        if (installation != null)
        {
          IEntityAgent entityAgent = installation.EntityAgent;
          if (entityAgent != null)
          {
            var deviceManagerLightweightEntity = entityAgent.GetLightweightEntity(deviceManagerID);
            // The move is attempted only if the configured ID really refers to a device manager
            // proxy or one of its subtypes.
            if (deviceManagerLightweightEntity != null && deviceManagerLightweightEntity.IsEqualOrSubtypeOf(EntityType.DeviceManager_Proxy))
            {
              var avExportLightweightEntity = entityAgent.GetLightweightEntity(this.ID);
              if (avExportLightweightEntity != null)
              {
                if (avExportLightweightEntity.LogicalParentID != deviceManagerID)
                {
                  if (isFirstTryOfWorker)
                  {
                    Log.Info("CheckForCorrectBranch", "Try to set parent of AVExport to " + deviceManagerLightweightEntity.Name + " " + deviceManagerID.FormatAsIDWithOriginalValue());
                  }

                  // After a failed move the name is left alone. Both are tried again on the next
                  // five-minute tick.
                  var setTreeLocationError = entityAgent.SetTreeLocation(TreeType.LogicalTree, this.ID, deviceManagerID);

                  if (setTreeLocationError != Error.OK)
                  {
                    if (isFirstTryOfWorker)
                    {
                      Log.Info("CheckForCorrectBranch", "Error setting parent: " + setTreeLocationError);
                    }
                  }
                  else
                  {
                    if (isFirstTryOfWorker)
                    {
                      Log.Info("CheckForCorrectBranch", "Setting parent succeeded");
                    }

                    string machineName = Environment.MachineName;
                    // The machine name is appended only if it is not already part of the name, so
                    // repeated runs do not keep growing it.
                    if (!avExportLightweightEntity.Name.Contains(machineName))
                    {
                      string newName = string.Format("{0} {1}", avExportLightweightEntity.Name, machineName);

                      if (isFirstTryOfWorker)
                      {
                        Log.Info("CheckForCorrectBranch", "Try to change name of AVExport from " + avExportLightweightEntity.Name + " to " + newName);
                      }

                      setTreeLocationError = entityAgent.SetName(this.ID, newName);

                      if (setTreeLocationError != Error.OK)
                      {
                        if (isFirstTryOfWorker)
                        {
                          Log.Info("CheckForCorrectBranch", "Error setting name: " + setTreeLocationError);
                        }
                      }
                      else
                      {
                        if (isFirstTryOfWorker)
                        {
                          Log.Info("CheckForCorrectBranch", "Setting name succeeded");
                        }
                      }
                    }
                  }
                }
                else
                {
                  Log.Info("CheckForCorrectBranch", "Device Manager is alreay parent of AVExport, do nothing");
                  // The only path that leaves the timer stopped, ending periodic checks once the
                  // entity sits under the device manager.
                  kill = false;
                }
              }
            }
          }
        }

        if (kill == true)
        {
          this.CheckForCorrectBranchTimer.Change(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
        }
      }
    }
    
    /// <summary>
    /// Reads the raw dm.conf.xml bytes and returns -1 if the file cannot be read or is empty. Read
    /// failures are always logged, while parse failures are logged only when printErrorsToLog is
    /// set.
    /// </summary>
    private long GetDeviceManagerID(bool printErrorsToLog)
    {
      long result = -1;
      string dmConfigPath = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(), DM_CONFIG_FILENAME);

      byte[] data = new byte[0];
      try
      {
        data = System.IO.File.ReadAllBytes(dmConfigPath);
      }
      catch (Exception exception)
      {
        Log.Info("GetDeviceManagerID","Cannot read dm config file " + dmConfigPath + ": " + exception.GetType().Name + " / " + exception.Message);
        data = new byte[0];
      }

      if (data.Length > 0)
      {
        result = this.GetDeviceManagerID(data, printErrorsToLog);
      }

      return result;
    }

    /// <summary>
    /// Decodes the bytes as UTF-8 and extracts the ID by plain text search. Any exception during
    /// decoding or parsing yields -1 instead of propagating to the timer callback.
    /// </summary>
    private long GetDeviceManagerID(byte[] configurationData, bool printErrorsToLog)
    {
      if (configurationData == null || configurationData.Length == 0)
      {
        return -1;
      }

      long result = -1;
      try
      {
        string confString = Encoding.UTF8.GetString(configurationData);

        result = this.GetDeviceManagerIDWithStringParsing(confString);
      }
      catch (Exception e)
      {
        if (printErrorsToLog)
        {
          Log.Info("GetDeviceManagerID", "Exception reading dm configuration: " + e.GetType().Name + " / " + e.Message);
        }

        result = -1;
      }

      return result;
    }

    /// <summary>
    /// Takes the text between the first &lt;EntityID&gt; and the first &lt;/EntityID&gt;. Example:
    /// for "&lt;a&gt;&lt;EntityID&gt;42&lt;/EntityID&gt;&lt;/a&gt;" the start tag is at index 3 and
    /// is 10 characters long, so the substring starts at 13 and runs up to the stop tag, giving 42.
    /// Both tags must be found at an index above 0. If TryParse fails it sets result to 0, which
    /// callers treat like no ID because they test for a value above 0.
    /// </summary>
    private long GetDeviceManagerIDWithStringParsing(string xmlString)
    {
      long result = -1;

      const string TagName = "EntityID";
      string startTag = string.Format("<{0}>", TagName);
      string stopTag = string.Format("</{0}>", TagName);

      int indexOfStart = xmlString.IndexOf(startTag);
      int indexOfStop = xmlString.IndexOf(stopTag);


      if (indexOfStart > 0 && indexOfStop > 0)
      {
        long.TryParse(xmlString.Substring(indexOfStart + startTag.Length, indexOfStop - (indexOfStart + startTag.Length)), out result);
      }

      return result;
    }

    /// <summary>
    /// Parses the same value with an XmlReader, first removing a leading UTF-8 byte order mark so
    /// the reader does not see it as content. ReadElementContentAsLong throws if the reader is not
    /// positioned on an element with numeric content.
    /// </summary>
    private long GetDeviceManagerIDWithXmlParsing(string xmlString)
    {
      long result = -1;

      string utf8Preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
      if (xmlString.StartsWith(utf8Preamble))
      {
        xmlString = xmlString.Remove(0, utf8Preamble.Length);
      }

      using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
      {
        reader.ReadToFollowing("EntityID");
        result = reader.ReadElementContentAsLong();
      }

      return result;
    }

    /// <summary>
    /// Passes the installation ID to all three handlers.
    /// </summary>
    public void SetInstallationID(Guid installationID)
    {
      this.VideoHandler.SetInstallationID(installationID);
      this.FtpHandler.SetInstallationID(installationID);
      this.EmailHandler.SetInstallationID(installationID);
    }

    /// <summary>
    /// The watcher is paused before disposal so no new file callback starts while it shuts down.
    /// The handlers are left as they are.
    /// </summary>
    public void Dispose()
    {
      if (this.Watcher != null)
      {
        this.Watcher.Pause();
        this.Watcher.Dispose();
      }

      if (this.EntityCache != null)
      {
        this.EntityCache.Dispose();
      }

      if (this.DeleteDirectoryTimer != null)
      {
        this.DeleteDirectoryTimer.Dispose();
      }

      if (this.CheckForCorrectBranchTimer != null)
      {
        this.CheckForCorrectBranchTimer.Dispose();
      }
    }

    /// <summary>
    /// Writes to the normal log and also appends to error.txt beside the assembly.
    /// </summary>
    private void LogError(string method, string msg)
    {
      Log.Error(method, msg);
      this.LogErrorToFile(method, msg);
    }

    private void LogErrorToFile(string method, string msg)
    {
      //error.txt is written here:
      //- because the background service_exe does not write stdout/stderr to file
      //- because the Diagnostic Analyzer cannot follow background services with stdout/stderr redirection
      //- because support cannot ask the admin for the vaconfig.xml -> the filename can be hardcoded 

      try
      {
        if (string.IsNullOrEmpty(this.ErrorFileFullname))
        {
          // The file sits in the directory of the assembly that defines this runtime type.
          ErrorFileFullname = Path.Combine(new System.IO.FileInfo(this.GetType().Assembly.Location).DirectoryName, "error.txt");
          Log.Info(method," Using error file: " + this.ErrorFileFullname);
        }

        var now = DateTime.Now;

        // The file is created empty first, so ReadAllLines below does not throw on the first run.
        if (!System.IO.File.Exists(this.ErrorFileFullname))
        {
          FileStream fileCreateStream = File.Create(this.ErrorFileFullname);
          fileCreateStream.Close();
          fileCreateStream.Dispose();
        }

        // The whole file is rewritten on each call. Keeping 100 old lines and adding one caps it
        // at 101 lines: a 150-line file is trimmed to its newest 100 and grows to 101.
        var lines = new List<string>(System.IO.File.ReadAllLines(this.ErrorFileFullname));

        // for reasonable file size
        while (lines.Count > 100)
        {
          lines.RemoveAt(0);
        }

        lines.Add(string.Format("{0} {1:000} {2}", now, now.Millisecond, msg));

        System.IO.File.WriteAllLines(this.ErrorFileFullname, lines.ToArray());
      }
      catch (Exception e)
      {
        // Failures here go only to the normal log, so error logging never throws back into job
        // handling.
        Log.Error(method," Exception writing to error file: " + e.Message);
      }
    }

    /// <summary>
    /// An alarm asks for FTP export of this camera when any of its start service actions targets
    /// the camera and has an action entity of type DefHttpPost.
    /// </summary>
    private bool ExportFtp(Alarm alarm, long videoSourceID)
    {
      foreach (ServiceAction serviceAction in alarm.StartServiceActions)
      {
        if (serviceAction.ServiceID == videoSourceID && (EntityType)InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetType(serviceAction.ActionID) == EntityType.DefHttpPost)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Email export needs the camera in the alarm's email video sources and at least one receiver
    /// ID. A null receiver list counts as none.
    /// </summary>
    private bool ExportEmail(Alarm alarm, long videoSourceID)
    {
      return alarm.EmailVideoSources.Contains(videoSourceID) && alarm.EmailReceivers != null && alarm.EmailReceivers.Count > 0;
    }

    /// <summary>
    /// This is the watcher callback. Being async void, it cannot be awaited by the watcher, so any
    /// exception escaping HandleNewFile is caught here and reported as a 910 notification, using
    /// "?" for the details not known at this level.
    /// </summary>
    private async void HandleNewFileWithTryCatch(FileInfo file)
    {
      const string fctName = "[Worker.handleNewFileWithTryCatch]";

      try
      {
        await this.HandleNewFile(file);
      }
      catch (Exception e)
      {
        string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, "?", "?", "?", "?", "Unhandled Exception (" + e.GetType() + "," + e.Message + ")");
        msg = msg + " " + this.GetServernameWithBrackets();
        string subject = Properties.Resources.Notification_910_Subject;
        ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, Error.Exception.Code, this.MyInstallationGuid);

        this.LogError(fctName, string.Format(" Cannot handle file {0}: {1}", file.Name, e.Message));
        Log.Error(fctName, string.Format(" Shutting down: {0} @ {1} \n {2}", e.Message, e.Source, e.StackTrace));
      }
    }
    
    /// <summary>
    /// Processes one job file in a fixed order: load the job description, fetch the alarm, decide
    /// on FTP and email, make sure the camera is cached, warn if the media is old, then run FTP
    /// fully and after it email. Each delivery encodes into its own subdirectory. A directory is
    /// queued for deletion only after successful delivery, so failed output stays on disk.
    /// </summary>
    private async Task HandleNewFile(FileInfo file)
    {
      const string fctName = "[Worker.handleNewFile]";

      // A null result, treated as an unreadable job file, is reported and ends the job.
      ExportJobDescription jobDescription = ExportJobDescription.Load(file.FullName);
      if (jobDescription == null)
      {
        string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, "?", "?", "?", "?", "Cannot read job description");
        msg = msg + " " + this.GetServernameWithBrackets();
        string subject = Properties.Resources.Notification_910_Subject;
        ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, Error.Exception.Code, this.MyInstallationGuid);

        this.LogError(fctName, " Cannot read job description from " + file.FullName);

        return;
      }

      MethodResult<Alarm> alarm = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<Alarm>(jobDescription.AlarmScenarioID);
      if (alarm.Result != Error.OK)
      {
        string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, "?", jobDescription.AlarmScenarioID, "?", "Unknown alarm id");
        msg = msg + " " + this.GetServernameWithBrackets();
        string subject = Properties.Resources.Notification_910_Subject;
        ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, Error.Exception.Code, this.MyInstallationGuid);

        this.LogError(fctName, string.Format(" Unknown alarm id {0} in job {1}", jobDescription.AlarmScenarioID, file.FullName));
        return;
      }

      EncodingJob emailJob = null;
      EncodingJob ftpJob = null;

      if (this.ExportEmail(alarm.ReturnValue, jobDescription.CameraID))
      {
        emailJob = new EncodingJob();
      }

      if (this.ExportFtp(alarm.ReturnValue, jobDescription.CameraID))
      {
        ftpJob = new EncodingJob();
      }

      Log.Info("handleNewFile",string.Format(" file: {0}, camera: {1}, ftp: {2}, email: {3}", file.Name, jobDescription.CameraID, ftpJob != null, emailJob != null));

      // If the alarm asks for neither FTP nor email for this camera, the job ends after the log
      // line above, without a notification.
      if (emailJob == null && ftpJob == null)
      {
        return;
      }

      // The camera entity is loaded into the cache on first use. If it cannot be loaded, the job
      // is dropped with a 910 notification carrying the cache's error code.
      if (!this.EntityCache.Contains(jobDescription.CameraID))
      {
        Error error = this.EntityCache.AddEntityID(jobDescription.CameraID);
        if (error != Error.OK)
        {
          string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, "?", jobDescription.AlarmScenarioID, alarm.ReturnValue.Name, "Unknown videosource id");
          msg = msg + " " + this.GetServernameWithBrackets();
          string subject = Properties.Resources.Notification_910_Subject;
          ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, error.Code, this.MyInstallationGuid);

          this.LogError(fctName, string.Format(" Cannot load video source entity [ {0} ]: {1}", jobDescription.CameraID, error.ToString()));
          return;
        }
      }

      VideoSourceEntity videoSource = this.EntityCache.Get<VideoSourceEntity>(jobDescription.CameraID);

      // Age is measured from the media start time. Example: media that started three hours ago
      // exceeds the two-hour 911 threshold but not the four-hour 912 one, so only 911 is sent. The
      // job continues either way.
      long age = SolneDor.Base.TimeConversion.NowAsLong - jobDescription.MediaTimeStart;
      if (age > DELTA_WARNING912)
      {
        string msg = string.Format(Properties.Resources.Notification_912_Msg, file.Name, jobDescription.CameraID, videoSource.Name, alarm.ReturnValue.ID, alarm.ReturnValue.Name);
        msg = msg + " " + this.GetServernameWithBrackets();
        string subject = Properties.Resources.Notification_912_Subject;
        ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendWarning912, this.ID, Error.OK.Code, this.MyInstallationGuid);
      }
      else if (age > DELTA_WARNING911)
      {
        string msg = string.Format(Properties.Resources.Notification_911_Msg, file.Name, jobDescription.CameraID, videoSource.Name, alarm.ReturnValue.ID, alarm.ReturnValue.Name);
        msg = msg + " " + this.GetServernameWithBrackets();
        string subject = Properties.Resources.Notification_911_Subject;
        ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendWarning911, this.ID, Error.OK.Code, this.MyInstallationGuid);
      }

      if (ftpJob != null)
      {
        ftpJob.VideoSourceID = jobDescription.CameraID;
        ftpJob.MediaTimeStart = jobDescription.MediaTimeStart;
        ftpJob.MediaTimeStop = jobDescription.MediaTimeStop;
        ftpJob.VideoSourceName = videoSource.Name;
        ftpJob.ShowTextOverlay = videoSource.AlarmExportVideo.ShowTextOverlay;
        ftpJob.Width = videoSource.AlarmExportVideo.Width;
        ftpJob.Height = videoSource.AlarmExportVideo.Height;
        // The _ftp suffix keeps this directory apart from the _email one created for the same job.
        // The sanitized name combines machine, camera and the current time to the second.
        ftpJob.SubDirectory = FileUtils.SanitizePath(string.Format("{0}_{1}_{2}_ftp", Environment.MachineName, videoSource.Name, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
        ftpJob.ExportFormat = (AlarmSequenceExportFormat)alarm.ReturnValue.FtpFormat;

        if (ftpJob.ExportFormat == AlarmSequenceExportFormat.Video)
        {
          ftpJob.ReduceFramerate = videoSource.AlarmExportVideo.UseReducedFramerate;
          // Video file names carry the media start and stop times in yyyyMMdd-HHmmss form. The
          // image branch below uses only machine and camera names.
          ftpJob.FileName = string.Format("{0}_{1}_{2}_{3}", FileUtils.SanitizePath(Environment.MachineName), FileUtils.SanitizePath(videoSource.Name), TimeConversion.LongToDateTime(jobDescription.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(jobDescription.MediaTimeStop).ToString("yyyyMMdd-HHmmss"));
        }
        else
        {
          ftpJob.ReduceFramerate = videoSource.AlarmExportImageSequece.UseReducedFramerate;
          ftpJob.Framerate = videoSource.AlarmExportImageSequece.Framerate;
          ftpJob.FileName = string.Format("{0}_{1}", FileUtils.SanitizePath(Environment.MachineName), FileUtils.SanitizePath(videoSource.Name));
        }

        Log.Info(fctName, string.Format("Start enconding for ftp, camera: {0}/{1}, format: {2}, start: {3}, stop: {4}", ftpJob.VideoSourceID, videoSource.Name, ftpJob.ExportFormat, TimeConversion.LongToDateTime(ftpJob.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(ftpJob.MediaTimeStop).ToString("yyyyMMdd-HHmmss")));
        Log.Info(fctName, string.Format("Taget directory: {0}, file: {1}", FileUtils.CombinePath(Constants.VideoDirectory, ftpJob.SubDirectory), ftpJob.FileName));

        this.VideoHandler.StartJob(ftpJob, videoSource);
        // Encoding is started and then waited on synchronously, so the FTP upload only starts
        // after the files exist.
        ftpJob.BlockUntilJobIsDone();

        if (!ftpJob.JobSuccessful)
        {
          string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, videoSource.Name, jobDescription.AlarmScenarioID, alarm.ReturnValue.Name, "Enconding for ftp failed");
          msg = msg + " " + this.GetServernameWithBrackets();
          string subject = Properties.Resources.Notification_910_Subject;
          // The job's raw error value is wrapped in Error to obtain the code sent with the
          // notification.
          ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, new Error(ftpJob.Error).Code, this.MyInstallationGuid);

          this.LogError(fctName, string.Format(" Enconding for ftp failed, camera: {0}/{1}, file: {2}, result: {3}", ftpJob.VideoSourceID, videoSource.Name, file.Name, new Error(ftpJob.Error)));
        }
        else
        {
          Log.Info(fctName, string.Format(" Enconding for ftp succeeded, camera: {0}/{1}, file: {2}", ftpJob.VideoSourceID, videoSource.Name, file.Name));

          FtpJob uploadJob = new FtpJob();
          uploadJob.LocalRootDirectory = Constants.VideoDirectory;
          uploadJob.LocalSubDirectory = ftpJob.SubDirectory;
          uploadJob.VideoSourceID = jobDescription.CameraID;
          uploadJob.VideoSourceName = videoSource.Name;
          uploadJob.MediaTimeStart = jobDescription.MediaTimeStart;
          uploadJob.MediaTimeStop = jobDescription.MediaTimeStop;

          if (ftpJob.ExportFormat == AlarmSequenceExportFormat.Images && videoSource.AlarmExportImageSequece.CreateZipFile == true)
          {
            // upload the file as a single .zip file. The file name is the same like the name of the directory with .zip added at the end

            string sourceDirectory = SolneDor.Base.FileUtils.CombinePath(SolneDor.VersatileApplicationBase.Constants.VideoDirectory, ftpJob.SubDirectory);

            // The zip is built as a sibling of the source directory, named after it with .zip
            // added, so the archive is not written into the directory it is reading. It is then
            // moved inside that directory, and the upload points at that file.
            global::ICSharpCode.SharpZipLib.Zip.FastZip zip = new global::ICSharpCode.SharpZipLib.Zip.FastZip();
            zip.CreateEmptyDirectories = true;

            // Create a zip file from all media in the directory

            zip.CreateZip(sourceDirectory + ".zip", sourceDirectory, true, "");

            // Move the zip file into the export directory

            string zipDestination = SolneDor.Base.FileUtils.CombinePath(sourceDirectory, ftpJob.FileName + "." + TimeConversion.LongToDateTime(jobDescription.MediaTimeStart).ToString("yyyyMMdd-HHmmss") + ".zip");

            System.IO.File.Move(sourceDirectory + ".zip", zipDestination); 

            // Without the zip option, FullFilename stays unset and the upload job carries only the
            // local root and subdirectory.
            uploadJob.FullFilename = zipDestination;
          }
          
          Log.Info(fctName, string.Format(" Start ftp upload, camera: {0}/{1}", ftpJob.VideoSourceID, videoSource.Name));

          TimeSpan maxTime = new TimeSpan(1, 0, 0);
          // HandleFtpJob blocks this method for up to the one-hour retry span before the email
          // part can start.
          if (this.HandleFtpJob(uploadJob, ftpJob.VideoSourceID, videoSource.Name, maxTime))
          {
            lock (this.DirectoriesToDeleteLock)
            {
              // Only successfully uploaded output is queued. The timer removes the whole
              // directory, including any zip moved into it.
              this.DirectoriesToDelete.Add(SolneDor.Base.FileUtils.CombinePath(Constants.VideoDirectory, ftpJob.SubDirectory));
            }
          }
          else
          {
            string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, videoSource.Name, jobDescription.AlarmScenarioID, alarm.ReturnValue.Name, "Ftp upload failed");
            msg = msg + " " + this.GetServernameWithBrackets();
            string subject = Properties.Resources.Notification_910_Subject;
            ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, Error.Exception.Code, this.MyInstallationGuid);

            this.LogError(fctName, string.Format("Ftp upload failed, no further retries. Camera: {0}/{1}", ftpJob.VideoSourceID, videoSource.Name));
          }
        }
      }

      // The email branch mirrors the FTP one. It differs in the _email subdirectory suffix, the
      // alarm's EmailFormat and SanitizeFile for name parts, and the zip file name has no
      // timestamp.
      if (emailJob != null)
      {
        emailJob.VideoSourceID = jobDescription.CameraID;
        emailJob.MediaTimeStart = jobDescription.MediaTimeStart;
        emailJob.MediaTimeStop = jobDescription.MediaTimeStop;
        emailJob.VideoSourceName = videoSource.Name;
        emailJob.ShowTextOverlay = videoSource.AlarmExportVideo.ShowTextOverlay;
        emailJob.Width = videoSource.AlarmExportVideo.Width;
        emailJob.Height = videoSource.AlarmExportVideo.Height;
        emailJob.SubDirectory = FileUtils.SanitizePath(string.Format("{0}_{1}_{2}_email", Environment.MachineName, videoSource.Name, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
        emailJob.ExportFormat = (AlarmSequenceExportFormat)alarm.ReturnValue.EmailFormat;

        if (emailJob.ExportFormat == AlarmSequenceExportFormat.Video)
        {
          emailJob.ReduceFramerate = videoSource.AlarmExportVideo.UseReducedFramerate;
          emailJob.FileName = string.Format("{0}_{1}_{2}_{3}", FileUtils.SanitizeFile(Environment.MachineName), FileUtils.SanitizeFile(videoSource.Name), TimeConversion.LongToDateTime(jobDescription.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(jobDescription.MediaTimeStop).ToString("yyyyMMdd-HHmmss"));
        }
        else
        {
          emailJob.ReduceFramerate = videoSource.AlarmExportImageSequece.UseReducedFramerate;
          emailJob.Framerate = videoSource.AlarmExportImageSequece.Framerate;
          emailJob.FileName = string.Format("{0}_{1}", FileUtils.SanitizeFile(Environment.MachineName), FileUtils.SanitizeFile(videoSource.Name));
        }

        Log.Info(fctName, string.Format(" Start enconding for email, camera: {0}/{1}, format: {2}, start: {3}, stop: {4}", emailJob.VideoSourceID, videoSource.Name, emailJob.ExportFormat, TimeConversion.LongToDateTime(emailJob.MediaTimeStart).ToString("yyyyMMdd-HHmmss"), TimeConversion.LongToDateTime(emailJob.MediaTimeStop).ToString("yyyyMMdd-HHmmss")));
        Log.Info(fctName, string.Format(" Taget directory: {0}, file: {1}", FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory), emailJob.FileName));

        this.VideoHandler.StartJob(emailJob, videoSource);
        emailJob.BlockUntilJobIsDone();

        if (!emailJob.JobSuccessful)
        {
          string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, videoSource.Name, jobDescription.AlarmScenarioID, alarm.ReturnValue.Name, "Enconding for email failed");
          msg = msg + " " + this.GetServernameWithBrackets();
          string subject = Properties.Resources.Notification_910_Subject;
          ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, new Error(emailJob.Error).Code, this.MyInstallationGuid);

          this.LogError(fctName, string.Format(" Enconding for email failed, camera: {0}/{1}, file: {2}, result: {3}", emailJob.VideoSourceID, videoSource.Name, file.Name, new Error(emailJob.Error)));
        }
        else
        {
          Log.Info(fctName, string.Format(" Enconding for email succeeded, camera: {0}/{1}, file: {2}", emailJob.VideoSourceID, videoSource.Name, file.Name));

          EmailJob sendEmailJob = new EmailJob();
          sendEmailJob.VideoSourceID = jobDescription.CameraID;
          sendEmailJob.VideoSourceName = videoSource.Name;
          sendEmailJob.MediaTimeStart = jobDescription.MediaTimeStart;
          sendEmailJob.MediaTimeStop = jobDescription.MediaTimeStop;
          
          // Entity 1052 is read as the SMTP ServerInfo. A load failure is only written to the
          // error log, and the job goes on to read the cache anyway.
          if (!this.EntityCache.Contains(1052))
          {
            Error error = this.EntityCache.AddEntityID(1052);
            if (error != Error.OK)
            {
              this.LogError(fctName, " Cannot get SMTP server configuration");
            }
          }

          sendEmailJob.SmtpConfiguration = this.EntityCache.Get<ServerInfo>(1052);
          sendEmailJob.Subject = alarm.ReturnValue.EmailSubject;
          sendEmailJob.Body = alarm.ReturnValue.EmailBody;

          List<string> recipients = new List<string>();
          // Each receiver ID is resolved to a lightweight entity whose name is used as the
          // address. IDs with no entity are skipped.
          foreach (long recipientsID in alarm.ReturnValue.EmailReceivers)
          {
            LightweightEntity recipient = InstallationManager.GetLightweightEntity(this.MyInstallationGuid, recipientsID);
            if (recipient != null)
            {
              recipients.Add(recipient.Name);
            }
          }
          // If no receiver resolves, no email is sent and the output directory is not queued for
          // deletion.
          if (recipients.Count > 0)
          {
            sendEmailJob.Recipients = recipients;

            string directory = FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory);
            List<string> attachments = new List<string>();

            if (emailJob.ExportFormat == AlarmSequenceExportFormat.Images && videoSource.AlarmExportImageSequece.CreateZipFile == true)
            {
              // Make a zip file if the requested export format is images and the zip-option is set
              global::ICSharpCode.SharpZipLib.Zip.FastZip zip = new global::ICSharpCode.SharpZipLib.Zip.FastZip();
              zip.CreateEmptyDirectories = true;

              // Create a zip file from all media in the directory

              zip.CreateZip(directory + ".zip", directory, true, "");

              // Move the zip file into the export directory

              string zipDestination = SolneDor.Base.FileUtils.CombinePath(directory, emailJob.FileName + ".zip");

              // Moving the zip inside the directory places it among the encoded files. Only the
              // zip is attached in this branch.
              System.IO.File.Move(directory + ".zip", zipDestination);

              attachments.Add(zipDestination);
            }
            else
            { 
              // attach all media files otherwise
              foreach (FileInfo mediaFile in new DirectoryInfo(FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory)).GetFiles())
              {
                attachments.Add(mediaFile.FullName);
              }
            }

            sendEmailJob.FullFilenames = attachments;
            Log.Info(fctName, string.Format(" Start sending email, camera: {0}/{1}", emailJob.VideoSourceID, videoSource.Name));

            TimeSpan maxTime = new TimeSpan(1, 0, 0);
            // Unlike the FTP path, the wait between email retries is awaited rather than slept.
            if (await this.HandleEmailJob(sendEmailJob, emailJob.VideoSourceID, videoSource.Name, maxTime))
            {
              lock (this.DirectoriesToDeleteLock)
              {
                this.DirectoriesToDelete.Add(FileUtils.CombinePath(Constants.VideoDirectory, emailJob.SubDirectory));
              }
            }
            else
            {
              string msg = string.Format(Properties.Resources.Notification_910_Msg, file.Name, jobDescription.CameraID, videoSource.Name, jobDescription.AlarmScenarioID, alarm.ReturnValue.Name, "Sending email failed");
              msg = msg + " " + this.GetServernameWithBrackets();
              string subject = Properties.Resources.Notification_910_Subject;
              ErrorHelper.SendErrorMessage(this.ID, msg, subject, EventType.AVExport_SendGeneralError, this.ID, Error.Exception.Code, this.MyInstallationGuid);

              this.LogError(fctName, string.Format(" Sending email failed, no further retries. Camera: {0}/{1}", emailJob.VideoSourceID, videoSource.Name));
            }
          }
          else
          {
            Log.Info(fctName, string.Format("{0} No valid email recipients in alarm, camera: {1}/{2}", fctName, emailJob.VideoSourceID, videoSource.Name));
          }
        }
      }

      Log.Info(fctName, string.Format(" job completed, file: {0}", file.Name));
    }

    /// <summary>
    /// Runs the upload repeatedly, blocking on each attempt and sleeping 60 seconds after a
    /// failure, until it succeeds or more than maxRetrySpan has passed since the first attempt.
    /// With instant failures and one hour, attempts run at about minutes 0 through 60, so about 61.
    /// The sleep also follows the last failure before returning false.
    /// </summary>
    private bool HandleFtpJob(FtpJob ftpJob, long cameraID, string cameraName, TimeSpan maxRetrySpan)
    {
      const string fctName = "[Worker.handleFtpJob]";

      DateTime startTime = DateTime.Now;
      bool success = false;
      do
      {
        this.FtpHandler.StartJob(ftpJob);
        ftpJob.BlockUntilJobIsDone();
        success = ftpJob.JobSuccessful;

        if (success)
        {
          Log.Info(fctName, string.Format(" Ftp upload succeeded. Camera: {0}/{1}", cameraID, cameraName));
        }
        else
        {
          Log.Info(fctName, string.Format(" Ftp upload failed, retry in one minute. Camera: {0}/{1}", cameraID, cameraName));
          Thread.Sleep(60000);
        }
      }
      while (!success && (DateTime.Now - startTime) <= maxRetrySpan);

      return success;
    }

    /// <summary>
    /// Same retry pattern as HandleFtpJob, with a five-minute awaited delay. With instant failures
    /// and one hour, attempts run at minutes 0, 5, ... 60, which is 13 in all. Each attempt still
    /// blocks on BlockUntilJobIsDone.
    /// </summary>
    private async Task<bool> HandleEmailJob(EmailJob emailJob, long cameraID, string cameraName, TimeSpan maxRetrySpan)
    {
      const string fctName = "[Worker.handleEmailJob]";

      DateTime startTime = DateTime.Now;
      bool success = false;
      do
      {
        this.EmailHandler.StartJob(emailJob);
        emailJob.BlockUntilJobIsDone();
        success = emailJob.JobSuccessful;

        if (success)
        {
          Log.Info(fctName, string.Format(" Sending email succeeded. Camera: {0}/{1}", cameraID, cameraName));
        }
        else
        {
          Log.Info(fctName, string.Format(" Sending email failed, retry in 5 minutes. Camera: {0}/{1}", cameraID, cameraName));
          await Task.Delay(5 * 60 * 1000);
        }
      }
      while (!success && (DateTime.Now - startTime) <= maxRetrySpan);

      return success;
    }

    /// <summary>
    /// Timer callback. Under the lock, it deletes each queued directory recursively and ignores any
    /// exception, then drops only the entries that no longer exist. A directory that could not be
    /// deleted is retried a minute later.
    /// </summary>
    private void DeleteDirectories(object obj)
    {
      lock (this.DirectoriesToDeleteLock)
      {        
        foreach (string directory in this.DirectoriesToDelete)
        {
          try
          {
            Directory.Delete(directory, true);
          }
          catch (Exception)
          {
            // Maybe other thread has deleted it, so exceptions can occure
          }
        }

        this.DirectoriesToDelete.RemoveAll(delegate(string dir) { return !Directory.Exists(dir); });
      }
    }

    /// <summary>
    /// On disconnect, the watcher is paused and disposed so no new jobs start. On reconnect, a new
    /// cache and watcher are built as in Start; jobs already running keep going.
    /// </summary>
    protected override void ConnectionStateChanged(bool wasDisconnected)
    {
      if (wasDisconnected)
      {
        if (this.Watcher != null)
        {
          this.Watcher.Pause();
          this.Watcher.Dispose();
        }                
      }
      else
      {
        this.EntityCache = new EntityCacheForIDs(InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent);
        InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).HeavyweightEventReceived += this.EntityCache.OnHeavyweightEvent;

        this.Watcher = new DirectoryWatcher(Constants.JobsDirectory);
        this.Watcher.HandleNewFile = this.HandleNewFileWithTryCatch;
        this.Watcher.Start();
      }
    }

    private string GetServernameWithBrackets()
    {
      // For example, a machine named SRV1 gives "(SRV1)", which is appended to notification
      // messages.
      return "(" + Environment.MachineName + ")";
    }

    private bool IsValidExternalAddress(string address)
    {
      if (string.Equals("127.0.0.1", address))
      {
        return false;
      }

      if (string.Equals("0.0.0.0", address))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Left empty, so such requests cause no action in this worker.
    /// </summary>
    protected override void AddSpecificDevice(SrpcRequestObject req)
    {
    }
  }
}
