/*
 * Runs per-camera video analytics on decoded frames. Frames arrive in OnRequestedImageSingleFrames
 * and are queued in a list trimmed to five entries. A worker thread, started on the first frame,
 * drains that list and calls WorkWithImage for each frame. WorkWithImage may downscale the frame,
 * then runs motion detection, tampering detection and scheduled reference-image comparison as the
 * channel configuration asks. The motion analyzer is rebuilt on the first frame and again after a
 * resolution change or InternalRestart, tracked through FirstFrameEver and OldSize. Results become
 * triggers announced to the installation and can start or stop recording on the camera grid
 * object, while Dispose stops the worker by clearing WorkingWithImages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Conversion;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;
using SolneDor.Base;

using SolneDor.BusinessLogic.Camera;

using System.Windows;

namespace SolneDor.VersatileApplicationBase
{
    public class ExtensionDeviceAnalyticsPipeline : ExtensionDevice
    {
        #region Fields
        /// <summary>
        /// Target size for downscaled analysis frames; 320 × 240 = 76800 pixels, the limit tested
        /// in WorkWithImage and PrepareTamperingAndReferenceImaging.
        /// </summary>
        private const int MAX_IMAGE_WIDTH = 320;
        private const int MAX_IMAGE_HEIGHT = 240;

        /// <summary>
        /// Single image buffer reused for every frame; PerformMotionDetection loads each frame into
        /// it before the analyzer reads it.
        /// </summary>
        protected FilterImage CurrentImage = new FilterImage();
        /// <summary>
        /// Built in PerformMotionDetectionOnFirstFrame and replaced whenever the first-frame path
        /// runs again.
        /// </summary>
        protected MotionDetection Analyzer;

        protected ReferenceImageComparison RefImageComparison;

        protected int ThresholdRefImageComparison;

        /// <summary>
        /// Holds -1 while a reference comparison runs and the absolute difference count once it
        /// finishes.
        /// </summary>
        protected int DiffCount = -1;

        TamperingDetectionEx Tampering;

        /// <summary>
        /// Starts at DateTime.MinValue, so in Interval mode the first checked frame always passes
        /// the elapsed-time test when the interval is positive.
        /// </summary>
        DateTime ImageCompareTimeSpanLastCompare;

        Calendar CompanyCalendar;

        bool RecordOnMotion;

        /// <summary>
        /// Recording state for record-on-motion: 0 at start, 1 after recording was started and -1
        /// after it was ended. The &lt;= 0 and &gt;= 0 tests let the first event be either a start
        /// or an end call, but never the same call twice in a row.
        /// </summary>
        int MotionDetected;

        /// <summary>
        /// Reused three-channel buffer for single-channel frames; it is reallocated only when the
        /// frame size changes.
        /// </summary>
        byte[] TamperingTempImage;

        /// <summary>
        /// True while the tampering background is being built; used to log only the start and the
        /// end of that phase.
        /// </summary>
        bool CreateTamperingBackground;

        /// <summary>
        /// Consecutive tampering detections seen so far; an alert needs the counter to have reached
        /// 2 first.
        /// </summary>
        int TamperingAlertCounter;

        /// <summary>
        /// Set after a reference-image alert, so that a single restored trigger can follow once the
        /// image no longer matches.
        /// </summary>
        bool ReferenceImageAlertTrigged;

        /// <summary>
        /// Keeps CompareDayTime from firing more than once inside the same 30-second execution
        /// window.
        /// </summary>
        bool BlockTimeCompare;

        #endregion
        #region Construktor


        public ExtensionDeviceAnalyticsPipeline(long id, bool initializeCam = true)
            : base(id, initializeCam)
        {
            // RecordOnMotion stays false when no camera entity or record-on-motion property could
            // be loaded.
            VideoSourceEntity cameraEntity = GetVideoSourceEntity();

            if (cameraEntity != null && cameraEntity.RecordOnMotionProperty != null)
            {
                RecordOnMotion = cameraEntity.RecordOnMotionProperty.RecordOnMotionEnabled;
            }

            // Ensure that there are always enough tickets available for trigger and tampering
            // The 2 tickets needed otherwise for detection and image worker alone are assumed fixed and not included here
            if (EntityAgent != null)
                EntityAgent.SetReservedTickets(4);
        }

        protected virtual VideoSourceEntity GetVideoSourceEntity()
        {
            VideoSourceEntity cameraEntity = null;
            try
            {
                // On a non-OK result the failure is only logged and ReturnValue is still returned,
                // whatever it holds; only an exception gives a certain null.
                MethodResult<VideoSourceEntity> camResult = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(DeviceConfig.CameraID);
                if (camResult.Result != Error.OK)
                {
                    DeviceLog.Info("GetVideoSourceEntity", String.Format("Failed to retrieve Camera Entity: {0}", camResult.Result));
                }

                cameraEntity = camResult.ReturnValue;

                return cameraEntity;
            }
            catch (Exception exc)
            {
                DeviceLog.Info("GetVideoSourceEntity", "Exception: " + exc);
            }

            return cameraEntity;
        }

        protected virtual void SignalEventMethod(long triggerId)
        {
            if(!DeviceConfig.LoopCalibration.Enabled) //Do not send triggers while in calibration mode
            {
                // A value of -1 means the installation has no ids left, and the trigger is dropped
                // after a warning.
                long id = InstallationManager.GetNextId(MyInstallationGuid);

                if (id == -1)
                {
                    DeviceLog.Warn("SignalEventMethod", "Cannot send Trigger to Core. No Ids left.");
                    return;
                }

                // Announced with the current local time; the -1 and the new id are passed as the
                // constructor takes them.
                TriggerForClient triggerForClient = new TriggerForClient(id, triggerId, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(triggerForClient);
            }
        }
        #endregion

        /// <summary>
        /// Null when DeviceConfig is not a motion-detection channel.
        /// </summary>
        private VideoAnalysisMotionDetectionChannel ChannelConfig
        {
            get
            {
                return DeviceConfig as VideoAnalysisMotionDetectionChannel;
            }
        }

        #region Public methods
        protected override Error GetConfig()
        {
            // The calendar is loaded before the base configuration, so a failing base config still
            // leaves CompanyCalendar updated.
            GetCalender();

            Error result = base.GetConfig();
            if (result != Error.OK)
                return result;

            if (Tampering == null)
                Tampering = new TamperingDetectionEx();

            VideoAnalysisMotionDetectionChannel config = (DeviceConfig as VideoAnalysisMotionDetectionChannel);

            if (config != null)
            {
                // Tampering is known to be non-null here, so the reset always runs when tampering
                // is switched off, clearing any stored background.
                if (!config.PerformTampering && Tampering != null)
                {
                    Tampering.Reset();
                }

                if (Tampering.Threshold != config.ThresholdTamperingValueEx)
                {
                    Tampering.Threshold = config.ThresholdTamperingValueEx;
                    Tampering.TamperingThresholdChanged = true;//as we have stored ref image with old config values, we need this on thr ecalc the max diff
                    Tampering.Reset();
                }

                // Takes a whole-percent threshold that PerformAutomaticReferenceImageComparison
                // scales to milli-percent; clearing the alert flag means a reconfiguration never
                // sends a restored trigger for an earlier alert.
                ThresholdRefImageComparison = config.VARefImageCompareProperties.Threshold;
                ReferenceImageAlertTrigged = false;

                if(CurrentStreamType == StreamMode.eVideoStreamCamerasGrid)
                {
                    if (CameraGridObject != null && DeviceConfig.Type == EntityType.VideoAnalysisMotionDetection)
                    {
                        // OnlyIdx is used when only I-frames are wanted; otherwise all frames are
                        // requested.
                        StreamingMode mode = config.UseIFramesOnly ? StreamingMode.OnlyIdx : StreamingMode.All_IdxFromJpg;

                        if (CameraGridObject.IsPlaying)
                        {
                            // The same frame rate and mode go into all three slots of each
                            // CamSettings, and Play is called again only if the stream was already
                            // playing.
                            CameraGridObject.MediaAgent.SetCamFpsforService(new CamSettings<int>((int)DeviceConfig.CameraFPS, (int)DeviceConfig.CameraFPS, (int)DeviceConfig.CameraFPS), new CamSettings<StreamingMode>(mode, mode, mode));
                            CameraGridObject.Play();
                        }
                    }
                }
            }

            return result;
        }

        protected virtual void GetCalender()
        {
            try
            {
                // Uses the first calendar of the CalendarGroup type. An empty list throws on index
                // 0; the exception is caught and logged, and CompanyCalendar keeps its previous
                // value.
                MethodResult<List<Calendar>> calendarResult = EntityAgent.GetHeavyweightEntitiesByType<Calendar>(EntityType.CalendarGroup);
                if (calendarResult.Result == Error.OK)
                {
                    CompanyCalendar = calendarResult.ReturnValue[0];
                }
            }
            catch (Exception exc)
            {
                DeviceLog.Info("GetVideoSourceEntity", "Exception: " + exc);
            }
        }
#endregion Public Methods

#region overrides for mediaframe
        protected override void AddDeviceLists()
        {/*NOT IN USE*/}

        protected override void OnRequestedImageSingleFrames(MediaFrame mediaframe)
        {
            base.OnRequestedImageSingleFrames(mediaframe);

            lock (ImageWorkerListLock)
            {
                // The enqueue runs under ImageWorkerListLock, and the worker holds that same lock
                // while it processes a frame. A new frame therefore waits until the current frame
                // is fully analysed.
                ImageWorkerList.Add(mediaframe);

                // This needs to stay active, else we get a 100% cpu usage
                if (ImageWorkerList.Count > 5)//Drop what cant be croncessed
                {
                    // With more than five entries the oldest frame is discarded, so the queue
                    // keeps at most five frames after each add. The 50 ms sleep, still under the
                    // lock, slows the producer.
                    ImageWorkerList.RemoveAt(0);
                    System.Threading.Thread.Sleep(50);
                }

            }

            // The worker is created lazily on the first frame and is not restarted after Dispose,
            // because WorkingWithImages is false by then.
            if (ImageWorker == null && WorkingWithImages)
            {
                ImageWorker = new System.Threading.Thread(ImageWorkingLoop);
                ImageWorker.Name = $"Image worker {ID}";

                ImageWorker.Start();
                DeviceLog.Info("OnRequestedImageSingleFrames", "Image worker started");
            }
        }

        private void ImageWorkingLoop()
        {
            // The loop ends only when WorkingWithImages is cleared, for example by Dispose; while
            // the queue is empty it polls every 10 ms.
            while (WorkingWithImages)
            {
                if (ImageWorkerList.Count > 0)
                {
                    lock (ImageWorkerListLock)
                    {
                        // Frames are processed oldest first, and the lock stays held through
                        // WorkWithImage.
                        MediaFrame mf = ImageWorkerList[0];
                        ImageWorkerList.RemoveAt(0);
                        WorkWithImage(mf);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(10);
                }
            }

            DeviceLog.Info("Image Worker stopped...");
        }

        private bool GetFastmode()
        {
            bool useFastMode = false;
            VideoAnalysisMotionDetectionChannel config = (DeviceConfig as VideoAnalysisMotionDetectionChannel);
            if (config != null)
            {
                useFastMode = config.FastModeMotionDetection;
            }
            return useFastMode;
        }

        /// <summary>
        /// Sets the ref factors only when both sides exceed 320 × 240; otherwise the caller's
        /// values of 1 stay. Portrait frames are compared against the swapped limits. Example: 1920
        /// × 1080 is landscape, so width 1920/320 = 6 and height 1080/240 = 4, because the integer
        /// division drops the .5 before Math.Floor runs.
        /// </summary>
        private void GetDownScalingFactors(int videoWidth, int videoHeight, ref int downscalingHeight, ref int downscalingWidth)
        {
            if (videoHeight > MAX_IMAGE_HEIGHT && videoWidth > MAX_IMAGE_WIDTH)
            {
                if (videoHeight > videoWidth)
                {
                    if (videoWidth > MAX_IMAGE_HEIGHT)
                        downscalingWidth = (int)Math.Floor((double)(videoWidth / MAX_IMAGE_HEIGHT));
                    if (videoHeight > MAX_IMAGE_WIDTH)
                        downscalingHeight = (int)Math.Floor((double)(videoHeight / MAX_IMAGE_WIDTH));
                }
                else
                {
                    if (videoWidth > MAX_IMAGE_WIDTH)
                        downscalingWidth = (int)Math.Floor((double)(videoWidth / MAX_IMAGE_WIDTH));
                    if (videoHeight > MAX_IMAGE_HEIGHT)
                        downscalingHeight = (int)Math.Floor((double)(videoHeight / MAX_IMAGE_HEIGHT));
                }
            }
        }

        /// <summary>
        /// Converts grey to grey3 or grey3 to grey (with RGB to Y ITU 709 conversion) if necessary as well as resizing if necessary
        /// References mediaFrame if there is nothing to change
        /// Changes mediaFrame (with DataArray, Width and Height) if something is to change and uses given buffer where applicable
        /// </summary>
        private bool PrepareTamperingAndReferenceImaging(ref MediaFrame mediaFrame)
        {
            // now convert so that grey3 is used for Tampering no matter what
            // but just use ref to old array if there is nothing to do on conversion
            // but ATTENTION it's PRECAUTIOUS to use YOffset TOO - adding another byte[] will destroy the use of it...
            if (mediaFrame.DataLength == (mediaFrame.Height * mediaFrame.Width * 3))//Arrived frame is grey3 == do the RGB to Y conversion
            {
                // we convert it
                if (!ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height))
                {
                    DeviceLog.Error("PrepareTamperingAndReferenceImaging", "conversion to GreyScale was not possible ");
                }
            }
            else if (mediaFrame.DataLength == (mediaFrame.Width * mediaFrame.Height))//Arrived mediaframe is grey1 == conversion from grey1 to grey3
            {
                // buffer can be used now
                if (TamperingTempImage == null || TamperingTempImage.Length != (mediaFrame.Width * mediaFrame.Height * 3))
                    TamperingTempImage = new byte[mediaFrame.Width * mediaFrame.Height * 3];

                ImageProcessing.ConvertArrayFromGreySingleToGrey3Channel(mediaFrame.DataArray, TamperingTempImage, mediaFrame.Width, mediaFrame.Height);
                // The frame now points at the shared TamperingTempImage, so its data is
                // overwritten by the next single-channel frame.
                mediaFrame.DataArray = TamperingTempImage;
            }
            else
            {
                DeviceLog.Error("PrepareTamperingAndReferenceImaging", "image length does not match width and height");
                return false;
            }

            // In fast mode motion detection may have run on a full-size frame, so tampering and
            // reference comparison shrink it here. Frames above 76800 pixels become 320 × 240 with
            // 3 channels.
            if (GetFastmode() && mediaFrame.Width * mediaFrame.Height > 76800)
            {
                mediaFrame.DataArray = ImageProcessing.ResizeByteArray(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT, 3);
                mediaFrame.Width = MAX_IMAGE_WIDTH;
                mediaFrame.Height = MAX_IMAGE_HEIGHT;
            }
            return true;
        }
        protected void WorkWithImage(MediaFrame mediaFrame)
        {
            if (DeviceConfig is VideoAnalysisMotionDetectionChannel)
            {
                // While a restart is in progress frames are dropped, and the tampering background
                // is cleared so it is rebuilt afterwards.
                if (RestartInProgress)
                {
                    if (Tampering != null)
                    {
                        Tampering.Reset();
                    }

                    return;
                }

                int downscalingHeigt = 1;
                int downscalingWidth = 1;

                //in fastmode the downscaling factor show be kept
                if (!GetFastmode() || ChannelConfig.ActivateGaussFilter)
                {
                    //50fps Videos crash without this
                    if (mediaFrame.Width * mediaFrame.Height > 76800)
                    {
                        ImageProcessing.ResizeMediaFrameWithoutCopy(ref mediaFrame, MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);
                    }
                }
                else
                {
                    GetDownScalingFactors(mediaFrame.Width, mediaFrame.Height, ref downscalingHeigt, ref downscalingWidth);
                }

                if (ChannelConfig.PerformMotiondetection)
                {
                    // Motion detection runs before PrepareTamperingAndReferenceImaging, which may
                    // convert the array in place or swap it for another buffer.
                    PerformMotionDetection(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, mediaFrame.TimeStamp, downscalingWidth, downscalingHeigt);
                }

                if (ChannelConfig.PerformTampering || ChannelConfig.PerformAutomaticReferenceImageCheck)
                {
                    // An unexpected data length aborts tampering and reference comparison for this
                    // frame; motion detection has already run.
                    if(!PrepareTamperingAndReferenceImaging(ref mediaFrame))
                    {
                        return;
                    }

                    if (ChannelConfig.PerformTampering)
                    {
                        PerformTampering(mediaFrame);
                    }

                    if (ChannelConfig.PerformAutomaticReferenceImageCheck)
                    {
                        PerformAutomaticReferenceImageComparison(mediaFrame);
                    }
                }
            }
        }

        protected void PerformTampering(MediaFrame mediaFrame)
        {
            // Accepts only three-channel frames whose data length is exactly width × height × 3.
            if (mediaFrame.DataArray == null || mediaFrame.DataArray.Length < 1 || mediaFrame.DataArray.Length != (mediaFrame.Width * mediaFrame.Height * 3))
            {
                return;
            }

            if (Tampering == null)
            {
                Tampering = new TamperingDetectionEx();
            }

            //if background image is not created with current resolution
            if (Tampering.ReferenceImage == null || Tampering.ReferenceImage.Length != mediaFrame.DataArray.Length)
            {
                Tampering.Reset();
            }

            // A true result means the background is still being built, so no analysis happens for
            // this frame; the flag makes the start and end of that phase log once each.
            if (Tampering.CreateTamperingBGImage(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, true))
            {
                if (!CreateTamperingBackground)
                {
                    DeviceLog.Info("Tampering ", "Start creating background image for camera: " + CameraGridObject.DeviceDefinition.Name);
                }

                CreateTamperingBackground = true;
                return;
            }
            else
            {
                if (CreateTamperingBackground)
                {
                    DeviceLog.Info("Tampering ", "Done creating background image for camera: " + CameraGridObject.DeviceDefinition.Name);
                    CreateTamperingBackground = false;
                }
            }

            byte[] edgeImageOrImage = Tampering.GetEdgeImageNormalized(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, PixelValueType.Grey3Channel, true);
            int countWhitePixelTemp = 0;

            // After a threshold change (see GetConfig) the white-pixel count of the reference
            // image is recomputed once.
            if (Tampering.TamperingThresholdChanged)
            {
                countWhitePixelTemp = ImageProcessing.CountWhitePixel(Tampering.ReferenceImage);
                Tampering.CountPixelRefImage = countWhitePixelTemp;
                Tampering.TamperingThresholdChanged = false;
            }

            countWhitePixelTemp = 0;
            TamperingUsedAlgo usedAlgorithm;
            bool isTamperingDetected = Tampering.AnalyzeImages(edgeImageOrImage, Tampering.ReferenceImage, out countWhitePixelTemp, mediaFrame.Width, mediaFrame.Height, out usedAlgorithm);
            
            // An alert needs three consecutive detections: detections one and two raise the
            // counter to 1 and 2 and each sleeps 500 ms, and the third sends the trigger. Any
            // frame without a detection resets the count to 0.
            if (isTamperingDetected && TamperingAlertCounter >= 2)
            {
                // After the alert the background is reset and the counter cleared, so another
                // alert requires a rebuilt background and three new detections.
                SignalEventMethod(ChannelConfig.TriggerTampering);
                CameraGridObject.RecordOnMotion();
                
                Tampering.Reset();
                TamperingAlertCounter = 0;

                if (CameraGridObject != null && CameraGridObject.DeviceDefinition != null)
                {
                    DeviceLog.Info("Tampering ", "Alert from camera: " + CameraGridObject.DeviceDefinition.Name);
                }
                DeviceLog.Info("Tampering ", String.Format(" {0} %", Math.Round(Tampering.DiffPixelCountPercent, 2)));
                DeviceLog.Info("Tampering ", String.Format("Used case: {0}", usedAlgorithm));
            }
            else if (isTamperingDetected && TamperingAlertCounter < 2)
            {
                TamperingAlertCounter++;
                System.Threading.Thread.Sleep(500);
            }
            else
            {
                TamperingAlertCounter = 0;
            }
        }

        protected void PerformAutomaticReferenceImageComparison(MediaFrame mediaFrame)
        {
            // The comparison runs only when the schedule says so; CheckElapsedTime also updates
            // the schedule state.
            if (CheckElapsedTime(mediaFrame.TimeStamp))
            {
                InitRefImageComparison();
                // Converts the whole-percent threshold to milli-percent, e.g. 5 becomes 5000;
                // values above 100000 (over 100 %) are only logged, not clamped.
                RefImageComparison.ThresholdMilliPercent = (ThresholdRefImageComparison * 1000);

                if (RefImageComparison.ThresholdMilliPercent > 100000)
                {
                    DeviceLog.Info("PerformAutomaticReferenceImageComparison", "ThresholdMillipercent is bigger than 100 %: " + RefImageComparison.ThresholdMilliPercent);
                }

                DiffCount = -1;
                bool isEqualToRefImage = RefImageComparison.AnalyzeEqual(mediaFrame);
                DiffCount = RefImageComparison.DiffCountAbsolute;

                // A true AnalyzeEqual result sends TriggerID and may start recording. The first
                // false result after that sends TriggerRestoredID once and clears the flag.
                if (isEqualToRefImage)
                {
                    SignalEventMethod(ChannelConfig.VARefImageCompareProperties.TriggerID);

                    if (CameraGridObject != null)
                    {
                        CameraGridObject.RecordOnMotion();
                    }

                    ReferenceImageAlertTrigged = true;
                }
                else if (ReferenceImageAlertTrigged)
                {
                    SignalEventMethod(ChannelConfig.VARefImageCompareProperties.TriggerRestoredID);
                    ReferenceImageAlertTrigged = false;
                }
            }
        }

        /// <summary>
        /// Created once, on first use, for the camera's lightweight entity; later calls reuse it.
        /// </summary>
        protected virtual void InitRefImageComparison()
        {
            if (RefImageComparison == null)
            {
                var referenceImageCheck = new SolneDor.Media.ServerBasedMotionDetection.ReferenceImageCheck(CameraGridObject.LightEntity, new SolneDor.BusinessLogic.DefaultBlobEntityRelationManager());

                RefImageComparison = new SolneDor.Media.ReferenceImageComparison(CameraGridObject.LightEntity, referenceImageCheck);
            }
        }
        protected bool CheckElapsedTime(long timestamp)
        {
            ExecuteModeEnum mode = ChannelConfig.VARefImageCompareProperties.ExecutionMode;

            switch (mode)
            {
                case ExecuteModeEnum.Interval:
                    DateTime dateTimetimestamp = TimeConversion.LongToDateTime(timestamp);
                    TimeSpan ts = dateTimetimestamp - ImageCompareTimeSpanLastCompare;
                    // Fires once the frame time is at least ExecutionIntervalMinutes past the last
                    // comparison. A zero or negative interval never fires. The timestamp is stored
                    // only when the check passes.
                    if (ts.TotalMinutes >= ChannelConfig.VARefImageCompareProperties.ExecutionIntervalMinutes
                        && ChannelConfig.VARefImageCompareProperties.ExecutionIntervalMinutes > 0)
                    {
                        DeviceLog.Info("CheckElapsedTime", "Check was true. ImageComparison started!");
                        ImageCompareTimeSpanLastCompare = dateTimetimestamp;
                        return true;
                    }
                    break;
                case ExecuteModeEnum.Daily:

                    return CompareDayTime(ChannelConfig.VARefImageCompareProperties.ExecutionTimePointDaily, timestamp);

                case ExecuteModeEnum.Weekly:
                    VaWeekDays weekdays = ChannelConfig.VARefImageCompareProperties.WeekDayList;
                    DateTime time = TimeConversion.LongToDateTime(timestamp);
                    // Maps DayOfWeek so that Monday is 0 and Sunday is 6, e.g. Sunday (0) gives (0
                    // + 6) % 7 = 6 and Monday (1) gives 0.
                    var todayDay = (((int)time.DayOfWeek) + 6) % 7;
                    // A day qualifies when its weekday is selected or, with a calendar loaded and
                    // Holiday set, when it is a holiday.
                    if ((weekdays.Alldays[todayDay] == true) ||
                        (CompanyCalendar != null && CompanyCalendar.IsHolidate(time) && weekdays.Holiday))
                    {
                        return CompareDayTime(ChannelConfig.VARefImageCompareProperties.ExecutionTimePointWeekly, timestamp);
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// True at most once per day window that runs from the execution time of day to 30 s after
        /// it. Example: set to 08:00:00, a frame at 08:00:05 returns true, one at 08:00:20 returns
        /// false, and a frame at 08:00:31 clears the block for the next day.
        /// </summary>
        private bool CompareDayTime(DateTime timeDay, long timestamp)
        {
            double totalSecondsExecutionTimePoint = timeDay.TimeOfDay.TotalSeconds;
            double totalSecondsCurrentTime = TimeConversion.LongToDateTime(timestamp).TimeOfDay.TotalSeconds;

            if (totalSecondsCurrentTime >= totalSecondsExecutionTimePoint && totalSecondsCurrentTime <= totalSecondsExecutionTimePoint + 30)
            {
                if (!BlockTimeCompare)
                {
                    BlockTimeCompare = true;
                    return true;
                }
                else
                    return false;
            }
            else
                BlockTimeCompare = false;

            return false;
        }

        private bool PerformMotionDetectionOnFirstFrame(int videowidth, int videoheight, long timestamp, int downscalinWidth, int downscalingHeight)
        {
            //No Motiondetection in calibration mode
            if (DeviceConfig.LoopCalibration.Enabled)
            {
                DeviceLog.Error("WorkWithImage", "Do not start any channels while in calibration mode.");
                if(DeviceConfig is VideoAnalysis)
                {
                    (DeviceConfig as VideoAnalysis).LoopCalibration.Enabled = false;
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(DeviceConfig);
                }
                else
                {
                    DeviceLog.Warn("PerformMotionDetection", "DeviceConfig is null");
                }
                return false;
            }

            bool useFastMode = false;
            VideoAnalysisMotionDetectionChannel config = (DeviceConfig as VideoAnalysisMotionDetectionChannel);
            if (config != null)
            {
                useFastMode = config.FastModeMotionDetection;
            }

            // A new analyzer is built for the current size and downscaling factors, replacing any
            // earlier one.
            Analyzer = new MotionDetection(videowidth, videoheight, useFastMode, downscalinWidth, downscalingHeight, timestamp);

            bool useGuessFilter = false;

            if(config != null)
            {
                useGuessFilter = config.ActivateGaussFilter;
            }

            Analyzer.Init(CurrentImage, useGuessFilter);

            
            if (config != null)
            {
                // With no configured regions the full frame is the single region. Otherwise
                // regions are added in list order, so result index i matches Regions[i] in later
                // frames.
                if (config.Regions.Count <= 0)
                    Analyzer.AddRegion(config.FullFrame);
                else
                {
                    foreach (VideoAnalysisMotionDetectionRegion region in config.Regions)
                        Analyzer.AddRegion(region);
                }
            }

            var data = Analyzer.Apply(CurrentImage, timestamp, useGuessFilter);
            var md = new MotionDetectionResult[data.Length];
            var td = new TrackingDataContainer(timestamp);
            for (var i = 0; i < data.Length; i++)
            {
                md[i] = data[i].Item1;
                try
                {
                    td.MotionDetection.Add(data[i].Item1.GetTrackingData());
                }
                catch (Exception e)
                {
                    DeviceLog.Info("PerformMotionDetection", $"Add results: {e.Message}");
                }
            }


            // Records the size for the resolution check in PerformMotionDetection; clearing
            // FirstFrameEver sends later frames to PerformMotionDetectionForAnySingleFrame.
            OldSize = new Size(videowidth, videoheight);
            FirstFrameEver = false;
            return true;
        }

        void TriggerRecordOnMotion()
        {
            try
            {
                // Exceptions from the camera object are logged rather than passed on, so motion
                // handling continues.
                CameraGridObject.RecordOnMotion();
            }
            catch (Exception exc)
            {
                DeviceLog.Error("PerformMotionDetection", exc.Message);
            }
        }

        void TriggerRecordOnMotionEnd()
        {
            try
            {
                CameraGridObject.RecordOnMotionEnd();
            }
            catch (Exception exc)
            {
                DeviceLog.Error("PerformMotionDetection", exc.Message);
            }
        }

        private void PerformMotionDetectionForAnySingleFrame(long timestamp)
        {
            bool useGuessFilter = false;

            if (ChannelConfig != null)
            {
                useGuessFilter = ChannelConfig.ActivateGaussFilter;
            }

            var data = Analyzer.Apply(CurrentImage, timestamp, useGuessFilter);
            var md = new MotionDetectionResult[data.Length];
            var td = new TrackingDataContainer(timestamp);
            for (var i = 0; i < data.Length; i++)
            {
                md[i] = data[i].Item1;

                try
                {
                    td.MotionDetection.Add(data[i].Item1.GetTrackingData());
                }
                catch (Exception e)
                {
                    DeviceLog.Info("PerformMotionDetection", $"Add results: {e.Message}");
                }
            }

            // Tracking data goes out for every frame, before any trigger or recording decision.
            SendTrackingData(td);

            if (md != null && ChannelConfig != null)
            {
                // With no regions, md[0] is the full-frame result added in
                // PerformMotionDetectionOnFirstFrame.
                if (ChannelConfig.Regions.Count == 0)
                {
                    if (md.Length != 0 && md[0].OverThreshold)
                    {
                        if (RecordOnMotion && MotionDetected <= 0)
                        {
                            DeviceLog.Info("PerformMotionDetection", string.Format("Call record on motion for camera {0} and Fullframe at {1}", ChannelConfig.CameraName, DateTime.Now));
                            TriggerRecordOnMotion();
                            MotionDetected = 1;
                        }
                        // A trigger fires only when more than DeadTimeSeconds have passed since
                        // the last alert, e.g. with 10 s and a last alert at 12:00:00, motion at
                        // 12:00:08 sends nothing and motion at 12:00:11 sends a trigger. Recording
                        // is handled separately from this dead time.
                        if ((DateTime.Now - ChannelConfig.FullFrame.LastAlert).TotalSeconds > ChannelConfig.FullFrame.DeadTimeSeconds)
                        {
                            ChannelConfig.FullFrame.LastAlert = DateTime.Now;
                            SignalEventMethod(ChannelConfig.FullFrame.TriggerId);
                        }
                    }
                    else if(RecordOnMotion && MotionDetected >= 0)
                    {
                        DeviceLog.Info("PerformMotionDetection", string.Format("End record on motion for camera {0} and Fullframe at {1}", ChannelConfig.CameraName, DateTime.Now));
                        TriggerRecordOnMotionEnd();
                        MotionDetected = -1;
                    }
                }
                else
                {
                    bool motionFound = false;
                    for (var i = 0; i < md.Length; i++)
                    {
                        // Results without a matching configured region are logged and skipped.
                        if (i < ChannelConfig.Regions.Count)
                        {
                            if (md[i].OverThreshold)
                            {
                                motionFound = true;

                                if ((DateTime.Now - ChannelConfig.Regions[i].LastAlert).TotalSeconds > ChannelConfig.Regions[i].DeadTimeSeconds)
                                {
                                    ChannelConfig.Regions[i].LastAlert = DateTime.Now;
                                    SignalEventMethod(ChannelConfig.Regions[i].TriggerId);
                                }
                            }
                        }
                        else
                        {
                            DeviceLog.Error("No Region for this result found.");
                        }
                    }

                    // Recording reacts to motion in any region as a whole, while triggers are sent
                    // per region under their own dead times.
                    if (RecordOnMotion && motionFound && MotionDetected <= 0)
                    {
                        DeviceLog.Info("PerformMotionDetection", string.Format("Call record on motion for camera {0} at {1}", ChannelConfig.CameraName, DateTime.Now));
                        TriggerRecordOnMotion();
                        MotionDetected = 1;
                    }
                    else if(RecordOnMotion && !motionFound && MotionDetected >= 0)
                    {
                        DeviceLog.Info("PerformMotionDetection", string.Format("End record on motion for camera {0} at {1}", ChannelConfig.CameraName, DateTime.Now));
                        TriggerRecordOnMotionEnd();
                        MotionDetected = -1;
                    }
                }
            }
        }

        protected void PerformMotionDetection(byte[] image, int videowidth, int videoheight, long timestamp, int downscalinWidth, int downscalingHeight)
        {
            // Channels are derived from the data length, e.g. 230400 bytes for 320 × 240 gives 3.
            var channels = image.Length / (videoheight * videowidth);
            CurrentImage.SetImage(image, videowidth, videoheight, channels);

            if (FirstFrameEver)
            {
                PerformMotionDetectionOnFirstFrame(videowidth, videoheight, timestamp, downscalinWidth, downscalingHeight);
                return;
            }

            // A size change marks the analyzer for rebuild and drops this frame; the next frame
            // takes the first-frame path.
            if ((OldSize.Height * OldSize.Width * channels) != image.Length)
            {
                FirstFrameEver = true;
                return;
            }

            PerformMotionDetectionForAnySingleFrame(timestamp);
        }

        public override void InternalRestart()
        {
            DeviceLog.Warn("InternalRestart", "Internal system need to be restartet. Please ignore shutting down messages until it return.");
            // Only marks the analyzer for rebuild; the next frame takes the first-frame path.
            FirstFrameEver = true;
            DeviceLog.Info("InternalRestart", "Should be restarting now.");
        }

        public override void EntityChanged()
        {
            base.EntityChanged();

            //do a restart here for a full refresh
            if (DeviceConfig.Enabled)
            {
                ReInitCam();
            }
            else
            {
                Dispose();
            }

            InternalRestart();
        }

        public override void Dispose()
        {
            // Clearing this first ends the worker loop and keeps OnRequestedImageSingleFrames from
            // starting a new worker.
            WorkingWithImages = false;

            base.Dispose();
        }
#endregion
    }
}
