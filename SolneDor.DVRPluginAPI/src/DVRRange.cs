/*
 * DVRRange holds a start and stop timestamp in milliseconds since 1970 together with the kind of
 * recording, and turns them into readable local date and time text.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SolneDor.DVRPluginAPI
{
    public enum DVRRecordingType
    {
        AlarmRecording,
        StandardRecording
    };

    /// <summary>
    /// This class indicates timestamps, when recording was available on the device
    /// </summary>
    public class DVRRange
    {
        /// <summary>
        /// Ranges built from timestamps alone count as standard recordings.
        /// </summary>
        public DVRRange(long startTimestamp, long stopTimestamp)
        {
            this.Start = startTimestamp;
            this.Stop = stopTimestamp;
            this.Type = DVRRecordingType.StandardRecording;
        }

        public DVRRange(long startTimestamp, long stopTimestamp, DVRRecordingType type)
            : this(startTimestamp, stopTimestamp)
        {
            this.Type = type;
        }

        /// <summary>
        /// A value of -1 in Start and Stop marks a range whose times are not yet set.
        /// </summary>
        public DVRRange()
        {
            Start = -1;
            Stop = -1;
            Type = DVRRecordingType.StandardRecording;
        }

        public long Start { get; set; }
        public long Stop { get; set; }
        public DVRRecordingType Type { get; set; }

        public override string ToString()
        {
            return LongToDateString(Start) + " - " + LongToDateString(Stop);
        }

        private string LongToDateString(long time)
        {
            long TICKS_AT_EPOCH = new DateTime(1970, 1, 1).Ticks;
            int TICKS_PER_MILLISECOND = 10000;
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                string formatString = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                // Adds milliseconds after the seconds field, turning "HH:mm:ss" into
                // "HH:mm:ss.fff".
                formatString = Regex.Replace(formatString, "(:ss|:s)", "$1.fff");
                // Milliseconds become ticks at 10,000 each, so a time of 1000 lands 10,000,000
                // ticks past the epoch, one second after midnight; ToLocalTime treats this
                // unspecified-kind value as UTC.
                DateTime dt = new DateTime(TICKS_AT_EPOCH + (time * TICKS_PER_MILLISECOND));
                dt = dt.ToLocalTime();
                return dt.ToString(formatString);
            }
            return "";
        }
    }
}
