/*
 * Describes the recorded archive of one entity in one installation: scenario ids, alarm, normal
 * and cumulated time ranges, user comments, and write-protected ranges. The range lists are read
 * through getters. BeginUpdateRanges, UpdateRanges and UpdateRangesForSlowDevices refresh them.
 * OnRangesUpdated hands the instance to its subscribers, so one handler can serve several
 * instances.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
	public interface IArchiveMediaInfo : IDisposable
	{
		Guid InstallationID { get; }
		long EntityID { get; }
		string EntityName { get; }

		List<long> GetAvailableScenarios();

		List<Range> GetAlarmRanges();
		List<Range> GetNormalRanges();
		List<Range> GetCumulatedRanges();
		List<UserComment> Comments { get; }

		event Action<IArchiveMediaInfo> OnRangesUpdated;
		event Action OnVisualRangesUpdated;

		void BeginUpdateRanges();
		Error UpdateRanges();
		MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout);
		Error UpdateRangesForSlowDevices(ArchiveLimitations limitations);
		/// <summary>
		/// Gives back a StartStopResult with timestamps rather than only an Error, as
		/// RemoveWriteProtection does.
		/// </summary>
		MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);
		Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);
		MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout);
		void SynchronizeEdgeStorage(long startTime, long endTime);
		void SetVirtualRange(long time);
		void ClearVirtualRange();
	}
}
