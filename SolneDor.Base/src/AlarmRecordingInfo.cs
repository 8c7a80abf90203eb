/*
 * Describes one alarm recording by ID and start/stop times, and orders, compares and hashes it by
 * start time alone. Two recordings with the same Start are therefore equal even when their IDs or
 * stops differ.
 */
using System;

namespace SolneDor.Base
{
    public class AlarmRecordingInfo : IComparable, IComparable<AlarmRecordingInfo>
    {
        public AlarmRecordingInfo(long id, long start, long stop)
        {
            this.ID = id;
            this.Start = start;
            this.Stop = stop;
        }

        public long ID { get; }
        public long Start { get; }
        public long Stop { get; }

        public override string ToString()
        {
            // Duration is (Stop - Start) / 1000 with integer division. For example, 0 and 90500
            // print as 90s.
            return $"{GetType().Name} ID: {this.ID}, Start: {this.Start} / {TimeConversion.LongToDateTime(this.Start)}, Duration {((this.Stop - this.Start) / 1000)}s";
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo(obj as AlarmRecordingInfo);
        }

        public int CompareTo(AlarmRecordingInfo other)
        {
            if (other == null)
            {
                // A non-null instance sorts before null.
                return -1;
            }

            if (other.Start > this.Start)
            {
                return -1;
            }

            if (other.Start < this.Start)
            {
                return +1;
            }

            return 0;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an AlarmRecordingInfo reaches CompareTo as null, returns -1,
            // and so is unequal.
            return this.CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashing only Start keeps the hash consistent with Equals.
                return 17 * 23 + this.Start.GetHashCode();
            }
        }
    }
}
