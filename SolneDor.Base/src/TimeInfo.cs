using System;

namespace SolneDor.Base
{
    /// <summary>Wrapper to implement comparable interfaces for TimeInfo objects</summary>
    public class TimeInfo : ITimeInfo, IComparable<ITimeInfo>, IComparable
    {
        /// <summary>Time value as long</summary>
        public virtual long TimeAsLong
        {
            get { return TimeAsLongProperty; }
            set { TimeAsLongProperty = value; }
        }
        
        /// <summary>Time value as C# object (converter internal call)</summary>
        public virtual DateTime Time
        {
            get { return TimeConversion.LongToDateTime(TimeAsLong); }
            set { TimeAsLong = TimeConversion.DateTimeToLong(value); }
        }

        /// <summary>Typed compare function for comparable</summary>
        /// <param name="timeinfo">Second operand</param>
        /// <returns>-1, 0, 1 for operand1 less than, equal, or greater operand2</returns>
        public virtual int CompareTo(ITimeInfo timeinfo)
        {
            // Null sorts before every instance. Equal TimeAsLong values compare as 0.
            return (timeinfo == null) ? 1 : TimeAsLong.CompareTo(timeinfo.TimeAsLong);
        }

        /// <summary>Compare function for comparable</summary>
        /// <param name="obj">Second operand</param>
        /// <returns>-1, 0, 1 for operand1 less than, equal, or greater operand2</returns>
        public virtual int CompareTo(object obj)
        {
            // A non-null object that is not an ITimeInfo becomes null through "as", so it compares
            // as 1 instead of throwing.
            return (obj == null) ? 1 : CompareTo(obj as ITimeInfo);
        }

        /// <summary>Time value as long</summary>
        protected long TimeAsLongProperty = -1;
    }
}
