#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Camera;
using SolneDor.BusinessLogic.Camera;
using Range=SolneDor.Base.Range;
using SolneDor.BusinessLogic.MediaStream;
#endregion

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Per-camera streaming agent: live and recorded playback, PTZ and lens control, presets,
    /// snapshots, talkback and PTZ lock and priority.
    /// </summary>
    public interface MediaAgent : IDisposable
    {
        /// <summary>
        /// Entity this agent streams for.
        /// </summary>
        HeavyweightEntity Ent { get; }

        VideoSourceEntity VideoSourceEntity { get; }

        /// <summary>
        /// When true, playback is kept tightly in step with other synchronized agents.
        /// </summary>
        bool HardSynchronization { get; set; }
        
        /// <summary>
        /// Rights of the current user on this camera; they limit which commands are allowed.
        /// </summary>
        SolneDor.BusinessLogic.Camera.MediaAgentRights AccessRights { get; }
        
        List<PresetPositionEntity> PreSetPositions { get; }
        
        /// <summary>
        /// False until the preset list has been loaded from the camera.
        /// </summary>
        bool PresetsValid { get; }

        bool Connected { get; }

        SolneDor.BusinessLogic.Camera.States State { get; }

        /// <summary>
        /// Synced starting procedures for multicast which are not used by the mediacontainer.
        /// After setting this to false, wait for a new full frame
        /// </summary>
        bool WaitForNextFullFrame { get; set; }

        /// <summary>
        /// Contains the classification settings. Gets set from MediaContainer in case of Multlicast transcoding
        /// </summary>
        SolneDor.BusinessLogic.Camera.CamSettingsClassification<int> CamClassifications { get; set; }

        /// <summary>
        /// The ID of the current session.
        /// </summary>
        Int64 SessionID { get; }

        #region Events

        /// <summary>
        /// Raised for each decoded or received frame; handlers run on the receiving thread.
        /// </summary>
        event Action<MediaFrame> NewMediaFrameEvent;

        // Error event
        event Action<ErrorState> ErrorEvent;

        // Entity has changed
        event Action<HeavyweightEvent> EntityChangedEvent;

        /// <summary>
        /// Raised when the user's rights on this camera change.
        /// </summary>
        event Action<AuthChanged> AuthChangedEvent;

        /// <summary>
        /// Raised when the agent's connection or stream state changes.
        /// </summary>
        event Action<SolneDor.BusinessLogic.Camera.State> NewStateEvent;

        event Action<SolneDor.BusinessLogic.Camera.PreSetPositions> NewPresetPositionsEvent;

        /// <summary>
        /// Raised when content stream info arrives.
        /// </summary>
        event Action<ContentInfo> ContentStreamEvent;

        /// <summary>
        /// Raised when the recording state changes.
        /// </summary>
        event Action<RecordingState> RecordingEvent;

        event Action<Service> ServiceEvent;

        /// <summary>
        /// Raised when the control lock state changes.
        /// </summary>
        event Action<StatusControlLock> StatusControlLockEvent;

        event Action<StatusControlPriority> StatusControlPriorityEvent;

        /// <summary>
        /// Raised when the PTZ lock owner changes.
        /// </summary>
        event Action<SolneDor.BusinessLogic.Camera.CamLock> CamLockEvent;

        event Action<SolneDor.BusinessLogic.Camera.CamPriority> CamPriorityEvent;

        /// <summary>
        /// Raised when bandwidth optimization picks another video classification.
        /// </summary>
        event Action<VideoClassificationBandwidthOptimization> CurrentVideoClassificationBandwidthOptimizationEvent;

        #endregion

        #region Actions

        /// <summary>
        /// Called with the new view position when the dewarping view moves.
        /// </summary>
        Action<PTZState> DewarpingPositionChanged { get; set; }

        /// <summary>
        /// When true, audio stays on regardless of selection.
        /// </summary>
        bool AudioPermanentOn { get; set; }

        string CamName { get; }
        
        #endregion

        #region Methods

        // Returns proxy which is responsible for assigned CameraID
        // Proxy will be returned only if underlying thread is still running
        CameraProxy GetProxy();

        /// <summary>
        /// Must run before Start; the stream mode chooses live, archive or service streaming.
        /// </summary>
        Error Init(StreamMode streamType);

        // Starts streaming
        MediaRequestResult Start();

        // Stops streaming
        Error Stop();
        /// <summary>
        /// Halts delivery without closing the session, unlike Stop.
        /// </summary>
        void Pause();
		
        // Fetches a single Frame from recordings
        MediaRequestResult ReadFrame(GotoMode gotoMode, Int64 timestampPosition, Int64 precision = 1);

        // Send request for a series of multiple frame types
        // Maximum volume is calculated per second: 20000 = (MaxBandwidth (bytes/sec) * 8 / 1024) or (MaxBandwidth(kbyte/sec) * 8)
        // Send MaxVolume = 0 to ignore maximum volume
        MediaRequestResult ReadMultipleFrames(List<FrameType> mediaTypes, int track, Int64 from, Int64 to, Int64 maxVolume, UInt16 transactionID, Int64 milliFPS, Int64 playbackSpeed);

        /// <summary>
        /// Sends a request to be answered by ExternalIFrame() to the MultiCastService
        /// </summary>
        MediaRequestResult ReadGroupOfPictures(Int64 timestamp);

        /// <summary>
        /// Start buffered stream and play back in realtime without any time constraints.
        /// </summary>
        /// <param name="from">Playback start timestamp</param>
        MediaRequestResult StartBuffered(Int64 from);

        /// <summary>
        /// Buffered playback bounded by from and to, repeating from the start when loop is true.
        /// </summary>
        MediaRequestResult StartBuffered(Int64 from, Int64 to, bool loop);

        /// <summary>
        /// Start buffered stream and play back in realtime without any time constraints indirectly through the AlarmType
        /// with start point one second before the alarm recordings so that the videos alarm point will be at 5 seconds
        /// </summary>
        /// <param name="alarmTime">the alarm time of the video either derived from the DetailedAlarmRow or the VideoPanelControl</param>
        /// <param name="detailedAlarmviewElementType">the required type of alerts </param>
        MediaRequestResult StartBuffered(Int64 alarmTime, DetailedAlarmviewType detailedAlarmviewElementType);
        /// <summary>
        /// Start buffered stream and play back in realtime without any time constraints.
        /// </summary>
        /// <param name="mediaTypes">List of FrameTypes.Video and FrameTypes.Audio in general on which the server should apply updates his dispatching</param>
        /// <param name="track">Track number</param>
        /// <param name="from">Playback start timestamp</param>
        /// <param name="to">Playback stop timestamp</param>
        /// <param name="maxPacketSize">Maximum mediaframe size to be transferred, 0 to ignore</param>
        MediaRequestResult StartBuffered(List<FrameType> mediaTypes, int track, Int64 from, Int64 to, Int64 maxPacketSize);

        /// <summary>
        /// Start privacy warmup from Interface Machine. This means that the server sends privacy guard extra frames to
        /// initialize the right set of privacy guard blocks.
        /// </summary>
        /// <param name="from">Warmup start timestamp</param>
        MediaRequestResult StartPrivacyWarmup(Int64 from, Int64 to);

        /// <summary>
        /// Sets the playback speed of this prebuffered agent or realtime interface.
        /// </summary>
        /// <param name="speed">Playsbackspeed; 1.0f is normal speed, 0.5f is half speed, 2.0f is double speed</param>
        MediaRequestResult SetPlaybackSpeed(float speed);

        /// <summary>
        /// Sets the required frames per second rate for prebuffered streaming. This has no effects on realtime streaming
        /// Use 1000 * actualFps to get milliFps
        /// </summary>
        /// <param name="milliFps">The rate in milli frames per second</param>
        void SetRequiredBufferedStreamingMilliFps(Int64 milliFps);

        /// <summary>
        /// Sends audio data that was recorded from by the PC's microphone
        /// Trys to convert it to the target codec using the currently active agent's underlying codecs
        /// </summary>
        Error SendAudioData(MediaFrame mediaFrame, MediaCodec targetMediaCodec);
        /// <summary>
        /// Sends pcm data to the target codec using the reader session's audio decoder as source.
        /// </summary>
        Error SendAudioData(byte[] pcmAudioData, MediaCodec targetMediaCodec);

        /// <summary>
        /// Starts incoming talkback
        /// </summary>
        /// <param name="camCallback">Called when operation has succeeded or failed</param>
        Error StartTalking(Action<Error> camCallback);

        /// <summary>
        /// Stops incoming talkback
        /// </summary>
        /// <param name="camCallback">Called when operation has succeeded or failed</param>
        Error StopTalking(Action<Error> camCallback);
       
        /// <summary>
        /// Gets the current playback speed of this prebuffered agent.
        /// </summary>
        /// <returns>Playbackspeed; 1.0f is normal speed, 0.5f is half speed, 2.0f is double speed</returns>
        float CurrentPlaybackSpeed { get; }

        /// <summary>
        /// Current clock in mseconds
        /// </summary>
        Int64 SynchronizedRunningTime { get; }

        /// <summary>
        /// Gets the current playback speed of this prebuffered agent.
        /// </summary>
        /// <returns>Playbackspeed; 1.0f is normal speed, 0.5f is half speed, 2.0f is double speed</returns>
        float PlaybackSpeed { get; }

        /// <summary>
        /// Makes later requests skip the user rights check.
        /// </summary>
        void SetIgnorUserRightsFlag();
        
        /// <summary>
        /// Picks the quality class to request from the stream.
        /// </summary>
        void SetClassification(int videoClassification);

        /// <summary>
        /// Tells the agent which window sizes show the video, so it can choose a matching stream.
        /// </summary>
        void SetRequiredVideoWindowSize(bool small, bool large);
           
        /// <summary>
        /// Sets the quality class on the service side.
        /// </summary>
        void SetClassificationForService(int videoClassification);

        //Used to set CamFPS for the RecordingControl because the Service does not apply the classification in this case
        void SetCamFpsforService(CamSettings<int> newFPS, CamSettings<StreamingMode> mpeg);
        /// <summary>
        /// Sets only the frame rate, leaving the streaming mode as it is.
        /// </summary>
        void SetCamFpsforService(CamSettings<int> newFPS);
        /// <summary>
        /// Frame rate last set for the service.
        /// </summary>
        int GetCamFpsforService();

        #region PipelineBuffering

        // If pipeline buffering on decoder side is to be used the TimestampNormalizer is 
        // instantiated with a non zero buffer size to ensure correct delay calculation.
        // Therefore the Media Agents hand this call over to the ContentMediaContainers
        // which either then configure their timestampnormalizer or just ignore it
        void ConfigureTimestampNormalizerBuffer(int bufferSize);
        /// <summary>
        /// Largest gap between full frames for the given mix of normal, selected and alarm views.
        /// </summary>
        int GetMaxIFrameDistance(bool normal, bool selected, bool alarm);
        
        #endregion

        #region PTZ

        /// <summary>
        /// Stops all ptz control commands. call it in the FormClosing() Method of every
        /// PTZ active window at the end after all other things are done before you
        /// call SystemManager.GetInstance.Dispose();. Don't use it in 
        /// a Catch-Statement!!! Only in the try(!) part befor c.GetTransaction().Commit()
        /// </summary>
        /// <param name="camStopControlCallback">Called on operation result</param>
        Error StopAllControlCommands(Action<Error> camStopControlCallback);

        /// <summary>
        /// Same as StopAllControlCommands but waits for the result before returning.
        /// </summary>
        Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback);

        /// <summary>
        /// Centers the ptz controlls onto a specified position of the video
        /// </summary>
        /// <param name="centerX">Position on x-axis (in absolute screen-resolution pixels)</param>
        /// <param name="centerY">Position on y-axis (in absolute screen-resolution pixels)</param>
        Error SetCenterPTZ(int centerX, int centerY);

        #region AbsoluteMovements

        /// <summary>
        /// Rotates pan and tilt into the specified position
        /// </summary>
        /// <param name="pan">Absolute pan in percent (-100.0f = max left until 100.0f = max right)</param>
        /// <param name="tilt">Absolute tilt in percent (-100.0f = max bottom until 100.0f = max top)</param>
        Error SetAbsolutePT(float pan, float tilt);

        /// <summary>
        /// Changes zoom absolutely
        /// </summary>
        /// <param name="zoom">Absolute zoom in percent (0.0f = max out until 100.0f = max in)</param>
        Error SetAbsoluteZ(float zoom);

        #endregion AbsoluteMovements

        #region RelativeMovements

        /// <summary>
        /// Rotates pan and tilt relative to the cameras current position
        /// </summary>
        /// <param name="pan">relative pan in percent (-100.0f = max left until 100.0f = max right)</param>
        /// <param name="tilt">relative tilt in percent ( -100.0f = max bottom until 100.0f = max top)</param>
        Error SetRelativePT(float pan, float tilt);

        /// <summary>
        /// Changes zoom relative to the cameras current state
        /// </summary>
        /// <param name="zoom">relative zoom in percent (-100.0f = max out until 100.0f = max in)</param>
        Error SetRelativeZ(float zoom);

        #endregion RelativeMovements

        #region ConsecutiveMovements

        /// <summary>
        /// Starts pan and tilt movements into the specified speed
        /// </summary>
        /// <param name="panSpeed">speed of rotation in the horizontal axis (-100.0f = max left until 100.0f = max right)</param>
        /// <param name="tiltSpeed">speed of rotation in the vertical axis ( -100.0f = max bottom until 100.0f = max top)</param>
        Error SetContinuousPT(float panSpeed, float tiltSpeed);

        /// <summary>
        /// Starts zoom to the specified speed
        /// </summary>
        /// <param name="zoomSpeed">speed of zoom-in or zoom-out (-100.0f = max out until 100.0f = max in)</param>
        Error SetContinuousZ(float zoomSpeed);

        #endregion ConsecutiveMovements

        #endregion PTZ

        #region Lenscontrol

        /// <summary>
        /// Does a AbsoluteZ-command with for only zoom control
        /// </summary>
        /// <param name="step">zoomvalue in percent</param>
        Error SetAbsoluteIris(float step);

        /// <summary>
        /// Does a Relative-command with zoom control
        /// </summary>
        /// <param name="step">zoomvalue in percent</param>
        Error SetRelativeIris(float step);

        /// <summary>
        /// Starts a Continuous command with for zoom control
        /// </summary>
        /// <param name="speed">speed in percent</param>
        Error SetContinuousIris(float speed);

        /// <summary>
        /// Starts / Stops Iris support
        /// </summary>
        /// <param name="active">true for enable, false for disable</param>
        Error SetAutoIris(bool active);

        /// <summary>
        /// Does a AbsoluteZ-command with for only focus control
        /// </summary>
        /// <param name="step">focusvalue in percent</param>
        Error SetAbsoluteFocus(float step);

        /// <summary>
        /// Does a Relative-command with focus control
        /// </summary>
        /// <param name="step">focusvalue in percent</param>
        Error SetRelativeFocus(float step);

        /// <summary>
        /// Starts a Continuous command with for focus control
        /// </summary>
        /// <param name="speed">speed in percent</param>
        Error SetContinuousFocus(float speed);

        /// <summary>
        /// Starts / Stops Focus support
        /// </summary>
        /// <param name="active">true for enable, false for disable</param>
        Error SetAutoFocus(bool active);

        /// <summary>
        /// Set's the current frame to black.
        /// This is different from iris control!
        /// The current frame gets black.
        /// </summary>
        /// <param name="active">Sets/Removes black.</param>
        Error SetZeroLux(bool active);

        /// <summary>
        /// Starts / Stops ZeroLux support
        /// </summary>
        /// <param name="active">true for enable, false for disable</param>
        Error SetAutoZeroLux(bool active);

        /// <summary>
        /// Marks Camera as being used in alarm mode.
        /// </summary>
        /// <param name="alarm">"true" for alarm mode, "false" for default mode.</param>
        Error SetAlarmMode(bool alarm);

        /// <summary>
        /// Digital zoom region in image pixels.
        /// </summary>
        void SetZoomArea(int x, int y, int width, int height);

        /// <summary>
        /// Marks Camera as being used in single image mode.
        /// </summary>
        /// <param name="selected">"true" for single image mode, "false" for default mode.</param>
        Error SetSelectedMode(bool selected);

        #endregion Lenscontrol

        #region Snapshots

        /// <summary>
        /// Retrieves a snapshot from the camera as an integral jpeg image with the same resolution as the arriving videostream has.
        /// </summary>
        /// <param name="camCallback">
        /// A delegate that will be used to return the image or an error.
        /// It takes a sigle parameter of type JpegSnapshot
        /// </param>
        Error GetJpegSnapshot(Action<JpegSnapshot> camCallback);

        /// <summary>
        /// Retrieves a resized snapshot from the camera as an integral jpeg image.
        /// If the snapshot has the same resolution as the live videostream no resizing takes place
        /// otherwise a small resizing will be done.
        /// </summary>
        /// <param name="camCallback">
        /// A delegate that will be used to return the image or an error.
        /// It takes a sigle parameter of type JpegSnapshot
        /// </param>
        Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height);

        #endregion Snapshots

        #region Presets
        /// <summary>
        /// Returns whether given name is valid for a preset position entity.
        /// It doesn't check if its already in use, but if its chars are valid.
        /// </summary>
        /// <param name="presetEntityToExclude">When specified, the entity isn't tested for name useage</param>
        /// <returns>Error=NoError if name is valid, otherwise correspondigly</returns>
        Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null);

        /// <summary>
        /// Gets preset names from camera driver and converts the names into CameraPreset objects
        /// </summary>
        List<CameraPreset> GetExistingPresetsFromCamera();

        /// <summary>
        /// Asynchronously gets preset names from camera driver and converts the names into CameraPreset objects
        /// </summary>
        Task<List<CameraPreset>> GetExistingPresetsFromCameraAsync();

        /// <summary>
        /// Adds all collapsed presets, renames some or do nothing further on the server
        /// </summary>
        Task BulkAddPresetEntityAsync(List<CameraPreset> names);

        /// <summary>
        /// Sets the current ptz-position as a preset position.
        /// A check for free memory and name availability is done by the device itself.
        /// </summary>
        /// <param name="presetName">Name of the entity that will be created after a successfull saving operation</param>
        /// <param name="isUserDefined">Currently not used[True if the user should be able to assign the position to another entity in VmsService.exe]</param>
        Error AddPresetPositionAndEntity(string presetName, bool isUserDefined);

        /// <summary>
        /// Renames an existing preset entity
        /// </summary>
        /// <param name="entityID">ID of the preset entity</param>
        /// <param name="newName">New preset name</param>
        /// <param name="isUserDefined">Currently not used[True if the user should be able to assign the position to another entity in VmsService.exe]</param>
        Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined);
        
        /// <summary>
        /// Removes the specified preset and its corresponding entity
        /// </summary>
        /// <param name="presetEntity">Entity encapsulating the specific preset (see PresetPositionEntity)</param>
        Error RemovePresetPosition(LightweightEntity presetEntity);

        /// <summary>
        /// Asynchronously saves the current PTZ-Position as a home position
        /// </summary>
        /// <param name="camCallback">Delegate to retrieve the response of the committed operation</param>
        Error AddHomePosition(Action<Error, byte[]> camCallback);

        /// <summary>
        /// Saves the current PTZ-Position as a home position
        /// </summary>
        Error SetHomePosition();

        /// <summary>
        /// Moves the PTZ-Head along the specified preset position
        /// Does not work for Rollei dome and axis camera
        /// </summary>
        /// <param name="presetName">Specified preset position</param>
        Error SetPresetPosition(string presetName);
        #endregion Presets

        #region MD

        /// <summary>
        /// Starts host-motion detection-configuration-state
        /// </summary>
        /// <param name="camCallback">
        /// delegate that will be called after the command has been
        /// successfully processed or caused an error
        /// </param>
        /// <param name="configData">configData the motion detection window as byte array</param>
        Error StartMotionDetectionConfiguration(Action<Error> camCallback, byte[] configData);

        /// <summary>
        /// Cancels host-motion detection-configuration-state
        /// </summary>
        /// <param name="camCallback">
        /// delegate that will be called after the command has been
        /// successfully processed or caused an error
        /// </param>
        Error StopMotionDetectionConfiguration(Action<Error> camCallback);
        /// <summary>
        /// Starts recording as if motion had been detected.
        /// </summary>
        Error TriggerRecordOnMotion();
        /// <summary>
        /// Ends the recording started by TriggerRecordOnMotion.
        /// </summary>
        Error TriggerRecordOnMotionEnd();

        #endregion MD

        #region Lock

        /// <summary>
        /// This client's ID, compared with the locking client's ID to see who holds the PTZ lock.
        /// </summary>
        long PTZLockGetMyClientID();

        /// <summary>
        /// ID of the client that holds the PTZ lock.
        /// </summary>
        long PTZLockGetLockingClientID();

        /// <summary>
        /// Name of the user holding the PTZ lock, for display.
        /// </summary>
        string PTZLockGetLockingUserName();

        /// <summary>
        /// True while any client holds the PTZ lock.
        /// </summary>
        bool PTZLockIsLocked();

        /// <summary>
        /// Takes the PTZ lock for the given timeout so that other clients cannot steer.
        /// </summary>
        Error Lock(long timeout);

        /// <summary>
        /// Releases the PTZ lock held by this client.
        /// </summary>
        Error Unlock();

        #endregion Lock

        #region Priority

        /// <summary>
        /// Entity ID used in PTZ priority checks.
        /// </summary>
        long PTZPriorityGetMyEntityID();

        /// <summary>
        /// Entity holding PTZ control by priority.
        /// </summary>
        long PTZPriorityGetLockingEntityID();

        /// <summary>
        /// This entity's PTZ priority; control goes by priority when it competes with the locking
        /// entity's.
        /// </summary>
        long PTZPriorityGetMyPriority();

        /// <summary>
        /// Priority of the entity holding control.
        /// </summary>
        long PTZPriorityGetLockingPriority();

        string PTZPriorityGetLockingEntityName();

        /// <summary>
        /// Type name of the entity holding control, for display.
        /// </summary>
        string PTZPriorityGetLockingEntityType();

        /// <summary>
        /// True while another entity holds control by priority.
        /// </summary>
        bool PTZPriorityIsLocked();

        #endregion Priority

        // The type of streaming, i.e whether it is a Camera, Archive or a service
        StreamMode StreamType { get; }

        /// <summary>
        /// Cache of decoded frames used for playback.
        /// </summary>
        IDecodedCacheController DecodedCacheController { get; set; }

        /// <summary>
        /// Uses another user's profile settings for this agent.
        /// </summary>
        void SetAlternateUserProfile(Profile userprofile);

        /// <summary>
        /// Raises ErrorEvent from outside the agent.
        /// </summary>
        void FireErrorEvent(Error error);

        /// <summary>
        /// True when the frame was handled as one of the special camera frame requests.
        /// </summary>
        bool CheckForSpecialBoschCameraFrameRequests(MediaFrame newFrame);

        /// <summary>
        /// True when this camera needs the special frame request handling.
        /// </summary>
        bool IsSpecialBoschCamera();
        #endregion
    }
}
