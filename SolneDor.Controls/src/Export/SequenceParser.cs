/*
 * Replaces the export sequences in the settings with pieces clipped to the camera's recorded
 * ranges. Cumulated ranges are fetched through the media info provider and reused while
 * consecutive sequences share installation and camera. Each sequence is cut by four overlap tests,
 * one piece per overlapping range. Zero-length sequences pass through unchanged.
 */
using System.Collections.Generic;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.BusinessLogic;
using SolneDor.Media;

namespace SolneDor.Controls.Export
{
	public class SequenceParser : ISequenceParser
	{
		private readonly IArchiveMediaInfoProvider _mediaInfoProvider;

		public SequenceParser(IArchiveMediaInfoProvider mediaInfoProvider)
		{
			_mediaInfoProvider = mediaInfoProvider;
		}

		public void Parse(IExportSettings exportSettings)
		{
			var sequences = new List<IExportSequence>();

			// Guid.Empty and -1 make the first sequence trigger a range fetch.
			var installationId = System.Guid.Empty;
			var cameraId = (long)-1;

			var ranges = new List<Base.Range>();

			foreach (var sourceExportSequence in exportSettings.ExportSequences)
			{
				// Only a change from the previous sequence triggers a fetch, so cameras A, B, A
				// fetch A twice.
				if (installationId != sourceExportSequence.Camera.InstallationId ||
					cameraId != sourceExportSequence.Camera.CameraId)
				{
					installationId = sourceExportSequence.Camera.InstallationId;
					cameraId = sourceExportSequence.Camera.CameraId;


					var mediaSourceAgent = _mediaInfoProvider.Get(installationId, cameraId);
					mediaSourceAgent.UpdateRanges();

					ranges = mediaSourceAgent.GetCumulatedRanges();
				}

				// A zero-length sequence is kept even if no range covers it.
				if (sourceExportSequence.StartTime == sourceExportSequence.StopTime)
				{
					sequences.Add(sourceExportSequence);
				}
				else
				{
					// Parts falling in gaps between ranges are dropped, so a sequence lying wholly
					// in a gap yields nothing.
					var dividedExportSequences = SplitExportCameraSettingsForRanges(ranges, sourceExportSequence);
					sequences.AddRange(dividedExportSequences);
				}
			}

			exportSettings.ExportSequences = sequences;
		}

		/// <summary>
		/// Example: sequence 10–50 with ranges 0–20, 30–40, 45–60 yields 10–20 (end test), 30–40
		/// (complete test) and 45–50 (begin test).
		/// </summary>
		private IEnumerable<IExportSequence> SplitExportCameraSettingsForRanges(IEnumerable<Base.Range> ranges, IExportSequence exportSequence)
		{
			List<IExportSequence> dividedExportSequences = new List<IExportSequence>();

			foreach (var range in ranges)
			{
				if (IsCompleteRangeIsNeeded(exportSequence, range))
				{
					dividedExportSequences.Add(exportSequence.Split(new ExportRange(range.Start, range.Stop)));
				}
				else if (IsBeginOfRangeIsNeeded(exportSequence, range))
				{
					dividedExportSequences.Add(exportSequence.Split(new ExportRange(range.Start, exportSequence.StopTime)));
				}
				else if (IsEndOfRangeIsNeeded(exportSequence, range))
				{
					dividedExportSequences.Add(exportSequence.Split(new ExportRange(exportSequence.StartTime, range.Stop)));
				}
				else if (IsOriginalRangeIsNeeded(exportSequence, range))
				{
					dividedExportSequences.Add(exportSequence.Split(new ExportRange(exportSequence.StartTime, exportSequence.StopTime)));
				}
			}
			return dividedExportSequences;
		}

		/// <summary>
		/// Range strictly encloses the sequence on both sides; the sequence is kept as is.
		/// </summary>
		private bool IsOriginalRangeIsNeeded(IExportSequence exportSequence, Base.Range range)
		{
			return range.Start < exportSequence.StartTime && exportSequence.StopTime < range.Stop;
		}

		/// <summary>
		/// Range starts before the sequence and ends inside it or exactly at its stop.
		/// </summary>
		private bool IsEndOfRangeIsNeeded(IExportSequence exportSequence, Base.Range range)
		{
			return range.Start < exportSequence.StartTime
				&& exportSequence.StartTime < range.Stop
				&& !(range.Stop > exportSequence.StopTime);
		}

		/// <summary>
		/// Range starts at or after the sequence start, inside it, and runs past its stop.
		/// </summary>
		private bool IsBeginOfRangeIsNeeded(IExportSequence exportSequence, Base.Range range)
		{
			return exportSequence.StartTime <= range.Start
				&& range.Start < exportSequence.StopTime
				&& exportSequence.StopTime < range.Stop;
		}

		/// <summary>
		/// Range lies within the sequence, bounds included; tested first, so a range equal to the
		/// sequence lands here.
		/// </summary>
		private bool IsCompleteRangeIsNeeded(IExportSequence exportSequence, Base.Range range)
		{
			return exportSequence.StartTime <= range.Start && !(range.Stop > exportSequence.StopTime);
		}
	}
}
