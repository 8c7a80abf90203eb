/*
 * Exports archived camera recordings for a list of time ranges into one video file, and reports
 * progress and the final state through a status callback. StartAsync builds setup data from the
 * first range's camera and then takes one of two paths. One path copies raw MxPEG/MJPEG payloads
 * straight into an .mxg file. The other runs an analysis pass that corrects each range and
 * collects stream formats, then an encoding pass that feeds every frame to a render facade. For
 * each range, RequestFrames starts an archive request and waits on a shared AutoResetEvent that
 * the frame callbacks set on the last frame, while a one-shot timer restarted on every frame
 * reports a timeout. Every failure or cancel goes through SetExportStatus, which cancels the
 * shared token so waits and loops end, and Cleanup disposes the facade, timer, token and file at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Export.Extensions;
using SolneDor.Export.Interfaces;
using SolneDor.Export.Interfaces.Avi;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.Media.Interfaces.ImageProcessor;
using SolneDor.Media.ImageProcessor;
using Timer = System.Timers.Timer;

namespace SolneDor.Export.Avi
{
    public class AviExportHandler : IAviExportHandler
    {
        #region Fields

        /// <summary>
        /// Limit in milliseconds for polling a camera until it is ready. Polling runs in steps of
        /// 300 ms, so the wait throws on the 34th step, when the elapsed total reaches 10200.
        /// </summary>
        private const int MAXIMUM_FRAME_WAIT_TIME = 10000;

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IAviExportSettings _settings;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly List<IImageProcessor> _imageProcessors;
        /// <summary>
        /// Shared by every range: the frame callbacks set it on the last frame and RequestFrames
        /// awaits it. Because it is auto-reset, one signal releases exactly one wait, so each range
        /// waits for its own last frame.
        /// </summary>
        private readonly AutoResetEvent _requestWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Created in StartAsync. SetExportStatus cancels it on a Failed or Canceled status, which
        /// ends the pending wait and makes the range loops return false.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private IRenderFacade _renderFacade;
        private FileStream _fileStream;
        /// <summary>
        /// Set only on the .mxg path; WriteMxPegFrame opens the output file under this name.
        /// </summary>
        private string _mxgFilename;
        private int _framesForAnalyzerReceived;
        /// <summary>
        /// Counts the frames of the current range during an encoding pass. After all ranges, the
        /// pass overwrites it with the total, which StartAsync uses to choose between Finished and
        /// "no data".
        /// </summary>
        private int _framesForEncodingReceived;
        /// <summary>
        /// These three fields feed progress: SetExportStatus adds the durations of completed ranges
        /// to the distance from the current range start to the last encoded frame.
        /// </summary>
        private long _timeStampCurrentStart;
        private long _timeStampCurrentPosition;
        private long _totalExportedDuration;
        private bool _isCanceled;
        /// <summary>
        /// One-shot watchdog (StartAsync sets AutoReset to false). It is restarted on every frame
        /// and raises a timeout failure if no frame arrives within RequestTimeout.
        /// </summary>
        private Timer _timer = new Timer();

        #endregion

        #region IAviExportHandler Members

        /// <summary>
        /// Image processors are optional. An empty list means no privacy mask, dewarping, tracking
        /// or rotation settings are taken from them.
        /// </summary>
        public AviExportHandler(IAviExportSettings settings, List<IImageProcessor> imageProcessors = null)
        {
            _settings = settings ?? throw new ArgumentNullException("settings");
            _imageProcessors = imageProcessors ?? new List<IImageProcessor>();
        }

        /// <summary>
        /// Runs the whole export and never rethrows: failures become a Failed status, and Cleanup
        /// runs in every case afterwards.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                SetExportStatus(new AviExportSummary(ExportStatus.Running));

                _stopwatch.Start();

                _timer.Elapsed += OnTimerElapsed;
                // The interval is read only here, so RequestTimeout must be set before starting.
                _timer.Interval = RequestTimeout.TotalMilliseconds;
                _timer.AutoReset = false;

                _cancellationTokenSource = new CancellationTokenSource();

                // Setup data comes from the first range's camera and may rename the target to
                // .mxg, which selects the branch below.
                var exportVideoSetupData = CreatExportVideoSetupData(_settings);

                // EndsWith ignores case, so "CLIP.MXG" also takes the raw path. That path needs no
                // analysis, render facade or scaling.
                if (exportVideoSetupData.ExportFilename.EndsWith("mxg", true, CultureInfo.InvariantCulture))
                {
                    _mxgFilename = exportVideoSetupData.ExportFilename;
                    // A false result means the token was canceled. Whoever canceled has already
                    // reported the status, so this method just returns and lets finally clean up.
                    if (!await EncodeMxgExportFrames().ConfigureAwait(false))
                    {
                        return;
                    }
                }
                else
                {
                    // The analysis pass must run first. It corrects each range's start and stop
                    // times and collects the stream sizes, codecs and audio parameters that the
                    // render facade is built from.
                    if (!await AnalyzeFrames(exportVideoSetupData).ConfigureAwait(false))
                    {
                        return;
                    }

                    // Runs between the passes because it depends on sample sizes gathered by
                    // analysis and must be set before EncodeFrames creates the render facade.
                    SetHighestResolution(exportVideoSetupData);

                    if (!await EncodeFrames(exportVideoSetupData).ConfigureAwait(false))
                    {
                        return;
                    }

                    // Reached only after all ranges completed; Cleanup later stops and disposes
                    // the facade.
                    _renderFacade.SoftStop();
                }

                // Both encoding passes sum the counts of all ranges, so an export is "no data" only
                // when no range had frames.
                var summary = _framesForEncodingReceived > 0 ? new AviExportSummary(ExportStatus.Finished) { ExportedFrames = _framesForEncodingReceived }
                                  :
                                      new AviExportSummary(new Exception("No video data available for given time range"));
                SetExportStatus(summary);
                _stopwatch.Stop();
            }
            catch (TaskCanceledException)
            {
                // A canceled wait that surfaces as TaskCanceledException is only logged; the
                // Canceled or Failed status that caused it has already been reported.
                Log.Info("StartAsync", "Task was cancelled.");
            }
            catch (Exception ex)
            {
                // Any other exception, such as a camera initialization timeout or a range with no
                // recording, is reported as Failed, which also cancels the token.
                SetExportStatus(new AviExportSummary(ex));
            }
            finally
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Requests every range once with the analyzer frame types to learn stream formats.
        /// currentOffset is the summed duration of earlier ranges plus the first range's start
        /// minus this range's start. For the first range it is 0. For a second range starting at
        /// 5000, after a first range starting at 1000 with duration 500, it is 500 + 1000 - 5000 =
        /// -3500.
        /// </summary>
        private async Task<bool> AnalyzeFrames(ExportVideoSetupData exportVideoSetupData)
        {
            long offset = 0;
            foreach (var cameraSettings in _settings.ExportCameraSettings)
            {
                var cameraGridObject = await CreateCameraGridObject(cameraSettings).ConfigureAwait(false);

                // Moves this range to the nearest recorded frames before requesting. The settings
                // object is changed in place, so the encoding pass later uses the corrected times.
                CorrectTimeStamps(cameraGridObject, cameraSettings);

                var timestamp = _settings.ExportCameraSettings.First().StartTime;

                var currentOffset = offset + timestamp - cameraSettings.StartTime;

                try
                {
                    await RequestFrames(cameraGridObject, frame => ReceiveFrameForAnalyzerCallback(cameraSettings, exportVideoSetupData, frame, currentOffset), GetAnalyzerVideoMediaTypes(), cameraSettings.StartTime, cameraSettings.StopTime).ConfigureAwait(false);
                }
                finally
                {
                    // Disposed even when the request throws, so a failed range does not leave an
                    // open camera.
                    DisposeCameraGridObject(cameraGridObject);
                }
                offset += cameraSettings.Duration;
                // Checked only after a range finishes. A cancellation during a range ends its
                // wait, and the loop stops here.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates the render facade, then requests each range with the full frame types and feeds
        /// every frame to WriteAviFrame. The per-range counter is reset before each request and
        /// summed into framesEncoded; ranges with 120 and 80 frames leave
        /// _framesForEncodingReceived at 200.
        /// </summary>
        private async Task<bool> EncodeFrames(ExportVideoSetupData exportVideoSetupData)
        {
            _framesForEncodingReceived = 0;
            _renderFacade = CreateRenderFacade(exportVideoSetupData);
            var framesEncoded = 0;

            foreach (var cameraSettings in _settings.ExportCameraSettings)
            {
                // Progress for this range is measured from its start, which CorrectTimeStamps
                // already moved to a recorded frame during analysis.
                _timeStampCurrentStart = cameraSettings.StartTime;

                var cameraGridObject = await CreateCameraGridObject(cameraSettings).ConfigureAwait(false);

                _framesForEncodingReceived = 0;
                try
                {
                    await RequestFrames(cameraGridObject, frame => ReceiveFramesForEncodingCallback(cameraSettings, cameraGridObject, WriteAviFrame, frame), GetMediaTypes(), cameraSettings.StartTime, cameraSettings.StopTime);
                }
                finally
                {
                    DisposeCameraGridObject(cameraGridObject);
                }
                framesEncoded += _framesForEncodingReceived;
                // Adding the range duration only after the range completes keeps TotalPosition
                // growing steadily across ranges.
                _totalExportedDuration += cameraSettings.Duration;
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }
            }
            _framesForEncodingReceived = framesEncoded;
            return true;

        }

        /// <summary>
        /// Same loop as EncodeFrames but without a render facade: frames go to WriteMxPegFrame,
        /// which writes raw payloads. CorrectTimeStamps is not called on this path, so ranges keep
        /// their requested start times.
        /// </summary>
        private async Task<bool> EncodeMxgExportFrames()
        {
            var framesEncoded = 0;
            foreach (var cameraSettings in _settings.ExportCameraSettings)
            {
                _timeStampCurrentStart = cameraSettings.StartTime;

                var cameraGridObject = await CreateCameraGridObject(cameraSettings).ConfigureAwait(false);

                _framesForEncodingReceived = 0;
                try
                {
                    await RequestFrames(cameraGridObject, frame => ReceiveFramesForEncodingCallback(cameraSettings, cameraGridObject, WriteMxPegFrame, frame), GetMediaTypes(), cameraSettings.StartTime, cameraSettings.StopTime);
                }
                finally
                {
                    DisposeCameraGridObject(cameraGridObject);
                }
                framesEncoded += _framesForEncodingReceived;
                _totalExportedDuration += cameraSettings.Duration;
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }
            }
            _framesForEncodingReceived = framesEncoded;
            return true;

        }

        /// <summary>
        /// Stop followed by Start restarts the full interval, so the timeout measures the gap
        /// between frames, not the total run time.
        /// </summary>
        private void RestartTimer()
        {
            // After Cleanup the timer is null, so late callbacks do nothing here.
            _timer?.Stop();
            _timer?.Start();
        }

        private void StopTimer()
        {
            _timer?.Stop();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            // Reported as Failed, so SetExportStatus cancels the token and the pending
            // RequestFrames wait ends.
            SetExportStatus(new AviExportSummary(new Exception("Timeout while processing frames -> Cancel export")));
        }

        /// <summary>
        /// Receives every summary, including a Running one per encoded frame. It is called on
        /// whichever thread reports, including the timer's thread-pool thread.
        /// </summary>
        public Action<IExportSummary> StatusChanged { private get; set; }

        public void Cancel()
        {
            _isCanceled = true;
            // A Canceled status cancels the token, so the current range wait ends and StartAsync
            // returns without a Finished summary.
            SetExportStatus(new AviExportSummary(ExportStatus.Canceled));
        }

        public bool IsCanceled()
        {
            return _isCanceled;
        }

        /// <summary>
        /// Defaults to 10 seconds; copied into the timer interval when StartAsync begins.
        /// </summary>
        public TimeSpan RequestTimeout { get; set; } = new TimeSpan(0, 0, 0, 10);

        public void Dispose()
        {
            Cleanup();
        }

        /// <summary>
        /// Each resource is null-checked and set to null after disposal, so calls from both
        /// StartAsync's finally and Dispose do not dispose anything twice. The timer handler is
        /// detached before stopping, so no timeout is reported during teardown.
        /// </summary>
        private void Cleanup()
        {
            if (_renderFacade != null)
            {
                _renderFacade.Stop();
                _renderFacade.Dispose();
                _renderFacade = null;
            }

            if (_timer != null)
            {
                _timer.Elapsed -= OnTimerElapsed;
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }

            if (_fileStream != null)
            {
                _fileStream.Dispose();
                _fileStream = null;
            }

            Log.Info("Cleanup", "AviExportHandler cleaned up!");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Virtual, so a derived class can replace the installation and entity agent lookup.
        /// </summary>
        protected virtual IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        protected virtual VideoSourceEntity GetVideoSourceEntity(IExportCameraSettings cameraSettings)
        {
            var methodResult = GetEntityAgent(cameraSettings.InstallationId).GetHeavyweightEntityByID<VideoSourceEntity>(cameraSettings.CameraId);

            // Any result other than OK throws ArgumentException, which StartAsync reports as
            // Failed.
            if (methodResult.Result != Error.OK)
            {
                throw new ArgumentException($"Unable to retrieve heavyweight entity with id: {cameraSettings.CameraId}");
            }

            return (VideoSourceEntity)methodResult.ReturnValue;
        }

        /// <summary>
        /// Creates a camera initialized at the range start and turns on audio if requested. It then
        /// polls every 300 ms until the media agent is connected and privacy warm-up has ended,
        /// throwing once the wait exceeds MAXIMUM_FRAME_WAIT_TIME.
        /// </summary>
        protected virtual async Task<ICameraGridObject> CreateCameraGridObject(IExportCameraSettings cameraSettings)
        {
            Log.Info("CreateCameraGridObject", "Waiting for camera start...");

            var cameraGridObject = new CameraGridObjectImpl(GetVideoSourceEntity(cameraSettings))
            {
                IgnoreUserRights = _settings.IgnoreUserRights
            };

            cameraGridObject.Init(cameraSettings.StartTime);

            if (_settings.IncludeAudio)
            {
                cameraGridObject.AudioPermanentOn = true;
            }

            cameraGridObject.IsSelected = true;

            // Any overlay the camera wants to show is treated as an error: it reports Failed and
            // cancels the export.
            cameraGridObject.ShowOverlay = (imageOverlay, urlErrorImage, error) => SetExportStatus(new AviExportSummary(new Exception($"CameraGridObject_ErrorEvent! Error: {error}")));

            Log.Info("CreateCameraGridObject", $"Waiting for camera initialization. Current State: {cameraGridObject.MediaAgent.State} connected: {cameraGridObject.MediaAgent.Connected}");

            long waittime = 0;

            while (!cameraGridObject.MediaAgent.Connected || cameraGridObject.PrivacyWarmupRunning)
            {
                await Task.Delay(300);
                waittime += 300;
                if (waittime > MAXIMUM_FRAME_WAIT_TIME)
                {
                    throw new Exception($"Timeout waiting for Camera initialization. Abort with Error to user. Current State: {cameraGridObject.MediaAgent?.State} Connected: {cameraGridObject.MediaAgent?.Connected}");
                }
            }

            cameraGridObject.MediaAgent.SetRequiredBufferedStreamingMilliFps(-1);

            return cameraGridObject;
        }

        /// <summary>
        /// A null camera is ignored, so callers can pass the result of a failed creation.
        /// </summary>
        private void DisposeCameraGridObject(ICameraGridObject cameraGridObject)
        {
            if (cameraGridObject != null)
            {
                cameraGridObject.Stop();
                cameraGridObject.Dispose();
            }
        }

        protected virtual DeviceDefinition GetDeviceDefinition(VideoSourceEntity videoSourceEntity)
        {
            return DeviceDefinitionHelper.GetVideoServerDeviceDefinition(videoSourceEntity);
        }

        /// <summary>
        /// All ranges share the first range's camera entity and device definition for the main
        /// graph. Streams with other formats are added as additional setup data during analysis.
        /// </summary>
        private ExportVideoSetupData CreatExportVideoSetupData(IAviExportSettings settings)
        {
            var firstCameraSetting = _settings.ExportCameraSettings.First();
            var entity = GetVideoSourceEntity(firstCameraSetting);
            var entityAgent = GetEntityAgent(entity.InstallationID);
            var deviceDefinition = GetDeviceDefinition(entity);

            var exportVideoSetupData = new ExportVideoSetupData
            {
                ExportFps = settings.ExportFps,
                Encoder = settings.Encoder,
                ExportFormat = settings.ExportFormat,
                OnlyIFrames = settings.OnlyIFrames,
                WithAudio = settings.IncludeAudio,
                ConfigWindow = settings.ConfigWindowPointer,
                ExportAviFile = true,
                CamName = entity.Name,
                VideoGraphSetupData =
                {
                    CameraEntity = entity,
                    DeviceDefinition = deviceDefinition,
                    IsArchiveVideo = true,
                },
            };

            // Scaling needs both dimensions above zero; otherwise the export stays unscaled unless
            // SetHighestResolution turns scaling on later.
            if (settings.NewHeight > 0 && settings.NewWidth > 0)
            {
                exportVideoSetupData.NewHeight = settings.NewHeight;
                exportVideoSetupData.NewWidth = settings.NewWidth;
                exportVideoSetupData.ScaleExport = true;
            }

            string filename = settings.Filename;

            // For this source type with the Native encoder, the target is renamed to .mxg, e.g.
            // "clip.avi" becomes "clip.mxg". Replace is case-sensitive, so "clip.AVI" keeps its
            // name and takes the AVI path.
            if (entityAgent.IsEqualOrSubtypeOf(EntityType.BUILTIN_MX_PELCO_LIVE_SOURCE, entity.Type) && exportVideoSetupData.Encoder == AviEncoder.Native)
            {
                filename = filename.Replace(".avi", ".mxg");
                filename = filename.Replace(".jpg", ".mxg");
            }
            exportVideoSetupData.ExportFilename = filename;

            // Only the first processor of each type is used. Without one, an empty mask and
            // disabled dewarping are set, so the graph always receives values.
            var privacyMaskImageProcessor = _imageProcessors.OfType<PrivacyMaskImageProcessor>().ToList();
            if (privacyMaskImageProcessor.Any())
            {
                exportVideoSetupData.VideoGraphSetupData.PrivacyMask = privacyMaskImageProcessor.First().PrivacyMask;
            }
            else
            {
                exportVideoSetupData.VideoGraphSetupData.PrivacyMask = new VsPrivacyMask();
            }

            var dewarpingImageProcessor = _imageProcessors.OfType<DewarpingImageProcessor>().ToList();
            if (dewarpingImageProcessor.Any())
            {
                exportVideoSetupData.VideoGraphSetupData.DewarpingOptions = dewarpingImageProcessor.First().DewarpingOptions;
            }
            else
            {
                exportVideoSetupData.VideoGraphSetupData.DewarpingOptions = new VsDewarping(false);
            }

            // With the Native encoder the processors are not applied; this is only logged and the
            // export continues.
            if (exportVideoSetupData.Encoder == AviEncoder.Native && _imageProcessors.Any())
            {
                Log.Error("StartAsync", "No Encoder Chosen. Exporting in Native Format. The given imageProcessors are not applied!");
            }

            Log.Info("CreatExportVideoSetupData", "##################################################");
            Log.Info("CreatExportVideoSetupData", $"ExportFormat:  {exportVideoSetupData.ExportFormat}");
            Log.Info("CreatExportVideoSetupData", $"Encoder:       {exportVideoSetupData.Encoder}({exportVideoSetupData.Encoder.ToDescription()})");
            Log.Info("CreatExportVideoSetupData", $"Draw TimeCode: {_imageProcessors.OfType<DrawTimeCodeImageProcessor>().ToList().Any()}");
            Log.Info("CreatExportVideoSetupData", $"FPS:           {exportVideoSetupData.ExportFps}");
            Log.Info("CreatExportVideoSetupData", $"Only I-Frames: {exportVideoSetupData.OnlyIFrames}");
            Log.Info("CreatExportVideoSetupData", $"Scale Export:  {exportVideoSetupData.ScaleExport}");
            Log.Info("CreatExportVideoSetupData", $"Scale to:      {exportVideoSetupData.NewWidth}x{exportVideoSetupData.NewHeight}");
            Log.Info("CreatExportVideoSetupData", $"Include Audio: {exportVideoSetupData.WithAudio}");
            Log.Info("CreatExportVideoSetupData", "Filename:      " + exportVideoSetupData.ExportFilename);
            Log.Info("CreatExportVideoSetupData", "##################################################");

            return exportVideoSetupData;
        }

        /// <summary>
        /// Virtual factory for the encoding path. The facade receives the image processors and
        /// ServicePicture_OnError as its error callback.
        /// </summary>
        protected virtual IRenderFacade CreateRenderFacade(ExportVideoSetupData exportVideoSetupData)
        {
            var renderFacade = new RenderFacadeImpl(exportVideoSetupData.VideoGraphSetupData.PrivacyMask, ServicePicture_OnError, null, _imageProcessors);

            renderFacade.Init(exportVideoSetupData.VideoGraphSetupData.CameraEntity, exportVideoSetupData.VideoGraphSetupData.DeviceDefinition, StreamMode.Main, exportVideoSetupData);

            renderFacade.Selected = true;

            // Tracking overlays follow the first TrackingDataImageProcessor, and without one all
            // four are switched off explicitly. Rotation is set only when a rotation processor
            // exists.
            var trackingDataImageProcessor = _imageProcessors.OfType<TrackingDataImageProcessor>().ToList();
            if (trackingDataImageProcessor.Any())
            {
                var iTrackingDataImageProcessor = trackingDataImageProcessor.First();
                renderFacade.ShowTrackingData = iTrackingDataImageProcessor.ShowTrackingData;
                renderFacade.ShowRules = iTrackingDataImageProcessor.ShowTrackingRules;
                renderFacade.ShowClassification = iTrackingDataImageProcessor.ShowTrackingClassification;
                renderFacade.ShowPath = iTrackingDataImageProcessor.ShowTrackingPath;
            }
            else
            {
                renderFacade.ShowTrackingData = false;
                renderFacade.ShowRules = false;
                renderFacade.ShowClassification = false;
                renderFacade.ShowPath = false;
            }

            var imageRotationImageProcessor = _imageProcessors.OfType<ImageRotationImageProcessor>().ToList();
            if (imageRotationImageProcessor.Any())
            {
                renderFacade.RotateImage = imageRotationImageProcessor.First().ImageRotation;
            }

            return renderFacade;
        }

        private void ServicePicture_OnError(ErrorState args)
        {
            // Render facade errors become Failed, which cancels the export; an OK result is
            // ignored.
            if (args.Result != Error.OK)
            {
                SetExportStatus(new AviExportSummary(new Exception($"Error Coding Video: {args.Result}")));
            }
        }

        /// <summary>
        /// Starts an archive request that delivers frames through callback, then awaits the shared
        /// wait handle until a callback sets it or the token is canceled. The timer is restarted
        /// before the request so the first frame also gets RequestTimeout to arrive. A non-success
        /// request code throws before any wait.
        /// </summary>
        private async Task RequestFrames(ICameraGridObject cameraGridObject, Action<MediaFrame> callback, List<FrameType> frameTypes, long startTime, long stopTime, int maxPacketSize = 8192)
        {
            RestartTimer();

            var requestResult = cameraGridObject.RequestUndecodedCameraArchiveFrames(callback, frameTypes, -1, startTime, stopTime, maxPacketSize);

            if (requestResult.Code != ErrorCode.E_SUCCESS)
            {
                throw new Exception($"RequestFrames failed! Error: {requestResult}");
            }

            await _requestWaitHandle.WaitOneAsync(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Analysis callback: it counts valid frames, records stream formats for video frames and
        /// audio parameters for audio frames, and releases the range wait on the last frame.
        /// Exceptions are reported as Failed instead of escaping into the caller of the callback.
        /// </summary>
        private void ReceiveFrameForAnalyzerCallback(IExportCameraSettings cameraSettings, ExportVideoSetupData exportVideoSetupData, MediaFrame frame, long currentOffset)
        {
            try
            {
                RestartTimer();

                // Invalid frames and frames arriving after cancellation are dropped without being
                // counted.
                if (!IsValidFrame(ref frame) || _cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                _framesForAnalyzerReceived++;
                Log.Info("ReceiveFrameForAnalyzerCallback", $"Received frame {_framesForAnalyzerReceived} of type {frame.FrameType} for analyzer...");

                if (frame.IsVideoFrame)
                {
                    frame.SequenceId = cameraSettings.SequenceId;

                    // A video frame whose stream matches neither the main setup nor any additional
                    // one gets a new additional entry, tagged with this range's sequence id and
                    // offset.
                    if (IsAdditionalVideoGraphSetupDataRequired(exportVideoSetupData, frame))
                    {
                        var entity = GetVideoSourceEntity(cameraSettings);
                        var deviceDefinition = GetDeviceDefinition(entity);
                        var videoGraphSetupData = exportVideoSetupData.VideoGraphSetupData.CreateAdditionalVideoGraphSetupData(cameraSettings.SequenceId, entity, deviceDefinition, frame.MediaCodec, (short)frame.Width, (short)frame.Height, currentOffset);
                        // The array is replaced by a copy that is one element longer, not grown in
                        // place.
                        exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData = exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Concat(new[] { videoGraphSetupData }).ToArray();
                    }
                }

                if (frame.FrameType == FrameType.Audio)
                {
                    // Each audio frame overwrites these values, so the last audio frame seen
                    // decides them.
                    exportVideoSetupData.AudioGraphSetupData.AudioSource = frame.MediaCodec;
                    exportVideoSetupData.AudioGraphSetupData.Bitrate = frame.AudioBitrate;
                    exportVideoSetupData.AudioGraphSetupData.IsArchiveAudio = true;
                    exportVideoSetupData.AudioGraphSetupData.AudioSourceFilterBufferSize = (short)frame.MediaFrameDataArraySegment.Count;
                }

                if (frame.LastFrame)
                {
                    frame.LastFrame = true;
                    _requestWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                SetExportStatus(new AviExportSummary(ex));
            }
        }

        /// <summary>
        /// Encoding callback shared by both paths; writeFrameAction is either WriteAviFrame or
        /// WriteMxPegFrame. Each valid frame increments the range counter, updates the progress
        /// position and sends a Running status before it is written.
        /// </summary>
        private void ReceiveFramesForEncodingCallback(IExportCameraSettings exportCameraSettings, ICameraGridObject cameraGridObject, Action<IExportCameraSettings, MediaFrame> writeFrameAction, MediaFrame frame)
        {
            try
            {
                RestartTimer();

                // An invalid frame is skipped. On cancellation the camera is disposed from inside
                // its own callback. The enclosing method disposes it again after the wait, so the
                // dispose must tolerate a second call.
                if (!IsValidFrame(ref frame))
                {
                    return;
                }

                if (_cancellationTokenSource == null || _cancellationTokenSource.IsCancellationRequested)
                {
                    DisposeCameraGridObject(cameraGridObject);
                    return;
                }

                _framesForEncodingReceived++;
                _timeStampCurrentPosition = frame.TimeStamp;
                frame.SequenceId = exportCameraSettings.SequenceId;
                Log.Info("ReceiveFramesForEncodingCallback", $"Received frame {_framesForEncodingReceived} of type {frame.FrameType} for encoding...(-->{frame.TimeStamp}, CameraId:{exportCameraSettings.CameraId})");
                // Sending Running on every frame gives StatusChanged a progress update whose
                // TotalPosition reflects the frame just received.
                SetExportStatus(new AviExportSummary(ExportStatus.Running));
                writeFrameAction.Invoke(exportCameraSettings, frame);
            }
            catch (Exception e)
            {
                SetExportStatus(new AviExportSummary(e));
            }
        }

        /// <summary>
        /// Raw path: MxPEG and MJPEG payload bytes are written unchanged. Frames with other codecs
        /// or no data array are skipped, but they still end the range when marked as last.
        /// </summary>
        private void WriteMxPegFrame(IExportCameraSettings cameraSettings, MediaFrame frame)
        {
            if (_fileStream == null)
            {
                // Created on the first frame and reused across ranges, under the mxg-renamed
                // filename.
                _fileStream = new FileStream(_mxgFilename, FileMode.Create);
            }

            if (null != frame.MediaFrameDataArraySegment.Array)
            {
                if (frame.MediaCodec == MediaCodec.MxPEG || frame.MediaCodec == MediaCodec.MJPEG)
                {
                    _fileStream.Write(frame.MediaFrameDataArraySegment.Array, frame.MediaFrameDataArraySegment.Offset, frame.MediaFrameDataArraySegment.Count);
                }
            }

            if (frame.LastFrame)
            {
                // The range stop moves to the actual last frame, so the reported Stop matches what
                // was written.
                cameraSettings.StopTime = frame.TimeStamp;
                _requestWaitHandle.Set();
                StopTimer();

                // Flushed and closed only when this settings object equals the last range's, which
                // ends the file.
                if (_settings.ExportCameraSettings.Last().Equals(cameraSettings))
                {
                    _fileStream.Flush();
                    _fileStream.Close();
                }
            }
        }

        /// <summary>
        /// AVI path: every frame, audio included, goes to the render facade. The last frame records
        /// its timestamp as the range stop, releases the wait and stops the watchdog.
        /// </summary>
        private void WriteAviFrame(IExportCameraSettings cameraSettings, MediaFrame frame)
        {
            _renderFacade.OnNewMediaFrame(frame);
            if (frame.LastFrame)
            {
                cameraSettings.StopTime = frame.TimeStamp;
                _requestWaitHandle.Set();
                StopTimer();
            }
        }

        /// <summary>
        /// The header is parsed into the frame in place through ref, so callers see the parsed
        /// fields afterwards.
        /// </summary>
        private bool IsValidFrame(ref MediaFrame frame)
        {
            if (!MediaFrameParser.ParseMediaFrameHeader(ref frame, String.Empty))
            {
                Log.Warn("IsValidFrame", "Parsing Frame returned false, cancel analyzing for this frame");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the frame's stream matches neither the main setup nor any additional
        /// setup. The first video frame also seeds the main sample size and codec, because
        /// SampleWidth stays 0 until then. Invalid sizes or an unknown codec are only logged, not
        /// rejected.
        /// </summary>
        private bool IsAdditionalVideoGraphSetupDataRequired(ExportVideoSetupData exportVideoSetupData, MediaFrame frame)
        {
            var width = (short)frame.Width;
            var height = (short)frame.Height;
            var mediaCodec = frame.MediaCodec;

            if (height <= 0 || width <= 0 || mediaCodec == MediaCodec.Unknown)
            {
                Log.Error("IsAdditionalVideoGraphSetupDataRequired", "Error Analyzing Frame Information");
            }

            if (exportVideoSetupData.VideoGraphSetupData.SampleWidth == 0)
            {
                exportVideoSetupData.VideoGraphSetupData.SampleWidth = width;
                exportVideoSetupData.VideoGraphSetupData.SampleHeight = height;
                exportVideoSetupData.VideoGraphSetupData.VideoCodec = mediaCodec;
            }

            bool isRequired = exportVideoSetupData.VideoGraphSetupData.IsSameCameraStream(frame);
            if (!isRequired)
            {
                isRequired = exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Any(additionalVideoGraphSetupData => additionalVideoGraphSetupData.IsSameCameraStream(frame));
            }

            return !isRequired;
        }

        /// <summary>
        /// DV_PAL always scales to width 720 and keeps the aspect ratio: a 1280x960 sample gives
        /// (int)(720 * 960 / 1280) = 540. Otherwise, when additional streams exist and no scaling
        /// was requested, the export scales to the widest stream; 640x480 and 1920x1080 give
        /// 1920x1080. Only width is compared, and the height is taken from the same stream.
        /// </summary>
        private void SetHighestResolution(ExportVideoSetupData exportVideoSetupData)
        {
            if (exportVideoSetupData.Encoder == AviEncoder.DV_PAL)
            {
                Log.Info("SetHighestResolution", "Export with DV Encode is always scaled to 720p");
                exportVideoSetupData.ScaleExport = true;
                exportVideoSetupData.NewWidth = 720;
                var sampleWidth = exportVideoSetupData.VideoGraphSetupData.SampleWidth;
                var sampleHeight = exportVideoSetupData.VideoGraphSetupData.SampleHeight;
                exportVideoSetupData.NewHeight = (int)(720 * (((double)sampleHeight) / ((double)sampleWidth)));
            }
            else if (exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Any()
                     && !exportVideoSetupData.ScaleExport)
            {
                var maxWidth = exportVideoSetupData.VideoGraphSetupData.SampleWidth;
                var maxHeight = exportVideoSetupData.VideoGraphSetupData.SampleHeight;
                var index = 0;
                Log.Info("SetHighestResolution", $"Stream {index}: {maxWidth}x{maxHeight}");
                foreach (var additionalVideoGraphSetupData in exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData)
                {
                    index++;
                    Log.Info("SetHighestResolution", $"Stream {index}: {additionalVideoGraphSetupData.SampleWidth}x{additionalVideoGraphSetupData.SampleHeight}");
                    if (additionalVideoGraphSetupData.SampleWidth > maxWidth)
                    {
                        maxWidth = additionalVideoGraphSetupData.SampleWidth;
                        maxHeight = additionalVideoGraphSetupData.SampleHeight;
                    }
                }
                exportVideoSetupData.ScaleExport = true;
                exportVideoSetupData.NewHeight = maxHeight;
                exportVideoSetupData.NewWidth = maxWidth;
                Log.Info("SetHighestResolution", $"Setting Stream Resolution to {exportVideoSetupData.NewWidth}x{exportVideoSetupData.NewHeight}");
            }
        }

        /// <summary>
        /// I, P, delta, key and DV frames are always included, and so are compressed data,
        /// dewarping and header information. D and B frames are added unless OnlyIFrames is set,
        /// and audio only when IncludeAudio is set.
        /// </summary>
        private List<FrameType> GetMediaTypes()
        {
            var videoTypes = new List<FrameType>
            {
                FrameType.IFrame,
                FrameType.PFrame,
                FrameType.DeltaPicture,
                FrameType.KeyFrame,
                FrameType.DVFrame
            };

            if (_settings.OnlyIFrames == false)
            {
                videoTypes.Add(FrameType.DFrame);
                videoTypes.Add(FrameType.BFrame);
            }

            if (_settings.IncludeAudio)
            {
                videoTypes.Add(FrameType.Audio);
            }

            videoTypes.Add(FrameType.CompressedData);
            videoTypes.Add(FrameType.Dewarping);
            videoTypes.Add(FrameType.HeaderInformation);

            return videoTypes;
        }

        private List<FrameType> GetAnalyzerVideoMediaTypes()
        {
            // The analysis pass never requests D or B frames; Remove has no effect when they were
            // not added.
            var videoTypes = GetMediaTypes();

            videoTypes.Remove(FrameType.DFrame);
            videoTypes.Remove(FrameType.BFrame);

            return videoTypes;
        }

        /// <summary>
        /// Adds progress to every summary. TotalPosition = completed duration + (last frame time -
        /// current range start), e.g. 60000 + (16000 - 1000) = 75000, and TotalDuration sums all
        /// ranges. Failed and Canceled also cancel the token, but only after StatusChanged has been
        /// called.
        /// </summary>
        private void SetExportStatus(AviExportSummary summary)
        {
            summary.TotalPosition = _totalExportedDuration + _timeStampCurrentPosition - _timeStampCurrentStart;
            summary.TotalDuration = _settings.ExportCameraSettings.Sum(ecs => ecs.Duration);
            summary.Runtime = new TimeSpan(_stopwatch.Elapsed.Ticks);
            summary.Start = _settings.ExportCameraSettings.Any() ? _settings.ExportCameraSettings.First().StartTime : 0;
            summary.Stop = _settings.ExportCameraSettings.Any() ? _settings.ExportCameraSettings.Last().StopTime : 0;

            StatusChanged?.Invoke(summary);

            if (summary.Status == ExportStatus.Failed)
            {
                Log.Error("Status", "AviExport Status update! Exception: " + summary.Exception.Message);
                _cancellationTokenSource?.Cancel();
            }
            else if (summary.Status == ExportStatus.Canceled)
            {
                Log.Info("Status", "AviExport Status update! Canceled!");
                _cancellationTokenSource?.Cancel();
            }
            else if (summary.Status == ExportStatus.Finished)
            {
                Log.Info("Status", "AviExport Status update! Finished!");
            }
        }

        /// <summary>
        /// Sets the range start to the archive frame found going Previous from it and the stop to
        /// the frame found going Next. For example, 1000–2000 with frames found at 950 and 2040
        /// becomes 950–2040. If the start's frame lies after the stop, or the stop's frame lies
        /// before the start, the range has no recording and this throws.
        /// </summary>
        private void CorrectTimeStamps(ICameraGridObject cameraGridObject, IExportCameraSettings cameraSettings)
        {
            long previousTimestamp = CheckTimestamp(cameraGridObject, cameraSettings.StartTime, GotoMode.Previous);
            long nextTimestamp = CheckTimestamp(cameraGridObject, cameraSettings.StopTime, GotoMode.Next);

            if (previousTimestamp > cameraSettings.StopTime || nextTimestamp < cameraSettings.StartTime)
            {
                throw new Exception("DM found no recorded frame inside the requested time ranges. Maybe the recording was deleted meanwhile. GetPrevious Start: " + TimeConversion.LongToDateTimeStringWithMillisec(previousTimestamp) + "  GetNext Stop: " + TimeConversion.LongToDateTimeStringWithMillisec(nextTimestamp));
            }

            cameraSettings.StartTime = previousTimestamp;
            cameraSettings.StopTime = nextTimestamp;
        }

        protected virtual long CheckTimestamp(ICameraGridObject cameraGridObject, long timestamp, GotoMode gotoMode)
        {
            // When the archive lookup fails, this returns the given timestamp, so
            // CorrectTimeStamps leaves that end of the range unchanged instead of throwing.
            var frame = cameraGridObject.RequestArchiveFrame(gotoMode, timestamp, MediaFrameTargetFormat.OriginalFrameTargetFormat);

            if (frame.Result != Error.OK)
            {
                Log.Warn("CheckTimestamp", $"RequestArchiveFrame returns an error: {frame.Result}, using timestamp from input: {TimeConversion.LongToDateTimeStringWithMillisec(timestamp)}");
                return timestamp;
            }

            return frame.TimeStamp;
        }
        #endregion
    }
}
