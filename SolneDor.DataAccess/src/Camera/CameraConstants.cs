using System;

namespace SolneDor.DataAccess.Camera
{
	/// <summary>
	/// Class for default values
	/// </summary>
	public class CameraConstants
	{
        /// <summary>
        /// Reconnect timeout in millisec
        /// </summary>
        public const int RECONNECT_TIMEOUT = 10000;

        /// <summary>
        /// Millisec timeout for bandwidth sampler
        /// </summary>
        public const int BANDWIDTH_TIMER = 10000;

        /// <summary>
        /// A random number from 3000-5000 millisec.
        /// Needed for the delay of client connect if host is disconnected
        /// for a time. Prevent Sequencly connection requests.
        /// </summary>
        public const int RANDOM_TIMEOUT_MIN = 3000;
        /// <summary>
        /// Upper bound of the random reconnect delay, paired with RANDOM_TIMEOUT_MIN. Keep it above
        /// the minimum so the range stays non-empty and clients that lost the same host spread
        /// their reconnect requests over 3000 to 5000 ms instead of firing together.
        /// </summary>
        public const int RANDOM_TIMEOUT_MAX = 5000;


        /// <summary>
        /// Millisec timeout for SRPC responses
        /// </summary>
        public const int SRPC_TIMEOUT = 10000;

        /// <summary>
        /// Millisec timeout for PTZ commands
        /// </summary>
        public const int PTZ_TIMEOUT = 100;

        /// <summary>
        /// Calculated for five real-time PTZ requests.
        /// </summary>
        public const int QUEUE_SIZE = 10;
    
		#region Constants for requests to camera

		/// <summary>
		/// request object name to set center pan / tilt values
		/// </summary>
		public const string REQ_SET_CENTER_PTZ = "SetCenterPT";	
		
		/// <summary>
		/// request object name to positioning camera pan /tilt /zoom
		/// </summary>
		public const string REQ_SET_ABSOLUT_PTZ = "SetAbsolutePTZ";	

		/// <summary>
		/// request object name
		/// </summary>
		public const string REQ_SET_ABSOLUTE_Z = "SetAbsoluteZ";	
		
		/// <summary>
		/// request object name to position camera pan / tilt /zoom for speeding
		/// </summary>
        public const string REQ_SET_RELATIVE_PTZ = "SetRelativePTZ";

        /// <summary>
        /// request object name to zoom the actual camera image by using rectangle
        /// coordinates.
        /// </summary>
        public const string REQ_SET_AREA_ZOOM = "SetZoomArea";
            
        
        /// <summary>
		/// request object name to start / stop camera pan / tilt / zoom speeding
		/// </summary>
        public const string REQ_SET_CONTINUES_PTZ = "SetContinuousPTZ";
		
        /// <summary>
		/// request object name to set camera iris position
		/// </summary>
        public const string REQ_SET_ABSOLUTE_IRIS = "SetAbsoluteIris";	
		
		/// <summary>
		/// request object name to position camera iris for speeding
		/// </summary>
        public const string REQ_SET_RELATIVE_IRIS = "SetRelativeIris";		
		
		/// <summary>
		/// request object name to start / stop camera iris speeding
		/// </summary>
        public const string REQ_SET_CONTINUES_IRIS = "SetContinuousIris";	
		
		/// <summary>
		/// request object name to auto set iris
		/// </summary>
	    public const string REQ_SET_AUTO_IRIS = "SetAutoIris";	

		/// <summary>
		/// request object name to position camera focus
		/// </summary>
        public const string REQ_SET_ABSOLUTE_FOCUS = "SetAbsoluteFocus";
		
		/// <summary>
		/// request object name to position camera focus for speeding
		/// </summary>
        public const string REQ_SET_RELATIVE_FOCUS = "SetRelativeFocus";
		
		/// <summary>
		/// request object name to start / stop camera focus speeding
		/// </summary>
        public const string REQ_SET_CONTINUES_FOCUS = "SetContinuousFocus";	
		
		/// <summary>
		/// request object name for auto focus
		/// </summary>
        public const string REQ_SET_AUTO_FOCUS = "SetAutoFocus";
    

		/// <summary>
		/// request object for setting zero lux state
		/// </summary>
		public const string REQ_SET_ZERO_LUX = "SetZeroLux";

		/// <summary>
		/// request object for setting auto zero lux state
		/// </summary>
		public const string REQ_SET_AUTO_ZERO_LUX = "SetAutoZeroLux";

