/*
 * Builds, runs and tears down one DirectShow filter graph that is fed with media frames pushed in
 * by the caller. Video setup creates the graph and adds a generic sample source filter driven by
 * an ImageHandler, then a decoder, then optional scaler, stream-combine, sample-grabber and
 * encoder stages, and finally a concrete renderer or a null renderer. Each connect step moves
 * VideoOutputPinToBeRendered to the newest output pin, so the next stage attaches there. Audio
 * setup follows the same pattern with an AudioHandler. Callers initialise, call Start (which
 * launches a media-event thread and runs the graph), push frames, and finally Dispose, which
 * stops, aborts and releases the graph. MyErrorCode keeps the last recorded failure and blocks
 * further video pushes while it is not OK.
 */
using DirectShowLib;
using Lanratra.Media.Contract.Enums;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;
using SolneDor.Base.Configuration;
using SolneDor.Base.Helpers;
using SolneDor.Media.ComInterop;
using SolneDor.Media.DirectShowRenderer;
using SolneDor.Media.FilterImport;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ErrorCode = SolneDor.Base.ErrorCode;

namespace SolneDor.Media
{
    /// <summary>
    /// The callback interfaces let one instance serve several roles. It is the sample grabber
    /// callback, the decoder and encoder log sink, the encoder sample sink and the RGB last-frame
    /// sink. Grabber buffers and encoder samples both end in OnNewSample; RGB frames end in
    /// OnRGBSample.
    /// </summary>
    public class GraphAgent : IDisposable, ISampleGrabberCB, IffDirectShowLogCallback, IffDirectShowEncoderLogCallback, IEncoderSampleCallback, IGraphAgentApplicator, IRGBCallback
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GraphAgent));
        private static readonly Dictionary<string, LibraryModule> LibraryModules = new Dictionary<string, LibraryModule>();
        private static readonly object LibraryModulesLock = new object();
        private const int S_OK = 0;
        /// <summary>
        /// Serialises InitVideoGraphAgent against Dispose, so a graph is not built while it is
        /// being torn down. Once Dispose has run under this lock, later init calls see _disposed
        /// and return goErr_AlreadyDisposed.
        /// </summary>
        private readonly object _createLock = new object();
        /// <summary>
        /// Held by CloseInterfaces and DecodeToCache. Feeding the decoder cache therefore cannot
        /// overlap the release of VideoDecoder or the freeing of _sharedDecoderMemory.
        /// </summary>
        private readonly object _videoDecoderLock = new object();
        /// <summary>
        /// Starts as an empty setup so that logging and thread naming can read LogString before any
        /// audio init. InitAudioGraphInternal replaces it.
        /// </summary>
        private AudioGraphSetupData _audioGraphSetupData = new AudioGraphSetupData();
        protected VideoGraphSetupData VideoGraphSetupData = new VideoGraphSetupData();
        /// <summary>
        /// Raised by the media-event thread when its loop ends. It starts as VideoGraphCompleted,
        /// which sets GraphExitCompleted, and is set to null during close so that no completion
        /// callback reaches this agent after teardown has begun.
        /// </summary>
        private EventHandler _completed;
        /// <summary>
        /// Set by CloseInterfaces and polled by EventWait on each loop iteration. When EventWait
        /// sees it, the loop ends with UserAbort.
        /// </summary>
        private bool _shutdownMediaEventThread;
        private bool _disposed;

        /// <summary>
        /// Filled either by OnRGBSample or by the dewarping branch of GetLastImage. It is the value
        /// GetLastImage returns.
        /// </summary>
        private BitmapSource _lastSavedFrame;
        public RenderWindowViewModel RenderWindowViewModel { get; set; }

        /// <summary>
        /// Held only between AddNullRendererToGraph and the finally block of RenderVideoGraph,
        /// which releases this reference after rendering.
        /// </summary>
        private IBaseFilter _myNullRenderer;
        private IMediaControl _myMediaControl;
        private IMediaEvent _myMediaEvent;
        private IMediaFilter _myMediaFilter;
        /// <summary>
        /// Set once by CloseInterfaces and never cleared in this class. After that, push methods
        /// return OK without work and RenderVideoGraph refuses to run.
        /// </summary>
        internal bool IsClosing { get; private set; } = false;
        private IBaseFilter _myGenericImageSourceFilter;

        protected IBaseFilter VideoDecoder;
        private IBaseFilter _videoEncoder;
        protected ISampleGrabber MySampleGrabber;
        private ISampleGrabber _myRTSPSampleGrabber;
        private IffDirectShowCodecInterface _solneDorDecoderInterface;
        private IffDirectShowEncoderInterface _lanratraEncoderInterface;

        /// <summary>
        /// Current tail of the video chain. Each successful connect replaces it with the downstream
        /// filter's output pin, so the next filter attaches at the end and rendering starts from
        /// the last stage.
        /// </summary>
        protected IPin VideoOutputPinToBeRendered;
        protected IPin AudioOutputPinToBeRendered;

        private IBaseFilter _myAudioDecoder = null;
        private IBaseFilter _myGenericAudioSourceFilter;
        private IBasicAudio _myBasicAudio;
        public ImageHandler MyImageHandler;
        public AudioHandler MyAudioHandler;

        public Renderer ConcreteRenderer { get; private set; }

        public Dewarping Dewarping { get; set; }

        private Thread _mediaEventThread;

        /// <summary>
        /// Stays true unless audio is added to an existing video graph that writes an AVI file. In
        /// that case the media control, filter and event interfaces come from the video render
        /// path, and RenderAudioGraph leaves them alone.
        /// </summary>
        private bool _audioOnlyGraph = true;
        /// <summary>
        /// Gate used by PushNewSample. While it is set, P frames are dropped until an I, preroll or
        /// SEI-I frame arrives. It is re-armed by Pause, by a discontinuity and by a sample buffer
        /// overflow.
        /// </summary>
        private bool _checkForFirstIFrame = true;
        private FrameTypeParser _frameTypeParser = new FrameTypeParser();
        private int _sharedDecoderMemorySize;
        /// <summary>
        /// Unmanaged staging buffer that DecodeToCache hands to the decoder. It only grows, is
        /// sized by _sharedDecoderMemorySize, and is freed in CloseInterfaces.
        /// </summary>
        private IntPtr _sharedDecoderMemory = IntPtr.Zero;
        public IFilterGraph2 FilterGraph { get; private set; }
        public ErrorCode MyErrorCode { get; set; }
        public bool GraphExitCompleted { get; private set; } = false;
        protected int JpegSequenceFPS = 0;
        protected ImageProcessorApplicator ImageProcessorApplicator;
        protected VideoScaling VideoScaling;
        private CSIR_RTVC_ScaleFilter _myScalingFilter;
        private CSIR_RTVC_ScaleFilter _outputScalingFilter;
        /// <summary>
        /// Pixel count above which CheckMaxResolution inserts a downscaler in front of the encoder.
        /// </summary>
        private const double ENCODER_LIMIT = 9400000;
        /// <summary>
        /// Set by SetForceDeinterlacing. AddVideoDecoder passes it on, so it only takes effect when
        /// it is set before InitVideoGraphAgent.
        /// </summary>
        private bool _forceDeinterlacingProperty = false;

        /// <summary>
        /// Registers the agent in GraphStatistic's living count, which Dispose decrements. It also
        /// wires the completion handler and creates the VideoScaling helper that CheckMaxResolution
        /// uses for encoder downscaling.
        /// </summary>
        public GraphAgent()
        {
            GraphStatistic.GetInstance().LivingGraphAgentsAdd();
            RenderWindowViewModel = null;
            _completed = VideoGraphCompleted;
            VideoScaling = new VideoScaling();
        }

        /// <summary>
        /// A finalizer still runs Dispose synchronously when the owner never disposed. That keeps
        /// the statistics counters balanced and lets the graph's COM references be released on the
        /// finalizer thread.
        /// </summary>
        ~GraphAgent()
        {
            if (!_disposed)
            {
                Log.Warn("GraphAgent", "Finalizer called but not disposed!");
                // do not await here. If you await in a finalizer, th GC will dispose another GC Colleted Object first. Await Stuff will fail
                Dispose();
            }
        }

        /// <summary>
        /// sets for dewarping use case to old bob deinterlacing
        /// </summary>
        public void SetForceDeinterlacing()
        {
            _forceDeinterlacingProperty = true;
        }

        /// <summary>
        /// Log callback from the decoder filter. Levels starting with "STATIC" are logged without
        /// the graph's LogString; every other level is tagged with it, so lines can be matched to
        /// this graph. It returns 0 to the filter.
        /// </summary>
        public virtual int OnFilterLog(string loglevel, string logtext)
        {
            if (loglevel.StartsWith("STATIC", StringComparison.Ordinal))
            {
                Log.Info("SolneDorDecoder", loglevel + " : " + logtext);
            }
            else
            {
                Log.Info("SolneDorDecoder", VideoGraphSetupData.LogString, loglevel + " : " + logtext);
            }
            return 0;
        }

        /// <summary>
        /// Same split as OnFilterLog for the encoder's log callback, under the "LanratraEncoder"
        /// source name.
        /// </summary>
        public int OnEncoderLog(string loglevel, string logtext)
        {
            if (loglevel.StartsWith("STATIC", StringComparison.Ordinal))
            {
                Log.Info("LanratraEncoder", loglevel + " : " + logtext);
            }
            else
            {
                Log.Info("LanratraEncoder", VideoGraphSetupData.LogString, loglevel + " : " + logtext);
            }

            return 0;
        }

        /// <summary>
        /// Disposes the VideoGraphControl and all its COM Interfaces. 
        /// Also aborts the Graph.
        /// </summary>
        public void Dispose()
        {
            // Any exception from closing is logged and swallowed, and _disposed is still set
            // afterwards. A failed close therefore still blocks later InitVideoGraphAgent calls.
            lock (_createLock)
            {
                try
                {
                    // The disposing counter brackets CloseInterfaces, so GraphStatistic can show
                    // how many graphs are mid-teardown at any moment.
                    GraphStatistic.GetInstance().DisposingGraphAdd();
                    CloseInterfaces();
                    GraphStatistic.GetInstance().DisposingGraphSub();
                    GraphStatistic.GetInstance().LivingGraphAgentsSub();
                }
                catch (Exception ex)
                {
                    Log.Info("CloseInterfacesCallback", ex.GetType().Name + ", Source: " + ex.Source + ", Stack: " + ex.StackTrace);
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Teardown order matters. The handler and graph are stopped first, then the event thread
        /// is told to quit and joined, then the graph is aborted, the renderer removed, the filters
        /// stripped and released, and the decoder buffer freed. All of it runs under
        /// _videoDecoderLock, so DecodeToCache cannot be using the decoder or its buffer meanwhile.
        /// </summary>
        protected void CloseInterfaces()
        {
            lock (_videoDecoderLock)
            {
                try
                {
                    // A second close, for example Dispose after an explicit close, is only logged.
                    // IsClosing stays true after the first call.
                    if (IsClosing)
                    {
                        Log.Warn(nameof(CloseInterfaces), VideoGraphSetupData.LogString, "Close is already running");
                        return;
                    }

                    IsClosing = true;
                    // Stopping first calls StopHandler on the image handler and stops the media
                    // control, so no new samples flow while the pieces below are released.
                    Stop();
                    _shutdownMediaEventThread = true;
                    MyImageHandler?.Dispose();
                    MyImageHandler = null;
                    // Lets a running graph settle before the event thread is joined. Both waits
                    // use 1000 ms timeouts.
                    WaitForMediaControlCompletion();
                    // The thread is joined before the graph is aborted and released, because
                    // EventWait keeps calling _myMediaEvent.GetEvent until it sees the shutdown
                    // flag.
                    StopMediaEventThread();

                    if (FilterGraph != null)
                    {
                        DSHelper.CheckForError(FilterGraph.Abort(), "[" + VideoGraphSetupData.LogString + "] CloseInterfaces, Abort");
                    }

                    _completed = null;
                    // Decrements the factory's count of software renderer instances for
                    // MediaElement2D renderers, the counterpart of the increment made when such a
                    // renderer was created.
                    if (ConcreteRenderer != null && ConcreteRenderer.RenderWindowType == RenderWindowType.MediaElement2D)
                    {
                        RendererFactory.DecrementNumberOfSoftwareRendererInstances();
                    }

                    // The renderer takes its own filter out of the graph before CloseFilterGraph
                    // removes the rest and releases the interfaces. The renderer object itself is
                    // disposed only after that.
                    ConcreteRenderer?.RemoveFilter(FilterGraph);
                    CloseFilterGraph();
                    ConcreteRenderer?.Dispose();
                    ConcreteRenderer = null;

                    _frameTypeParser = null;

                    if (_sharedDecoderMemory != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_sharedDecoderMemory);
                    }

                    // Forces a full collection and waits for pending finalizers before the lock is
                    // released, so wrappers that dropped their last reference above are finalised
                    // during close.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception exception)
                {
                    Log.Error(nameof(CloseInterfaces), VideoGraphSetupData.LogString, $"Exception: {exception}");
                }
            }
        }

        /// <summary>
        /// The decoder and encoder are removed by name first, then RemoveAllFilters strips whatever
        /// else the graph holds. ReleaseFilters still reads FilterGraph, so FilterGraph is set to
        /// null only after that call. A later call finds null and does nothing.
        /// </summary>
        private void CloseFilterGraph()
        {
            if (FilterGraph != null)
            {
                if (VideoDecoder != null)
                {
                    FilterGraph.RemoveFilter(VideoDecoder);
                }

                if (_videoEncoder != null)
                {
                    FilterGraph.RemoveFilter(_videoEncoder);
                }

                DSHelper.RemoveAllFilters(FilterGraph);
                ReleaseFilters();

                FilterGraph = null;
            }
        }

        /// <summary>
        /// Both calls use a 1000 ms timeout, so this step takes at most about two seconds.
        /// WaitForCompletion is only attempted when the graph does not already report Stopped. The
        /// HRESULT is passed to CheckForError rather than returned.
        /// </summary>
        private void WaitForMediaControlCompletion()
        {
            if (_myMediaControl != null)
            {
                _myMediaControl.GetState(1000, out var myfilterState);
                if (myfilterState != FilterState.Stopped)
                {
                    DSHelper.CheckForError(_myMediaEvent.WaitForCompletion(1000, out var eventCode), "[" + VideoGraphSetupData.LogString + "] CloseInterfaces, WaitForCompletion");
                }
            }
        }

        /// <summary>
        /// When the graph has already signalled completion through VideoGraphCompleted, the join is
        /// skipped. Otherwise the thread gets 2000 ms to leave EventWait before it is aborted. The
        /// field is cleared in both cases, so StartMediaEventThread can create a new thread.
        /// </summary>
        private void StopMediaEventThread()
        {
            if (_mediaEventThread != null)
            {
                if (!GraphExitCompleted && !_mediaEventThread.Join(2000))
                {
                    Log.Info(nameof(StopMediaEventThread), VideoGraphSetupData.LogString, "Failed to stop MediaEventThread. Abort Thread");
                    _mediaEventThread.Abort();
                }

                _mediaEventThread = null;
            }
        }

        /// <summary>
        /// Releases the COM interface references created by the VideoGraphControl after a call to CloseInterfaces
        /// </summary>
        internal virtual void ReleaseFilters()
        {
            try
            {
                // FinalReleaseComObject drops every runtime reference on the wrapper at once, not
                // just one count.
                Marshal.FinalReleaseComObject(FilterGraph);

                ReleaseComObject(VideoOutputPinToBeRendered);
                VideoOutputPinToBeRendered = null;

                ReleaseComObject(MySampleGrabber);
                MySampleGrabber = null;

                ReleaseComObject(_myGenericImageSourceFilter);
                _myGenericImageSourceFilter = null;

                ReleaseAudioFilters();

                ReleaseComObject(_myMediaControl);
                _myMediaControl = null;

                ReleaseComObject(_myMediaFilter);
                _myMediaFilter = null;

                ReleaseComObject(VideoDecoder);
                VideoDecoder = null;

                ReleaseComObject(_videoEncoder);
                _videoEncoder = null;

                ReleaseComObject(_solneDorDecoderInterface);
                _solneDorDecoderInterface = null;

                ReleaseComObject(_lanratraEncoderInterface);
                _lanratraEncoderInterface = null;

                ReleaseComObject(_myMediaEvent);
                _myMediaEvent = null;
            }
            catch (Exception exception)
            {
                Log.Error(nameof(ReleaseFilters), VideoGraphSetupData.LogString + exception.Message);
            }
        }

        /// <summary>
        /// Null-tolerant wrapper, so unused optional filters such as an absent encoder or audio
        /// decoder can go through the same release list.
        /// </summary>
        private void ReleaseComObject(object comObject)
        {
            if (comObject != null)
            {
                Marshal.FinalReleaseComObject(comObject);
            }
        }

        private void ReleaseAudioFilters()
        {
            ReleaseComObject(_myGenericAudioSourceFilter);
            _myGenericAudioSourceFilter = null;

            ReleaseComObject(_myBasicAudio);
            _myBasicAudio = null;

            ReleaseComObject(_myAudioDecoder);
            _myAudioDecoder = null;

        }

        /// <summary>
        /// Runs creation under _createLock. It counts the creation in GraphStatistic, builds the
        /// chain, then renders it; a failure in either step is stored in MyErrorCode and returned.
        /// The creating counter is decremented on each exit path that follows the increment. An
        /// exception is only logged, and the method then returns whatever MyErrorCode already
        /// holds.
        /// </summary>
        public virtual ErrorCode InitVideoGraphAgent(VideoGraphSetupData myGraphSetupData)
        {
            lock (_createLock)
            {
                if (_disposed)
                {
                    Log.Info("InitVideoGraphAgent", VideoGraphSetupData.LogString, "InitVideoGraphAgent called after Dispose. Ignore");
                    return ErrorCode.goErr_AlreadyDisposed;
                }

                GraphStatistic.GetInstance().CreatingGraphAgentsAdd();

                try
                {
                    var res = InitVideoGraphInternal(myGraphSetupData);
                    if (res != ErrorCode.goErr_OK)
                    {
                        GraphStatistic.GetInstance().CreatingGraphAgentsSub();
                        MyErrorCode = res;
                        return res;
                    }

                    var renderRes = RenderVideoGraph();
                    if (renderRes != ErrorCode.goErr_OK)
                    {
                        GraphStatistic.GetInstance().CreatingGraphAgentsSub();
                        MyErrorCode = renderRes;
                        return renderRes;
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("InitVideoGraphAgent", "Error in InitGraphControl" + myGraphSetupData.LogString + exception.Message);
                }

                GraphStatistic.GetInstance().CreatingGraphAgentsSub();
                return MyErrorCode;
            }
        }

        /// <summary>
        /// Builds the video chain in a fixed order: validate the size, store the setup, create the
        /// graph, create the ImageHandler, add the source, decoder, scaler and combine stages, an
        /// optional canvas grabber, and last the transcoding stages. Each step returns its code on
        /// failure. After all steps succeed the method returns MyErrorCode.
        /// </summary>
        protected ErrorCode InitVideoGraphInternal(VideoGraphSetupData myGraphSetupData)
        {
            try
            {
                // The non-short-circuit | evaluates both checks, and either non-positive dimension
                // rejects the setup. For example, 0×480 returns
                // goErr_VGTreeInvalidSampleSizeForGraphInit before the setup is stored.
                if (myGraphSetupData.SampleWidth <= 0 | myGraphSetupData.SampleHeight <= 0)
                {
                    Log.Error("InitVideoGraphInternal", string.Format("{0} Invalid Resolution for GraphInit {1}x{2}{3}", ErrorCode.goErr_VGTreeInvalidSampleSizeForGraphInit, myGraphSetupData.SampleWidth,
                        myGraphSetupData.SampleHeight, myGraphSetupData.LogString));
                    return ErrorCode.goErr_VGTreeInvalidSampleSizeForGraphInit;
                }

                VideoGraphSetupData = myGraphSetupData;
                FixVideoDestination();

                ErrorCode errorCode;
                if (myGraphSetupData.VideoCodec != MediaCodec.Undefined)
                {
                    errorCode = SetupVideoGraph();
                    // Only a negative code counts as failure here, unlike the goErr_OK comparisons
                    // below. SetupVideoGraph returns MyErrorCode, so a previously stored negative
                    // code also stops the build.
                    if ((int)errorCode < 0)
                    {
                        MyErrorCode = errorCode;
                        return errorCode;
                    }
                }
                else
                {
                    Log.Error("InitVideoGraphInternal", ErrorCode.goErr_VGVideoCodecUndefined.ToString() + VideoGraphSetupData.LogString);
                    return ErrorCode.goErr_VGVideoCodecUndefined;
                }

                // The handler must exist before the source filter. ConfigureVideoPusher sets the
                // handler as the source pin's media type and bitmap callback, and it rejects a
                // null handler with goErr_VGPusherCreationFailed.
                AddImageHandler(ref VideoGraphSetupData, out MyImageHandler);
                // Created together with the handler. PushNewSample refuses frames with
                // goErr_VGGraphNotInitialized until both are present.
                ImageProcessorApplicator = new ImageProcessorApplicator(MyImageHandler, this);

                errorCode = AddGenericImageSourceFilterToGraph(ref _myGenericImageSourceFilter, ref VideoOutputPinToBeRendered, ref MyImageHandler, VideoGraphSetupData.SampleWidth, VideoGraphSetupData.SampleHeight);
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                errorCode = AddVideoDecoder(ref VideoDecoder, ref _myGenericImageSourceFilter, ref VideoOutputPinToBeRendered, MyImageHandler);
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                errorCode = AddScaler(ref _myScalingFilter, ref VideoOutputPinToBeRendered);
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                errorCode = AddStreamCombineFilter();
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                // The canvas grabber takes RGB24 and calls this agent's BufferCB, which routes
                // into OnNewSample. Once connected, the grabber's output becomes the tail that the
                // later stages attach to.
                if (UseCanvasSampleGrabber)
                {
                    IsCanvasSampleGrabberRegistered = true;
                    errorCode = AddSampleGrabberToGraph(MediaSubType.RGB24, this, false);
                    if (errorCode != ErrorCode.goErr_OK)
                    {
                        return errorCode;
                    }

                    errorCode = DSHelper.ConnectFilters(FilterGraph, VideoOutputPinToBeRendered, (IBaseFilter)MySampleGrabber, ref VideoOutputPinToBeRendered, "Samplegrabber");
                    if (errorCode != ErrorCode.goErr_OK)
                    {
                        return errorCode;
                    }
                }

                // Transcoding runs last because it hangs its encoder or grabber off the current
                // tail. It may also force the destination to NullRenderer before RenderVideoGraph
                // picks a renderer.
                errorCode = InitTranscoding();
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }
            }
            catch (Exception exception)
            {
                Log.Error("InitVideoGraphInternal", "Error in InitGraphControlInternal" + VideoGraphSetupData.LogString + exception.Message);
            }

            return MyErrorCode;
        }

        private void FixVideoDestination()
        {
            // In service mode, any destination other than an AVI file becomes the null renderer.
            // This runs before the transcoding code, which may also change the destination.
            if (VideoGraphSetupData.InitAsService && VideoGraphSetupData.VideoDestination != VideoDestination.AVIFile)
            {
                VideoGraphSetupData.VideoDestination = VideoDestination.NullRenderer;
            }
        }

        public virtual bool UseCanvasSampleGrabber => VideoGraphSetupData.UseCanvasSampleGrabber;

        public bool IsCanvasSampleGrabberRegistered { get; set; }

        /// <summary>
        /// Creates the filter graph COM object. A failure stores goErr_VGFilterGraphSetupFailed,
        /// and the method returns MyErrorCode, which the caller tests for a negative value.
        /// </summary>
        private ErrorCode SetupVideoGraph()
        {
            try
            {
                FilterGraph = new FilterGraph() as IFilterGraph2;
            }
            catch (Exception exception)
            {
                Log.Error("SetupVideoGraph", "Error in SetupGraph" + VideoGraphSetupData.LogString + exception.Message);
                MyErrorCode = ErrorCode.goErr_VGFilterGraphSetupFailed;
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Finishes the graph after InitVideoGraphInternal. It creates the renderer, raises
        /// MediaOpened, and caches the control, filter and event interfaces that Start, Stop and
        /// EventWait rely on. The renderer is kept in ConcreteRenderer only when a
        /// RenderWindowViewModel is set.
        /// </summary>
        protected ErrorCode RenderVideoGraph()
        {
            if (_disposed)
            {
                Log.Info("RenderVideoGraph", VideoGraphSetupData.LogString, "RenderVideoGraph called after Dispose. Ignore");
                return ErrorCode.goErr_AlreadyDisposed;
            }

            if (IsClosing)
            {
                Log.Info("RenderVideoGraph", VideoGraphSetupData.LogString, "Skip. Is Closing");
                return ErrorCode.goErr_AlreadyDisposed;
            }

            Renderer concreteRenderer = null;
            try
            {
                var errorCode = CreateRenderer(ref concreteRenderer);
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                // MediaOpened fires after the renderer exists but before it is configured and
                // before the media interfaces are read.
                MediaOpened?.Invoke();
                _myMediaControl = FilterGraph as IMediaControl;
                _myMediaFilter = FilterGraph as IMediaFilter;
                _myMediaEvent = FilterGraph as IMediaEvent;

                if (concreteRenderer != null)
                {
                    // When Configure fails, the renderer is disposed here and never reaches
                    // ConcreteRenderer. The error is returned as
                    // goErr_VGStartGraphStreamingFailed.
                    if (!concreteRenderer.Configure(FilterGraph))
                    {
                        concreteRenderer.Dispose();
                        MyErrorCode = ErrorCode.goErr_VGStartGraphStreamingFailed;
                        return MyErrorCode;
                    }

                    if (RenderWindowViewModel != null)
                        ConcreteRenderer = concreteRenderer;
                }
                else
                {
                    // With no renderer the graph gets no reference clock. DirectShow then passes
                    // samples downstream as soon as they arrive instead of pacing them.
                    _myMediaFilter?.SetSyncSource(null);
                }
            }
            catch (Exception exception)
            {
                if (concreteRenderer != null)
                {
                    concreteRenderer.Dispose();
                }

                Log.Error("RenderVideoGraph", VideoGraphSetupData.LogString, exception.GetType().Name + " while trying to render Video " + exception.Message + " " + exception.StackTrace);
                MyErrorCode = ErrorCode.goErr_VGStartGraphStreamingFailed;
            }
            finally
            {
                // Runs on every path. The graph holds its own references to filters added to it,
                // so dropping these two references leaves them in the graph and only frees this
                // agent's handles.
                if (_myGenericImageSourceFilter != null)
                {
                    Marshal.FinalReleaseComObject(_myGenericImageSourceFilter);
                    _myGenericImageSourceFilter = null;
                }

                if (_myNullRenderer != null)
                {
                    Marshal.FinalReleaseComObject(_myNullRenderer);
                    _myNullRenderer = null;
                }
            }

            return MyErrorCode;
        }

        /// <summary>
        /// The null renderer path covers the NullRenderer and RTSPFilter destinations. Any failure
        /// there reaches the caller through MyErrorCode, since this method still returns OK. Other
        /// destinations get a renderer from RendererFactory. RenderEx with
        /// RenderToExistingRenderers then connects the tail only to renderers already in the graph,
        /// without adding a default one.
        /// </summary>
        private ErrorCode CreateRenderer(ref Renderer concreteRenderer)
        {
            if (VideoGraphSetupData.VideoDestination == VideoDestination.NullRenderer || VideoGraphSetupData.VideoDestination == VideoDestination.RTSPFilter)
            {
                AddNullRendererToGraph();
            }
            else
            {

                var rendererFactory = new RendererFactory(this, VideoGraphSetupData);

                var errorCode = rendererFactory.CreateConcreteRenderer(ref concreteRenderer);
                if (errorCode != ErrorCode.goErr_OK)
                {
                    return errorCode;
                }

                var hr = FilterGraph.RenderEx(VideoOutputPinToBeRendered, AMRenderExFlags.RenderToExistingRenderers, IntPtr.Zero);

                DSHelper.CheckForError(hr, "[" + VideoGraphSetupData.LogString + "] RenderVideoGraph, Starting to Render Video: ");
                // A negative HRESULT disposes the renderer and sets the ref parameter to null, so
                // the caller has nothing left to dispose.
                if (hr < 0)
                {
                    if (concreteRenderer != null)
                    {
                        concreteRenderer.Dispose();
                        concreteRenderer = null;
                    }

                    MyErrorCode = ErrorCode.goErr_VGStartGraphStreamingFailed;
                    return MyErrorCode;
                }
            }

            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// The transcoding config is handled first. The H264 target format is checked only when
        /// that step returned OK, so a transcoding error skips the target-format encoder entirely.
        /// </summary>
        private ErrorCode InitTranscoding()
        {
            ErrorCode transCodingResult = CheckAndHandleTransCodingConfig();

            if (transCodingResult == ErrorCode.goErr_OK)
            {
                return CheckAndHandleTargetFormatH264();
            }

            return transCodingResult;
        }

        /// <summary>
        /// For an H264 target, the encoder is added and this agent is registered as its sample
        /// callback. Encoded output then reaches OnEncoderSample and OnNewSample, which parse it
        /// and forward it. The destination is forced to NullRenderer so the encoder output ends at
        /// a null renderer.
        /// </summary>
        private ErrorCode CheckAndHandleTargetFormatH264()
        {
            if (VideoGraphSetupData.TargetFormat.Enabled && VideoGraphSetupData.TargetFormat.TargetFormatMediaCodec == MediaCodec.H264)
            {
                var encoderResult = AddSolneDorEncoderToGraph();
                if (encoderResult != ErrorCode.goErr_OK)
                {
                    return encoderResult;
                }
                if (_videoEncoder is IEncoderRegisterCallback encoder)
                {
                    encoder.RegisterEncoderSampleCallback(this);
                }

                VideoGraphSetupData.VideoDestination = VideoDestination.NullRenderer;
            }
            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// A missing config or a streaming-only config adds nothing. Only a config that asks for
        /// transcoding goes on to HandleTransCodingConfig.
        /// </summary>
        private ErrorCode CheckAndHandleTransCodingConfig()
        {
            if (VideoGraphSetupData.TransCodingConfig == null)
            {
                return ErrorCode.goErr_OK;
            }

            return VideoGraphSetupData.TransCodingConfig.StreamingOnlyNoTranscoding ? ErrorCode.goErr_OK : HandleTransCodingConfig();
        }

        /// <summary>
        /// H264 streaming adds the encoder and a grabber for the H264 subtype. MJPEG adds no
        /// encoder and grabs RGB24 frames, leaving compression to the transcoding stream. Any other
        /// codec returns goErr_InvalidMediaCodec before a filter is added. The grabber's callback
        /// is the TranscodingStream. The destination is then forced to NullRenderer.
        /// </summary>
        private ErrorCode HandleTransCodingConfig()
        {
            Guid guid = Guid.Empty;
            var hasToTranscode = false;
            if (VideoGraphSetupData.TransCodingConfig.StreamingCodec == MediaCodec.H264)
            {
                hasToTranscode = true;
                guid = MediaCodec.H264.MediaSubTypeGuid;
            }
            else if (VideoGraphSetupData.TransCodingConfig.StreamingCodec == MediaCodec.MJPEG)
            {
                guid = MediaCodec.RGB24.MediaSubTypeGuid;
            }
            else
            {
                return ErrorCode.goErr_InvalidMediaCodec;
            }

            // Must run before AddSolneDorEncoderToGraph, so that the stored limits are concrete
            // numbers before the encoder stage is built.
            HandleNoTargetResolution();

            if (hasToTranscode)
            {
                ErrorCode encoderResult = AddSolneDorEncoderToGraph();
                if (encoderResult != ErrorCode.goErr_OK)
                {
                    return encoderResult;
                }
            }

            if (VideoGraphSetupData.TranscodingStream != null)
            {
                // Points the handler's timestamp hook at the transcoding stream, so the stream
                // receives the timestamp updates the handler raises.
                MyImageHandler.MyTimeStampUpdate = VideoGraphSetupData.TranscodingStream.UpdateTimeStamp;
            }

            ErrorCode graberResult = AddSampleGrabberToGraph(guid, VideoGraphSetupData.TranscodingStream, false, "RTSPListener", true);
            if (graberResult != ErrorCode.goErr_OK)
            {
                return graberResult;
            }

            TranscodingStream tmpmp4RtspTranscodingStream = VideoGraphSetupData.TranscodingStream;
            if (tmpmp4RtspTranscodingStream != null)
            {
                tmpmp4RtspTranscodingStream.VideoWidth = VideoGraphSetupData.OutputWidth;
                tmpmp4RtspTranscodingStream.VideoHeight = VideoGraphSetupData.OutputHeight;
                // The stride assumes three bytes per pixel. For example, an output width of 1280
                // gives a stride of 3840 bytes.
                tmpmp4RtspTranscodingStream.VideoStride = VideoGraphSetupData.OutputWidth * 3;
            }

            // The RTSP grabber is connected at the current tail, which is the encoder output in
            // the H264 case. Its output pin then becomes the tail that RenderVideoGraph attaches
            // the null renderer to.
            ErrorCode connectionResult = DSHelper.ConnectFilters(FilterGraph, VideoOutputPinToBeRendered, (IBaseFilter)_myRTSPSampleGrabber, ref VideoOutputPinToBeRendered, "RTSPSamplegrabber");
            if (connectionResult != ErrorCode.goErr_OK)
            {
                return connectionResult;
            }

            VideoGraphSetupData.VideoDestination = VideoDestination.NullRenderer;
            return ErrorCode.goErr_OK;
        }

        private void HandleNoTargetResolution()
        {
            // A value of -1 in either limit means no target size was given. Both limits are then
            // replaced by the output size. For example, MaxWidth -1 with a 1920×1080 output gives
            // 1920×1080.
            if (VideoGraphSetupData.TransCodingConfig.MaxHeight == -1 || VideoGraphSetupData.TransCodingConfig.MaxWidth == -1)
            {
                VideoGraphSetupData.TransCodingConfig.MaxHeight = VideoGraphSetupData.OutputHeight;
                VideoGraphSetupData.TransCodingConfig.MaxWidth = VideoGraphSetupData.OutputWidth;
            }
        }

        /// <summary>
        /// Virtual hook for subclasses that need a specialised ImageHandler. The handler has to be
        /// created here, because source filter configuration depends on it.
        /// </summary>
        protected virtual void AddImageHandler(ref VideoGraphSetupData videoGraphSetupData, out ImageHandler imageHandler)
        {
            imageHandler = new ImageHandler(videoGraphSetupData, this);
        }

        /// <summary>
        /// Adds the decoder with the current forced-deinterlace setting. It then connects the
        /// source's first output pin to the decoder's first input pin, and on success the decoder
        /// output becomes the tail.
        /// </summary>
        protected virtual ErrorCode AddVideoDecoder(ref IBaseFilter videoDecoder, ref IBaseFilter sourceFilter, ref IPin videoOutputPin, ImageHandler imageHandler)
        {
            ErrorCode solnedorDecoderResult = AddSolneDorDecoderToGraph(imageHandler, ref videoDecoder, _forceDeinterlacingProperty);

            return solnedorDecoderResult == ErrorCode.goErr_OK
                ? ConnectFilters(sourceFilter, videoDecoder, ref videoOutputPin)
                : solnedorDecoderResult;
        }

        /// <summary>
        /// No-op hook that returns OK. An override that inserts a filter must advance
        /// videoOutputPin to the new filter's output so later stages attach after it.
        /// </summary>
        protected virtual ErrorCode AddScaler(ref CSIR_RTVC_ScaleFilter scalerFilter, ref IPin videoOutputPin)
        {
            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// No-op hook that returns OK. Overrides insert their combine stage at the current tail,
        /// between the scaler hook and the canvas grabber.
        /// </summary>
        protected virtual ErrorCode AddStreamCombineFilter()
        {
            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// Unlike video init, this takes no lock and does not check _disposed. Failures are stored
        /// in MyErrorCode rather than returned, and exceptions are only logged.
        /// </summary>
        public void InitAudioGraphControl(AudioGraphSetupData myAudioGraphSetupData)
        {
            try
            {
                var res = InitAudioGraphInternal(myAudioGraphSetupData);
                if (res != ErrorCode.goErr_OK)
                {
                    MyErrorCode = res;
                    return;
                }

                var renderRes = RenderAudioGraph();
                if (renderRes != ErrorCode.goErr_OK)
                {
                    MyErrorCode = renderRes;
                }
            }
            catch (Exception exception)
            {
                Log.Error("InitAudioGraphControl", "Error in InitAudioGraphControl" + _audioGraphSetupData.LogString + exception.Message);
            }
        }

        /// <summary>
        /// Stores the audio setup and rejects an undefined codec. It then prepares the graph, picks
        /// the handler by codec, adds the generic audio source and, for G.726 only, an explicit
        /// decoder.
        /// </summary>
        protected ErrorCode InitAudioGraphInternal(AudioGraphSetupData myAudioGraphSetupData)
        {
            _audioGraphSetupData = myAudioGraphSetupData;

            if (_audioGraphSetupData.AudioSource != MediaCodec.Undefined)
            {
                var audioGraphErrorCode = SetupAudioGraph();

                // As with video, only a negative code returned by SetupAudioGraph stops the build.
                if ((int)audioGraphErrorCode < 0)
                {
                    MyErrorCode = audioGraphErrorCode;
                    return audioGraphErrorCode;
                }
            }
            else
            {
                Log.Error("InitAudioGraphInternal", ErrorCode.goErr_VGAudioCodecUndefined.ToString() + _audioGraphSetupData.LogString);
                return ErrorCode.goErr_VGAudioCodecUndefined;
            }

            // Has to come before AddGenericAudioSourceFilterToGraph, because ConfigureAudioPusher
            // uses MyAudioHandler as the pin's media type and callback.
            AddAudioHandler(_audioGraphSetupData.AudioSource, ref MyAudioHandler);

            var genericAudioSourceFilterResult = AddGenericAudioSourceFilterToGraph();
            if (genericAudioSourceFilterResult != ErrorCode.goErr_OK)
            {
                return genericAudioSourceFilterResult;
            }

            return AddAudioDecoder(_audioGraphSetupData.AudioSource);
        }

        /// <summary>
        /// Only G.726 gets an explicit decoder connected to the source. Other codecs are left to
        /// RenderAudioGraph, whose Render call lets the graph pick the downstream filters.
        /// </summary>
        private ErrorCode AddAudioDecoder(MediaCodec audioCodec)
        {
            if (audioCodec == MediaCodec.G726)
            {
                var addFilterResult = AddSharpG726DecoderToGraph();
                if (addFilterResult != ErrorCode.goErr_OK)
                {
                    return addFilterResult;
                }

                return ConnectFilters(_myGenericAudioSourceFilter, _myAudioDecoder, ref AudioOutputPinToBeRendered);
            }

            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// Maps the five supported codecs to their handler classes. Any other codec leaves the
        /// handler argument unchanged.
        /// </summary>
        private void AddAudioHandler(MediaCodec audioCodec, ref AudioHandler audioHandler)
        {
            if (audioCodec == MediaCodec.G711µLaw)
            {
                audioHandler = new AudioHandlerG711MuLawPCM(_audioGraphSetupData.GraphInstance, _audioGraphSetupData);
            }
            else if (audioCodec == MediaCodec.G711aLaw)
            {
                audioHandler = new AudioHandlerG711ALawPCM(_audioGraphSetupData.GraphInstance, _audioGraphSetupData);
            }
            else if (audioCodec == MediaCodec.G726)
            {
                audioHandler = new AudioHandlerG726(_audioGraphSetupData.GraphInstance, _audioGraphSetupData);
            }
            else if (audioCodec == MediaCodec.AAC)
            {
                audioHandler = new AudioHandlerAac(_audioGraphSetupData.GraphInstance, _audioGraphSetupData);
            }
            else if (audioCodec == MediaCodec.PCM)
            {
                audioHandler = new AudioHandlerPcm(_audioGraphSetupData.GraphInstance, _audioGraphSetupData);
            }
        }

        /// <summary>
        /// Audio joins the existing graph only when a video graph already exists and writes an AVI
        /// file, so both streams go into one file. In every other case a new graph replaces the
        /// FilterGraph reference.
        /// </summary>
        private ErrorCode SetupAudioGraph()
        {
            try
            {
                if (FilterGraph != null && VideoGraphSetupData.VideoDestination == VideoDestination.AVIFile)
                {
                    _audioOnlyGraph = false;
                }
                else
                {
                    FilterGraph = new FilterGraph() as IFilterGraph2;
                }
            }
            catch (Exception exception)
            {
                Log.Error("SetupAudioGraph", "Error in SetupAudioGraph" + _audioGraphSetupData.LogString + exception.Message);
                MyErrorCode = ErrorCode.goErr_VGFilterGraphSetupFailed;
            }

            return MyErrorCode;
        }

        private ErrorCode RenderAudioGraph()
        {
            try
            {
                // Render lets the graph builder complete the path from the audio tail to an
                // output.
                var hr = FilterGraph.Render(AudioOutputPinToBeRendered);
                DSHelper.CheckForError(hr, "[" + VideoGraphSetupData.LogString + "] RenderAudioGraph,Starting to Render Audio");

                if (hr < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGStartGraphAudioStreamingFailed;
                    return MyErrorCode;
                }

                // The media interfaces are taken from this graph only for an audio-only graph. In
                // the shared AVI case, the video render path has already set them.
                if (_audioOnlyGraph)
                {
                    _myMediaControl = FilterGraph as IMediaControl;
                    _myMediaFilter = FilterGraph as IMediaFilter;
                    _myMediaEvent = FilterGraph as IMediaEvent;
                }
                // Taken on every successful render. SetVolume and GetVolume work only once this
                // cast has been made.
                _myBasicAudio = (IBasicAudio)FilterGraph;
            }
            catch (Exception exception)
            {
                Log.Error("RenderAudioGraph", "Error while trying to render Audio" + _audioGraphSetupData.LogString + exception.Message);
                MyErrorCode = ErrorCode.goErr_VGStartGraphAudioStreamingFailed;
            }
            finally
            {
                // As in the video path, the source and decoder stay in the graph, and only this
                // agent's references are released.
                if (_myGenericAudioSourceFilter != null)
                {
                    Marshal.FinalReleaseComObject(_myGenericAudioSourceFilter);
                    _myGenericAudioSourceFilter = null;
                }

                if (_myAudioDecoder != null)
                {
                    Marshal.FinalReleaseComObject(_myAudioDecoder);
                    _myAudioDecoder = null;
                }
            }

            return MyErrorCode;
        }
        /// <summary>
        /// Media-sample callback from the grabber. It forwards to a virtual hook that does nothing
        /// by default.
        /// </summary>
        int ISampleGrabberCB.SampleCB(double sampleTime, IMediaSample sample)
        {
            return InternalSampleCb(sample);
        }

        protected virtual int InternalSampleCb(IMediaSample sample)
        {
            return 0;
        }

        /// <summary>
        /// Buffer callback from the grabber. It shares OnNewSample with the encoder's sample
        /// callback.
        /// </summary>
        int ISampleGrabberCB.BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
        {
            return OnNewSample(buffer, bufferLen);
        }

        public int OnEncoderSample(IntPtr videoFrame, int numBytes)
        {
            return OnNewSample(videoFrame, numBytes);
        }

        /// <summary>
        /// Ignores samples during close and empty buffers. For an H264 target, the encoded bytes
        /// are copied to a managed array and parsed into a chunk stamped with the handler's last
        /// delivered timestamp and transaction ID. The chunk goes to NewDecodedImageCallback. Any
        /// other sample has image effects applied in place on the canvas buffer. The method always
        /// returns 0, and exceptions are logged.
        /// </summary>
        private int OnNewSample(IntPtr buffer, int bufferLen)
        {
            try
            {
                if (IsClosing || bufferLen == 0)
                {
                    return 0;
                }

                if (VideoGraphSetupData.TargetFormat.TargetFormatMediaCodec == MediaCodec.H264)
                {
                    var memcopy = new byte[bufferLen];
                    ImageProcessing.CopyPointerToArray(buffer, bufferLen, ref memcopy, bufferLen, 1, 1, false);
                    var newChunk = _frameTypeParser.ParseMPEGContent(new ArraySegment<byte>(memcopy), MyImageHandler.TimestampTracker.LastDeliveredTimestamp, MediaCodec.H264, true);
                    newChunk.TransactionID = MyImageHandler.LastDeliveredTransactionID;
                    VideoGraphSetupData.NewDecodedImageCallback?.Invoke(newChunk);
                    return 0;
                }

                ImageProcessorApplicator.ApplyImageEffectsOnCanvas(buffer, bufferLen, true);
            }
            catch (Exception exception)
            {
                Log.Error("BufferCB", "Error in BufferCB: " + VideoGraphSetupData.LogString + exception.Message + exception.StackTrace);
            }

            return 0;
        }

        public ErrorCode Start()
        {
            // A previous event thread is aborted. StartMediaEventThread only creates a new thread
            // when the field is null, so the field is reset after the abort.
            if (_mediaEventThread != null)
            {
                try
                {
                    _mediaEventThread.Abort();
                    _mediaEventThread = null;
                }
                catch (Exception exception)
                {
                    Log.Error("Start", exception.Message + exception.StackTrace);
                    return ErrorCode.goErr_VGFilterGraphSetupFailed;
                }
            }

            // The event thread starts before Run, so events raised during the state change are
            // already being polled.
            StartMediaEventThread();
            if (_myMediaControl != null)
            {

                var hres = _myMediaControl.Run();
                if (hres < 0)
                {
                    // The code maps this specific failure HRESULT to
                    // goErr_VGRenderGraphOutOfMemory, as its log line states. Every other failure
                    // becomes goErr_VGStartGraphStreamingFailed.
                    if ((uint)hres == 0x8007000E)
                    {
                        Log.Info("Start", "Out of Memory");
                        return ErrorCode.goErr_VGRenderGraphOutOfMemory;
                    }
                    DSHelper.CheckForError(hres, "MediaControl.Run");
                    return ErrorCode.goErr_VGStartGraphStreamingFailed;
                }
            }
            else
            {
                // Reached when rendering never cached the media control, for example after a
                // failed RenderVideoGraph. The event thread has already started by then.
                var graphSetupData = VideoGraphSetupData;
                if (graphSetupData != null)
                {
                    Log.Error(nameof(Start), "MyMediaControl Object is null " + graphSetupData.LogString);
                }
                return ErrorCode.goErr_VGRenderGraphFailed;
            }

            if (RenderWindowViewModel != null)
            {
                // The renderer reaches the view model only after the graph runs successfully.
                RenderWindowViewModel.SetConcreteRenderer(ConcreteRenderer);
            }
            return ErrorCode.goErr_OK;
        }

        private void StartMediaEventThread()
        {
            if (_mediaEventThread == null)
            {
                _mediaEventThread = new Thread(EventWait);

                if (_audioGraphSetupData != null)
                {
                    // _audioGraphSetupData is created at construction, so a video-only graph also
                    // takes this branch and uses the empty audio setup's LogString.
                    _mediaEventThread.Name = "Media Event Thread" + _audioGraphSetupData.LogString;
                }
                else if (VideoGraphSetupData != null)
                {
                    _mediaEventThread.Name = "Media Event Thread" + VideoGraphSetupData.LogString;
                }

                // The thread runs below normal priority, so event polling yields to the streaming
                // threads.
                _mediaEventThread.Priority = ThreadPriority.BelowNormal;
                // this will automatically end the thread upon app exit
                _mediaEventThread.IsBackground = true;
                _mediaEventThread.Start();
            }
        }

        /// <summary>
        /// The handler is stopped before the graph, so it stops feeding samples into a graph that
        /// is stopping. Errors are logged, and S_OK is returned in every case.
        /// </summary>
        public virtual int Stop()
        {
            try
            {
                MyImageHandler?.StopHandler();

                if (_myMediaControl != null)
                {
                    DSHelper.CheckForError(_myMediaControl.Stop(), "Stop, Error sending Stop");
                }
            }
            catch (Exception exception)
            {
                Log.Error("Stop", exception.Message + VideoGraphSetupData.LogString + Environment.NewLine + exception.Source + Environment.NewLine + exception.StackTrace);
            }

            return S_OK;
        }

        /// <summary>
        /// Does not pause the DirectShow graph. It only re-arms the I-frame gate and empties the
        /// buffers, so delivery resumes at the next key frame.
        /// </summary>
        public void Pause()
        {
            _checkForFirstIFrame = true;
            ClearBuffers();
        }

        public virtual void StartHandler()
        {
            MyImageHandler.StartHandler();
        }

        public void ClearBuffers()
        {
            MyImageHandler?.ClearBuffers();
            MyAudioHandler?.ClearBuffers();
        }

        internal ErrorCode SetVolume(int volume)
        {
            if (_myBasicAudio != null)
            {
                // Negative input is clamped to 0, which gives the quietest value.
                if (volume < 0)
                {
                    volume = 0;
                }

                // Maps volume v to −(v−100)², in IBasicAudio's hundredths of a decibel. For
                // example, 100 gives 0 (full level), 50 gives −2500 and 0 gives −10000.
                var hr = _myBasicAudio.put_Volume((volume - 100) * -(volume - 100));
                DSHelper.CheckForError(hr, "[" + VideoGraphSetupData.LogString + "] RenderAudioGraph,Setting Volume to" + volume);
                if (hr < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGVolumeSetFailed;
                    return MyErrorCode;
                }

                return ErrorCode.goErr_OK;
            }


            return ErrorCode.goErr_VGVolumeSetFailed;
        }

        /// <summary>
        /// Returns the raw IBasicAudio value, in the units put_Volume receives, not the 0–100 scale
        /// SetVolume takes. When there is no audio interface it reports 50 and
        /// goErr_VGVolumeSetFailed.
        /// </summary>
        internal ErrorCode GetVolume(out int volume)
        {
            if (_myBasicAudio != null)
            {
                var hr = _myBasicAudio.get_Volume(out volume);
                DSHelper.CheckForError(hr, "[" + VideoGraphSetupData.LogString + "] RenderAudioGraph,Getting Volume");
                if (hr < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGVolumeSetFailed;
                    return MyErrorCode;
                }

                return ErrorCode.goErr_OK;
            }
            volume = 50;
            return ErrorCode.goErr_VGVolumeSetFailed;
        }

        /// <summary>
        /// Returns (false, -1) when the decoder has no cache interface. Otherwise the decoder says
        /// whether a frame for the timestamp is cached and fills in its last cached timestamp. The
        /// input is scaled by MediaConstants.MillisecondTicks first.
        /// </summary>
        public Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp)
        {
            var lastTimestamp = -1L;
            var containsFrame = false;

            if (VideoDecoder is IffDirectShowCodecInterfaceCache cacheInterface)
            {
                containsFrame = cacheInterface.DoesCacheContainFrame(timestamp * MediaConstants.MillisecondTicks, ref lastTimestamp);
            }

            return new Tuple<bool, long>(containsFrame, lastTimestamp);
        }

        /// <summary>
        /// Feeds frames to the decoder's cache interface instead of the live path, all under
        /// _videoDecoderLock. DecodeToCacheRunning is raised under the sample queue's SyncRoot and
        /// checked before each frame, so clearing it stops a preroll run midway. The finally block
        /// always lowers the flag again.
        /// </summary>
        public void DecodeToCache(MediaFrame frame)
        {
            lock (_videoDecoderLock)
            {
                try
                {
                    if (MyImageHandler == null)
                    {
                        return;
                    }

                    lock (MyImageHandler.SampleQueue.SyncRoot)
                    {
                        MyImageHandler.DecodeToCacheRunning = true;
                    }

                    if (VideoDecoder == null)
                    {
                        return;
                    }

                    // A preroll frame carries its own list of frames to decode; any other frame is
                    // decoded alone.
                    var framesToDecode = frame.FrameType == FrameType.Preroll
                        ? frame.Preroll
                        : new List<MediaFrame>()
                        {
                            frame
                        };

                    if (VideoDecoder is IffDirectShowCodecInterfaceCache cacheInterface)
                    {
                        framesToDecode.ForEach(newMediaFrame =>
                        {
                            if (!MyImageHandler.DecodeToCacheRunning)
                            {
                                return;
                            }

                            // Required size is the factor times the pixel count. For example, a
                            // factor of 2 at 1920×1080 needs 4,147,200 bytes, and a 60,000-byte
                            // frame still gets that capacity. A larger payload is logged and the
                            // buffer is sized to the payload.
                            int requiredInputBufferSize = MyImageHandler.GSSFInputBufferSizeFactor * newMediaFrame.Width * newMediaFrame.Height;
                            int length = newMediaFrame.MediaFrameDataArraySegment.Count;
                            if (newMediaFrame.MediaFrameDataArraySegment2.Count > 0)
                            {
                                length += newMediaFrame.MediaFrameDataArraySegment2.Count;
                            }

                            if (length > requiredInputBufferSize)
                            {
                                Log.Error("GetImage", VideoGraphSetupData.LogString, "Buffer length longer than expected");
                            }

                            int bufferSize = Math.Max(requiredInputBufferSize, length);
                            // The buffer grows only. When a larger size is needed, the old block
                            // is freed and a new one allocated; smaller frames reuse the existing
                            // block.
                            if (_sharedDecoderMemory == IntPtr.Zero || _sharedDecoderMemorySize < bufferSize)
                            {
                                if (_sharedDecoderMemory != IntPtr.Zero)
                                {
                                    Marshal.FreeHGlobal(_sharedDecoderMemory);
                                    _sharedDecoderMemory = IntPtr.Zero;
                                    _sharedDecoderMemorySize = 0;
                                }

                                _sharedDecoderMemory = Marshal.AllocHGlobal(bufferSize);
                                _sharedDecoderMemorySize = bufferSize;
                            }

                            try
                            {
                                // The two segments are packed back to back. For example, 1,000 and
                                // 200 bytes land at offsets 0–999 and 1000–1199, and 1,200 is
                                // passed as the data length next to the full buffer capacity.
                                Marshal.Copy((byte[])newMediaFrame.FrameData, newMediaFrame.MediaFrameDataArraySegment.Offset, _sharedDecoderMemory, newMediaFrame.MediaFrameDataArraySegment.Count);
                                IntPtr dataPointerOffset = IntPtr.Add(_sharedDecoderMemory, newMediaFrame.MediaFrameDataArraySegment.Count);
                                if (newMediaFrame.MediaFrameDataArraySegment2.Count > 0)
                                {
                                    Marshal.Copy((byte[])newMediaFrame.FrameData, newMediaFrame.MediaFrameDataArraySegment2.Offset, dataPointerOffset, newMediaFrame.MediaFrameDataArraySegment2.Count);
                                }

                                cacheInterface.DecodeToCache(MyImageHandler.GetSyncFrame(newMediaFrame), _sharedDecoderMemory, length, _sharedDecoderMemorySize, newMediaFrame.TimeStamp * MediaConstants.MillisecondTicks);
                            }
                            catch (Exception ex)
                            {
                                // A failing copy or decode is logged, and the loop goes on with
                                // the next frame.
                                Log.Warn("GetImage", "MarshalCopy Exception: " + ex + ex.StackTrace);
                            }

                            // Waits at least one millisecond between frames before the next one is
                            // copied into the shared buffer.
                            Thread.Sleep(1);
                        });
                    }
                }
                finally
                {
                    if (MyImageHandler != null)
                    {
                        MyImageHandler.DecodeToCacheRunning = false;
                    }
                }
            }
        }

        public ErrorCode PushNewSample(MediaFrame newFrame, ImageEffectsFlags myImageEffects)
        {

            // SequenceID is set after the null check on MyImageHandler. ImageProcessorApplicator
            // is created in the same step as the handler, so it is also null until
            // InitVideoGraphInternal has run.
            if (MyImageHandler == null || ImageProcessorApplicator == null)
            {
                Log.Error(nameof(PushNewSample), this.VideoGraphSetupData.LogString, "ImageHandler not set.");
                return ErrorCode.goErr_VGGraphNotInitialized;
            }

            // The sequence ID is updated even while closing or in an error state, before those
            // checks return.
            ImageProcessorApplicator.SequenceID = newFrame.SequenceId;

            if (IsClosing)
            {
                return ErrorCode.goErr_OK;
            }

            // A stored setup error rejects every video frame until MyErrorCode is reset to
            // goErr_OK.
            if (MyErrorCode != ErrorCode.goErr_OK)
            {
                return MyErrorCode;
            }

            if(VideoGraphSetupData.IsArchiveVideo && !newFrame.Continue && newFrame.FrameType == FrameType.P)
            {
                Log.Warn(nameof(PushNewSample), this.VideoGraphSetupData.LogString, $"Frame received from DM after Discontinuity is P-Frame but should be I-Frame {TimeConversion.LongToDateTime(newFrame.TimeStamp)}");
            }

            if (!newFrame.Continue)
            {
                _checkForFirstIFrame = true;
            }

            if (_checkForFirstIFrame
                && newFrame.FrameType == FrameType.P)
            {
                Log.Info("PushNewSample", "Frame was P-Frame, waiting for I-Frame in Graph #" + VideoGraphSetupData.LogString);
                return ErrorCode.goErr_OK;
            }

            if (_checkForFirstIFrame
                && (newFrame.FrameType == FrameType.I
                   || newFrame.FrameType == FrameType.Preroll
                   || newFrame.FrameType == FrameType.SEIIFrame))
            {
                _checkForFirstIFrame = false;
            }

            // Archive frames go through the virtual PushNewArchiveSample, which calls the same
            // handler method by default. An overflow re-arms the gate so the buffer refills from a
            // key frame.
            var retval = VideoGraphSetupData.IsArchiveVideo ? PushNewArchiveSample(newFrame, myImageEffects) : MyImageHandler.PushNewSample(newFrame, myImageEffects);
            if ((int)retval == (int)ErrorCode.goErr_VGSampleBufferOverflow)
            {
                _checkForFirstIFrame = true;
            }

            return retval;
        }

        public virtual void PushLastVideoSample()
        {
            MyImageHandler.PushLastVideoSample();
        }

        /// <summary>
        /// Tracking data skips the I-frame gate. A frame marked LastFrame also flushes the last
        /// video sample and reports its timestamp through UpdateDecodedFrameTime.
        /// </summary>
        public ErrorCode PushNewTrackingDataSample(MediaFrame newFrame)
        {
            if (IsClosing)
            {
                return ErrorCode.goErr_OK;
            }

            if (MyErrorCode != ErrorCode.goErr_OK)
            {
                return MyErrorCode;
            }

            if (MyImageHandler != null)
            {
                MyImageHandler.PushNewTrackingDataSample(newFrame);
            }

            if (newFrame.LastFrame)
            {
                PushLastVideoSample();
                VideoGraphSetupData.UpdateDecodedFrameTime?.Invoke(newFrame.TimeStamp);
            }

            return ErrorCode.goErr_OK;
        }

        protected virtual ErrorCode PushNewArchiveSample(MediaFrame newFrame, ImageEffectsFlags imageEffects)
        {
            return MyImageHandler.PushNewSample(newFrame, imageEffects);
        }

        public ErrorCode PushNewAudioSample(MediaFrame newFrame, int timeShiftBufferSize = 0)
        {
            if (MyErrorCode != ErrorCode.goErr_OK)
            {
                return MyErrorCode;
            }

            // The speed-up margin grows with the time-shift buffer: 10 plus the size divided by
            // 30, using integer division. For example, 3000 gives 10 + 100 = 110, and the default
            // 0 gives 10.
            var maxBufferSizeForSpeedChange = timeShiftBufferSize / 10 / 3;
            var bufferSpeedUpMarginCalculated = 10 + maxBufferSizeForSpeedChange;
            MyAudioHandler.BufferSpeedUpMargin = bufferSpeedUpMarginCalculated;
            return MyAudioHandler.PushNewSample(newFrame);
        }

        /// <summary>
        /// Overload for the main canvas grabber. It uses no description suffix and stores the
        /// grabber in MySampleGrabber.
        /// </summary>
        protected ErrorCode AddSampleGrabberToGraph(Guid grabberSubtype, ISampleGrabberCB callback, bool grabMediaSample)
        {
            return AddSampleGrabberToGraph(grabberSubtype, callback, grabMediaSample, "", false);
        }

        /// <summary>
        /// The flag selects which field holds the new grabber, so the canvas grabber and the RTSP
        /// grabber can exist in one graph. The grabber is added under a descriptive name and
        /// configured with subtype, callback and sample mode through DSHelper. On success the
        /// method returns MyErrorCode.
        /// </summary>
        protected ErrorCode AddSampleGrabberToGraph(Guid grabberSubtype, ISampleGrabberCB callback, bool grabMediaSample, string descriptionString, bool useRTSPSamplegrabber)
        {
            try
            {
                ISampleGrabber sampleGrabber;
                if (!useRTSPSamplegrabber)
                {
                    MySampleGrabber = new SampleGrabber() as ISampleGrabber;
                    sampleGrabber = MySampleGrabber;
                }
                else
                {
                    _myRTSPSampleGrabber = new SampleGrabber() as ISampleGrabber;
                    sampleGrabber = _myRTSPSampleGrabber;
                }

                var hres = FilterGraph.AddFilter((IBaseFilter)sampleGrabber, "SampleGrabber(@SolneDor GraphControl) " + descriptionString);
                DSHelper.CheckForError(hres, "SetupGraph,Adding Samplgrabber to FilterGraph" + VideoGraphSetupData.LogString);

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddSampleGrabberFailed;
                    return MyErrorCode;
                }

                var configSampleGrabberResult = DSHelper.ConfigSampleGrabber(grabberSubtype, callback, sampleGrabber, grabMediaSample);
                if (configSampleGrabberResult != ErrorCode.goErr_OK)
                {
                    MyErrorCode = configSampleGrabberResult;
                    return configSampleGrabberResult;
                }
            }
            catch (Exception exception)
            {
                MyErrorCode = ErrorCode.goErr_VGAddSampleGrabberFailed;
                Log.Error("AddSampleGrabberToGraph", "Error Adding SampleGrabber ,make sure it is installed on your system" + VideoGraphSetupData.LogString + exception.Message);
            }

            return MyErrorCode;
        }

        protected ErrorCode AddNullRendererToGraph()
        {
            _myNullRenderer = new NullRenderer() as IBaseFilter;
            // The AddFilter HRESULT only goes to CheckForError. Success or failure of this step is
            // decided by the connect below.
            DSHelper.CheckForError(FilterGraph.AddFilter(_myNullRenderer, "NullRenderer(@SolneDor GraphControl)"), "[" + VideoGraphSetupData.LogString + "] RenderGraph,Adding NullRenderer to FilterGraph");

            var errorCode = DSHelper.ConnectFilters(FilterGraph, VideoOutputPinToBeRendered, _myNullRenderer, ref VideoOutputPinToBeRendered, "NullRenderer");
            if (errorCode != ErrorCode.goErr_OK)
            {
                Log.Error("AddNullRendererToGraph", VideoGraphSetupData.LogString, $"Error Connecting  Null renderer ({errorCode})");
                MyErrorCode = ErrorCode.goErr_VGStartGraphStreamingFailed;
                return MyErrorCode;
            }

            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// Creates a throwaway decoder instance just to read its packed version, then
        /// final-releases it. Returns "unknown" when creation throws or the version interface is
        /// missing.
        /// </summary>
        public static string ReadSolneDorDecoderVersion()
        {
            try
            {
                if (Activator.CreateInstance(typeof(SolneDorDecoder)) is IffDirectShowCodecInterfaceVersion decoderVersionInterface)
                {
                    var versioncode = decoderVersionInterface.GetVersion();
                    Marshal.FinalReleaseComObject(decoderVersionInterface);
                    // Major version in the bits above 16, minor in bits 8–15, patch in bits 0–7.
                    // For example, 0x010203 reads as "1.2.3".
                    int version = versioncode >> 16;
                    int minor = (versioncode >> 8) & 0xff;
                    int patch = versioncode & 0xff;
                    return version + "." + minor + "." + patch.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Error("ReadSolneDorDecoderVersion", ex.Message);
            }
            return "unknown";
        }

        /// <summary>
        /// Callbacks and options are registered on the decoder before it is added to the graph. An
        /// AddFilter failure or an exception stores goErr_VGAddFilterToGraphFailed. On success the
        /// method returns MyErrorCode.
        /// </summary>
        private ErrorCode AddSolneDorDecoderToGraph(ImageHandler imageHandler, ref IBaseFilter videoDecoder, bool forceDeinterlace = false)
        {
            try
            {
                videoDecoder = GetBaseFilter(typeof(SolneDorDecoder), @"directshowfilters\SolneDorDecoder", @"SolneDor.ffDirectShowDecoder.dll");

                RegisterDecoderInterfaces(imageHandler, videoDecoder, forceDeinterlace);

                int hres = FilterGraph.AddFilter(videoDecoder, "SolneDor Video Decoder(@SolneDor GraphControl)");
                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] AddSolneDorDecoderToGraph, Error Adding Filter to FilterGraph");

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddFilterToGraphFailed;
                    return MyErrorCode;
                }
            }
            catch (Exception exception)
            {
                MyErrorCode = ErrorCode.goErr_VGAddFilterToGraphFailed;
                Log.Error("AddSolneDorDecoderToGraph", this.VideoGraphSetupData.LogString, exception.GetType().Name + " adding Selected Video Decoder, make sure it is installed on your system: " + exception.Message);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Looks for the filter DLL under a subfolder of the current directory. When the file
        /// exists, the unregistered loader is used; otherwise the registered COM class is created
        /// through Activator.
        /// </summary>
        private static IBaseFilter GetBaseFilter(Type type, string path, string dllName)
        {
            Log.Debug("GetBaseFilter", $"Set {dllName} for type {type}");

            path = Path.Combine(Environment.CurrentDirectory, path);
            if (File.Exists(Path.Combine(path, dllName)))
            {
                return GetBaseFilterUnRegistered(type, path, dllName);
            }

            return (IBaseFilter)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Only logs the attempt and returns null, so a local DLL copy yields no filter instance.
        /// </summary>
        private static IBaseFilter GetBaseFilterUnRegistered(Type type, string path, string dllName)
        {
            Log.Debug(nameof(GetBaseFilterUnRegistered), $"Trying to load Filter {type} from {path}. This is not supported in Release Mode!");
            return null;
        }

        /// <summary>
        /// Each optional decoder interface is found by cast and applied only when supported. The
        /// RGB callback is registered only when the setup asks for it, and the handler records that
        /// it was. The log handler and level come from configuration. The codec interface is stored
        /// even when null, so ReleaseFilters has the same list either way.
        /// </summary>
        private void RegisterDecoderInterfaces(ImageHandler imageHandler, IBaseFilter videoDecoder, bool forceDeinterlace)
        {
            if (videoDecoder is IYUVRegisterCallback yuvRegisterCallback)
            {
                yuvRegisterCallback.RegisterYUVCallback(imageHandler);
            }

            if (videoDecoder is IRGBRegisterCallback rgbRegisterCallback && imageHandler.VideoGraphSetupData.UseRgbVideoSampleGrabber)
            {
                rgbRegisterCallback.RegisterRGBCallback(imageHandler);
                imageHandler.IsRgbCallbackRegistered = true;
            }

            var padding = imageHandler.VideoGraphSetupData.Padding;
            if (videoDecoder is IffDirectShowCodecInterfacePadding paddingInterface && padding.Any)
            {
                paddingInterface.SetPaddingSize(padding.Left, padding.Right, padding.Top, padding.Bottom);
            }

            if (videoDecoder is IffDirectShowCodecInterfaceRotation rotationInterface)
            {
                rotationInterface.SetRotation((int)imageHandler.VideoGraphSetupData.ImageRotation);
            }

            var iFFDirectShowCodecInterface = videoDecoder as IffDirectShowCodecInterface;
            if (iFFDirectShowCodecInterface == null)
            {
                Log.Info("RegisterDecoderInterfaces", imageHandler.VideoGraphSetupData.LogString, "Can't find interface for IffDirectShowCodecInterface");
            }
            else
            {
                iFFDirectShowCodecInterface.RegisterLogHandler(this);
                iFFDirectShowCodecInterface.SetLogLevel(ConfigurationManager.Conf.InternalDecoderLogLevel);

                // Turns on the decoder's interlace workaround only for H.263 at a width of 704
                // with a height of 484 or 576.
                if (IsSpecialBosch4CifInterlaced(imageHandler.VideoGraphSetupData))
                {
                    iFFDirectShowCodecInterface.SetBosch4CIFInterlacedWorkaround(true);
                }

                if (forceDeinterlace)
                {
                    iFFDirectShowCodecInterface.ForceDeinterlaceMode(true);
                }
            }

            _solneDorDecoderInterface = iFFDirectShowCodecInterface;
        }

        /// <summary>
        /// Acts only when the decoder reports a change, a return value above 0. If the decoder
        /// feeds the encoder, the encoder gets the new size and nothing is reconnected; a WPF
        /// renderer also needs no reconnect. Otherwise ReconnectDecoder runs on a worker thread so
        /// the caller does not wait for the graph to stop.
        /// </summary>
        public void SetDecoderOutputResolution(int videoWidth, int videoHeight)
        {
            if (VideoDecoder is IffDirectShowCodecInterfaceResolution codecResolutionInterface)
            {
                var resolutionChanged = codecResolutionInterface.SetOutputResolution(videoWidth, videoHeight);
                if (resolutionChanged > 0)
                {
                    var outputPin = DsFindPin.ByDirection(VideoDecoder, PinDirection.Output, 0);
                    // ConnectedTo yields the downstream input pin, which is compared with the
                    // encoder's input pin.
                    outputPin.ConnectedTo(out var decoderOutputPin);
                    if (SetEncoderResolution(videoWidth, videoHeight, decoderOutputPin))
                        return;

                    if (ConcreteRenderer is WPFRenderer)
                        return;

                    Task.Run(() => ReconnectDecoder(outputPin));
                }
            }
        }

        /// <summary>
        /// Pauses and stops the graph, then polls every 10 ms, with 1000 ms GetState calls, until
        /// the state reads Stopped. Only then is the pin reconnected so the new media type is
        /// negotiated. The graph is run again, and Dewarping must be set because it is re-triggered
        /// last.
        /// </summary>
        private void ReconnectDecoder(IPin outputPin)
        {
            _myMediaControl.Pause();
            _myMediaControl.Stop();
            _myMediaControl.GetState(1000, out var myfilterState);
            while (myfilterState != FilterState.Stopped)
            {
                _myMediaControl.GetState(1000, out myfilterState);
                Thread.Sleep(10);
            }
            DSHelper.CheckForError(FilterGraph.Reconnect(outputPin), "[" + VideoGraphSetupData.LogString + "] Error: ");
            _myMediaControl.Run();
            Dewarping.TriggerReDewarping();
        }

        /// <summary>
        /// Returns true only when the given downstream pin is the encoder's first input pin. The
        /// encoder is told the new size if it supports the resolution interface.
        /// </summary>
        private bool SetEncoderResolution(int videoWidth, int videoHeight, IPin videoInputpin)
        {
            if (_videoEncoder != null)
            {
                IPin encoderInputPin = DsFindPin.ByDirection(_videoEncoder, PinDirection.Input, 0);
                if (videoInputpin.Equals(encoderInputPin))
                {
                    if (_videoEncoder is IffDirectShowEncoderInterfaceResolution encoderResolutionInterface)
                    {
                        encoderResolutionInterface.SetInputResolution(videoWidth, videoHeight);
                    }

                    return true;
                }
            }
            return false;
        }

        private bool IsSpecialBosch4CifInterlaced(VideoGraphSetupData videoGraphSetupData)
        {
            if (videoGraphSetupData.VideoCodec == MediaCodec.H263&& (videoGraphSetupData.SampleHeight == 484 || videoGraphSetupData.SampleHeight == 576) && videoGraphSetupData.SampleWidth == 704)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the devices of the category and binds the first one whose name matches exactly,
        /// using an ordinal comparison, to an IBaseFilter. Returns null when no name matches.
        /// </summary>
        private IBaseFilter CreateFilter(Guid category, string friendlyname)
        {
            object filter = null;
            var id = typeof(IBaseFilter).GUID;
            foreach (var device in DsDevice.GetDevicesOfCat(category))
            {
                if (device?.Name == null)
                    continue;
                if (string.Compare(device.Name, friendlyname, StringComparison.Ordinal) != 0)
                    continue;
                device.Mon.BindToObject(null, null, ref id, out filter);
                break;
            }
            return (IBaseFilter)filter;
        }

        /// <summary>
        /// CheckMaxResolution runs first so that any downscaler sits between the tail and the
        /// encoder. A local DLL goes through the unregistered loader. Otherwise the device name is
        /// looked up in ExportGraphAgent.EncoderDevicelist, and a failed lookup leaves deviceName
        /// null. The encoder gets no reference clock, and the tail is connected to its input 0 so
        /// its output becomes the new tail.
        /// </summary>
        protected ErrorCode AddSolneDorEncoderToGraph()
        {
            try
            {
                var maxResolutionErroCode = CheckMaxResolution();
                if (maxResolutionErroCode != ErrorCode.goErr_OK)
                {
                    MyErrorCode = maxResolutionErroCode;
                    return maxResolutionErroCode;
                }

                var deviceName = "Lanratra Encoder";
                var path = Path.Combine(Environment.CurrentDirectory, $@"directshowfilters\LanratraEncoder");
                var dllName = "Lanratra.ffDirectShowEncoder.dll";

                if (File.Exists(Path.Combine(path, dllName)))
                {
                    _videoEncoder = GetBaseFilterUnRegistered(typeof(LanratraEncoder), path, dllName);
                }
                else
                {
                    ExportGraphAgent.EncoderDevicelist.TryGetValue(AviEncoder.LanratraEncoder.ToDescription(), out deviceName);
                    _videoEncoder = CreateFilter(FilterCategory.VideoCompressorCategory, deviceName);
                }

                int hres = FilterGraph.AddFilter(_videoEncoder, deviceName);
                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] AddSolneDorEncoderToGraph, Error Adding Filter to FilterGraph");

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddEncoderToGraphFailed;
                    return MyErrorCode;
                }

                IffDirectShowEncoderInterface iFFDirectShowEncoderInterface = _videoEncoder as IffDirectShowEncoderInterface;
                if (iFFDirectShowEncoderInterface == null)
                {
                    Log.Info("AddSolneDorEncoderToGraph", this.VideoGraphSetupData.LogString, "Can't find interface for IffDirectShowEncoderInterface");
                }
                else
                {
                    iFFDirectShowEncoderInterface.RegisterLogHandler(this);
                    iFFDirectShowEncoderInterface.SetLogLevel(ConfigurationManager.Conf.InternalEncoderLogLevel);
                }

                _lanratraEncoderInterface = iFFDirectShowEncoderInterface;

                _videoEncoder.SetSyncSource(null);
                return ConnectFilters(_videoEncoder, ref VideoOutputPinToBeRendered, 0);
            }
            catch (Exception exception)
            {
                Log.Error("AddSolneDorEncoderToGraph", "Error Adding Video Encoder, make sure it is installed on your system" + VideoGraphSetupData.LogString + exception.Message);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Downscales the output resolution evenly until it fits under ENCODER_LIMIT, with both
        /// sides rounded down to multiples of 8. For example, 4096×3072 (12,582,912 pixels) gives a
        /// factor of about 1.339, so 3059 rounds to 3056 and 2294 rounds to 2288. The scaler is
        /// added at the current tail, and resolutions already under the limit add nothing.
        /// </summary>
        public ErrorCode CheckMaxResolution()
        {
            var resolution = GetOutputResolution();
            if (resolution.Height * resolution.Width > ENCODER_LIMIT)
            {
                long outputPixel = resolution.Height * resolution.Width;
                var factor = outputPixel / ENCODER_LIMIT;
                resolution.Height = (int)(resolution.Height / factor);
                resolution.Height -= resolution.Height % 8;
                resolution.Width = (int)(resolution.Width / factor);
                resolution.Width -= resolution.Width % 8;

                var result = VideoScaling.AddScaler(ref _outputScalingFilter, ref VideoOutputPinToBeRendered, resolution, FilterGraph);
                if (result != ErrorCode.goErr_OK)
                {
                    return result;
                }
            }
            return ErrorCode.goErr_OK;
        }

        /// <summary>
        /// Virtual, so subclasses can report a different output size to CheckMaxResolution.
        /// </summary>
        protected virtual CameraResolution GetOutputResolution()
        {
            return new CameraResolution(VideoGraphSetupData.OutputWidth, VideoGraphSetupData.OutputHeight);
        }

        /// <summary>
        /// Connects the first output pin of one filter directly to the first input pin of the next.
        /// Only an HRESULT of exactly 0 counts as success; in that case the old tail is released
        /// and the downstream filter's output becomes the tail. The two temporary pins are released
        /// in every case.
        /// </summary>
        protected ErrorCode ConnectFilters(IBaseFilter outputFilter, IBaseFilter intputFilter, ref IPin newVideoOutputPinToBeRendered)
        {
            IPin intputPin = DsFindPin.ByDirection(intputFilter, PinDirection.Input, 0);
            IPin outputPin = DsFindPin.ByDirection(outputFilter, PinDirection.Output, 0);
            ErrorCode result = ErrorCode.goErr_VGConnectFiltersFailed;

            try
            {
                var hres = FilterGraph.Connect(outputPin, intputPin);
                if (hres == 0)
                {
                    if (newVideoOutputPinToBeRendered != null)
                    {
                        Marshal.FinalReleaseComObject(newVideoOutputPinToBeRendered);
                    }

                    newVideoOutputPinToBeRendered = DsFindPin.ByDirection(intputFilter, PinDirection.Output, 0);
                    result = ErrorCode.goErr_OK;
                }

                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] Error Connecting Filters : ");
            }
            catch (Exception exception)
            {
                Log.Error("ConnectFilters", "Error Connecting Filters : " + VideoGraphSetupData.LogString + exception.Message + exception.StackTrace);
            }
            finally
            {
                if (intputPin != null)
                {
                    Marshal.FinalReleaseComObject(intputPin);
                }

                if (outputPin != null)
                {
                    Marshal.FinalReleaseComObject(outputPin);
                }
            }

            return result;
        }

        /// <summary>
        /// Connects an existing output pin to the given input index of the filter. On success, the
        /// filter's first output pin is written back as the new tail.
        /// </summary>
        protected ErrorCode ConnectFilters(IBaseFilter intputFilter, ref IPin outputPin, int intputIndex)
        {
            IPin intputPin = DsFindPin.ByDirection(intputFilter, PinDirection.Input, intputIndex);

            ErrorCode result = ErrorCode.goErr_VGConnectFiltersFailed;
            try
            {
                var hres = FilterGraph.Connect(outputPin, intputPin);
                if (hres == 0)
                {
                    outputPin = DsFindPin.ByDirection(intputFilter, PinDirection.Output, 0);
                    result = ErrorCode.goErr_OK;
                }

                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] Error Connecting Filters: ");
            }
            catch (Exception exception)
            {
                Log.Error("ConnectFilters", "Error Connecting Filters: " + VideoGraphSetupData.LogString + exception.Message + exception.StackTrace);
            }
            finally
            {
                if (intputPin != null)
                {
                    Marshal.FinalReleaseComObject(intputPin);
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as the video decoder: local DLL first, registered class otherwise. A failure
        /// stores goErr_VGAddAudioDecoderFailed.
        /// </summary>
        private ErrorCode AddSharpG726DecoderToGraph()
        {
            try
            {
                _myAudioDecoder = GetBaseFilter(typeof(SharpG726AudioDecoder), @"directshowfilters\G726Decoder", "Sc726dec.dll");

                int hres = FilterGraph.AddFilter(_myAudioDecoder, "Sharp G726 Decoder(@SolneDor GraphControl)");
                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] AddSharpG726DecoderToGraph,Error Adding Filter to FilterGraph");

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddAudioDecoderFailed;
                    return MyErrorCode;
                }
            }
            catch (Exception exception)
            {
                MyErrorCode = ErrorCode.goErr_VGAddAudioDecoderFailed;
                Log.Error("AddSharpG726DecoderToGraph", "Error Adding Sharp G726 Audio Decoder,make sure it is installed on your system" + VideoGraphSetupData.LogString + exception.Message);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// The source filter's output pin also implements GenericSampleConfig, so the pin is cast
        /// and configured before the filter joins the graph. That pin becomes the first tail of the
        /// video chain.
        /// </summary>
        protected ErrorCode AddGenericImageSourceFilterToGraph(ref IBaseFilter genericImageSourceFilter, ref IPin videoOutputPinToBeRendered, ref ImageHandler imageHandler, int samplewidth, int sampleheight)
        {
            ErrorCode result = ErrorCode.goErr_VGAddVideoSourceFilterFailed;
            try
            {
                genericImageSourceFilter = new GenericSampleSourceFilter() as IBaseFilter;
                videoOutputPinToBeRendered = DsFindPin.ByDirection(genericImageSourceFilter, PinDirection.Output, 0);

                result = ConfigureVideoPusher((GenericSampleConfig)videoOutputPinToBeRendered, samplewidth, sampleheight, ref imageHandler);
                if (result != ErrorCode.goErr_OK)
                {
                    return result;
                }

                var hres = FilterGraph.AddFilter(genericImageSourceFilter, "GenericSampleSourceFilter(@SolneDor GraphControl)");
                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] RenderGraph,Adding GenericSampleSourceFilter to FilterGraph");

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddVideoSourceFilterFailed;
                    return MyErrorCode;
                }
            }
            catch (Exception exception)
            {
                Log.Error("AddGenericImageSourceFilterToGraph", "RenderGraph,Error while adding or configuring GenericSampleSourceFilter(GSSF.dll), make sure it is installed in your System" + VideoGraphSetupData.LogString + exception.Message);
                MyErrorCode = ErrorCode.goErr_VGAddVideoSourceFilterFailed;
                return MyErrorCode;
            }

            return result;
        }

        /// <summary>
        /// Sets the media type with a buffer of the factor times width times height. For example, a
        /// factor of 2 at 640×480 gives 614,400 bytes. The handler is registered as the bitmap
        /// callback the source pulls frames from. On success the method returns MyErrorCode.
        /// </summary>
        private ErrorCode ConfigureVideoPusher(GenericSampleConfig ips, int width, int height, ref ImageHandler imageHandler)
        {
            if (imageHandler == null)
            {
                Log.Info("ConfigureVideoPusher", VideoGraphSetupData.LogString, "imageHandler == null");
                MyErrorCode = ErrorCode.goErr_VGPusherCreationFailed;
                return MyErrorCode;
            }

            if (imageHandler.SetMediaType(ips, imageHandler.GSSFInputBufferSizeFactor * width * height) < 0)
            {
                MyErrorCode = ErrorCode.goErr_VGPusherCreationFailed;
                return MyErrorCode;
            }

            var hres = ips.SetBitmapCB(imageHandler);
            DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] ConfigurePusher,Error Setting Callback Routine");
            if (hres < 0)
            {
                MyErrorCode = ErrorCode.goErr_VGPusherCreationFailed;
                return MyErrorCode;
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Mirrors the video source setup with the audio handler. Failures reuse the video source
        /// error code goErr_VGAddVideoSourceFilterFailed.
        /// </summary>
        private ErrorCode AddGenericAudioSourceFilterToGraph()
        {
            ErrorCode result;
            try
            {
                _myGenericAudioSourceFilter = new GenericSampleSourceFilter() as IBaseFilter;
                AudioOutputPinToBeRendered = DsFindPin.ByDirection(_myGenericAudioSourceFilter, PinDirection.Output, 0);
                result = ConfigureAudioPusher((GenericSampleConfig)AudioOutputPinToBeRendered);
                if (result != ErrorCode.goErr_OK)
                {
                    return result;
                }
                var hres = FilterGraph.AddFilter(_myGenericAudioSourceFilter, "GenericAduioSampleSourceFilter(@SolneDor GraphControl)");
                DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] RenderGraph,Adding GenericAduioSampleSourceFilter to FilterGraph");

                if (hres < 0)
                {
                    MyErrorCode = ErrorCode.goErr_VGAddVideoSourceFilterFailed;
                    return MyErrorCode;
                }
            }
            catch (Exception exception)
            {
                Log.Error("AddGenericAudioSourceFilterToGraph", this.VideoGraphSetupData.LogString, exception.GetType().Name + " while adding or configuring GenericAudioSampleSourceFilter(GSSF.dll), make sure it is installed in your System: " + exception.Message);
                MyErrorCode = ErrorCode.goErr_VGAddVideoSourceFilterFailed;
                return MyErrorCode;
            }

            return result;
        }

        /// <summary>
        /// Requires MyAudioHandler to be set by AddAudioHandler. The handler supplies both the
        /// media type and the callback.
        /// </summary>
        private ErrorCode ConfigureAudioPusher(GenericSampleConfig ips)
        {
            int hres;
            if (MyAudioHandler.SetMediaType(ips) < 0)
            {
                MyErrorCode = ErrorCode.goErr_VGPusherCreationFailed;
                return MyErrorCode;
            }

            hres = ips.SetBitmapCB(MyAudioHandler);
            DSHelper.CheckForError(hres, "[" + VideoGraphSetupData.LogString + "] ConfigurePusher,Error Setting Callback Routine");
            if (hres < 0)
            {
                MyErrorCode = ErrorCode.goErr_VGPusherCreationFailed;
                return MyErrorCode;
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Setting GraphExitCompleted lets StopMediaEventThread skip its two-second join.
        /// </summary>
        public void VideoGraphCompleted(object sender, EventArgs e)
        {
            Log.Debug("VideoGraphCompleted", "GraphControl VideoGraphCompleted Called" + VideoGraphSetupData.LogString);
            GraphExitCompleted = true;
        }

        /// <summary>
        /// Polls graph events on the dedicated thread. Each pass checks the shutdown flag, sleeps
        /// 10 ms, then waits up to 100 ms for an event. A non-zero result from HandleEventCode ends
        /// the loop. Exiting through shutdown, a terminal event or a null event interface raises
        /// _completed. A thrown HRESULT ends the thread through the catch without raising it.
        /// </summary>
        private void EventWait()
        {
            try
            {
                EventCode eventCode = 0;

                do
                {
                    if (_shutdownMediaEventThread)
                    {
                        eventCode = EventCode.UserAbort;
                        break;
                    }

                    Thread.Sleep(10);

                    if (_myMediaEvent == null)
                    {
                        break;
                    }
                    var hres = _myMediaEvent.GetEvent(out var ec, out var p1, out var p2, 100);
                    if (hres >= 0)
                    {

                        eventCode = HandleEventCode(ec, p1, p2);
                    }

                    // This one HRESULT is neither checked nor thrown, so the loop simply polls
                    // again. Every other negative HRESULT is thrown.
                    if (hres != unchecked((int)0x80004004))
                    {
                        DSHelper.CheckForError(hres, "EventWait");

                        if (hres < 0)
                        {
                            DsError.ThrowExceptionForHR(hres);
                        }
                    }
                } while (eventCode == 0);

                if (_completed != null)
                {
                    DelegateUtils.CallDelegate("Renderer.VideoGraphControl", _completed, this, new GraphEventArgs(eventCode));
                }
            }
            catch (Exception exception)
            {
                Log.Info("EventWait", "Exception: " + exception);
            }
        }

        /// <summary>
        /// Only ErrorAbort, Complete and UserAbort return their code and end the loop; other events
        /// return 0. Event parameters are freed for every case except QualityChange. A Paused event
        /// notifies the renderer after freeing, and VMRRenderDeviceSet triggers a zoom check.
        /// </summary>
        private EventCode HandleEventCode(EventCode ec, IntPtr p1, IntPtr p2)
        {
            var eventCode = (EventCode)0;

            switch (ec)
            {
                case EventCode.ErrorAbort:
                    eventCode = ec;
                    Log.Debug("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
                case EventCode.ClockChanged:
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
                case EventCode.Paused:
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    ConcreteRenderer?.OnGraphPauseEvent();
                    break;
                case EventCode.Complete:
                case EventCode.UserAbort:
                    eventCode = ec;
                    Log.Debug("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
                case EventCode.VMRRenderDeviceSet:
                    Log.Debug("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    CheckRenderWindowViewModelZoom();
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
                case EventCode.VideoSizeChanged:
                    Log.Debug("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
                case EventCode.QualityChange:
                    Log.Debug("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    break;
                default:

                    Log.Info("EventWait", "[Renderer.VideoGraphControl]Event: " + ec + " in Graph #" + VideoGraphSetupData.LogString);
                    DSHelper.CheckForError(_myMediaEvent.FreeEventParams(ec, p1, p2), "EventWait");
                    break;
            }

            return eventCode;
        }


        /// <summary>
        /// Exceptions from the view model are caught here so that they do not end the event thread.
        /// </summary>
        private void CheckRenderWindowViewModelZoom()
        {
            try
            {
                RenderWindowViewModel?.CheckZoom();
            }
            catch (Exception exception)
            {
                Log.Error(nameof(CheckRenderWindowViewModelZoom), "Exception: " + exception);
            }
        }
        /// <summary>
        /// Empties the decoder's frame cache when the decoder supports the cache interface.
        /// </summary>
        public void ClearCache()
        {
            if (VideoDecoder is IffDirectShowCodecInterfaceCache cacheInterface)
            {
                cacheInterface.ClearCache();
            }
        }

        /// <summary>
        /// With dewarping enabled, the dewarped BGR24 bytes are converted and stored. Otherwise the
        /// decoder is asked for its last frame, with this agent passed as the callback that fills
        /// _lastSavedFrame. The field is returned after that call. Without dewarping or decoder
        /// support the result is null.
        /// </summary>
        public BitmapSource GetLastImage()
        {
            if (Dewarping != null && Dewarping.GetDewarpingOptions().Enabled)
            {
                var mediaframe = Dewarping.GetDewarpedSample();
                if (mediaframe.DataArray == null)
                {
                    return null;
                }


                _lastSavedFrame = ImageProcessing.ConvertByteArrayToBitmapSource(mediaframe.DataArray, false, mediaframe.Width, mediaframe.Height, VideoFormatType.BGR24);
                return _lastSavedFrame;
            }

            if (VideoDecoder is IRGBLastFrame rgbVideoInterface)
            {
                rgbVideoInterface.GetLastFrame(this);
                return _lastSavedFrame;
            }
            return null;
        }

        /// <summary>
        /// The pointer refers to a VideoFrame struct, not to pixel data. numBytes are copied from
        /// Plane0 using the frame's height, width and stride, then converted with the frame's own
        /// format type.
        /// </summary>
        public int OnRGBSample(IntPtr videoFrame, int numBytes)
        {
            VideoFrame frame = (VideoFrame)Marshal.PtrToStructure(videoFrame, typeof(VideoFrame));

            byte[] buffer = new byte[numBytes];
            ImageProcessing.CopyPointerToArray(frame.Plane0, numBytes, ref buffer, frame.Height, frame.Width, frame.Stride0, false);
            _lastSavedFrame = ImageProcessing.ConvertByteArrayToBitmapSource(buffer, false, frame.Width, frame.Height, frame.FormatType);
            return S_OK;
        }
        /// <summary>
        /// Raised by RenderVideoGraph once the renderer exists, before it is configured.
        /// </summary>
        public event Action MediaOpened;
    }
}
