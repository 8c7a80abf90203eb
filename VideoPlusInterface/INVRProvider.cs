using System;
using System.Collections.Generic;

namespace VideoPlusInterface
{
    /// <summary>
    /// Raised by a provider when a camera's state changes; cameraMode is e.g. "SIGNAL STOP" or "SIGNAL START".
    /// </summary>
    public delegate void CameraEventDelegate(object sender, DateTime time, string cameraID, string cameraMode);

    /// <summary>
    /// A video recorder vendor's connection, loaded by the client from VPlus&lt;Company&gt;Imp.dll.
    /// </summary>
    public interface INVRProvider
    {
        /// <summary>Connection ID to that connection's cameras, as camera ID to camera name.</summary>
        Dictionary<string, Dictionary<string, string>> ConnectionCameraNames { get; set; }
        event CameraEventDelegate CameraEvent;
        void Initialize();
        void SetConfiguration(Dictionary<string, string> configuration);
        bool Login(string connectionID, string IPAddress, string User, string Password, string Domain, string Authentication);
        bool Logout(string connectionID);
        Dictionary<string, string> FetchCamerasFromServer(string connectionID);
        string GetCameraName(string cameraID);
        IVideoPanel GenerateVideoPanel(string cameraID);
        bool HasPresets(string cameraID);
        /// <summary>Preset ID to preset name.</summary>
        Dictionary<string, string> GetCameraPresets(string cameraID);
        bool HasMicrophone(string cameraID);
        void StartRecording(string cameraID);
        void StopRecording(string cameraID);
        void GetCameraStatus(string cameraID, ref bool record, ref bool status);
    }
}