		/// <summary>
		/// Set current positioning as home position
		/// </summary>
		public const string REQ_SET_HOME_POSITION = "SetHomePosition";

		/// <summary>
		/// request object name to stop all pan / tilt / zoom / iris / focus speeding parameters
		/// </summary>
		public const string REQ_STOP_ALL_CONTROL_COMMANDS = "StopAllControlCommands";	
		
		/// <summary>
		/// Indexed preset position
		/// </summary>
		public const string REQ_SET_PRESENT_POSITION = "SetPresetPosition";	
		
		#endregion

        #region Constants for content streaming

        /// <summary>
        /// request object name to open content stream 
        /// </summary>
        public const string REQ_OPEN_CONTENT_STREAM = "OpenContentStream";	

		/// <summary>
		/// request object name to set stream parameters
		/// </summary>
		public const string REQ_SET_STREAM_PARAMETER = "SetStreamParameter";

        /// <summary>
        /// request object name for setting transconding stream parameters
        /// </summary>
        public const string REQ_SET_TRANSCODING_STREAM_PARAMETER = "SetTranscodingStreamParameterClientRequest";

        /// <summary>
        /// request object name to set bandwith limitation
        /// </summary>
        public const string REQ_SET_BANDWIDTH_LIMIT = "SetBandwidthLimitation";

        /// <summary>
        /// request object name to start live content streaming 
        /// </summary>
        public const string REQ_START_LIVE_STREAMING = "StartLiveStreaming";	

		/// <summary>
		/// request object name to stop content streaming 
		/// </summary>
		public const string REQ_STOP_STREAMING = "StopStreaming";	

		/// <summary>
		/// request object name to start two way audio
		/// </summary>
		public const string REQ_START_TALKING = "StartTalking";	

		/// <summary>
		/// request object name to stop two way audio
		/// </summary>
		public const string REQ_STOP_TALKING = "StopTalking";	

		/// <summary>
		/// request content a frame with a nearest 
		/// timestamp from specified one 
		/// </summary>
		public const string REQ_READ_NEAREST_FRAME = "ReadNearestFrame";

		/// <summary>
		/// request content frame following to specified timestamp
		/// </summary>
		public const string REQ_READ_NEXT_FRAME = "ReadNextFrame"; 

		/// <summary>
		/// request content frame before specified timestamp
		/// </summary>
        public const string REQ_READ_PREVIOUS_FRAME = "ReadPreviousFrame";

        /// <summary>
        /// request content multiple frames by reason of repeat count,
        /// SeekDirection and the offset beween the frames.
        /// </summary>
        public const string REQ_READ_MULTIPLE_FRAMES = "ReadMultipleFrames";	

		#endregion

        #region Constants for snapshot requests
        /// <summary>
        /// request snapshot
        /// </summary>
        public const string REQ_GET_JPEG_SNAPSHOT = "GetJpegSnapshot";	
		#endregion


        #region Constant for the preset container

        /// <summary>
        /// Request to save all presets for using it later
        /// </summary>
        public const string REQ_GET_ALL_PRESETS_FROM_CAMERA = "GetAllPresetsFromCamera";

        /// <summary>
        /// Request symbolic camera presets
        /// </summary>
        public const string REQ_ADD_CAMERA_PRESETS = "AddCameraPresets";

        /// <summary>
        /// Request to save preset, called from AddPresetDialogForm
        /// </summary>
        public const string REQ_ADD_PRESET_POSITION = "AddPresetPosition";

        /// <summary>
        /// Request to delete preset, call from RemovePresetDialogForm
        /// </summary>
        public const string REQ_REMOVE_PRESET_POSITION = "RemovePresetPosition";

        /// <summary>
        /// Request to save home position, called from AddHomepositionForm
        /// </summary>
        public const string REQ_ADD_HOME_POSITION = "AddHomePosition";

        /// <summary>
        /// Request to change zoom area settings
        /// </summary>
        public const string REQ_INVOKE_ACTION = "InvokeAction";

		#endregion

        #region Constants for motion detection


        /// <summary>
        /// Request to start the standalone motion detection config mode.
        /// </summary>
        public const string REQ_START_MOTION_DETECTION_CONFIGURATION = "StartMotionDetectionCnf";

        /// <summary>
        /// Request to stop the standalone motion detection config mode.
        /// </summary>
        public const string REQ_STOP_MOTION_DETECTION_CONFIGURATION = "StopMotionDetectionCnf";

        #endregion

