/*
 * Serializable set of settable properties describing one camera source: its identity, model and
 * firmware, IP address, packet loss ratio, recording status and sequence count, plus one Track
 * each for standard, alarm and pre-alarm recording.
 */
using System;

namespace SolneDor.DataAccess
{
    [Serializable]
    public class MdbContent
    {
        
        public long CameraSourceID { get; set; }
        public string CameraName { get; set; }
        public string CameraManufacturer { get; set; }
        public long CameraModel { get; set; }
        public string CameraModelName { get; set; }
        public string CameraFirmware { get; set; }
        public string CameraIP { get; set; }
        public long PacketLossRatio { get; set; }
        public int StatusOfRecording { get; set; }
        public long AmountOfSequences { get; set; }

        public Track StandardTrack { get; set; }
        public Track AlarmTrack { get; set; }
        public Track PreAlarmTrack { get; set; }
    }
}
