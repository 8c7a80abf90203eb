using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.DataAccess;
using SolneDor.Media.Transcoding;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;

namespace SolneDor.Media
{
    /// <summary>
    /// Contract for a camera tile in a layout. It adds playback, recording, PTZ and decoded-frame
    /// access to the GridObject basics.
    /// </summary>
    public interface CameraGridObject : GridObject
    {
		SolneDor.Base.StreamMode CameraStreamMode { get; set; }


		long ID { get; }
        bool HardSynchronisation { get; set; } 

        #region Rendering
        /// <summary>
        /// Return the applications render facade
        /// </summary>
        RenderFacade RenderFacade { get; }
        #endregion

		/// <summary>
		/// id of the SolneDor Installation the camera belongs to
		/// </summary>
		Guid InstallationID { get; }

		/// <summary>
		/// The camera's ID within the installation given by InstallationID.
		/// </summary>
		long CameraID { get; }
        
        AudioMode AudioMode { get; }
        DeviceDefinition DeviceDefinition { get; }

        /// <summary>
        /// The playback speed factor, the same value that is passed to the Init overloads.
        /// </summary>
        float Speed { get; set; }

		/// <summary>
		/// The timestamp of the last live image recieved in local time, so that it is comparable with DateTime.Now
		/// </summary>
		DateTime LastImageRealtime { get; }

		/// <summary>
		/// Return the volume range between 0..100
		/// </summary>
		int Volume { get; set; }

        bool Mute { get;  set; }
        bool AudioPermanentOn { get; set; }


        #region Goto PLay Pause Stop
		/// <summary>
		/// Time (UTC ticks) where the camera currently plays
		/// </summary>
		long Time { get; }

		GotoMode PreviousGotoMode { get; set; }

		/// <summary>
		/// Show the circles around moving persons in the video
		/// </summary>
		bool ShowTrackingData { get; set; }

		/// <summary>
		/// Show the counts in the upper left corner of the video
		/// </summary>
		bool ShowCounts { get; set; }

		/// <summary>
		/// Overwrite the relative timeshift between this camera and reference camera
		/// </summary>
		long OffsetManual { get; set; }

		/// <summary>
		/// Overwrite the value of the automatically calculated time shift 
		/// </summary>
		long OffsetConfigured { get; set;  }

        /// <summary>
        /// Get the right Timestamp when the last trackingdata is received from Moving Object structure
        /// </summary>
        bool TrackingDataReceived { get; }

        Action TrackingDataReceivedTheFirstTime { get; set; }

        /// <summary>
        /// Pause/Unpause this camera/grid object
        /// </summary>
        bool IsPaused { get; set; }
        
        /// <summary>
        /// Hide/unhide the camera image
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Display privacy masks in the camera image
        /// </summary>
        bool ShowRules { get; set; }
        /// <summary>
        /// Display classification results in the camera image
        /// </summary>
        bool ShowClassification { get; set; }
        /// <summary>
        /// Display path results in the camera image
        /// </summary>
        bool ShowPath { get; set; }
        #endregion

        SolneDor.Base.MediaCodec Codec { get; }
		int ImageWidth { get; }
		float RenderFPS { get; }
		int ImageHeight { get; }

		/// <summary>
		/// True, if the camera is shown in the offline viewer
		/// </summary>
		bool IsOfflineViewerObject { get; }

        /// <summary>
        /// Return current image for snapshots.
        /// </summary>
        /// <returns>current video frame</returns>
        BitmapSource GetCurrentImage();

        /// <summary>
        /// Sets the Maximum and Alternative FrameRate .
        /// </summary>
        /// <param name="fps">Live, AlarmLive, AlarmRec, Archive</param>
        /// <param name="alternativeStreamingMode">if set the Video will be switched to a secondary stream with defined videoparameters, even if main configuration is active.</param>
        void SetFramerate(CamSettings<int> fps, CamSettings<StreamingMode> alternativeStreamingMode);

