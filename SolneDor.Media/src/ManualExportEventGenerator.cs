/*
 * Turns per-sequence export progress into export events grouped by camera, where a run of
 * consecutive export sequences with the same camera counts as one export. The run for the current
 * camera is cached: SequenceExportStarted refreshes it and announces a start only for the run's
 * first sequence, and SequenceExportCompleted announces completion only for its last, so Started
 * must run for a run before Completed reads the cache. A failure is announced once per sequence,
 * and repeats are suppressed until a start or completion clears _lastFailedSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanratra.Media.Contract.DataClasses;
using SolneDor.Base;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media
{
	internal class ManualExportEventGenerator
	{
		private readonly IExportEventAgent _eventAgent;
		private readonly CameraIdentifierEqualityComparer _comparer = new CameraIdentifierEqualityComparer();

		private IExportSequence[] _sequencesForCurrentVideoSource = Array.Empty<IExportSequence>();
		private IExportSequence? _lastFailedSequence;

		public ManualExportEventGenerator(IExportEventAgent eventAgent)
		{
			_eventAgent = eventAgent;
		}

		private ExportEvent ToExportEvent(IExportSequence currentSequence, IExportSettings settings)
		{
			// The event covers the whole cached run, from the earliest StartTime to the latest
			// StopTime, not just the current sequence; for example, runs of 100–200 and 150–300
			// give 100–300.
			long globalStart = _sequencesForCurrentVideoSource.Min(s => s.StartTime);
			long globalEnd = _sequencesForCurrentVideoSource.Max(s => s.StopTime);
			return new ExportEvent(
					currentSequence.Camera,
					TimeConversion.LongToDateTime(globalStart),
					TimeConversion.LongToDateTime(globalEnd),
					settings.ExportFileName
			);
		}

		/// <summary>
		/// The result starts at currentSequence's index in ExportSequences and takes the following
		/// entries for as long as their camera compares equal under _comparer.
		/// </summary>
		private IEnumerable<IExportSequence> GetSequencesForSameVideoSource(IExportSequence currentSequence, IExportSettings settings)
		{
			int firstSequenceIndex;
			for (int i = firstSequenceIndex = settings.ExportSequences.IndexOf(currentSequence); _comparer.Equals(settings.ExportSequences[i].Camera, currentSequence.Camera) && i < 0; i--)
			{
				firstSequenceIndex = i;
			}

			return settings.ExportSequences.Skip(firstSequenceIndex).TakeWhile(s => _comparer.Equals(s.Camera, currentSequence.Camera));
		}

		private void CheckSequencesForCurrentVideoSource(IExportSequence currentSequence, IExportSettings settings)
		{
			// The cached run is reused while its first camera equals the current one, so only a
			// change of camera causes a rescan of the settings.
			if (_sequencesForCurrentVideoSource.Length != 0 && _comparer.Equals(_sequencesForCurrentVideoSource[0].Camera, currentSequence.Camera))
			{
				return;
			}

			_sequencesForCurrentVideoSource = GetSequencesForSameVideoSource(currentSequence, settings).ToArray();
		}

		internal void SequenceExportStarted(IExportSequence currentSequence, IExportSettings settings)
		{
			_lastFailedSequence = null;
			CheckSequencesForCurrentVideoSource(currentSequence, settings);
			if (_sequencesForCurrentVideoSource[0] == currentSequence)
			{
				_eventAgent.AnnounceExportStart(ToExportEvent(currentSequence, settings));
			}
		}

		internal void SequenceExportCompleted(IExportSequence currentSequence, IExportSettings settings)
		{
			_lastFailedSequence = null;
			if (_sequencesForCurrentVideoSource[_sequencesForCurrentVideoSource.Length - 1] == currentSequence)
			{
				_eventAgent.AnnounceExportComplete(ToExportEvent(currentSequence, settings));
			}
		}

		internal void SequenceExportFailed(IExportSequence currentSequence, IExportSettings settings, ErrorCode errorCode)
		{
			// The comparison is by reference, so the same failing sequence reported again produces
			// no second failure announcement.
			if (currentSequence == _lastFailedSequence)
			{
				return;
			}

			_eventAgent.AnnounceExportFailure(ToExportEvent(currentSequence, settings), errorCode);
			_lastFailedSequence = currentSequence;
		}
	}
}
