/*
 * Declares the agent for one camera stream: Init with a stream mode, then Start and Stop. It also
 * covers pause, buffered playback, single-frame and GOP reads, PTZ, presets, locks, audio,
 * snapshots and motion detection configuration. Frames, errors, states and camera status leave
 * through the events. Most commands return an Error or a MediaRequestResult, and several take a
 * callback that gets a result of its own.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
#pragma warning disable 1591
namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Starts and stops one playing stream.
    /// </summary>
    public interface IMediaAgent : IDisposable
    {
        HeavyweightEntity Ent { get; }
        VideoSourceEntity VideoSourceEntity { get; }
        bool HardSynchronization { get; set; }
        MediaAgentRights AccessRights { get; }
        List<PresetPositionEntity> PreSetPositions { get; }
        bool PresetsValid { get; }
        bool Connected { get; }
        /// <summary>
        /// States is the camera state enum in which ST_InitDone and ST_Uninitialized share one
        /// value, so a state read here cannot tell them apart.
        /// </summary>
        States State { get; }
        bool WaitForNextFullFrame { get; set; }
        bool IsTranscodingActive { get; }
        CamSettingsClassification<int> CamClassifications { get; set; }
        long SessionID { get; }

        event Action<MediaFrame> NewMediaFrameEvent;
        event Action<ErrorState> ErrorEvent;
        event Action<HeavyweightEvent> EntityChangedEvent;
        event Action<AuthChanged> AuthChangedEvent;
        event Action<State> NewStateEvent;
        event Action<PreSetPositions> NewPresetPositionsEvent;
        event Action<ContentInfo> ContentStreamEvent;
        event Action<RecordingState> RecordingEvent;
        event Action<Service> ServiceEvent;
        event Action<StatusControlLock> StatusControlLockEvent;
        event Action<StatusControlPriority> StatusControlPriorityEvent;
        event Action<StatusControlPtzUser> StatusControlPtzUserEvent;
        event Action<CamLock> CamLockEvent;
        event Action<CamPriority> CamPriorityEvent;
        /// <summary>
        /// This is a settable delegate, not an event: assigning it replaces any earlier handler,
        /// and positions come as the PTZState struct.
        /// </summary>
        Action<PTZState> DewarpingPositionChanged { get; set; }
        bool AudioPermanentOn { get; set; }

        string CamName { get; }

        CameraProxy GetProxy();

        Error Init(StreamMode streamType);

        /// <summary>
        /// Start the media stream after init.
        /// Future events will be sent.
        /// </summary>
        MediaRequestResult Start();

        /// <summary>
        /// Ends the stream and cancels sending events. To receive events again one needs to call <see cref="Start"/>.
        /// </summary>
        Error Stop();
        /// <summary>
        /// Returns a ushort, where Stop returns an Error.
        /// </summary>
        ushort Pause();

        void UpdateCamAuthorization();

        /// <summary>
        /// precision defaults to 1 when left out; like every timestamp in this interface,
        /// timestampPosition is a long.
        /// </summary>
        MediaRequestResult ReadFrame(GotoMode gotoMode, long timestampPosition, long precision = 1);

        /// <summary>
        /// transactionID is a ushort, the same type that IBufferedFrameRequester takes for its
        /// transaction IDs.
        /// </summary>
        MediaRequestResult ReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, ushort transactionID, long milliFPS);

        MediaRequestResult ReadGroupOfPictures(long timestamp);

        /// <summary>
        /// The four StartBuffered overloads choose the range by their parameters. One takes a start
        /// only, one a start and end with looping, one an alarm time with a detailed alarm view
        /// type, and one media types, track, range and a maximum packet size.
        /// </summary>
        MediaRequestResult StartBuffered(long from);

        MediaRequestResult StartBuffered(long from, long to, bool loop);

        MediaRequestResult StartBuffered(long alarmTime, DetailedAlarmviewType detailedAlarmviewElementType);

        MediaRequestResult StartBuffered(List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize);

        MediaRequestResult StartPrivacyWarmup(long from, long to, long requiredMilliFps);

        /// <summary>
        /// This is the only way here to change speed, because PlaybackSpeed and
        /// CurrentPlaybackSpeed below have getters only.
        /// </summary>
        MediaRequestResult SetPlaybackSpeed(float speed);

        bool DirectDelivery { get; set; }

        long RequiredBufferedStreamingMilliFps { get; set; }

        /// <summary>
        /// Audio goes out either as a MediaFrame or as raw PCM bytes, each with a target codec.
        /// </summary>
        Error SendAudioData(MediaFrame mediaFrame, MediaCodec targetMediaCodec);
        Error SendAudioData(byte[] pcmAudioData, MediaCodec targetMediaCodec);
        Error StartTalking(Action<Error> camCallback);
        Error StopTalking(Action<Error> camCallback);

        float CurrentPlaybackSpeed { get; }
        long SynchronizedRunningTime { get; }
        float PlaybackSpeed { get; }
        void SetIgnoreUserRightsFlag();
        void SetClassification(int videoClassification);
        void SetRequiredVideoWindowSize(TileDimensionType type);
        void SetClassificationForService(int videoClassification);
        void SetCamFpsforService(CamSettings<int> newFPS, CamSettings<StreamingMode> mpeg);
        void SetCamFpsforService(CamSettings<int> newFPS);
        int GetCamFpsforService();
        
        /// <summary>
        /// Both forms take the same callback; the second is named as the blocking one.
        /// </summary>
        Error StopAllControlCommands(Action<Error> camStopControlCallback);
        Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback);
        /// <summary>
        /// Centering takes int coordinates, while the absolute, relative and continuous moves below
        /// take floats.
        /// </summary>
        Error SetCenterPTZ(int centerX, int centerY);
        Error SetAbsolutePanTilt(float pan, float tilt);
        Error SetAbsoluteZoom(float zoom);
        Error SetRelativePanTilt(float pan, float tilt);
        Error SetRelativeZoom(float zoom);
        Error SetContinuousPanTilt(float panSpeed, float tiltSpeed);
        Error SetContinuousZoom(float zoomSpeed);
        Error SetAbsoluteIris(float step);
        Error SetRelativeIris(float step);
        Error SetContinuousIris(float speed);
        Error SetAutoIris(bool active);
        Error SetAbsoluteFocus(float step);
        Error SetRelativeFocus(float step);
        Error SetContinuousFocus(float speed);
        Error SetAutoFocus(bool active);
        Error SetZeroLux(bool active);
        Error SetAutoZeroLux(bool active);
        Error SetAlarmMode(bool alarm);
        void SetZoomArea(int x, int y, int width, int height);
        Error SetSelectedMode(bool selected);

        Error GetJpegSnapshot(Action<JpegSnapshot> camCallback);
        Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height);

        Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null);
        /// <summary>
        /// The synchronous and Task forms both return the List&lt;CameraPreset&gt; that
        /// BulkAddPresetEntityAsync accepts.
        /// </summary>
        List<CameraPreset> GetExistingPresetsFromCamera();
        System.Threading.Tasks.Task<List<CameraPreset>> GetExistingPresetsFromCameraAsync();
        System.Threading.Tasks.Task BulkAddPresetEntityAsync(List<CameraPreset> names);

        Error AddPresetPositionAndEntity(string presetName, bool isUserDefined);
        Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined);
        Error RemovePresetPosition(LightweightEntity presetEntity);

        /// <summary>
        /// AddHomePosition hands back an Error and bytes through its callback, while
        /// SetHomePosition only returns an Error.
        /// </summary>
        Error AddHomePosition(Action<Error, Byte[]> camCallback);
        Error SetHomePosition();
        Error SetPresetPosition(string presetName);

        Error StartMotionDetectionConfiguration(Action<Error> camCallback, Byte[] configData);
        Error StopMotionDetectionConfiguration(Action<Error> camCallback);

        Error TriggerRecordOnMotion();
        Error TriggerRecordOnMotionEnd();

        /// <summary>
        /// The lock queries give client IDs and a user name; Lock takes a long timeout, and Unlock
        /// takes none.
        /// </summary>
        long PTZLockGetMyClientID();
        long PTZLockGetLockingClientID();
        string PTZLockGetLockingUserName();
        bool PTZLockIsLocked();
        Error Lock(long timeout);
        Error Unlock();

        long PTZPriorityGetMyEntityID();
        long PTZPriorityGetLockingEntityID();
        long PTZPriorityGetMyPriority();
        long PTZPriorityGetLockingPriority();
        string PTZPriorityGetLockingEntityName();
        string PTZPriorityGetLockingEntityType();
        bool PTZPriorityIsLocked();

        StreamMode StreamType { get; }

        IDecodedCacheController DecodedCacheController { get; set; }

        void SetAlternateUserProfile(Profile userprofile);
        void FireErrorEvent(SolneDor.Base.Error error);

        bool CheckForSpecialBoschCameraFrameRequests(MediaFrame newFrame);
        bool IsSpecialBoschCamera();

        IUserInformationProvider UserInformationProvider { get; }
    }
}