        /// <summary>
        /// Sets the VideoClassification to use for streaming
        /// </summary>
        /// <param name="videoClassification" ></param>
        void SetAlternativeVideoClassification(int videoClassification );
		/// <summary>
		/// returns the maximum framerate
		/// </summary>
		/// <returns>maximum framerate</returns>
		int GetFramerate();

        
        #region Access to MediaAgent Data
        MediaAgent MediaAgent { get; }

		RecordingState CurrentRecordingState { get; }

		#endregion

		#region Update on MediaFrame
		/// <summary>
		/// Gets or sets the time changed.
		/// </summary>
		/// <value>The time changed.</value>
		Action<long> TimeChanged { get; set; }

        Action<long> ChangeTitleBarTime { get; set; }
        
        bool PrivacyWarmupRunning { get; }

		#region Show or hide of the Overlays
		/// <summary>
		/// Appears, if an error occurs (i.e. server connection lost) or when a camera init is running.
		/// Can be set to hide again { ImageOverlay.Hide, null } 
		/// </summary>
		Action<ImageOverlay, Uri, Error> ShowOverlay { get; set; }
		#endregion


		/// <summary>
		/// Is Called when the stream mode changed. Was introduced to update the playback view for live connect/disconnect.
		/// </summary>
		Action<StreamMode> StreamModeChanged { get; set; }

		#endregion

		#region Recording Event Changed Event
		event EventHandler<RecordingState> RecordingStateChanged;

		/// <summary>
		/// Is Called when the camera changes the disabled or autodisabled state
		/// </summary>
		event EventHandler<bool> CameraDisabledChanged;
		#endregion

		#region Status Event Callbacks
		/// <summary>
		/// Gets or sets the status callback for the camera lock.
		/// </summary>
		/// <value>
		/// The status callback for the camera lock.
		/// </value>
		Action<StatusControlLock> StatusControlLock { get; set; }

		/// <summary>
		/// Gets or sets the status callback for the camera priority lock.
		/// </summary>
		/// <value>
		/// The status callback for the priority lock.
		/// </value>
		Action<StatusControlPriority> StatusControlPriority { get; set; }
		#endregion

		#region Show Single Camera View
		Action ShowVideoWindow { get; set; }
		#endregion

		/// <summary>
		/// Instant information about current Video Seetting
		/// </summary>
		Action<MediaFrame > PreSetInfo { get; set; }

		/// <summary>
		/// Information about FPS etc because of decoded frames
		/// </summary>
		Action<MediaFrame> StatisticInfo { get; set; }

        /// <summary>
        /// Triggered, when a live message containing dome movements is received.
        /// </summary>
        event Action<MediaFrame> AbsolutePtzReceived;

		#region Event Play

		/// <summary>
		/// Executed when camera has been successfully initialized over all mediaType specified in MediaTypes var.
		/// Hint: Streamhandler are initialized after camerainited
		/// </summary>
		Action Initialized { get; set; }

        /// <summary>
        /// Executed after Init() has been run, also in case it fails, so the layout can properly become visible again, even if the stream is broken
        /// </summary>
        Action InitializeFinished { get; set; }

        #endregion

        void RecordOnMotion();
        void RecordOnMotionEnd();

        bool IsPlaying { get; }
		long DetailedAlarmViewTimeStamp{ get; }
		
        #region PLAY PAUSE STOP STUFF
        /// <summary>
        /// Goto Mode.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        Error Goto(GotoMode mode);

        /// <summary>
        /// Goto the specified timestamp in the specified mode.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        Error Goto(GotoMode mode, long time);
		
		Error Play(long time);

		Error Play(long time, String userName, long userID);

		/// <summary>
        /// Stop the player entity.
        /// </summary>
        void Stop();

        /// <summary>
        /// Stops the entity and informs the server by  name and timestamp which gui did stop the playback, 
        /// instead of using the default value of LOCALHOST.
        /// </summary>
        /// <param name="userName">if guiinstance is a gui on another server use loginname here instead of LOCALHOST</param>
        void Stop( string userName, long userID );

