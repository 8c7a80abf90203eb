/*
 * Declares the contracts through which Ocularis works with recording servers and their devices. An
 * adapter (INVRAdapter and its numbered companions) logs in and lists cameras, audio devices,
 * inputs, relays and alerts. Frame, timeline, export and event interfaces supply media, recorded
 * spans and event records. Only declarations appear here, so all behaviour belongs to implementing
 * classes. Many interfaces carry ComVisible(true) for unmanaged callers, and every member of such
 * an interface that returns a generic collection is marked ComVisible(false), keeping it for
 * managed code only. The numbered interfaces do not inherit from their base, so a caller must cast
 * to each one separately to find out whether an object supports it.
 */
namespace Ocularis
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reports failure to COM clients as a single integer code, with no message text.
    /// </summary>
    [ComVisible(true)]
    public interface IErrorNotify
    {
        int GetErrorCode();
    }

    /// <summary>
    /// Every property except Tags is get-only, so Tags is the only part of an event a consumer can
    /// replace through this interface.
    /// </summary>
    public interface IEvent
    {
        string CameraName { get; }
        string CameraUrl { get; }
        string CaseComment { get; }
        string CaseName { get; }
        string ClassificationName { get; }
        string Comments { get; }
        string Description { get; }
        string EventRuleName { get; }
        /// <summary>
        /// HandledTime is a non-nullable DateTime, so it always holds some value; IsHandled is the
        /// field that says whether the event was handled.
        /// </summary>
        System.DateTime HandledTime { get; }
        string Id { get; }
        bool IsHandled { get; }
        System.DateTime Occurred { get; }
        IList<string> Tags { get; set; }
        string UserName { get; }
    }

    /// <summary>
    /// IList&lt;IEvent&gt; already brings the collection and enumeration members, so the only
    /// addition here is ToXML, which turns the list into one XML string.
    /// </summary>
    public interface IEventList : IList<IEvent>, ICollection<IEvent>, IEnumerable<IEvent>, IEnumerable
    {
        string ToXML();
    }

    public interface IEventManager
    {
        bool CanGetEvents { get; }

        IEventList GetEvents(int iRowIndex);
    }

    /// <summary>
    /// Does not extend IEventManager; it adds sorted, paged retrieval, source listing and schedule
    /// management as a separate contract.
    /// </summary>
    public interface IEventManager2
    {
        int CreateSchedule(EventFilterSchedule newSchedule);
        bool DeleteSchedule(EventFilterSchedule shedule);
        /// <summary>
        /// Sort field, sort direction and page are all plain integers, and this interface does not
        /// fix what their values mean.
        /// </summary>
        IEventList GetEvents2(int sortParamID, int sortDirection, int page_index);
        EventNode[] GetEventSources();
        EventFilterSchedule[] GetSchedules();
        bool UpdateSchedule(EventFilterSchedule shedule);
    }

    [ComVisible(true)]
    public interface IExportFrameProvider
    {
        /// <summary>
        /// Start and stop are each split into a DateTime and a separate millisecond count, the same
        /// pairing the IFrameProvider seek methods use.
        /// </summary>
        void PrepareExport(DateTime utcStartTime, int utcStartMilliseconds, DateTime utcStopTime, int utcStopMilliseconds, bool includeAudio);
    }

    /// <summary>
    /// Extends IPlugin, so an export plugin also exposes name, version, manufacturer, Guid and
    /// ShowUI. Open and Close bracket its use, and ExportStatusUpdate receives ExportBatch
    /// progress.
    /// </summary>
    public interface IExportPlugin : IPlugin
    {
        void Close();
        void ExportStatusUpdate(ExportBatch batch);
        void Open();
    }

    [ComVisible(true)]
    public interface IFailOverHostInfo
    {
        void CheckEVSFailoverHost();
        void UpdateFailoverRecorderInfo();
    }

    [ComVisible(true)]
    public interface IFailOverURLProvider
    {
        void CheckFailoverHost();
    }

    /// <summary>
    /// Offers a live path (StartLive, GetLiveFrame, StopLive, plus the OnNewFrame event) and a
    /// browse path (StartBrowse, Goto, Next, Prev, GetBrowseFrame, StopBrowse), with separate
    /// playback start and stop.
    /// </summary>
    [ComVisible(true)]
    public interface IFrameProvider
    {
        int StartLive();
        void StopLive();
        IMediaFrame GetLiveFrame();
        event NewFrameReady OnNewFrame;
        bool Init();
        int StartBrowse();
        void StopBrowse();
        /// <summary>
        /// Positions are passed as a UTC DateTime together with an int millisecond part, as the
        /// parameter names show.
        /// </summary>
        void StartPlayback(System.DateTime utcTime, int utcMilliseconds);
        void StopPlayback();
        void Goto(System.DateTime utcTime, int utcMilliseconds);
        void Next(System.DateTime utcTime, int utcMilliseconds);
        void Prev(System.DateTime utcTime, int utcMilliseconds);
        IMediaFrame GetBrowseFrame();
        void SetErrorState(bool bState);
        bool IsLastFrame();
    }

    [ComVisible(true)]
    public interface IFrameProviderFactory
    {
        IFrameProvider GetFrameProvider();
    }

    /// <summary>
    /// Registration and deregistration take the same system Guid and channel string and return the
    /// same result type, which holds a Registered flag and a Response string.
    /// </summary>
    public interface IHDISAdapter
    {
        IHDISRegisterResult DeRegisterChannel(Guid system, string channel);
        IHDISRegisterResult RegisterChannel(Guid system, string channel);
    }

    public interface IHDISRegisterResult
    {
        bool Registered { get; set; }
        string Response { get; set; }
    }

    /// <summary>
    /// Extends IDevice with AddCamera and GetCameras, which add and enumerate cameras on one
    /// hardware device.
    /// </summary>
    public interface IHardwareDevice : IDevice
    {

        void AddCamera(ICamera camera);
        IEnumerable<ICamera> GetCameras();
    }

    public interface IEltarelProvider
    {
        IList<EltarelData> GetEltarelData();
    }

    [ComVisible(true)]
    public interface IImmerVisionCamera
    {
        int GetImmerVisionLensOrientation();
        int GetImmerVisionLensType();
        bool HasImmerVisionEnabled();
    }

    public interface IInput : IDevice, IBrowseable
    {
        event InputChanged OnInputChanged;
    }

    [ComVisible(true)]
    public interface IJsonLayoutProvider
    {
        string GetLayoutsJson();
    }

    /// <summary>
    /// The interface is COM-visible, but both of its members are hidden from COM, so COM clients
    /// see no callable members on it.
    /// </summary>
    [ComVisible(true)]
    public interface ILicenseInfo
    {
        [ComVisible(false)]
        DateTimeOffset GetExpirationDate();
        [ComVisible(false)]
        DateTimeOffset GetSoftwareSupportExpirationDate();
    }

    [ComVisible(true)]
    public interface ILogger
    {
        void LogMessage(string message);
    }

    public interface IMMFProvider
    {
        void UseMMF(bool bUse);
    }

    public interface IMapDesign
    {
        string GetID();
        string GetLayout();
        string GetName();
        int GetUserGroupID();
    }

    public interface IMapServer
    {
        IEnumerable<IMapDesign> GetMapDesigns();
        int GetSiteId();
        int GetStationId();
        Dictionary<int, string> GetUserGroups();
        int GetVideoWallPort();
        IEnumerable<IVideoWallInfo> GetVideoWalls();
        int GetXOffset();
        int GetYOffset();
        bool IsRemoteVideoWallEnabled();
        bool IsVideoWall();
    }

    public interface IMapServer2
    {
        int GetFontSize();
    }

    [ComVisible(true)]
    public interface IMediaFrame
    {
        /// <summary>
        /// A payload is a byte array with a separate DataSize. Timing comes as three long values
        /// (start, stop, next), and MediaCodec and MediaType describe the payload.
        /// </summary>
        byte[] GetMediaData();
        long GetNextTimeAsFileTime();
        long GetStartTimeAsFileTime();
        long GetStopTimeAsFileTime();
        int DataSize { get; }
        MediaCodec MediaCodec { get; }
        int MediaFrameID { get; }
        MediaType MediaType { get; }
    }

    [ComVisible(true)]
    public interface IMetadataSourceProvider
    {
        /// <summary>
        /// Metadata sources are addressed by an integer channel id, with a separate count, and each
        /// has a live URL and a playback URL.
        /// </summary>
        int GetMetadataSourceCount();
        string GetMetadataSourceLiveURL(int iChannelID);
        string GetMetadataSoucePlaybackURL(int iChannelID);
    }

    /// <summary>
    /// Has the same members as ISpeaker. IStreamer already extends IBrowseable, and GetCodec is
    /// hidden from COM because it is marked ComVisible(false).
    /// </summary>
    [ComVisible(true)]
    public interface IMicrophone : IStreamer, IBrowseable, IDevice
    {
        bool HasLive();
        bool HasPlayback();
        string GetURL();

        [ComVisible(false)]
        Codecs.AudioCodec GetCodec();
    }

    [ComVisible(true)]
    public interface IMiscInfo
    {
        string GetMiscValue(string key);
    }

    /// <summary>
    /// COM clients reach streams through StreamCount and GetStream by id, because the Streams list
    /// is hidden from COM.
    /// </summary>
    [ComVisible(true)]
    public interface IMultiStreamCamera
    {
        int StreamCount { get; }
        IMultistream GetStream(int streamID);

        [ComVisible(false)]
        List<IMultistream> Streams { get; }
    }

    [ComVisible(true)]
    public interface IMultiStreamCamera2
    {
        void SelectStream(IMultistream stream);
    }

    [ComVisible(true)]
    public interface IMultistream2
    {
         IMicrophone GetMicrophone();
    }

    public interface INATProvider
    {
        void UseNAT(bool bUse);
    }

    /// <summary>
    /// The values are explicit, and LOW_TO_HIGH is 0. This makes default(INPUT_TRANSITION), and any
    /// uninitialised field of this type, read as LOW_TO_HIGH even though it is listed second.
    /// </summary>
    public enum INPUT_TRANSITION
    {
        HIGH_TO_LOW = 1,
        LOW_TO_HIGH = 0,
        PULSE = 2
    }

    /// <summary>
    /// Login returns a LoginResult, and GetErrorString returns text. Detect and Login take a
    /// TimeSpan timeout. All device enumerations are hidden from COM, which leaves GetCameraById,
    /// by string id, as the COM route to a single camera.
    /// </summary>
    [ComVisible(true)]
    public interface INVRAdapter
    {
        bool Detect(string host, TimeSpan timeout);
        ICamera GetCameraById(string id);
        string GetErrorString();
        LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout);
        void Logout();
        string Protocol();
        string ServerProductName();
        void Shutdown();
        [ComVisible(false)]
        IEnumerable<ICamera> Cameras();
        [ComVisible(false)]
        IEnumerable<IMicrophone> Mics();
        [ComVisible(false)]
        IEnumerable<ISpeaker> Speakers();
        [ComVisible(false)]
        IEnumerable<ITrigger> Triggers();
        [ComVisible(false)]
        IEnumerable<IInput> Inputs();
        [ComVisible(false)]
        IEnumerable<IRelay> Relays();
        [ComVisible(false)]
        IEnumerable<IAlert> Alerts();
        IUserRights UserRights();

        /// <summary>
        /// Takes a username, a password and a byte type, and returns a bool.
        /// </summary>
        bool GetClientLogOffPrivilege(string username, string password, byte type);
    }

    /// <summary>
    /// INVRAdapter2 to INVRAdapter4 are COM-visible but each adds only members that are hidden from
    /// COM, apart from the OnNVRStatusChanged event.
    /// </summary>
    [ComVisible(true)]
    public interface INVRAdapter2
    {
        [ComVisible(false)]
        IEnumerable<IHardwareDevice> HardwareDevices();
    }

    [ComVisible(true)]
    public interface INVRAdapter3
    {
        [ComVisible(false)]
        IEnumerable<ICameraGroup> CameraGroups { get; }
    }

    [ComVisible(true)]
    public interface INVRAdapter4
    {
        [ComVisible(false)]
        void SetUIDispatch(object dispatch);

        event NVRStatusMessage OnNVRStatusChanged;
    }
    
    /// <summary>
    /// Unlike INVRAdapter2 to INVRAdapter4, this interface has no ComVisible attribute. AllCameras
    /// is an array, and LoginAdmin has the same parameters as INVRAdapter.Login.
    /// </summary>
    public interface INVRAdapter5
    {
        ICamera[] AllCameras { get; }

        LoginResult LoginAdmin(string host, string user, string pass, Authentication auth, TimeSpan timeout);
    }

    public interface INVRAdapter6
    {
        void LiteMode(bool isLiteMode);
    }

    public interface INVRAdapterVersion
    {
        string GetServerVersionString();
    }

    [ComVisible(true)]
    public interface IOutputAlert
    {
        bool IsOutput { get; }
    }

    /// <summary>
    /// Outputs are read by integer offset alongside OutputCount, and each IOutputAlert reports
    /// IsOutput.
    /// </summary>
    [ComVisible(true)]
    public interface IOutputDesc
    {
        int OutputCount { get; }

        IOutputAlert GetAlert(int offset);
    }

    /// <summary>
    /// Each Set method has a matching Has query, and presets are addressed by offset alongside a
    /// count. Zoom box, center and joystick take floats, while direct pan/tilt and zoom take ints.
    /// </summary>
    [ComVisible(true)]
    public interface IPTZDevice
    {
        int GetPTZPresetCount();
        string GetPTZPresetName(int offset);
        void InvokePreset(int offset);
        bool HasPTZPatrol();
        void TogglePTZPatrol(bool bOnOff);
        bool HasPanTiltRelative();
        void SetPanTiltRelative(PTZRelativeDirection dir);

        bool HasPanTiltZoomBox();
        void SetPanTiltZoomBox(float x, float y, float x2, float y2);
        bool HasPanTiltDirect();
        void SetPanTiltDirect(int x, int y);
        bool HasPanTiltCenter();
        void SetPanTiltCenter(float x, float y);
        bool HasPanTiltJoystick();
        void SetPanTiltJoystick(float x, float y, float z);
        bool HasZoomDirect();
        void SetZoomDirect(int zoom);
    }

    public interface IPTZPreset : IDevice
    {
        void Select();
    }

    public interface IPlugin
    {
        string Description { get; }
        Guid Guid { get; }
        string Manufacturer { get; }
        string Name { get; }
        void ShowUI();
        string Version { get; }
    }

    [ComVisible(true)]
    public interface IPrivilegeProvider
    {
        string GetString(string key);
        int GetValue(string key);
    }

    [ComVisible(true)]
    public interface IQueryDefRecordingSettings
    {
        int GetDefaultRecordingTimeMS();
    }

    /// <summary>
    /// Of the two Pulse overloads, the TimeSpan one is hidden from COM, so COM clients can call
    /// only the parameterless Pulse.
    /// </summary>
    [ComVisible(true)]
    public interface IRelay : IDevice
    {
        void Close();
        void Open();
        [ComVisible(false)]
        void Pulse(TimeSpan ts);
        void Pulse();
    }

    /// <summary>
    /// Separate from IRelay, this interface adds the IsOpen and IsClosed state queries.
    /// </summary>
    [ComVisible(true)]
    public interface IRelay2
    {
        bool IsClosed();
        bool IsOpen();
    }

    [ComVisible(true)]
    public interface IRotate
    {
        int GetRotation();
    }

    /// <summary>
    /// Uses an int timeout and index-based camera access with a count, instead of the TimeSpan and
    /// IEnumerable forms INVRAdapter uses.
    /// </summary>
    [ComVisible(true)]
    public interface ISimpleNVRInterface
    {
        bool Login(string host, string username, string password, Authentication auth, int timeout);
        int GetCameraCount();

        ICamera GetCamera(int cameraoffset);
    }

    [ComVisible(true)]
    public interface ISpeaker : IDevice, IStreamer, IBrowseable
    {
        bool HasLive();
        bool HasPlayback();
        string GetURL();

        [ComVisible(false)]
        Codecs.AudioCodec GetCodec();
    }

    /// <summary>
    /// Keeps two listener channels, device status and events, each with its own add and remove
    /// methods that take the same IUnmanagedInterfaceEvents type. Each channel also has its own
    /// subscribe call.
    /// </summary>
    [ComVisible(true)]
    public interface IStatusEventManager
    {
        void AddDeviceStatusListener(IUnmanagedInterfaceEvents ear);
        void AddEventListener(IUnmanagedInterfaceEvents ear);
        void RemoveDeviceStatusListener(IUnmanagedInterfaceEvents ear);
        void RemoveEventListener(IUnmanagedInterfaceEvents ear);
        void SubscribeOcularisEvents();
        void SubscribeStatusUpdates();
    }

    public interface IStatusEventSource
    {
        void UpdateStatus();
    }

    [ComVisible(true)]
    public interface IStatusProvider
    {
        string GetStatusDesc();
        bool IsPTZPatrolPaused();
    }

    [ComVisible(true)]
    public interface IStatusProvider2
    {
        bool HasEvent();
        bool IsRecording();
    }

    [ComVisible(true)]
    public interface IStreamFormatDescription
    {
        int CodecID { get; }
        int Height { get; }
        bool IsCacheVersion { get; }
        bool IsDefault { get; }
        int Width { get; }
    }

    [ComVisible(true)]
    public interface IStreamer : IBrowseable
    {
        string GetLiveUrl();
        string GetPlaybackUrl();
    }

    public interface ISubscriptionStatus
    {
        bool GetSubscriptionStatus();
    }

    public interface ISynopsis
    {
        int SynopsisChannelCount { get; }

        IList<Server> GetSynopsisServers();
    }

    /// <summary>
    /// Pairs status reads (last comment, last update time, state, GUID, type) with a single setter,
    /// SetSystemState.
    /// </summary>
    public interface ISystemStatus
    {
        string GetLastComment();
        System.DateTime GetLastUpdateTime();
        SystemState GetStatus();
        string GetSystemGUID();
        SystemType GetSystemType();
        void SetSystemState(SystemState state);
    }

    public interface ITag
    {
        int Id { get; set; }
        string Name { get; set; }
    }

    public interface IThumbnailProvider
    {
        string GetBitmapUrl();
    }

    [ComVisible(true)]
    public interface ITimelineClip
    {
        int Mode();
        string MetaData();
        long Start();
        long Stop();
    }

    /// <summary>
    /// Clips are read by offset up to ClipCount. Validity_Start and Validity_End are long values
    /// for the span the info covers.
    /// </summary>
    [ComVisible(true)]
    public interface ITimelineInfo
    {
        int ClipCount();
        ITimelineClip GetClip(int clipOffset);
        long Validity_Start();
        long Validity_End();
    }

    [ComVisible(true)]
    public interface ITimelineInfoProvider
    {
        /// <summary>
        /// Returns one ITimelineInfo for a long hourID, and Shutdown ends the provider.
        /// </summary>
        ITimelineInfo GetTimelineInfo(long hourID);
        void Shutdown();
    }

    [ComVisible(true)]
    public interface ITimelineProvider
    {
        /// <summary>
        /// A separate route to timeline data: it returns an array of TimelineBlock for a DateTime
        /// start and stop, rather than per-hour clip lists.
        /// </summary>
        TimelineBlock[] GetTimeline(System.DateTime dtStart, System.DateTime dtStop);
    }
}
