/*
 * Wraps a video-analytics engine (_myOV) as an extension device. The device configures the engine
 * from its device config in Init, AddDeviceLists and EntityChanged. It turns the engine's
 * rule-break, licence, bad-signal, unknown-view and view-restored events into announced client
 * triggers, error messages or counting-cache writes. Frames enter a small bounded list in
 * OnRequestedImageSingleFrames, and one worker thread drains that list into WorkWithImage.
 * WorkWithImage initialises the engine on the first frame and passes later frames to ProcessFrame.
 * _frameProcessingLock keeps frame work and InternalRestart apart, and the RestartInProgress and
 * EntityChangeInProgress flags make WorkWithImage return false during reconfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using GarneRia;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{
  public class ExtensionDeviceOV : ExtensionDevice
  {
    public DateTime FrameTick;
    private System.Timers.Timer _readOVReadyRulesTimer;
    /// <summary>
    /// Set in Init for the GenericOutputExtension and GenericOutputWatchdog device types. It
    /// selects the counting licence key, and it routes rule hits to the counting cache instead of
    /// to client triggers.
    /// </summary>
    public bool IsCounting;
    /// <summary>
    /// Set to true by LicenseBreaker and never reset in this class.
    /// </summary>
    public bool LicenseFail;

    /// <summary>
    /// One engine instance per device. InternalRestart disposes it and then keeps using the same
    /// instance, with FirstFrameEver reset so that the next frame initialises it again.
    /// </summary>
    private SolneDorGarneRia _myOV = new SolneDorGarneRia();
    private RecognitionAgent _recAgent = null;
    /// <summary>
    /// Held by the worker for each frame and by InternalRestart, so a restart waits until the frame
    /// being processed is finished.
    /// </summary>
    private readonly object _frameProcessingLock = new object();
    /// <summary>
    /// Cached child-entity IDs for the four view-problem triggers. The value -1 means the ID has
    /// not been found yet, so the lookup runs again on every event until a matching child exists.
    /// </summary>
    private long _triggerIdBadSignal = -1;
    private long _triggerIdUnknownView = -1;
    private long _triggerIdBadSignalCalibration = -1;
    private long _triggerIdUnknownViewCalibration = -1;

    protected CountingEventWriteCache MyCountingCache = new CountingEventWriteCache();

    /// <summary>
    /// Together with _countCheckPeriod, this limits CheckRuleCountsReset to at most one run every
    /// 10 minutes. The MinValue start makes the first successful frame run it at once.
    /// </summary>
    private DateTime _lastCountResetCheck = DateTime.MinValue;
    private TimeSpan _countCheckPeriod = new TimeSpan(0, 10, 0);
    /// <summary>
    /// Static, so the resolution error in ImageWorkingLoop is logged at most once per 10 minutes
    /// across all instances of this class, not once per device.
    /// </summary>
    private static DateTime LastErrorTime = DateTime.MinValue;
    private TimeSpan _errorCheckPeriod = new TimeSpan(0, 10, 0);

    /// <summary>
    /// Hands the device log and ID to the engine before any configuration happens.
    /// </summary>
    public ExtensionDeviceOV(Guid installationID, long id)
      : base(installationID, id, true)
    {
      _myOV.SetLogger(DeviceLog);
      _myOV.MyDevicesID = id;
    }

    /// <summary>
    /// Wires the engine events and copies the analysis parameters only when base initialisation
    /// returned OK. A config that is not VideoAnalysis still gets the events wired, but no
    /// parameters are set.
    /// </summary>
    public override Error Init()
    {
      Error init = base.Init();
      if (init == Error.OK)
      {
        var ovInput = DeviceConfig as VideoAnalysis;
        _myOV.MyDevicesName = DeviceConfig.Name;

        _myOV.Rulebreak += RuleBreaker;
        _myOV.Licensebreak += LicenseBreaker;
        _myOV.UnknownView += UnknownViewEventMethod;
        _myOV.BadSignal += BadSignalEventMethod;
        _myOV.ViewRestored += GoodViewRestored;

        if (DeviceConfig.Type == (long)DeviceTypes.GenericOutputExtension ||
            DeviceConfig.Type == (long)DeviceTypes.GenericOutputWatchdog)
        {
          IsCounting = true;
        }

        if (ovInput != null)
        {
          _myOV.SetComplexParamters(ovInput.AutoAcquire, ovInput.ForceView, ovInput.AdditionalParamterString);

          _myOV.SetCalibrationLoop(DeviceConfig.LoopCalibration.Enabled, DeviceConfig.LoopCalibration.VideoSessionID, DeviceConfig.LoopCalibration.ClientID);

          _myOV.PersonCalibrationDataConfigured = ovInput.PeopleOnlyTrackerData;
          _myOV.VehicleCalibrationData = ovInput.VehicleTrackerData;
          _myOV.CameraViewType = ovInput.CameraViewType;
          _myOV.UseCameraPhysics = ovInput.UseCameraPhysics;
        }
      }

      return init;
    }

    /// <summary>
    /// The frame-count array is read as [0] processed, [1] crashed, [2] skipped, matching the
    /// format string. Rate is processed/(processed+skipped) and Fail is
    /// crashed/(processed+crashed), both as percentages. Example: 900 processed, 100 skipped and 0
    /// crashed give Rate 90.00% and Fail 0.00%. Both values stay 0 while no frame has been
    /// processed.
    /// </summary>
    public override string GetCountData()
    {
      var framecount = _myOV.GetFrameCount();

      var fail = 0.0;
      if (framecount[0] > 0)
      {
        fail = (double)(framecount[1] * 100) /(framecount[0] + framecount[1]);
      }

      var success = 0.0;
      if (framecount[0] > 0)
      {
        success = (double)(framecount[0] * 100) /(framecount[0] + framecount[2]);
      }

      return string.Format("{0} frames processed; {1} frames skipped; {2} frames crashed; \nRate: {3:0.00}%; Fail: {4:0.00}%", framecount[0], framecount[2], framecount[1], success, fail);
    }

    /// <summary>
    /// Returns an empty string when there is no engine instance.
    /// </summary>
    public override string GetViewState()
    {
      var state = string.Empty;
      if (_myOV != null)
      {
        state = _myOV.TheOvViewState;
      }

      return state;
    }

    /// <summary>
    /// Inside a calibration loop, this announces the ViewOutOfCalibration child trigger without
    /// sending an error message. Otherwise it sends a bad-signal error message and announces the
    /// ViewOutOfOrder child trigger. If several children match, the last one wins. If none matches,
    /// the cached ID stays -1 and the trigger is announced with -1.
    /// </summary>
    public void BadSignalEventMethod(object sender, EventArgs e)
    {
      if (DeviceConfig.LoopCalibration.Enabled)
      {
        if (_triggerIdBadSignalCalibration == -1)
        {
          var readRes = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(DeviceConfig.ID);
          var childSearch = readRes.ReturnValue;
          if (readRes.Result != Error.OK)
          {
            DeviceLog.Warn("Problem getting device config by id.");
            return;
          }

          foreach (var childrenOfMain in childSearch.Children)
          {
            var entity = (HeavyweightEntity)childrenOfMain;
            if (entity.Type == (long)DeviceTypes.GenericOutputViewOutOfCalibration)
            {
              _triggerIdBadSignalCalibration = entity.ID;
            }
          }
        }

        var badSig = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdBadSignalCalibration, -1, DateTime.Now);
        InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(badSig);

        return;
      }

      ErrorHelper.SendErrorMessage(Id,
        string.Format("[{0}] {1}", Id, string.Format(Resource1.VcaBadSignalMessageBody, DeviceConfig.Name)),
        Resource1.VcaBadSignalMessageSubject, EventType.ObjectVideoPluginViewError, Id,
        ErrorCode.VideoContentAnalysisBadSignal, MyInstallationGuid);

      if (_triggerIdBadSignal == -1)
      {
        var readRes = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(DeviceConfig.ID);
        if (readRes.Result != Error.OK)
        {
          DeviceLog.Warn("Problem getting device config by id.");
          return;
        }

        var childSearch = readRes.ReturnValue;
        foreach (var childrenOfMain in childSearch.Children)
        {
          var entity = (HeavyweightEntity)childrenOfMain;
          if (entity.Type == (long)DeviceTypes.GenericOutputViewOutOfOrder)
          {
            _triggerIdBadSignal = entity.ID;
          }
        }
      }
      var badSig2 = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdBadSignal, -1, DateTime.Now);
      InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(badSig2);
    }

    /// <summary>
    /// Follows the same pattern as BadSignalEventMethod, but finds children through the lightweight
    /// entity's physical children. It sends no error message in either branch, and it picks
    /// ViewLostCalibration or ViewLost depending on the calibration loop.
    /// </summary>
    public void UnknownViewEventMethod(object sender, EventArgs e)
    {
      if (DeviceConfig.LoopCalibration.Enabled)
      {
        var lwEntConf = InstallationManager.GetLightweightEntity(MyInstallationGuid, DeviceConfig.ID);

        if (_triggerIdUnknownViewCalibration == -1)
        {
          var physicalChildren = lwEntConf.GetPhysicalChildren();

          foreach (var entity in physicalChildren)
          {
            if (entity.Type == (long)DeviceTypes.GenericOutputViewLostCalibration)
            {
              _triggerIdUnknownViewCalibration = entity.ID;
            }
          }
        }

        var viewLost = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdUnknownViewCalibration, -1, DateTime.Now);
        InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(viewLost);

        return;
      }

      if (_triggerIdUnknownView == -1)
      {
        var lwEntConf = InstallationManager.GetLightweightEntity(MyInstallationGuid, DeviceConfig.ID);
        var physicalChildren = lwEntConf.GetPhysicalChildren();

        foreach (var entity in physicalChildren)
        {
          if (entity.Type == (long)DeviceTypes.GenericOutputViewLost)
          {
            _triggerIdUnknownView = entity.ID;
          }
        }
      }
      var viewLost2 = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdUnknownView, -1, DateTime.Now);
      InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(viewLost2);

    }

    /// <summary>
    /// Sends the restored message only outside a calibration loop. It uses the same ErrorCode as
    /// the bad-signal message, with the ViewNormal event type.
    /// </summary>
    public void GoodViewRestored(object sender, EventArgs e)
    {
      if (!DeviceConfig.LoopCalibration.Enabled)
      {

        ErrorHelper.SendErrorMessage(Id,
          string.Format("[{0}] {1}", Id, string.Format(Resource1.VcaViewRestoredMessageBody, DeviceConfig.Name)),
          Resource1.VcaViewRestoredMessageSubject, EventType.ObjectVideoPluginViewNormal, Id,
          ErrorCode.VideoContentAnalysisBadSignal, MyInstallationGuid);
      }
    }

    /// <summary>
    /// Stores an alert image only when the config is VideoAnalysis with ExportAlertImages set and
    /// the event carries a frame. The trigger is announced in every case.
    /// </summary>
    public void RuleBreaker(object sender, VaEventArgs e)
    {
      var ovInput = DeviceConfig as VideoAnalysis;
      if (ovInput != null && ovInput.ExportAlertImages)
      {
        if (e.RuleBreakFrame != null)
        {


          try
          {
            var container = new TrackingDataContainer(e.TimeStamp);

            if (e.Targets != null)
            {
              container.Targets.AddRange(e.Targets);
            }

            if (e.AlertTargets != null)
            {
              container.AlertTargets.AddRange(e.AlertTargets);
            }

            var metadata = TrackingData.CreateTFrame(container, e.TimeStamp);
            var flags = (ImageEffectsFlags.DrawRecognitionElements | ImageEffectsFlags.DrawIdLabel | ImageEffectsFlags.DrawAlert);

            // Replaces the raw BGR frame with a copy that has the targets, ID labels and alert
            // drawn on it.
            e.RuleBreakFrame = ImageProcessing.AddMetaData(e.RuleBreakFrame, e.Width, e.Height, metadata, flags, false);
          }
          catch (Exception ex)
          {
            DeviceLog.Error("RuleBreaker", "Add metadata to local stored images failed. " + ex.Message);
          }

          // Runs even when drawing failed, in which case the unannotated frame is written under
          // the rule name.
          TheFileWriter.Write(e.RuleName, ImageProcessing.ConvertBgrbyteArrayToImage(e.RuleBreakFrame, false, e.Width, e.Height));
        }
      }

      AnnounceTrigger(e.RuleName, e.TimeStamp);
    }

    public void LicenseBreaker(object sender, EventArgs e)
    {
      LicenseFail = true;
    }

    /// <summary>
    /// Compares the rule name against the configured rules without regard to case, and acts on the
    /// first match only. An unknown name, or a config that is not VideoAnalysis, does nothing.
    /// </summary>
    public override void AnnounceTrigger(string RuleName, long timestamp)
    {
      var entConfig = DeviceConfig as VideoAnalysis;
      if (entConfig == null)
      {
        return;
      }

      for (var i = 0; i < entConfig.Rules.Count; i++)
      {
        var vAnalysis = (VideoAnalysisRule)entConfig.Rules[i];

        if (RuleName.ToLower().Equals(vAnalysis.RuleName.ToLower()))
        {
          if (IsCounting)
          {
            // In counting mode a hit is one count: it is written to the cache and added to the
            // engine's transfer count, and no trigger is announced.
            MyCountingCache.Write(timestamp, 1, vAnalysis.UniqueID, Id, MyInstallationGuid);
            _myOV.AddCountForTransfer(vAnalysis.UniqueID, RuleName, 1);
            return;
          }
          // Inside a calibration loop the rule's calibration trigger ID is used in place of its
          // normal trigger ID.
          var triggerID = DeviceConfig.LoopCalibration.Enabled ? vAnalysis.TriggerIDCalibration : vAnalysis.TriggerID;
          var trig = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), triggerID, -1, DateTime.Now);
          InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(trig);

          return;
        }
      }
    }

    /// <summary>
    /// Sets up the cleanup of exported alert images once, guarded by DeletionInitialized. It passes
    /// the retention days and the rule names of a VideoAnalysis_OV_Channel config. A failure is
    /// only logged, and the base result is returned either way.
    /// </summary>
    protected override Error LoadEntity()
    {
      var err = base.LoadEntity();
      if (TheFileWriter != null && !TheFileWriter.DeletionInitialized)
      {
        try
        {
          List<string> ruleNames = new List<string>();
          VideoAnalysis_OV_Channel ovInput = null;
          ovInput = DeviceConfig as VideoAnalysis_OV_Channel;
          if (ovInput != null)
          {
            foreach (VideoAnalysisRuleOV6 rule in ovInput.Rules)
            {
              ruleNames.Add(rule.RuleName);
            }
          }
          TheFileWriter.InitCleanDir(DeviceConfig.DeleteExportedAlertImagesAfterDays, ruleNames);
        }
        catch (Exception ex)
        {
          DeviceLog.Error("Init Cleaning Images failed: " + ex.Message);
        }
      }
      return err;
    }

    /// <summary>
    /// Counting mode is set on the engine by device type even when the config is not VideoAnalysis.
    /// Each enabled rule is then added to the engine and seeded with its start count from the
    /// recognition agent. A failure for one rule is logged and the loop moves on to the next rule.
    /// </summary>
    protected override void AddDeviceLists()
    {
      var ovInput = DeviceConfig as VideoAnalysis;
      if (DeviceConfig.Type == (long)DeviceTypes.GenericOutputExtension || DeviceConfig.Type == (long)DeviceTypes.GenericOutputWatchdog)
      {
        _myOV.SetCounting(true);
      }

      if (ovInput == null)
      {
        return;
      }

      _myOV.SetComplexParamters(ovInput.AutoAcquire, ovInput.ForceView, ovInput.AdditionalParamterString);

      foreach (VideoAnalysisRuleOV6 rule in ovInput.Rules)
      {
        if (rule == null || rule.Enabled == false)
        {
          continue;
        }

        _myOV.AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(rule);
        try
        {
          var installation = InstallationManager.GetInstance().GetInstallation(DeviceConfig.InstallationID);
          if (installation != null)
          {
            RecognitionAgent recAgent = installation.RecognitionAgent;
            _myOV.AddCountForTransfer(rule.UniqueID, rule.RuleName, recAgent.GetRuleStartCount(DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode));
          }
        }
        catch (Exception ex)
        {
          DeviceLog.Error("AddDeviceLists", ex.Message);
        }
      }
    }

    /// <summary>
    /// Two polygons are equal when they have the same point count and every byte of their raw forms
    /// matches.
    /// </summary>
    [Obsolete]
    private bool CheckOVPolygonsForEquality(OV_PolygonF_Class polyOne, OV_PolygonF_Class polyTwo)
    {
      if (polyOne.numPoints != polyTwo.numPoints)
      {
        return false;
      }

      var polyOnebytes = polyOne.toRawByte();
      var polyTwobytes = polyTwo.toRawByte();

      var wrongPoints = polyOnebytes.Where((t, i) => t != polyTwobytes[i]);
      return !wrongPoints.Any();
    }

    /// <summary>
    /// Keeps at most 5 pending frames. Example: when frames 1 to 6 arrive without being consumed,
    /// frame 1 is dropped and the list holds 2 to 6. In that case the caller also sleeps 50 ms
    /// while holding the list lock. The worker thread is started the first time a frame arrives
    /// while WorkingWithImages is true.
    /// </summary>
    protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
    {
      base.OnRequestedImageSingleFrames(mediaFrame);

      lock (ImageWorkerListLock)
      {
        ImageWorkerList.Add(mediaFrame);

        if (ImageWorkerList.Count > 5)
        {
          ImageWorkerList.RemoveAt(0);
          Thread.Sleep(50);
        }
      }

      if (ImageWorker == null && WorkingWithImages)
      {
        ImageWorker = new Thread(ImageWorkingLoop);
        ImageWorker.Start();

        DeviceLog.Info("Image worker started");
      }
    }

    /// <summary>
    /// The single consumer of ImageWorkerList. Count is read outside the lock, but the frame is
    /// taken under the lock. The loop polls every 10 ms while the list is empty and ends once
    /// Dispose clears WorkingWithImages.
    /// </summary>
    protected void ImageWorkingLoop()
    {
      while (WorkingWithImages)
      {
        if (ImageWorkerList.Count > 0)
        {
          MediaFrame mediaFrame;
          lock (ImageWorkerListLock)
          {
            mediaFrame = ImageWorkerList[0];
            ImageWorkerList.RemoveAt(0);
          }

          lock (_frameProcessingLock)
          {
            if (DeviceConfig.Enabled)
            {
              // A false result outside a restart or an entity change, once the engine reports
              // itself initialised, is treated as a frame-size failure. It disables the device
              // until a later entity change, and nothing below runs again for it.
              if (WorkWithImage(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, mediaFrame.TimeStamp, false, mediaFrame.PrivacyMask.StaticAreas))
              {
                if (_myOV != null && _myOV.IsCounting)
                {
                  // Refreshes the rule counts only in counting mode, and only after a frame was
                  // handled successfully.
                  if (_lastCountResetCheck < DateTime.Now - _countCheckPeriod)
                  {
                    _lastCountResetCheck = DateTime.Now;

                    CheckRuleCountsReset();
                  }
                }
              }
              else if (!RestartInProgress && !EntityChangeInProgress && (_myOV.OV == null || _myOV.OV.isInitialized()))
              {
                if (LastErrorTime < (DateTime.Now - _errorCheckPeriod))
                {
                  DeviceLog.Error("ImageWorkingLoop", "Camera resolution is too heigh for frame analysis. Please reduce the resolution of camera stream using for analytics");
                  LastErrorTime = DateTime.Now;
                }

                DeviceConfig.Enabled = false;
              }
            }
          }
        }
        else
        {
          Thread.Sleep(10);
        }
      }

      DeviceLog.Info("Image Worker stopped...");
    }

    /// <summary>
    /// Arrays are equal when they have the same length and every byte matches, so two empty arrays
    /// compare equal.
    /// </summary>
    static protected bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
      if (a1.Length != a2.Length)
        return false;

      for (int i = 0; i < a1.Length; i++)
        if (a1[i] != a2[i])
          return false;

      return true;
    }

    /// <summary>
    /// Returns false during a restart or an entity change, and ImageWorkingLoop does not count that
    /// as a failure. On the first frame it only initialises the engine with this frame's width and
    /// height; that frame is not processed. After that, frames go to ProcessFrame once the engine
    /// reports itself initialised.
    /// </summary>
    protected bool WorkWithImage(byte[] image, int videowidth, int videoheight, long timestamp, bool flip, UniversalShapeCollection StaticAreas)
    {
      var lic = true;

      if (RestartInProgress)
      {
        return false;
      }

      if (EntityChangeInProgress)
      {
        return false;
      }

      if (Oldsize != image.Length)
      {
        Oldsize = image.Length;
      }

      if (FirstFrameEver)
      {
        // Cleared before the initialisation attempt, so a failed or skipped initialisation is not
        // tried again on the next frame. If the camera entity cannot be read, lic stays true and
        // the engine is not initialised here.
        FirstFrameEver = false;
        if (IsCounting)
        {
          _myOV.LicKey = LicKeyCounting;
        }
        else
        {
          _myOV.LicKey = LicKeyAnalytics;
        }

        _myOV.UnlockKey = LicKeyUnlock;
        MethodResult<VideoSourceEntity> resultGetVideoSorEnti = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(CameraID);
        if (resultGetVideoSorEnti.Result == Error.OK)
        {
          CameraManagementEndpoint = LocateService(CameraID);
          lic = _myOV.InitMe(videowidth, videoheight, resultGetVideoSorEnti.ReturnValue, Id, CameraManagementEndpoint, DeviceConfig as VideoAnalysis);

          // A failed initialisation disposes the whole device, which also stops the image worker.
          if (!lic)
          {
            DeviceLog.Fatal("Init OV Channel failed for : " + DeviceConfig.Name);
            Dispose();
            return lic;
          }
        }
      }
      else if (_myOV.OV != null)
      {
        // Frames are only passed to the engine once it reports itself initialised. Until then the
        // frame is skipped.
        lic = _myOV.OV.isInitialized();
        if (!lic)
        {
          return lic;
        }

        _myOV.ProcessFrame(image, videowidth, videoheight, timestamp);
      }

      return lic;
    }

    /// <summary>
    /// The flag is set before taking the lock, so a frame already in WorkWithImage finishes first.
    /// Frames arriving during the restart are ignored and are not treated as failures. Resetting
    /// FirstFrameEver inside the lock makes the next frame run InitMe again.
    /// </summary>
    public override void InternalRestart()
    {
      RestartInProgress = true;
      DeviceLog.Warn("Internal system need to be restarted. Please ignore shutting down messages until it return.");
      lock (_frameProcessingLock)
      {
        _myOV.DeInit();
        _myOV.Dispose();
        FirstFrameEver = true;
        RestartInProgress = false;
      }
      DeviceLog.Info("Should be restarting now.");
    }

    /// <summary>
    /// Sets EntityChangeInProgress and waits 500 ms before reloading, and WorkWithImage returns
    /// false during that time. No frame lock is taken here. An enabled device gets its engine
    /// rebuilt from the new config, with FirstFrameEver reset so that the next frame initialises it
    /// again. A disabled device is disposed. The flag is cleared at the end of either branch.
    /// </summary>
    internal override void EntityChanged()
    {
      EntityChangeInProgress = true;
      Thread.Sleep(500);
      base.EntityChanged();
      var ovAnalyticsProps = DeviceConfig as VideoAnalysis;

      if (DeviceConfig.Enabled)
      {
        ReInitCam();

        _myOV.ReInit();
        FirstFrameEver = true;
        if (DeviceConfig.Type == (long)DeviceTypes.GenericOutputExtension ||
            DeviceConfig.Type == (long)DeviceTypes.GenericOutputWatchdog)
        {
          _myOV.SetCounting(true);
        }

        if (ovAnalyticsProps != null)
        {
          var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(ovAnalyticsProps.CameraID);
          if (result.Result == Error.OK)
          {
            // Camera physics is updated only when the camera entity is read successfully;
            // otherwise the previous value stays.
            _myOV.CameraPhysics = result.ReturnValue.CameraPhysics;
          }
          _myOV.DeleteAllRules();
          _myOV.SetComplexParamters(ovAnalyticsProps.AutoAcquire, ovAnalyticsProps.ForceView, ovAnalyticsProps.AdditionalParamterString);
          _myOV.PersonCalibrationDataConfigured = ovAnalyticsProps.PeopleOnlyTrackerData;
          _myOV.VehicleCalibrationData = ovAnalyticsProps.VehicleTrackerData;
          _myOV.CameraViewType = ovAnalyticsProps.CameraViewType;
          _myOV.UseCameraPhysics = ovAnalyticsProps.UseCameraPhysics;
          // Counts are cleared before reseeding, so rules that have been removed or disabled do
          // not keep transfer counts.
          _myOV.RuleCountsForTrackigData.Clear();
          foreach (VideoAnalysisRuleOV6 rule in ovAnalyticsProps.Rules)
          {
            if (rule == null)
            {
              continue;
            }

            if (rule.Enabled)
            {
              _myOV.AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(rule);
              try
              {
                var installation = InstallationManager.GetInstance().GetInstallation(DeviceConfig.InstallationID);
                if (installation != null)
                {
                  var recAgent = installation.RecognitionAgent;
                  _myOV.AddCountForTransfer(rule.UniqueID, rule.RuleName, recAgent.GetRuleStartCount(DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode));
                }
              }
              catch (Exception ex)
              {
                DeviceLog.Error("AddDeviceLists", ex.Message);
              }
            }
            // Every rule name, disabled ones included, is registered for deletion of its exported
            // images.
            if (TheFileWriter != null)
            {
              TheFileWriter.AddRulenameForDeletion(rule.RuleName);
            }
          }
        }

        _myOV.ReactivateRules();

        _myOV.SetCalibrationLoop(DeviceConfig.LoopCalibration.Enabled, DeviceConfig.LoopCalibration.VideoSessionID, DeviceConfig.LoopCalibration.ClientID);

      }
      else
      {
        Dispose();
      }
      EntityChangeInProgress = false;
    }

    /// <summary>
    /// For each enabled rule, sets (does not add) the engine's transfer count to the agent's start
    /// count plus the cached delta not yet stored. Example: a start count of 40 and a cached delta
    /// of 3 give 43. The agent reference is kept in _recAgent and is cleared after any exception,
    /// so the next run reads it from the installation again.
    /// </summary>
    private void CheckRuleCountsReset()
    {
      var ovAnalyticsProps = DeviceConfig as VideoAnalysis;
      if (ovAnalyticsProps == null)
      {
        return;
      }

      foreach (VideoAnalysisRuleOV6 rule in ovAnalyticsProps.Rules)
      {
        if (rule == null)
        {
          continue;
        }

        if (rule.Enabled)
        {
          try
          {
            var installation = InstallationManager.GetInstance().GetInstallation(DeviceConfig.InstallationID);
            if (_recAgent == null)
            {
              if (installation != null)
              {
                _recAgent = installation.RecognitionAgent;
              }
            }

            var recAgent = _recAgent;
            if (recAgent != null)
            {
              long count = recAgent.GetRuleStartCount(DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode);

              if (MyCountingCache != null)
              {
                count += MyCountingCache.GetCachedDeltaForID(rule.UniqueID);
              }
              _myOV.SetCountForTransfer(rule.UniqueID, rule.RuleName, count);
            }
            else
            {
              DeviceLog.Warn("CheckRuleCountsReset", "RecognitionAgent was null");
            }   
          }
          catch (Exception ex)
          {
            _recAgent = null;
            DeviceLog.Error("CheckRuleCountsReset", ex.Message);
          }
        }
      }
    }

    /// <summary>
    /// Clearing WorkingWithImages ends the worker loop after its current iteration. The timer, the
    /// engine and the counting cache are then released before the base cleanup.
    /// </summary>
    public override void Dispose()
    {
      WorkingWithImages = false;
      if (_readOVReadyRulesTimer != null)
      {
        _readOVReadyRulesTimer.Stop();
      }
      if (_myOV != null)
      {
        _myOV.Dispose();
      }
      MyCountingCache?.Dispose();
      base.Dispose();
    }
  }
}