		void Stop(long userID);

        /// <summary>
        /// Play the player entity.
        /// </summary>
        void Play();

        /// <summary>
        /// Play the Alarmview entity.
        /// </summary>
        /// <param name="alarmTime">The loop will pass the next alarm after that timestamp.</param>
        /// <param name="detailedAlarmviewType">If detail alarm should be looped or normal alarm view</param>
		Error PlayAlarmLoop(long alarmTime, DetailedAlarmviewType detailedAlarmviewType);

        /// <summary>
        /// Pause the player entity.
        /// </summary>
        void Pause();
        #endregion
		
        void StartAlarmRecording(string commentName, string commentText);
        void StopAlarmRecording(string commentName, string commentText);

		/// <summary>
		/// These overloads return the event info so that a comment can be attached afterwards
		/// through SetAlarmRecordingComment.
		/// </summary>
		AlarmRecordingEventInfo StartAlarmRecording();
		AlarmRecordingEventInfo StopAlarmRecording();
		/// <summary>
		/// The info is passed by ref so that the implementation can update the caller's copy.
		/// </summary>
		void SetAlarmRecordingComment(ref AlarmRecordingEventInfo info);


        #region Layout Changed
        void SetVideoWindowSize(bool small, bool large);
        #endregion

        #region Register For Decoded Frames

        /// <summary>
        /// Register for new decoded frame callback. This provides high res streams if there are existing.
        /// </summary>
        /// <param name="newDecodedFrameCallback">#  method expecting one parameter class of type MediaFrame</param> 
        void RegisterForDecodedFrames(Action<MediaFrame> newDecodedFrameCallback, MediaFrameTargetFormat targetFormat);
		/// <summary>
		/// The callback receives two frames and a flag and returns the frame to use in their place.
		/// </summary>
		void RegisterForChangeDecodedImageCallback(Func<MediaFrame ,MediaFrame, bool, MediaFrame> decodedFramesCallback);

		/// <summary>
		/// Deregister for new decoded frames
		/// </summary>
		/// <param name="newDecodedFrameCallback"></param>
		void DeregisterForDecodedFrames(Action<MediaFrame> newDecodedFrameCallback);
        #endregion

        #region Retrieve a decoded frame for a specific Timestamp

        /// <summary>
        /// Asynchronous form: the frame is delivered to the callback. The overload below returns
        /// the frame directly.
        /// </summary>
        void RequestArchiveFrame(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, GotoMode gotoMode, long timeStamp);

		/// <summary>
		/// Retrieves an archive frame for a given timestamp.
		/// </summary>
		/// <param name="gotoMode">Mode for retrieving the frame, get next, get previous or get frame with the exact timestamp</param>
		/// <param name="timeStamp">search timestamp in UTC ticks</param>
		/// <returns></returns>
		MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat);

        /// <summary>
        /// request a live frame
        /// </summary>
        /// <param name="decodedFramesCallback">callback method for recieving the frame</param>
        void RequestLiveFrames(Action<MediaFrame> decodedFramesCallback, MediaFrameTargetFormat targetFormat);

        #endregion

        #region Request by Media Types

