/*
 * Sits between a source of MediaFrame objects and the rendering graphs. OnNewMediaFrame checks the
 * privacy mask, may divert frames to a transcoding stream, then dispatches by frame type to a
 * video GraphAgent or an audio GraphAgent, building each lazily from the first suitable frame. The
 * video agent is stopped and rebuilt when frame size, codec or sample-grabber needs change, and
 * after init or push failures, so the next frame sets it up again. Teardown goes through
 * StopGraphs and StopGraph: _stopThreadRunning is a 0/1 guard, and the agents are swapped out
 * under _graphAgentLock before they are disposed. One of the Init overloads must run before frames
 * arrive, because agent setup reads VideoSourceEntity and DeviceDefinition.
 */
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Base.ResourceChecks;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.DirectShowRenderer;
using SolneDor.Media.GridObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ErrorState = SolneDor.DataAccess.Cameras.ErrorState;
using IImageProcessor = Lanratra.Media.Contract.Interfaces.IImageProcessor;

namespace SolneDor.Media
{
    /// <summary>
    /// Also has a finalizer that calls Dispose. Dispose is guarded by _disposed, so a second call
    /// returns at once.
    /// </summary>
    public class RenderFacadeImpl : IRenderFacade, IDisposable
    {
        /// <summary>
        /// Besides its name, SoftStop uses this value both as the sleep interval and as the loop
        /// step, in milliseconds.
        /// </summary>
        public const int MAX_NUMBER_OF_FILTER_GRAPHS = 100;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RenderFacadeImpl));
        private bool _disposed;
        private GraphAgent _videoGraphAgent;
        private GraphAgent _audioGraphAgent;
        /// <summary>
        /// Replaced by the export overload of Init with the audio setup carried by
        /// ExportVideoSetupData.
        /// </summary>
        private AudioGraphSetupData _audioGraphSetupData = new AudioGraphSetupData();
        /// <summary>
        /// Holds everything a video agent is built from. The export overload of Init replaces the
        /// whole object, so anything stored on the previous instance, such as image processors,
        /// stays behind on that instance.
        /// </summary>
        internal VideoGraphSetupData VideoGraphSetupData;
        /// <summary>
        /// Its ThreadID is set to the managed thread id while the lock is held and reset to 0
        /// afterwards. This records which thread currently owns the agents.
        /// </summary>
        private readonly LockObject _graphAgentLock = new LockObject();
        private ExportVideoSetupData _exportVideoSetupData;
        /// <summary>
        /// Chooses between the newest privacy mask (Live) and a mask looked up by timestamp.
        /// Archive also sets IsArchiveVideo when an agent is built.
        /// </summary>
        private StreamMode _streamType;
        private bool _selectedProperty;
        /// <summary>
        /// A 0/1 flag that is written only with Interlocked calls. 1 means a stop is in progress,
        /// and while it is set, incoming video, audio and tracking frames are dropped.
        /// </summary>
        private int _stopThreadRunning;
        private System.Threading.Thread _stopThread;
        /// <summary>
        /// Bit set behind ManualRotate180, ShowTrackingData, ShowRules, ShowClassification and
        /// ShowPath. It is filtered through CalculateEffectiveImageEffects on every push.
        /// </summary>
        private ImageEffectsFlags _myImageEffects;
        /// <summary>
        /// Reads through VideoGraphSetupData, so it follows the export Init overload when that
        /// overload swaps the setup object.
        /// </summary>
        private DeviceDefinition DeviceDefinition => VideoGraphSetupData.DeviceDefinition;
        /// <summary>
        /// Static, so it is shared by all instances. It is incremented when a video or audio agent
        /// is set up and decremented when StopGraph or SetVolume disposes one. Its value before the
        /// increment becomes the new graph's GraphInstance.
        /// </summary>
        public static int NumberOfFilterGraphs;
        /// <summary>
        /// -1 means muted. It starts at -1, so no live audio graph is built until a non-negative
        /// volume has been set.
        /// </summary>
        private int _myVolume = -1;
        /// <summary>
        /// Starts true, so delta frames are only timestamp-tracked until a keyframe-type frame has
        /// been rendered.
        /// </summary>
        private bool _ignoreLeadingPFrames = true;
        private readonly TranscodingJpegHandler _transcodingJpegHandler = new TranscodingJpegHandler();

        public RenderWindowViewModel RenderWindowViewModel { get; private set; }
        public Action<long> FrameTimeChanged { get; set; }
        public Action<long> AudioVolumeChanged { get; set; }

        public ImageRotation ImageRotation
        {
            get => VideoGraphSetupData.ImageRotation;
            set => VideoGraphSetupData.ImageRotation = value;
        }

        public virtual SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity VideoSourceEntity { get; internal set; }

        /// <summary>
        /// Null while no VideoSourceEntity has been assigned.
        /// </summary>
        internal VsDewarping DewarpingOptions => VideoSourceEntity?.Dewarping;

        public Dewarping Dewarping { get; private set; }

        /// <summary>
        /// The public constructor chains here with no argument, so a fresh VideoGraphSetupData is
        /// created. Dewarping is created with a reference back to this facade.
        /// </summary>
        protected RenderFacadeImpl(VideoGraphSetupData videoGraphSetupData = null)
        {
            VideoGraphSetupData = videoGraphSetupData ?? new VideoGraphSetupData();
            Dewarping = new Dewarping(this);
        }

        ~RenderFacadeImpl()
        {
            Dispose();
        }

        public System.Action<ErrorState> ErrorCallback;
        private readonly IResourceChecker _resourceChecker;
        public event Action<SolneDor.Base.MediaFrame> NewDecodedMediaFrameEvent;
        public MediaFrameTargetFormat TargetFormat { get; private set; }

        public AudioSettings MyAudioSettings { get; set; }
        private ErrorCode MyAudioError { get; set; }
        private ErrorCode MyVideoError { get; set; }
        /// <summary>
        /// calculates volume from audioSettings and and sets it
        /// Example: set Volume to global Volume if camera audio is on set volume to 0 if Camera audio is off
        /// if isSelected is true camera audio should be on
        /// </summary>
        /// <param name="isSelected"></param>
        public void CalculateAndSetVolume(bool isSelected)
        {
            // Selected tile: it plays at the scaled volume unless either mute is set. Unselected
            // tile: it plays only when PermanentOn is set and neither mute is set.
            if (isSelected)
            {
                // a tile is selected
                if (MyAudioSettings != null)
                {
                    // -1 is the mute value. SetVolume treats it as a request to dispose the audio
                    // graph.
                    if (MyAudioSettings.Mute || ConfigurationManager.Conf.AudioConfiguration.Mute)
                    {
                        SetVolume(-1);
                    }
                    else
                    {
                        // The camera volume is scaled by the global volume as a percentage. For
                        // example, camera 80 and global 50 give (int)(80 * 0.5) = 40, and a
                        // fraction is truncated toward zero.
                        int volume =
                            (int)(MyAudioSettings.Volume *
                                  (ConfigurationManager.Conf.AudioConfiguration.Volume / (double)100));
                        SetVolume(volume);
                    }
                }
                else
                {
                    // A selected tile with no audio settings gets a fixed volume of 50.
                    SetVolume(50);
                }
            }
            else
            {
                // no live tile selected
                if (MyAudioSettings != null && MyAudioSettings.PermanentOn &&
                    !ConfigurationManager.Conf.AudioConfiguration.Mute && !MyAudioSettings.Mute)
                {
                    int volume =
                        (int)(MyAudioSettings.Volume *
                              (ConfigurationManager.Conf.AudioConfiguration.Volume / (double)100));
                    SetVolume(volume);
                }
                else
                {
                    SetVolume(-1);
                }
            }
        }

        /// <summary>
        /// Check Decoded Image Cache, if timestamp is cached then use it as backward frame
        /// </summary>
        /// <param name="timestamp">backward or forward frame from ImageHandler/Cache</param>
        /// <returns></returns>
        public Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp)
        {
            // With no video agent the answer is (false, -1): no cached frame and no timestamp.
            if (_videoGraphAgent == null)
            {
                return new Tuple<bool, long>(false, -1);
            }
            else
            {
                return _videoGraphAgent.CheckDecodedImageCacheForTimestamp(timestamp);
            }
        }

        public void DecodeToCache(MediaFrame frame)
        {
            // A frame whose size or codec differs from the current setup is not decoded into the
            // cache.
            if (_videoGraphAgent != null && !IsResolutionChanged(frame))
            {
                _videoGraphAgent.DecodeToCache(frame);
            }
        }

        public void ClearDecodedImageCache()
        {
            _videoGraphAgent?.ClearCache();
        }

        public bool Selected
        {
            get
            {
                return _selectedProperty;
            }

            set
            {
                _selectedProperty = value;
                // Changing selection re-evaluates audio at once, because unselected tiles are
                // muted unless PermanentOn is set.
                CalculateAndSetVolume(value);
            }
        }

        public VsPrivacyMask PrivacyMask
        {
            get => VideoGraphSetupData.PrivacyMask;
            set => VideoGraphSetupData.PrivacyMask = value;
        }

        public Privacy PrivacyApplicator => VideoGraphSetupData.PrivacyApplicator;
        public TranscodingStream TranscodingStream { get; set; }

        /// <summary>
        /// Chains to the protected constructor first, so VideoGraphSetupData and Dewarping exist
        /// before PrivacyMask and ShowVideoWindow are written into them.
        /// </summary>
        public RenderFacadeImpl(VsPrivacyMask privacyMask, Action<ErrorState> onError, Action showVideoWindow, IResourceChecker resourceChecker): this()
        {
            PrivacyMask = privacyMask;
            ErrorCallback = onError;
            _resourceChecker = resourceChecker;
            VideoGraphSetupData.ShowVideoWindow = showVideoWindow;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            // StopGraphs(false) starts StopGraph on a new thread. That thread has to take this
            // same lock, so it proceeds only after Dispose has left the lock.
            lock (_graphAgentLock)
            {
                _graphAgentLock.ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                Dewarping.Dispose();
                StopGraphs(false);
                if (NewDecodedMediaFrameEvent != null)
                {
                    // Removes each subscriber one at a time so the event holds no references to
                    // the callers' handlers after disposal.
                    foreach (Delegate t in NewDecodedMediaFrameEvent.GetInvocationList())
                    {
                        NewDecodedMediaFrameEvent -= (Action<MediaFrame>) t;
                    }
                }

                ErrorCallback = null;
                if (MyAudioSettings != null)
                {
                    MyAudioSettings.AudioChangedEvent -= OnAudioChanged;
                }
                // Unsubscribing from the global audio configuration matters because that object
                // outlives this facade and would otherwise keep it reachable.
                ConfigurationManager.Conf.AudioConfiguration.AudioChangedEvent -= OnAudioChanged;
                _disposed = true;
                _graphAgentLock.ThreadID = 0;
            }
        }

        public virtual ErrorCode SetVolume(int volume)
        {
            // Stored before the null check, so a volume set before any audio frame arrives decides
            // later whether InitAudioGraphAgent builds a graph.
            _myVolume = volume;
            if (_audioGraphAgent == null)
            {
                // With no audio agent, nothing is applied and the last stored audio error is
                // returned.
                return MyAudioError;
            }

            AudioVolumeChanged?.Invoke(volume);
            if (volume < 0)
            {
                // Muting disposes the audio agent on a background task instead of silencing it.
                // The field is cleared first, so SetAudioData sees no agent and rebuilds one only
                // once the volume is non-negative again. While a stop is running this branch does
                // nothing, and StopGraph takes the agent instead.
                if (_audioGraphAgent != null && _stopThreadRunning == 0)
                {
                    var oldGraphAgent = _audioGraphAgent;
                    _audioGraphAgent = null;
                    Task.Factory.StartNew(() =>
                    {
                        oldGraphAgent.Dispose();
                        Interlocked.Decrement(ref NumberOfFilterGraphs);
                    });
                    MyAudioError = ErrorCode.eEC_OK;
                }
            }
            else
            {
                // A non-negative volume is passed to the live agent, and its result becomes the
                // stored audio error.
                MyAudioError = _audioGraphAgent.SetVolume(volume);
            }
            return MyAudioError;
        }

        /// <summary>
        /// Init Function for Live Tile Camera
        /// </summary>
        /// <param name="ent">VideoSourceEntity==Camera</param>
        /// <param name="deviceDefinition">Device Definition</param><param name="streamType"></param>
        public void Init(HeavyweightEntity ent, DeviceDefinition deviceDefinition, StreamMode streamType,
            AudioSettings audioSettings)
        {
            // The cast assumes ent is a VideoSourceEntity. Any other HeavyweightEntity throws
            // here.
            VideoSourceEntity = (SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity) ent;
            _streamType = streamType;
            // The previous settings object is unsubscribed before it is replaced, so an old
            // settings object no longer triggers volume changes on this facade.
            if (MyAudioSettings != null)
            {
                MyAudioSettings.AudioChangedEvent -= OnAudioChanged;
            }

            MyAudioSettings = audioSettings;
            // Removing before adding keeps one subscription even if Init runs twice with the same
            // settings object. audioSettings must not be null, because it is dereferenced here.
            MyAudioSettings.AudioChangedEvent -= OnAudioChanged;
            MyAudioSettings.AudioChangedEvent += OnAudioChanged;
            ConfigurationManager.Conf.AudioConfiguration.AudioChangedEvent -= OnAudioChanged;
            ConfigurationManager.Conf.AudioConfiguration.AudioChangedEvent += OnAudioChanged;
            // Applies the current mute and volume at once. With no audio agent yet, this only
            // records _myVolume.
            OnAudioChanged();
            VideoGraphSetupData.DeviceDefinition = deviceDefinition;
            VideoGraphSetupData.CameraEntity = VideoSourceEntity;
            VideoGraphSetupData.DewarpingOptions = DewarpingOptions;
            // Requires VideoSourceEntity to be non-null, since its MediaID, Name and
            // InstallationID are read directly.
            VideoGraphSetupData.Camera =
                new CameraIdentifier(VideoSourceEntity.MediaID, VideoSourceEntity.Name, VideoSourceEntity.InstallationID);
        }

        /// <summary>
        /// Init Function for Live Tile Camera
        /// </summary>
        /// <param name="ent">VideoSourceEntity==Camera</param>
        /// <param name="deviceDefinition">Device Definition</param><param name="streamType"></param>
        public void Init(HeavyweightEntity ent, DeviceDefinition deviceDefinition, StreamMode streamType)
        {
            VideoSourceEntity = (SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity) ent;
            _streamType = streamType;

            VideoGraphSetupData.DeviceDefinition = deviceDefinition;
            VideoGraphSetupData.CameraEntity = VideoSourceEntity;
            VideoGraphSetupData.DewarpingOptions = DewarpingOptions;
            VideoGraphSetupData.Camera =
                new CameraIdentifier(VideoSourceEntity.MediaID, VideoSourceEntity.Name, VideoSourceEntity.InstallationID);
        }

        /// <summary>
        /// Init Function for Export (Video or Screenshot)
        /// </summary>
        /// <param name="videoSourceEntity">VideoSourceEntity==Camera</param>
        /// <param name="deviceDefinition">Device Definition</param>
        /// <param name="streamType"></param>
        /// <param name="exportVideoSetupData"></param>
        public void Init(SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity videoSourceEntity, DeviceDefinition deviceDefinition, StreamMode streamType,
            ExportVideoSetupData exportVideoSetupData)
        {
            // Runs the plain Init first. The live-tile setup written there is then partly
            // superseded by the export setup objects below.
            Init(videoSourceEntity, deviceDefinition, streamType);
            try
            {
                // The device definition is written into the export setup before it replaces
                // VideoGraphSetupData. Without this, DeviceDefinition would lose the value that
                // the first Init stored on the old object.
                exportVideoSetupData.VideoGraphSetupData.DeviceDefinition = deviceDefinition;
                _exportVideoSetupData = exportVideoSetupData;
                VideoGraphSetupData = exportVideoSetupData.VideoGraphSetupData;
                _audioGraphSetupData = exportVideoSetupData.AudioGraphSetupData;
                // The entity takes its dewarping options from the export setup. DewarpingOptions
                // reads the entity, so later agent setup picks these up.
                videoSourceEntity.Dewarping = VideoGraphSetupData.DewarpingOptions;
                VideoGraphSetupData.DewarpingOptions = VideoGraphSetupData.DewarpingOptions;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the facade may keep the setup objects from the
                // plain Init.
                Log.Error("Init", $"{ex}");
            }
        }

        public BitmapSource GetCurrentImage()
        {
            try
            {
                if (_videoGraphAgent == null)
                {
                    return null;
                }

                // Returns null both when no agent exists and when reading the image throws.
                return _videoGraphAgent.GetLastImage();
            }
            catch (Exception e)
            {
                Log.Warn("GetCurrentImage", $"{e}");
                return null;
            }
        }

        public void SetRendererProxy(RenderWindowViewModel renderWindowViewModel)
        {
            RenderWindowViewModel = renderWindowViewModel;
        }

        /// <summary>
        /// Clears the Buffers that contain media frames that should be displayed
        /// </summary>
        public void ClearBuffers()
        {
            try
            {
                // Copied to locals first, so a concurrent StopGraph that nulls the fields between
                // the null check and the call cannot cause a null dereference.
                var videoGraphAgent = _videoGraphAgent;
                var audioGraphAgent = _audioGraphAgent;
                videoGraphAgent?.ClearBuffers();
                audioGraphAgent?.ClearBuffers();
            }
            catch (Exception e)
            {
                Log.Error("ClearBuffers",
                    $"Exception in RenderFacade.ClearBuffers: {e}");
                return;
            }
        }

        /// <summary>
        /// Unlike CalculateAndSetVolume, this ignores selection and PermanentOn. It reacts to
        /// changes in the per-camera or global audio settings and to the call from Init.
        /// </summary>
        public void OnAudioChanged()
        {
            if (MyAudioSettings == null)
            {
                return;
            }

            if (MyAudioSettings.Mute || ConfigurationManager.Conf.AudioConfiguration.Mute)
            {
                SetVolume(-1);
            }
            else
            {
                int volume =
                    (int)(MyAudioSettings.Volume *
                          (ConfigurationManager.Conf.AudioConfiguration.Volume / (double)100));
                SetVolume(volume);
            }
        }

        public void ToggleAudio(bool p)
        {
            CalculateAndSetVolume(p);
        }

        public void SignalSingleStep()
        {
            // Resetting the normalizer and dropping buffered frames lets a single step show its
            // frame without waiting on old timing or queued frames.
            _videoGraphAgent?.MyImageHandler?.MyDeltaTimeNormalizer?.Reset();
            ClearBuffers();
        }

        public void SoftStop()
        {
            // After a stop, delta frames must wait for a new keyframe.
            _ignoreLeadingPFrames = true;
            if (_videoGraphAgent != null)
            {
                // The last queued video sample is pushed out before the graph is stopped.
                _videoGraphAgent.PushLastVideoSample();
                // Polls every 100 ms while GraphExitCompleted is false. i takes the values 0, 100,
                // ..., 5000, so the wait ends after at most 51 sleeps, about 5.1 seconds.
                for (int i = 0; !_videoGraphAgent.GraphExitCompleted && i <= 5000; i += MAX_NUMBER_OF_FILTER_GRAPHS)
                {
                    Thread.Sleep(MAX_NUMBER_OF_FILTER_GRAPHS);
                }
            }
            // Stops synchronously, so the graphs are released when SoftStop returns.
            StopGraphs(true);
        }

        /// <summary>
        /// Stop both Graphs Thread save
        /// </summary>
        public void Stop(bool stopWithoutThread = false)
        {
            // Resetting here makes a restarted stream ignore delta frames until a keyframe
            // arrives.
            _ignoreLeadingPFrames = true;
            StopGraphs(stopWithoutThread);
        }

        private void StopGraphs(bool stopWithoutThread)
        {
            // Sets the flag from 0 to 1 atomically. A caller that finds it already at 1 returns,
            // so only one stop is scheduled at a time. StopGraph clears the flag in its finally
            // block.
            if (Interlocked.CompareExchange(ref _stopThreadRunning, 1, 0) == 1)
            {
                Log.Debug("StopGraphs", "StopGraphs ignored. StopGraphs Already running");
                return;
            }

            if (_videoGraphAgent != null)
            {
                Log.Debug("StopGraphs", "Stopping Video Filter graph #" + VideoGraphSetupData.LogString);
            }

            if (_audioGraphAgent != null)
            {
                Log.Debug("StopGraphs", "Stopping Audio Filter graph #" + _audioGraphSetupData.LogString);
            }

            // The synchronous path runs StopGraph on the caller's thread and returns after the
            // agents are disposed. The default path returns at once and disposes on a new thread.
            if (stopWithoutThread)
            {
                StopGraph();
                return;
            }

            try
            {
                _stopThread = new System.Threading.Thread(StopGraph);
                _stopThread.Start();
            }
            catch (Exception ex)
            {
                // Thread creation or start failed, so the stop runs on the caller's thread
                // instead.
                Log.Error("StopGraphs", $"Stopping Graph with Task failed, so we do it the without a Task: {ex}");
                StopGraph();
            }
        }

        private void StopGraph()
        {
            // Sets the flag even when StopGraph is called directly, as SetImageDataForDirectShow,
            // PushNewSample and CreateNewGraphAgent do, so frames arriving during disposal are
            // dropped.
            Interlocked.Exchange(ref _stopThreadRunning, 1);
            try
            {
                GraphAgent videoGraphAgent = null;
                GraphAgent audioGraphAgnet = null;
                // Only the field swap happens under the lock. Dispose runs outside it, so other
                // holders of the lock are not blocked while the graphs shut down.
                lock (_graphAgentLock)
                {
                    _graphAgentLock.ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    // In export with audio, both fields point to the same ExportGraphAgent. The
                    // video reference is then skipped so the shared agent is disposed once,
                    // through the audio path, and the counter is decremented once, matching the
                    // single increment in InitGraphAgent.
                    if (_videoGraphAgent != null && _videoGraphAgent != _audioGraphAgent)
                    {
                        videoGraphAgent = _videoGraphAgent;
                    }
                    // The video field is cleared in every case, including when it shares the audio
                    // agent.
                    _videoGraphAgent = null;

                    if (_audioGraphAgent != null)
                    {
                        audioGraphAgnet = _audioGraphAgent;
                        _audioGraphAgent = null;
                    }
                    _graphAgentLock.ThreadID = 0;
                }

                // Each disposed agent lowers the shared graph count by one.
                if (videoGraphAgent != null)
                {
                    videoGraphAgent.Dispose();
                    Interlocked.Decrement(ref NumberOfFilterGraphs);
                }

                if (audioGraphAgnet != null)
                {
                    audioGraphAgnet.Dispose();
                    Interlocked.Decrement(ref NumberOfFilterGraphs);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from disposal are only logged. The flag is still cleared in finally,
                // so a later stop or rebuild is not locked out.
                Log.Info("StopGraph", "Exception: " + ex);
            }
            finally
            {
                // The flag is cleared whether or not the disposals succeed.
                Interlocked.Exchange(ref _stopThreadRunning, 0);
            }
        }

        public void RegisterForChangeDecodedImageCallback(Func<MediaFrame, MediaFrame, bool, MediaFrame> changeCallback)
        {
            // Only one change callback is kept; each registration replaces the previous one.
            VideoGraphSetupData.ChangeDecodedImageCallback = changeCallback;
        }

        public void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback)
        {
            // Removing before adding keeps the same handler from being subscribed twice.
            NewDecodedMediaFrameEvent -= decodedFramesCallback;
            NewDecodedMediaFrameEvent += decodedFramesCallback;
            // Delegates are immutable, so the setup data holds a copy of the current invocation
            // list. It is reassigned after every change, and agents built later take it through
            // FillVideoGraphSetupData.
            VideoGraphSetupData.NewDecodedImageCallback = NewDecodedMediaFrameEvent;
        }

        public void DeregisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback)
        {
            NewDecodedMediaFrameEvent -= decodedFramesCallback;
            VideoGraphSetupData.NewDecodedImageCallback = NewDecodedMediaFrameEvent;
        }

        public void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback,
            MediaFrameTargetFormat targetFormat)
        {
            // The format is stored on the setup data before the callback is registered, so the
            // next agent built uses it.
            TargetFormat = targetFormat;
            VideoGraphSetupData.TargetFormat = TargetFormat;
            RegisterForDecodedFrames(decodedFramesCallback);
        }

        /// <summary>
        /// Function to be called when media frame received
        /// </summary>
        /// <param name="newMediaFrame"></param>
        /// <returns></returns>
        public ErrorCode OnNewMediaFrame(MediaFrame newMediaFrame)
        {
            ErrorCode ret = ErrorCode.eEC_OK;
            // A streaming-codec frame without Continue starts a new run, so delta frames are
            // ignored again until the next keyframe.
            if (newMediaFrame.MediaCodec.IsStreamingCodec() && !newMediaFrame.Continue)
            {
                _ignoreLeadingPFrames = true;
            }

            // A failure here reports eEC_MEDIA_PIPELINE and stops the frame from reaching any
            // graph.
            if (!CheckPrivacyMask(ref newMediaFrame))
            {
                return HandlePrivacyMaskFailure();
            }

            // With a transcoding stream, the JPEG handler checks the frame resolution against the
            // channel data first. Frames are diverted to the stream, without local rendering, when
            // the channel is streaming-only or the frame is audio.
            if (TranscodingStream != null)
            {
                _transcodingJpegHandler.CheckResolution(newMediaFrame, ref TranscodingStream.TransCodingGatewayChannelData);
                if (TranscodingStream.TransCodingGatewayChannelData.StreamingOnlyNoTranscoding || newMediaFrame.IsAudioFrame)
                {
                    EnqueueFrameForTranscoding(newMediaFrame);
                    return ErrorCode.eEC_OK;
                }
            }

            switch (newMediaFrame.FrameType)
            {
                case FrameType.JPEG:
                    ret = SetImageDataForDirectShow(newMediaFrame);
                    break;
                case FrameType.PCM:
                    SetAudioData(newMediaFrame);
                    break;
                case FrameType.IFRAME:
                case FrameType.KEYFRAME:
                case FrameType.KEYFRAME_PNG:
                case FrameType.IFRAME_H265:
                case FrameType.VIDEOJSON:
                case FrameType.VIDEOJSON_PREROLL:
                    // For devices in the UEFD2 group, keyframe-type frames are dropped here and do
                    // not clear _ignoreLeadingPFrames.
                    if (DeviceDefinition != null && DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VS_DEVICE_GROUP_UEFD2))
                    {
                        return ErrorCode.eEC_OK;
                    }
                    ret = SetImageDataForDirectShow(newMediaFrame);
                    // After a keyframe has been handed on, delta frames may be rendered. This is
                    // set even when the push returned an error.
                    _ignoreLeadingPFrames = false;
                    break;
                case FrameType.PFRAME:
                case FrameType.DELTA_FRAME:
                    if (_ignoreLeadingPFrames)
                    {
                        // While waiting for a keyframe, a delta frame is not decoded. Only its
                        // timestamp is passed to the image handler, when an agent exists.
                        var videoGraphAgent = _videoGraphAgent;
                        var handler = videoGraphAgent?.MyImageHandler;
                        handler?.TrackTimestamp(null, newMediaFrame);
                    }
                    else
                    {
                        ret = SetImageDataForDirectShow(newMediaFrame);
                    }

                    break;
                case FrameType.DECODED_IMAGE:
                    // Already decoded images skip agent creation. With no video agent this returns
                    // Codec_PCH_SAMPLE_FORMAT.
                    ret = PushNewSample(newMediaFrame);
                    break;
                case FrameType.CABAC:
                case FrameType.SMPTETIME:
                case FrameType.GENERIC_ANALYTICS_DATA:
                    SetTrackingData(newMediaFrame);
                    break;
                default:
                    break;
            }

            // When rendering succeeded, a pending dewarping error is returned in its place, so
            // dewarping problems reach the caller and ErrorCallback.
            if (ret == ErrorCode.eEC_OK && Dewarping != null)
            {
                ret = Dewarping.DewarpingError.Code;
            }

            // These two codes go back to the caller without invoking ErrorCallback. The comparison
            // is done on the integer values.
            if ((int) ret == (int) ErrorCode.ReplacementImagePluginNeedsDecodedImage ||
                (int) ret == (int) ErrorCode.eEC_USER_CANCEL)
            {
                return ret;
            }
            if (ErrorCallback != null && ret != ErrorCode.eEC_OK)
                ErrorCallback(new ErrorState(ret));
            return ret;
        }

        private ErrorCode HandlePrivacyMaskFailure()
        {
            Log.Error("OnNewMediaFrame", "CheckPrivacyMask failed.");
            ErrorCallback?.Invoke(new ErrorState(ErrorCode.eEC_MEDIA_PIPELINE));
            return ErrorCode.eEC_MEDIA_PIPELINE;
        }

        private void EnqueueFrameForTranscoding(MediaFrame newMediaFrame)
        {
            // A VIDEOJSON frame carries its frames in Preroll. Those frames are enqueued, not the
            // wrapper itself, and the codec is recorded for the channel.
            if (newMediaFrame.FrameType == FrameType.VIDEOJSON) // is in preroll from ImageHandler now
            {
                TranscodingStream.TransCodingGatewayChannelData.StreamingCodec = newMediaFrame.MediaCodec;
                foreach (MediaFrame preRollFrame in newMediaFrame.Preroll)
                {
                    TranscodingStream.EnqueueMediaFrame(preRollFrame);
                }
            }
            else if (newMediaFrame.IsVideoFrame)
            {
                TranscodingStream.TransCodingGatewayChannelData.StreamingCodec = newMediaFrame.MediaCodec;
                TranscodingStream.EnqueueMediaFrame(newMediaFrame);
            }
            else if (newMediaFrame.FrameType == FrameType.PCM)
            {
                TranscodingStream.EnqueueMediaFrame(newMediaFrame);
            }
        }

        private void SetTrackingData(MediaFrame newMediaFrame)
        {
            // Tracking data is dropped while a stop is in progress.
            if (_stopThreadRunning == 1)
            {
                Log.Debug("SetTrackingData",
                    "SolneDorVideo is shutting down, Frame " + newMediaFrame.FrameType.ToString() + " ignored ");
                return;
            }

            try
            {
                if (_videoGraphAgent != null)
                {
                    ErrorCode hr = _videoGraphAgent.PushNewTrackingDataSample(newMediaFrame);
                    if (hr != ErrorCode.eEC_OK)
                    {
                        ErrorCallback?.Invoke(new ErrorState(hr));
                        MyVideoError = hr;
                    }

                    // With an agent present, the method returns here, and an error has already
                    // been reported once above.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Error("SetTrackingData", $"Error in SolneDorVideo PushNewTrackingDataSample {ex}");
                MyVideoError = ErrorCode.eEC_ANALYTICS;
            }

            // Reached only when there is no video agent or the push threw. A previously stored
            // MyVideoError is then reported again.
            if (MyVideoError != ErrorCode.eEC_OK)
            {
                if (ErrorCallback != null)
                {
                    ErrorCallback(new ErrorState(MyVideoError));
                }
            }
        }

        /// <summary>
        /// Called from CreateNewGraphAgent while _graphAgentLock is held. Returns eEC_USER_CANCEL
        /// after disposal and TooLittleResourcesAvailable when the resource checker refuses;
        /// otherwise returns the agent's init result.
        /// </summary>
        private ErrorCode InitGraphAgent(MediaFrame newMediaFrame)
        {
            _graphAgentLock.ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;

            if (_disposed)
            {
                _graphAgentLock.ThreadID = 0;
                return ErrorCode.eEC_USER_CANCEL;
            }

            if (!_resourceChecker.AreResourcesAvailable())
            {
                Log.Warn("InitGraphAgent", "Low System resources. Do not initialize new GraphAgents.");
                MyVideoError = ErrorCode.TooLittleResourcesAvailable;
                return MyVideoError;
            }

            VideoGraphSetupData.VideoDestination = VideoDestination.Screen;
            // The count before the increment becomes the instance number. For example, with 3
            // graphs counted, this graph gets instance 3 and the count becomes 4.
            VideoGraphSetupData.GraphInstance = NumberOfFilterGraphs;
            Interlocked.Increment(ref NumberOfFilterGraphs);

            VideoGraphSetupData.InitAsService = false;
            if (_streamType == StreamMode.Archive)
            {
                VideoGraphSetupData.IsArchiveVideo = true;
            }

            // Without a render window the graph is set up with InitAsService true.
            if (RenderWindowViewModel == null)
            {
                VideoGraphSetupData.InitAsService = true;
                VideoGraphSetupData.VideoDestination = VideoDestination.NullRenderer;
            }

            FillVideoGraphSetupData(newMediaFrame);
            // Runs before the new agent is assigned. If an old agent with a mismatched
            // sample-grabber setup still exists, it is stopped here.
            CheckIfSampleGrabberIsNeeded();
            // An AVI export uses one ExportGraphAgent for video and, when WithAudio is set, also
            // for audio. It counts as one graph.
            if (_exportVideoSetupData != null && _exportVideoSetupData.ExportAviFile)
            {
                VideoGraphSetupData.VideoDestination = VideoDestination.AVIFile;
                MyVideoError = ErrorCode.eEC_OK;
                _exportVideoSetupData.VideoGraphSetupData = VideoGraphSetupData;
                _audioGraphSetupData.UpdateDecodedFrameTime = FrameTimeChanged;
                _exportVideoSetupData.AudioGraphSetupData = _audioGraphSetupData;
                // The export records the timestamp of the first frame that built the agent.
                _exportVideoSetupData.FirstFrameTimeStamp = newMediaFrame.TimeStamp;
                ExportGraphAgent exportGraphAgent = new ExportGraphAgent();
                _videoGraphAgent = exportGraphAgent;
                _videoGraphAgent.Dewarping = Dewarping;
                // Devices in the Hanwha group force deinterlacing in both the export and the live
                // branch.
                if (DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VS_DEVICE_GROUP_HANWHA))
                {
                    _videoGraphAgent.SetForceDeinterlacing();
                }
                exportGraphAgent.InitExportGraphControl(_exportVideoSetupData);
                {
                    if (_exportVideoSetupData.WithAudio)
                    {
                        _audioGraphAgent = exportGraphAgent;
                    }
                }
            }
            else //Live
            {
                VideoGraphSetupData.VideoDestination = VideoDestination.Screen;
                _videoGraphAgent = new GraphAgent() { Dewarping = this.Dewarping, RenderWindowViewModel = this.RenderWindowViewModel };
                if (DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VS_DEVICE_GROUP_HANWHA))
                {
                    _videoGraphAgent.SetForceDeinterlacing();
                }
                // Only the live branch checks the init result. On failure the caller stops and
                // discards the half-built agent.
                MyVideoError =_videoGraphAgent.InitVideoGraphAgent(VideoGraphSetupData);

                if (MyVideoError != ErrorCode.eEC_OK)
                {
                    return MyVideoError;
                }
            }
            // Reached only on success or in the export branch. The handler is started before the
            // caller pushes the first sample.
            _videoGraphAgent.StartHandler();

            _graphAgentLock.ThreadID = 0;

            return MyVideoError;
        }

        private void FillVideoGraphSetupData(MediaFrame newMediaFrame)
        {
            VideoGraphSetupData.CameraEntity = VideoSourceEntity;
            // Size and codec of the frame that builds the agent are stored. IsResolutionChanged
            // compares every later frame against them.
            VideoGraphSetupData.SampleHeight = newMediaFrame.Height;
            VideoGraphSetupData.SampleWidth = newMediaFrame.Width;
            VideoGraphSetupData.VideoCodec = newMediaFrame.MediaCodec;
            VideoGraphSetupData.TranscodingStream = TranscodingStream;
            VideoGraphSetupData.NewDecodedImageCallback = NewDecodedMediaFrameEvent;
            VideoGraphSetupData.DewarpingOptions = DewarpingOptions;
            VideoGraphSetupData.TargetFormat = TargetFormat;
            // The analytics overlay flags are filtered by selection at build time. Each push
            // filters them again.
            VideoGraphSetupData.MyImageEffects = CalculateEffectiveImageEffects(_myImageEffects);
            VideoGraphSetupData.UpdateDecodedFrameTime = FrameTimeChanged;
            VideoGraphSetupData.ErrorCallback = ErrorCallback;
        }

        /// <summary>
        /// Audio graphs are built only for live playback. SetAudioData does not call this when
        /// export data is set.
        /// </summary>
        private void InitAudioGraphAgent(MediaFrame newMediaFrame)
        {
            // The graph count is incremented here even when _myVolume is -1 and no agent is built.
            _audioGraphSetupData.GraphInstance = NumberOfFilterGraphs;
            Interlocked.Increment(ref NumberOfFilterGraphs);

            _audioGraphSetupData.CamName = VideoSourceEntity.Name;
            _audioGraphSetupData.AudioSource = newMediaFrame.MediaCodec;
            _audioGraphSetupData.Bitrate = newMediaFrame.AudioBitrate;
            _audioGraphSetupData.SampleRate = newMediaFrame.AudioSampleRate;

            if (DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VS_DEVICE_GROUP_UEFD2))
            {
                _audioGraphSetupData.UpdateDecodedFrameTime = FrameTimeChanged;
            }

            // Muted means no audio graph. The new agent gets the current volume from
            // OnAudioChanged. If that call mutes, SetVolume disposes the agent and the null check
            // below skips Start.
            if (_myVolume != -1)
            {
                lock (_graphAgentLock)
                {
                    _graphAgentLock.ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    _audioGraphAgent = new GraphAgent();
                    _audioGraphAgent.InitAudioGraphControl(_audioGraphSetupData);
                    _graphAgentLock.ThreadID = 0;
                }

                OnAudioChanged();
            }

            if (_audioGraphAgent == null)
            {
                return;
            }

            _audioGraphAgent.Start();
        }

        public bool IsResolutionChanged(MediaFrame frame)
        {
            // A change of codec counts as well. For example, a setup of 1920x1080 H.264 against a
            // 1920x1080 H.265 frame returns true.
            return VideoGraphSetupData.SampleWidth != frame.Width || VideoGraphSetupData.SampleHeight != frame.Height || frame.MediaCodec != VideoGraphSetupData.VideoCodec;
        }

        private ErrorCode SetImageDataForDirectShow(MediaFrame newMediaFrame)
        {
            try
            {
                // Frames are dropped while a stop is in progress and reported as eEC_OK.
                if (_stopThreadRunning == 1)
                {
                    Log.Debug("SetImageDataForDirectShow",
                        "VideoGraph for " + VideoGraphSetupData.LogString +
                        "is shutting down, Frame " + newMediaFrame.FrameType.ToString() + " ignored ");
                    return ErrorCode.eEC_OK;
                }

                // A frame whose header fails to parse is dropped without an error.
                if (!MediaFrameParser.ParseMediaFrameHeader(ref newMediaFrame, ""))
                {
                    return ErrorCode.eEC_OK;
                }

                // For AVI export, a size or codec change does not rebuild the graph.
                if (IsResolutionChanged(newMediaFrame) && VideoGraphSetupData.VideoDestination != VideoDestination.AVIFile)
                {
                    _ignoreLeadingPFrames = true;
                    // A delta frame cannot start a new graph, so it is only timestamp-tracked
                    // until a keyframe arrives.
                    if (newMediaFrame.FrameType == FrameType.DELTA_FRAME)
                    {
                        var videoGraphAgent = _videoGraphAgent;
                        var handler = videoGraphAgent?.MyImageHandler;
                        handler?.TrackTimestamp(null, newMediaFrame);
                        return ErrorCode.eEC_OK;
                    }

                    // Stops synchronously so that _videoGraphAgent is null below and a new agent
                    // is built from this frame's dimensions and codec.
                    StopGraph();
                }

                // May also stop the current agent, if its sample-grabber registration no longer
                // matches.
                CheckIfSampleGrabberIsNeeded();
                if (_videoGraphAgent == null)
                {
                    // CreateNewGraphAgent pushes this frame itself, so it is not pushed again
                    // below.
                    ErrorCode hr = CreateNewGraphAgent(newMediaFrame);
                    if (hr != ErrorCode.eEC_OK && (int)hr != (int)ErrorCode.ReplacementImagePluginNeedsDecodedImage && (int)hr != (int)ErrorCode.eEC_USER_CANCEL)
                    {
                        ErrorCallback?.Invoke(new ErrorState(hr));
                    }

                    return hr;
                }

                return PushNewSample(newMediaFrame);
            }
            catch (Exception ex)
            {
                Log.Error("SetImageDataForDirectShow", $"{ex}");
                return ErrorCode.eEC_RENDER_IMAGE_DATA;
            }
        }

        private ErrorCode PushNewSample(MediaFrame newMediaFrame)
        {
            if (_videoGraphAgent == null)
            {
                return ErrorCode.Codec_PCH_SAMPLE_FORMAT;
            }

            ErrorCode hr = _videoGraphAgent.PushNewSample(newMediaFrame, CalculateEffectiveImageEffects(_myImageEffects));
            // Any failure other than the replacement-image code stops the graph, so the next frame
            // builds a fresh agent. eEC_USER_CANCEL is neither logged nor passed to ErrorCallback.
            if (hr != ErrorCode.eEC_OK && (int)hr != (int)ErrorCode.ReplacementImagePluginNeedsDecodedImage)
            {
                StopGraph();
                if ((int) hr != (int) ErrorCode.eEC_USER_CANCEL)
                {
                    Log.Info("PushNewSample", "PushNewSample failed. StopGraphs for re init");
                    ErrorCallback?.Invoke(new ErrorState(hr));
                }
            }

            return hr;
        }

        private ErrorCode CreateNewGraphAgent(MediaFrame newMediaFrame)
        {
            lock (_graphAgentLock)
            {
                // A final frame with no data does not build a graph.
                if (newMediaFrame.LastFrame && newMediaFrame.FrameData == null)
                {
                    return ErrorCode.eEC_OK;
                }

                // Order matters: init, then push the first frame, then Start. Each failure stops
                // the graph so the following frame retries from scratch.
                ErrorCode hr = InitGraphAgent(newMediaFrame);
                if (hr != ErrorCode.eEC_OK)
                {
                    StopGraph();
                    if ((int)hr != (int)ErrorCode.eEC_USER_CANCEL)
                    {
                        Log.Info("CreateNewGraphAgent", "InitGraphAgent failed. StopGraphs for re init");
                    }

                    return hr;
                }

                ErrorCode pushResult = _videoGraphAgent.PushNewSample(newMediaFrame, CalculateEffectiveImageEffects(_myImageEffects));
                if (pushResult != ErrorCode.eEC_OK && (int)pushResult != (int)ErrorCode.ReplacementImagePluginNeedsDecodedImage)
                {
                    StopGraph();
                    // A user cancel during the first push is reported to the caller as success.
                    if ((int)ErrorCode.eEC_USER_CANCEL == (int)pushResult)
                    {
                        return ErrorCode.eEC_OK;
                    }
                    Log.Info("CreateNewGraphAgent", "PushNewSample failed. StopGraphs for re init");
                    return pushResult;
                }

                hr = _videoGraphAgent.Start();
                if (hr != ErrorCode.eEC_OK)
                {
                    StopGraph();
                    if ((int)hr != (int)ErrorCode.eEC_USER_CANCEL)
                    {
                        Log.Info("CreateNewGraphAgent", "Graph agent start failed. StopGraphs for re init");
                    }

                    return hr;
                }

                // Returns the push result, which can be ReplacementImagePluginNeedsDecodedImage
                // even though the graph started.
                return pushResult;
            }
        }

        private void SetAudioData(MediaFrame newMediaFrame)
        {
            try
            {
                if (_stopThreadRunning == 1)
                {
                    Log.Debug("SetAudioData",
                        "AudioGraph for " + _audioGraphSetupData.LogString +
                        "is shutting down, Frame " + newMediaFrame.FrameType.ToString() + " ignored ");
                    return;
                }

                if (!MediaFrameParser.ParseMediaFrameHeader(ref newMediaFrame, ""))
                {
                    return;
                }

                // In live playback, audio is dropped while muted. For export the frame continues
                // to the export agent.
                if (_myVolume == -1 && _exportVideoSetupData == null)
                {
                    return;
                }

                // During export no audio agent is built here. Frames reach the shared export agent
                // only if it was assigned as the audio agent at init.
                if (_audioGraphAgent == null && _exportVideoSetupData == null)
                {
                    InitAudioGraphAgent(newMediaFrame);
                }

                _audioGraphAgent?.PushNewAudioSample(newMediaFrame);
            }
            catch (Exception ex)
            {
                Log.Error("SetAudioData", $"{ex}");
            }
        }

        public VsDewarping GetDewarpingOptions()
        {
            // Dewarping is asked only when the setup carries dewarping options; otherwise the
            // result is null.
            if (VideoGraphSetupData.DewarpingOptions != null)
            {
                return Dewarping.GetDewarpingOptions();
            }
            return null;
        }

        public void SetDewarpingPositionAbsolute(DewarpingPosition dewarpingPosition)
        {
            Dewarping?.SetAbsoluteDewarpingPosition(dewarpingPosition);
        }

        public bool CheckPrivacyMask(ref MediaFrame newMediaFrame)
        {
            // Audio and other non-video frames pass without a mask.
            if (!newMediaFrame.IsVideoFrame)
            {
                return true;
            }

            // When the sequence id differs from the setup's, the frame passes without a check and
            // no mask is attached.
            if (VideoGraphSetupData.SequenceId != newMediaFrame.SequenceId) // don't check PrivacyMask if new InitVideoSegment
            {
                return true;
            }

            // Warm-up frames skip the validity refresh but still receive the current mask below.
            if (!newMediaFrame.IsPrivacyWarmupFrame)
            {
                // The mask is refreshed when none is cached or the frame timestamp lies outside
                // ValidFrom..ValidTill. Live uses the newest mask, archive the mask valid at the
                // frame's timestamp.
                if (PrivacyMask == null || PrivacyMask.ValidFrom > newMediaFrame.TimeStamp ||
                    (newMediaFrame.TimeStamp > PrivacyMask.ValidTill))
                {
                    PrivacyMask = _streamType.Equals(StreamMode.Live)
                        ? VideoSourceEntity.GetNewestPrivacyMask()
                        : VideoSourceEntity.GetPrivacyMask(newMediaFrame.TimeStamp);
                    // With no mask available the frame is refused and eEC_MEDIA_PIPELINE is
                    // reported.
                    if (PrivacyMask == null)
                    {
                        ErrorCallback?.Invoke(new ErrorState(ErrorCode.eEC_MEDIA_PIPELINE));
                        return false;
                    }
                }
            }

            newMediaFrame.PrivacyMask = PrivacyMask;
            return true;
        }

        public bool ManualRotate180
        {
            // Flag changes take effect on the next pushed frame, because PushNewSample reads
            // _myImageEffects each time.
            get => (_myImageEffects & ImageEffectsFlags.MANUAL_ROTATION) > 0;

            set
            {
                if (value) //Wert der Checkbox
                {
                    _myImageEffects |= ImageEffectsFlags.MANUAL_ROTATION;
                }
                else //Wert der Checkbox
                {
                    _myImageEffects &= ~ImageEffectsFlags.MANUAL_ROTATION;
                }
            }
        }

        public bool ShowTrackingData
        {
            get
            {
                return (_myImageEffects & ImageEffectsFlags.TRACKING_DATA) > 0;
            }

            set
            {
                if (value) //Wert der Checkbox
                {
                    _myImageEffects |= ImageEffectsFlags.TRACKING_DATA;
                }
                else //Wert der Checkbox
                {
                    _myImageEffects &= ~ImageEffectsFlags.TRACKING_DATA;
                    // Switching tracking data off also clears classification. That setter, given
                    // false, only clears its own flag, so the two setters do not recurse.
                    ShowClassification = false;
                }
            }
        }


        public bool ShowRules
        {
            get
            {
                return (_myImageEffects & ImageEffectsFlags.SHOW_RULES) > 0;
            }

            set
            {
                if (value) //Wert der Checkbox
                {
                    _myImageEffects |= ImageEffectsFlags.SHOW_RULES;
                }
                else //Wert der Checkbox
                {
                    _myImageEffects &= ~ImageEffectsFlags.SHOW_RULES;
                }
            }
        }

        public bool ShowClassification
        {
            get
            {
                return (_myImageEffects & ImageEffectsFlags.SHOW_CLASSIFICATION) > 0;
            }

            set
            {
                if (value) //Wert der Checkbox
                {
                    _myImageEffects |= ImageEffectsFlags.SHOW_CLASSIFICATION;
                    // Classification depends on tracking data, so it switches that on. The
                    // tracking setter, given true, only sets its flag.
                    ShowTrackingData = true;
                }
                else //Wert der Checkbox
                {
                    _myImageEffects &= ~ImageEffectsFlags.SHOW_CLASSIFICATION;
                }
            }
        }

        public bool ShowPath
        {
            get
            {
                return (_myImageEffects & ImageEffectsFlags.SHOW_PATH) > 0;
            }

            set
            {
                if (value) //Wert der Checkbox
                {
                    _myImageEffects |= ImageEffectsFlags.SHOW_PATH;
                    // Path display also needs tracking data, so it switches that on.
                    ShowTrackingData = true;
                }
                else //Wert der Checkbox
                {
                    _myImageEffects &= ~ImageEffectsFlags.SHOW_PATH;
                }
            }
        }

        public void MouseWheel(int delta)
        {
            // Mouse and PTZ input all go straight to Dewarping, which is created in the
            // constructor and so is always present.
            Dewarping.DewarpingMouseWheel(delta);
        }

        public void MouseMove(bool mouseButton, int x, int y)
        {
            Dewarping.DewarpingRelativeMouseMove(mouseButton, x, y);
        }

        public void MouseDown(int x, int y)
        {
            Dewarping.DewarpingMouseDown(x, y);
        }

        public void MouseUp(int x, int y)
        {
            Dewarping.DewarpingMouseUp(x, y);
        }

        public void RelativePTZ(int x, int y, int z)
        {
            Dewarping.RelativePTZ(x, y, z);
        }

        private void CheckIfSampleGrabberIsNeeded()
        {
            // An export in the original streaming format never triggers a rebuild for
            // sample-grabber reasons.
            if (_exportVideoSetupData != null && _exportVideoSetupData.IsExportInOriginalStreamingFormat)
            {
                return;
            }
            if (_videoGraphAgent != null)
            {
                // The agent is stopped when either the canvas grabber or the RGB callback
                // registration no longer matches what the agent is meant to use, so the next frame
                // rebuilds it.
                if (_videoGraphAgent.IsCanvasSampleGrabberRegistered !=
                    _videoGraphAgent.UseCanvasSampleGrabber
                    || _videoGraphAgent.MyImageHandler.IsRgbCallbackRegistered != _videoGraphAgent.MyImageHandler.VideoGraphSetupData.UseRgbVideoSampleGrabber)
                {
                    StopGraph();
                }
            }
        }

        /// <summary>
        /// Removes the "Show Analytic Data Flags, if the tile should not show analytic data"
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        private ImageEffectsFlags CalculateEffectiveImageEffects(ImageEffectsFlags original)
        {
            // With no flags set, there is nothing to filter.
            if (original == ImageEffectsFlags.NONE)
            {
                return ImageEffectsFlags.NONE;
            }
            var newImageEffects = original;
            // For example, TRACKING_DATA | MANUAL_ROTATION on an unselected tile, with
            // AnalyticsShowDataInAllTiles off, becomes MANUAL_ROTATION alone. Rotation is never
            // removed.
            if (AnalyticsDataImageEffectsShouldBeCleared())
            {
                newImageEffects &= ~ImageEffectsFlags.TRACKING_DATA; //Show Analytic data
                newImageEffects &= ~ImageEffectsFlags.SHOW_RULES;
                newImageEffects &= ~ImageEffectsFlags.SHOW_CLASSIFICATION;
                newImageEffects &= ~ImageEffectsFlags.SHOW_PATH;
            }
            return newImageEffects;
        }

        private bool AnalyticsDataImageEffectsShouldBeCleared()
        {
            // Overlays are cleared only for an unselected tile while the global setting does not
            // show analytics in every tile.
            return !Selected && !ConfigurationManager.Conf.AnalyticsShowDataInAllTiles;
        }

        /// <summary>
        /// Adds an image processor to the processors that an be invoked during showing the available image.
        /// </summary>
        /// <param name="imageProcessor">
        /// The image processor to be invoked. Should not be null and bring its own target image part definition.
        /// </param>
        public void AddImageProcessor(IImageProcessor imageProcessor)
        {
            if (imageProcessor != null)
            {
                // Null is ignored. Processors are stored on the current VideoGraphSetupData, so
                // agents built from that setup see them.
                VideoGraphSetupData.ImageProcessors.Add(imageProcessor);
            }
        }

        /// <summary>
        /// Removes an image processor from the processors that an be invoked during showing the available image.
        /// </summary>
        /// <param name="imageProcessor">
        /// The image processor to be removed.
        /// </param>
        public void RemoveImageProcessor(IImageProcessor imageProcessor)
        {
            // Removing a processor that is not registered has no effect.
            VideoGraphSetupData.ImageProcessors.Remove(imageProcessor);
        }

        /// <summary>
        /// Gets whether there are image processors registered to this render facade.
        /// </summary>
        public bool HasImageProcessors
        {
            get
            {
                return VideoGraphSetupData.ImageProcessors.Any();
            }
        }
    }
}
