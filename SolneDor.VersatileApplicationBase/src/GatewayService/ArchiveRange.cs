using System;
using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// One recorded range of a camera's archive (ms since 1.1.1970) and whether it was recorded by an alarm.
    /// Ranges sort by their start, then their end.
    /// </summary>
    [DataContract]
    public class ArchiveRange : IComparable<ArchiveRange>
    {
        public enum ArchiveRangeType
        {
            MotionNormalRecording = 0,
            MotionAlarmRecording = 1
        }

        [DataMember]
        public long Start;

        [DataMember]
        public long Stop;

        [DataMember]
        public int Type;

        public ArchiveRange()
        {
        }

        public ArchiveRange(long start, long stop, int type)
        {
            Start = start;
            Stop = stop;
            Type = type;
        }

        public int CompareTo(ArchiveRange other)
        {
            if (other == null)
            {
                return 1;
            }

            var result = Start.CompareTo(other.Start);
            return result != 0 ? result : Stop.CompareTo(other.Stop);
        }
    }
}
