using System;
using SolneDor.DataAccess;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// One camera's recordings in a recorder's multimedia database, per track; the thresholds of the device
    /// management mark the values that exceed them.
    /// </summary>
    public class DeviceManagementInformationCamera
    {
        public DeviceManagementInformationCamera(string camera, MdbContent content, long serverTimestamp)
        {
            Camera = camera;
            Content = content;
            StandardTrack = new DeviceManagementInformationTrackViewModel(content.StandardTrack, serverTimestamp);
            AlarmTrack = new DeviceManagementInformationTrackViewModel(content.AlarmTrack, serverTimestamp);
            PreAlarmTrack = new DeviceManagementInformationTrackViewModel(content.PreAlarmTrack, serverTimestamp);
        }

        public string Camera { get; }

        public MdbContent Content { get; }

        public DeviceManagementInformationTrackViewModel StandardTrack { get; }

        public DeviceManagementInformationTrackViewModel AlarmTrack { get; }

        public DeviceManagementInformationTrackViewModel PreAlarmTrack { get; }

        public bool PacketLossExceeded { get; private set; }

        public bool StandardFramesDroppedExceeded { get; private set; }

        public bool StandardFramerateExceeded { get; private set; }

        public bool AlarmFramesDroppedExceeded { get; private set; }

        public bool AlarmFramerateExceeded { get; private set; }

        /// <summary>
        /// Marks the packet loss (percent), the dropped frames and the framerate's distance from the expected
        /// one that exceed the thresholds; disabled thresholds mark nothing.
        /// </summary>
        public void ApplyThresholds(DeviceManagementThresholdsViewModel thresholds)
        {
            var enabled = thresholds.Enabled;
            PacketLossExceeded = enabled && Content.PacketLossRatio / 1000.0 > thresholds.MaxPacketLoss;
            StandardFramesDroppedExceeded = enabled && StandardTrack.Track.AmountOfDroppedFrames > thresholds.StandardMaxFramesDropped;
            StandardFramerateExceeded = enabled && FramerateDelta(StandardTrack) > thresholds.StandardFpsDelta;
            AlarmFramesDroppedExceeded = enabled && AlarmTrack.Track.AmountOfDroppedFrames > thresholds.AlarmMaxFramesDropped;
            AlarmFramerateExceeded = enabled && FramerateDelta(AlarmTrack) > thresholds.AlarmFpsDelta;
        }

        private static double FramerateDelta(DeviceManagementInformationTrackViewModel track)
        {
            return track.VideoFramerate < 0 || track.ExpectedVideoFramerate < 0 ? 0 : Math.Abs(track.ExpectedVideoFramerate - track.VideoFramerate);
        }
    }
}
