using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.LPR
{
	/// <summary>
	/// Interface for a sortable item
	/// that has a dedicated timestamp
	/// </summary>
	public interface ITimeInfo : IComparable<ITimeInfo>, IComparable
	{
		long TimeAsLong { get; set; }
		DateTime Time { get; set; }
	}

	/// <summary>
	/// Standard implementation for an ITimeInfo
	/// </summary>
	public class TimeInfo : ITimeInfo
	{
		/// <summary>
		/// -1 marks a timestamp that has not been set.
		/// </summary>
		protected long TimeAsLongProperty = -1;
		public virtual long TimeAsLong
		{
			get { return TimeAsLongProperty; }
			set { TimeAsLongProperty = value; }
		}

		public virtual DateTime Time
		{
			get { return TimeConversion.LongToDateTime(TimeAsLong); }
			set { TimeAsLong = TimeConversion.DateTimeToLong(value); }
		}

		/// <summary>
		/// compares the events by timestamp
		/// </summary>
		/// <param name="timeinfo">timeinfo to compare to </param>
		/// <returns>value indicates order</returns>
		public virtual int CompareTo(ITimeInfo timeinfo)
		{
			if (timeinfo == null)
				return 1;

			return TimeAsLong.CompareTo(timeinfo.TimeAsLong);
		}

		public virtual int CompareTo(object obj)
		{
			if (obj == null)
				return 1;

			// A non-null object that is not an ITimeInfo becomes null here and so also compares as
			// greater.
			return CompareTo(obj as ITimeInfo);
		}
	}
}
