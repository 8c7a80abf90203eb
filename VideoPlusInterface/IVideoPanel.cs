using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VideoPlusInterface
{
    /// <summary>
    /// One camera's live or recorded video, shown inside a container control of the client.
    /// </summary>
    public interface IVideoPanel
    {
        event EventHandler PanelSelected;
        event EventHandler PanelDoubleClick;
        /// <summary>Raised when recorded video has been played to its end.</summary>
        event EventHandler EndOfRecording;
        void AssignUserControlContainer(Control fatherControl);
        void SetConfiguration(Dictionary<string, string> configuration);
        void AssignCamera(string CameraName);
        void Close();
        void ResizeVideoScreen();
        void Live();
        void Pause();
        void Playback(double speed);
        void Playback(DateTime startTime, double speed);
        bool PlayNextClosest(DateTime startTime);
        bool HasSequence(DateTime time);
        void Rewind(double speed);
        void GetRewindValues(ref double defaultValue, ref double maxRewind);
        void GetForwardValues(ref double defaultValue, ref double max);
        double IncreaseRewindSpeed(double currentSpeed);
        double IncreaseForwardSpeed(double currentSpeed);
        /// <summary>Shows the recorded frame at startTime.</summary>
        void Snapshot(DateTime startTime);
        /// <summary>Saves the displayed image to a file.</summary>
        bool SnapShot(string fullFilenamePath);
        void GotoPreset(string CameraID, string PresetID);
        void PTZ_Up();
        void PTZ_Down();
        void PTZ_Left();
        void PTZ_Right();
        void PTZ_UpLeft();
        void PTZ_UpRight();
        void PTZ_DownLeft();
        void PTZ_DownRight();
        void PTZ_ZoomIn();
        void PTZ_ZoomOut();
        void Mute(bool shouldMute);
        void SetVolume(float volume);
        void OverlayBitmap(Bitmap bitmap, DockStyle VerticalDock, DockStyle horizonalDock, string overlayID);
        void RemoveOverlay(string overlayID);
        void RemoveOverlays();
    }
}