        /// <summary>
        /// request archive frames instead of live frames
        /// </summary>        
        /// <param name="singleFrameReadyCallback"></param>
        /// <param name="targetFormat"></param>
        /// <param name="mediaTypes"> for the moment, all mediatypes have to be requested because threre are dependencies in MediaAgent</param>
        /// <param name="track">prefetch singularly archive or alarm </param>
        /// <param name="from">start time</param>
        /// <param name="to">endtime for the request</param>
        /// <param name="maxPacketSize">limits the payload in bytes per prefetch frame</param>
        /// <returns>a frame per media type</returns>
        Error RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize); // Frames

        /// <summary>
        /// request archive frames via prefetch instead of live frames
        /// </summary>        
        /// <param name="singleFrameReadyCallback"></param>  
        /// <param name="mediaTypes"> for the moment, all mediatypes have to be requested because threre are dependencies in MediaAgent</param>
        /// <param name="track">prefetch singularly archive or alarm </param>
        /// <param name="from">start time</param>
        /// <param name="to">endtime for the request</param>
        /// <param name="maxPacketSize">limits the payload in bytes per prefetch frame</param>
        /// <returns></returns>
        Error RequestUndecodedCameraArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize);

		/// <summary>
		/// request prefetch frames directly via media framebuffer method.
		/// </summary>
		/// <param name="cb"></param>
		/// <param name="targetFormat"></param>
		/// <param name="mediaTypes"></param>
		/// <param name="track"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="maxPacketSize"></param>
		/// <returns></returns>
		Error RequestArchiveFrames(MediaFrameBuffer.NextFrameReadyCallback cb, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize);

		/// <summary>
		/// request prefetch frames directly via media framebuffer method.
		/// </summary>
		/// <param name="cb"></param>
		/// <param name="targetFormat"></param>
		/// <param name="mediaTypes">All requested media types. </param>
		/// <param name="track"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns>Error if any errors have occurred.</returns>
		Error RequestArchiveFrames(MediaFrameBuffer.NextFrameReadyCallback cb, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to);
        #endregion

        #region Request PTZ Lock

        /// <summary>
        /// Requests the ptz lock for camera entity.
        /// </summary>
        void RequestPTZLock();


		/// <summary>
		/// Releases the ptz lock for camera entity.
		/// </summary>
		void ReleasePTZLock();

		#endregion

		#region INIT
		/// <summary>
		/// Initialized fires on success; InitializeFinished fires in either case, so the layout can
		/// show itself again.
		/// </summary>
		Error Init();
        /// <summary>
        /// Time is in UTC ticks, like the Time property.
        /// </summary>
        Error Init(long time, float playbackspeed);
        Error Init(long time, int numberOfRetrys);
        /// <summary>
        /// The allowed delta is the tolerance around startTime, in the same tick units.
        /// </summary>
        Error Init(long startTime, long alloweddelta, float playbackspeed);
		/// <summary>
		/// For Alarm loop.
		/// </summary>
		Error InitAlarmLoop(long alarmStartTime, DetailedAlarmviewType alarmOrPreAlarm);

		/// <summary>
		/// Checks for disabled, offline, ...
		/// </summary>
		void CheckEntityStatus();

		#endregion


        #region Flags
        /// <summary>
        /// write access to the camera's privacy right flag. 
        /// </summary>
        bool HasPrivacyRight { get; set; }

        bool IgnoreUserRights { get; set; }
        #endregion

        #region Transcoding
        /// <summary>
        /// bool, true if stream derived from transcoding gateway.
        /// </summary>
        TransCodingGatewayChannelSolneDorEntity TranscodingChannel { get; }

		/// <summary>
		/// Determines, which transocoding stream should be used - the default stream or the VideoClassification1
		/// </summary>
		TranscodingStream TranscodingStream { get; set; }
        #endregion

		#region [API] Live View, decoded frame buffer
		MediaFrameBuffer DecodedImageBuffer { get; }
		bool VirtualPTZ { get; }
        bool PTZEnabled { get; }

        #endregion

        bool SuppressPrivacyMask {  get;  set; }


		/// <summary>
		/// Mouse handlers take points relative to the render window, as the parameter names say,
		/// and serve PTZ and dewarping interaction.
		/// </summary>
		void MouseWheel(int delta);
		void MouseMove(bool leftbutton, Point pointFromRenderWindow);
		void MouseDown(bool leftbutton, Point pointFromRenderWindow);
		void MouseUp(Point pointFromRenderWindow);

        void SetRenderWindowViewModel(RenderWindowViewModel renderWindowViewModel);

        void DewarpingPositionChanged(PTZState newstate);
    }
}
