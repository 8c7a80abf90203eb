using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Stored video recording. Only InstallationID and EntityID can be set; the recording ID, alarm
    /// flag and start and stop times are read-only.
    /// </summary>
    public interface Recording
    {
        Guid InstallationID
        { get; set; }

        long EntityID
        { get; set; }
        ///<summary>
        ///Provides ID of this recording.
        ///The ID is:
        ///EntityID magnitude 14 and greater +
        ///(EntityID magnitude 5 to 13 * 100000000000000) +
        ///(magnitude 18 and greater -14)
        ///</summary>
        ///<example>
        ///An example recording ID wiht entityID =1 would be 20130116135632418001
        ///</example>
        long RecordingID
        {
            // The documented example, 20130116135632418001, has 20 digits and is larger than
            // long.MaxValue, 9223372036854775807, so that exact value cannot be held in this long.
            get;
        }

        ///<summary>
        ///True if this is an alarm recording
        ///</summary>
        bool IsAlarmRecording
        {
            // True marks an alarm recording. The member exposes only a getter, so what sets the
            // flag is up to the implementer.
            get;
        }


        ///<summary>
        ///Start of recording.
        ///</summary>
        ///<remarks>
        ///Recordings are stored and processed using Windows FileTime.
        ///Windows FileTime depends on Windows version in Windows 7/8: 100ns
        ///In Windows XP: 1 second resolution
        ///</remarks>
        DateTime Start
        {
            // Resolution follows Windows FileTime as noted above, so two recordings can show the
            // same Start without sharing the same instant.
            get;
        }
        ///<summary>
        ///Stop of recording.
        ///</summary>
        ///<remarks>
        ///Recordings are stored and processed using Windows FileTime.
        ///Windows FileTime depends on Windows version in Windows 7/8: 100ns
        ///In Windows XP: 1 second resolution
        ///</remarks>
        DateTime Stop
        {
            // Has the same FileTime resolution as Start, so a Stop - Start duration is only as
            // precise as that resolution.
            get;
        }
    }
}
