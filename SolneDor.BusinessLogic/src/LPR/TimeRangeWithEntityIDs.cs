/*
 * Holds a time range as two long timestamps, -1 when unset, with DateTime views converted through
 * TimeConversion, and the entity IDs that apply within it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolneDor.BusinessLogic.LPR
{
	public class TimeRangeWithEntityIDs
	{
		public long StartAsLong = -1;
		public DateTime Start
		{
			get => Base.TimeConversion.LongToDateTime(StartAsLong);
			set => StartAsLong = Base.TimeConversion.DateTimeToLong(value);
		}

		public long StopAsLong = -1;
		public DateTime Stop
		{
			get => Base.TimeConversion.LongToDateTime(StopAsLong);
			set => StopAsLong = Base.TimeConversion.DateTimeToLong(value);
		}

		public List<long> EntityIDs = new List<long>();

		/// <summary>
		/// Both bounds are inclusive: with StartAsLong 100 and StopAsLong 200, times 100 and 200
		/// are contained and 201 is not.
		/// </summary>
		public bool ContainsTime(long time)
		{
			bool val = StartAsLong <= time;
			bool val2 = StopAsLong >= time;
			return val && val2;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			// Prints the raw long bounds, then their DateTime conversions.
			sb.AppendFormat("{0} [{1}/{2}] [{3}/{4}]", this.GetType().Name, StartAsLong, StopAsLong, Start, Stop);

			if (EntityIDs.Count == 0)
			{
				sb.Append(" no EntityIDs");
			}
			else
			{
				sb.Append(" EntityIDs:");
				foreach (var entityID in EntityIDs)
				{
					sb.AppendFormat(" {0}", entityID);
				}
			}

			return sb.ToString();
		}
	}
}
