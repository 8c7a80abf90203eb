using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// This is the current status retrieved from a Camera.
    /// </summary>
    public enum CAMERA_STATUS
    {
        /// <summary>
        /// Values run 0 to 6 in sequence and are not bit flags: ENABLED (3) equals ONLINE|OFFLINE,
        /// so never combine them.
        /// </summary>
        UNKNOWN     = 0x00,
        ONLINE      = 0x01,
        OFFLINE     = 0x02,
        ENABLED     = 0x03,
        DISABLED    = 0x04,
        /// <summary>
        /// NOT_RESPONDING (5) and RESPONDING (6) pair like OFFLINE and ONLINE; a handler receives
        /// one value per change.
        /// </summary>
        NOT_RESPONDING = 0x05,
        RESPONDING  = 0x06,
        // the adapters' spellings of the same states
        Unknown = UNKNOWN, UnableToConnect = NOT_RESPONDING, OK = RESPONDING, Streaming = ENABLED, Disabled = DISABLED
    }

    /// <summary>
    /// This delegate is used to signal a camera status change.
    /// </summary>
    public delegate void CameraStatusChange(ICamera camera, CAMERA_STATUS newstatus);

    /// <summary>
    /// This structure represents the various error codes returned by Ocularis.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Starts at 1, so a default ErrorCode of 0 matches no member.
        /// </summary>
        NO_CONNECTION = 0x01,
    }


    /// <summary>
    /// This interface is used by the MediaPackage software to provide camera connectivity.
    /// </summary>
    [ComVisible(true)]
    public interface ICamera : IStreamer, IDevice, IBrowseable, IPTZDevice
    {
        /// <summary>
        /// This event is called by the Camera object implementation when camera status changed.
        /// </summary>
        /// <remarks>Having an in-process event handler run significant amount of time can hurt Ocularis performance. Best practice is to copy camera status to a thread-safe
        /// data structure and have the Ocularis core access the data structure at regular intervals.</remarks>
        event CameraStatusChange OnCameraStatusChanged;

        /// <summary>
        /// Determines whether the current instance can be recorded.
        /// </summary>
        bool CanStartRecording();

        /// <summary>
        /// Starts recording using TimeSpan.
        /// </summary>
        [ComVisible(false)]
        void StartRecording(TimeSpan ts);

        /// <summary>
        /// Starts recording for a period of seconds.
        /// </summary>
        void StartRecordingSimple(int seconds);

        /// <summary>
        /// Determines whether this instance is enabled.
        /// </summary>
        bool IsEnabled();

        /// <summary>
        /// Determines whether this instance has multi cast enabled.
        /// </summary>
        bool HasMulticastEnabled();

        /// <summary>
        /// Determines whether the camera supports iris adjustments.
        /// </summary>
        bool HasIrisAdjust();

        /// <summary>
        /// Sets the iris.
        /// </summary>
        void SetIris(int iris);

        /// <summary>
        /// Determines whether the camera supports local focus adjustmens
        /// </summary>
        bool HasFocusAdjust();

        /// <summary>
        /// Sets the focus.
        /// </summary>
        void SetFocus(int focus);

        /// <summary>
        /// Determines whether the camera supports local shutter adjustments.
        /// </summary>
        bool HasShutterAdjust();

        /// <summary>
        /// Gets the shutter speeds.
        /// </summary>
        [ComVisible(false)]
        IEnumerable<ShutterSpeed> GetShutterSpeeds();

        /// <summary>
        /// Sets the shutter speed.
        /// </summary>
        void SetShutterSpeed(ShutterSpeed shutterspeed);

        /// <summary>
        /// Determines whether the camera has a live mode
        /// </summary>
        bool HasLive();

        /// <summary>
        /// Determines whether the camera provides playback controls
        /// </summary>
        int PlaybackLimit(); // number of seconds

        /// <summary>
        /// Determines whether the camera provides audio playback
        /// </summary>
        bool CanAudio();

        /// <summary>
        /// Determines whether the frame tools is allowed to export frames
        /// </summary>
        bool CanExportFrames();

        /// <summary>
        /// Determines whether the frame tools is allowed to export avi files
        /// </summary>
        bool CanExportVideo();

        /// <summary>
        /// Determines whether bookmarks can be exported for this camera
        /// </summary>
        bool CanExportBookmarks();

        /// <summary>
        /// Determines whether this instance supports PTZ ( pan, tilt, zoom )
        /// </summary>
        bool CanPTZ();

        /// <summary>
        /// Determines whether the PTZ can use PTZ presets.
        /// </summary>
        bool CanPTZPresets();

        /// <summary>
        /// Returns a list of PTZ presets for the given camera.
        /// </summary>
        [ComVisible(false)]
        IEnumerable<IPTZPreset> PTZPresets();
        
        /// <summary>
        /// returns a list of device relays for the given camera
        /// </summary>
        [ComVisible(false)]
        IEnumerable<IRelay> Relays();

        /// <summary>
        /// returns a list of device inputs for the given camera
        /// </summary>
        [ComVisible(false)]
        IEnumerable<IInput> Inputs();


        /// <summary>
        /// returns a list of device 
        /// </summary>
        [ComVisible(false)]
        IEnumerable<IAlert> Alerts();

        /// <summary>
        /// returns a list of device 
        /// </summary>
        [ComVisible(false)]
        IEnumerable<IMicrophone> Mics();

        /// <summary>
        /// returns a list of device 
        /// </summary>
        [ComVisible(false)]
        IEnumerable<ISpeaker> Speakers();

        /// <summary>
        /// Unlike Speakers() and Mics(), which are hidden from COM, these string results are
        /// COM-visible.
        /// </summary>
        string GetSpeakerGuid();
        string GetMicrophoneGuid();
        void ForceTokenUpdate();
    }

    /// <summary>
    /// Extends ICamera, so an ICamera2 must implement every ICamera member as well.
    /// </summary>
    [ComVisible(true)]
    public interface ICamera2 : ICamera
    {
        /// <summary>
        /// determines whether is in buffered live mode
        /// </summary>
        bool BufferedLive();

        /// <summary>
        /// returns the camera description from server 
        /// </summary>
        string CameraDesc();

        /// <summary>
        /// use corridor format 
        /// </summary>
        bool UseCorridorFormat();
    }

    /// <summary>
    /// Standalone, unlike ICamera2: a camera implements it alongside ICamera, and callers must
    /// query it on its own.
    /// </summary>
    [ComVisible(true)]
    public interface ICamera3
    {
        /// <summary>
        /// Indicates that the camera supports video retrievals, for example for exports.
        /// </summary>
        /// <returns>True when video retrieval is supported</returns>
        bool CanBrowseVideo();
    }

    /// <summary>
    /// This interface should be implemented by all ICamera plugin to be able to use all Ocularis visual video controls from 3rd party .NET applications
    /// </summary>
    public interface ICamera4
    {
        /// <summary>
        /// Key-value access to per-camera settings; SetOCCameraValue reports success as a bool.
        /// </summary>
        int GetOCCameraID();
        /// <summary>
        /// Keys and values are free-form strings; the interface defines no key names or missing-key
        /// result.
        /// </summary>
        string GetOCCameraValue(string key);
        bool SetOCCameraValue(string key, string value);
        /// <summary>
        /// Event ids and names supported by this camera, each with the code from
        /// ICameraEvent.GetEventCode.
        /// </summary>
        IEnumerable<ICameraEvent> Events();
    }

    /// <summary>
    /// This interface should be implemented by all ICamera plugin to be able to use all Ocularis visual video controls from AC Builder
    /// </summary>
    [ComVisible(true)]
    public interface ICamera5
    {
        /// <summary>
        /// Standalone COM-visible interface with one query; it does not extend ICamera or ICamera4.
        /// </summary>
        bool CanOnlyStreamAudio();
    }
}
