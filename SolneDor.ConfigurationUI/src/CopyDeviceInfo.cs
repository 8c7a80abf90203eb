/*
 * Carries the choices for copying a device: a flag for each group of settings to copy, the source
 * device ID, and the new name, host, port and ReID.
 */
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Class includes info needed to copy device.
    /// </summary>
    public sealed class CopyDeviceInfo
    {
        internal bool CopyAuthorization;
        internal bool CopyDigitalInputs;
        internal bool CopyDigitalOutputs;
        internal bool CopyRotateImage;
        internal bool CopyStandardRecording;
        internal bool CopyAlarmRecording;
        internal bool CopyVideoProfiles;
        internal bool CopyMotionDetection;
        /// <summary>
        /// The -1 numbers and empty strings are the defaults until code in this assembly sets them,
        /// since the fields are internal.
        /// </summary>
        internal long OriginalDeviceID = -1;
        internal string NewName = string.Empty;
        internal string NewHost = string.Empty;
        internal int NewPort = -1;
        internal long NewReID = -1;
    }
}