        #region Constants for authorisation

        /// <summary>
        /// Request login from timeservice to get all rights
        /// </summary>
        public const string REQ_LOGIN = "Login";

        /// <summary>
        /// Lock the control
        /// </summary>
        public const string REQ_LOCK = "LockControl";

        /// <summary>
        /// Unlock the control
        /// </summary>
        public const string REQ_UNLOCK = "UnlockControl";
        #endregion

        #region Constants for video analysis

        /// <summary>
        /// Request from video analysis if the camera detected motion
        /// </summary>
        public const string REQ_MOTION_DETECTED = "MotionDetected";

        /// <summary>
        /// Request from video analysis if the camera recognised end of motion 
        /// </summary>
        public const string REQ_MOTION_END = "MotionEnd";

        /// <summary>
        /// Request to read by a specific time the group of picture before and after
        /// for the motion snapshot.
        /// </summary>
        public const string REQ_READ_GOP = "ReadGOP";

        #endregion

        #region Constants for generic event trigger

        /// <summary>
        /// Request to update generic event
        /// </summary>
        public const string REQ_UPDATE_GENERIC_EVENT_TRIGGER = "UpdateGenericEventTrigger";

        #endregion

        #region Constants for status events

        /// <summary>
        /// Request to get the state of the zoom area setting.
        /// </summary>
        public const string REQ_STATUS_ABSOLUTE_PTZ = "StatusAbsolutePTZ";

        public const string REQ_STATUS_AUTO_IRIS = "StatusAutoIris";

        public const string REQ_STATUS_AUTO_FOCUS = "StatusAutoFocus";

        public const string REQ_STATUS_ZERO_LUX = "StatusZeroLux";

        /// <summary>
        /// The wire name "StatusContent" differs from the constant name, so search for the string,
        /// not the constant, when matching incoming status objects.
        /// </summary>
        public const string REQ_STATUS_CONTENT_STREAM = "StatusContent";

        public const string REQ_STATUS_RECORDING = "StatusRecording";

        public const string REQ_STATUS_SERVICE = "StatusService";

        public const string REQ_STATUS_CONTROL_LOCK = "StatusControlLock";

        public const string REQ_STATUS_CONTROL_PRIORITY = "StatusControlPriority";

        /// <summary>
        /// The constant is filed under status events, but its wire name is "MotionDetectionInfo"
        /// rather than a "Status..." name.
        /// </summary>
        public const string REQ_STATUS_MOTION_DECTION = "MotionDetectionInfo";

        #endregion

        #region Helper function for converting Datetime via UnixTime from Camera

        /// <summary>
        /// Tick count of midnight, 1 January 1970 (621,355,968,000,000,000). The DateTime kind is
        /// Unspecified, so only the raw ticks are used, never the value as a date.
        /// </summary>
        private static readonly long D1970 = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// One tick is 100 ns, so there are 10,000 ticks per millisecond. This factor means camera
        /// times are milliseconds since the epoch, not the seconds a classic time_t holds.
        /// </summary>
        private const long MMSEC_FACTOR = 10000;

        /// <summary>
		/// Converts a time_t value to a DateTime value.
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public static DateTime UnixTime2DateTime( long time )
		{
            // Example: time = 1,500 gives D1970 + 15,000,000 ticks, which is 1.5 s after the
            // epoch. The sum has Unspecified kind, and ToLocalTime treats that as UTC, so the
            // result is the local time of that instant. A negative time gives a date before 1970.
            // Values whose ticks fall outside DateTime's range make the constructor throw
            // ArgumentOutOfRangeException. Values near long's limit overflow the multiplication
            // first.
            return (new DateTime(D1970 + time * MMSEC_FACTOR)).ToLocalTime();
		}

		/// <summary>
		/// Converts a DateTime value to a time_t value.
		/// </summary>
		/// <param name="dayTime"></param>
		/// <returns></returns>
		public static long DateTime2UnixTime( DateTime dayTime )
		{
			// ToUniversalTime treats Local and Unspecified input as local time and leaves Utc
			// input unchanged. The integer division drops sub-millisecond ticks, rounding toward
			// zero, so the result is not always floored: 1970-01-01 00:00:00.0015 UTC gives 1, and
			// a time 0.5 ms before the epoch gives 0. Round-tripping through UnixTime2DateTime
			// therefore loses anything below a millisecond.
			return (dayTime.ToUniversalTime().Ticks-D1970) / MMSEC_FACTOR;
		}
		#endregion

	}
}
