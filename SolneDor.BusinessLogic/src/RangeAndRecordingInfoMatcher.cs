/*
 * Attaches each recording info to the alarm ranges it overlaps, using one forward sweep over both
 * lists.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	internal class RangeAndRecordingInfoMatcher
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (RangeAndRecordingInfoMatcher));

		internal void Match(List<AlarmRecordingInfo> recordingInfos, List<Base.Range> alarmRanges)
		{
			Log.Debug("Match", string.Format("Started with {0} RecordingInfos, {1} Ranges",
				recordingInfos.Count,
				alarmRanges.Count));

			// The cursor is never reset between ranges, so results are only complete when both
			// lists are sorted in ascending time order. A recording is consumed by the first range
			// whose stop lies after its start, so it is never attached to a later range as well.
			int lastMatchIndex = 0;

			foreach (Base.Range e in alarmRanges)
			{
				for (; lastMatchIndex < recordingInfos.Count && recordingInfos[lastMatchIndex].Start < e.Stop; lastMatchIndex++)
				{
					// Overlap test: for the range [10,20], the recording [5,12] is added (5<20,
					// 12>10), while [2,8] is skipped but still consumed.
					if (recordingInfos[lastMatchIndex].Stop > e.Start)
					{
						e.AlarmRecordingInfos.Add(recordingInfos[lastMatchIndex]);
					}
				}
				Log.Debug("Match", string.Format("Finished with {0} RecordingInfos, {1} Ranges",
					recordingInfos.Count,
					alarmRanges.Count));
			}
		}
	}
}
