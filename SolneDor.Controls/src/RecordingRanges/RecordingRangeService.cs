/*
 * Supplies recording ranges for one camera by wrapping an archive media info source and applying
 * access restrictions. Ranges are pulled via GetAllRanges or pushed: the source's OnRangesUpdated
 * raises RangesUpdated with a new RecordingRanges snapshot. StartUpdateRanges runs a background
 * loop that refreshes the source after each delay until Dispose clears the running flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Archive;
using SolneDor.Controls.Archive;
using SolneDor.Controls.Export;
using Lanratra.Media.Contract.Interfaces;
using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;

namespace SolneDor.Controls.RecordingRanges
{
	public class RecordingRangeService : IRangeService, IDisposable
	{
		private readonly IArchiveMediaInfo _mediaSourceAgent;

		/// <summary>
		/// Starts with an empty handler, so raising it with no subscribers does not throw.
		/// </summary>
		public event Action<IRecordingRanges> RangesUpdated = a => { };

		/// <summary>
		/// Cleared only by Dispose; the update loop stops at its next check after the delay.
		/// </summary>
		private bool _running = true;

		/// <summary>
		/// Unrestricted default from DateTime.MinValue to MaxValue; SetAccessRestrictions(null)
		/// restores it.
		/// </summary>
		private IAccessRestrictions _accessRestrictions = new AccessRestrictions(DateTime.MinValue, DateTime.MaxValue);

		public RecordingRangeService(ICameraIdentifier cameraIdentifier)
		{
			// Goes through the provider, so offline installations get the offline sequence; the
			// other constructor always creates a MediaSourceAgent.
			_mediaSourceAgent = new ArchiveMediaInfoProvider().Get(cameraIdentifier.InstallationId, cameraIdentifier.CameraId);
			_mediaSourceAgent.OnRangesUpdated += MediaSourceAgent_OnRangesUpdated;
		}

		public RecordingRangeService(Guid installationId, long cameraId)
		{
			_mediaSourceAgent = new MediaSourceAgent(installationId, cameraId);
			_mediaSourceAgent.OnRangesUpdated += MediaSourceAgent_OnRangesUpdated;
		}

		public void StartUpdateRanges(int delayMs)
		{
			// Returns at once; each call starts one more loop sharing the same running flag.
			Task.Run(async () => await UpdateRangesAsync(delayMs).ConfigureAwait(false));
		}

		public void SetAccessRestrictions(IAccessRestrictions accessRestrictions)
		{
			if (accessRestrictions == null)
			{
				_accessRestrictions = new AccessRestrictions(DateTime.MinValue, DateTime.MaxValue);
			}
			else
			{
				_accessRestrictions = accessRestrictions;
			}

			// Restrictions take effect in snapshots built afterwards; this starts a refresh on the
			// source.
			_mediaSourceAgent.BeginUpdateRanges();
		}

		public IRecordingRanges GetAllRanges()
		{
			_mediaSourceAgent.UpdateRanges();

			return new RecordingRanges(_mediaSourceAgent, _accessRestrictions);
		}

		/// <summary>
		/// Converts bounds to long and refreshes the source; only on Error.OK does it pass one
		/// absolute-time restriction to getRangesFunction. The Select is lazy and turns each result
		/// back into DateTime.
		/// </summary>
		private IEnumerable<ITimeRange> GetRange(DateTime fromTime, DateTime toTime, Func<List<IArchiveRestriction>, List<Base.Range>> getRangesFunction)
		{
			var from = Base.TimeConversion.DateTimeToLong(fromTime);
			var to = Base.TimeConversion.DateTimeToLong(toTime);

			if (_mediaSourceAgent.UpdateRanges() == Base.Error.OK)
			{
				var timeRestriction = new ArchiveAbsoluteTimeRestriction(from, to);
				var recordingRanges = getRangesFunction(new List<IArchiveRestriction> { timeRestriction });

				return recordingRanges.Select(r => new TimeRange(Base.TimeConversion.LongToDateTime(r.Start), Base.TimeConversion.LongToDateTime(r.Stop)));
			}
			else
			{
				return Enumerable.Empty<TimeRange>();
			}
		}

		public void Dispose()
		{
			_mediaSourceAgent.OnRangesUpdated -= MediaSourceAgent_OnRangesUpdated;
			_mediaSourceAgent.Dispose();

			_running = false;
		}

		private async Task UpdateRangesAsync(int delayMs)
		{
			while (_running)
			{
				await Task.Delay(delayMs).ConfigureAwait(false);
				_mediaSourceAgent.UpdateRanges();
			}
		}

		private void MediaSourceAgent_OnRangesUpdated(IArchiveMediaInfo archiveMediaInfo)
		{
			// Each snapshot uses the restrictions current when the event fires.
			RangesUpdated(new RecordingRanges(archiveMediaInfo, _accessRestrictions));
		}
	}
}
