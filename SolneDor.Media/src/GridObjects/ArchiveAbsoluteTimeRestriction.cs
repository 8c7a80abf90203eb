using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Media.GridObjects
{
	/// <summary>
	/// Time Restrictions for the Archive Playback in absolut times.
	/// </summary>
	public class ArchiveAbsoluteTimeRestriction : IArchiveRestriction
	{
		private readonly long _start;
		private readonly long _stop;

		/// <summary>
		/// Instantiates a <see cref="ArchiveAbsoluteTimeRestriction"/>.
		/// </summary>
		/// <param name="startTimestamp">Time description (UTC timestamp since EPOCH) from which on the events are allowed.</param>
		/// <param name="endTimestamp">Time description (UTC timestamp since EPOCH) to which events are allowed.</param>
		public ArchiveAbsoluteTimeRestriction(long startTimestamp, long endTimestamp)
		{
			_start = startTimestamp;
			_stop = endTimestamp;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ArchiveAbsoluteTimeRestriction;
			if (other == null)
				return false;
			return _start == other._start && _stop == other._stop;
		}

		public override int GetHashCode()
		{
			return (_start + _start).GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{4} Start:{0} ({1}), Stop: {2} ({3})",
				TimeConversion.LongToDateTime(_start), _start, TimeConversion.LongToDateTime(_stop), _stop,
				GetType().Name);
		}

		/// <summary>
		/// Ranges outside the window are dropped and ranges fully inside are kept as the same
		/// objects. Overlapping ranges become new clipped copies that keep the tag. With a window
		/// of 100..200, the range 50..150 becomes 100..150.
		/// </summary>
		private List<Range> FilterRanges(List<Range> ranges)
		{
			var result = new List<Range>();
			foreach (var range in ranges)
			{
				// Both bounds are inclusive, so a range that ends exactly at the start is kept as
				// a zero-length range.
				if (range.Stop < _start || range.Start > _stop) continue;
				if (range.Start >= _start && range.Stop <= _stop)
				{
					result.Add(range);
				}
				else
				{
					var newStart = System.Math.Max(range.Start, _start);
					var newStop = System.Math.Min(range.Stop, _stop);

					var newRange = new Range(range.InstallationID, range.ID, range.IsRecording, newStart, newStop)
					{
						Tag = range.Tag
					};
					result.Add(newRange);
				}
			}
			return result;
		}

		List<Range> IArchiveRestriction.FilterNormalRanges(List<Range> ranges)
		{
			return FilterRanges(ranges);
		}

		List<Range> IArchiveRestriction.FilterAlarmRanges(List<Range> ranges)
		{
			// Alarm ranges are clipped exactly like normal ranges.
			return FilterRanges(ranges);
		}
	}
}
