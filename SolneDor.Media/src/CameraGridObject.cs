using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.DirectShowRenderer;
using System.Windows;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Contract for a camera tile in a layout. It adds playback, recording, PTZ and decoded-frame
    /// access to the GridObject basics.
    /// </summary>
    public interface ICameraGridObject : IGridObject
    {


        bool HardSynchronization { get; set; } 

        #region Rendering
        /// <summary>
        /// Return the applications render facade
        /// </summary>
        IRenderFacade RenderFacade { get; }
        #endregion

		/// <summary>
		/// id of the SolneDor Installation the camera belongs to
		/// </summary>
		Guid InstallationID { get; }

        
        AudioMode AudioMode { get; }
        DeviceDefinition DeviceDefinition { get; }

        /// <summary>
        /// The playback speed factor, the same value that is passed to the Init overloads.
        /// </summary>
        float Speed { get; set; }


		/// <summary>
		/// Return the volume range between 0..100
		/// </summary>
		int Volume { get; set; }

        bool Mute { get;  set; }
        bool AudioPermanentOn { get; set; }


        #region Goto PLay Pause Stop


		/// <summary>
		/// Show the circles around moving persons in the video
		/// </summary>
		bool ShowTrackingData { get; set; }




        /// <summary>
        /// Get the right Timestamp when the last trackingdata is received from Moving Object structure
        /// </summary>
        bool TrackingDataReceived { get; }

        Action TrackingDataReceivedTheFirstTime { get; set; }

        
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

        string Codec { get; }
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
        IMediaAgent MediaAgent { get; }
		IUserInformationProvider UserInformationProvider { get; }
		VideoSourceEntity VideoSourceEntity { get; }
		long EntityID { get; }
		StreamMode StreamMode { get; set; }
		long InitializationTimeStamp { get; set; }
		long FrameTime { get; }
		long StreamTime { get; }
		long Offset { get; set; }
		long AddOffsetToTime(long time);
		long RemoveOffsetFromTime(long time);
		event Action<long> FrameTimeChanged;
		event Action<long> TargetTimeChanged;
		bool UpdateRangesTimerOnSelectedOnly { get; set; }
		ImageRotation RotateImage { get; set; }
		void ResetCurrentFrame();
		long Step(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat);
		MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat, VmsTimeout timeout);

		RecordingState CurrentRecordingState { get; }

		#endregion

		#region Update on MediaFrame

        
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
        Error Goto(GotoMode mode, long time, long precision = 1);
		
		Error Play(long time);


		/// <summary>
        /// Stop the player entity.
        /// </summary>
        void Stop();



        /// <summary>
        /// Play the player entity.
        /// </summary>
        void Play();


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
        #endregion

        #region Register For Decoded Frames

        /// <summary>
        /// Register for new decoded frame callback. This provides high res streams if there are existing.
        /// </summary>
        /// <param name="newDecodedFrameCallback">#  method expecting one parameter class of type MediaFrame</param> 
        void RegisterForFrames(Action<MediaFrame> newFramesCallback, MediaFrameTargetFormat targetFormat);
		/// <summary>
		/// The callback receives two frames and a flag and returns the frame to use in their place.
		/// </summary>
		void RegisterForChangeDecodedImageCallback(Func<MediaFrame ,MediaFrame, bool, MediaFrame> decodedFramesCallback);

		/// <summary>
		/// Deregister for new decoded frames
		/// </summary>
		/// <param name="newDecodedFrameCallback"></param>
		void DeregisterForFrames(Action<MediaFrame> decodedFramesCallback);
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
        Error RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, float speed, long maxPacketSize = 0);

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

        /// <summary>
        /// A tile of the detailed alarm view: opens the archive at the alarm's time as the view type asks.
        /// </summary>
        Error Init(long time, DetailedAlarmviewType detailedAlarmviewType);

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

        /// <summary>Processors (a time code drawn into the picture ...) the rendered frames pass through.</summary>
        void AddImageProcessor(Lanratra.Media.Contract.Interfaces.IImageProcessor imageProcessor);

        void RemoveImageProcessor(Lanratra.Media.Contract.Interfaces.IImageProcessor imageProcessor);

        void DewarpingPositionChanged(PTZState newstate);
    }
}
