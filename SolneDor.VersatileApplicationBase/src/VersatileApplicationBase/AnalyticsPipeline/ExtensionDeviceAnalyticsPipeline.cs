/*
 * Runs video analytics for each camera on uncompressed frames. Incoming frames go into a queue of
 * at most five, and a worker thread takes them one at a time. It scales each frame toward 320x240,
 * then runs motion detection, tampering detection and a scheduled reference-image comparison, as
 * far as the channel configuration enables them. Motion results drive region or full-frame
 * triggers with dead times and the start and end of record-on-motion. Tampering needs three
 * consecutive hits before it alerts, and a reference comparison signals an alert and later a
 * restored trigger. LoadEntity copies thresholds from the configuration, and FirstFrameEver forces
 * the motion analyzer to be rebuilt after a restart or a change of frame size.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.Media.ServerBasedMotionDetection;
using MotionDetectionResult = SolneDor.Media.ServerBasedMotionDetection.MotionDetectionResult;


namespace SolneDor.VersatileApplicationBase.AnalyticsPipeline
{
    public class ExtensionDeviceAnalyticsPipeline : ExtensionDevice
    {
        /// <summary>
        /// Copied from the camera's video source entity in Init. If the entity or its
        /// record-on-motion property can't be read, it stays false, and motion never starts or ends
        /// a recording.
        /// </summary>
        internal bool RecordOnMotionEnabled { get; private set; }


        /// <summary>
        /// Target size for analysis. Frames with more than 320*240 = 76800 pixels are resized to
        /// it, and GetDownScalingFactors divides by these sizes.
        /// </summary>
        static private readonly int MAX_IMAGE_WIDTH = 320;
        private static readonly int MAX_IMAGE_HEIGHT = 240;

        /// <summary>
        /// Replaced with a new instance by PerformMotionDetectionOnFirstFrame each time
        /// FirstFrameEver is set, so its size matches OldSize.
        /// </summary>
        protected MotionDetection Analyzer;
        /// <summary>
        /// Reused for every frame; PerformMotionDetection loads the current pixels into it before
        /// the analyzer reads it.
        /// </summary>
        protected FilterImage CurrentImage = new FilterImage();
        protected ReferenceImageComparison RefImageComparison;
        /// <summary>
        /// Percent value from the configuration, multiplied by 1000 to give the comparer's
        /// milli-percent threshold.
        /// </summary>
        protected int ThresholdRefImageComparison;
        /// <summary>
        /// -1 while no comparison result is available; set to the absolute difference count after
        /// each reference comparison.
        /// </summary>
        protected int DiffCount = -1;

        //Begin Tampering
        private TamperingDetectionEx _tampering;
        /// <summary>
        /// Frame time of the last interval comparison. Starting at MinValue makes the first
        /// interval check pass at once.
        /// </summary>
        private DateTime _imageCompareTimeSpanLastCompare = DateTime.MinValue;
        /// <summary>
        /// True between the start of a record-on-motion and its end, so each motion episode calls
        /// RecordOnMotion once and RecordOnMotionEnd once.
        /// </summary>
        private bool _motionDetected = false;

        /// <summary>
        /// Reused 3-channel buffer for greyscale frames, reallocated only when the frame size
        /// changes. Frames converted into it share it, so its contents change with the next such
        /// frame.
        /// </summary>
        private byte[] _tamperingTempImage = null;
        /// <summary>
        /// Tracks whether the background image is being built, so the start and done messages are
        /// each logged once per build.
        /// </summary>
        private bool _createTamperingBackground = false;
        /// <summary>
        /// Number of consecutive frames judged as tampering without an alert yet; an alert needs it
        /// to have reached 2.
        /// </summary>
        private int _tamperingAlertCounter = 0;

        /// <summary>
        /// Set when a reference comparison alerted, so that the next passing comparison sends the
        /// restored trigger once.
        /// </summary>
        private bool _referenceImageAlertTriggered = false;
        /// <summary>
        /// Set after a daily or weekly time window fired, so later frames in the same 30-second
        /// window don't fire again.
        /// </summary>
        private bool _blockTimeCompare = false;

        public ExtensionDeviceAnalyticsPipeline(IEntityAgent entityAgent, long id, bool initializeCam)
            : base(entityAgent, id, initializeCam)
        {
        }

        public override Error Init()
        {
            var retVal = base.Init();

            var videoSourceEntity = GetVideoSourceEntity();
            // A missing entity or property leaves RecordOnMotionEnabled as it was.
            if (videoSourceEntity?.RecordOnMotionProperty != null)
            {
                RecordOnMotionEnabled = videoSourceEntity.RecordOnMotionProperty.RecordOnMotionEnabled;
            }

            if (EntityAgent != null)
            {
                EntityAgent.SetReservedTickets(4);
            }
            return retVal;
        }
        /// <summary>
        /// Reads the camera entity named by DeviceConfig.CameraID. A failed lookup is only logged,
        /// and its ReturnValue is still returned. An exception is logged and gives null, which Init
        /// treats as having no record-on-motion setting.
        /// </summary>
        protected virtual VideoSourceEntity GetVideoSourceEntity()
        {
            try
            {
                var moResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(DeviceConfig.CameraID, null);
                if (moResult.Result != Error.OK)
                {
                    DeviceLog.Info(nameof(GetVideoSourceEntity), $"Failed to retrieve Camera Entity: {moResult.Result}");
                }

                return moResult.ReturnValue;
            }
            catch (Exception e)
            {
                DeviceLog.Info(nameof(GetVideoSourceEntity), "Exception: " + e);
            }

            return null;
        }

        /// <summary>
        /// Announces a trigger to the installation. An id of -1 from GetNextId means no ids are
        /// left, so the trigger is dropped with a warning.
        /// </summary>
        protected virtual void SignalEventMethod(long triggerId)
        {
            long id = InstallationManager.GetNextId(this.MyInstallationGuid);
            if (id == -1)
            {
                DeviceLog.Warn("SignalEventMethod", "Cannot send Trigger to Core. No Ids left.");
                return;
            }
            // The trigger carries the local wall-clock time, not the frame timestamp.
            TriggerForClient trigger = new TriggerForClient(id, triggerId, -1, DateTime.Now);
            SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).Announce(trigger);
        }

        /// <summary>
        /// Null when the device config is not a motion detection channel. WorkWithImage checks that
        /// type before any of the code that uses this runs.
        /// </summary>
        private VideoAnalysisMotionDetectionChannel ChannelConfig => this.DeviceConfig as VideoAnalysisMotionDetectionChannel;
        /// <summary>
        /// Applies configuration changes after the base load; on a base error nothing here runs.
        /// </summary>
        protected override Error LoadEntity()
        {
            var retVal = base.LoadEntity();

            if (retVal != Error.OK)
            {
                return retVal;
            }

            // The tampering detector lives across reloads. It is created on the first load and is
            // only reset when the settings require it.
            if (this._tampering == null)
            {
                this._tampering = new TamperingDetectionEx();
            }


            if (this.DeviceConfig is VideoAnalysisMotionDetectionChannel config)
            {
                // Turning tampering off discards the built background, so turning it on again
                // starts a new background image.
                if (!config.PerformTampering && this._tampering != null)
                {
                    this._tampering.Reset();
                }

                // A new threshold resets the detector and sets TamperingThresholdChanged. That
                // flag makes PerformTampering recount the white pixels of the reference image once
                // the background has been rebuilt.
                if (this._tampering != null && this._tampering.Threshold != config.ThresholdTamperingValueEx)
                {
                    this._tampering.Threshold = config.ThresholdTamperingValueEx;
                    this._tampering.TamperingThresholdChanged = true;
                    this._tampering.Reset();
                }

                this.ThresholdRefImageComparison = config.VARefImageCompareProperties.Threshold;
                // Cleared on reload, so an alert raised before the reload is never followed by a
                // restored trigger.
                this._referenceImageAlertTriggered = false;

                // Stream settings are pushed again only for an analytics pipeline entity that is
                // currently streaming I-frames only and has a grid object.
                if (this.CurrentStreamType == StreamMode.IFramesOnly && this.CameraGridObject != null &&
                    this.DeviceConfig.Type == EntityType.EntityAnalyticsPipeline)
                {
                    var streamingMode = config.UseIFramesOnly
                        ? StreamingMode.IFramesOnly
                        : StreamingMode.Full;

                    // Settings are sent and Play is called again only when the camera is playing;
                    // a stopped camera is left as it is.
                    if (this.CameraGridObject.IsPlaying)
                    {
                        // The same FPS and streaming mode are passed for all three settings slots.
                        this.CameraGridObject.MediaAgent.SetCamFpsforService(
                            new CamSettings<int>((int)this.DeviceConfig.CameraFPS, (int)this.DeviceConfig.CameraFPS, (int)this.DeviceConfig.CameraFPS),
                            new CamSettings<StreamingMode>(streamingMode, streamingMode, streamingMode));

                        this.CameraGridObject.Play();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Empty override: this device adds no device lists.
        /// </summary>
        protected override void AddDeviceLists()
        {
        }

        /// <summary>
        /// Producer side of the frame queue; compressed frames are ignored.
        /// </summary>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
        {
            if (!mediaFrame.IsUncompressedImage) 
            {
                return;
            }
            base.OnRequestedImageSingleFrames(mediaFrame);

            lock (ImageWorkerListLock)
            {
                ImageWorkerList.Add(mediaFrame);
                // Keeps at most five frames queued. The oldest is dropped, and the caller sleeps
                // 50 ms while holding the lock, which also holds off the worker.
                if (ImageWorkerList.Count > 5)
                {
                    ImageWorkerList.RemoveAt(0);
                    Thread.Sleep(50);
                }
            }

            // The worker is started once, on the first frame that arrives while WorkingWithImages
            // is true. Dispose clears that flag to end the loop.
            if (ImageWorker == null && WorkingWithImages)
            {
                ImageWorker = new Thread(ImageWorkingLoop)
                {
                    Name = $"Image worker {Id}"
                };
                ImageWorker.Start();
                DeviceLog.Info(nameof(OnRequestedImageSingleFrames), "Image worker started");
            }
        }

        /// <summary>
        /// Consumer side: it takes the oldest frame and processes it while still holding the queue
        /// lock, so the producer waits for each frame's analysis, including the 500 ms pauses in
        /// tampering. It polls every 10 ms when the queue is empty and exits once WorkingWithImages
        /// is false.
        /// </summary>
        private void ImageWorkingLoop()
        {
            while (WorkingWithImages)
            {
                if (ImageWorkerList.Count > 0)
                {
                    lock (ImageWorkerListLock)
                    {
                        var mediaFrame = ImageWorkerList[0];
                        ImageWorkerList.RemoveAt(0);
                        WorkWithImage(mediaFrame);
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
        /// True only for a motion detection channel with fast mode on.
        /// </summary>
        private bool GetFastMode() {
            bool retVal = false;
            VideoAnalysisMotionDetectionChannel videoAnalysisMotionDetectionChannel =
                    this.DeviceConfig as VideoAnalysisMotionDetectionChannel;
            if (videoAnalysisMotionDetectionChannel != null)
            {
                retVal = videoAnalysisMotionDetectionChannel.FastModeMotionDetection;
            }
            return retVal;
        }

        /// <summary>
        /// Sets integer downscale factors only when both dimensions exceed 320x240; otherwise the
        /// caller's values of 1 are kept. Landscape 1920x1080 gives width 1920/320 = 6 and height
        /// floor(1080/240) = 4. Portrait 1080x1920 swaps the divisors and gives width
        /// floor(1080/240) = 4 and height 1920/320 = 6.
        /// </summary>
        private void GetDownScalingFactors(int videoWidth, int videoHeight, ref int downscalingHeight, ref int downscalingWidth) {
            if (videoHeight > MAX_IMAGE_HEIGHT && videoWidth > MAX_IMAGE_WIDTH)
            {
                if (videoHeight > videoWidth)
                {
                    downscalingWidth = (int) Math.Floor(videoWidth / 240.0);
                    downscalingHeight = (int) Math.Floor(videoHeight / 320.0);
                }
                else
                {
                    downscalingWidth = (int) Math.Floor(videoWidth / 320.0);
                    downscalingHeight = (int)Math.Floor(videoHeight / 240.0);
                }
            }
        }


        /// <summary>
        /// Brings the frame to 3 bytes per pixel of greyscale for tampering and reference
        /// comparison, then shrinks it to 320x240 in fast mode. Returns false only when the data
        /// length fits neither 1 nor 3 bytes per pixel.
        /// </summary>
        private bool PrepareTamperingAndReferenceImaging(ref MediaFrame mediaFrame)
        {
            // 3 bytes per pixel is treated as BGR and converted within the same array, so the
            // length stays width*height*3. A failed conversion is logged, but processing goes on.
            if (mediaFrame.DataLength == mediaFrame.Height * mediaFrame.Width * 3)
            {
                // is 3-Channel-BGR convert to greyscale
                if (!ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height))
                {
                    DeviceLog.Error(nameof(PrepareTamperingAndReferenceImaging), "conversion to GreyScale was not possible ");
                }
            }
            else
            {
                // 1 byte per pixel is greyscale. It is copied into the 3-channel layout that the
                // tampering and reference checks expect.
                if (mediaFrame.DataLength == mediaFrame.Width * mediaFrame.Height)
                {
                    // is 1-Channel-Grayscale convert to 3-Channel
                    if (this._tamperingTempImage == null || this._tamperingTempImage.Length != mediaFrame.Width * mediaFrame.Height * 3)
                    {
                        this._tamperingTempImage = new byte[mediaFrame.Width * mediaFrame.Height * 3];
                    }
                    ImageProcessing.ConvertArrayFromGreySingleToGrey3Channel(mediaFrame.DataArray, this._tamperingTempImage, mediaFrame.Width, mediaFrame.Height);
                    // From here the frame points at the shared temp buffer, not at its own data.
                    mediaFrame.DataArray = this._tamperingTempImage;
                }
                else
                {
                    DeviceLog.Error(nameof(PrepareTamperingAndReferenceImaging), "image length does not match width and height");
                    return false;
                }
            }

            // Only fast mode resizes here, because outside fast mode WorkWithImage has already
            // resized larger frames. Example: 640x480, which is 307200 pixels, becomes 320x240.
            if (this.GetFastMode() && mediaFrame.Width * mediaFrame.Height > 76800)
            {
                mediaFrame.DataArray = ImageProcessing.ResizeByteArray(mediaFrame.DataArray, mediaFrame.Width,
                mediaFrame.Height, MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT, 3);
                mediaFrame.Width = MAX_IMAGE_WIDTH;
                mediaFrame.Height = MAX_IMAGE_HEIGHT;
            }

            return true;
        }

        /// <summary>
        /// Processes one dequeued frame for a motion detection channel; any other config does
        /// nothing.
        /// </summary>
        protected void WorkWithImage(MediaFrame mediaFrame)
        {
            if (this.DeviceConfig is VideoAnalysisMotionDetectionChannel)
            {
                // During a restart, frames are skipped and the tampering background is discarded.
                if (this.RestartInProgress)
                {
                    if (this._tampering != null)
                    {
                        this._tampering.Reset();
                    }
                    return;
                }

                // Factors of 1 mean the analyzer does no downscaling.
                int downScalingHeight = 1, downScalingWidth = 1;

                // Fast mode without the Gauss filter keeps the full frame and lets the analyzer
                // downscale by integer factors. Otherwise, frames over 320*240 pixels are resized
                // before any analysis.
                if (this.GetFastMode() && !this.ChannelConfig.ActivateGaussFilter)
                {
                    this.GetDownScalingFactors(mediaFrame.Width, mediaFrame.Height,
                        ref downScalingHeight, ref downScalingWidth);
                }
                else
                {
                    if (mediaFrame.Width * mediaFrame.Height > 76800)
                    {
                        ImageProcessing.ResizeMediaFrameWithoutCopy(ref mediaFrame, MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);
                    }
                }

                // Motion detection runs first, on the frame as it is before
                // PrepareTamperingAndReferenceImaging rewrites its pixels to greyscale.
                if (this.ChannelConfig.PerformMotiondetection)
                {
                    PerformMotionDetection(mediaFrame.DataArray, mediaFrame.Width,
                        mediaFrame.Height, mediaFrame.TimeStamp, downScalingWidth, downScalingHeight);
                }

                if (this.ChannelConfig.PerformTampering || this.ChannelConfig.PerformAutomaticReferenceImageCheck)
                {
                    // Both checks share the preparation; a frame of unexpected size skips both.
                    if (!this.PrepareTamperingAndReferenceImaging(ref mediaFrame))
                    {
                        return;
                    }
                    if (this.ChannelConfig.PerformTampering)
                    {
                        this.PerformTampering(mediaFrame);
                    }

                    if (this.ChannelConfig.PerformAutomaticReferenceImageCheck)
                    {
                        this.PerformAutomaticReferenceImageComparison(mediaFrame);
                    }
                }
            }
        }

        /// <summary>
        /// The frame must already hold 3 bytes per pixel that match its size.
        /// </summary>
        protected void PerformTampering(MediaFrame mediaFrame)
        {
            if (mediaFrame.DataArray == null ||
                mediaFrame.DataArray.Length < 1 ||
                mediaFrame.DataArray.Length != mediaFrame.Width * mediaFrame.Height * 3)
            {
                return;
            }


            if (this._tampering == null)
            {
                this._tampering = new TamperingDetectionEx();
            }

            // A missing reference, or one of another size such as after a resolution change,
            // restarts the creation of the background.
            if (this._tampering.ReferenceImage == null || this._tampering.ReferenceImage.Length != mediaFrame.DataArray.Length)
            {
                this._tampering.Reset();
            }

            // Returns true while the detector is still building its background image; analysis
            // starts only once it returns false.
            if (this._tampering.CreateTamperingBgImage(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height))
            {
                if (!this._createTamperingBackground)
                {
                    DeviceLog.Info("Tampering ", "Start creating background image for camera: " + this.CameraGridObject.DeviceDefinition.Name);
                }
                this._createTamperingBackground = true;
            }
            else
            {
                if (this._createTamperingBackground)
                {
                    DeviceLog.Info("Tampering ", "Done creating background image for camera: " + this.CameraGridObject.DeviceDefinition.Name);
                    this._createTamperingBackground = false;
                }

                byte[] edgeImage;
                int countPixel;
                //Calculate pixel sum if threshold has changed
                edgeImage = this._tampering.GetEdgeImageNormalized(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height);
                if (this._tampering.TamperingThresholdChanged)
                {
                    countPixel = ImageProcessing.CountWhitePixel(this._tampering.ReferenceImage);
                    this._tampering.CountPixelRefImage = countPixel;
                    this._tampering.TamperingThresholdChanged = false;
                }

                // The out value test names the case used and is only logged.
                var isTampering = this._tampering.AnalyzeImages(edgeImage, this._tampering.ReferenceImage, out countPixel, mediaFrame.Width, mediaFrame.Height, out var test);
                // Alerts on the third consecutive tampering frame: the counter goes 0→1, then 1→2,
                // and the next positive frame, with the counter at 2, signals the trigger, starts
                // record-on-motion and resets the detector so that a new background is built.
                if (isTampering && this._tamperingAlertCounter >= 2)
                {
                    this.SignalEventMethod(this.ChannelConfig.TriggerTampering);
                    this.CameraGridObject.RecordOnMotion();
                    this._tampering.Reset();
                    this._tamperingAlertCounter = 0;

                    if (this.CameraGridObject != null && this.CameraGridObject.DeviceDefinition != null)
                    {
                        DeviceLog.Info("Tampering ", $"Alert from camera: {this.CameraGridObject.DeviceDefinition.Name}");
                    }
                    DeviceLog.Info("Tampering ", $" {Math.Round(this._tampering.DiffPixelCountPercent, 2)} %");
                    DeviceLog.Info("Tampering ", $"Used case: {test}");
                }
                else if (isTampering && this._tamperingAlertCounter < 2)
                {
                    this._tamperingAlertCounter++;
                    // Each hit that is not yet confirmed pauses the worker thread for 500 ms,
                    // which spreads the next checks out in time.
                    System.Threading.Thread.Sleep(500);
                }
                else if (!isTampering)
                {
                    // Any frame without tampering restarts the count.
                    this._tamperingAlertCounter = 0;
                }
            }
        }

        /// <summary>
        /// Runs only when the schedule in CheckElapsedTime fires. Every alerting run signals
        /// TriggerID; the first run without an alert after an alert signals TriggerRestoredID once.
        /// </summary>
        protected void PerformAutomaticReferenceImageComparison(MediaFrame mediaFrame)
        {
            if (this.CheckElapsedTime(mediaFrame.TimeStamp))
            {
                this.InitRefImageComparison();
                // The configured percent becomes milli-percent, so 5 becomes 5000. Values above
                // 100% are only logged, not clamped.
                this.RefImageComparison.ThresholdMilliPercent = this.ThresholdRefImageComparison * 1000;
                if (this.RefImageComparison.ThresholdMilliPercent > 100000)
                {
                    DeviceLog.Info(nameof(this.PerformAutomaticReferenceImageComparison), "ThresholdMillipercent is bigger than 100 %: " + this.RefImageComparison.ThresholdMilliPercent);
                }
                // Held at -1 while the analysis runs, then replaced by the absolute difference
                // count.
                this.DiffCount = -1;

                var mustSignalAlert = this.RefImageComparison.AnalyzeEqual(mediaFrame);

                this.DiffCount = this.RefImageComparison.DiffCountAbsolute;

                if (mustSignalAlert)
                {
                    this.SignalEventMethod(this.ChannelConfig.VARefImageCompareProperties.TriggerID);
                    this._referenceImageAlertTriggered = true;
                    return;
                }

                if (this._referenceImageAlertTriggered)
                {
                    this.SignalEventMethod(this.ChannelConfig.VARefImageCompareProperties.TriggerRestoredID);
                    this._referenceImageAlertTriggered = false;
                }
            }
        }
        /// <summary>
        /// Created on first use, from the grid object's light entity, and kept after that.
        /// </summary>
        protected virtual void InitRefImageComparison()
        {
            if (this.RefImageComparison == null)
            {
                this.RefImageComparison = new ReferenceImageComparison(this.CameraGridObject.LightEntity);
            }
        }

        /// <summary>
        /// Decides from the frame timestamp, not the wall clock, whether a reference comparison
        /// runs now. Any mode not handled below returns false.
        /// </summary>
        protected bool CheckElapsedTime(long timestamp)
        {
            switch (ChannelConfig.VARefImageCompareProperties.ExecutionMode)
            {
                case ExecuteModeEnum.Interval:
                    var currentImageCompareTime = TimeConversion.LongToDateTime(timestamp);
                    // Interval mode fires when the configured number of minutes has passed since
                    // the last comparison; an interval of 0 or less turns it off. Example: with an
                    // interval of 60 and the last run at 10:00, a frame at 10:59 gives false, and
                    // a frame at 11:00 gives true and becomes the new last time.
                    if ((currentImageCompareTime - this._imageCompareTimeSpanLastCompare).TotalMinutes >= ChannelConfig.VARefImageCompareProperties.ExecutionIntervalMinutes &&
                        ChannelConfig.VARefImageCompareProperties.ExecutionIntervalMinutes > 0)
                    {
                        DeviceLog.Info(nameof(this.CheckElapsedTime), "Check was true. ImageComparison started!");
                        this._imageCompareTimeSpanLastCompare = currentImageCompareTime;
                        return true;
                    }
                    break;
                case ExecuteModeEnum.Daily:
                    {
                        return this.CompareDayTime(this.ChannelConfig.VARefImageCompareProperties.ExecutionTimePointDaily, timestamp);
                    }

                case ExecuteModeEnum.Weekly:
                    {
                        // Weekly mode runs on the selected weekdays, and on other days when the
                        // holiday option is on and a linked calendar marks the date as a holiday.
                        // For the mapping, Sunday (DayOfWeek 0) becomes (0+6)%7 = 6 and Monday (1)
                        // becomes 0.
                        var weekdays = this.ChannelConfig.VARefImageCompareProperties.WeekDayList;
                        var imageTime = TimeConversion.LongToDateTime(timestamp);

                        // Get Weekday of action (Monday(0) to Sunday(6))
                        var activeWeekday = ((int)imageTime.DayOfWeek + 6) % 7;

                        // Check if weekday can be executed
                        if (weekdays.Alldays[activeWeekday])
                        {
                            return this.CompareDayTime(this.ChannelConfig.VARefImageCompareProperties.ExecutionTimePointWeekly, timestamp);
                        }
                        else
                        {
                            // Check calendar entries only if "Perform on holiday" option is switched on.
                            MethodResult<List<Calendar>> moResult = this.EntityAgent.GetHeavyweightEntitiesByType<Calendar>(EntityType.EntityCalender);
                            // If the calendars can't be loaded, the day is not run.
                            if (moResult.Result == SolneDor.Base.Error.OK)
                            {
                                var calendars = moResult.ReturnValue;

                                // Calendar ids not found among the loaded calendars are skipped;
                                // one matching holiday is enough.
                                if (weekdays.CalendarIds.Select(id => calendars.Find(c => c.ID == id))
                                    .Any(calendar => calendar != null && calendar.IsHolidate(imageTime) && weekdays.Holiday))
                                {
                                    return this.CompareDayTime(this.ChannelConfig.VARefImageCompareProperties.ExecutionTimePointWeekly, timestamp);
                                }
                            }
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Fires once per day inside a 30-second window that starts at the configured time of day.
        /// For 08:00:00, the first frame between 08:00:00 and 08:00:30 returns true, later frames
        /// in the window return false, and the first frame outside the window clears the block. If
        /// no frame arrives in the window, that run is missed. Daily and weekly mode share the
        /// block flag.
        /// </summary>
        private bool CompareDayTime(DateTime timeDay, long timestamp)
        {
            var timeSpan = timeDay.TimeOfDay.TotalSeconds;
            var currentTime = TimeConversion.LongToDateTime(timestamp).TimeOfDay.TotalSeconds;

            if (currentTime >= timeSpan && currentTime <= timeSpan + 30)
            {
                if (this._blockTimeCompare)
                {
                    return false;
                }

                this._blockTimeCompare = true;
                return true;
            }

            this._blockTimeCompare = false;
            return false;
        }

        /// <summary>
        /// Builds a fresh analyzer for the current size and seeds it with CurrentImage; CLAHE
        /// follows the fast mode setting. It records OldSize and clears FirstFrameEver, so later
        /// frames take the per-frame path.
        /// </summary>
        private bool PerformMotionDetectionOnFirstFrame(int videoWidth, int videoHeight, long timestamp, int downscalingWidth, int downscalingHeight)
        {
            bool bCLAHE = false;
            if (this.DeviceConfig is VideoAnalysisMotionDetectionChannel videoAnalysisMotionDetectionChannel)
            {
                bCLAHE = videoAnalysisMotionDetectionChannel.FastModeMotionDetection;
            }

            // always create new instance
            this.Analyzer = new MotionDetection(videoWidth, videoHeight, bCLAHE, downscalingWidth, downscalingHeight, timestamp);
            bool bGauss = false;
            if (this.DeviceConfig is VideoAnalysisMotionDetectionChannel videoAnalysisMotionDetectionChannelGauss)
            {
                bGauss = videoAnalysisMotionDetectionChannelGauss.ActivateGaussFilter;
            }

            this.Analyzer.Init(this.CurrentImage, bGauss);

            if (this.DeviceConfig is VideoAnalysisMotionDetectionChannel videoAnalysisMotionDetectionChannelMotionDetection)
            {
                // With no regions configured there is a single full-frame region, which is why
                // PerformMotionDetectionForAnySingleFrame reads only result 0 in that case.
                if (videoAnalysisMotionDetectionChannelMotionDetection.Regions.Count <= 0)
                {
                    this.Analyzer.AddRegion(videoAnalysisMotionDetectionChannelMotionDetection.FullFrame);
                }
                else
                {
                    foreach (var region in videoAnalysisMotionDetectionChannelMotionDetection.Regions)
                    {
                        this.Analyzer.AddRegion(region);
                    }
                }
            }

            // Apply Region Definitions
            var results = this.Analyzer.Apply(this.CurrentImage, timestamp, bGauss);
            var detectionResults = new MotionDetectionResult[results.Length];
            TrackingDataContainer trackingDataContainer = new TrackingDataContainer(timestamp);

            for (int i = 0; i < results.Length; i++)
            {
                detectionResults[i] = results[i].Item1;
                try
                {
                    var trackingData = results[i].Item1.GetTrackingData();
                    trackingDataContainer.MotionDetection.Add(trackingData);
                }
                catch (Exception ex)
                {
                    this.DeviceLog.Info(nameof(this.PerformMotionDetection), "Add results: " + ex.Message);
                }

            }
            this.OldSize = new Size(videoWidth, videoHeight);
            this.FirstFrameEver = false;

            return true;
        }

        /// <summary>
        /// Exceptions from the grid object are logged, so the caller still updates _motionDetected.
        /// </summary>
        private void TriggerRecordOnMotion()
        {
            try
            {
                this.CameraGridObject.RecordOnMotion();
            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(this.PerformMotionDetection), ex.Message);
            }
        }

        /// <summary>
        /// Same handling as TriggerRecordOnMotion, for the end of the recording.
        /// </summary>
        private void TriggerRecordOnMotionEnd()
        {
            try
            {
                this.CameraGridObject.RecordOnMotionEnd();
            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(this.PerformMotionDetection), ex.Message);
            }
        }

        /// <summary>
        /// Runs the analyzer on CurrentImage, sends tracking data for the results, then turns the
        /// results into triggers and record-on-motion edges. Without a motion detection channel
        /// config, only the tracking data is sent.
        /// </summary>
        private void PerformMotionDetectionForAnySingleFrame(long timestamp)
        {
            bool bGauss = false;
            if (this.ChannelConfig != null)
            {
                bGauss = this.ChannelConfig.ActivateGaussFilter;
            }

            var results = this.Analyzer.Apply(this.CurrentImage, timestamp, bGauss);

            // Check for message generation
            var detectionResults = new MotionDetectionResult[results.Length];
            TrackingDataContainer trackingDataContainer = new TrackingDataContainer(timestamp);
            for (int i = 0; i < results.Length; i++)
            {
                detectionResults[i] = results[i].Item1;
                // A result whose tracking data fails is logged and left out of the container; the
                // others are still sent.
                try
                {
                    var trackingData = results[i].Item1.GetTrackingData();
                    trackingDataContainer.MotionDetection.Add(trackingData);
                }
                catch (Exception ex)
                {
                    this.DeviceLog.Info(nameof(this.PerformMotionDetection), "Add results: " + ex.Message);
                }

            }

            // Tracking data is sent on every analyzed frame, even when no result is over the
            // threshold.
            SendTrackingData(trackingDataContainer);


            if (this.ChannelConfig != null)
            {
                // With no regions the analyzer has only the full-frame region, so result 0
                // decides.
                if (this.ChannelConfig.Regions.Count == 0)
                {
                    if (detectionResults.Length != 0 && detectionResults[0].OverThreshold)
                    {
                        // Recording starts only on the change from no motion to motion.
                        if (this.RecordOnMotionEnabled && !this._motionDetected)
                        {
                            this.DeviceLog.Info(nameof(this.PerformMotionDetection), $"Call record on motion for camera {this.ChannelConfig.CameraName} and Fullframe at {DateTime.Now}");
                            this.TriggerRecordOnMotion();
                            this._motionDetected = true;
                        }

                        // The dead time limits triggers. With DeadTimeSeconds at 10 and LastAlert
                        // at 12:00:00, more than 10 seconds must pass, so the next trigger comes
                        // after 12:00:10 at the earliest. LastAlert uses the wall clock, not the
                        // frame time.
                        if ((DateTime.Now - this.ChannelConfig.FullFrame.LastAlert).TotalSeconds >
                            this.ChannelConfig.FullFrame.DeadTimeSeconds)
                        {
                            this.ChannelConfig.FullFrame.LastAlert = DateTime.Now;

                            this.SignalEventMethod(this.ChannelConfig.FullFrame.TriggerId);
                        }
                    }
                    else
                    {
                        // Recording ends only on the change from motion to no motion.
                        if (this.RecordOnMotionEnabled && this._motionDetected)
                        {
                            this.DeviceLog.Info(nameof(this.PerformMotionDetection), $"End record on motion for camera {this.ChannelConfig.CameraName} and Fullframe at {DateTime.Now}");
                            this.TriggerRecordOnMotionEnd();
                            this._motionDetected = false;
                        }
                    }
                }
                else
                {
                    bool oneRegionOverThreshold = false;
                    // Result i belongs to Regions[i]. Each region has its own dead time and
                    // trigger, and results beyond the region count are logged.
                    for (int i = 0; i < detectionResults.Length; i++)
                    {
                        if (i < this.ChannelConfig.Regions.Count)
                        {
                            if (detectionResults[i].OverThreshold)
                            {
                                oneRegionOverThreshold = true;
                                if ((DateTime.Now - this.ChannelConfig.Regions[i].LastAlert).TotalSeconds > 
                                    this.ChannelConfig.Regions[i].DeadTimeSeconds)
                                {
                                    this.ChannelConfig.Regions[i].LastAlert = DateTime.Now;
                                    this.SignalEventMethod(this.ChannelConfig.Regions[i].TriggerId);
                                }
                            }
                        }
                        else
                        {
                            this.DeviceLog.Error("No Region for this result found.");
                        }
                    }

                    // Recording follows all regions together: it starts when any region is over
                    // the threshold and ends when none is.
                    if (this.RecordOnMotionEnabled & oneRegionOverThreshold && !this._motionDetected)
                    {
                        this.DeviceLog.Info(nameof(this.PerformMotionDetection), $"Call record on motion for camera {this.ChannelConfig.CameraName} at {DateTime.Now}");
                        this.TriggerRecordOnMotion();
                        this._motionDetected = true;
                    }
                    else if (this.RecordOnMotionEnabled && !oneRegionOverThreshold && this._motionDetected)
                    {
                        this.DeviceLog.Info(nameof(this.PerformMotionDetection), $"End record on motion for camera {this.ChannelConfig.CameraName} at {DateTime.Now}");
                        this.TriggerRecordOnMotionEnd();
                        this._motionDetected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Loads the frame into CurrentImage, then either builds the analyzer or analyzes the
        /// frame. bytesPerPixel comes from integer division: 320x240 with 230400 bytes gives 3. A
        /// size or format that differs from OldSize only sets FirstFrameEver, so that frame is not
        /// analyzed and the next one rebuilds the analyzer.
        /// </summary>
        protected void PerformMotionDetection(byte[] image, int videoWidth, int videoHeight, long timestamp, int downscalingWidth, int downscalingHeight)
        {
            int bytesPerPixel = image.Length / (videoHeight * videoWidth);

            this.CurrentImage.SetImage(image, videoWidth, videoHeight, bytesPerPixel);

            if (this.FirstFrameEver)
            {
                this.PerformMotionDetectionOnFirstFrame(videoWidth, videoHeight, timestamp, downscalingWidth, downscalingHeight);
            }
            else
            {
                if (this.OldSize.Height * this.OldSize.Width * bytesPerPixel != image.Length)
                {
                    this.FirstFrameEver = true;
                }
                else
                {
                    this.PerformMotionDetectionForAnySingleFrame(timestamp);
                }
            }
        }

        /// <summary>
        /// Only clears the motion state, so the next motion starts a recording again; no record end
        /// is sent.
        /// </summary>
        public override void RecoverVideoSignal()
        {
            this._motionDetected = false;
        }

        /// <summary>
        /// Sets FirstFrameEver so that the next processed frame rebuilds the motion analyzer.
        /// </summary>
        public override void InternalRestart()
        {
            DeviceLog.Warn("InternalRestart", "Internal system need to be restarted. Please ignore shutting down messages until it return.");
            this.FirstFrameEver = true;
            DeviceLog.Info("InternalRestart", "Should be restarting now.");
        }
        
        /// <summary>
        /// An enabled device initialises its camera again, and a disabled one is disposed, which
        /// stops the image worker. In either case the analyzer is rebuilt on the next frame.
        /// </summary>
        internal override void EntityChanged()
        {
            base.EntityChanged();
            if (this.DeviceConfig.Enabled)
            {
                this.ReInitCam();
            }
            else
            {
                this.Dispose();
            }
            this.InternalRestart();
        }

        /// <summary>
        /// Clearing WorkingWithImages first ends ImageWorkingLoop after its current iteration; the
        /// worker is not waited for.
        /// </summary>
        public override void Dispose()
        {
            WorkingWithImages = false;
            base.Dispose();
        }

    }
}
