/*
 * Connects a GarneRia video analytics engine to one analytics device: camera frames are queued,
 * processed on a worker thread and turned into triggers, error messages, counts and exported alert
 * images. Frames enter through OnRequestedImageSingleFrames, which fills a queue of at most five
 * frames; ImageWorkingLoop drains it under FrameProcessingLock and passes each frame to
 * WorkWithImage. The first frame initialises the engine and later frames are processed. The engine
 * raises events back into RuleBreaker, BadSignalEventMethod, UnknownViewEventMethod,
 * GoodViewRestored and LicenseBreaker. InternalRestart and EntityChanged rebuild the engine, using
 * RestartInProgress, EntityChangeInProgress and FirstFrameEver to make frame processing skip or
 * re-initialise in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Timers;
using GarneRia;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.TextResources;
using Error = SolneDor.Base.Error;

namespace SolneDor.VersatileApplicationBase
{
    public class ExtensionDeviceOV : ExtensionDevice
    {
        /// <summary>
        /// returns if  byte array equals another one
        /// </summary>
        /// <param name="a1">1st byte array</param>
        /// <param name="a2">2nd byte array </param>
        /// <returns>
        /// TRUE if equals, otherwise FALSE
        /// </returns>
        protected static bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            // Arrays of different length are unequal at once; two empty arrays compare equal
            // because the loop never runs. A null argument throws NullReferenceException on its
            // Length.
            if (a1.Length != a2.Length)
            {
                return false;
            }
            for (int i = 0; i < a1.Length; i++)
            {
                // Stops at the first differing byte, so the cost depends on where the arrays
                // diverge.
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Holds the last processed frame. GetAge() will give the age about this timestamp in timeticks (see abstract vca parent).
        /// </summary>
        public DateTime FrameTick;

        /// <summary>
        /// Timer for background ov rule list reader.
        /// </summary>
        private System.Timers.Timer ReadOVReadyRulesTimer;

        /// <summary>
        /// Set in the constructor for the people and vehicle counter types. It decides whether
        /// AnnounceTrigger writes counts or announces triggers, and which licence key WorkWithImage
        /// gives the engine.
        /// </summary>
        public bool IsCounting;

        /// <summary>
        /// Recognition Agent
        /// </summary>
        private RecognitionAgent recAgent;
        /// <summary>
        /// Held by ImageWorkingLoop while a frame is processed and by InternalRestart while the
        /// engine is torn down, so the engine is not disposed during ProcessFrame.
        /// </summary>
        private readonly object FrameProcessingLock = new object();

        #region Variables

        /// <summary>
        /// Myov.
        /// </summary>
        private SolneDorGarneRia MyOV = new SolneDorGarneRia();

        /// <summary>
        /// the id for the bad signal trigger
        /// </summary>
        private long TriggerIdBadSignal = -1;

        /// <summary>
        /// the id for the unknown view trigger
        /// </summary>
        private long TriggerIdUnknownView = -1;

        /// <summary>
        /// the id for the badsignalcalibration trigger
        /// </summary>
        private long TriggerIdBadSignalCalibration = -1;

        /// <summary>
        /// the id for the unknownviewcalibration trigger
        /// </summary>
        private long TriggerIdUnknownViewCalibration = -1;

        /// <summary>
        /// spam protecktion for displaying last error...
        /// </summary>
        private static DateTime LastErrorTime = DateTime.MinValue;

        /// <summary>
        /// stores countings for rule transfers
        /// </summary>
        protected CountingEventWriteCache MyCountingCache = new CountingEventWriteCache();

        /// <summary>
        ///  last check for count reset in rules
        /// </summary>
        private DateTime LastCountResetCheck = DateTime.MinValue;

        /// <summary>
        /// check every x minutes
        /// </summary>
        private TimeSpan CountCheckPeriod = new TimeSpan(0, 10, 0);

        /// <summary>
        /// If error -> show in videoanalytics overlay for x minutes
        /// </summary>
        private TimeSpan ErrorCheckPeriod = new TimeSpan(0, 10, 0);

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ExtensionDeviceOV class.
        /// </summary>
        /// <param name="ID">device uuid.</param>
        public ExtensionDeviceOV(
            long ID) : base(ID, true)
        {
            // Every engine event is wired to a handler here, so later engine activity arrives as
            // the calls to the handler methods below.
            this.MyOV.SetLogger(this.DeviceLog);
            VideoAnalysis vd = DeviceConfig as VideoAnalysis;
            this.MyOV.MyDevicesID = this.ID;
            this.MyOV.MyDevicesName = this.DeviceConfig.Name;
            this.MyOV.Rulebreak += this.RuleBreaker;
            this.MyOV.Licensebreak += this.LicenseBreaker;
            this.MyOV.UnknownView += this.UnknownViewEventMethod;
            this.MyOV.BadSignal += this.BadSignalEventMethod;
            this.MyOV.ViewRestored += this.GoodViewRestored;
            if (DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvPeopleCounter || DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvVehicleCounter)
            {
                IsCounting = true;
            }

            // The engine settings and calibration data are only copied when the configuration is a
            // VideoAnalysis; any other configuration leaves the engine with its defaults.
            if (vd != null)
            {
                this.MyOV.SetComplexParamters(vd.AutoAcquire, vd.ForceView, vd.AdditionalParamterString);
                this.MyOV.SetCalibrationLoop(DeviceConfig.LoopCalibration.Enabled, (long)DeviceConfig.LoopCalibration.VideoSessionID, DeviceConfig.LoopCalibration.ClientID);
                this.MyOV.PersonCalibrationDataConfigured = vd.PeopleOnlyTrackerData;
                this.MyOV.VehicleCalibrationData = vd.VehicleTrackerData;
                this.MyOV.CameraViewType = vd.CameraViewType;
                this.MyOV.UseCameraPhysics = vd.UseCameraPhysics;
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// get analysis result.
        /// </summary>
        /// <returns>result.</returns>
        public override string GetCountData()
        {
            // Going by the format string below, index 0 holds processed frames, index 1 crashed
            // frames and index 2 skipped frames.
            long[] framecount;
            framecount = this.MyOV.GetFrameCount();

            double fail;
            fail = 0;
            // With 90 processed, 10 crashed and 30 skipped, fail is 10*100/(90+10) = 10.00. When
            // nothing has been processed yet, fail stays 0 and no division by zero happens.
            if (framecount[0] > 0)
            {
                fail = (double)(framecount[1] * 100) / (framecount[0] + framecount[1]);
            }

            double success = 0;
            // Same example: success is 90*100/(90+30) = 75.00, so skipped frames lower the rate
            // while crashed frames count only toward fail.
            if (framecount[0] > 0)
            {
                success = (double)(framecount[0] * 100) / (framecount[0] + framecount[2]);
            }

            return string.Format("{0} frames processed; {1} frames skipped; {2} frames crashed; \nRate: {3:0.00}%; Fail: {4:0.00}%", framecount[0], framecount[2], framecount[1], success, fail);
        }

        public override string GetViewState()
        {
            string result = string.Empty;
            // Returns an empty string instead of null when there is no engine.
            if (this.MyOV != null)
            {
                result = this.MyOV.TheOvViewState;
            }

            return result;
        }

        public void BadSignalEventMethod(object sender, EventArgs e)
        {
            // While a calibration loop runs, only a calibration trigger is announced and no
            // operator error message is sent.
            if (this.DeviceConfig.LoopCalibration.Enabled)
            {
                // The trigger id is -1 until it has been looked up. It is found among the device's
                // children by entity type and then cached. If several children match, the last one
                // wins; if none matches, the id stays -1 and the lookup is repeated on the next
                // event.
                if (this.TriggerIdBadSignalCalibration == -1)
                {
                    MethodResult<HeavyweightEntity> resBadSensibility = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.DeviceConfig.ID);
                    // If the device entity cannot be read, the handler returns without announcing
                    // anything.
                    if (resBadSensibility.Result != Error.OK)
                    {
                        this.DeviceLog.Warn("Problem getting device config by id.");
                        return;
                    }

                    HeavyweightEntity VideoAnalyticsDevice = resBadSensibility.ReturnValue;

                    foreach (HeavyweightEntity device in VideoAnalyticsDevice.Children)
                    {
                        if (device.Type == (long)SolneDorEntityType.VideoAnalysisCalibrationBadSensibility)
                        {
                            this.TriggerIdBadSignalCalibration = device.ID;
                        }
                    }
                }

                // The trigger carries a fresh installation-wide id and the current local time, not
                // the frame timestamp.
                TriggerForClient te = new TriggerForClient(InstallationManager.GetNextId(this.MyInstallationGuid), this.TriggerIdBadSignalCalibration, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(te);
            }
            else
            {
                // In normal operation the error message is sent first, so it still goes out even
                // if the trigger lookup below fails and returns early.
                ErrorHelper.SendErrorMessage(
                            this.ID,
                            string.Format("[{0}] {1}", this.ID, string.Format(Resource1.VcaBadSignalMessageBody, this.DeviceConfig.Name)),
                            Resource1.VcaBadSignalMessageSubject,
                            SolneDor.Base.EventType.VideoAnalysisOvBadSensibility,
                            this.ID,
                            ErrorCode.VerificationErrorAlreadyDefined,
                            this.MyInstallationGuid);

                /*** Broadcast the event ***/

                if (this.TriggerIdBadSignal == -1)
                {
                    MethodResult<HeavyweightEntity> resBadSensibility = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.DeviceConfig.ID);
                    if (resBadSensibility.Result != Error.OK)
                    {
                        this.DeviceLog.Warn("Problem getting device config by id.");
                        return;
                    }

                    HeavyweightEntity VideoAnalyticsDevice = resBadSensibility.ReturnValue;

                    foreach (HeavyweightEntity device in VideoAnalyticsDevice.Children)
                    {
                        if (device.Type == (long)SolneDorEntityType.VideoAnalysisBadSensibility)
                        {
                            this.TriggerIdBadSignal = device.ID;
                        }
                    }
                }

                TriggerForClient te = new TriggerForClient(InstallationManager.GetNextId(this.MyInstallationGuid), this.TriggerIdBadSignal, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(te);
            }
        }

        public void UnknownViewEventMethod(object sender, EventArgs e)
        {
            if (this.DeviceConfig.LoopCalibration.Enabled)
            {
                // Unlike BadSignalEventMethod, the lookup walks the physical children of the
                // lightweight entity, and no error message is sent in either mode.
                if (this.TriggerIdUnknownViewCalibration == -1)
                {
                    foreach (LightweightEntity device in InstallationManager.GetLightweightEntity(this.MyInstallationGuid, this.DeviceConfig.ID).GetPhysicalChildren())
                    {
                        if (device.Type == (long)SolneDorEntityType.VideoAnalysisCalibrationUnknownView)
                        {
                            this.TriggerIdUnknownViewCalibration = device.ID;
                        }
                    }
                }

                TriggerForClient te = new TriggerForClient(InstallationManager.GetNextId(this.MyInstallationGuid), this.TriggerIdUnknownViewCalibration, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(te);
            }
            else
            {
                if (this.TriggerIdUnknownView == -1)
                {
                    foreach (LightweightEntity device in InstallationManager.GetLightweightEntity(this.MyInstallationGuid, this.DeviceConfig.ID).GetPhysicalChildren())
                    {
                        if (device.Type == (long)SolneDorEntityType.VideoAnalysisUnknownView)
                        {
                            this.TriggerIdUnknownView = device.ID;
                        }
                    }
                }

                TriggerForClient te = new TriggerForClient(InstallationManager.GetNextId(this.MyInstallationGuid), this.TriggerIdUnknownView, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(te);
            }
        }

        public void GoodViewRestored(object sender, EventArgs e)
        {
            // A restored view is only reported outside calibration. No trigger is announced, and
            // the bad signal and unknown view trigger ids stay cached.
            if (!this.DeviceConfig.LoopCalibration.Enabled)
            {
                ErrorHelper.SendErrorMessage(
                            this.ID,
                            string.Format("[{0}] {1}", this.ID, string.Format(Resource1.VcaViewRestoredMessageBody, this.DeviceConfig.Name)),
                            Resource1.VcaViewRestoredMessageSubject,
                            SolneDor.Base.EventType.VideoAnalysisOvViewRestored,
                            this.ID,
                            ErrorCode.VerificationErrorAlreadyDefined,
                            this.MyInstallationGuid);
            }
        }

        public void RuleBreaker(object sender, VaEventArgs e)
        {
            VideoAnalysis vd = this.DeviceConfig as VideoAnalysis;

            // Alert images are written only when export is enabled in the configuration and the
            // engine supplied a frame; the trigger below is announced in every case.
            if (vd != null && vd.ExportAlertImages && e.RuleBreakFrame != null)
            {
                try
                {
                    // Builds a tracking frame from the current targets and alert targets so the
                    // annotations can be drawn onto the alert image.
                    TrackingDataContainer tDataFrame = new TrackingDataContainer(e.TimeStamp);
                    if (e.Targets != null)
                    {
                        tDataFrame.Targets.AddRange(e.Targets);
                    }

                    if (e.AlertTargets != null)
                    {
                        tDataFrame.AlertTargets.AddRange(e.AlertTargets);
                    }

                    byte[] data = TrackingData.CreateTFrame(tDataFrame, e.TimeStamp);
                    ImageEffectsFlags imageEffect = ImageEffectsFlags.VAAddAnnotations;

                    e.RuleBreakFrame = ImageProcessing.AddMetaData(e.RuleBreakFrame, e.Width, e.Height, data, imageEffect, false);
                }
                catch (Exception exception)
                {
                    this.DeviceLog.Error("RuleBreaker", "Add metadata to local stored images failed. " + exception.Message);
                }

                // The image is written under the rule name, the same names GetConfig and
                // EntityChanged register for automatic deletion.
                TheFileWriter.Write(e.RuleName, ImageProcessing.ConvertBgrbyteArrayToImage(e.RuleBreakFrame, false, e.Width, e.Height));
            }

            this.AnnounceTrigger(e.RuleName, e.TimeStamp);
        }

        public void LicenseBreaker(object sender, EventArgs e)
        {
            // Only sets the flag; this handler does not stop frame processing.
            this.LicenseFail = true;
        }

        /// <summary>
        /// Broadcast "AN event happens" (in this case: Someone went into or left a rule)
        /// So other programs can subscribe to this event
        /// </summary>
        /// <param name="RuleName">.</param>
        /// <param name="timestamp">EVENT-TIMESTAMP NOT TICKS TICKS...UTC TIME!!</param>
        public override void AnnounceTrigger(string RuleName, long timestamp)
        {
            // Rule names are matched case-insensitively, and only the first matching rule is
            // handled. An unknown rule name, or a configuration that is not VideoAnalysis,
            // produces nothing.
            VideoAnalysis vd = this.DeviceConfig as VideoAnalysis;

            // for the video analytics devices
            if (vd == null)
            {
                return;
            }

            for (int i = 0; i < (this.DeviceConfig as VideoAnalysis).Rules.Count; i++)
            {
                if (RuleName.ToLower().Equals(vd.Rules[i].RuleName.ToLower()))
                {
                    if (this.IsCounting)
                    {
                        // Each rule break counts exactly one. It goes both to the write cache,
                        // which is persisted later, and to the engine's running transfer count, so
                        // the displayed total moves before the cache is written.
                        this.MyCountingCache.Write(
                            timestamp,
                            1, // always 1
                            (this.DeviceConfig as VideoAnalysis).Rules[i].UniqueID,
                            this.ID,
                            this.MyInstallationGuid);

                        this.MyOV.AddCountForTransfer((this.DeviceConfig as VideoAnalysis).Rules[i].UniqueID, RuleName, 1);
                    }
                    else
                    {
                        long triggerID;

                        // Each rule has two trigger ids. The calibration id is used while a
                        // calibration loop runs, so calibration hits do not fire the normal
                        // trigger.
                        if (this.DeviceConfig.LoopCalibration.Enabled)
                        {
                            triggerID = vd.Rules[i].TriggerIDCalibration;
                        }
                        else
                        {
                            triggerID = vd.Rules[i].TriggerID;
                        }

                        TriggerForClient te = new TriggerForClient(InstallationManager.GetNextId(this.MyInstallationGuid), triggerID, -1, DateTime.Now);
                        InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(te);
                    }

                    return;
                }
            }
        }

        protected override Error GetConfig()
        {
            // The base configuration is loaded first, and its error is returned unchanged even
            // when the cleanup setup below fails.
            Error error = base.GetConfig();

            // init automatically cleaning
            if (TheFileWriter != null && !TheFileWriter.DeletionInitialized)
            {
                try
                {
                    List<string> RulesNames = new List<string>();
                    VideoAnalysis_OV_Channel _cast = this.DeviceConfig as VideoAnalysis_OV_Channel;

                    // Rule names are only collected for an OV channel configuration. For any other
                    // configuration, InitCleanDir gets an empty list.
                    if (_cast != null)
                    {
                        foreach (VideoAnalysisRuleOV6 rule in _cast.Rules)
                        {
                            RulesNames.Add(rule.RuleName);
                        }
                    }

                    TheFileWriter.InitCleanDir(this.DeviceConfig.DeleteExportedAlertImagesAfterDays, RulesNames);
                }
                catch (Exception e)
                {
                    this.DeviceLog.Error("Init Cleaning Images failed: " + e.Message);
                }
            }

            return error;
        }

        protected override void AddDeviceLists()
        {
            VideoAnalysis vd = this.DeviceConfig as VideoAnalysis;

            // Setting up specific variables in the OV
            if (this.DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvPeopleCounter || this.DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvVehicleCounter)
            {
                this.MyOV.SetCounting(true);
            }

            if (vd == null)
            {
                return;
            }

            this.MyOV.SetComplexParamters(vd.AutoAcquire, vd.ForceView, vd.AdditionalParamterString);

            foreach (VideoAnalysisRuleOV6 rule in vd.Rules)
            {
                // Disabled and null rules are not handed to the engine.
                if (rule != null && rule.Enabled)
                {
                    this.MyOV.AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(rule);
                    try
                    {
                        var fac = InstallationManager.GetInstance().GetInstallation(this.DeviceConfig.InstallationID);
                        if (fac != null)
                        {
                            RecognitionAgent recAgent = fac.RecognitionAgent;
                            // Each rule starts from the count already stored by the recognition
                            // agent, so a running total continues instead of restarting at zero. A
                            // failure is logged per rule and does not stop the other rules.
                            this.MyOV.AddCountForTransfer(rule.UniqueID, rule.RuleName, recAgent.GetRuleStartCount(this.DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode));
                        }
                    }
                    catch (Exception e)
                    {
                        this.DeviceLog.Error("AddDeviceLists", e.Message);
                    }
                }
            }
        }

        [Obsolete]
        private bool CheckOVPolygonsForEquality(OV_PolygonF_Class polyOne, OV_PolygonF_Class polyTwo)
        {
            // Polygons with different point counts are unequal without comparing their bytes.
            if (polyOne.numPoints != polyTwo.numPoints)
            {
                return false;
            }

            byte[] temp1 = polyOne.toRawByte();
            byte[] temp2 = polyTwo.toRawByte();

            for (int i = 0; i < temp1.Length; i++)
            {
                if (temp1[i] != temp2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// image function
        /// </summary>
        /// <param name="mediaFrame">.</param>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
        {
            // The base class handles the frame first; this override then queues it for the worker
            // thread.
            base.OnRequestedImageSingleFrames(mediaFrame);

            lock (this.ImageWorkerListLock)
            {
                // listlength has to be limited, 5 frames is much enough - delete old image
                this.ImageWorkerList.Add(mediaFrame);
                // The queue keeps at most five frames by dropping the oldest, so under load the
                // newest frames win. The 50 ms sleep runs while the lock is held, so the worker
                // cannot dequeue during it.
                if (this.ImageWorkerList.Count > 5)
                {
                    this.ImageWorkerList.RemoveAt(0);
                    Thread.Sleep(50);
                }
            }

            // The worker thread is started lazily on the first frame and only while
            // WorkingWithImages is true. Dispose clears that flag, which ends the loop.
            if (ImageWorker == null && this.WorkingWithImages)
            {
                ImageWorker = new Thread(this.ImageWorkingLoop);
                ImageWorker.Start();
                this.DeviceLog.Info("Image worker started");
            }
        }

        /// <summary>
        /// loop for analyzing Cameraimages.
        /// </summary>
        // Worker for the incoming image list
        protected void ImageWorkingLoop()
        {
            while (this.WorkingWithImages)
            {
                // The count is read outside the lock; only the producer adds frames, so a nonzero
                // count still means there is a frame to take.
                if (this.ImageWorkerList.Count > 0)
                {
                    MediaFrame temp;
                    lock (this.ImageWorkerListLock)
                    {
                        // Frames are taken oldest first.
                        temp = this.ImageWorkerList[0];
                        this.ImageWorkerList.RemoveAt(0);
                    }

                    lock (this.FrameProcessingLock)
                    {
                        // check if device is enabled...
                        // if else is needed for stopping/starting entity change OUTPUT of images because of privacy mask problems
                        if (this.DeviceConfig.Enabled)
                        {
                            // A false result comes only from a failed engine initialisation in
                            // WorkWithImage, and it leads to the device configuration being
                            // disabled below.
                            if (this.WorkWithImage(temp.DataArray, temp.Width, temp.Height, temp.TimeStamp, false, temp.PrivacyMask.StaticAreas))
                            {
                                // Stored counts are resynchronised at most once per
                                // CountCheckPeriod (ten minutes), and only after a successfully
                                // handled frame while no restart or entity change is running.
                                if (this.MyOV != null && this.MyOV.IsCounting && !this.RestartInProgress && !this.EntityChangeInProgress && this.LastCountResetCheck < DateTime.Now - this.CountCheckPeriod)
                                {
                                    this.LastCountResetCheck = DateTime.Now;
                                    this.CheckRuleCountsReset();
                                }
                            }
                            else
                            {
                                // LastErrorTime is static, so this message is logged at most once
                                // every ten minutes across all instances of this class.
                                if (ExtensionDeviceOV.LastErrorTime < DateTime.Now - this.ErrorCheckPeriod)
                                {
                                    this.DeviceLog.Error("ImageWorkingLoop", "Camera resolution is too heigh for frame analysis. Please reduce the resolution of camera stream using for analytics");
                                    ExtensionDeviceOV.LastErrorTime = DateTime.Now;
                                }

                                // With Enabled false, later frames are dequeued but not processed
                                // until the configuration is enabled again.
                                this.DeviceConfig.Enabled = false;
                            }
                        }
                    }
                }
                else
                {
                    // Polls the empty queue every 10 ms rather than waiting on a signal.
                    Thread.Sleep(10);
                }
            }

            this.DeviceLog.Info("Image Worker stopped...");
        }

        protected bool WorkWithImage(byte[] image, int videowidth, int videoheight, long timestamp, bool flip, UniversalShapeCollection StaticAreas)
        {
            bool result = true;

            // Frames that come in during a restart or an entity change are skipped without being
            // processed, and are not reported as failed frames.
            if (this.RestartInProgress)
            {
                return true;
            }

            // EntityChanged sets this flag while the engine is rebuilt.
            if (this.EntityChangeInProgress)
            {
                /* wait for image */
                return true;
            }

            if (this.Oldsize != image.Length)
            {
                this.Oldsize = image.Length;
            }

            if (this.FirstFrameEver)
            {
                // The flag is cleared before initialising. If the camera lookup fails,
                // initialisation is not retried until InternalRestart or EntityChanged sets
                // FirstFrameEver again.
                this.FirstFrameEver = false;

                this.MyOV.KeyFilePath = this.Keyfilepath;

                // Counter devices initialise the engine with the counting licence key, all others
                // with the analytics key.
                if (this.IsCounting)
                {
                    this.MyOV.LicKey = this.LicKeyCounting;
                }
                else
                {
                    this.MyOV.LicKey = this.LicKeyAnalytics;
                }

                this.MyOV.UnlockKey = this.LicKeyUnlock;

                var EntityAgent = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent;

                var resCamera = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(this.CameraID);
                if (resCamera.Result == Error.OK)
                {
                    this.CameraManagementEndpoint = this.LocateService(this.CameraID);
                    // The first frame sets the engine's size from its width and height and is used
                    // only for initialisation; it is not passed to ProcessFrame.
                    result = this.MyOV.InitME(videowidth, videoheight, resCamera.ReturnValue, this.ID, this.CameraManagementEndpoint, this.DeviceConfig as VideoAnalysis);
                    if (!result)
                    {
                        this.DeviceLog.Fatal("Init OV Channel failed for : " + this.DeviceConfig.Name);
                        // A failed initialisation disposes the whole device, which also stops the
                        // image worker loop.
                        this.Dispose();
                    }
                }
            }
            else
            {
                // A frame that comes before the engine reports itself initialised is skipped, not
                // reported as failed.
                if (this.MyOV.OV != null && this.MyOV.OV.isInitialized())
                {
                    this.MyOV.ProcessFrame(image, videowidth, videoheight, timestamp);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only from a failed InitME; a skipped or uninitialised frame returns true.
        /// </summary>
        public override void InternalRestart()
        {
            // Set before taking the lock, so frames that reach WorkWithImage during the wait are
            // skipped instead of running on an engine that is being torn down.
            this.RestartInProgress = true;

            this.DeviceLog.Warn("Internal system need to be restarted. Please ignore shutting down messages until it return.");
            lock (this.FrameProcessingLock)
            {
                this.MyOV.DeInit();
                this.MyOV.Dispose();

                // Resetting FirstFrameEver makes the next frame initialise the engine again
                // through WorkWithImage.
                this.FirstFrameEver = true;
                this.RestartInProgress = false;
            }
            this.DeviceLog.Info("Should be restarting now.");
        }

        public override void EntityChanged()
        {
            // The flag makes WorkWithImage skip frames, and the 500 ms pause gives a frame already
            // inside the engine time to finish before the configuration is reloaded.
            this.EntityChangeInProgress = true;
            Thread.Sleep(500);

            base.EntityChanged();

            // Disposing and re-init OV on specific structure changes
            VideoAnalysis vd = this.DeviceConfig as VideoAnalysis;
            if (this.DeviceConfig.Enabled)
            {
                // The engine is reset and rebuilt from the new configuration, and FirstFrameEver
                // forces a fresh InitME with the next frame.
                this.ReInitCam();
                this.MyOV.ReInit();
                this.FirstFrameEver = true;

                // Setting up specific variables in the OV
                if (this.DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvPeopleCounter || this.DeviceConfig.Type == (long)SolneDorEntityType.VideoAnalysisOvVehicleCounter)
                {
                    this.MyOV.SetCounting(true);
                }

                if (vd != null)
                {
                    var result = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(((AnalyticsDevice)vd).CameraID);
                    if (result.Result == Error.OK)
                    {
                        this.MyOV.CameraPhysics = result.ReturnValue.CameraPhysics;
                    }

                    // All rules and transfer counts are cleared before the enabled rules are added
                    // again, so rules removed from the configuration do not survive.
                    this.MyOV.DeleteAllRules();

                    this.MyOV.SetComplexParamters(vd.AutoAcquire, vd.ForceView, vd.AdditionalParamterString);

                    this.MyOV.PersonCalibrationDataConfigured = vd.PeopleOnlyTrackerData;
                    this.MyOV.VehicleCalibrationData = vd.VehicleTrackerData;
                    this.MyOV.CameraViewType = vd.CameraViewType;
                    this.MyOV.UseCameraPhysics = vd.UseCameraPhysics;

                    this.MyOV.RuleCountsForTrackigData.Clear();

                    foreach (VideoAnalysisRuleOV6 rule in vd.Rules)
                    {
                        if (rule != null)
                        {
                            if (rule.Enabled)
                            {
                                this.MyOV.AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(rule);
                                try
                                {
                                    var fac = InstallationManager.GetInstance().GetInstallation(this.DeviceConfig.InstallationID);
                                    if (fac != null)
                                    {
                                        RecognitionAgent recAgent = fac.RecognitionAgent;
                                        // As in AddDeviceLists, each rule continues from the count
                                        // stored by the recognition agent.
                                        this.MyOV.AddCountForTransfer(rule.UniqueID, rule.RuleName, recAgent.GetRuleStartCount(this.DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode));
                                    }
                                }
                                catch (Exception e)
                                {
                                    this.DeviceLog.Error("AddDeviceLists", e.Message);
                                }
                            }

                            // Disabled rules are also registered for image deletion, so images
                            // exported for them are still cleaned up.
                            if (TheFileWriter != null)
                            {
                                TheFileWriter.AddRulenameForDeletion(rule.RuleName);
                            }
                        }
                    }

                    this.MyOV.ReactivateRules();
                    this.MyOV.SetCalibrationLoop(DeviceConfig.LoopCalibration.Enabled, (long)DeviceConfig.LoopCalibration.VideoSessionID, DeviceConfig.LoopCalibration.ClientID);
                }
            }
            else
            {
                // A disabled device is disposed rather than rebuilt.
                this.Dispose();
            }

            // Cleared only at the end, so frames stay skipped for the whole rebuild.
            this.EntityChangeInProgress = false;
        }

        private void CheckRuleCountsReset()
        {
            VideoAnalysis vd = this.DeviceConfig as VideoAnalysis;
            if (vd == null)
            {
                return;
            }

            // PERSON COUNTINGS ARE STORED IN RECOGNITIONSTORE
            foreach (VideoAnalysisRuleOV6 rule in vd.Rules)
            {
                if (rule != null && rule.Enabled)
                {
                    try
                    {
                        var fac = InstallationManager.GetInstance().GetInstallation(this.DeviceConfig.InstallationID);
                        // The recognition agent is fetched once and cached; an exception clears
                        // the cache so the next check fetches it again.
                        if (this.recAgent == null && fac != null)
                        {
                            this.recAgent = fac.RecognitionAgent;
                        }

                        RecognitionAgent recAgent = this.recAgent;
                        if (recAgent != null)
                        {
                            // The count shown is the stored start count plus cached counts not yet
                            // persisted. For example, 120 stored and 3 cached gives 123.
                            // SetCountForTransfer overwrites the engine's value, so a reset made
                            // in the store shows up here.
                            long count = recAgent.GetRuleStartCount(this.DeviceConfig.ID, rule.UniqueID, rule.TypeOfCountingAccumulationForLiveMode);
                            if (MyCountingCache != null)
                            {
                                count += MyCountingCache.GetCachedDeltaForID(rule.UniqueID);
                            }

                            this.MyOV.SetCountForTransfer(rule.UniqueID, rule.RuleName, count);
                        }
                        else
                        {
                            this.DeviceLog.Warn("CheckRuleCountsReset", "RecognitionAgent was null");
                        }
                    }
                    catch (Exception e)
                    {
                        this.recAgent = null;
                        this.DeviceLog.Error("CheckRuleCountsReset", e.Message);
                    }
                }
            }
        }

        public override void Dispose()
        {
            // Clearing this flag ends ImageWorkingLoop after its current pass. The engine is then
            // disposed before the base class releases its own resources.
            this.WorkingWithImages = false;

            if (this.ReadOVReadyRulesTimer != null)
            {
                this.ReadOVReadyRulesTimer.Stop();
            }

            if (this.MyOV != null)
            {
                this.MyOV.Dispose();
            }

            base.Dispose();
        }

        #endregion Methods
    }
}
